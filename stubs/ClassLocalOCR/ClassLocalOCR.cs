// Stand-in for the maker's wrapper over a local OCR engine (a host not here), whose activation rules are
// not here either. Like the licence stand-in it always refuses: the engine is never activated, so each
// conversion raises NeedActive and none finishes.
namespace ClassLocalOCR
{
    public class ClassLocalOCR
    {
        public delegate void FinishedEventHandler(string pdfPath);
        public delegate void NeedActiveEventHandler();

        // Raised with the PDF of a converted image; an engine that is never activated converts none.
        public event FinishedEventHandler Finished { add { } remove { } }
        public event NeedActiveEventHandler NeedActive;

        public ClassLocalOCR(string startupPath)
        {
        }

        public void ConvertImgtoPdf(string imagePath)
        {
            NeedActive?.Invoke();
        }
    }
}
