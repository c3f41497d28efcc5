/*
 * Borderless promotional window that shows one of three panels (upgrade, free apps or apps) and
 * opens web pages in the default browser. The constructor that takes a type string picks the panel
 * and the title text. Window_Loaded then copies that title into the label, so a title assigned
 * before the window loads is the one shown. The upgrade buttons close the window after opening
 * their page, while the app download buttons leave it open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
namespace GALMENIX
{
    /// <summary>
    /// AdWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AdWindow : Window
    {
        internal readonly string UpgradeTitle = "Upgrade";
        internal readonly string AppsTitle = "iOS & Android Apps";
        /// <summary>
        /// Backing field for titleName; both constructors start it at the upgrade title.
        /// </summary>
        private string _titleName;
        public AdWindow()
        {
            this._titleName = UpgradeTitle;
            InitializeComponent();
        }

        public AdWindow(string adType)
        {
            this._titleName = UpgradeTitle;
            InitializeComponent();
            // Only the matching grid is made visible here; the other two keep whatever visibility
            // the XAML gives them.
            switch (adType)
            {
                case "upgrade":
                    titleName = UpgradeTitle;
                    this.upgradeGrid.Visibility = System.Windows.Visibility.Visible;
                    break;
                case "appsfree":
                    titleName = AppsTitle;
                    this.appsfreeGrid.Visibility = System.Windows.Visibility.Visible;
                    break;
                case "apps":
                    titleName = AppsTitle;
                    this.appsGrid.Visibility = System.Windows.Visibility.Visible;
                    break;
                // Any other string, including null, falls back to the upgrade panel and title.
                default:
                    titleName = UpgradeTitle;
                    this.upgradeGrid.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }
        //20150225 add 拖动
        void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove stands in for a title bar and is called only while the left button is down,
            // since it throws otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
        //关闭
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        internal virtual string titleName
        {
            get { return this._titleName; }
            set { this._titleName = value; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.titleLbl.Content = titleName;
        }
        //20150423 add
        //ios download
        private void btniPhone_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a web address hands it to the shell, which opens it in the
            // default browser.
            Process.Start("https://apps.example/ios/phone-app");
        }

        private void btniPad_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://apps.example/ios/tablet-app");
        }

        //Android
        private void btnAndroid_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://apps.example/android/reader-app");
        }

        private void btnAppsFreeUpgrade_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/priceorder.html#upgrade");
            this.Close();
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/priceorder.html#upgrade");
            this.Close();
        }
    }
}
