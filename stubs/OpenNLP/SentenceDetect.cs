// Stand-in for SharpNLP's sentence detector (OpenNLP.Tools.SentenceDetect), which is not served: only the members
// that ClsNLP calls. Instead of the maximum-entropy model it hands the text to PragmaticSegmenterNet, a rule-based
// splitter (abbreviations, numbers, quotations), so the model file named by the caller is not needed.
using System.Collections.Generic;
using PragmaticSegmenterNet;

namespace OpenNLP.Tools.SentenceDetect
{
    public class MaximumEntropySentenceDetector
    {
        /// <summary>
        /// The sentences of the text, each trimmed. A line break ends a sentence for the splitter in any case, so it
        /// is given one line at a time: its time grows with the square of the length of what it is given.
        /// </summary>
        public virtual string[] SentenceDetect(string input)
        {
            List<string> sentences = new List<string>();
            foreach (string line in (input ?? "").Split('\n'))
                if (line.Trim() != "")
                    foreach (string s in Segmenter.Segment(line, Language.English, false))
                        if (s.Trim() != "") sentences.Add(s.Trim());
            return sentences.ToArray();
        }

        /// <summary>The offset in the text at which each sentence starts.</summary>
        public virtual int[] SentencePositionDetect(string input)
        {
            List<int> starts = new List<int>();
            int from = 0;
            foreach (string s in SentenceDetect(input))
            {
                int at = input.IndexOf(s, from, System.StringComparison.Ordinal);
                if (at < 0) continue;
                starts.Add(at);
                from = at + s.Length;
            }
            return starts.ToArray();
        }
    }

    public class EnglishMaximumEntropySentenceDetector : MaximumEntropySentenceDetector
    {
        /// <summary>The model path is kept only for the caller's sake: the rules need no model.</summary>
        public EnglishMaximumEntropySentenceDetector(string modelPath)
        {
        }
    }
}
