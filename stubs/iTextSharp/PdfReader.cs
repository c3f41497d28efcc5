// Stand-in for iTextSharp's PDF reader and text extractor (iText 5, not served): only the members that
// ClsUtils.getTextFromPdf calls. The reading is handed to PdfPig.
using System.IO;
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace iTextSharp.text.pdf
{
    public class PdfReader
    {
        internal PdfDocument Document;

        public PdfReader(string filename) : this(filename, null)
        {
        }

        /// <summary>Reads the file whole, so no file handle stays open; password holds the UTF-8 bytes of the password.</summary>
        public PdfReader(string filename, byte[] ownerPassword)
        {
            ParsingOptions options = new ParsingOptions();
            if (ownerPassword != null) options.Password = Encoding.UTF8.GetString(ownerPassword);
            Document = PdfDocument.Open(File.ReadAllBytes(filename), options);
        }

        public int NumberOfPages => Document.NumberOfPages;

        public void Close()
        {
            Document.Dispose();
        }
    }
}

namespace iTextSharp.text.pdf.parser
{
    /// <summary>Text in the order the page's content draws it, with breaks where lines change.</summary>
    public class SimpleTextExtractionStrategy
    {
    }

    public static class PdfTextExtractor
    {
        /// <summary>The text of page pageNumber, counted from 1.</summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber, SimpleTextExtractionStrategy strategy)
        {
            return ContentOrderTextExtractor.GetText(reader.Document.GetPage(pageNumber));
        }
    }
}
