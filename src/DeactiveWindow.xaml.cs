using System.Windows;
using System.Windows.Input;

namespace GALMENIX
{
    /// <summary>
    /// Interaction logic for DeactiveWindow.xaml
    /// </summary>
    public partial class DeactiveWindow : Window
    {
        public DeactiveWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Logs this machine's registration out on the server. As with CheckReg, only an answer
        /// of "false" in any letter case means refused; then the serial is kept. Otherwise the
        /// stored serial is cleared, so the program runs as the free edition from now on.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string machineCode = ClassLibrarySN.CLsSNCheck.Instance.GetMachineCode();
            string sn = SettingsRepository.sharedInstance.SN;
            if (ClsUtils.sharedInstance.RegLogout(sn, machineCode).ToLower() == "false")
            {
                tishilbl.Text = "Deactivation failed, please check your Internet connection and try again.";
                return;
            }
            SettingsRepository.sharedInstance.SN = "";
            this.DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
