/*
 * Declares a view model that adds no members to ViewModelBase beyond an empty constructor.
 */
using DevExpress.Xpf.PdfViewer;


namespace GALMENIX
{
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class PEWindowViewModel : ViewModelBase
    {
        public PEWindowViewModel()
        {
        }
    }
}
