using System.Windows;
using System.Windows.Input;

namespace GALMENIX
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Shows the edition name of the stored serial and the program's version.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
            lblEdition.Content = ClsUtils.sharedInstance.GetVersionName(SettingsRepository.sharedInstance.SN);
            lblVersion.Content = "Version " + System.Windows.Application.ResourceAssembly.GetName().Version.ToString();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
