namespace GALMENIX
{
    using System;
    using System.Collections.Generic;
    using System.Media;
    using System.Windows.Threading;
    using System.Windows.Controls;
    using System.Windows;
    using TTSClass;
    using System.Runtime.InteropServices;
    using DevExpress.Xpf.PdfViewer;
    using DevExpress.Xpf.RichEdit;
    using DevExpress.Xpf.DocumentViewer;
    using DevExpress.Xpf.RichEdit.Options;
    using DevExpress.Xpf.RichEdit.Native;
    using DataModule.BLL;
    using DataModule.Classes;
    using DataModule.Services;
    using DataModule.Models;
    using DataModule.Utils;
    using DataModule.BLConvert;
    using System.Xml.Serialization;
    
    /// <summary>
    /// View model for the floating bar's voice settings. Voice names and languages are read from
    /// the installed voices when it is created.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class FloatingBarSettingsWindowViewModel : ViewModelBase
    {
        private string speakerNameValue;
        private int speakerIndexValue;
        private string speakerLangValue;
        private bool isOfflineValue;
        private List<string> languageListValue;

        public FloatingBarSettingsWindowViewModel()
        {
            // These defaults are fixed and not checked against the installed voice list.
            this.speakerNameValue  =  "Mike";
            this.speakerIndexValue  =  0;
            this.speakerLangValue  =  "en";
            this.isOfflineValue  =  true;
            this.languageListValue  =  new List<string>();

            // This ClsTTS is created only to read its voice list. SpeakerList and LangList are
            // filled from the same list in the same order, so entry i of each describes the same
            // voice. Repeated languages are kept.
            ClsTTS Tvoice = new ClsTTS();
            this._speakers = Tvoice.vitem;
            this._speakerList = GetSpeakers(_speakers);
            this._langList = GetLangs(_speakers);

            SpeakerConfirmCommand = new DelegateCommand(SpeakerConfirm);
        }
        
        public virtual void ChangeSpeakersWithLangIndex(int nIndex)
        {
        }
        
        /// <summary>
        /// Returns an empty list, never null, when there are no voices.
        /// </summary>
        internal virtual List<string> GetSpeakers(List<TTSClass.clsTTS.VoiceItem> allVoices)
        {
            List<string> res = new List<string>();
            if (allVoices!=null) {
                foreach (var v in allVoices) {
                    res.Add(v.shortshowname);
                }
            }
            return res;
        }
        
        internal virtual List<string> GetLangs(List<TTSClass.clsTTS.VoiceItem> allVoices)
        {
            List<string> res = new List<string>();
            if (allVoices!=null) {
                foreach (var v in allVoices) {
                    res.Add(v.language);
                }
            }
            return res;
        }
        
        /// <summary>
        /// Always raises the confirm event with 0.
        /// </summary>
        internal virtual void SpeakerConfirm(object obj)
        {
            this.OnSpeakerConfirm(0);
        }
        
        internal virtual void OnSpeakerConfirm(nint e)
        {
            // The handler is copied to a local before the null check, so a subscriber removed
            // between the check and the call cannot cause a null reference.
            EventHandler<MyEventArgs> speakerConfirmEvent;
            speakerConfirmEvent = this.SpeakerConfirmEvent;
            if ((speakerConfirmEvent != null)) {
                speakerConfirmEvent(this, new MyEventArgs(e));
            }
        }

        internal virtual List<TTSClass.clsTTS.VoiceItem> _speakers { get; set; }

        internal virtual List<string> _speakerList { get; set; }
        
        /// <summary>
        /// Never returns null. With no setter, replacing _speakerList does not notify bindings,
        /// whereas OnlineSpeakerList and OnlineSpeakerIndexList do notify.
        /// </summary>
        public virtual List<string> SpeakerList {
            get {
                if ((_speakerList == null)) _speakerList = new List<string>();
                return _speakerList;
            }
        }

        internal virtual List<string> _langList { get; set; }
        
        /// <summary>
        /// Never returns null and follows the same order as SpeakerList.
        /// </summary>
        public virtual List<string> LangList {
            get {
                if ((_langList == null)) _langList = new List<string>();
                return _langList;
            }
        }
        
        internal virtual string _speakerName {
            get {
                return this.speakerNameValue ;
            }
            set {
                this.speakerNameValue  =  value;
            }
        }
        
        public virtual string SpeakerName {
            get {
                return this._speakerName;
            }
            set {
                this._speakerName = value;
                RaisePropertyChanged("SpeakerName");
            }
        }

        internal virtual int _speakerIndex {
            get {
                return this.speakerIndexValue ;
            }
            set {
                this.speakerIndexValue  =  value;
            }
        }
        
        public virtual int SpeakerIndex {
            get {
                return this._speakerIndex;
            }
            set {
                this._speakerIndex = value;
                RaisePropertyChanged("SpeakerIndex");
            }
        }
        
        internal virtual string _speakerLang {
            get {
                return this.speakerLangValue ;
            }
            set {
                this.speakerLangValue  =  value;
            }
        }
        
        public virtual string SpeakerLang {
            get {
                return this._speakerLang;
            }
            set {
                this._speakerLang = value;
                RaisePropertyChanged("SpeakerLang");
            }
        }

        internal virtual bool _bIsOffline {
            get {
                return this.isOfflineValue ;
            }
            set {
                this.isOfflineValue  =  value;
            }
        }
        
        public virtual bool IsOfflineVoice {
            get {
                return this._bIsOffline;
            }
            set {
                this._bIsOffline = value;
                RaisePropertyChanged("IsOfflineVoice");
            }
        }
        
        internal virtual List<string> _languageList {
            get {
                return this.languageListValue ;
            }
            set {
                this.languageListValue  =  value;
            }
        }
        
        public virtual List<string> LanguageList {
            get {
                if ((_languageList == null)) _languageList = new List<string> ();
                return this._languageList;
            }
        }

        internal virtual List<string> _onlineSpeakerList { get; set; }
        
        public virtual List<string> OnlineSpeakerList {
            get {
                if ((_onlineSpeakerList == null)) _onlineSpeakerList = new List<string>();
                return this._onlineSpeakerList;
            }
            set {
                this._onlineSpeakerList = value;
                RaisePropertyChanged("OnlineSpeakerList");
            }
        }
        
        internal virtual List<int> _onlineSpeakerIndexList { get; set; }
        
        public virtual List<int> OnlineSpeakerIndexList {
            get {
                if ((_onlineSpeakerIndexList == null)) _onlineSpeakerIndexList = new List<int>();
                return this._onlineSpeakerIndexList;
            }
            set {
                this._onlineSpeakerIndexList = value;
                RaisePropertyChanged("OnlineSpeakerIndexList");
            }
        }
        
        public virtual DelegateCommand SpeakerConfirmCommand { get; set; }

        public virtual event EventHandler<MyEventArgs> SpeakerConfirmEvent;
    }
}
