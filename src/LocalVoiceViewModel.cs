/*
 * Describes one local voice for binding: a name, a language and an index, each of which raises a
 * change notification when set. The three-argument constructor assigns all three through their
 * setters, while the empty constructor leaves the defaults in place.
 */
namespace GALMENIX
{
    public class LocalVoiceViewModel :ViewModelBase
    {
        /// <summary>
        /// Assigning through the setters raises a notification for each of the three values during
        /// construction.
        /// </summary>
        public LocalVoiceViewModel(string name, string lang, int index)
        {
            SpeakerName = name;
            SpeakerLang = lang;
            SpeakerIndex = index;
        }

        public LocalVoiceViewModel()
        {
        }

        internal string _speakerName = "";
        public string SpeakerName
        {
            get { return _speakerName; }
            set
            {
                this._speakerName = value;
                RaisePropertyChanged("SpeakerName");
            }
        }

        internal string _speakerLang = "";
        public string SpeakerLang
        {
            get { return _speakerLang; }
            set
            {
                this._speakerLang = value;
                RaisePropertyChanged("SpeakerLang");
            }
        }

        /// <summary>
        /// The default of -1 marks an instance whose index was never set, as happens with the empty
        /// constructor.
        /// </summary>
        internal int _speakerIndex = -1;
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
    }
}
