/*
 * A WPF user control for choosing a speech voice, either offline from SpeakerComb or online from a
 * language combo and a speaker combo that the view model fills. The chosen voice is published
 * through the VoiceName, VoiceIndex and VoiceLang dependency properties, and each of their change
 * callbacks re-raises PropertyChanged. InitData loads the combo selections from
 * SettingsRepository, btnOK_Click writes them back and then runs the view model's confirm command,
 * and btnClose_Click reverts to the stored values. It also starts trial voice downloads through
 * the main window's downloading bar, enabling a download button only while the matching voice
 * folder is absent. Every handler casts DataContext to SpeakerSelectorViewModel, so that must be
 * the data context.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Swift;
namespace GALMENIX.View
{
    /// <summary>
    /// SpeakerSelectorView.xaml 的交互逻辑
    /// </summary>
    public partial class SpeakerSelectorView : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by OnPropertyChanged from each dependency property callback, so bindings that
        /// only watch INotifyPropertyChanged also see the voice changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Registers the three dependency properties with defaults of empty string, 0 and empty
        /// string, and attaches the callbacks that forward changes to PropertyChanged.
        /// </summary>
        static SpeakerSelectorView()
        {
            VoiceNameProperty = DependencyProperty.Register("VoiceName", typeof(string), typeof(SpeakerSelectorView), new PropertyMetadata(string.Empty, OnVoiceNamePropertyChanged));
            VoiceIndexProperty = DependencyProperty.Register("VoiceIndex", typeof(int), typeof(SpeakerSelectorView), new PropertyMetadata(0, OnVoiceIndexPropertyChanged));
            VoiceLangProperty = DependencyProperty.Register("VoiceLang", typeof(string), typeof(SpeakerSelectorView), new PropertyMetadata(string.Empty, OnVoiceLangPropertyChanged));
        }

        public virtual string VoiceName
        {
            get { return GetValue(VoiceNameProperty) as string; }
            set { SetValue(VoiceNameProperty, value); }
        }
        public static DependencyProperty VoiceNameProperty { get; set; }

        /// <summary>
        /// In offline mode this holds the SpeakerComb position. In online mode it holds the value
        /// from model.OnlineSpeakerIndexList at the online speaker position, not the combo position
        /// itself.
        /// </summary>
        public virtual int? VoiceIndex
        {
            get { return (int?)GetValue(VoiceIndexProperty); }
            set { SetValue(VoiceIndexProperty, value); }
        }
        public static DependencyProperty VoiceIndexProperty { get; set; }
        // Provider Lang
        public virtual string VoiceLang
        {
            get { return GetValue(VoiceLangProperty) as string; }
            set { SetValue(VoiceLangProperty, value); }
        }
        public static DependencyProperty VoiceLangProperty { get; set; }

        // Create the OnPropertyChanged method to raise the event
        internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public SpeakerSelectorView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the saved selections into the three combos. It publishes the voice properties only
        /// when SpeakerComb had no selection before the call (oldSel == -1), which marks the first
        /// initialization. Later calls only move the combos.
        /// </summary>
        public virtual void InitData()
        {
            // This must be captured before SelectedIndex is assigned below, or the first-run test
            // would never see -1.
            var oldSel = SpeakerComb.SelectedIndex;

            var model = ((SpeakerSelectorViewModel)DataContext);
            model.IsOfflineVoice = SettingsRepository.sharedInstance.IsOffline;
            // Only Reader is guarded. If its conversion throws, the stored value is reset to "0"
            // so the next load starts from the first offline speaker. A null result from toInt
            // falls back to 0 through GetValueOrDefault.
            try
            {
                this.SpeakerComb.SelectedIndex = (int)SettingsRepository.sharedInstance.Reader.toInt().GetValueOrDefault();
            }
            catch (Exception)
            {
                SettingsRepository.sharedInstance.Reader = "0";
                this.SpeakerComb.SelectedIndex = 0;
            }
            // The language must be set before the speaker. Changing it fires
            // OnlineLangCombo_SelectionChanged, which reloads the speaker list and resets the
            // speaker to 0. Setting the speaker afterwards lets the stored OnLineVoiceIndex win.
            this.OnlineLangCombo.SelectedIndex = (int)SettingsRepository.sharedInstance.OnLineLangIndex.toInt().GetValueOrDefault();
            this.OnlineSpeakerCombo.SelectedIndex = (int)SettingsRepository.sharedInstance.OnLineVoiceIndex.toInt().GetValueOrDefault();
            if (oldSel == -1)
            {
                if (model.IsOfflineVoice == true)
                {
                    this.VoiceIndex = (int)SettingsRepository.sharedInstance.Reader.toInt().GetValueOrDefault();
                    VoiceName = SpeakerComb.SelectedItem.ToString();
                    // SpeakerComb.Tag holds a List<string> of language names parallel to the
                    // combo's items, so it is read at the same position as the selected speaker.
                    var lst = (List<string>)SpeakerComb.Tag;
                    VoiceLang = lst[SpeakerComb.SelectedIndex];
                }
                else
                {
                    // Here the name comes from the combo item. btnOK_Click reads
                    // model.OnlineSpeakerList at the same position instead.
                    VoiceIndex = model.OnlineSpeakerIndexList[OnlineSpeakerCombo.SelectedIndex];
                    VoiceName = OnlineSpeakerCombo.SelectedItem.ToString();
                    VoiceLang = OnlineLangCombo.SelectedItem.ToString();
                }
            }
        }

        /// <summary>
        /// The three callbacks are identical apart from the property name they report.
        /// </summary>
        internal static void OnVoiceNamePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var that = (SpeakerSelectorView)dependencyObject;
            that.OnPropertyChanged("VoiceName");
        }
        internal static void OnVoiceIndexPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var that = (SpeakerSelectorView)dependencyObject;
            that.OnPropertyChanged("VoiceIndex");
        }
        internal static void OnVoiceLangPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var that = (SpeakerSelectorView)dependencyObject;
            that.OnPropertyChanged("VoiceLang");
        }

        internal virtual void SpeakerComb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Only flips the mode on the view model. Nothing is saved or published until btnOK_Click
        /// runs.
        /// </summary>
        internal virtual void radioOnline_Click(object sender, RoutedEventArgs e)
        {
            var model = ((SpeakerSelectorViewModel)this.DataContext);
            model.IsOfflineVoice = false;
        }

        internal virtual void radioOffline_Click(object sender, RoutedEventArgs e)
        {
            var model = ((SpeakerSelectorViewModel)this.DataContext);
            model.IsOfflineVoice = true;
        }

        /// <summary>
        /// Hides the popup and publishes the voice from whichever mode is active. It then saves all
        /// combo positions and runs SpeakerConfirmCommand last, so the command sees both the new
        /// properties and the saved settings.
        /// </summary>
        internal virtual void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var model = ((SpeakerSelectorViewModel)this.DataContext);
            model.IsPopShow = false;
            if (model.IsOfflineVoice) //offline
            {
                // VoiceIndex takes SpeakerComb's position here, while VoiceLang comes from the Tag
                // list at that same position, for example Tag[2] when item 2 is chosen.
                VoiceIndex = SpeakerComb.SelectedIndex;
                VoiceName = SpeakerComb.SelectedItem.ToString();
                var lst = (List<string>)SpeakerComb.Tag;
                VoiceLang = lst[SpeakerComb.SelectedIndex];
            }
            else
            {
                VoiceIndex = model.OnlineSpeakerIndexList[OnlineSpeakerCombo.SelectedIndex];
                VoiceName = model.OnlineSpeakerList[OnlineSpeakerCombo.SelectedIndex];
                VoiceLang = OnlineLangCombo.SelectedItem.ToString();
            }

            // All selections are saved whichever mode is active, so switching mode later restores
            // both sides. OnLinekey is read from the online speaker combo even in offline mode; with
            // no online voice chosen the stored key stays.
            SettingsRepository.sharedInstance.IsOffline = model.IsOfflineVoice;
            SettingsRepository.sharedInstance.Reader = SpeakerComb.SelectedIndex.ToString();
            SettingsRepository.sharedInstance.OnLineLangIndex = this.OnlineLangCombo.SelectedIndex.ToString();
            SettingsRepository.sharedInstance.OnLineVoiceIndex = this.OnlineSpeakerCombo.SelectedIndex.ToString();
            if (OnlineSpeakerCombo.SelectedIndex >= 0)
                SettingsRepository.sharedInstance.OnLinekey = model.OnlineSpeakerIndexList[OnlineSpeakerCombo.SelectedIndex].ToString();
            // Runs after the settings are written, so anything the command reads from
            // SettingsRepository is already current.
            model.SpeakerConfirmCommand.Execute(null);
        }

        /// <summary>
        /// Repopulates the online speakers for the new language through the view model, then
        /// selects the first speaker so the speaker combo never points past the new list.
        /// </summary>
        internal virtual void OnlineLangCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var model = ((SpeakerSelectorViewModel)this.DataContext);
            model.ChangeSpeakersWithLangIndex(this.OnlineLangCombo.SelectedIndex);
            this.OnlineSpeakerCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Discards unsaved edits by re-applying the stored settings, with the speaker restored
        /// after the language for the reset reason described in InitData. The voice properties are
        /// left unchanged and the confirm command is not run.
        /// </summary>
        internal virtual void btnClose_Click(object sender, RoutedEventArgs e)
        {
            var model = ((SpeakerSelectorViewModel)this.DataContext);
            model.IsOfflineVoice = SettingsRepository.sharedInstance.IsOffline;
            SpeakerComb.SelectedIndex = (int)SettingsRepository.sharedInstance.Reader.toInt().GetValueOrDefault();
            this.OnlineLangCombo.SelectedIndex = (int)SettingsRepository.sharedInstance.OnLineLangIndex.toInt().GetValueOrDefault();
            this.OnlineSpeakerCombo.SelectedIndex = (int)SettingsRepository.sharedInstance.OnLineVoiceIndex.toInt().GetValueOrDefault();

            model.IsPopShow = false;
        }

        //扬声器试用（下载按钮按钮）
        internal virtual void lucydownloadbtn_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the application's main window is a MainWindow whose DataContext is a
            // MainWindowViewModel.
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            var model = ((MainWindowViewModel)mainWindow.DataContext);
            // IsDownloading on the main window's view model is shared by both download buttons, so
            // only one trial download can start at a time. It is set to true before the download
            // begins.
            if (model.IsDownloading)
            {
                MessageBox.Show("The Voice is downloading now");
            }
            else
            {
                model.IsDownloading = true;
                switch (TrialCom.SelectedIndex) { 
                    case 0:
                        mainWindow.ucDownloadingBar.setDownloadParm("https://downloads.example/voices/HeatherTrial.exe", "Heather", System.Windows.Forms.Application.StartupPath + "/download/Heather.exe");
                        break;
                    case 1:
                        mainWindow.ucDownloadingBar.setDownloadParm("https://downloads.example/voices/LucyTrial.exe", "Lucy", System.Windows.Forms.Application.StartupPath + "/download/Lucy.exe");
                        break;
                }
                mainWindow.ucDownloadingBar.StartDownload();
                // Pumps pending Windows Forms messages so the downloading bar can repaint right
                // after the download starts.
                System.Windows.Forms.Application.DoEvents();
            }
        }

        internal virtual void btnpeter_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            var model = ((MainWindowViewModel)mainWindow.DataContext);
            if (model.IsDownloading)
            {
                MessageBox.Show("The Voice is downloading now");
            }
            else
            {
                model.IsDownloading = true;
                // Same index rule as lucydownloadbtn_Click; this button fetches Ryan for US and Peter for
                // UK.
                switch (TrialCom.SelectedIndex) { 
                    case 0:
                        mainWindow.ucDownloadingBar.setDownloadParm("https://downloads.example/voices/RyanTrial.exe", "Ryan", System.Windows.Forms.Application.StartupPath + "/download/Ryan.exe");
                        break;
                    case 1:
                        mainWindow.ucDownloadingBar.setDownloadParm("https://downloads.example/voices/PeterTrial.exe", "Peter", System.Windows.Forms.Application.StartupPath + "/download/Peter.exe");
                        break;
                }
                mainWindow.ucDownloadingBar.StartDownload();
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Clears the items before adding them so that repeated loads do not duplicate the two
        /// entries. Index 0 is selected so that US English is the starting accent.
        /// </summary>
        internal virtual void initTrialCombo() {
            this.TrialCom.Items.Clear();
            this.TrialCom.Items.Add("USEnglish");
            this.TrialCom.Items.Add("UKEnglish");
            this.TrialCom.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills TrialCom and then sets the download buttons for the selected accent. After
        /// initTrialCombo that is index 0, so the US branch runs. A button is disabled when its
        /// voice folder already exists and enabled when it is missing.
        /// </summary>
        internal virtual void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            initTrialCombo();
            // Voice engines sit under the path from GetAPPPathbyReg plus \voice\engines. British
            // voices are in the british subfolder and US voices in USenglish, each in a folder
            // named after the voice with the suffix 22k_HQ.
            string APPpath = ClsUtils.sharedInstance.GetAPPPathbyReg() + "\\voice\\engines";//获取Voice路径
            string Lucypath = APPpath + "\\british\\Lucy22k_HQ";
            string Peterpath = APPpath + "\\british\\Peter22k_HQ";
            string Heatherpath = APPpath + "\\USenglish\\Heather22k_HQ";
            string Ryanpath = APPpath + "\\USenglish\\Ryan22k_HQ";

            switch (TrialCom.SelectedIndex) { 
                case 0:
                    if (System.IO.Directory.Exists(Heatherpath))
                    {
                        lucydownloadbtn.IsEnabled = false;
                    }
                    else
                    {
                        lucydownloadbtn.IsEnabled = true;
                    }
                    if (System.IO.Directory.Exists(Ryanpath))
                    {
                        btnpeter.IsEnabled = false;
                    }
                    else
                    {
                        btnpeter.IsEnabled = true;
                    }
                    break;
                case 1:
                    if (System.IO.Directory.Exists(Lucypath))
                    {
                        lucydownloadbtn.IsEnabled = false;
                    }
                    else
                    {
                        lucydownloadbtn.IsEnabled = true;
                    }
                    if (System.IO.Directory.Exists(Peterpath))
                    {
                        btnpeter.IsEnabled = false;
                    }
                    else
                    {
                        btnpeter.IsEnabled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Repeats the folder check from UserControl_Loaded and also relabels the buttons.
        /// lucydownloadbtn pairs with lbl1 (Heather or Lucy) and btnpeter with lbl2 (Ryan or
        /// Peter). For example, choosing UKEnglish when Lucy22k_HQ exists but Peter22k_HQ does not
        /// disables lucydownloadbtn and enables btnpeter.
        /// </summary>
        internal virtual void TrialCom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string APPpath = ClsUtils.sharedInstance.GetAPPPathbyReg() + "\\voice\\engines";//获取Voice路径
            string Lucypath = APPpath + "\\british\\Lucy22k_HQ";
            string Peterpath = APPpath + "\\british\\Peter22k_HQ";
            string Heatherpath = APPpath + "\\USenglish\\Heather22k_HQ";
            string Ryanpath = APPpath + "\\USenglish\\Ryan22k_HQ";

            // A selection of -1, as happens while the items are cleared, matches neither case, so
            // the labels and buttons keep their previous state.
            switch (TrialCom.SelectedIndex)
            {
                case 0:
                    lbl1.Content = "Heather Trial";
                    lbl2.Content = "Ryan Trial";
                    if (System.IO.Directory.Exists(Heatherpath))
                    {
                        lucydownloadbtn.IsEnabled = false;
                    }
                    else
                    {
                        lucydownloadbtn.IsEnabled = true;
                    }
                    if (System.IO.Directory.Exists(Ryanpath))
                    {
                        btnpeter.IsEnabled = false;
                    }
                    else
                    {
                        btnpeter.IsEnabled = true;
                    }
                    break;
                case 1:
                    lbl1.Content = "Lucy Trial";
                    lbl2.Content = "Peter Trial";
                    if (System.IO.Directory.Exists(Lucypath))
                    {
                        lucydownloadbtn.IsEnabled = false;
                    }
                    else
                    {
                        lucydownloadbtn.IsEnabled = true;
                    }
                    if (System.IO.Directory.Exists(Peterpath))
                    {
                        btnpeter.IsEnabled = false;
                    }
                    else
                    {
                        btnpeter.IsEnabled = true;
                    }
                    break;
            }
        }
    }
}
