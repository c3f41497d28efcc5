// Stand-in for the DevExpress.XtraRichEdit enumerations that the editor pages name: the ruler visibility,
// the view type and the document format given to SaveDocument.
namespace DevExpress.XtraRichEdit
{
    public enum RichEditRulerVisibility { Auto, Visible, Hidden }

    public enum RichEditViewType { PrintLayout, Draft, Simple }

    /// <summary>The formats the stand-in editor writes: plain text, and RTF for documents loaded from RTF.</summary>
    public enum DocumentFormat { PlainText, Rtf }
}
