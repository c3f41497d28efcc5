/*
 * Shows a dialog with a title, a message and an image through ConfirmWindowViewModel. After it
 * closes, the caller reads IsClickOK, which stays false unless OK closed the window.
 */
using System.Windows;
using System.Windows.Input;

namespace GALMENIX
{
    /// <summary>
    /// Interaction logic for ConfirmWindow.xaml
    /// </summary>
    public partial class ConfirmWindow : Window
    {
        /// <summary>
        /// True only when the window was closed with OK.
        /// </summary>
        public bool IsClickOK { get; set; }

        public ConfirmWindow(string title, string content, string img, bool isOnlyOK)
        {
            InitializeComponent();
            DataContext = new ConfirmWindowViewModel(title, content, img);
            // Cancel is collapsed here. IsClickOK still stays false if the window closes without
            // OK.
            if (isOnlyOK)
                btnCancel.Visibility = Visibility.Collapsed;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            IsClickOK = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            IsClickOK = false;
            Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only while the left button is down, since it throws otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
