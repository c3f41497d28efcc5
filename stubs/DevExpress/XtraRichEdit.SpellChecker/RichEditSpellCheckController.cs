// Stand-in for DevExpress.XtraRichEdit.SpellChecker.RichEditSpellCheckController: lets the spell checker
// read, select and replace the text of a RichEditControl through its Document.
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraSpellChecker.Native;

namespace DevExpress.XtraRichEdit.SpellChecker
{
    public class RichEditSpellCheckController : ISpellCheckTextController
    {
        readonly RichEditControl control;
        public RichEditSpellCheckController(RichEditControl control) { this.control = control; }

        public string Text { get { return control.Document.Text; } }

        public void Select(int start, int length)
        {
            control.Document.Selection = control.Document.CreateRange(start, length);
            control.ScrollToCaret();
        }

        public void Replace(int start, int length, string text)
        {
            control.Document.Replace(control.Document.CreateRange(start, length), text);
        }
    }
}
