/*
 * Batch-conversion window: the user picks documents and an output folder, then starts conversion
 * through the shared BatchConvertManager. The constructor hooks four of this window's methods into
 * the manager as callbacks. The start and finish conversion callbacks move to the UI thread and
 * rebuild the list bound to fileList from the manager's files. When the finishing index is the
 * last file, the buttons are re-enabled, a notice is shown through the main window, and the
 * manager's file list is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using NaturalReaderModel;
using System.Collections.ObjectModel;

namespace GALMENIX
{
    public partial class BCWindow
    {
        public BCWindowViewModel BatchConvertVM { get; set; }

        /// <summary>
        /// The displayed list is rebuilt wholesale by initContentData. It is replaced in the
        /// constructor before being bound to fileList.
        /// </summary>
        ObservableCollection<ConvertObject> contentData = new ObservableCollection<ConvertObject>();

        private void startGetContentWithIndex(int index)
        {
            // Reading the item at index is wrapped so an out-of-range index or any other exception
            // is caught and ignored.
            try
            {
                ConvertObject item = BatchConvertManager.sharedInstance.files[index];
                
            }
            catch (System.Exception)
            {

            }
        }
        private void finishGetContentWithIndex(int index)
        {
        }
        private void startConvertWithIndex(int index)
        {
            Dispatcher.Invoke(new System.Action(() => initContentData()), null);
        }
        private void finishConvertWithIndex(int index)
        {
            //保证操作界面在主线程
            Dispatcher.Invoke(new System.Action(() => initContentData()), null);
            // Only the callback for index files.Count - 1 ends the batch; with three files that is
            // index 2. Dispatcher.Invoke waits for allConvertFinished to run before the manager's
            // list is cleared.
            if(index == BatchConvertManager.sharedInstance.files.Count - 1)
            {
                Dispatcher.Invoke(new System.Action(() => allConvertFinished()), null);
                BatchConvertManager.sharedInstance.files.Clear();
            }
        }

        public BCWindow()
        {
            this.InitializeComponent();

            // The callbacks live on the shared manager, so the most recently constructed window is
            // the one that receives them.
            BatchConvertManager.sharedInstance.startGetContentWithIndex = startGetContentWithIndex;
            BatchConvertManager.sharedInstance.finishGetContentWithIndex = finishGetContentWithIndex;
            BatchConvertManager.sharedInstance.startConvertWithIndex = startConvertWithIndex;
            BatchConvertManager.sharedInstance.finishConvertWithIndex = finishConvertWithIndex;


            BatchConvertVM = new BCWindowViewModel();
            BatchConvertVM.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(batchConvertVM_propertyChanged);
            contentData = new ObservableCollection<ConvertObject>();
            fileList.DataContext = contentData;

            DataContext = this.BatchConvertVM;
            //默认提取位置
            string folderPath = "";
            // An empty saved AudioPath falls back to the documents folder under USERPROFILE. The
            // chosen folder is passed to both the manager and the label.
            if (SettingsRepository.sharedInstance.AudioPath == "")
            {
                folderPath = System.Environment.GetEnvironmentVariable("USERPROFILE") + "\\documents\\";
            }
            else
            {
                folderPath = SettingsRepository.sharedInstance.AudioPath;
            }
            BatchConvertManager.sharedInstance.folderPath = folderPath;
            folderPathLable.Text = folderPath;
        }

        /// <summary>
        /// Clears and refills from the manager's files, so the view matches their current order and
        /// contents. A null file list leaves the view empty.
        /// </summary>
        void initContentData()
        {
            contentData.Clear();

            var files = BatchConvertManager.sharedInstance.files;
            if (files != null)
            {
                foreach (var f in files)
                {
                    contentData.Add(f);
                }
            }
        }

        void batchConvertVM_propertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FileList")
            {
                BCWindowViewModel bc = (BCWindowViewModel)sender;
                if (bc.FileList == null)
                    return;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            BatchConvertManager.sharedInstance.StopConvert();
            this.Close();
        }
        private void filesTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var i = 0;
        }
        private void OpenClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dg = new System.Windows.Forms.OpenFileDialog();
            dg.Filter = "support files (*.doc,*.docx,*.rtf,*.txt,*.epub,*.pdf)|*.doc;*.docx;;*.rtf;*.txt;*.epub;*.pdf";

            dg.RestoreDirectory = true;
            dg.Multiselect = true;
            dg.ShowDialog();
            string[] path = dg.FileNames;
            // Each chosen file is appended on its own. If the dialog is cancelled, FileNames is
            // empty and only the refresh runs.
            foreach (string file in path)
            {
                BatchConvertManager.sharedInstance.appendFiles(new System.Collections.Generic.List<string> { file });
            }
            initContentData();
        }
        private void DeleteClick(object sender,RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that value is passed to the
            // manager unchanged.
            int selectIndex = fileList.SelectedIndex;
            BatchConvertManager.sharedInstance.removeFileWithIndex(selectIndex);
            initContentData();
        }
        private void SavePathClick(object sender,RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.ShowDialog();
            // An empty SelectedPath, as after cancelling, keeps the previous folder. Otherwise the
            // path is also stored in settings as AudioPath.
            if (dlg.SelectedPath != "")
            {
                string path = dlg.SelectedPath;
                BatchConvertManager.sharedInstance.folderPath = path;
                folderPathLable.Text = path;
                SettingsRepository.sharedInstance.AudioPath = path;
            }
        }
        private void ConvertClick(object sender,RoutedEventArgs  e)
        {
            // Reset to -1 before starting; the buttons stay disabled until allConvertFinished.
            BatchConvertManager.sharedInstance.currentIndex = -1;
            BatchConvertManager.sharedInstance.startConvert();
            OpenBtn.IsEnabled = false;
            SaveBtn.IsEnabled = false;
            DelBtn.IsEnabled = false;
            convertBtn.IsEnabled = false;
        }
        private void allConvertFinished()
        {
            OpenBtn.IsEnabled = true;
            SaveBtn.IsEnabled = true;
            DelBtn.IsEnabled = true;
            convertBtn.IsEnabled = true;
            // The cast expects Application.Current.MainWindow to be a MainWindow; this runs on the
            // UI thread through Dispatcher.Invoke.
            MainWindow win = Application.Current.MainWindow as MainWindow;
            win.ShowConfirmWindow("", "All documents have been converted.", "", true);
            contentData.Clear();
        }
    }
}
