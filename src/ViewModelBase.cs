/*
 * Base for the view models here: implements INotifyPropertyChanged, and subclasses call
 * RaisePropertyChanged with a property's name after storing its new value.
 */
using System.ComponentModel;

namespace GALMENIX
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        internal virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler tmpPropertyChanged = this.PropertyChanged;
            if (tmpPropertyChanged != null)
                tmpPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
