/*
 * Shows how many OCR pages are left and closes on either button. The count is chosen from the user
 * type decoded from the stored serial number, together with page counts kept by the main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALMENIX
{
    /// <summary>
    /// OCRUsageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OCRUsageWindow : Window
    {
        public OCRUsageWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Lets the user move the window by dragging the grid with the left mouse button.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            MainWindow wd = (MainWindow)Application.Current.MainWindow;
            string str = SettingsRepository.sharedInstance.SN;
            int nUserType = (int)ClsUtils.sharedInstance.GetVersion(str);

            // User type 3 shows "Unlimited" and returns before any page counts are read.
            if (nUserType == 3)
            {
                availablePages.Content = "Unlimited";
                return;
            }

            int nLocalPageCnt = wd.GetLocalOCRPages();

            if (nUserType == 0)
            {
                availablePages.Content = nLocalPageCnt;
            }

            // A negative remote count shows "---". Otherwise the remote and local counts are
            // added, so 20 remote and 5 local pages show 25.
            if (wd.nOCRAvailablePages < 0)
                availablePages.Content = "---";
            else
                availablePages.Content = wd.nOCRAvailablePages + nLocalPageCnt;
        }

    }
}
