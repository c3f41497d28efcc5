// Stand-in for the maker's wrapper over a local OCR engine (a host not here). It recognises no text:
// it writes a PDF page holding the image, beside the image, and raises Finished with its path.
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace ClassLocalOCR
{
    public class ClassLocalOCR
    {
        public delegate void FinishedEventHandler(string pdfPath);
        public delegate void NeedActiveEventHandler();

        public event FinishedEventHandler Finished;
        // Raised by an engine that is not activated; this stand-in needs no activation, so never.
        public event NeedActiveEventHandler NeedActive { add { } remove { } }

        public ClassLocalOCR(string startupPath)
        {
        }

        public void ConvertImgtoPdf(string imagePath)
        {
            string pdfPath = Path.ChangeExtension(imagePath, ".pdf");
            using (PdfDocument doc = new PdfDocument())
            using (XImage img = XImage.FromFile(imagePath))
            {
                PdfPage page = doc.AddPage();
                page.Width = XUnit.FromPoint(img.PointWidth);
                page.Height = XUnit.FromPoint(img.PointHeight);
                using (XGraphics g = XGraphics.FromPdfPage(page))
                    g.DrawImage(img, 0, 0, img.PointWidth, img.PointHeight);
                doc.Save(pdfPath);
            }
            Finished?.Invoke(pdfPath);
        }
    }
}
