/*
 * Prepares the lists shown by a voice-settings window. The constructor creates a ClsTTS, takes its
 * vitem voice list, and derives two lists from it in the same order: short display names and
 * languages. Entry i in each list therefore describes the same offline voice. It then loads the
 * online voice data and its language array from SettingsRepository, and copies each language name
 * into LanguageList in the same order. ChangeSpeakersWithLangIndex uses a position in that list to
 * publish two aligned lists for the chosen language: display names and numeric voice indexes.
 * SpeakerConfirmCommand raises SpeakerConfirmEvent with 0.
 */
using System;
using System.Collections.Generic;
using TTSClass;
using System.Windows;
using Swift;

namespace GALMENIX
{
    public class FloatingBarSettingsWindowViewModel :ViewModelBase
    {
        public FloatingBarSettingsWindowViewModel()
        {
            SpeakerConfirmCommand = new DelegateCommand(SpeakerConfirm);
            // This ClsTTS instance is used only to read its voice list. The list reference itself
            // is kept in _speakers.
            ClsTTS tvoice = new ClsTTS();
            _speakers = tvoice.vitem;
            // GetSpeakers and GetLangs walk the same list in the same order, so SpeakerList[i] and
            // LangList[i] always belong to the same voice.
            this._speakerList = GetSpeakers(this._speakers);
            _langList = GetLangs(this._speakers);
            _onlineStc = SettingsRepository.sharedInstance.getOnlineVoiceList();
            _onlineLangAry = SettingsRepository.sharedInstance.getOnlineLanguage(this._onlineStc);
            // LanguageList[i] is the name of _onlineLangAry[i]. ChangeSpeakersWithLangIndex
            // depends on this alignment.
            for (int i = 0; i < _onlineLangAry.Count; i++)
            {
                this._languageList.Add(_onlineLangAry[i].langname);
            }

            
        }
        internal List<TTSClass.clsTTS.VoiceItem> _speakers = null;
        /// <summary>
        /// nIndex must be a valid position in LanguageList. An index outside it throws
        /// ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public void ChangeSpeakersWithLangIndex(int nIndex)
        {
            
            SettingsRepository repo = SettingsRepository.sharedInstance;
            ClsOnline.voicelangList lan = _onlineLangAry[nIndex];
            List<ClsOnline.onlinevoiceitem> vlist= repo.getOnlinevoiceBylang(lan, _onlineStc);
            List<string> playnamelist = new List<string>();
            List<int> voiceindexlist = new List<int>();
            for (int i = 0; i < vlist.Count; i++)
            {
                playnamelist.Add(vlist[i].showname);
                // When toInt yields no value, GetValueOrDefault makes the index 0.
                int index = (int)vlist[i].vindex.toInt().GetValueOrDefault();
                voiceindexlist.Add(index);

            }
            // New lists are assigned through the setters, so both notifications fire. Element i of
            // the index list is the voice number for display name i.
            OnlineSpeakerList = playnamelist;
            OnlineSpeakerIndexList = voiceindexlist;
        }
        internal ClsOnline.VoiceListStc _onlineStc;
        internal List<ClsOnline.voicelangList> _onlineLangAry = null;
        internal List<string> _speakerList = null;
        /// <summary>
        /// The getter replaces a null field with an empty list. There is no setter, so this list
        /// raises no change notification.
        /// </summary>
        public List<string> SpeakerList
        {
            get
            {
                if (this._speakerList == null)
                    this._speakerList = new List<string>();
                return _speakerList;
            }
        }

        internal List<string> _langList = null;
        public List<string> LangList
        {
            get
            {
                if (this._langList == null)
                    this._langList = new List<string>();
                return _langList;
            }
        }

        /// <summary>
        /// Defaults of "Mike", index 0, "en" and offline true stay in place until a setter changes
        /// them.
        /// </summary>
        internal string _speakerName = "Mike";
        public string SpeakerName
        {
            get { return _speakerName; }
            set
            {
                this._speakerName = value;
                RaisePropertyChanged("SpeakerName");
            }
        }

        internal int _speakerIndex = 0;
        public int SpeakerIndex
        {
            get
            {
                return _speakerIndex;
            }
            set
            {
                this._speakerIndex = value;
                RaisePropertyChanged("SpeakerIndex");
            }
        }

        internal string _speakerLang = "en";
        public string SpeakerLang
        {
            get { return _speakerLang; }
            set
            {
                this._speakerLang = value;
                RaisePropertyChanged("SpeakerLang");
            }
        }

        internal bool _bIsOffline = true;
        public bool IsOfflineVoice
        {
            get
            {
                return _bIsOffline;
            }
            set
            {
                _bIsOffline = value;
                RaisePropertyChanged("IsOfflineVoice");
            }
        }

        /// <summary>
        /// The field starts non-null, so the null check in the getter only matters if the field is
        /// later set to null directly.
        /// </summary>
        internal List<string> _languageList = new List<string>();
        public List<string> LanguageList
        {
            get
            {
                if (this._languageList == null)
                    this._languageList = new List<string>();
                return _languageList;
            }
        }

        /// <summary>
        /// While this is null, the getter creates an empty list silently. A notification comes only
        /// from the setter.
        /// </summary>
        internal List<string> _onlineSpeakerList = null;
        
        public List<string> OnlineSpeakerList
        {
            get
            {
                if (this._onlineSpeakerList == null)
                    this._onlineSpeakerList = new List<string>();
                return _onlineSpeakerList;
            }
            set
            {
                this._onlineSpeakerList = value;
                RaisePropertyChanged("OnlineSpeakerList");   
            }

        }

        internal List<int> _onlineSpeakerIndexList = null;

        public List<int> OnlineSpeakerIndexList
        {
            get
            {
                if (this._onlineSpeakerIndexList == null)
                    this._onlineSpeakerIndexList = new List<int>();
                return _onlineSpeakerIndexList;
            }
            set
            {
                this._onlineSpeakerIndexList = value;
                RaisePropertyChanged("OnlineSpeakerIndexList"); 
            }

        }
       

        /// <summary>
        /// A null input returns an empty list rather than null.
        /// </summary>
        internal List<string> GetSpeakers(List<clsTTS.VoiceItem> allVoices)
        {
            List<string> retval = new List<string>();

            if (allVoices != null)
            {
                foreach (clsTTS.VoiceItem item in allVoices)
                {
                    retval.Add(item.shortshowname);
                }
            }

            return retval;
        }

        internal List<string> GetLangs(List<clsTTS.VoiceItem> allVoices)
        {
            List<string> retval = new List<string>();

            if (allVoices != null)
            {
                foreach (clsTTS.VoiceItem item in allVoices)
                {
                    retval.Add(item.language);
                }
            }

            return retval;
        }

        public DelegateCommand SpeakerConfirmCommand { get; set; }
        /// <summary>
        /// The command parameter is ignored, and 0 is always passed on.
        /// </summary>
        internal void SpeakerConfirm(object obj)
        {
            this.OnSpeakerConfirm(0);
        }


        internal void OnSpeakerConfirm(nint e)
        {
            if (SpeakerConfirmEvent != null)
                SpeakerConfirmEvent(this, new MyEventArgs(e));
        }
        public event EventHandler<MyEventArgs> SpeakerConfirmEvent;
    }
}
