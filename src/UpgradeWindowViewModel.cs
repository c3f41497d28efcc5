/*
 * Holds the title, content and image strings for an upgrade window, and raises a change
 * notification through ViewModelBase whenever one is set. Only the title and content come from
 * constructor arguments. UpgradeImg starts as an empty string and changes only through its setter.
 */
using GALMENIX;

namespace GALMENIX
{
    public class UpgradeWindowViewModel : ViewModelBase
    {
        #region Init
		public UpgradeWindowViewModel()
        {
            this._upgradeTitle = "";
            this._upgradeContent = "";
            this._upgradeImg = "";

        }

        /// <summary>
        /// Title and content go through their setters, so each raises a notification; a null
        /// argument replaces the empty default with null.
        /// </summary>
        public UpgradeWindowViewModel(string title, string content, ClsUtils.Upgrade upgradeItem)
        {
            this._upgradeTitle = "";
            this._upgradeContent = "";
            this._upgradeImg = "";

            this.UpgradeTitle = title;
            this.UpgradeContent = content;


        }


        #endregion


        #region Properties

        internal string _upgradeTitle;
        public string UpgradeTitle
        {
            get
            {
                return _upgradeTitle;
            }
            set
            {
                _upgradeTitle = value;
                this.RaisePropertyChanged("UpgradeTitle");

            }

        }

        internal string _upgradeContent;
        public string UpgradeContent
        {
            get
            {
                return _upgradeContent;
            }
            set
            {
                _upgradeContent = value;
                this.RaisePropertyChanged("UpgradeContent");

            }

        }

        internal string _upgradeImg;
        /// <summary>
        /// Like the other setters, this one notifies even when the new value equals the old one.
        /// </summary>
        public string UpgradeImg
        {
            get
            {
                return _upgradeImg;
            }
            set
            {
                _upgradeImg = value;
                this.RaisePropertyChanged("UpgradeImg");

            }

        }



        #endregion


    }
}
