// Stand-in for the DevExpress.XtraSpellChecker dictionaries: an OpenOffice (Hunspell) dictionary, read by
// WeCantSpell.Hunspell from its .dic and .aff files with the alphabet file giving the word letters, and a
// custom dictionary: a plain word list, one word a line, that grows as words are added.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WeCantSpell.Hunspell;

namespace DevExpress.XtraSpellChecker
{
    public abstract class SpellCheckerDictionaryBase
    {
        public CultureInfo Culture { get; set; }
        internal abstract bool Contains(string word);
        internal virtual IEnumerable<string> Suggest(string word) { return Enumerable.Empty<string>(); }
        /// <summary>The letters that words are made of; null when the dictionary doesn't say.</summary>
        internal virtual string Alphabet { get { return null; } }
    }

    public class SpellCheckerOpenOfficeDictionary : SpellCheckerDictionaryBase
    {
        WordList words;
        public string DictionaryPath { get; set; }
        public string GrammarPath { get; set; }
        public string AlphabetPath { get; set; }

        WordList Words { get { return words ?? (words = WordList.CreateFromFiles(DictionaryPath, GrammarPath)); } }

        internal override bool Contains(string word) { return Words.Check(word); }
        internal override IEnumerable<string> Suggest(string word) { return Words.Suggest(word); }
        internal override string Alphabet
        {
            get { return AlphabetPath != null && File.Exists(AlphabetPath) ? File.ReadAllText(AlphabetPath).Trim() : null; }
        }
    }

    public class SpellCheckerCustomDictionary : SpellCheckerDictionaryBase
    {
        readonly string path;
        readonly HashSet<string> words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public SpellCheckerCustomDictionary(string dictionaryPath, CultureInfo culture)
        {
            path = dictionaryPath;
            Culture = culture;
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                    if (line.Trim() != "") words.Add(line.Trim());
        }

        internal override bool Contains(string word) { return words.Contains(word); }

        /// <summary>Adds the word and writes it to the list's file.</summary>
        internal void AddWord(string word)
        {
            if (words.Add(word)) File.AppendAllText(path, word + Environment.NewLine);
        }
    }
}
