/*
 * ClsTextPrePare splits a text into sentences when it is constructed. getDetectSentence(i) returns
 * sentence i and leaves its start and length in m_pos and m_length. Subtracting sentencechr[i]
 * from sentencepos[i] gives that sentence's end in editor positions. The tests pin these positions
 * against the raw text and against the editors' view.
 */
using GALMENIX;
using Xunit;

namespace GALMENIX.Tests
{
    public class TextPrepareTests
    {
        [Fact]
        public void Sentences_line_up_with_the_text_and_the_last_needs_no_full_stop()
        {
            // Leading and doubled spaces are skipped. "Dr." does not end a sentence, and the
            // text's last words still count.
            const string text = "  Dr. Smith came home.  Was he late? He was not";
            ClsTextPrePare nlp = new ClsTextPrePare(text);

            Assert.Equal(new[] { "Dr. Smith came home.", "Was he late?", "He was not" }, nlp.sentences);
            Assert.Equal(3, nlp.sentencelength);
            for (int i = 0; i < 3; i++)
            {
                string s = nlp.getDetectSentence(i);
                Assert.Equal(s, text.Substring(nlp.m_pos, nlp.m_length));
                Assert.Equal(nlp.m_pos + nlp.m_length, nlp.sentencepos[i] - nlp.sentencechr[i]);
            }
            Assert.Equal("", nlp.getDetectSentence(3));
        }

        [Fact]
        public void A_line_break_counts_as_one_editor_position()
        {
            // The editors count "\r\n" as one position, as the floating bar's text without '\n' shows.
            const string text = "First line.\r\n\r\nSecond line.\r\nThird";
            ClsTextPrePare nlp = new ClsTextPrePare(text);
            string shown = text.Replace("\n", "");

            Assert.Equal("Second line.", nlp.getDetectSentence(1));
            // 13 = "First line." (11) plus one position for each of the two CR LF pairs.
            Assert.Equal(13, nlp.m_pos);
            Assert.Equal("Second line.", shown.Substring(nlp.m_pos, nlp.m_length));
            Assert.Equal("Third", nlp.getDetectSentence(2));
            Assert.Equal("Third", shown.Substring(nlp.m_pos, nlp.m_length));
            Assert.Equal(new[] { 11, 27, 34 }, nlp.sentencepos.ToArray());
            // sentencepos holds raw-text ends (Second line. ends at 27). 27 minus its 2 gives 25,
            // its end where CR LF counts once.
            Assert.Equal(new[] { 0, 2, 3 }, nlp.sentencechr.ToArray());
        }

        [Fact]
        public void An_empty_text_has_no_sentence()
        {
            ClsTextPrePare nlp = new ClsTextPrePare("");
            Assert.Empty(nlp.sentences);
            Assert.Equal(0, nlp.sentencelength);
            Assert.Equal("", nlp.getDetectSentence(0));
        }
    }
}
