// Stand-in for DevExpress.Pdf.PdfDocumentProcessor (and the PdfDocument it exposes): loads a PDF, gives its
// text whole or by page, appends other PDFs and saves. The work is handed on to PdfPig.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.Writer;
using Pig = UglyToad.PdfPig;

namespace DevExpress.Pdf
{
    /// <summary>The loaded document: its bytes and its page texts.</summary>
    public class PdfDocument
    {
        internal PdfDocument(byte[] bytes)
        {
            // The whole file is read first, so the file itself is not held open.
            using (Pig.PdfDocument doc = Pig.PdfDocument.Open(bytes))
                PageTexts = doc.GetPages().Select(p => ContentOrderTextExtractor.GetText(p)).ToList();
            Bytes = bytes;
        }

        internal byte[] Bytes { get; }
        internal List<string> PageTexts { get; }
    }

    public class PdfDocumentProcessor
    {
        /// <summary>Null until a document is loaded or appended, and again after CloseDocument.</summary>
        public PdfDocument Document { get; private set; }

        public void LoadDocument(string path)
        {
            Document = new PdfDocument(File.ReadAllBytes(path));
        }

        public void CloseDocument()
        {
            Document = null;
        }

        /// <summary>The pages' texts, one page after another, each page ending a line.</summary>
        public string Text
        {
            get { return Document == null ? "" : string.Concat(Document.PageTexts.Select(t => t + Environment.NewLine)); }
        }

        /// <summary>The text of a page, counted from 1; "" for a page that the document lacks.</summary>
        public string GetPageText(int pageNumber)
        {
            if (Document == null || pageNumber < 1 || pageNumber > Document.PageTexts.Count) return "";
            return Document.PageTexts[pageNumber - 1];
        }

        /// <summary>Adds the pages of the PDF at path after the current ones; with nothing loaded it becomes
        /// the document. A file that is not a readable PDF throws and leaves the document as it was.</summary>
        public void AppendDocument(string path)
        {
            PdfDocument added = new PdfDocument(File.ReadAllBytes(path));
            Document = Document == null ? added : new PdfDocument(PdfMerger.Merge(new List<byte[]> { Document.Bytes, added.Bytes }));
        }

        public void SaveDocument(string path)
        {
            if (Document == null) throw new InvalidOperationException("No document is loaded.");
            File.WriteAllBytes(path, Document.Bytes);
        }
    }
}
