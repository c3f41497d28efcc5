using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls;


namespace GALMENIX
{
    //20150324 for  need confirm what to do
    public class ConfirmBigWindowViewModel
    {
        /// <summary>
        /// Holds no state or commands, and the constructor does nothing.
        /// </summary>
        public ConfirmBigWindowViewModel()
        {
        }
    }
}
