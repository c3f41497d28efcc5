/*
 * Code-behind for a WPF window. It builds its XAML content and declares the click handlers for the
 * close, background and cancel buttons that the XAML wires up.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALMENIX
{
    /// <summary>
    /// OCRConvertingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OCRConvertingWindow : Window
    {
        public OCRConvertingWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void btnBackground_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
          
        }
    }
}
