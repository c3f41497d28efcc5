/*
 * Backs the settings window: voice, language, speed, font and reading-mode choices. The
 * constructor loads offline voices from ClsTTS into parallel name and language lists, and online
 * language names from SettingsRepository. ChangeSpeakersWithLangIndex then fills the online
 * speaker lists for one chosen language. The three reading-mode flags are stored in
 * SettingsRepository as "0" or "1" strings, read back on every get and pushed to the main window's
 * rich editor view model on every set. Confirming a speaker only raises SpeakerConfirmEvent and
 * leaves the actual change to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using TTSClass;
using Swift;

namespace GALMENIX
{
    public class SettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Offline voices. SpeakerList and LangList are built from this list in the same order, so
        /// index i of both lists refers to the same voice.
        /// </summary>
        List<clsTTS.VoiceItem> _speakers;
        ClsOnline.VoiceListStc _onlineStc;
        /// <summary>
        /// Online languages in the order LanguageList shows them. ChangeSpeakersWithLangIndex
        /// indexes this list with a LanguageList position.
        /// </summary>
        List<ClsOnline.voicelangList> _onlineLangAry;

        List<string> _speakerList;

        public List<string> SpeakerList
        {
            get
            {
                if (_speakerList == null)
                    _speakerList = new List<string>();

                return _speakerList;
            }
        }

        List<string> _langList;

        public List<string> LangList
        {
            get
            {
                if (_langList == null)
                    _langList = new List<string>();

                return _langList;
            }
        }

        List<string> _speedList;

        public List<string> SpeedList
        {
            get
            {
                // Built lazily, so the first read of SpeedList also resets Speed to 0.
                if (_speedList == null)
                    initSpeedList();

                return _speedList;
            }
        }

        /// <summary>
        /// Lists speeds from "10" down to "-10", 21 entries in all, so speed s sits at index 10 -
        /// s. For example, 0 is at index 10 and -10 is at index 20. Building the list also sets
        /// Speed to 0 and raises its change.
        /// </summary>
        void initSpeedList()
        {
            _speedList = new List<string>();

            for (int i = 10; i >= -10; --i)
            {
                _speedList.Add(i.ToString());
            }

            Speed = 0;
        }

        int _fontSize = 16;

        public int FontSizeVal
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                RaisePropertyChanged("FontSizeVal");
            }
        }

        string _fontName = "Times New Roman";

        public string FontNameVal
        {
            get { return _fontName; }
            set
            {
                _fontName = value;
                RaisePropertyChanged("FontNameVal");
            }
        }

        bool _bIsSimple = true;
        public bool IsSimple
        {
            get { return _bIsSimple; }
            set
            {
                _bIsSimple = value;
                RaisePropertyChanged("IsSimple");
            }
        }

        bool _bIsTypeLetter = false;
        public bool IsTypeLetter
        {
            // Read from the repository on every get, so the field only holds a copy. Any stored
            // value other than "0", including null, counts as on.
            get
            {
                if (SettingsRepository.sharedInstance.ByLetter == "0")
                    _bIsTypeLetter = false;
                else
                    _bIsTypeLetter = true;

                return _bIsTypeLetter;
            }
            set
            {
                // Stores the flag as "1" or "0" and pushes it to the rich editor. The main window
                // must be a MainWindow whose DataContext is a MainWindowViewModel, or the casts
                // throw.
                _bIsTypeLetter = value;
                if (_bIsTypeLetter)
                    SettingsRepository.sharedInstance.ByLetter = "1";
                else
                    SettingsRepository.sharedInstance.ByLetter = "0";

                MainWindow mainWnd = (MainWindow)Application.Current.MainWindow;
                MainWindowViewModel vm = (MainWindowViewModel)mainWnd.DataContext;
                vm.DXRichEditorVM.IsTypeLetter = _bIsTypeLetter;
                RaisePropertyChanged("IsTypeLetter");
            }
        }

        bool _bIsTypeWord = false;
        public bool IsTypeWord
        {
            // Same pattern as IsTypeLetter, using the ByWord setting and the editor's IsTypeWord.
            get
            {
                if (SettingsRepository.sharedInstance.ByWord == "0")
                    _bIsTypeWord = false;
                else
                    _bIsTypeWord = true;
                
                return _bIsTypeWord;
            }
            set
            {
                _bIsTypeWord = value;
                if (_bIsTypeWord)
                    SettingsRepository.sharedInstance.ByWord = "1";
                else
                    SettingsRepository.sharedInstance.ByWord = "0";

                MainWindow mainWnd = (MainWindow)Application.Current.MainWindow;
                MainWindowViewModel vm = (MainWindowViewModel)mainWnd.DataContext;
                vm.DXRichEditorVM.IsTypeWord = _bIsTypeWord; 
                RaisePropertyChanged("IsTypeWord");
            }
        }

        bool _bIsTypeSentence = false;
        public bool IsTypeSentence
        {
            // Same pattern as IsTypeLetter, using the BySentence setting and the editor's
            // IsTypeSentence.
            get
            {
                if (SettingsRepository.sharedInstance.BySentence == "0")
                    _bIsTypeSentence = false;
                else
                    _bIsTypeSentence = true;

                return _bIsTypeSentence;
            }
            set
            {
                _bIsTypeSentence = value;
                if (_bIsTypeSentence)
                    SettingsRepository.sharedInstance.BySentence = "1";
                else
                    SettingsRepository.sharedInstance.BySentence = "0";

                MainWindow mainWnd = (MainWindow)Application.Current.MainWindow;
                MainWindowViewModel vm = (MainWindowViewModel)mainWnd.DataContext;
                vm.DXRichEditorVM.IsTypeSentence = _bIsTypeSentence;
                RaisePropertyChanged("IsTypeSentence");
            }
        }
        string _speakerName = "Mike";

        public string SpeakerName
        {
            get { return _speakerName; }
            set
            {
                _speakerName = value;
                RaisePropertyChanged("SpeakerName");
            }
        }
        int _speakerIndex = 0;

        public int SpeakerIndex
        {
            get { return _speakerIndex; }
            set
            {
                _speakerIndex = value;
                RaisePropertyChanged("SpeakerIndex");
            }
        }
        string _speakerLang = "en";

        public string SpeakerLang
        {
            get { return _speakerLang; }
            set
            {
                _speakerLang = value;
                RaisePropertyChanged("SpeakerLang");
            }
        }
        bool _bIsOffline = true;

        public bool IsOfflineVoice
        {
            get { return _bIsOffline; }
            set
            {
                _bIsOffline = value;
                RaisePropertyChanged("IsOfflineVoice");
            }
        }

        /// <summary>
        /// Created at declaration, not lazily, because the constructor appends to the field
        /// directly.
        /// </summary>
        List<string> _languageList = new List<string>();

        public List<string> LanguageList
        {
            get
            {
                if (_languageList == null)
                    _languageList = new List<string>();

                return _languageList;
            }
        }

        List<string> _onlineSpeakerList;

        public List<string> OnlineSpeakerList
        {
            get
            {
                if (_onlineSpeakerList == null)
                    _onlineSpeakerList = new List<string>();
                return _onlineSpeakerList;
            }
            // The whole list is replaced and announced here, because adding to a plain List raises
            // no change notice.
            set
            {
                _onlineSpeakerList = value;
                RaisePropertyChanged("OnlineSpeakerList");
            }
        }

        List<int> _onlineSpeakerIndexList;

        public List<int> OnlineSpeakerIndexList
        {
            get
            {
                if (_onlineSpeakerIndexList == null)
                    _onlineSpeakerIndexList = new List<int>();

                return _onlineSpeakerIndexList;
            }
            // Kept parallel to OnlineSpeakerList, so it is replaced the same way and at the same
            // time.
            set
            {
                _onlineSpeakerIndexList = value;
                RaisePropertyChanged("OnlineSpeakerIndexList");
            }
        }

        int _speed = 0;

        public int Speed
        {
            get { return _speed; }
            set
            {
                _speed = value;
                RaisePropertyChanged("Speed");
            }
        }

        public SettingsWindowViewModel()
        {
            ClsTTS tts = new ClsTTS();
            _speakers = tts.vitem;

            // Both lists are built from the same _speakers in the same order, keeping names and
            // languages aligned by index.
            _speakerList = GetSpeakers(_speakers);
            _langList = GetLangs(_speakers);

            _onlineStc = SettingsRepository.sharedInstance.getOnlineVoiceList();
            _onlineLangAry = SettingsRepository.sharedInstance.getOnlineLanguage(_onlineStc);
            // Names are appended in _onlineLangAry order, so any LanguageList position is a valid
            // index for ChangeSpeakersWithLangIndex.
            for (int i = 0; i < _onlineLangAry.Count; ++i)
            {
                _languageList.Add(_onlineLangAry[i].langname);
            }

            SpeakerConfirmCommand = new DelegateCommand(SpeakerConfirm);
        }

        /// <summary>
        /// Builds the online voices for the language at nIndex, which must be between 0 and
        /// LanguageList.Count - 1. Names and numeric indices go into parallel lists, one entry per
        /// voice, in the order the repository returns them. A vindex that Global.toInt can't
        /// convert becomes 0, so vindex values "3" and "x" give indices [3, 0]. Both lists are
        /// assigned at the end, raising one change each.
        /// </summary>
        public void ChangeSpeakersWithLangIndex(int nIndex)
        {
            SettingsRepository repo = SettingsRepository.sharedInstance;
            ClsOnline.voicelangList lang = _onlineLangAry[nIndex];
            List<ClsOnline.onlinevoiceitem> list = repo.getOnlinevoiceBylang(lang, _onlineStc);
            List<string> onlineList = new List<string>();
            List<int> onlineListIndex = new List<int>();
            for (int i = 0; i < list.Count; ++i)
            {
                onlineList.Add(list[i].showname);
                if (!Global.toInt(list[i].vindex).HasValue)
                {
                    onlineListIndex.Add(0);
                }
                else
                    onlineListIndex.Add(Global.toInt(list[i].vindex).Value);
            }
            this.OnlineSpeakerList = onlineList;
            this.OnlineSpeakerIndexList = onlineListIndex;

        }
        /// <summary>
        /// Returns an empty list for a null voice list, so the bound lists are never null.
        /// </summary>
        List<string> GetSpeakers(List<clsTTS.VoiceItem> allVoices)
        {
            List<string> names = new List<string>();
            if (allVoices != null)
            {
                foreach (var voice in allVoices)
                {
                    names.Add(voice.shortshowname);
                }
            }
            return names;
        }

        List<string> GetLangs(List<clsTTS.VoiceItem> allVoices)
        {
            List<string> langs = new List<string>();
            if (allVoices != null)
            {
                foreach (var voice in allVoices)
                {
                    langs.Add(voice.language);
                }
            }
            return langs;
        }

        public DelegateCommand SpeakerConfirmCommand { get; set; }

        /// <summary>
        /// The command parameter is ignored, and the event always carries argument 0.
        /// </summary>
        void SpeakerConfirm(object obj)
        {
            OnSpeakerConfirm(0);
        }
        void OnSpeakerConfirm(int e)
        {
            EventHandler<MyEventArgs> handler = this.SpeakerConfirmEvent;
            if (null != handler) handler(this, new MyEventArgs((IntPtr)e));
        }
        public event System.EventHandler<MyEventArgs> SpeakerConfirmEvent;
    }
}
