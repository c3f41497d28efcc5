/*
 * Lets the user pick offline or online voices, an online language and voice, and a reading speed,
 * then applies them to the main window's speaker view model and to
 * SettingsRepository.sharedInstance. Loading and closing copy stored values into the combo boxes
 * and SettingsWindowViewModel, and OK copies them back. Setting a selection from code raises the
 * same handlers as a user edit. The window must be owned by a FloatingBar, which must itself be
 * owned by the MainWindow, because OK walks that chain.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace GALMENIX
{
    /// <summary>
    /// Interaction logic for FloatingBarSettingsWindow.xaml
    /// </summary>
    public partial class FloatingBarSettingsWindow : Window
    {

        public FloatingBarSettingsWindow()
        {
            InitializeComponent();

            this.DataContext = new SettingsWindowViewModel();
             SpeakerModeComb.Items.Add("Offline Voices");
            SpeakerModeComb.Items.Add("Online Voices");
        }

        internal virtual void Window_Loaded(object sender, RoutedEventArgs e)
        {
            

            if (SettingsRepository.sharedInstance.IsOffline)
                SpeakerModeComb.SelectedIndex = 0;//offline
            else
                SpeakerModeComb.SelectedIndex=1;//online

            // Stored indexes are restored only while the offline list has no selection, so a
            // window whose list already has a selection keeps it.
            if (OfflineSpeakerComb.SelectedIndex == -1)
            {

                SettingsWindowViewModel settingsViewModel = (SettingsWindowViewModel)DataContext;
                settingsViewModel.IsOfflineVoice = SettingsRepository.sharedInstance.IsOffline;

                //offlinereader
                try
                {
                    // Convert.ToInt32 gives 0 for a null Reader and throws on text such as "abc".
                    // That case, or an index past the items such as "9" with five voices, lands in
                    // the catch, which stores "0" and selects the first voice.
                    OfflineSpeakerComb.SelectedIndex = Convert.ToInt32(SettingsRepository.sharedInstance.Reader);
                    // An index outside the list is not taken and throws nothing, so it is thrown here.
                    if (OfflineSpeakerComb.SelectedIndex == -1) throw new ArgumentOutOfRangeException("Reader");
                }
                catch (Exception exc)
                {
                    SettingsRepository.sharedInstance.Reader = "0";
                    OfflineSpeakerComb.SelectedIndex =0;
                }
                
                // The language must be set before the voice. A language change runs
                // OnlineLangComb_SelectionChanged, which reloads the voices and forces index 0,
                // and the next line then puts back the stored voice index.
                OnlineLangComb.SelectedIndex = Convert.ToInt32(SettingsRepository.sharedInstance.OnLineLangIndex);
                OnlineSpeakerComb.SelectedIndex = Convert.ToInt32(SettingsRepository.sharedInstance.OnLineVoiceIndex);

            }
            SpeedComb.SelectedItem = SettingsRepository.sharedInstance.Speed;
        }

        internal virtual void btnOK_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindowViewModel settingsViewModel = (SettingsWindowViewModel)DataContext;

            FloatingBar floatingbar = (FloatingBar)Owner;

            MainWindow mainWindow = (MainWindow)floatingbar.Owner;

            MainWindowViewModel mainVM = (MainWindowViewModel)mainWindow.DataContext;

            mainVM.SpeakerVM.IsOfflineVoice = settingsViewModel.IsOfflineVoice;

                if (settingsViewModel.IsOfflineVoice)
                {
                    // Offline voice data is looked up by position. The name is the item's text,
                    // and the language comes from the string list held in the combo's Tag, which
                    // must run parallel to the items.
                    mainVM.SpeakerVM.SpeakerIndex = OfflineSpeakerComb.SelectedIndex;
                    mainVM.SpeakerVM.SpeakerName = OfflineSpeakerComb.SelectedItem.ToString();

                    List<string> speakerlist = (List<string>)OfflineSpeakerComb.Tag;
                    mainVM.SpeakerVM.SpeakerLang = speakerlist[OfflineSpeakerComb.SelectedIndex];
                 }
                 else
                 {
                        // Online voices use the view model's parallel lists, so one position picks
                        // both the key from OnlineSpeakerIndexList and the display name from
                        // OnlineSpeakerList.
                        mainVM.SpeakerVM.SpeakerIndex = settingsViewModel.OnlineSpeakerIndexList[OnlineSpeakerComb.SelectedIndex];
                        mainVM.SpeakerVM.SpeakerName = settingsViewModel.OnlineSpeakerList[OnlineSpeakerComb.SelectedIndex];

                        mainVM.SpeakerVM.SpeakerLang = settingsViewModel.LanguageList[OnlineLangComb.SelectedIndex];

                 }
 
                // Offline and online indexes are both saved whatever the mode, so a later switch
                // of mode restores the other side's last choice.
                SettingsRepository.sharedInstance.IsOffline = settingsViewModel.IsOfflineVoice;
                SettingsRepository.sharedInstance.Reader = OfflineSpeakerComb.SelectedIndex.ToString();//offline
                SettingsRepository.sharedInstance.OnLineLangIndex = OnlineLangComb.SelectedIndex.ToString();
                SettingsRepository.sharedInstance.OnLineVoiceIndex = OnlineSpeakerComb.SelectedIndex.ToString();



                // An index of -1 means no online voice is selected and would fall outside the
                // list, so in that case the stored key is left as it was.
                if (OnlineSpeakerComb.SelectedIndex >= 0)
                    SettingsRepository.sharedInstance.OnLinekey = settingsViewModel.OnlineSpeakerIndexList[OnlineSpeakerComb.SelectedIndex].ToString();

                SettingsRepository.sharedInstance.Speed = settingsViewModel.Speed.ToString();
                mainWindow.SpeedComb.SelectedItem = SettingsRepository.sharedInstance.Speed;

            settingsViewModel.SpeakerConfirmCommand.Execute(null);
            Close();
        }

        internal virtual void btnClose_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindowViewModel settingsViewModel = (SettingsWindowViewModel)DataContext;
            // Cancelling reloads the stored values, so unsaved edits are dropped. As on load, the
            // language goes before the voice because the language handler resets the voice to 0.
            settingsViewModel.IsOfflineVoice = SettingsRepository.sharedInstance.IsOffline;
            OfflineSpeakerComb.SelectedIndex = Convert.ToInt32(SettingsRepository.sharedInstance.Reader);
            OnlineLangComb.SelectedIndex = Convert.ToInt32(SettingsRepository.sharedInstance.OnLineLangIndex);
            OnlineSpeakerComb.SelectedIndex = Convert.ToInt32(SettingsRepository.sharedInstance.OnLineVoiceIndex);

            SpeedComb.SelectedItem = SettingsRepository.sharedInstance.Speed;

            Close();
        }
        internal virtual void SpeakerModeComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SettingsWindowViewModel settingsViewModel = (SettingsWindowViewModel)DataContext;
            // Index 0 means offline; any other index, including -1 for no selection, means online.
            if (SpeakerModeComb.SelectedIndex == 0)//offline
                settingsViewModel.IsOfflineVoice = true;
            else
                settingsViewModel.IsOfflineVoice = false;
 

        }

        internal virtual void OnlineLangComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SettingsWindowViewModel settingsViewModel = (SettingsWindowViewModel)DataContext;

            settingsViewModel.ChangeSpeakersWithLangIndex(OnlineLangComb.SelectedIndex);
            OnlineSpeakerComb.SelectedIndex = 0;
        }

        internal virtual void OnlineSpeakerComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }



        internal virtual void SpeedComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SettingsWindowViewModel settingsViewModel = (SettingsWindowViewModel)DataContext;

            String speedString = SpeedComb.SelectedItem.ToString();




            // The item text must be an integer: an item "3" gives Speed 3, while a null selection
            // or non-numeric text throws.
            settingsViewModel.Speed = Convert.ToInt32(speedString);

        }

        internal virtual void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

    }
}
