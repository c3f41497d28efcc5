/*
 * Shows an upgrade prompt for one Upgrade item. The constructor picks which of six grids is
 * visible, builds an UpgradeWindowViewModel from the title and content, and sets its image path
 * from the item. Every button closes the window. Most first hand an order address or a help-video
 * address to Process.Start. The ReadLimited upgrade and OCR upgrade buttons instead send paid
 * versions to MainWindow.PaidVersionUpgrade and free versions to the order address. _itemType
 * keeps the item for btnUpgrade_Click.
 */
using System.Windows;
using System.Windows.Controls;
using static GALMENIX.ClsUtils;
using System.Diagnostics;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System.Windows.Forms;

namespace GALMENIX
{
    /// <summary>
    /// UpgradeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeWindow : Window
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; null never equals ReadLimited, so
        /// btnUpgrade_Click then takes the order-address branch.
        /// </summary>
        internal Upgrade? _itemType = null;
        public UpgradeWindow()
        {
            InitializeComponent();
        }

        public UpgradeWindow(string title, string content, Upgrade upgradeItem)
        {
            InitializeComponent();

            // Only the empty string is replaced with "Upgrade"; a null title is passed on
            // unchanged.
            if (title == "") {
                title = "Upgrade";
            }

            this._itemType = upgradeItem;
            SelectGridByItem(upgradeItem);

            UpgradeWindowViewModel vm = new UpgradeWindowViewModel(title, content, upgradeItem);
            this.DataContext = vm;
            // PicByItem reads the view model back from DataContext, so it must stay after
            // DataContext is assigned; called earlier, it would not find this view model.
            PicByItem(upgradeItem);
        }

        void PicByItem(Upgrade upgradeItem)
        {
            UpgradeWindowViewModel vm = (UpgradeWindowViewModel)this.DataContext;
            // Items not named in a case fall to the default and get an empty image path.
            switch (upgradeItem)
            {
                case Upgrade.BatchConverter:
                    vm.UpgradeImg = "Assets/Icons/settings/batch.png";
                    break;
                case Upgrade.PdfEditing:
                    vm.UpgradeImg = "Assets/Icons/settings/pdfediting.png";
                    break;
                case Upgrade.SpellingCheck:
                    vm.UpgradeImg = "Assets/Icons/settings/spelling_check.png";
                    break;
                case Upgrade.ToCellphone:
                    vm.UpgradeImg = "Assets/Icons/settings/sync.png";
                    break;
                case Upgrade.TypingEcho:
                    vm.UpgradeImg = "Assets/Icons/settings/type_echo.png";
                    break;
                case Upgrade.WordPrediction:
                    vm.UpgradeImg = "Assets/Icons/settings/prediction.png";
                    break;
                default:
                    vm.UpgradeImg = "";
                    break;
            }
        }

        void SelectGridByItem(Upgrade upgradeItem)
        {
            // For any item, exactly one of the six grids ends up Visible. Collapsed is used rather
            // than Hidden, so the other grids take no layout space. Items not listed show
            // normalGrid. A new grid needs its own Collapsed line in every case.
            switch (upgradeItem)
            {
                case Upgrade.ReadLimited:
                    normalGrid.Visibility = System.Windows.Visibility.Collapsed;
                    ReadGrid.Visibility = System.Windows.Visibility.Visible;
                    MP3Grid.Visibility = System.Windows.Visibility.Collapsed;
                    PEGrid.Visibility = System.Windows.Visibility.Collapsed;
                    CCGrid.Visibility = System.Windows.Visibility.Collapsed;
                    OCRGrid.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case Upgrade.MP3:
                    normalGrid.Visibility = System.Windows.Visibility.Collapsed;
                    ReadGrid.Visibility = System.Windows.Visibility.Collapsed;
                    MP3Grid.Visibility = System.Windows.Visibility.Visible;
                    PEGrid.Visibility = System.Windows.Visibility.Collapsed;
                    CCGrid.Visibility = System.Windows.Visibility.Collapsed;
                    OCRGrid.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case Upgrade.PE:
                    normalGrid.Visibility = System.Windows.Visibility.Collapsed;
                    ReadGrid.Visibility = System.Windows.Visibility.Collapsed;
                    MP3Grid.Visibility = System.Windows.Visibility.Collapsed;
                    PEGrid.Visibility = System.Windows.Visibility.Visible;
                    CCGrid.Visibility = System.Windows.Visibility.Collapsed;
                    OCRGrid.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case Upgrade.CC:
                    normalGrid.Visibility = System.Windows.Visibility.Collapsed;
                    ReadGrid.Visibility = System.Windows.Visibility.Collapsed;
                    MP3Grid.Visibility = System.Windows.Visibility.Collapsed;
                    PEGrid.Visibility = System.Windows.Visibility.Collapsed;
                    CCGrid.Visibility = System.Windows.Visibility.Visible;
                    OCRGrid.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case Upgrade.OCR:
                    normalGrid.Visibility = System.Windows.Visibility.Collapsed;
                    ReadGrid.Visibility = System.Windows.Visibility.Collapsed;
                    MP3Grid.Visibility = System.Windows.Visibility.Collapsed;
                    PEGrid.Visibility = System.Windows.Visibility.Collapsed;
                    CCGrid.Visibility = System.Windows.Visibility.Collapsed;
                    OCRGrid.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    normalGrid.Visibility = System.Windows.Visibility.Visible;
                    ReadGrid.Visibility = System.Windows.Visibility.Collapsed;
                    MP3Grid.Visibility = System.Windows.Visibility.Collapsed;
                    PEGrid.Visibility = System.Windows.Visibility.Collapsed;
                    CCGrid.Visibility = System.Windows.Visibility.Collapsed;
                    OCRGrid.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // For ReadLimited, free-version users go to the order address and others to
            // MainWindow.PaidVersionUpgrade. Every other item, and a null _itemType, goes straight
            // to the order address.
            if (this._itemType == ClsUtils.Upgrade.ReadLimited)
            {
                // The cast runs before the version check, so it throws if the application's main
                // window is not a MainWindow, even when the free branch is taken.
                MainWindow main = (MainWindow)System.Windows.Application.Current.MainWindow;
                if (ClsUtils.sharedInstance.GetVersion(GALMENIX.SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Free)
                    System.Diagnostics.Process.Start("http://www.speech-vendor.example/priceorder.html#product14");
                else
                    main.PaidVersionUpgrade();
            }
            else
                System.Diagnostics.Process.Start("http://www.speech-vendor.example/priceorder.html#product14");
            // Reached after either branch, so the prompt closes once the upgrade action has been
            // started.
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Each special grid has a video button and an upgrade button. All the video buttons open
        /// the same help address, and the MP3, PE and CC upgrade buttons open the same order
        /// address.
        /// </summary>
        private void btnToMP3Video_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.speech-vendor.example/help.html?index=1&info=video");
            this.Close();
        }
        private void btnToMP3Upgrade_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.speech-vendor.example/priceorder.html#product14");
            this.Close();
        }

        private void btnPEVideo_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.speech-vendor.example/help.html?index=1&info=video");
            this.Close();
        }
        private void btnPEUpgrade_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.speech-vendor.example/priceorder.html#product14");
            this.Close();
        }
        private void btnCCVideo_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.speech-vendor.example/help.html?index=1&info=video");
            this.Close();
        }
        private void btnCCUpgrade_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.speech-vendor.example/priceorder.html#product14");
            this.Close();
        }
        private void btnOCRVideo_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.speech-vendor.example/help.html?index=1&info=video");
            this.Close();
        }
        /// <summary>
        /// Unlike the other grids' upgrade buttons, OCR repeats the ReadLimited logic: a free
        /// version goes to the order address and a paid one to PaidVersionUpgrade.
        /// </summary>
        private void btnOCRUpgrade_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main = (MainWindow)System.Windows.Application.Current.MainWindow;
            if (ClsUtils.sharedInstance.GetVersion(GALMENIX.SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Free)
                System.Diagnostics.Process.Start("http://www.speech-vendor.example/priceorder.html#product14");
            else
                main.PaidVersionUpgrade();
            this.Close();
        }

        /// <summary>
        /// btnMore and btnOrderNow open the same order address as the upgrade buttons.
        /// </summary>
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.speech-vendor.example/priceorder.html#product14");
            this.Close();
        }

        private void btnLater_Click(object sender, RoutedEventArgs e)
        {
            // Closes without opening anything.
            this.Close();
        }

        private void btnOrderNow_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.speech-vendor.example/priceorder.html#product14");
            this.Close();
        }
    }
}
