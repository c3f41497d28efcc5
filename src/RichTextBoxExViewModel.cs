/*
 * Holds the state of a rich text box for data binding: a start position, a length, the text
 * content, and a font size and name. Each public property reads and writes a matching internal
 * backing property and raises a change notification under its own name. A bound view therefore
 * refreshes after every set, even when the value is unchanged.
 */
using System;
using System.Windows;


namespace GALMENIX {
    /// <summary>
    /// RichTextBoxViewModel
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class RichTextBoxExViewModel : ViewModelBase
    {
        public RichTextBoxExViewModel()
        {
            // Defaults go to the backing properties, so construction raises no change
            // notifications: position 0, length 0, empty text, size 16, Times New Roman.
            _startpos = 0;
            _length = 0;
            _fileContent = "";
            _fontSize = 16;
            _fontName = "Times New Roman";

        }
        #region Properties

        internal virtual Int32 _startpos { get; set; }
        public virtual Int32 StartPos
        {
            get { return _startpos; }
            set { _startpos = value; RaisePropertyChanged("StartPos"); }
        }

        internal virtual Int32 _length { get; set; }
        public virtual Int32 Length
        {
            get { return _length; }
            set { _length = value; RaisePropertyChanged("Length"); }
        }

        internal virtual string _fileContent { get; set; }
        public virtual string FileContent
        {
            get { return _fileContent; }
            set { _fileContent = value; RaisePropertyChanged("FileContent"); }
        }

        internal virtual double _fontSize { get; set; }
        public virtual double FontSizeVal
        {
            get { return _fontSize; }
            set { _fontSize = value; RaisePropertyChanged("FontSizeVal"); }
        }

        internal virtual string _fontName { get; set; }
        public virtual string FontNameVal
        {
            get { return _fontName; }
            set { _fontName = value; RaisePropertyChanged("FontNameVal"); }
        }


        #endregion
    }
}
