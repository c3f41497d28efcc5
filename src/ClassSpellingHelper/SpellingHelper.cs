using System;
using System.Collections.Generic;
using System.IO;

namespace ClassSpellingHelper
{
    /// <summary>
    /// Word prediction for the editor: proposes the words that begin with what is being typed, from two word lists
    /// under AppPath\WordHelp: the basic list (most used words first) and the full list.
    /// </summary>
    public class SpellingHelper
    {
        public static SpellingHelper Instance { get; } = new SpellingHelper();

        public string AppPath = "";

        // The basic list and the number of words in it.
        public string[] WordTotalAdBs = new string[0];
        public int g_WordNBas;
        // The full list and the number of words in it.
        public string[] WordTotalAd = new string[0];
        public int g_WordN;

        public void LoadWordHelp()
        {
            WordTotalAdBs = ReadList("WordBasic.txt");
            g_WordNBas = WordTotalAdBs.Length;
            WordTotalAd = ReadList("WordAll.txt");
            g_WordN = WordTotalAd.Length;
        }

        string[] ReadList(string name)
        {
            string path = Path.Combine(AppPath, "WordHelp", name);
            if (!File.Exists(path))
                return new string[0];
            List<string> words = new List<string>();
            foreach (string line in File.ReadAllLines(path))
                if (line.Trim() != "")
                    words.Add(line.Trim());
            return words.ToArray();
        }

        /// <summary>
        /// Up to count words of the first n words of table that begin with lastWords (case ignored), skipping the
        /// first offset of them, joined by single spaces. The typed word itself is not proposed. Mode 2 leaves out
        /// the words of the basic list, which mode 1 proposes, so that the two answers joined don't repeat a word.
        /// </summary>
        public string GetSpellWordHelper(string[] table, int n, string lastWords, int offset, int count, int mode)
        {
            List<string> found = new List<string>();
            int skipped = 0;
            for (int i = 0; i < n && i < table.Length && found.Count < count; i++)
            {
                string word = table[i];
                if (word.Length <= lastWords.Length || !word.StartsWith(lastWords, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (mode == 2 && Array.IndexOf(WordTotalAdBs, word) >= 0)
                    continue;
                if (skipped++ < offset)
                    continue;
                found.Add(word);
            }
            return string.Join(" ", found);
        }
    }
}
