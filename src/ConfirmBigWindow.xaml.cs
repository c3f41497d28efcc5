/*
 * Confirmation window with an empty view model as its data context, a close button and a draggable
 * grid.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;


namespace GALMENIX
{
    //20150324 for  need confirm what to do
    public class ConfirmBigWindowViewModel
    {
        public ConfirmBigWindowViewModel()
        {
        }
    }

    /// <summary>
    /// Interaction logic for ConfirmBigWindow.xaml
    /// </summary>
    public partial class ConfirmBigWindow : Window
    {
        public ConfirmBigWindow()
        {
            InitializeComponent();
            DataContext = new ConfirmBigWindowViewModel();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove runs only while the left button is down, since it throws otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
