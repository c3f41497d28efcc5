/*
 * Value type carrying three strings, a word index, a source word and a replacement word, set
 * together by the constructor or one by one through the properties. Being a struct, it is copied
 * on assignment, so setting a property on a copy leaves the original unchanged.
 */
namespace GALMENIX
{
    public struct PEObject
    {
        private string _wordIndex;
        private string _sourceWord;
        private string _replaceWord;
        public string wordIndex
        {
            get
            {
                return this._wordIndex;
            }
            set
            {
                this._wordIndex = value;
            }
        }

        public string sourceWord
        {
            get
            {
                return this._sourceWord;
            }
            set
            {
                this._sourceWord = value;
            }
        }

        public string replaceWord
        {
            get
            {
                return this._replaceWord;
            }
            set
            {
                this._replaceWord = value;
            }
        }

        /// <summary>
        /// Stores the arguments as given, with no checks; the index stays a string.
        /// </summary>
        public PEObject(string awordIndex, string asourceWord, string areplaceWord)
        {
            this._wordIndex = awordIndex;
            this._sourceWord = asourceWord;
            this._replaceWord = areplaceWord;
        }
    }
}
