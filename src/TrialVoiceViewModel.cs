/*
 * A bindable record for one voice entry, holding a name, a language, a numeric index and two path
 * strings. Each setter stores its value and raises a change notification through ViewModelBase.
 * Both constructors first set every field to an empty string, with the index at -1. The
 * five-argument constructor then assigns its arguments through the setters, so each value raises
 * its own notification.
 */
using GALMENIX;

namespace GALMENIX
{
    public class TrialVoiceViewModel : ViewModelBase
    {
        #region Init
		/// <summary>
		/// Leaves the entry as a placeholder: no string field is null, and the index is -1.
		/// </summary>
		public TrialVoiceViewModel()
        {
            this._speakerName = "";
            this._speakerLang = "";
            // -1 stands for no index; the other constructor overwrites it with whatever index it
            // is given.
            this._speakerIndex = -1;
            this._downloadPath = "";
            this._regPath = "";

        }

        /// <summary>
        /// The defaults are set first, then each argument goes through its setter; a null argument
        /// is stored as null and replaces the empty default.
        /// </summary>
        public TrialVoiceViewModel(string name, string lang, int index, string downloadPath, string regPath)
        {
            this._speakerName = "";
            this._speakerLang = "";
            this._speakerIndex = -1;
            this._downloadPath = "";
            this._regPath = "";


            this.SpeakerName = name;
            this.SpeakerLang = lang;
            this.SpeakerIndex = index;
            this.DownloadPath = downloadPath;
            this.RegPath = regPath;

        }


        #endregion


        #region Properties

        internal string _speakerName;
        /// <summary>
        /// Every setter here stores the value unconditionally and raises the notification even when
        /// the value has not changed.
        /// </summary>
        public string SpeakerName
        {
            get
            {
                return _speakerName;
            }
            set
            {
                _speakerName = value;
                this.RaisePropertyChanged("SpeakerName");

            }

        }

        internal string _speakerLang;
        public string SpeakerLang
        {
            get
            {
                return _speakerLang;
            }
            set
            {
                _speakerLang = value;
                this.RaisePropertyChanged("SpeakerLang");

            }

        }

        internal int _speakerIndex;
        public int SpeakerIndex
        {
            get
            {
                return _speakerIndex;
            }
            set
            {
                _speakerIndex = value;
                this.RaisePropertyChanged("SpeakerIndex");

            }

        }

        internal string _downloadPath;
        public string DownloadPath
        {
            get
            {
                return _downloadPath;
            }
            set
            {
                _downloadPath = value;
                this.RaisePropertyChanged("DownloadPath");

            }

        }


        internal string _regPath;
        public string RegPath
        {
            get
            {
                return _regPath;
            }
            set
            {
                _regPath = value;
                this.RaisePropertyChanged("RegPath");

            }

        }



        #endregion


    }
}
