/*
 * Declares an empty view model class with only a parameterless constructor.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls;


namespace GALMENIX
{
    public class ConvertAudioWindowViewModel
    {
        public ConvertAudioWindowViewModel()
        {
        }
    }
}
