// Stand-in for eBdb.EpubReader (a small EPUB reader, not served): only the members that ClsUtils.getTextfromEpub
// calls. The book is read with VersOne.Epub; its chapters' XHTML is turned into plain text here.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using VersOne.Epub;

namespace eBdb.EpubReader
{
    public class Epub
    {
        private readonly EpubBook book;

        /// <summary>Faults of the book's structure (a missing navigation document, say) don't stop the reading.</summary>
        public Epub(string epubPath)
        {
            book = VersOne.Epub.EpubReader.ReadBook(epubPath, VersOne.Epub.Options.EpubReaderOptionsPreset.IGNORE_ALL_ERRORS);
        }

        /// <summary>The text of the chapters in reading order: one line a paragraph, tags dropped, entities decoded.</summary>
        public string GetContentAsPlainText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (EpubLocalTextContentFile chapter in book.ReadingOrder)
            {
                string html = Regex.Replace(chapter.Content, @"<(head|script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                html = Regex.Replace(html, @"<br\s*/?>|</(p|div|h[1-6]|li|tr|blockquote)\s*>", "\n", RegexOptions.IgnoreCase);
                html = Regex.Replace(html, @"<[^>]*>", "");
                foreach (string line in WebUtility.HtmlDecode(html).Split('\n'))
                    if (line.Trim() != "") sb.AppendLine(line.Trim());
            }
            return sb.ToString();
        }
    }
}
