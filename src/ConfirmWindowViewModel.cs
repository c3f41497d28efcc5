/*
 * Holds three strings, a title, a content text and an image value, for a view to bind to. Each has
 * a setter that raises its change notification.
 */
using NaturalReaderModel;
using System.Windows;

namespace GALMENIX
{
    public class ConfirmWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Fields are set directly to empty strings, so no notifications fire and no property is
        /// left null.
        /// </summary>
        public ConfirmWindowViewModel()
        {
            _confirmTitle = "";
            _confirmContent = "";
            _confirmImg = "";
        }
        public ConfirmWindowViewModel(string title, string content, string img)
        {
            // This constructor goes through the public setters, so each raises a notification, and
            // any argument, including null, is stored as given.
            ConfirmTitle = title;
            ConfirmContent = content;
            ConfirmImg = img;
        }
        internal virtual string _confirmTitle { get; set; }
        public virtual string ConfirmTitle
        {
            get { return _confirmTitle; }
            set
            {
                _confirmTitle = value;
                RaisePropertyChanged("ConfirmTitle");
            }
        }

        internal virtual string _confirmContent { get; set; }
        public virtual string ConfirmContent
        {
            get { return _confirmContent; }
            set
            {
                _confirmContent = value;
                RaisePropertyChanged("ConfirmContent");
            }
        }

        internal virtual string _confirmImg { get; set; }
        public virtual string ConfirmImg
        {
            get { return _confirmImg; }
            set
            {
                _confirmImg = value;
                RaisePropertyChanged("ConfirmImg");
            }
        }
    }
}
