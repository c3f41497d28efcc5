/*
 * Code-behind for a WPF window whose only logic builds the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALMENIX
{
    /// <summary>
    /// MP3LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MP3LoadingWindow : Window
    {
        public MP3LoadingWindow()
        {
            InitializeComponent();
        }
    }
}
