/*
 * Declares the view model for the OCR converting window; it adds nothing to ViewModelBase, and its
 * constructor is empty.
 */
using DevExpress.Xpf.RichEdit;

namespace GALMENIX
{
    /// <summary>
    /// OCR converting window ViewModel
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class OCRConvertingWindowViewModel : ViewModelBase
    {
        public OCRConvertingWindowViewModel()
        {
        }
    }
}
