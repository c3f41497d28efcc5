using System;
using System.Collections.Generic;
using System.Linq;

namespace GALMENIX
{
    /// <summary>
    /// A text cut into sentences (by ClsNLP) for reading aloud with highlighting. Each sentence is
    /// the text's own characters, so the engine's offsets within it line up with the text.
    /// Positions (m_pos, sentencepos - sentencechr) are editor positions: the text's characters
    /// less its '\n's, so that a "\r\n" counts as one, as in the editors and in the floating bar's
    /// text with its '\n's removed.
    /// </summary>
    public class ClsTextPrePare
    {
        /// <summary>The sentences in reading order.</summary>
        internal List<string> sentences = new List<string>();
        /// <summary>For each sentence, the index in the text just past its last character.</summary>
        internal List<int> sentencepos = new List<int>();
        /// <summary>For each sentence, the number of '\n's in the text before sentencepos.</summary>
        internal List<int> sentencechr = new List<int>();
        /// <summary>The number of sentences.</summary>
        internal int sentencelength;
        /// <summary>Editor position and length of the sentence that getDetectSentence last gave.</summary>
        internal int m_pos;
        internal int m_length;

        private readonly List<int> starts = new List<int>();
        private readonly string text;
        private int counted, newlines;

        internal ClsTextPrePare(string str)
        {
            text = str ?? "";
            if (ClsNLP.Sd == null) ClsNLP.initNLP();
            int at = 0;
            List<string> found = text.Trim() == "" ? new List<string>() : ClsNLP.DetectStrings(text);
            // Each sentence from the detector is found again in the text by its count of
            // non-blank characters, so a detector that tidies blanks still gives the text's own spans.
            foreach (string s in found)
            {
                int count = s.Count(c => !char.IsWhiteSpace(c));
                while (at < text.Length && char.IsWhiteSpace(text[at])) at++;
                if (count == 0 || at >= text.Length) continue;
                int start = at;
                for (int n = 0; at < text.Length && n < count; at++)
                    if (!char.IsWhiteSpace(text[at])) n++;
                Add(start, at);
            }
            // Text that the detector left after its last sentence is read as one more sentence.
            if (text.Substring(at).Trim() != "")
            {
                while (char.IsWhiteSpace(text[at])) at++;
                Add(at, text.TrimEnd().Length);
            }
            sentencelength = sentences.Count;
        }

        private void Add(int start, int end)
        {
            starts.Add(start - NewLinesBefore(start));
            sentences.Add(text.Substring(start, end - start));
            sentencepos.Add(end);
            sentencechr.Add(NewLinesBefore(end));
        }

        /// <summary>The '\n's in the text before index; indices come in order, so it counts on.</summary>
        private int NewLinesBefore(int index)
        {
            for (; counted < index; counted++)
                if (text[counted] == '\n') newlines++;
            return newlines;
        }

        /// <summary>
        /// The sentence at index, setting m_pos and m_length to its place in the editor; "" past
        /// either end of the text.
        /// </summary>
        internal string getDetectSentence(int index)
        {
            if (index < 0 || index >= sentences.Count) return "";
            m_pos = starts[index];
            m_length = sentencepos[index] - sentencechr[index] - m_pos;
            return sentences[index];
        }
    }
}
