/*
 * Code-behind for the main reader window. It opens modal dialogs behind a scrim, handles the
 * custom title bar, routes hot keys to either this window or the floating bar, converts text to
 * audio, and gates OCR by a page quota. Window_Loaded hands the window handle to the hot key
 * objects and wires the update and OCR-count service callbacks before firing those requests. The
 * service answers through the CallBack_ methods, which set nOCRAvailablePages. CreatePDF adds that
 * count to the locally stored count to decide whether to OCR all, some or none of a folder's
 * images. Several entry points check the GetVersion value of the stored serial number and show an
 * upgrade window for version 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using GALMENIX.View;
using System.Diagnostics;
using System.ComponentModel;
using NaturalReaderModel;
using System.Threading;
using System.Windows.Threading;
using NVROutput4;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System.Security.Cryptography;
using DevExpress.Pdf;
using Swift;


namespace GALMENIX
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Bounds saved by btnMax_Click just before it fills the work area, and restored on the
        /// next click.
        /// </summary>
        private Rect rcnormal = new Rect(0,0,0,0);
        /// <summary>
        /// Tracks whether btnMax_Click last filled the work area. Window_SizeChanged resets it to
        /// false before calling btnMax_Click, so that call saves the current bounds and then fills
        /// the work area.
        /// </summary>
        private Boolean bIsMax = false;

        /// <summary>
        /// Read by getmsghook for hot keys that arrive while this window is hidden.
        /// btnFloatingBar_Click replaces it, so hot keys always go to the newest bar.
        /// </summary>
        internal FloatingBar floatWindow;
        /// <summary>
        /// -1 means the server count is not known yet. CreatePDF then asks for it instead of
        /// starting OCR. CallBack_GetOCRPages sets the real count, GetOCRAvailablePages sets 0 for
        /// versions other than 1 and 2, and CallBack_CheckOCRPagesError sets -1 again.
        /// </summary>
        public int nOCRAvailablePages = -1;

        /// <summary>
        /// Set to true by getmsghook each time a hot key message arrives.
        /// </summary>
        public Boolean IsHotKey = false;


        public MainWindow()
        {
            // Built before InitializeComponent so floatWindow is never null when a hot key reaches
            // getmsghook.
            floatWindow = new FloatingBar(this);

            InitializeComponent();
        }

        public void ShowMoreVoicesWindow()
        {
            // Opens a modal window through ShowScrimmedDialog and returns once it closes.
            ConfirmBigWindow win = new ConfirmBigWindow();
            ShowScrimmedDialog(win);
            return;
        }
        public Boolean ShowConfirmWindow(string title, string content, string img, Boolean isOnlyOK)
        {
            // ShowScrimmedDialog blocks until the dialog closes, so IsClickOK holds the user's
            // final choice when it is returned.
            ConfirmWindow win = new ConfirmWindow(title, content, img, isOnlyOK);
            ShowScrimmedDialog(win);
            return win.IsClickOK;
        }
        
        public void ShowQRWindow()
        {
            QRWindow win = new QRWindow();
            ShowScrimmedDialog(win);
            return;
        }

        public void ShowConfigureWindow(ClsUtils.Upgrade upgradeType)
        {

            UpgradeWindow win;
            // Each upgrade type maps to a title and description for the upgrade window. Any value
            // with no case of its own falls to the default, which shows the OCR window.
            switch (upgradeType)
            {
                case ClsUtils.Upgrade.ReadLimited:
                    win = new UpgradeWindow("Text to speech", "", ClsUtils.Upgrade.ReadLimited);
                    break;
                case ClsUtils.Upgrade.MP3:
                    win = new UpgradeWindow("To MP3", "", ClsUtils.Upgrade.MP3);
                    break;
                case ClsUtils.Upgrade.PE:
                    win = new UpgradeWindow("Pronunciation Editor", "", ClsUtils.Upgrade.PE);
                    break;
                case ClsUtils.Upgrade.CC:
                    win = new UpgradeWindow("Conversation Control", "", ClsUtils.Upgrade.CC);
                    break;
                case ClsUtils.Upgrade.TypingEcho:
                    win = new UpgradeWindow("Typing Echo", "It reads text out aloud as the text is being typed by letter, word or sentence. This delivers real-time feedback to help you in improving your spelling.", ClsUtils.Upgrade.TypingEcho); break;

                case ClsUtils.Upgrade.WordPrediction:
                    win = new UpgradeWindow("Word Prediction", "NaturalReader automatically offers you the choices of the words while you are typing, greatly save your time.", ClsUtils.Upgrade.WordPrediction); break;

                case ClsUtils.Upgrade.SpellingCheck:
                    win = new UpgradeWindow("Spelling Check", "NaturalReader is able to check whether the words are correctly typed. This feature helps you to correct the typos too. ", ClsUtils.Upgrade.SpellingCheck); break;

                case ClsUtils.Upgrade.PdfEditing:
                    win = new UpgradeWindow("PDF Editing", "NaturalReader allows you to edit the text of the PDF.", ClsUtils.Upgrade.PdfEditing); break;

                case ClsUtils.Upgrade.ToCellphone:
                    win = new UpgradeWindow("Sync to cellphone", "You can transfer the text to your cellphone, so you can listen to it on your iOS, or Android smartphones.", ClsUtils.Upgrade.ToCellphone); break;

                case ClsUtils.Upgrade.BatchConverter:
                    win = new UpgradeWindow("Batch Converter", "Batch Converter allows you to convert multiple documents into audio files at the same time.", ClsUtils.Upgrade.BatchConverter); break;
                    
                case ClsUtils.Upgrade.OCR:
                    win = new UpgradeWindow("OCR Function", "", ClsUtils.Upgrade.OCR); break;
                
                default:
                    win = new UpgradeWindow("OCR Function", "", ClsUtils.Upgrade.OCR);
                    break;
                   
            }
            ShowScrimmedDialog(win);
        }

        public void ShowBCWindow()
        {
            BCWindow win = new BCWindow();
            ShowScrimmedDialog(win);
            return;
        }
        public void ShowSNWindow()
        {
            SNWindow win = new SNWindow();
            // Set before the dialog opens so SNWindow can read it.
            ClsUtils.ReEnterSnFlag = true;
            ShowScrimmedDialog(win);

            // On a positive result, Application.Restart starts a new process and Shutdown ends
            // this one, so the new serial number is read at the next startup.
            if (win.DialogResult == true)
            {
                //restart to apply the new serial number
                System.Windows.Forms.Application.Restart();
                System.Windows.Application.Current.Shutdown();
            }
        }

        public void ShowDeactiveWindow()
        {
            DeactiveWindow win = new DeactiveWindow();
            ShowScrimmedDialog(win);
        }
        public void ShowAboutUsWindow()
        {
            AboutWindow win = new AboutWindow();
            ShowScrimmedDialog(win);
        }

        public void deletefile(string dir) 
        {
            // Deletes only the files directly inside dir; subfolders are not touched. A file that
            // throws on delete is skipped and the loop goes on with the rest.
            string[] files = Directory.GetFiles(dir);
            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e) { }

            }
        }
        public NaturalReaderModel.Ocr AddFolderVM(string folderName)
        {
            NaturalReaderModel.Ocr newOCR;
            // An empty list, so the repository creates a folder with no images;
            // AddImageByImagePathList fills it later.
            System.Collections.Generic.List<string> tmpSingleFileName = new System.Collections.Generic.List<string>(); ;

            newOCR = ImageRepository.sharedInstance.CreateFolderWithImageList(folderName, tmpSingleFileName);

            return newOCR;
        }
        public void AddImageByImagePathList(System.Collections.Generic.List<string> imgPathList, NaturalReaderModel.Ocr tmpOCR)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)DataContext;
            DocumentListViewModel docListVM = mainVM.DocListVM;

            OcrImage image;
            // Each path is added to tmpOCR in list order. The returned OcrImage and the name taken
            // from the file are not used after the loop.
            for (int i = 0; i < imgPathList.Count; i++)
            {
                string imgPath = imgPathList[i];
                FileInfo fi = new FileInfo(imgPath);
                string name = fi.Name;

                string extension = fi.Extension;
                name = name.Replace(extension, "");

                image = ImageRepository.sharedInstance.AddImageToFolder(imgPath, tmpOCR);

            }
            // The list is reloaded once after all images are added. Its first entry is selected,
            // and if that entry is a capture document, the document tab is shown and the entry is
            // opened.
            docListVM.LoadData();
            ucDocList.docList.SelectedIndex = 0;


            if (ucDocList.docList.SelectedItem is CaptureDocumentViewModel)
            {
                changeTabContainerByIndex(0);

                CaptureDocumentViewModel cvm = (CaptureDocumentViewModel)ucDocList.docList.SelectedItem;
                cvm.OpenDocumentCommand.Execute(null);
            }

        }
        public void CreatePDF(NaturalReaderModel.Ocr tmpFolder)
        {
            // Version 3 starts OCR at once, with no quota check and no page limit.
            if ((int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 3)
            {
                OnlineOCRBarView tmpOCRBarView = ucOCRBar;
                tmpOCRBarView.setOCRParm(tmpFolder);
                tmpOCRBarView.StartOCR();
                return;
            }

            // While the server count is still -1, versions other than 0 only send the request and
            // raise the waiting popup; no OCR starts in this call. Version 0 goes to the else
            // branch even at -1.
            if (nOCRAvailablePages == -1 && (int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) != 0)
            {
                MainWindowViewModel mainVM = (MainWindowViewModel)DataContext;
                mainVM.IsPopGetOCRPages = true;
                GetOCRAvailablePages();
            }
            else
            {
                int localOCRPages = GetLocalOCRPages();
                // The quota is the server count plus the locally stored count. For example, 2 from
                // the server plus 1 local gives 3 pages.
                int availablePages = nOCRAvailablePages + localOCRPages;


                if (availablePages <= 0)
                {
                    ShowConfigureWindow(ClsUtils.Upgrade.OCR);
                }
                else
                {
                    int imgNum = tmpFolder.Images.Count;
                    // When the folder has more images than the quota, the user chooses between
                    // buying more pages and OCRing only what the quota covers.
                    if (availablePages < imgNum)
                    {
                        string content = "Your OCR quotes have only " + availablePages + " page(s) left.";
                        // A positive answer opens a purchase or upgrade page and OCRs nothing.
                        // Only a negative answer goes on to OCR.
                        if (ShowConfirmWindow("", content, "quotes", false))
                        {
                            if ((int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 0)
                                Process.Start("http://www.reader-vendor.example/priceorder.html#reader14");
                            else
                                PaidVersionUpgrade();
                        }
                        else
                        {
                            // Keeps only the first availablePages images. For example, a quota of
                            // 3 with 5 images removes 2 images starting at index 3. This changes
                            // the folder's own image list before it is passed to the OCR bar.
                            tmpFolder.Images.RemoveRange(availablePages, imgNum - availablePages);
                            OnlineOCRBarView tmpOCRBarView = ucOCRBar;
                            tmpOCRBarView.setOCRParm(tmpFolder);
                            tmpOCRBarView.StartOCR();

                        }
                    }
                    else
                    {
                        //don't freeze main windows for ocring
                        OnlineOCRBarView tmpOCRBarView = ucOCRBar;
                        // The OCR bar runs the job, so this method returns without waiting for the
                        // result.
                        tmpOCRBarView.setOCRParm(tmpFolder);
                        tmpOCRBarView.StartOCR();
                    }
                }
            }
        }

        public void PaidVersionUpgrade()
        {
            // Only a 16-character serial number can be split into the four query parameters. Any
            // other length opens the purchase page.
            if (SettingsRepository.sharedInstance.SN.Length != 16)
            {
                Process.Start("http://www.reader-vendor.example/priceorder.html#reader14");
            }
            else
            {
                // The groups are characters 0–3, 4–7, 8–11 and 12–15, passed as snkey1 through
                // snkey4.
                string item1 = (SettingsRepository.sharedInstance.SN).Substring(0, 4);
                string item2 = (SettingsRepository.sharedInstance.SN).Substring(4, 4);
                string item3 = (SettingsRepository.sharedInstance.SN).Substring(8, 4);
                string item4 = (SettingsRepository.sharedInstance.SN).Substring(12, 4);
                string strUpgrade = "http://www.reader-vendor.example/upgrade.php?snkey1=" + item1 + "&snkey2=" + item2 + "&snkey3=" + item3 + "&snkey4=" + item4;
                Process.Start(strUpgrade);
            }
        }
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;

            AddNew win = new AddNew(mainVM);

            ShowScrimmedDialog(win);
        }

        public void ShowScrimmedDialog(Window dlg)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;
            // The scrim stays on for as long as the modal dialog is open. ShowDialog blocks until
            // the dialog closes, and then the scrim is cleared.
            mainVM.IsShowScrim = true;
            // The embedded web reader is collapsed while the dialog is open. It is restored only
            // if the web page panel is still visible after the dialog closes.
            if (ucWebPage.Visibility == System.Windows.Visibility.Visible)
                ucWebPage.webReader.Visibility = System.Windows.Visibility.Collapsed;
            // Owner must be set before ShowDialog so CenterOwner can place the dialog over this
            // window.
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
            if (ucWebPage.Visibility == System.Windows.Visibility.Visible)
                ucWebPage.webReader.Visibility = System.Windows.Visibility.Visible;
            mainVM.IsShowScrim = false;
        }

        private void btnSpeaker_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;
            // Playback is stopped and pending messages are processed before the speaker popup
            // opens. Clearing the list selection means the current speaker is not shown as picked.
            mainVM.StopCommand.Execute(null);
            System.Windows.Forms.Application.DoEvents();
            ucSpeakerEx.speakerList.SelectedIndex = -1;

            mainVM.IsPopSpeakerOpen = true;
        }

        void SaveFileWhenClosing()
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;
            // NeedSave is set only when the rich editor is showing and has unsaved changes.
            if (mainVM.DXRichEditorVM.IsVisibility && mainVM.DXRichEditorVM.TextModified)
                mainVM.DXRichEditorVM.NeedSave = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            SaveFileWhenClosing();
            // Ends the whole process right after the save flag is set; no Closing handlers run.
            System.Environment.Exit(0);
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            // Restores the bounds saved on the previous click.
            if (bIsMax == true)
            {
                Left = rcnormal.Left;
                Top = rcnormal.Top;
                this.Width = rcnormal.Width;
                this.Height = rcnormal.Height;
                bIsMax = false;
            }
            else
            {
                // Saves the current bounds, then moves to (0,0) and takes the size of the work
                // area, so the window covers the screen without the taskbar area.
                rcnormal.X = this.Left;
                rcnormal.Y = this.Top;
                rcnormal.Width = this.Width;
                rcnormal.Height = this.Height;

                Left = 0.0;
                Top = 0.0;
                System.Windows.Rect rcWorkArea = System.Windows.SystemParameters.WorkArea;
                this.Width = rcWorkArea.Width;
                this.Height = rcWorkArea.Height;

                bIsMax = true;
            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void LibControlBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, so other buttons are ignored.
            // This lets the custom title bars move the window.
            if (e.LeftButton == MouseButtonState.Pressed) 
            this.DragMove();
        }

        private void ReaderControlBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void SpeedComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;

            // A non-numeric item gives a speed of 0. The setting stores the raw string, which
            // Window_Loaded later uses to select the item again.
            string strSpeed = SpeedComb.SelectedItem.ToString();
            mainVM.Speed = (int)(strSpeed.toInt() ?? 0);
            SettingsRepository.sharedInstance.Speed = strSpeed;
        }

        public void btnHelpShift_Click(object sender, RoutedEventArgs e)
        {
            HelpShiftWindow win = new HelpShiftWindow();
            ShowScrimmedDialog(win);
        }

        public void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;
            SettingsWindow win = new SettingsWindow(mainVM);
            ShowScrimmedDialog(win);
        }

        private void btnAdvanceSettings_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;
            // Toggles the reader toolbar. The button is checked when the toolbar is hidden and
            // unchecked when it is shown.
            Boolean bShow = !mainVM.IsShowReaderToolBar;
            mainVM.IsShowReaderToolBar = bShow;
            if (bShow)
            {
                btnAdvanceSettings.IsChecked = false;
            }
            else
            {
                btnAdvanceSettings.IsChecked = true;
            }
        }
        private void btnFloatingBar_Click(object sender, RoutedEventArgs e)
        {
            // A new bar is created on every click and replaces floatWindow. The main window is
            // hidden, and getmsghook uses that hidden state to send hot keys to the bar.
            floatWindow = new FloatingBar(this);
            floatWindow.Owner = this;
            Hide();
            floatWindow.Show();
        }

        public void ShowCaptureBar()
        {
            // Hides this window while the capture bar is shown; the capture bar receives this
            // window as its argument.
            CaptureBarWindow win = new CaptureBarWindow(this);
            Hide();
            win.Show();
        }

        /// <summary>
        /// The order matters here. The window handle exists by Loaded, so it can be given to both
        /// hot key objects. The message hook is attached before registerHotkeys, so the first key
        /// presses are not lost. Every service callback is assigned before the request that fires
        /// it. Any exception shows its message and skips all later steps, including the
        /// registration thread.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ucSpeakerEx.InitData();
                SpeedComb.SelectedItem = SettingsRepository.sharedInstance.Speed;            

                changeTabContainerByIndex(0);

           
                WindowInteropHelper tmpHwnd = new WindowInteropHelper(this);
                IntPtr tmpPtr = tmpHwnd.Handle;
                NaturalReaderModel.HotKey.SharedInstance().receiveHandle = tmpPtr;
            
                ClassHotKey.clsHK tmpHk = ClassHotKey.clsHK.SharedInstance();

                tmpHk.hwnd = tmpPtr;
                tmpHk.setHwnd();
                
                tmpHk.sendmsghook += new ClassHotKey.clsHK.MSGHooK(getmsghook);
                SettingsRepository.sharedInstance.registerHotkeys();

                ClsCheckService.sharedInstance.CheckOSNoUpdateCallback = CallBack_OSNoUpdate;
                ClsCheckService.sharedInstance.CheckOSSuggestUpdateCallback = CallBack_OSSuggestUpdate;
                ClsCheckService.sharedInstance.CheckOSUpdateSuccessCallback = CallBack_OSForceUpdate;
                ClsCheckService.sharedInstance.CheckOSUpdateErrorCallback = CallBack_OSUpdateError;

                ClsCheckService.sharedInstance.CheckNoUpdateCallback = CallBack_NoUpdate;
                ClsCheckService.sharedInstance.CheckUpdateSuccessCallback = CallBack_UpdateSuggest;
                ClsCheckService.sharedInstance.CheckUpdateErrorCallback = CallBack_UpdateError;
                CheckVersionUpdate();

                //update  OCR pages
                ClsCheckService.sharedInstance.GetOCRNumCallback = CallBack_GetOCRPages;
                ClsCheckService.sharedInstance.CheckErrorCallback = CallBack_CheckOCRPagesError;
                ClsCheckService.sharedInstance.setOCRNumErrorCallback = CallBack_SetOCRError;
                GetOCRAvailablePages();


                // Registration is checked off the UI thread so startup does not wait for it.
                Thread checkreg_thread = new Thread(new ThreadStart(checkreg));
                checkreg_thread.Start();  
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        
        void checkreg()
        {
            // If CheckReg returns "false", in any letter case, the process exits at once. Any
            // other reply lets it go on.
            string tmpMachine = ClassLibrarySN.CLsSNCheck.Instance.GetMachineCode();
                string tmpRegNR = SettingsRepository.sharedInstance.SN;
                if (ClsUtils.sharedInstance.CheckReg(tmpRegNR, tmpMachine).ToLower() == ("false"))
                    System.Environment.Exit(0);                                
        }

        void CheckVersionUpdate()
        {
            string machineCode = SettingsRepository.sharedInstance.SN;

            // The app version sent is major.minor. For example, an assembly version of 14.2 gives
            // "14.2".
            string minorString = System.Windows.Application.ResourceAssembly.GetName().Version.Minor.ToString();
            string majorString = System.Windows.Application.ResourceAssembly.GetName().Version.Major.ToString();
            string appVersion = majorString + "." + minorString;

            OperatingSystem osInfo = Environment.OSVersion;
            int majorInt = osInfo.Version.Major;
            int minorInt = osInfo.Version.Minor;
            string osVersionString = majorInt.ToString() + "." + minorInt.ToString();

            // When kernel32.dll exists, the OS version comes from its product major and minor
            // parts, replacing the value from Environment.OSVersion. For example, a product
            // version of 10.0 gives "win10.0".
            string desPath = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\kernel32.dll";
            if (File.Exists(desPath))
            {
                FileVersionInfo verInfo = FileVersionInfo.GetVersionInfo(desPath);
                osVersionString = verInfo.ProductMajorPart.ToString() + "." + verInfo.ProductMinorPart.ToString();
            }

            // Version 0 sends "win" plus the app's major number with the minor number. All other
            // versions send "win" plus the OS version with the full app version, and so take the
            // OS update callbacks.
            if ((int)ClsUtils.sharedInstance.GetVersion(machineCode) == 0)
            {   // trial version	
                ClsCheckService.sharedInstance.checkUpdate("win" + majorString, minorString);
            }
            else
            {
                ClsCheckService.sharedInstance.checkOSUpdate("win" + osVersionString, appVersion);
            }
        }

        static bool IsWebAddress(string address)
        {
            Uri uri;
            // Only absolute http and https addresses pass. This keeps every update callback from
            // starting any other kind of address.
            return Uri.TryCreate(address, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        void CallBack_OSNoUpdate()
        { 
        }
        void CallBack_OSSuggestUpdate(string address)
        {
            // Opens the address only if the user confirms and it is a web address.
            if (ShowConfirmWindow("", "A new version is released, do you want to update it?", "updatesuggest", false))
            {
                if (IsWebAddress(address))
                    Process.Start(address);
            }
        }
        void CallBack_OSForceUpdate(string address)
        {
            // The process exits whatever the user chooses. It also exits if opening the address
            // throws.
            if (ShowConfirmWindow("", "This version doesn't support the new operating system, please update to a newer version.", "updateforce", true))
            {
                try
                {
                    if (IsWebAddress(address))
                        Process.Start(address);
                }
                catch (Exception) { Environment.Exit(0); }

            }
            Environment.Exit(0);
        }
        void CallBack_OSUpdateError()
        {
        }
        void CallBack_NoUpdate()
        {
        }
        void CallBack_UpdateSuggest(string address, string subversion)
        {
            if (ShowConfirmWindow("", "A new version is released, do you want to update it?", "updatesuggest", false))
            {
                if (IsWebAddress(address))
                    Process.Start(address);
            }
        }
        void CallBack_UpdateError()
        {
        }

        //update OCR pages
        void CallBack_GetOCRPages(string Count)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;
            // Clears the waiting popup. The count comes from the server as text and is parsed as
            // an integer.
            mainVM.IsPopGetOCRPages =  false;
            nOCRAvailablePages = Convert.ToInt32(Count);
        }
        void CallBack_CheckOCRPagesError()
        {           
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;
            // Setting -1 again makes the next CreatePDF request the count again instead of using
            // an old value.
            nOCRAvailablePages = -1;
            // The busy message shows only while the waiting popup is up and a document is
            // selected.
            if (ucDocList.docList.SelectedIndex >= 0 && mainVM.IsPopGetOCRPages)  
                ShowConfirmWindow("", "The server is busy now, please try it later.", "", true);
            mainVM.IsPopGetOCRPages = false;
        }        
        void CallBack_SetOCRError()
        {
        }
                
        internal void GetOCRAvailablePages()
        {
            string machineCode = SettingsRepository.sharedInstance.SN;
            // Only versions 1 and 2 ask the server; the answer comes later through
            // CallBack_GetOCRPages or CallBack_CheckOCRPagesError. Every other version gets a
            // server count of 0 at once, so only local pages count.
            if ((int)ClsUtils.sharedInstance.GetVersion(machineCode) == 1 || (int)ClsUtils.sharedInstance.GetVersion(machineCode) == 2)
            {
                ClsCheckService.sharedInstance.checkOCRNum(machineCode);
            }
            else
            {
                nOCRAvailablePages = 0;
            }
        }

        public int GetLocalOCRPages()
        {
            int OCRPages = 0;
            string tmpOCRString = ClsUtils.sharedInstance.readOCRNum();
            // Pending window messages are processed before the stored text is parsed.
            System.Windows.Forms.Application.DoEvents();
            try
            {
                // Text that cannot be parsed counts as 0 pages.
                OCRPages = Convert.ToInt32(tmpOCRString);
            }
            catch (Exception) { }
            return OCRPages;
        }

        public void SaveLocalOCRPages(int reducePages)
        {
            int availableOCRPages = GetLocalOCRPages() - reducePages;
            // Never stores a negative count. For example, 1 local page minus 3 stores 0.
            if (availableOCRPages < 0) availableOCRPages = 0;
            ClsUtils.sharedInstance.writeOCRNum(availableOCRPages.ToString());
        }

        public void ReduceTotalOCRPages(int reducePages)
        {
            string machineCode = SettingsRepository.sharedInstance.SN;
            // Version 3 does not use the quota, so nothing is taken off.
            if ((int)ClsUtils.sharedInstance.GetVersion(machineCode) == 3)
                return;

            // Each call takes off one page, from the local store for version 0. For other versions
            // it is taken from the server count while that count is above 0, and from the local
            // store otherwise.
            if ((int)ClsUtils.sharedInstance.GetVersion(machineCode) == 0)
            {//trial      
                SaveLocalOCRPages(1);
            }
            else
            {//paid
                if (nOCRAvailablePages > 0)
                {
                    int reduce = 1;
                    ClsCheckService.sharedInstance.setOCRNum(reduce.ToString(), machineCode);
                }
                else
                    SaveLocalOCRPages(1);
            }
        }
        void getmsghook(IntPtr hotKeyId) // key
        {

            try
            {
                // Hot key IDs arrive as a pointer value and are compared as decimal strings. Each
                // case checks whether this window is visible to decide whether it or the floating
                // bar acts. Any exception is swallowed, so a failing hot key does nothing.
                IsHotKey = true;

                MainWindowViewModel tmpVM = (MainWindowViewModel)this.DataContext;
                FloatingBarViewModel tmpFL = (FloatingBarViewModel)floatWindow.DataContext;
                object sender = new object();

                switch (hotKeyId.ToString())
                {
                    case "1000": //play/stop
                        if (this.Visibility == Visibility.Visible)
                        {
                            // In the main window, play and stop act only when the PDF or rich
                            // editor view is showing. IsPlayShow chooses between the two calls.
                            if (tmpVM.DXPDFVM.IsVisibility || tmpVM.DXRichEditorVM.IsVisibility)
                            {

                                if (tmpVM.IsPlayShow)
                                {
                                    tmpVM.ChangeLength(sender);
                                }
                                else
                                {
                                    tmpVM.StopVoice(sender);
                                }
                            }

                        }
                        else
                        {
                            if (tmpFL.IsPlayShow)
                            {
                                tmpFL.Play(sender);
                            }
                            else
                            {                                
                                tmpFL.Stop(sender);
                            }
                        }
                        break;
                    case "1001"://tomp3
                        // In the main window this runs the same path as the MP3 button. In the
                        // floating bar it converts only while IsPlayShow is true.
                        if (this.Visibility == Visibility.Visible)
                            btnMP3_Click(null, null);
                        else
                            if (tmpFL.IsPlayShow)
                                tmpFL.convertmp3(sender);
                        break;
                    case "1002"://tofloatbar
                        if (this.Visibility == Visibility.Visible)
                        {
                            // Voice is stopped and messages are processed before the switch to the
                            // floating bar. This key does nothing while the main window is hidden.
                            tmpVM.StopVoice(sender);
                            System.Windows.Forms.Application.DoEvents();
                            btnFloatingBar_Click(null, null);
                        }
                        break;
                    case "1003": //pauseplay
                        if (this.Visibility == Visibility.Visible)
                        {
                            // The double negation means the PDF or rich editor view is showing.
                            // Pause is sent only when IsPlayShow is false.
                            if (!(!tmpVM.DXPDFVM.IsVisibility && !tmpVM.DXRichEditorVM.IsVisibility))
                            {
                                if (!tmpVM.IsPlayShow)
                                    tmpVM.PauseVoice(sender);
                            }
                        }
                        else
                        {
                            if (!tmpFL.IsPlayShow)
                                tmpFL.PauseVoice(sender);
                        }
                        break;
                    case "1004": //rate+
                        // Speed stays within -10 to 10. At 10 this key does nothing. The combo box
                        // is updated on the window's dispatcher so the shown rate matches.
                        if (tmpVM.Speed < 10)
                        {
                            tmpVM.Speed = tmpVM.Speed + 1;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                SpeedComb.SelectedItem = tmpVM.Speed.ToString();
                            }));

                        }
                        break;
                    case "1005": //rate-
                        if (tmpVM.Speed > -10)
                        {
                            tmpVM.Speed = tmpVM.Speed - 1;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                SpeedComb.SelectedItem = tmpVM.Speed.ToString();
                            }));
                        }
                        break;

                    case "1006":// changevoice
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Moves to the next speaker and wraps to the first. For example, with
                            // 3 speakers and a stored Reader of "2", the index becomes 0. A
                            // non-numeric Reader counts as 0 and becomes 1. The index is read from
                            // the setting, not from SpeakerIndex.
                            int count = tmpVM.SpeakerVM.SpeakerList.Count;
                            int i = (int)(SettingsRepository.sharedInstance.Reader.toInt() ?? 0);
                            if (i < count - 1)
                                i++;
                            else
                                i = 0;

                            tmpVM.SpeakerVM.SpeakerIndex = i;
                            tmpVM.SpeakerVM.SpeakerName = tmpVM.SpeakerVM.SpeakerList[i];
                            tmpVM.SpeakerVM.SpeakerLang = tmpVM.SpeakerVM.LangList[i];
                            SettingsRepository.sharedInstance.Reader = i.ToString();

                        }));
                        break;
                }
            }
            catch (Exception)
            {
            }

        }

        IntPtr sourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) //hotkey
        {
            // Returns zero and leaves handled unchanged.
            return IntPtr.Zero;
        }

        
        private void btnTabDocument_Click(object sender, RoutedEventArgs e)
        {
            changeTabContainerByIndex(0);
        }
        private void btnTabImage_Click(object sender, RoutedEventArgs e)
        {
            changeTabContainerByIndex(1);
        }
        private void btnTabWeb_Click(object sender, RoutedEventArgs e)
        {
            changeTabContainerByIndex(2);
        }

        public void NewWebPage()
        {
            changeTabContainerByIndex(2);
            // Shows the web tab and loads an empty page into the web reader.
            ucWebPage.webReader.Navigate("about:blank");

		}

        public void changeTabContainerByIndex(int nIndex)
        {
            // Index 0 and any value outside 0–2 show the document list. Index 1 hides both the
            // document list and the web page without checking a tab button. Index 2 shows the web
            // page. The web reader is collapsed whenever the web page is hidden.
            switch (nIndex)
            {
                case 0:
                    ucDocList.Visibility = System.Windows.Visibility.Visible;
                    ucWebPage.Visibility = System.Windows.Visibility.Hidden;
                    ucWebPage.webReader.Visibility = System.Windows.Visibility.Collapsed;

                    btnTabDocument.IsChecked = true;
                    break;
                case 1:
                    ucDocList.Visibility = System.Windows.Visibility.Hidden;
                    ucWebPage.Visibility = System.Windows.Visibility.Hidden;
                    ucWebPage.webReader.Visibility = System.Windows.Visibility.Collapsed;

                    break;
                case 2:
                    ucDocList.Visibility = System.Windows.Visibility.Hidden;
                    ucWebPage.Visibility = System.Windows.Visibility.Visible;
                    ucWebPage.webReader.Visibility = System.Windows.Visibility.Visible;

                    btnTabWeb.IsChecked = true;
                    break;
                default:
                    ucDocList.Visibility = System.Windows.Visibility.Visible;
                    ucWebPage.Visibility = System.Windows.Visibility.Hidden;
                    ucWebPage.webReader.Visibility = System.Windows.Visibility.Collapsed;

                    btnTabDocument.IsChecked = true;
                    break;
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Clears the menu selection before the popup opens. Opening is skipped if it is
            // already open.
            menuViewControl.menuList.SelectedIndex = -1;
            if (!Pop_menu.IsOpen)
                Pop_menu.IsOpen = true;
        }

        /// <summary>
        /// Order of checks: version 0 gets the upgrade window, then an online voice is refused
        /// before any settings are read. The text is the editor selection, or the whole document if
        /// the trimmed selection is empty. In the PDF view the selection is used only when
        /// IsManualSelected, and on any error all text is used. Empty text converts nothing.
        /// </summary>
        private void btnMP3_Click(object sender, RoutedEventArgs e)
        {
            if ((int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 0)
            {
                ShowConfigureWindow(ClsUtils.Upgrade.MP3);
                return;
            }
            ClsOutput clsVoice = new ClsOutput();
            // The handler copies the options chosen in the convert form back into settings when
            // that form closes.
            clsVoice.ConvertFormClosed += new ClsOutput.ConvertFormClosedEventHandler(Mp3FormClosed);
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;

            if (mainVM.SpeakerVM.IsOfflineVoice == false)
            {
                System.Windows.Forms.MessageBox.Show("Can not Convert Audio By Online Voice");
                return;
            }

            int nVoiceIndex = mainVM.SpeakerVM.SpeakerIndex;
            int nVoiceRate = mainVM.Speed;
            // Options stored as text that is not numeric count as 0.
            int Optioncontrol = (int)((SettingsRepository.sharedInstance.OptionControl).toInt() ?? 0);
            int Simplycontrol = (int)((SettingsRepository.sharedInstance.SimplyControl).toInt() ?? 0);
            int mp3OGG = (int)((SettingsRepository.sharedInstance.MP3Ogg).toInt() ?? 0);

            clsVoice.SetVoice(nVoiceIndex);
            clsVoice.SetRate(nVoiceRate);
            clsVoice.SetFormat(SettingsRepository.sharedInstance.AudioFormat);
            clsVoice.SetMp3Ogg(mp3OGG);
            clsVoice.SetOptionControl(Optioncontrol);
            clsVoice.SetSimplyControl(Simplycontrol);
           
            clsVoice.SetBackImagePath(System.Windows.Forms.Application.StartupPath + "/res/convert/");
			// XML support is on only for versions 2 and 3.
			if ((int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 3 || (int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 2)
                clsVoice.SetIsSupportXml(true);
            else
                clsVoice.SetIsSupportXml(false);
            
            // The output name is the top bar title with backslashes turned into spaces, followed
            // by a timestamp down to milliseconds, so repeated conversions get different names.
            clsVoice.setOriFileName(mainVM.TopBarTitle.Replace("\\", " ") + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff"));
            // An empty AudioPath sends output to the documents folder under USERPROFILE. Otherwise
            // a backslash is added to the stored path.
            if (SettingsRepository.sharedInstance.AudioPath == "")
                clsVoice.SetSavePath(System.Environment.GetEnvironmentVariable("USERPROFILE") + "\\documents\\");
            else
                clsVoice.SetSavePath(SettingsRepository.sharedInstance.AudioPath + "\\");
            
            
            string strText = "";
         
            if (mainVM.DXRichEditorVM.IsVisibility)
            {
                string str = dxRichView.richEditControl1.Document.GetText(dxRichView.richEditControl1.Document.Selection);
                str = str.Trim();
                if (str.Length > 0)
                    strText = str;
                else
                    strText = dxRichView.richEditControl1.Document.Text;
            }
            else
            {
                try
                {
                    if (dxPDFView.IsManualSelected)
                    {
                        string str = dxPDFView.pdfReader.Document.SelectionResults.Text;
                        str = str.Trim();
                        if (str.Length > 0)
                            strText = str;
                        else
                            strText = dxPDFView.getAllText();
                    }
                    else
                        strText = dxPDFView.getAllText();
                }
                catch(Exception ex){
                    strText = dxPDFView.getAllText();
                }
            }
            if (strText != "")
                clsVoice.TranStr(ClsUtils.sharedInstance.normolize(PEManager.SharedInstance().replacePEditorWord(strText)));

        }

        void Mp3FormClosed(string formate, int mp3OGG, int simControl, int Optioncontrol, string savepath)
        {
            // Stored as strings, the form that btnMP3_Click reads back with toInt on the next
            // conversion.
            SettingsRepository.sharedInstance.OptionControl = Optioncontrol.ToString();
            SettingsRepository.sharedInstance.SimplyControl = simControl.ToString();
            SettingsRepository.sharedInstance.AudioFormat = formate;
            SettingsRepository.sharedInstance.MP3Ogg = mp3OGG.ToString();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MainWindow win = (MainWindow)sender;
            double padding = 14;
            MainWindowViewModel mainVM = (MainWindowViewModel)win.DataContext;
            if (mainVM != null)
            {
                // The scrim size follows the window, less a 6-pixel border and 14 pixels of
                // padding. The height also takes off 200 and is then halved. For example, 1000×800
                // gives a width of 980 and a height of (800−6−14−200)/2 = 290.
                mainVM.PopScrimWidth = this.ActualWidth - 6 - padding;
                mainVM.PopScrimHeight = (this.ActualHeight - 6 - padding - 200) / 2;
            }

            // If the window grows past the work area, bIsMax is cleared first, so btnMax_Click
            // saves the current bounds and then sizes the window to the work area.
            if (this.ActualHeight > SystemParameters.WorkArea.Height || this.ActualWidth > SystemParameters.WorkArea.Width)
            {
                WindowState = WindowState.Normal;
                bIsMax = false;
                btnMax_Click(null, null);
            }


        }

        private void btnToMobile_Click(object sender, RoutedEventArgs e)
        {
            // Version 0 gets the upgrade window instead of the QR window.
            if ((int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 0)
            {
                ShowConfigureWindow(ClsUtils.Upgrade.ToCellphone);
                return;
            }
            ShowQRWindow();
        }

        private void btnCancelListenNow_Click(object sender, RoutedEventArgs e)
        {
            WebPanelViewModel webpanelVM = (WebPanelViewModel)ucWebPage.DataContext;
            webpanelVM.IsListenNow = false;
        }

        private void btnOthers_Click(object sender, RoutedEventArgs e)
        {
            otherMenuViewControl.otherList.SelectedIndex = -1;
            Pop_others.IsOpen = true;
        }

        private void btnCancelLoading_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;
            // Closes the loading popup and goes back to the library.
            mainVM.IsPopLoadDocument = false;
            mainVM.BackToLibCommand.Execute(null);
        }

        private void btnCancelGetOCRPages_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel mainVM = (MainWindowViewModel)this.DataContext;
            // Only closes the waiting popup. A server answer that arrives later still sets
            // nOCRAvailablePages.
            mainVM.IsPopGetOCRPages = false;
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            AdWindow win = new AdWindow("upgrade");
            ShowScrimmedDialog(win);
        }

        internal void ShowAppsAdWindow()
        {
            AdWindow win;
            // Version 0 gets the "appsfree" ad; all other versions get "apps".
            if ((int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 0)
                win = new AdWindow("appsfree");
            else
                win = new AdWindow("apps");        
            
            ShowScrimmedDialog(win);
        }

        internal void ShowOCRUsageWindow()
        {
            OCRUsageWindow win = new OCRUsageWindow();
            ShowScrimmedDialog(win);
        }
    }
}
