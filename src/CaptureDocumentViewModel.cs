/*
 * Wraps one Ocr folder for a view and tracks whether a PDF of it already exists under the document
 * path. The main constructor takes the folder, uses the last segment of its FolderPath as
 * FolderName and sets IsOCRed by checking for that PDF. OpenDocumentCommand either publishes the
 * existing PDF's path through DocumentPath or asks MainWindow to create the PDF.
 * DeleteFolderCommand only raises DeleteFolderEvent, so subscribers do the actual removal.
 */
using NaturalReaderModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace GALMENIX
{
    public class CaptureDocumentViewModel : ViewModelBase
    {
        /// <summary>
        /// Set FolderName before building the PDF path, because that path is getDocumentPath() plus
        /// FolderName plus ".pdf", joined with no separator added.
        /// </summary>
        public CaptureDocumentViewModel(NaturalReaderModel.Ocr tmpFolder)
        {
            _pdfDocumentPath = "";

            _folder = tmpFolder;
            _folderName = new FileInfo(_folder.FolderPath).Name;

            //pdf file-
            string pdfpath = ClsUtils.sharedInstance.getDocumentPath() + FolderName + ".pdf";
            // For FolderPath C:\scans\Scan1, FolderName is Scan1 and the file checked is
            // getDocumentPath() + "Scan1.pdf".
            if (File.Exists(pdfpath))
                IsOCRed = true;
            else
                IsOCRed = false;
            DeleteFolderCommand = new DelegateCommand(DeleteFolder);
            OpenDocumentCommand = new DelegateCommand(OpenDocument);
        }

        public CaptureDocumentViewModel()
        {
        }

        internal virtual void DeleteFolder(object obj)
        {
            // new IntPtr() is IntPtr.Zero, so subscribers always receive a zero value in
            // MyEventArgs.
            OnDeleteFolder(new IntPtr());
        }

        internal virtual void OnDeleteFolder(IntPtr e)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot make the call hit null.
            EventHandler<MyEventArgs> handler = DeleteFolderEvent;
            if (handler != null)
            {
                handler(this, new MyEventArgs(e));
            }
        }

        internal virtual void OpenDocument(object obj)
        {
            // The PDF's existence is checked again on every open, so IsOCRed also picks up a PDF
            // created since construction.
            string pdfPath = ClsUtils.sharedInstance.getDocumentPath() + FolderName + ".pdf";
            if (File.Exists(pdfPath))
            {
                IsOCRed = true;
                DocumentPath = pdfPath;
            }
            else
            {
                IsOCRed = false;
                // The cast throws InvalidCastException if the application's main window is not a
                // MainWindow.
                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                // A visible ucOCRBar is taken to mean a conversion is already running, so the user
                // gets a message instead of a second CreatePDF call.
                if (mainWindow.ucOCRBar.Visibility == Visibility.Visible)
                    mainWindow.ShowConfirmWindow("", "We are converting other images to text now, please try it later.", "", true);
                else
                    mainWindow.CreatePDF(Folder);
            }
        }
        #region prop
        public virtual DelegateCommand DeleteFolderCommand { get; set; }
        #endregion

        #region Event
        public virtual event EventHandler<MyEventArgs> DeleteFolderEvent;
        #endregion

        public virtual DelegateCommand OpenDocumentCommand { get; set; }

        internal virtual NaturalReaderModel.Ocr _folder { get; set; }
        public virtual NaturalReaderModel.Ocr Folder
        {
            get
            {
                return _folder;
            }
            set
            {
                // Only the first assignment takes effect. The main constructor always sets
                // _folder, so on those instances later assignments are ignored and raise no
                // notification.
                if (_folder == null)
                {
                    _folder = new NaturalReaderModel.Ocr();
                    _folder = value;
                    this.RaisePropertyChanged("Folder");
                }
            }
        }
        internal virtual string _folderName { get; set; }
        public virtual string FolderName
        {
            get { return _folderName; }
            set
            {
                _folderName = value;
                RaisePropertyChanged("FolderName");
            }
        }

        public virtual string DocumentDate
        {
            get
            {
                // Needs Folder to be set. With the parameterless constructor it stays null and
                // this getter throws NullReferenceException.
                return Folder.UpdateTime.ToLongDateString();
            }            
        }

        internal virtual string _pdfDocumentPath { get; set; }
        public virtual string DocumentPath
        {
            get { return _pdfDocumentPath; }
            set
            {
                _pdfDocumentPath = value;
                RaisePropertyChanged("DocumentPath");
            }
        }

        private bool _bIsSelected = false;
        public virtual bool? FolderSelected
        {
            get
            {
                return _bIsSelected;
            }
            set
            {
                // Assigning null stores false, and reading gives false rather than null.
                _bIsSelected = value.GetValueOrDefault();
                RaisePropertyChanged("FolderSelected");
            }
        }
        private bool _bIsOCRed = true;
        public virtual bool IsOCRed
        {
            get
            {
                return _bIsOCRed;
            }
            set
            {
                _bIsOCRed = value;
                RaisePropertyChanged("IsOCRed");
            }
        }
    }
}
