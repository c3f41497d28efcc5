// Stand-in for the XAML namespace mapping of the DevExpress assemblies: the two XAML namespaces that the
// pages use ("dxre" for the rich editor, "dxpdf" for the PDF viewer) point at the stand-in controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/richedit", "DevExpress.Xpf.RichEdit")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/pdf", "DevExpress.Xpf.PdfViewer")]
