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
    /// View model for the main settings window: font, typing echo, voice and speed. The voice lists
    /// are built as in the floating bar settings.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class SettingsWindowViewModel : ViewModelBase
    {
        private int fontSizeValue;
        private string fontNameValue;
        private bool isSimpleValue;
        private bool isTypeLetterValue;
        private bool isTypeWordValue;
        private bool isTypeSentenceValue;
        private string speakerNameValue;
        private int speakerIndexValue;
        private string speakerLangValue;
        private bool isOfflineValue;
        private List<string> languageListValue;
        private int speedValue;

        /// <summary>
        /// Builds 21 entries from "10" down to "-10", so index 0 holds the highest value and index
        /// 20 the lowest. It also sets Speed to 0, so a Speed assigned before SpeedList is first
        /// read is replaced.
        /// </summary>
        internal virtual void initSpeedList() {
            _speedList = new List<string> ();
            int i = 10;
            while (i >= -10) {
                _speedList.Add(i.ToString());
                i -= 1;
            }
            Speed = 0;
        }
        
        public SettingsWindowViewModel()
        {
            // The typing-echo defaults below are overwritten by the stored settings whenever their
            // getters run.
            this.fontSizeValue  =  16;
            this.fontNameValue  =  "Times New Roman";
            this.isSimpleValue  =  true;
            this.isTypeLetterValue  =  false;
            this.isTypeWordValue  =  false;
            this.isTypeSentenceValue  =  false;
            this.speakerNameValue  =  "Mike";
            this.speakerIndexValue  =  0;
            this.speakerLangValue  =  "en";
            this.isOfflineValue  =  true;
            this.languageListValue  =  new List<string>();
            this.speedValue  =  0;

            // This ClsTTS is created only to read its voices. SpeakerList and LangList stay
            // parallel, with entry i of both taken from the same voice.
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

        internal virtual void SpeakerConfirm(object obj)
        {
            // Always raises the confirm event with 0.
            this.OnSpeakerConfirm(0);
        }
        
        internal virtual void OnSpeakerConfirm(nint e)
        {
            // Copying the handler to a local first keeps a subscriber removed between the check
            // and the call from causing a null reference.
            EventHandler<MyEventArgs> speakerConfirmEvent;
            speakerConfirmEvent = this.SpeakerConfirmEvent;
            if ((speakerConfirmEvent != null)) {
                speakerConfirmEvent(this, new MyEventArgs(e));
            }
        }
        
        internal virtual List<TTSClass.clsTTS.VoiceItem> _speakers { get; set; }
        
        internal virtual List<string> _speakerList { get; set; }
        
        /// <summary>
        /// Never returns null. With no setter, replacing _speakerList does not notify bindings.
        /// </summary>
        public virtual List<string> SpeakerList {
            get {
                if ((_speakerList == null)) _speakerList = new List<string>();
                return _speakerList;
            }
        }

        internal virtual List<string> _langList { get; set; }
        
        public virtual List<string> LangList {
            get {
                if ((_langList == null)) _langList = new List<string>();
                return _langList;
            }
        }
        
        internal virtual List<string> _speedList { get; set; }
        
        /// <summary>
        /// Built on first read, which also resets Speed to 0.
        /// </summary>
        public virtual List<string> SpeedList {
            get {
                if ((_speedList == null)) initSpeedList();
                return _speedList;
            }
        }

        internal virtual int _fontSize {
            get {
                return this.fontSizeValue ;
            }
            set {
                this.fontSizeValue  =  value;
            }
        }
        
        public virtual int FontSizeVal {
            get {
                return _fontSize;
            }
            set {
                this._fontSize = value;
                RaisePropertyChanged("FontSizeVal");
            }
        }
        
        internal virtual string _fontName {
            get {
                return this.fontNameValue ;
            }
            set {
                this.fontNameValue  =  value;
            }
        }
        
        public virtual string FontNameVal {
            get {
                return this._fontName;
            }
            set {
                this._fontName = value;
                RaisePropertyChanged("FontNameVal");
            }
        }
        
        internal virtual bool _bIsSimple {
            get {
                return this.isSimpleValue ;
            }
            set {
                this.isSimpleValue  =  value;
            }
        }
        
        public virtual bool IsSimple {
            get {
                return this._bIsSimple;
            }
            set {
                this._bIsSimple = value;
                RaisePropertyChanged("IsSimple");
            }
        }

        internal virtual bool _bIsTypeLetter {
            get {
                return this.isTypeLetterValue ;
            }
            set {
                this.isTypeLetterValue  =  value;
            }
        }
        
        /// <summary>
        /// Reloads from the stored settings on every read. "0" means off; any other value,
        /// including null or empty, means on.
        /// </summary>
        public virtual bool IsTypeLetter {
            get {
                if ((SettingsRepository.sharedInstance.ByLetter == "0")) _bIsTypeLetter  =  false;
                else _bIsTypeLetter  =  true;
                return _bIsTypeLetter;
            }
            set {
                // Stores "1" or "0" and passes the value to the main window's editor view model
                // before notifying. Throws if the main window is not a MainWindow or its
                // DataContext is not a MainWindowViewModel.
                this._bIsTypeLetter = value;
                if ((this._bIsTypeLetter == true))	SettingsRepository.sharedInstance.ByLetter = "1"; 
                else SettingsRepository.sharedInstance.ByLetter = "0";
                
                MainWindow mainwin = (MainWindow)System.Windows.Application.Current.MainWindow;
                MainWindowViewModel mainmodel = (MainWindowViewModel)mainwin.DataContext;
                mainmodel.DXRichEditorVM.IsTypeLetter = this._bIsTypeLetter;
                RaisePropertyChanged("IsTypeLetter");
            }
        }
        
        internal virtual bool _bIsTypeWord {
            get {
                return this.isTypeWordValue ;
            }
            set {
                this.isTypeWordValue  =  value;
            }
        }
        
        /// <summary>
        /// Same rules as IsTypeLetter, using the ByWord setting and the editor's IsTypeWord.
        /// </summary>
        public virtual bool IsTypeWord {
            get {
                if ((SettingsRepository.sharedInstance.ByWord == "0")) _bIsTypeWord  =  false;
                else _bIsTypeWord  =  true;
                return _bIsTypeWord;
            }
            set {
                this._bIsTypeWord = value;
                if ((this._bIsTypeWord == true))	SettingsRepository.sharedInstance.ByWord = "1"; 
                else SettingsRepository.sharedInstance.ByWord = "0";
                
                MainWindow mainwin = (MainWindow)System.Windows.Application.Current.MainWindow;
                MainWindowViewModel mainmodel = (MainWindowViewModel)mainwin.DataContext;
                mainmodel.DXRichEditorVM.IsTypeWord = this._bIsTypeWord;
                RaisePropertyChanged("IsTypeWord");
            }
        }
        
        internal virtual bool _bIsTypeSentence {
            get {
                return this.isTypeSentenceValue ;
            }
            set {
                this.isTypeSentenceValue  =  value;
            }
        }
        
        /// <summary>
        /// Same rules as IsTypeLetter, using the BySentence setting and the editor's
        /// IsTypeSentence.
        /// </summary>
        public virtual bool IsTypeSentence {
            get {
                if ((SettingsRepository.sharedInstance.BySentence == "0")) _bIsTypeSentence  =  false;
                else _bIsTypeSentence  =  true;
                return _bIsTypeSentence;
            }
            set {
                this._bIsTypeSentence = value;
                if ((this._bIsTypeSentence == true))	SettingsRepository.sharedInstance.BySentence = "1"; 
                else SettingsRepository.sharedInstance.BySentence = "0";
                
                MainWindow mainwin = (MainWindow)System.Windows.Application.Current.MainWindow;
                MainWindowViewModel mainmodel = (MainWindowViewModel)mainwin.DataContext;
                mainmodel.DXRichEditorVM.IsTypeSentence = this._bIsTypeSentence;
                RaisePropertyChanged("IsTypeSentence");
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
                if ((_languageList == null)) _languageList = new List<string>();
                return this._languageList;
            }
        }

        internal virtual List<string> _onlineSpeakerList { get; set; }
        
        /// <summary>
        /// Never returns null. Unlike SpeakerList, assigning a new list raises PropertyChanged.
        /// </summary>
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

        internal virtual int _speed {
            get {
                return this.speedValue ;
            }
            set {
                this.speedValue  =  value;
            }
        }
        
        public virtual int Speed {
            get {
                return this._speed;
            }
            set {
                this._speed = value;
                RaisePropertyChanged("Speed");
            }
        }
        
        public virtual DelegateCommand SpeakerConfirmCommand { get; set; }
        
        public virtual event EventHandler<MyEventArgs> SpeakerConfirmEvent;
    }
}
