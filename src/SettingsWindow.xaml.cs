/*
 * Builds and runs a WPF settings dialog that loads stored options from
 * SettingsRepository.sharedInstance into its controls, lets the user edit them, and writes them
 * back. Loading is split: the constructor fills the combos and restores the text-to-MP3 and hotkey
 * choices, while Window_Loaded restores the voice, speed, font and theme marker once the window is
 * shown. Most edits go into a SettingsWindowViewModel held as DataContext. btnOK_Click copies the
 * edits into the repository, the main window's view model and the owning MainWindow, and
 * btnClose_Click puts the voice and speed controls back to their stored values. Theme clicks apply
 * and store the theme at once, without waiting for OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing.Text;
using System.Drawing;
using NaturalReaderModel;
using Swift;

namespace GALMENIX
{
    /// <summary>
    /// SettingsWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Main window's view model, set by the main constructor; btnOK_Click writes the chosen
        /// speaker's index, name and language into its SpeakerVM.
        /// </summary>
        MainWindowViewModel _mainVM;
        public MainWindowViewModel mainVM { get { return _mainVM; } set { _mainVM = value; } }

        /// <summary>
        /// Either 0 or 1, set by advancedComb_SelectionChanged, and used by getbitrate to choose
        /// between its two bitrate tables.
        /// </summary>
        int AdvancedLevel { get; set; }

        /// <summary>
        /// The order here matters: DataContext must be set before SetTextToMp3 casts it, and each
        /// combo must be filled before the stored choice is selected in it.
        /// </summary>
        public SettingsWindow(MainWindowViewModel vm)
        {
            this.InitializeComponent();
            // Every handler below reads this object back by casting DataContext to
            // SettingsWindowViewModel.
            DataContext = new SettingsWindowViewModel();
            mainVM = vm;
           
            // Position 0 means offline and 1 means online; Window_Loaded and
            // SpeakerModeComb_SelectionChanged both depend on this order.
            SpeakerModeComb.Items.Add("Offline Voices");
            SpeakerModeComb.Items.Add("Online Voices");

            // Starts on the General tab and checks its tab button.
            changeTabContainerByIndex(0);

            InitSystemFontName();

            // SetTextToMp3 selects items by position and by text, so the lists must already be
            // filled.
            InitTextToMp3();
            SetTextToMp3();

            InitHotKey();
            SetHotKey();
        }

        /// <summary>
        /// Builds only the XAML tree: no DataContext, no mainVM and no combo contents are set here.
        /// </summary>
        public SettingsWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Adds the name of every font family installed on the system, through System.Drawing, so
        /// FontComb can later select the stored FontName by its text.
        /// </summary>
        internal void InitSystemFontName()
        {
            InstalledFontCollection installedFontCollection = new InstalledFontCollection();
            foreach (System.Drawing.FontFamily font in installedFontCollection.Families)
            {
                this.FontComb.Items.Add(font.Name);
            }
            // The font names are plain strings, so the collection can be disposed once they have
            // been copied.
            installedFontCollection.Dispose();
        }

        /// <summary>
        /// Fills the simple and advanced combos. Simple lists three levels stored by position;
        /// advanced lists 36 format names, four per sample rate across nine rates, stored by name.
        /// </summary>
        void InitTextToMp3()
        {
            string[] strSimple = { "Low", "Normal", "High"};
            List<string> listSimple = strSimple?.ToList() ?? new List<string>();

            string[] strAdvanced = { "SAFT8kHz8BitMono", "SAFT8kHz8BitStereo", "SAFT8kHz16BitMono", "SAFT8kHz16BitStereo",
"SAFT11kHz8BitMono", "SAFT11kHz8BitStereo", "SAFT11kHz16BitMono", "SAFT11kHz16BitStereo",
"SAFT12kHz8BitMono", "SAFT12kHz8BitStereo", "SAFT12kHz16BitMono", "SAFT12kHz16BitStereo",
"SAFT16kHz8BitMono", "SAFT16kHz8BitStereo", "SAFT16kHz16BitMono", "SAFT16kHz16BitStereo",
"SAFT22kHz8BitMono", "SAFT22kHz8BitStereo", "SAFT22kHz16BitMono", "SAFT22kHz16BitStereo",
"SAFT24kHz8BitMono", "SAFT24kHz8BitStereo", "SAFT24kHz16BitMono", "SAFT24kHz16BitStereo",
"SAFT32kHz8BitMono", "SAFT32kHz8BitStereo", "SAFT32kHz16BitMono", "SAFT32kHz16BitStereo",
"SAFT44kHz8BitMono", "SAFT44kHz8BitStereo", "SAFT44kHz16BitMono", "SAFT44kHz16BitStereo",
"SAFT48kHz8BitMono", "SAFT48kHz8BitStereo", "SAFT48kHz16BitMono", "SAFT48kHz16BitStereo"};
            List<string> listAdvanced = strAdvanced?.ToList() ?? new List<string>();

            // Clearing first means a second call replaces the entries instead of adding
            // duplicates.
            simpleComb.Items.Clear();
            advancedComb.Items.Clear();

            if (listSimple != null)
            {
                foreach (var item in listSimple)
                {
                    simpleComb.Items.Add(item);
                }
            }

            if (listAdvanced != null)
            {
                foreach (var item in listAdvanced)
                {
                    advancedComb.Items.Add(item);
                }
            }
            
            

        }

        /// <summary>
        /// Restores the text-to-MP3 choices from the repository. Positions are parsed with toInt,
        /// and a value that does not parse falls back to 0.
        /// </summary>
        void SetTextToMp3()
        {
            var vm = (SettingsWindowViewModel)this.DataContext;
            // Only "0" means simple; any other stored value, including an empty one, selects
            // advanced.
            if (SettingsRepository.sharedInstance.OptionControl == "0")
                vm.IsSimple = true;
            else
                vm.IsSimple = false;

            // Example: a stored SimplyControl of "2" selects "High"; text that does not parse
            // selects "Low".
            simpleComb.SelectedIndex = (int)(SettingsRepository.sharedInstance.SimplyControl.toInt() ?? 0);

            // If the stored name matches an entry, this selection raises
            // advancedComb_SelectionChanged, which fills qualityComb with its 14 bitrates. That is
            // why this line comes before the quality index is set.
            advancedComb.SelectedItem = SettingsRepository.sharedInstance.AudioFormat;

            // MP3Ogg stores a position in qualityComb, not a bitrate, so its meaning depends on
            // which bitrate table AdvancedLevel picked.
            qualityComb.SelectedIndex = (int)(SettingsRepository.sharedInstance.MP3Ogg.toInt() ?? 0);
        }

        internal void SaveTextToMp3()
        {
            var vm = (SettingsWindowViewModel)this.DataContext;
            // Writes "0" or "1", the same two values that SetTextToMp3 reads back.
            if (vm.IsSimple)
                SettingsRepository.sharedInstance.OptionControl = "0";
            else
                SettingsRepository.sharedInstance.OptionControl = "1";

            // Positions and the format name are saved as strings, matching how SetTextToMp3 reads
            // them back. With no format selected the stored one stays.
            SettingsRepository.sharedInstance.SimplyControl = simpleComb.SelectedIndex.ToString();

            SettingsRepository.sharedInstance.AudioFormat = advancedComb.SelectedItem?.ToString() ?? SettingsRepository.sharedInstance.AudioFormat;

            SettingsRepository.sharedInstance.MP3Ogg = qualityComb.SelectedIndex.ToString();
        }

        /// <summary>
        /// Gives all seven hotkey combos the same 56 key names: ten digits, 26 letters, F1 to F12
        /// and eight named keys.
        /// </summary>
        void InitHotKey()
        {
            //최초 로드할때 값들을 초기화
            HKPlayComb.Items.Clear();
            HKMP3Comb.Items.Clear();
            HKMiniboardComb.Items.Clear();
            HKPauseComb.Items.Clear();
            HKSpeedUpComb.Items.Clear();
            HKSlowDownComb.Items.Clear();
            HKSpeakerComb.Items.Clear();

            List<string> list = new List<string>();
            // Character codes 48 to 57 are the ASCII digits "0" to "9".
            foreach (int k in Enumerable.Range(48, 10))
            {
                list.Add(Convert.ToChar(k).ToString());
            }

            // Character codes 65 to 90 are the ASCII capitals "A" to "Z".
            foreach (int k in Enumerable.Range(65, 26))
            {
                list.Add(Convert.ToChar(k).ToString());
            }

            // Example: k = 1 gives "F1", and so on up to "F12".
            foreach (int k in Enumerable.Range(1, 12))
            {
                list.Add($"F{k.ToString()}");
            }

            // Only "PageDown" is listed here, so a stored key of "Next" is rewritten in
            // setHotKeyByControl before it is matched.
            string[] funcKeys = { "Add", "Subtract", "Left", "Up", "Right", "Down", "PageUp", "PageDown" };
            var funcList = funcKeys?.ToList() ?? new List<string>();
            foreach (var item in funcList)
            {
                list.Add(item);
            }

            if (list != null)
            {                
                // Each item is added to all seven combos, so every command can be bound to any key
                // on the list.
                foreach (string item in list)
                {
                    HKPlayComb.Items.Add(item);
                    HKMP3Comb.Items.Add(item);
                    HKMiniboardComb.Items.Add(item);
                    HKPauseComb.Items.Add(item);
                    HKSpeedUpComb.Items.Add(item);
                    HKSlowDownComb.Items.Add(item);
                    HKSpeakerComb.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Applies each stored hotkey to the row of controls for its command, chosen by the cmd
        /// string. A cmd outside the seven known names is ignored, and a command with no stored
        /// entry keeps its controls unchanged.
        /// </summary>
        void SetHotKey()
        {
            List<HotKeyObject> list = SettingsRepository.sharedInstance.loadHotkey();
            if (list != null)
            {
                foreach (HotKeyObject o in list)
                {
                    // These command strings must match the last argument that SaveHotKey passes to
                    // addHotkey, or saved keys will not load back.
                    switch (o.cmd)
                    {
                        case "play":
                            {
                                setHotKeyByControl(o, HKPlayCtrlChk, HKPlayShiftChk, HKPlayAltChk, HKPlayComb);
                                break;
                            }
                        case "mp3":
                            {
                                setHotKeyByControl(o, HKMP3CtrlChk, HKMP3ShiftChk, HKMP3AltChk, HKMP3Comb);
                                break;
                            }
                        case "miniboard":
                            {
                                setHotKeyByControl(o, HKMiniboardCtrlChk, HKMiniboardShiftChk, HKMiniboardAltChk, HKMiniboardComb);
                                break;
                            }
                        case "pause":
                            {
                                setHotKeyByControl(o, HKPauseCtrlChk, HKPauseShiftChk, HKPauseAltChk, HKPauseComb);
                                break;
                            }
                        case "speedup":
                            {
                                setHotKeyByControl(o, HKSpeedUpCtrlChk, HKSpeedUpShiftChk, HKSpeedUpAltChk, HKSpeedUpComb);
                                break;
                            }
                        case "slowdown":
                            {
                                setHotKeyByControl(o, HKSlowDownCtrlChk, HKSlowDownShiftChk, HKSlowDownAltChk, HKSlowDownComb);
                                break;
                            }
                        case "speaker":
                            {
                                setHotKeyByControl(o, HKSpeakerCtrlChk, HKSpeakerShiftChk, HKSpeakerAltChk, HKSpeakerComb);
                                break;
                            }
                    }
                }
            }

        }

        /// <summary>
        /// Copies one stored hotkey into its row: the three modifier flags go to the check boxes,
        /// and the key name is selected in the combo by its text.
        /// </summary>
        void setHotKeyByControl(HotKeyObject valObj, CheckBox ctrlChk, CheckBox shiftChk, CheckBox altChk, ComboBox valComb)
        {
            ctrlChk.IsChecked = valObj.isCtl;
            shiftChk.IsChecked = valObj.isShift;
            altChk.IsChecked = valObj.isAlt;

            var strKeyObj = valObj.key;
            // The combo lists "PageDown" but has no "Next" entry, so without this mapping a stored
            // "Next" would match no item.
            if(strKeyObj == "Next")
            {
                strKeyObj = "PageDown";
            }
            // A key name that is not among the 56 items matches nothing, so the combo does not
            // show that key.
            valComb.SelectedItem = strKeyObj;
        }

        void SaveHotKey()
        {
            // IsChecked is bool?, and comparing it with true turns an indeterminate box into
            // false. A command whose key combo has no selection passes no key and keeps its stored one.
            SettingsRepository.sharedInstance.addHotkey(HKPlayCtrlChk.IsChecked == true, HKPlayShiftChk.IsChecked == true, HKPlayAltChk.IsChecked == true, HKPlayComb.SelectedItem?.ToString(), "play");
            SettingsRepository.sharedInstance.addHotkey(HKMP3CtrlChk.IsChecked == true, HKMP3ShiftChk.IsChecked == true, HKMP3AltChk.IsChecked == true, HKMP3Comb.SelectedItem?.ToString(), "mp3");
            SettingsRepository.sharedInstance.addHotkey(HKMiniboardCtrlChk.IsChecked == true, HKMiniboardShiftChk.IsChecked == true, HKMiniboardAltChk.IsChecked == true, HKMiniboardComb.SelectedItem?.ToString(), "miniboard");
            SettingsRepository.sharedInstance.addHotkey(HKPauseCtrlChk.IsChecked == true, HKPauseShiftChk.IsChecked == true, HKPauseAltChk.IsChecked == true, HKPauseComb.SelectedItem?.ToString(), "pause");
            SettingsRepository.sharedInstance.addHotkey(HKSpeedUpCtrlChk.IsChecked == true, HKSpeedUpShiftChk.IsChecked == true, HKSpeedUpAltChk.IsChecked == true, HKSpeedUpComb.SelectedItem?.ToString(), "speedup");
            SettingsRepository.sharedInstance.addHotkey(HKSlowDownCtrlChk.IsChecked == true, HKSlowDownShiftChk.IsChecked == true, HKSlowDownAltChk.IsChecked == true, HKSlowDownComb.SelectedItem?.ToString(), "slowdown");
            SettingsRepository.sharedInstance.addHotkey(HKSpeakerCtrlChk.IsChecked == true, HKSpeakerShiftChk.IsChecked == true, HKSpeakerAltChk.IsChecked == true, HKSpeakerComb.SelectedItem?.ToString(), "speaker");
        }

        /// <summary>
        /// Shows one of the seven panels and collapses the other six. Indexes 0 to 4 also check
        /// their tab button. Indexes 5 and 6 change only the panels.
        /// </summary>
        public void changeTabContainerByIndex(int nIndex)
        {

            switch (nIndex)
            {
                case 0:
                    PanelGeneral.Visibility = Visibility.Visible;
                    PanelText2Mp3.Visibility = Visibility.Collapsed;
                    PanelDisplay.Visibility = Visibility.Collapsed;
                    PanelHotkey.Visibility = Visibility.Collapsed;
                    PanelTyping.Visibility = Visibility.Collapsed;
                    PanelSpelling.Visibility = Visibility.Collapsed;
                    PanelTheme.Visibility = Visibility.Collapsed;
                    btnTabGeneral.IsChecked = true;
                    break;
                case 1:
                    PanelGeneral.Visibility = Visibility.Collapsed;
                    PanelText2Mp3.Visibility = Visibility.Visible;
                    PanelDisplay.Visibility = Visibility.Collapsed;
                    PanelHotkey.Visibility = Visibility.Collapsed;
                    PanelTyping.Visibility = Visibility.Collapsed;
                    PanelSpelling.Visibility = Visibility.Collapsed;
                    PanelTheme.Visibility = Visibility.Collapsed;
                    btnTabText2Mp3.IsChecked = true;
                    break;
                case 2:
                    PanelGeneral.Visibility = Visibility.Collapsed;
                    PanelText2Mp3.Visibility = Visibility.Collapsed;
                    PanelDisplay.Visibility = Visibility.Visible;
                    PanelHotkey.Visibility = Visibility.Collapsed;
                    PanelTyping.Visibility = Visibility.Collapsed;
                    PanelSpelling.Visibility = Visibility.Collapsed;
                    PanelTheme.Visibility = Visibility.Collapsed;
                    btnTabDisplay.IsChecked = true;
                    break;
                case 3:
                    PanelGeneral.Visibility = Visibility.Collapsed;
                    PanelText2Mp3.Visibility = Visibility.Collapsed;
                    PanelDisplay.Visibility = Visibility.Collapsed;
                    PanelHotkey.Visibility = Visibility.Visible;
                    PanelTyping.Visibility = Visibility.Collapsed;
                    PanelSpelling.Visibility = Visibility.Collapsed;
                    PanelTheme.Visibility = Visibility.Collapsed;
                    btnTabHotkey.IsChecked = true;
                    break;
                case 4:
                    PanelGeneral.Visibility = Visibility.Collapsed;
                    PanelText2Mp3.Visibility = Visibility.Collapsed;
                    PanelDisplay.Visibility = Visibility.Collapsed;
                    PanelHotkey.Visibility = Visibility.Collapsed;
                    PanelTyping.Visibility = Visibility.Visible;
                    PanelSpelling.Visibility = Visibility.Collapsed;
                    PanelTheme.Visibility = Visibility.Collapsed;
                    btnTabTyping.IsChecked = true;
                    break;
                case 5:
                    PanelGeneral.Visibility = Visibility.Collapsed;
                    PanelText2Mp3.Visibility = Visibility.Collapsed;
                    PanelDisplay.Visibility = Visibility.Collapsed;
                    PanelHotkey.Visibility = Visibility.Collapsed;
                    PanelTyping.Visibility = Visibility.Collapsed;
                    PanelSpelling.Visibility = Visibility.Visible;
                    PanelTheme.Visibility = Visibility.Collapsed;
                    break;
                case 6:
                    PanelGeneral.Visibility = Visibility.Collapsed;
                    PanelText2Mp3.Visibility = Visibility.Collapsed;
                    PanelDisplay.Visibility = Visibility.Collapsed;
                    PanelHotkey.Visibility = Visibility.Collapsed;
                    PanelTyping.Visibility = Visibility.Collapsed;
                    PanelSpelling.Visibility = Visibility.Collapsed;
                    PanelTheme.Visibility = Visibility.Visible;
                    break;
                // Any index outside 0 to 6 is treated as 0.
                default:
                    PanelGeneral.Visibility = Visibility.Visible;
                    PanelText2Mp3.Visibility = Visibility.Collapsed;
                    PanelDisplay.Visibility = Visibility.Collapsed;
                    PanelHotkey.Visibility = Visibility.Collapsed;
                    PanelTyping.Visibility = Visibility.Collapsed;
                    PanelSpelling.Visibility = Visibility.Collapsed;
                    PanelTheme.Visibility = Visibility.Collapsed;
                    btnTabGeneral.IsChecked = true;
                    break;
            }
        }

        private void btnTabGeneral_Click(object sender, RoutedEventArgs e)
        {
            changeTabContainerByIndex(0);
        }

        private void btnTabText2Mp3_Click(object sender, RoutedEventArgs e)
        {
            changeTabContainerByIndex(1);
        }

        private void btnTabDisplay_Click(object sender, RoutedEventArgs e)
        {
            changeTabContainerByIndex(2);
        }

        private void btnTabHotkey_Click(object sender, RoutedEventArgs e)
        {
            changeTabContainerByIndex(3);
        }

        private void btnTabTyping_Click(object sender, RoutedEventArgs e)
        {
            changeTabContainerByIndex(4);
        }
        
        /// <summary>
        /// Restores the voice, speed, font and theme marker after the window has been created. The
        /// two SelectedIndex == -1 checks mean the voice and font values are restored only while
        /// those combos still have no selection.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting SelectedIndex raises SpeakerModeComb_SelectionChanged, which sets
            // vm.IsOfflineVoice to match.
            if (SettingsRepository.sharedInstance.IsOffline)
                SpeakerModeComb.SelectedIndex = 0;
            else
                SpeakerModeComb.SelectedIndex = 1;

            if (OfflineSpeakerComb.SelectedIndex == -1)
            {
                var vm = (SettingsWindowViewModel)this.DataContext;
                vm.IsOfflineVoice = SettingsRepository.sharedInstance.IsOffline;
                // If applying the stored Reader index throws, the stored value is reset to "0" and
                // the first offline voice is selected.
                try
                {
                    OfflineSpeakerComb.SelectedIndex = (int)(SettingsRepository.sharedInstance.Reader.toInt() ?? 0);
                }
                catch (Exception)
                {
                    SettingsRepository.sharedInstance.Reader = "0";
                    OfflineSpeakerComb.SelectedIndex = 0;
                }
                
                // Selecting a language raises OnlineLangComb_SelectionChanged, which reloads the
                // speakers and resets the speaker to position 0. So the stored speaker index has
                // to be applied after it, on the next line.
                OnlineLangComb.SelectedIndex = (int)(SettingsRepository.sharedInstance.OnLineLangIndex.toInt() ?? 0);
                OnlineSpeakerComb.SelectedIndex = (int)(SettingsRepository.sharedInstance.OnLineVoiceIndex.toInt() ?? 0);
            }

            // Speed is matched by item, so the stored speed string only selects an entry if it
            // equals one.
            SpeedComb.SelectedItem = SettingsRepository.sharedInstance.Speed;

            if (FontComb.SelectedIndex == -1)
            {
                FontComb.SelectedItem = SettingsRepository.sharedInstance.FontName;
                var vm = (SettingsWindowViewModel)this.DataContext;
                vm.FontNameVal = SettingsRepository.sharedInstance.FontName;

                // Unlike the toInt calls, Convert.ToInt32 has no fallback: a null FontSize gives
                // 0, and non-numeric text throws.
                vm.FontSizeVal = Convert.ToInt32(SettingsRepository.sharedInstance.FontSize);
            }

            // The stored style strings "1" to "4" place the selection marker in grid columns 0 to
            // 3, the same mapping the theme click handlers use when they store a style. Any other
            // value uses column 0. Only the marker moves here; the theme dictionary itself is not
            // changed.
            switch (SettingsRepository.sharedInstance.Style)
            {
                case "1":

                    Grid.SetColumn(selectedImg, 0);
                    break;
                case "2":
                    Grid.SetColumn(selectedImg, 1);
                    break;
                case "3":
                    Grid.SetColumn(selectedImg, 2);
                    break;
                case "4":
                    Grid.SetColumn(selectedImg, 3);
                    break;
                default:
                    Grid.SetColumn(selectedImg, 0);
                    break;
            }
        }

        /// <summary>
        /// Commits every edit in a fixed order: the speaker choice into mainVM, the voice and speed
        /// into the repository, the speed into the owner's combo, then SpeakerConfirmCommand, the
        /// font and an editor font refresh, then the text-to-MP3 and hotkey settings, and finally
        /// closes the window.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;

            mainVM.SpeakerVM.IsOfflineVoice = vm.IsOfflineVoice;

            // With no offline voice selected, the first one is used, so Reader below is never
            // stored as "-1".
            if (OfflineSpeakerComb.SelectedIndex < 0)
                OfflineSpeakerComb.SelectedIndex = 0;

            if (vm.IsOfflineVoice)
            {
                mainVM.SpeakerVM.SpeakerIndex = OfflineSpeakerComb.SelectedIndex;
                mainVM.SpeakerVM.SpeakerName = OfflineSpeakerComb.SelectedItem.ToString();

                // The offline combo's Tag holds a language list indexed in parallel with the
                // combo's items, so the same position gives the chosen voice's language.
                List<string> langs = (List<string>)OfflineSpeakerComb.Tag;
                mainVM.SpeakerVM.SpeakerLang = langs[OfflineSpeakerComb.SelectedIndex];
            }
            else
            {
                // The online index and name come from two view-model lists indexed in parallel
                // with OnlineSpeakerComb, and the language comes from LanguageList by
                // OnlineLangComb's position.
                mainVM.SpeakerVM.SpeakerIndex = vm.OnlineSpeakerIndexList[OnlineSpeakerComb.SelectedIndex];
                mainVM.SpeakerVM.SpeakerName = vm.OnlineSpeakerList[OnlineSpeakerComb.SelectedIndex];
                mainVM.SpeakerVM.SpeakerLang = vm.LanguageList[OnlineLangComb.SelectedIndex];
            }

            // All three voice positions are stored even when the other mode is active, so
            // switching modes later brings back the previous choices.
            SettingsRepository.sharedInstance.IsOffline = vm.IsOfflineVoice;

            SettingsRepository.sharedInstance.Reader = OfflineSpeakerComb.SelectedIndex.ToString();
            SettingsRepository.sharedInstance.OnLineLangIndex = OnlineLangComb.SelectedIndex.ToString();
            SettingsRepository.sharedInstance.OnLineVoiceIndex = OnlineSpeakerComb.SelectedIndex.ToString();
            // Example: with OnlineSpeakerComb at position 2, OnLinekey stores
            // OnlineSpeakerIndexList[2], not 2. With no online voice chosen the stored key stays.
            if (OnlineSpeakerComb.SelectedIndex >= 0)
                SettingsRepository.sharedInstance.OnLinekey = vm.OnlineSpeakerIndexList[OnlineSpeakerComb.SelectedIndex].ToString();
            SettingsRepository.sharedInstance.Speed = vm.Speed.ToString();

            // This cast requires Owner to be a MainWindow; its speed combo is set to the stored
            // text so both windows show the same speed.
            MainWindow owner = (MainWindow)this.Owner;
            owner.SpeedComb.SelectedItem = SettingsRepository.sharedInstance.Speed;
            
            vm.SpeakerConfirmCommand.Execute(null);

            // FontName and FontSize are stored before the owner's editor is asked to refresh its
            // font.
            SettingsRepository.sharedInstance.FontName = vm.FontNameVal;
            SettingsRepository.sharedInstance.FontSize = vm.FontSizeVal.ToString();

            owner.dxRichView.RefreshRichTextEditorFont();

            // The text-to-MP3 and hotkey values are read straight from their controls here, since
            // neither is kept in the view model.
            SaveTextToMp3();
            SaveHotKey();
            Close();
        }

        /// <summary>
        /// Cancels the voice and speed edits by resetting those controls and the view model's
        /// offline flag to the stored values, then closes. Font, text-to-MP3 and hotkey controls
        /// are not reset, and any theme already clicked stays stored.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;

            vm.IsOfflineVoice = SettingsRepository.sharedInstance.IsOffline;

            OfflineSpeakerComb.SelectedIndex = (int)(SettingsRepository.sharedInstance.Reader.toInt() ?? 0);
            
            // As in Window_Loaded, the language is restored first because its change handler
            // resets the speaker to position 0.
            OnlineLangComb.SelectedIndex = (int)(SettingsRepository.sharedInstance.OnLineLangIndex.toInt() ?? 0);
            OnlineSpeakerComb.SelectedIndex = (int)(SettingsRepository.sharedInstance.OnLineVoiceIndex.toInt() ?? 0);

            SpeedComb.SelectedItem = SettingsRepository.sharedInstance.Speed;

            Close();
        }

        /// <summary>
        /// Maps position 0 to offline and any other position, including -1, to online, following
        /// the item order set in the constructor.
        /// </summary>
        private void SpeakerModeComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;

            if (SpeakerModeComb.SelectedIndex == 0)
                vm.IsOfflineVoice = true;
            else
                vm.IsOfflineVoice = false;
        }

        /// <summary>
        /// Reloads the view model's speaker lists for the chosen language through
        /// ChangeSpeakersWithLangIndex.
        /// </summary>
        private void OnlineLangComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;
            vm.ChangeSpeakersWithLangIndex(OnlineLangComb.SelectedIndex);
            
            // A speaker position from the previous language may not exist in the new list, so the
            // first speaker is chosen.
            OnlineSpeakerComb.SelectedIndex = 0;
        }

        private void OnlineSpeakerComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Parses the selected speed text into vm.Speed, which btnOK_Click later stores as a
        /// string.
        /// </summary>
        private void SpeedComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;
            var val = SpeedComb.SelectedItem.ToString();
            // Text that does not parse gives a speed of 0.
            vm.Speed = (int)(val.toInt() ?? 0);
        }

        /// <summary>
        /// Keeps the chosen font name in the view model until OK stores it.
        /// </summary>
        private void FontComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;
            vm.FontNameVal = FontComb.SelectedItem.ToString();
        }

        /// <summary>
        /// The check runs before the increment, so 96 still steps up to 97, and 97 is the largest
        /// size these buttons reach.
        /// </summary>
        private void btnSizeUp_Click(object sender, RoutedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;
            if (vm.FontSizeVal > 96)
                return;

            vm.FontSizeVal += 1;

        }

        /// <summary>
        /// The check runs before the decrement, so 6 steps down to 5, and 5 is the smallest size
        /// these buttons reach.
        /// </summary>
        private void btnSizeDown_Click(object sender, RoutedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;
            if (vm.FontSizeVal < 6)
                return;

            vm.FontSizeVal -= 1;
        }

        /// <summary>
        /// Selects a bitrate table from the format's position, then relabels the quality combo.
        /// </summary>
        private void advancedComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Positions 0 to 23 are the 8 to 24 kHz formats and use table 0. From 24 on, the 32
            // kHz formats and above use table 1. Example: "SAFT44kHz16BitMono" at position 30
            // gives AdvancedLevel 1.
            if (advancedComb.SelectedIndex < 24)
                AdvancedLevel = 0;
            else
                AdvancedLevel = 1;

            LoadTextToMp3QualityComb();
        }

        /// <summary>
        /// Rebuilds the 14 quality labels for the current AdvancedLevel. It does nothing while no
        /// advanced format is selected.
        /// </summary>
        void LoadTextToMp3QualityComb()
        {
            if (advancedComb.SelectedIndex == -1)
                return;

            // The position is kept across the rebuild so the user stays on the same step while the
            // labels change. Example: position 9 reads "96 kbit" under table 0 and becomes "160
            // kbit" under table 1.
            int nCurrentQualityIndex = qualityComb.SelectedIndex;

            qualityComb.Items.Clear();

            foreach (var i in Enumerable.Range(0, 14))
            {
                qualityComb.Items.Add(String.Format("{0} kbit", getbitrate(i)));
            }


            qualityComb.SelectedIndex = nCurrentQualityIndex;
        }

        /// <summary>
        /// Turns a quality position from 0 to 13 into a bitrate in kbit. Table 0 runs from 8 to 160
        /// and table 1 from 32 to 320. Any position outside 0 to 13 gives 96 in both tables.
        /// </summary>
        int getbitrate(int nIndex)
        {
            int nRet;

            if (AdvancedLevel == 0)
            {
                switch (nIndex)
                {
                    case 0:
                        nRet = 8;
                        break;
                    case 1:
                        nRet = 16;
                        break;
                    case 2:
                        nRet = 24;
                        break;
                    case 3:
                        nRet = 32;
                        break;
                    case 4:
                        nRet = 40;
                        break;
                    case 5:
                        nRet = 48;
                        break;
                    case 6:
                        nRet = 56;
                        break;
                    case 7:
                        nRet = 64;
                        break;
                    case 8:
                        nRet = 80;
                        break;
                    case 9:
                        nRet = 96;
                        break;
                    case 10:
                        nRet = 112;
                        break;
                    case 11:
                        nRet = 128;
                        break;
                    case 12:
                        nRet = 144;
                        break;
                    case 13:
                        nRet = 160;
                        break;
                    default:
                        nRet = 96;
                        break;
                }
            }
            else
            {
                switch (nIndex)
                {
                    case 0:
                        nRet = 32;
                        break;
                    case 1:
                        nRet = 40;
                        break;
                    case 2:
                        nRet = 48;
                        break;
                    case 3:
                        nRet = 56;
                        break;
                    case 4:
                        nRet = 64;
                        break;
                    case 5:
                        nRet = 80;
                        break;
                    case 6:
                        nRet = 96;
                        break;
                    case 7:
                        nRet = 112;
                        break;
                    case 8:
                        nRet = 128;
                        break;
                    case 9:
                        nRet = 160;
                        break;
                    case 10:
                        nRet = 192;
                        break;
                    case 11:
                        nRet = 224;
                        break;
                    case 12:
                        nRet = 256;
                        break;
                    case 13:
                        nRet = 320;
                        break;
                    default:
                        nRet = 96;
                        break;
                }
            }

            return nRet;
        }

        /// <summary>
        /// The radio buttons only flip vm.IsSimple; SaveTextToMp3 turns that flag into "0" or "1"
        /// when OK is pressed.
        /// </summary>
        private void simpleRadio_Click(object sender, RoutedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;
            vm.IsSimple = true;
        }

        private void advancedRadio_Click(object sender, RoutedEventArgs e)
        {
            var vm = (SettingsWindowViewModel)this.DataContext;
            vm.IsSimple = false;
        }

        /// <summary>
        /// Opens the theme panel, which is index 6.
        /// </summary>
        private void btnTheme_Click(object sender, RoutedEventArgs e)
        {
            changeTabContainerByIndex(6);
        }

        /// <summary>
        /// Each theme handler moves the marker, swaps the theme, and stores the style right away,
        /// so Close does not undo the choice.
        /// </summary>
        private void btnBlueGray_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid.SetColumn(selectedImg, 0);
            // Replaces the source of the application's first merged resource dictionary, so that
            // dictionary must be the theme dictionary for the swap to restyle the app.
            Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Model/BlueGray.xaml", UriKind.Relative);
            // "1" to "4" follow the marker columns 0 to 3 that Window_Loaded uses to restore the
            // marker.
            SettingsRepository.sharedInstance.Style = "1";
        }

        private void btnBlue_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid.SetColumn(selectedImg, 1);
            Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Model/Blue.xaml", UriKind.Relative);
            SettingsRepository.sharedInstance.Style = "2";
        }

        private void btnLightBlue_MouseDown(object sender, MouseButtonEventArgs e)
        {

            Grid.SetColumn(selectedImg, 2);
            Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Model/LightBlue.xaml", UriKind.Relative);
            SettingsRepository.sharedInstance.Style = "3";
        }

        private void btnTeal_MouseDown(object sender, MouseButtonEventArgs e)
        {

            Grid.SetColumn(selectedImg, 3);
            Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Model/Teal.xaml", UriKind.Relative);
            SettingsRepository.sharedInstance.Style = "4";
        }
    }
}
