/*
 * Exposes a batch file list for binding. The getter always reads
 * BatchConvertManager.sharedInstance.files, whatever was last assigned.
 */
using System.Collections.Generic;
using System.Windows;

using System.Windows.Controls;

namespace GALMENIX
{
    public class BCWindowViewModel : ViewModelBase
    {
        public BCWindowViewModel()
        {
                convertManage = new BatchConvertManager();
        }
        internal virtual BatchConvertManager convertManage { get; set; }
        #region prop
        internal virtual List<ConvertObject> _fileList { get; set; }
        public virtual List<ConvertObject> FileList
        {
            get
            {
                return BatchConvertManager.sharedInstance.files;
            }
            set
            {
                // The assigned list is only kept in _fileList, while the change notification makes
                // bound views read the shared manager's list again.
                _fileList = value;
                RaisePropertyChanged("FileList");
            }
        }
        #endregion
    }
}
