// Part of the stand-in for the maker's web services: the documents it hands back, made by served
// packages (PDFsharp for the PDF holding an uploaded image, QRCoder for the QR code PNG).
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QRCoder;

namespace WebStandIn
{
    static class Documents
    {
        // One page the size of the image (at its own resolution), the image filling it.
        public static byte[] ImageToPdf(byte[] image)
        {
            using (var doc = new PdfDocument())
            using (XImage img = XImage.FromStream(new MemoryStream(image)))
            {
                PdfPage page = doc.AddPage();
                page.Width = XUnit.FromPoint(img.PointWidth);
                page.Height = XUnit.FromPoint(img.PointHeight);
                using (XGraphics g = XGraphics.FromPdfPage(page))
                    g.DrawImage(img, 0, 0, img.PointWidth, img.PointHeight);
                var pdf = new MemoryStream();
                doc.Save(pdf);
                return pdf.ToArray();
            }
        }

        public static byte[] QrPng(string text)
        {
            using (var gen = new QRCodeGenerator())
            using (QRCodeData data = gen.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
                return new PngByteQRCode(data).GetGraphic(8);
        }
    }
}
