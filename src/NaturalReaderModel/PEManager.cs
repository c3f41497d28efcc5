using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NaturalReaderModel
{
    /// <summary>One pronunciation rule: the word as written and the text spoken for it.</summary>
    public class PEditor
    {
        public string SourceWord { get; set; }
        public string ReplaceWord { get; set; }
    }

    /// <summary>
    /// The pronunciation editor's rules, kept in pe.xml. A source word is replaced where it stands
    /// as a whole word, matched by case; where two sources start at the same place the longer wins.
    /// </summary>
    public class PEManager
    {
        /// <summary>
        /// One replacement: sourcePos is where sourceWord stands in the original text, replacePos
        /// where replaceWord stands in the text with every replacement made.
        /// </summary>
        public class ReplacePosition
        {
            public int sourcePos;
            public string sourceWord;
            public int replacePos;
            public string replaceWord;
        }

        const string FileName = "pe.xml";
        static readonly object sync = new object();
        static PEManager instance;

        public List<PEditor> PeList { get; set; }

        public static PEManager SharedInstance()
        {
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new PEManager();
                    instance.load();
                }
                return instance;
            }
        }

        public void load()
        {
            PeList = ModelFile.Load<List<PEditor>>(FileName);
        }

        public void save()
        {
            ModelFile.Save(FileName, PeList);
        }

        public void addPEditor(string sourceWord, string replaceWord)
        {
            PeList.Add(new PEditor { SourceWord = sourceWord, ReplaceWord = replaceWord });
            save();
        }

        public void updatePEditor(string sourceWord, string replaceWord, PEditor editor)
        {
            editor.SourceWord = sourceWord;
            editor.ReplaceWord = replaceWord;
            save();
        }

        public void deletePEditor(PEditor editor)
        {
            PeList.Remove(editor);
            save();
        }

        /// <summary>The text with every rule applied.</summary>
        public string replacePEditorWord(string text)
        {
            StringBuilder result = new StringBuilder();
            int last = 0;
            foreach (ReplacePosition p in replacePEditorSentence(text))
            {
                result.Append(text, last, p.sourcePos - last).Append(p.replaceWord);
                last = p.sourcePos + p.sourceWord.Length;
            }
            return result.Append(text, last, text.Length - last).ToString();
        }

        /// <summary>Each replacement that replacePEditorWord makes in the text, in text order.</summary>
        public List<ReplacePosition> replacePEditorSentence(string text)
        {
            List<ReplacePosition> list = new List<ReplacePosition>();
            List<PEditor> rules = PeList.Where(e => !string.IsNullOrEmpty(e.SourceWord)).OrderByDescending(e => e.SourceWord.Length).ToList();
            if (rules.Count == 0 || string.IsNullOrEmpty(text))
                return list;

            Regex words = new Regex(@"(?<!\w)(?:" + string.Join("|", rules.Select(e => Regex.Escape(e.SourceWord))) + @")(?!\w)");
            int shift = 0;
            foreach (Match m in words.Matches(text))
            {
                string replaceWord = rules.First(e => e.SourceWord == m.Value).ReplaceWord ?? "";
                list.Add(new ReplacePosition { sourcePos = m.Index, sourceWord = m.Value, replacePos = m.Index + shift, replaceWord = replaceWord });
                shift += replaceWord.Length - m.Value.Length;
            }
            return list;
        }
    }
}
