/*
 * Declares the view model for the online OCR bar, which adds no state or behaviour to
 * ViewModelBase.
 */
namespace GALMENIX
{
    /// <summary>
    /// Online OCR Bar ViewModel
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class OnlineOCRBarViewModel : ViewModelBase
    {
        public OnlineOCRBarViewModel()
        {
        }
    }
}
