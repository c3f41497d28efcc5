using System;
using System.IO;
using DevExpress.Pdf;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace GALMENIX.Tests
{
    /// <summary>The PDF processor as the PDF view (page text, whole text for the text export) and the OCR
    /// merge (append page PDFs, then save) use it.</summary>
    public class PdfTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "pdftests-" + Guid.NewGuid().ToString("N"));

        public PdfTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        string MakePdf(string name, params string[] pageTexts)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (string text in pageTexts)
                builder.AddPage(PageSize.A4).AddText(text, 12, new PdfPoint(50, 700), font);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        [Fact]
        public void The_pdf_view_gets_each_page_and_the_whole_text_of_a_loaded_document()
        {
            var processor = new PdfDocumentProcessor();
            processor.LoadDocument(MakePdf("book.pdf", "First page words", "Second page words"));

            Assert.NotNull(processor.Document);
            Assert.Equal("First page words", processor.GetPageText(1).Trim());
            Assert.Equal("Second page words", processor.GetPageText(2).Trim());
            Assert.Equal("", processor.GetPageText(3));
            string all = processor.Text;
            Assert.True(all.IndexOf("First page words") < all.IndexOf("Second page words"));

            processor.CloseDocument();
            Assert.Null(processor.Document);
            Assert.Equal("", processor.Text);
        }

        [Fact]
        public void The_ocr_merge_appends_page_pdfs_in_order_and_the_saved_file_reads_back()
        {
            var processor = new PdfDocumentProcessor();
            processor.AppendDocument(MakePdf("p1.pdf", "Alpha text"));
            processor.AppendDocument(MakePdf("p2.pdf", "Beta text", "Gamma text"));
            string outFile = Path.Combine(dir, "merged.pdf");
            processor.SaveDocument(outFile);

            var reread = new PdfDocumentProcessor();
            reread.LoadDocument(outFile);
            Assert.Equal("Alpha text", reread.GetPageText(1).Trim());
            Assert.Equal("Beta text", reread.GetPageText(2).Trim());
            Assert.Equal("Gamma text", reread.GetPageText(3).Trim());
        }

        [Fact]
        public void A_file_that_is_no_pdf_fails_to_load_or_append_and_the_document_stays_as_it_was()
        {
            string bad = Path.Combine(dir, "bad.pdf");
            File.WriteAllText(bad, "not a pdf at all");
            var processor = new PdfDocumentProcessor();

            Assert.ThrowsAny<Exception>(() => processor.LoadDocument(bad));
            Assert.Null(processor.Document);
            Assert.ThrowsAny<Exception>(() => processor.SaveDocument(Path.Combine(dir, "none.pdf")));

            processor.AppendDocument(MakePdf("one.pdf", "Only page"));
            Assert.ThrowsAny<Exception>(() => processor.AppendDocument(bad));
            Assert.Equal("Only page", processor.GetPageText(1).Trim());
            Assert.Equal("", processor.GetPageText(2));
        }
    }
}
