/*
 * Shows the list of speaker voices and reacts when one is picked. InitData chooses the starting
 * voice from saved settings, writes its index, name and language into the SpeakerListViewModel
 * data context, and then asks that model for trial voices. Picking an installed voice copies it
 * into the main window's speaker view model and saves its index as the Reader setting. Picking a
 * trial voice asks for confirmation and starts a download through the main window's download bar,
 * unless another download is running. ListHeight is a bindable value whose changes are forwarded
 * as PropertyChanged.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using Swift;

namespace GALMENIX.View
{
    public partial class SpeakerListView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed after the null check from being invoked as
            // null.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only forwards the change as PropertyChanged; the list itself is not touched here.
        /// </summary>
        internal static void OnListHeightPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var obj = ((SpeakerListView)dependencyObject);
            obj.OnPropertyChanged("ListHeight");
        }

        public SpeakerListView()
        {
            InitializeComponent();
        }

        internal virtual void ListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            // The item's DataContext is either an installed voice or, in the else branch, assumed
            // to be a trial voice; any other type fails the cast there.
            var t = (ListBoxItem)sender;
            // The speaker state lives on the main window's view model, reached through
            // Application.Current.MainWindow.
            var win = (MainWindow)Application.Current.MainWindow;
            var mainVM = (MainWindowViewModel)win.DataContext;
            var vm = mainVM.SpeakerVM;
            if (t.DataContext is LocalVoiceViewModel)
            {
                var localVoiceVM = (LocalVoiceViewModel)t.DataContext;
                vm.SpeakerIndex = localVoiceVM.SpeakerIndex;
                vm.SpeakerLang = localVoiceVM.SpeakerLang;
                vm.SpeakerName = localVoiceVM.SpeakerName;
                // Stored as text; InitData reads it back with toInt to restore the selection on
                // the next start.
                SettingsRepository.sharedInstance.Reader = localVoiceVM.SpeakerIndex.ToString();
            }
            else
            {
                var trialVM = (TrialVoiceViewModel)t.DataContext;
                // The IsDownloading flag on the main view model keeps a second download from
                // starting while one runs.
                if (mainVM.IsDownloading)
                    win.ShowConfirmWindow("", "Other voice is downloading, please try it later.", "", true);
                else
                    if (win.ShowConfirmWindow("", "You can use other functions while downloading the voice.", "", false))
                    {
                        mainVM.IsDownloading = true;
                        // The installer goes into a download folder under the application's
                        // startup path, named after the speaker with an .exe extension.
                        win.ucDownloadingBar.setDownloadParm(trialVM.DownloadPath, trialVM.SpeakerName, System.Windows.Forms.Application.StartupPath + @"/download/" + trialVM.SpeakerName + ".exe");

                        win.ucDownloadingBar.StartDownload();
                        // DoEvents processes pending window messages so the window can update
                        // after the download starts.
                        System.Windows.Forms.Application.DoEvents();
                    }
            }
            // The speaker popup closes after every pick, including a blocked or declined download.
            mainVM.IsPopSpeakerOpen = false;
        }

        public virtual void InitData()
        {
            var vm = (SpeakerListViewModel)DataContext;

            vm.IsOfflineVoice = SettingsRepository.sharedInstance.IsOffline;
            // A null result from toInt falls back to index 0.
            var idx = SettingsRepository.sharedInstance.Reader.toInt().GetValueOrDefault();

            // When GetVersion returns 0 for the stored SN, a saved trialreader name can override
            // the index.
            if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 0)
            {
                string sName = SettingsRepository.sharedInstance.getXMLvalue("trialreader", "");
                if (sName != "")
                {
                    for (int i = 0; i < vm.SpeakerList.Count; i++)
                    {
                        // The first speaker whose name contains the saved name, ignoring case,
                        // wins; with no match the Reader index stays.
                        if (vm.SpeakerList[i].ToLower().IndexOf(sName.ToLower()) != -1)
                        {
                            idx = i;
                            break;
                        }
                    }
                }

                // Cleared after use, so the saved name applies only once.
                SettingsRepository.sharedInstance.setXMLvalue("trialreader", "");
            }
            try
            {
                speakerList.SelectedIndex = idx;
                // Selecting past the list throws nothing, so reading the name here probes the index.
                vm.SpeakerName = vm.SpeakerList[idx];
            }
            catch (Exception)
            {
                // An index past the list resets the saved Reader setting and the selection to the
                // first voice.
                SettingsRepository.sharedInstance.Reader = "0";
                idx = 0;
                speakerList.SelectedIndex = 0;
            }
            // SpeakerList and LangList are indexed together, so they must have the same count and
            // order as the list items. With no installed voice the starting name and language stay.
            vm.SpeakerIndex = idx;
            if (vm.SpeakerList.Count > 0)
            {
                vm.SpeakerName = vm.SpeakerList[idx];
                vm.SpeakerLang = vm.LangList[idx];
            }
            // The trial voices that can be downloaded follow the installed ones. Without the list
            // (no connection) only the installed voices are offered.
            try { vm.GetTrialVoices(); } catch (Exception) { }
        }

        public virtual double? ListHeight
        {
            get
            {
                return (double?)GetValue(ListHeightProperty);
            }
            set
            {
                SetValue(ListHeightProperty, value);
            }
        }

        public static DependencyProperty ListHeightProperty
        {
            get;
            set;
        }

        static SpeakerListView()
        {
            // The registered default is double.NaN; the wrapper reads the value back as a double?.
            ListHeightProperty = DependencyProperty.Register("ListHeight", typeof(double), typeof(SpeakerListView), new PropertyMetadata(double.NaN, OnListHeightPropertyChanged));
        }
    }
}
