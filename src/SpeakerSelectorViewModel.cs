/*
 * Backs a voice picker that offers the installed voices and the online voices grouped by language.
 * The constructor builds name and language lists from a new ClsTTS and loads the online voice list
 * and its languages from SettingsRepository. It copies each language name into LanguageList in the
 * same order as _onlineLangAry. A position chosen in LanguageList is then passed to
 * ChangeSpeakersWithLangIndex, which replaces the online speaker names and indexes for that
 * language. SpeakerConfirmCommand ends in SpeakerConfirmEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.VisualBasic;
using TTSClass;
using System.Runtime.InteropServices;
using Swift;

namespace GALMENIX {
    /// <summary>
    /// SpeakerSelectorViewModel
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class SpeakerSelectorViewModel : ViewModelBase
    {
        #region Constructor
        public SpeakerSelectorViewModel()
        {
            // Defaults go to the backing properties, so construction raises no change
            // notifications; the popup starts hidden.
            _speakerName = "Mike";
            _speakerIndex = 0;
            _speakerLang = "en";
            _bIsOffline = true;
            _bIsPopShow = false;
            _languageList = new List<string>();
            ClsTTS _tts = new ClsTTS();
            _speakers = _tts.vitem;
            _speakerList = this.GetSpeakers(_speakers);
            _langList = this.GetLangs(_speakers);
            SettingsRepository _repository = SettingsRepository.sharedInstance;
            _onlineStc = _repository.getOnlineVoiceList();
            _onlineLangAry = _repository.getOnlineLanguage(_onlineStc);
            // LanguageList position i and _onlineLangAry position i name the same language, which
            // ChangeSpeakersWithLangIndex relies on.
            for (int i = 0; i < _onlineLangAry.Count; i++)
            {
                LanguageList.Add(_onlineLangAry[i].langname);
            }
            // SpeakerConfirm ignores the command parameter.
            SpeakerConfirmCommand = new DelegateCommand(this.SpeakerConfirm);
        }
        #endregion


        /// <summary>
        /// nIndex must be a valid position in _onlineLangAry, and so in LanguageList; otherwise the
        /// indexer throws ArgumentOutOfRangeException before anything changes.
        /// </summary>
        public virtual void ChangeSpeakersWithLangIndex(int nIndex)
        {
            SettingsRepository _repository = SettingsRepository.sharedInstance;
            ClsOnline.voicelangList voicelang = _onlineLangAry[nIndex];
            List<ClsOnline.onlinevoiceitem> _list = _repository.getOnlinevoiceBylang(voicelang, _onlineStc);
            List<string> _names = new List<string>();
            List<int> _indexes = new List<int>();
            // Names and indexes are built side by side, so OnlineSpeakerIndexList[i] belongs to
            // OnlineSpeakerList[i]. For example, two voices whose vindex converts to 3 and 7 give
            // indexes [3, 7], and a vindex with no integer value becomes 0.
            for (int i = 0; i < _list.Count; i++)
            {
                _names.Add(_list[i].showname);
                int index = (int)_list[i].vindex.toInt().GetValueOrDefault();
                _indexes.Add(index);
            }
            // New lists are assigned through the setters rather than filling the old ones, because
            // a plain List raises no collection change and only the setters notify the view.
            OnlineSpeakerList = _names;
            OnlineSpeakerIndexList = _indexes;
        }


        #region Inner method
        /// <summary>
        /// getspeaker
        /// </summary>
        internal virtual List<string> GetSpeakers(List<clsTTS.VoiceItem> allVoices)
        {
            // A null voice list gives an empty list; otherwise there is one short display name per
            // voice, in input order.
            List<string> all = new List<string>();
            if (allVoices != null)
            {
               foreach (clsTTS.VoiceItem voice in allVoices)
               {
                   all.Add(voice.shortshowname);
               }
            }
            return all;
        }

        /// <summary>
        /// getlang
        /// </summary>
        internal virtual List<string> GetLangs(List<clsTTS.VoiceItem> allVoices)
        {
            // Same order and null handling as GetSpeakers, so names and languages line up by
            // position.
            List<string> all = new List<string>();
            if (allVoices != null)
            {
                foreach (TTSClass.clsTTS.VoiceItem tts in allVoices)
                {
                    all.Add(tts.language);
                }
            }

            return all;
        }
        #endregion

        #region Speaker Confirm Method

        internal virtual void SpeakerConfirm(object obj)
        {
            // Always raises SpeakerConfirmEvent with 0, whatever the command parameter.
            this.OnSpeakerConfirm(0);
        }

        #endregion

        #region Properties
        internal virtual List<clsTTS.VoiceItem> _speakers { get; set; }

        internal virtual ClsOnline.VoiceListStc _onlineStc { get; set; }

        internal virtual List<ClsOnline.voicelangList> _onlineLangAry { get; set; }

        internal virtual List<string> _speakerList { get; set; }

        public virtual List<string> SpeakerList
        {
            get 
            {
                if (_speakerList == null)
                    _speakerList = new List<string>();
                return _speakerList;
            }

        }

        internal virtual List<string> _langList { get; set; }

        public virtual List<string> LangList
        {
            get 
            {
                if (_langList == null)
                    _langList = new List<string>();
                return _langList;
            }
        }

        internal virtual string _speakerName { get; set; }

        public virtual string SpeakerName
        {
            get { return _speakerName; }
            set { _speakerName = value; RaisePropertyChanged("SpeakerName"); }
        }

        internal virtual Int32 _speakerIndex { get; set; }

        public virtual Int32 SpeakerIndex
        {
            get { return _speakerIndex; }
            set { _speakerIndex = value; RaisePropertyChanged("SpeakerIndex"); }
        }

        internal virtual string _speakerLang { get; set; }

        public virtual string SpeakerLang
        {
            get { return _speakerLang; }
            set { _speakerLang = value; RaisePropertyChanged("SpeakerLang"); }
        }

        internal virtual Boolean _bIsOffline { get; set; }

        public virtual Boolean IsOfflineVoice
        {
            get { return _bIsOffline; }
            set { _bIsOffline = value; RaisePropertyChanged("IsOfflineVoice"); }
        }

        internal virtual bool _bIsPopShow { get; set; }
        public virtual bool IsPopShow
        {
            get { return _bIsPopShow; }
            set { _bIsPopShow = value; RaisePropertyChanged("IsPopShow"); }
        }

        internal virtual List<string> _languageList { get; set; }

        public virtual List<string> LanguageList
        {
            get 
            {
                if (_languageList == null)
                    _languageList = new List<string>();
                return _languageList;
            }
        }

        internal virtual List<string> _onlineSpeakerList { get; set; }
        public virtual List<string> OnlineSpeakerList
        {
            get
            {
                // These getters create their list on first read, so they never return null, even
                // before ChangeSpeakersWithLangIndex has run.
                if (_onlineSpeakerList == null)
                    _onlineSpeakerList = new List<string>();
                return _onlineSpeakerList;
            }
            set { _onlineSpeakerList = value; RaisePropertyChanged("OnlineSpeakerList"); }
        }

        internal virtual List<int> _onlineSpeakerIndexList { get; set; }
        public virtual List<int> OnlineSpeakerIndexList
        {
            get
            {
                if (_onlineSpeakerIndexList == null)
                    _onlineSpeakerIndexList = new List<int>();
                return _onlineSpeakerIndexList;
            }
            set { _onlineSpeakerIndexList = value; RaisePropertyChanged("OnlineSpeakerIndexList"); }
        }

        public virtual DelegateCommand SpeakerConfirmCommand { get; set; }
        #endregion

        #region Events

        #region SpeakerConfirm_Event

        private EventHandler<MyEventArgs> _speakerConfirmEvent;
        public virtual event EventHandler<MyEventArgs> SpeakerConfirmEvent
        {
            // Subscribers are kept in _speakerConfirmEvent by combining delegates; removing a
            // handler that was never added leaves it unchanged, and removing the last one sets it
            // back to null.
            add { _speakerConfirmEvent = (EventHandler<MyEventArgs>)Delegate.Combine(_speakerConfirmEvent, value); }
            remove { _speakerConfirmEvent = (EventHandler<MyEventArgs>)Delegate.Remove(_speakerConfirmEvent, value); }
        }
        internal virtual void OnSpeakerConfirm(Int32 e)
        {
            // The handler list is copied to a local before the null check, so an unsubscribe
            // between check and call cannot leave a null to invoke; the integer reaches
            // MyEventArgs as an IntPtr.
            EventHandler<MyEventArgs> handler = _speakerConfirmEvent;
            if (handler != null) { handler(this, new MyEventArgs((IntPtr)e)); }
        }
        #endregion
        #endregion

    }
}
