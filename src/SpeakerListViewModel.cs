/*
 * Lists the installed text-to-speech voices and restores the saved reader choice. The constructor
 * takes the voices from a new ClsTTS and builds parallel name and language lists. It wraps each
 * voice in a LocalVoiceViewModel inside ViewModels, then selects the name, index and language at
 * the position stored in the Reader setting. Every read of ViewModels also recomputes the list box
 * height from its entry count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.IO;
using Microsoft.VisualBasic;
using TTSClass;
using Swift;

namespace GALMENIX {
    /// <summary>
    /// SpeakerListViewModel
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class SpeakerListViewModel : ViewModelBase
    {
        /// <summary>
        /// Sizing for the voice list box: at most MAXROW rows of ROWHEIGHT each are counted, plus
        /// MOREVOICESHEIGHT extra; these are set only in the constructor.
        /// </summary>
        private int MAXROW;
        private double MOREVOICESHEIGHT;
        private double ROWHEIGHT;

        public SpeakerListViewModel()
        {
            MAXROW = 6;
            MOREVOICESHEIGHT = 4d;
            ROWHEIGHT = 44d;
            _speakerName = "Mike";
            _speakerIndex = 0;
            _speakerLang = "en";
            _bIsOffline = true;
            // NaN until ViewModels is first read; GetLocalVoices always reads it, so construction
            // leaves a real height.
            _listBoxHeight = double.NaN;
            ClsTTS _tts = new ClsTTS(); 
            _speakers = _tts.vitem;
            // Both lists come from the same voice list in the same order, so position i in
            // SpeakerList and LangList describes the same voice.
            _speakerList = this.GetSpeakers(_speakers);
            _langList = this.GetLangs(_speakers);
            this.GetLocalVoices();
            // When toInt yields no value, the saved reader index is 0.
            int readerno = (int)SettingsRepository.sharedInstance.Reader.toInt().GetValueOrDefault();
            try
            {
                // This assignment tests the index: a negative index or one past the end throws
                // ArgumentOutOfRangeException and resets it to 0, so a saved 9 with 4 voices
                // selects voice 0.
                this.SpeakerName = this.SpeakerList[readerno];
            }
            catch (Exception)
            {
                readerno = 0;
            }
            this.SpeakerIndex = readerno;
            // With no installed voice the starting name and language stay.
            if (this.SpeakerList.Count > 0)
            {
                this.SpeakerName = this.SpeakerList[readerno];
                this.SpeakerLang = this.LangList[readerno];
            }
        }
        internal virtual void GetLocalVoices()
        {
            for (int i = 0; i < _speakerList.Count; i++)
            {
                // Each local voice gets its list position as its index, 0 to count minus 1,
                // matching SpeakerList and LangList.
                LocalVoiceViewModel voicemodel = new LocalVoiceViewModel(_speakerList[i], _langList[i], i);
                this.ViewModels.Add(voicemodel);
            }
            // Reading ViewModels here also refreshes the list box height after all adds; with no
            // voices it becomes 4.
            Swift.__Global.println(this.ViewModels.Count.ToString());
        }
        internal virtual void GetTrialVoices()
        {
            //限免声音
            string appPath = ClsUtils.sharedInstance.GetAPPPathbyReg();
            // Trial voices get index -1 and are added only when no file exists at
            // appPath\voice\engines\ plus the view model's RegPath; a null voicelist adds nothing.
            ClsUtils.TrialVoiceListStc _tempTrialVoiceStc = ClsUtils.sharedInstance.GettrialVoice();
            string _trialPath = appPath + "\\voice\\engines";
            if (_tempTrialVoiceStc.voicelist != null)
            {
                foreach (ClsUtils.TrialVoiceItem voice in _tempTrialVoiceStc.voicelist)
                {
                    TrialVoiceViewModel trialVoice = new TrialVoiceViewModel(voice.voiceName, voice.voiceLanguage, -1, voice.voiceAddress, voice.checkdir);
                    if (!File.Exists(_trialPath + "\\" + trialVoice.RegPath))
                        this.ViewModels.Add(trialVoice);
                }
            }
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
            // Same order and null handling as GetSpeakers, so the two results stay aligned by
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

        #region Properties
        internal virtual List<clsTTS.VoiceItem> _speakers { get; set; }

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

        internal virtual ObservableCollection<ViewModelBase> _viewModels { get; set; }
        public virtual ObservableCollection<ViewModelBase> ViewModels
        {
            get 
            {
                if (_viewModels == null)
                    _viewModels = new ObservableCollection<ViewModelBase>();
                // Height = ROWHEIGHT * min(count, MAXROW) + MOREVOICESHEIGHT: 3 voices give 44 * 3
                // + 4 = 136, and 10 voices give 44 * 6 + 4 = 268. It is written to the backing
                // property on every read, so no notification is raised, and ListBoxHeight only
                // follows later adds after ViewModels is read again.
                int rowCount = _viewModels.Count;
                if (_viewModels.Count > MAXROW)
                    rowCount = MAXROW;
                _listBoxHeight = ROWHEIGHT * rowCount + MOREVOICESHEIGHT;
                return _viewModels; }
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

        internal virtual double _listBoxHeight { get; set; }
       
        public virtual double ListBoxHeight
        {
            get { return _listBoxHeight; }
            set { _listBoxHeight = value; RaisePropertyChanged("ListBoxHeight"); }
        }
        #endregion
    }
}
