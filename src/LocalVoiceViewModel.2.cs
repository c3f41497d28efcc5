namespace GALMENIX
{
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
    /// Holds one voice choice: name, language and index. The public setters raise PropertyChanged;
    /// the underscore members write the field without notifying bindings.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class LocalVoiceViewModel : ViewModelBase
    {
        private string speakerNameValue;
        private string speakerLangValue;
        private int speakerIndexValue;

        /// <summary>
        /// Starts from the same defaults as the parameterless constructor, then applies the given
        /// values.
        /// </summary>
        public LocalVoiceViewModel(string name, string lang, int index)
        {
            this.speakerNameValue  =  "";
            this.speakerLangValue  =  "";
            this.speakerIndexValue  =  -1;
            
            // Assigned through the public setters, so each one raises PropertyChanged even during
            // construction.
            this.SpeakerName = name;
            this.SpeakerLang = lang;
            this.SpeakerIndex = index;
        }
        
        /// <summary>
        /// Leaves the name and language empty and the index at -1 until they are set.
        /// </summary>
        public LocalVoiceViewModel()
        {
            this.speakerNameValue  =  "";
            this.speakerLangValue  =  "";
            this.speakerIndexValue  =  -1;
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
    }
}
