namespace GALMENIX
{
    using System;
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
    
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public partial class FloatingBarViewModel : ViewModelBase
    {
        private string saveFilePathValue;
        private string extensionValue;
        private bool convertMp3Value;
        private string clipboardContentValue;
        private bool isShowTextValue;
        private string showTextValue;
        private double winHeightValue;
        private bool isPlayShowValue;
        private bool isPauseValue;
        private bool isResumeValue;
        private bool isLoadingValue;
        private int startPosValue;
        private int lengthValue;

        /// <summary>
        /// Sets up playback state, the reading cap, the commands and the speech engine, and records
        /// that the app has run once.
        /// </summary>
        public FloatingBarViewModel()
        {
            this.saveFilePathValue  =  "";
            this.extensionValue  =  "";
            this.convertMp3Value  =  false;
            this.clipboardContentValue  =  "";
            
            // Limited Words!
            this.MAXLimitedLetters = 8000;
            // The first run allows 15000 highlighted characters before the upgrade prompt, and
            // later runs allow 8000. The counter starts at 0.
            this.FirstLimitedLetters = 15000;
            this.nowLetters  =  0;


            this.isShowTextValue  =  false;
            this.showTextValue  =  "";
            this.winHeightValue  =  130;
            // Idle state: Play is visible, Pause and Resume are hidden, and nothing is loading.
            this.isPlayShowValue  =  true;
            this.isPauseValue  =  false;
            this.isResumeValue  =  false;
            this.isLoadingValue  =  false;
            this.startPosValue  =  0;
            this.lengthValue  =  0;
            
            this.PlayCommand = new DelegateCommand(new System.Action<object>(this.Play));
            this.StopCommand = new DelegateCommand(new System.Action<object>(this.Stop));
            this.PauseCommand = new DelegateCommand(new System.Action<object>(this.PauseVoice));
            this.ResumeCommand = new DelegateCommand(new System.Action<object>(this.ResumeVoice));
            this.ConvertAudioCommand = new DelegateCommand(new System.Action<object>(this.convertmp3));
            this.RTBExVM = new RichTextBoxExViewModel();
            
            // Same wiring as newTTS; Play replaces this engine before each reading.
            this.Tvoice = new ClsTTS();
            this.Tvoice.VoiceEnd = new Action<bool>(delegatevoiceend);
            this.Tvoice.VoiceHighLight = new Action<int,int>(delegatehighlight);

            // check whether first time app runs
            // value "0" means first running and value "1" means already ran app
            firstrun = SettingsRepository.sharedInstance.getXMLvalue("Run", "0");
            // The stored value is read before "1" is written, so firstrun stays "0" for this whole
            // instance on the very first launch. Swapping the two lines would end the first-run
            // allowance at once.
            SettingsRepository.sharedInstance.setXMLvalue("Run", "1");
        }
        
        /// <summary>
        /// Replaces the engine and sets its end and highlight callbacks again, because they belong
        /// to each ClsTTS instance.
        /// </summary>
        internal virtual void newTTS()
        {
            this.Tvoice = new ClsTTS();
            this.Tvoice.VoiceEnd = new Action<bool>(delegatevoiceend);
            this.Tvoice.VoiceHighLight = new Action<int,int>(delegatehighlight);
        }
        
        /// <summary>
        /// Any end of speech brings the Play button back. Through IsPlayShow, that also resets
        /// Pause, Resume and Loading.
        /// </summary>
        internal virtual void delegatevoiceend(bool isAuto)
        {
            this.IsPlayShow = true;
        }
        
        /// <summary>
        /// True once the characters read reach the cap for this run. Any firstrun value other than
        /// "0" uses the lower cap.
        /// </summary>
        internal virtual bool getLimitedResult() {
            if (firstrun == "0" )
            {
                return nowLetters >= FirstLimitedLetters;
            }
            else
            {
                return nowLetters >= MAXLimitedLetters;
            }
        }
        
        /// <summary>
        /// Called by the engine for each highlighted span. The length is added before the check, so
        /// the span that reaches the cap is not highlighted. For example, with the cap at 8000 and
        /// 7995 already read, a 6-character word makes 8001. That pauses playback, shows the
        /// ReadLimited upgrade window and resets the count.
        /// </summary>
        internal virtual void delegatehighlight(int startpos, int length)
        {
            nowLetters = nowLetters + length;
            if (this.getLimitedResult()) {
                object obj = new object();
                this.PauseVoice(obj);
                // Throws if the application's main window is not a MainWindow.
                MainWindow mainwin = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainwin.ShowConfigureWindow(ClsUtils.Upgrade.ReadLimited);
                // Resetting the count lets reading continue for another full allowance after the
                // prompt.
                nowLetters = 0;
            } else {
                this.RTBExVM.StartPos = startpos;
                this.RTBExVM.Length = length;
            }
        }
        
        internal virtual void convertmp3(object obj)
        {
            MainWindow mainwin = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainwin.ShowConfigureWindow(ClsUtils.Upgrade.MP3);
        }
        
        /// <summary>
        /// Each play gets a fresh engine, so callbacks from an earlier reading do not reach this
        /// one. Speech starts only in offline mode.
        /// </summary>
        internal virtual void Play(object obj)
        {
            newTTS();
            this.IsPlayShow = false;

            // The editor receives the text before "\n" is removed, so it keeps the original line
            // breaks. "\r" is kept in both.
            this.RTBExVM.FileContent = ClipboardContent;
            if (SettingsRepository.sharedInstance.IsOffline)
            {
                // When the conversion yields null, 0 is used for both the voice index and the
                // speed.
                int nValue = (int?)Swift.__ncf8c5a5b24fd29e62aadf2f9.toInt(SettingsRepository.sharedInstance.Reader) ?? 0;
                int nSpeed = (int?)Swift.__ncf8c5a5b24fd29e62aadf2f9.toInt(SettingsRepository.sharedInstance.Speed) ?? 0;
                ClipboardContent = ClipboardContent.Replace("\n", "");
                this.Tvoice.BeginSpeak(ClipboardContent, nValue, nSpeed);
            }
        }
        
        internal virtual void Stop(object obj)
        {
            this.IsPlayShow = true;
            this.Tvoice.Stop();
        }
        
        internal virtual void PauseVoice(object obj)
        {
            if (SettingsRepository.sharedInstance.IsOffline)
            {
                // The callback is attached before Pause so the engine can report when pausing has
                // taken effect. On that report, Resume is shown.
                this.Tvoice.VoicePause = new Action(pausefunc);
                this.Tvoice.Pause();
            }
        }
        
        internal virtual void pausefunc()
        {
            this.IsPause = false;
        }
        
        internal virtual void ResumeVoice(object obj)
        {
            if (SettingsRepository.sharedInstance.IsOffline)
            {
                // As with pausing, the callback is set first. When resuming completes, Pause shows
                // again and Resume hides.
                this.Tvoice.VoiceResume = new Action(resumefunc);
                this.Tvoice.Resume();
            }
        }
        
        internal virtual void resumefunc()
        {
            this.IsPause = true;
        }

        public virtual RichTextBoxExViewModel RTBExVM { get; set; }
        
        public virtual DelegateCommand PlayCommand { get; set; }
        
        public virtual DelegateCommand StopCommand { get; set; }
        
        public virtual DelegateCommand PauseCommand { get; set; }
        
        public virtual DelegateCommand ResumeCommand { get; set; }
        
        public virtual DelegateCommand ConvertAudioCommand { get; set; }
        
        internal virtual string _saveFilePath {
            get {
                return this.saveFilePathValue ;
            }
            set {
                this.saveFilePathValue  =  value;
            }
        }
        
        internal virtual string _extension {
            get {
                return this.extensionValue ;
            }
            set {
                this.extensionValue  =  value;
            }
        }
        
        internal virtual bool _bconvertmp3 {
            get {
                return this.convertMp3Value ;
            }
            set {
                this.convertMp3Value  =  value;
            }
        }
        
        internal virtual ClsTTS Tvoice { get; set; }
        
        internal virtual ClsTextPrePare nlp { get; set; }
        
        internal virtual string _clipboardContent {
            get {
                return this.clipboardContentValue ;
            }
            set {
                this.clipboardContentValue  =  value;
            }
        }
        
        public virtual string ClipboardContent {
            get {
                return this._clipboardContent;
            }
            set {
                this._clipboardContent = value;
                RaisePropertyChanged("ClipboardContent");
            }
        }
        
        internal virtual string firstrun { get; set; }
        
        public virtual int nowLetters { get; set; }

        internal virtual bool _bIsShowText {
            get {
                return this.isShowTextValue ;
            }
            set {
                this.isShowTextValue  =  value;
            }
        }
        
        public virtual bool IsShowText {
            get {
                return this._bIsShowText;
            }
            set {
                this._bIsShowText = value;
                RaisePropertyChanged("IsShowText");
            }
        }
        
        internal virtual string _bShowText {
            get {
                return this.showTextValue ;
            }
            set {
                this.showTextValue  =  value;
            }
        }
        
        public virtual string ShowText {
            get {
                return this._bShowText;
            }
            set {
                this._bShowText = value;
                RaisePropertyChanged("ShowText");
            }
        }
        
        internal virtual double _winHeight {
            get {
                return this.winHeightValue ;
            }
            set {
                this.winHeightValue  =  value;
            }
        }
        
        public virtual double WindowHeight {
            get {
                return this._winHeight;
            }
            set {
                this._winHeight = value;
                RaisePropertyChanged("WindowHeight");
            }
        }
        
        internal virtual bool _bIsPlayShow {
            get {
                return this.isPlayShowValue ;
            }
            set {
                this.isPlayShowValue  =  value;
            }
        }
        
        /// <summary>
        /// Setting this cascades. In offline mode IsPause becomes the opposite value, and when the
        /// value is true IsLoading is cleared. The backing field is written first so the IsPause
        /// setter sees the new value. Offline example: false gives IsPause true and IsResume false
        /// (playing, Pause shown); true gives IsPause false and IsResume false.
        /// </summary>
        public virtual bool IsPlayShow {
            get {
                return this._bIsPlayShow;
            }
            set {
                this._bIsPlayShow = value;
                if (SettingsRepository.sharedInstance.IsOffline) IsPause = !value;
                if (IsPlayShow) IsLoading = false;
                RaisePropertyChanged("IsPlayShow");
            }
        }
        
        internal virtual bool _bIsPause {
            get {
                return this.isPauseValue ;
            }
            set {
                this.isPauseValue  =  value;
            }
        }
        
        /// <summary>
        /// During playback IsResume is the inverse of this value unless loading, in which case it
        /// matches; when idle it also matches. None of these setters writes IsPlayShow, so the
        /// cascade cannot loop.
        /// </summary>
        public virtual bool IsPause {
            get {
                return this._bIsPause;
            }
            set {
                this._bIsPause = value;
                if (IsPlayShow == false)
                {
                    if (IsLoading == true) IsResume = value; else IsResume = !value;
                }
                else IsResume = value;
                RaisePropertyChanged("IsPause");
            }
        }
        
        internal virtual bool _bIsResume {
            get {
                return this.isResumeValue ;
            }
            set {
                this.isResumeValue  =  value;
            }
        }
        
        public virtual bool IsResume {
            get {
                return this._bIsResume;
            }
            set {
                this._bIsResume = value;
                RaisePropertyChanged("IsResume");
            }
        }
        
        internal virtual bool _bIsLoading {
            get {
                return this.isLoadingValue ;
            }
            set {
                this.isLoadingValue  =  value;
            }
        }
        
        /// <summary>
        /// Loading hides Pause. When loading ends, Pause shows only if playback is running.
        /// </summary>
        public virtual bool IsLoading {
            get {
                return this._bIsLoading;
            }
            set {
                this._bIsLoading = value;
                if (this._bIsLoading == true)
                {
                    IsPause = false;
                }
                else
                {
                    if (IsPlayShow == true) IsPause = false; else IsPause = true;
                }
                RaisePropertyChanged("IsLoading");
            }
        }

        internal virtual int _startpos {
            get {
                return this.startPosValue ;
            }
            set {
                this.startPosValue  =  value;
            }
        }
        
        public virtual int StartPos {
            get {
                return this._startpos;
            }
            set {
                this._startpos = value;
                RaisePropertyChanged("StartPos");
            }
        }
        
        internal virtual int _length {
            get {
                return this.lengthValue ;
            }
            set {
                this.lengthValue  =  value;
            }
        }
        
        public virtual int Length {
            get {
                return this._length;
            }
            set {
                this._length = value;
                RaisePropertyChanged("Length");
            }
        }
    }
}
