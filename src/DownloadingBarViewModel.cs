/*
 * Adds no state or behaviour of its own beyond what ViewModelBase provides.
 */
using System.Timers;
using System.Windows;
using System.Windows.Threading;

using ClassLibraryString;

namespace GALMENIX
{
    public class DownloadingBarViewModel : ViewModelBase
    {
        public DownloadingBarViewModel()
        {
        }
    }
}
