/*
 * Builds and maintains the list of entries shown to the user, merging documents from
 * DocumentRepository and capture folders from ImageRepository into one collection ordered newest
 * first by update time. The constructor calls LoadData, which first makes sure the two bundled
 * files are in the repository. It then wraps each record in a view model and subscribes to its
 * property-change and delete events. A path change from any entry is copied into OpenDocumentPath.
 * A delete request is confirmed, removed from its repository and from the list, and closes the
 * file if an editor shows it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using System.ComponentModel;
using System.Windows.Forms;

using NaturalReaderModel;

namespace GALMENIX
{
    public class DocumentListViewModel : ViewModelBase
    {
        /// <summary>
        /// Handles DocumentPath changes from both kinds of entry. Any sender that isn't a
        /// DocumentViewModel is cast to CaptureDocumentViewModel, so only these two types may
        /// subscribe here. A document's path is taken from its Document record, and a capture's
        /// path from its DocumentPath.
        /// </summary>
        void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DocumentPath")
            {
                if (sender is DocumentViewModel)
                {
                    DocumentViewModel dMVM = (DocumentViewModel)sender;
                    OpenDocumentPath = dMVM.Document.Path;
                }
                else
                {
                    CaptureDocumentViewModel cMVM = (CaptureDocumentViewModel)sender;
                    OpenDocumentPath = cMVM.DocumentPath;
                }
            }
        }

        List<Document> _docs;
        DocumentRepository _documentRepository;

        public List<Ocr> _folders;
        List<OcrImage> _imgs;
        public ImageRepository _imgRepository;


        ObservableCollection<ViewModelBase> _viewModels;

        string _openDocumentPath = string.Empty;

        public ObservableCollection<ViewModelBase> ViewModels
        {
            // Creates the collection on first use and rewrites DocNumberString on every read,
            // which raises a change each time. Examples: 0 entries give "", 1 gives "1 Document",
            // and 3 give "3 Documents". Code that adds or removes entries reads this property
            // again afterwards so the label stays current.
            get
            {
                if (_viewModels == null)
                    _viewModels = new ObservableCollection<ViewModelBase>();

                if (_viewModels.Count == 0)
                    DocNumberString = "";
                else if(_viewModels.Count == 1)
                    DocNumberString = _viewModels.Count.ToString() + " Document";
                else
                    DocNumberString = _viewModels.Count.ToString() + " Documents";

                return _viewModels;
            }
        }

        public string OpenDocumentPath
        {
            get { return _openDocumentPath; }
            set
            {
                _openDocumentPath = value;
                // An empty value is stored silently. Any other value raises OpenDocumentPath, even
                // when it repeats the current one.
                if (_openDocumentPath != string.Empty)
                    RaisePropertyChanged("OpenDocumentPath");
            }
        }

        string _docNumberString = "";

        public string DocNumberString
        {
            get { return _docNumberString; }
            set
            {
                _docNumberString = value;
                RaisePropertyChanged("DocNumberString");
            }
        }

        public DocumentListViewModel()
        {
            _docNumberString = "";

            LoadData();
        }

        /// <summary>
        /// Adds each bundled file to the repository unless _docs already holds a record with the
        /// same path, then reloads _docs so that new records are included. The returned collection
        /// is always empty. The bundled files reach the list through their repository records, like
        /// any other document.
        /// </summary>
        ObservableCollection<ViewModelBase> AddDefaultDocuments()
        {
            ObservableCollection<ViewModelBase> viewModels = new ObservableCollection<ViewModelBase>();

            // The fixed update times place the welcome text one hour after the PDF sample when the
            // list is sorted.
            DocumentViewModel defDocVM = new DocumentViewModel(System.Windows.Forms.Application.StartupPath + "/document/Welcome to Natural Reader text to speech software.txt", "Welcome to Natural Reader text to speech software", "2015/09/01 09:00:00");
            bool bIsRepeat = false;
            if (_docs != null)
            {
                foreach (var doc in _docs)
                {
                    if (doc.Path == defDocVM.DocumentPath)
                    {
                        bIsRepeat = true;
                        break;
                    }
                }
            }
            if (!bIsRepeat)
                DocumentRepository.sharedInstance.AddDocument(defDocVM.DocumentPath, defDocVM.DocumentName);

            DocumentViewModel defDocVM2 = new DocumentViewModel(System.Windows.Forms.Application.StartupPath + "/document/Sample(PDF).pdf", "Sample(PDF)", "2015/09/01 08:00:00");
            bIsRepeat = false;
            if (_docs != null)
            {
                foreach (var doc in _docs)
                {
                    if (doc.Path == defDocVM2.DocumentPath)
                    {
                        bIsRepeat = true;
                        break;
                    }
                }
            }
            if (!bIsRepeat)
                DocumentRepository.sharedInstance.AddDocument(defDocVM2.DocumentPath, defDocVM2.DocumentName);

            // This reload is needed because LoadData builds the entries from _docs after this
            // method returns.
            _docs = _documentRepository.GetDocuments();

            return viewModels;
        }

        /// <summary>
        /// Rebuilds ViewModels from scratch: it gathers every document and folder entry in vms,
        /// then insertion-sorts them into ViewModels. Any exception is shown in a message box and
        /// leaves ViewModels with whatever was added so far. One example is a document UpdateTime
        /// that DateTime.Parse can't read in the current culture.
        /// </summary>
        public void LoadData()
        {
            try
            {
                ObservableCollection<ViewModelBase> vms = new ObservableCollection<ViewModelBase>();
                // Cleared first so that repeated calls don't duplicate entries. This read also
                // resets the count label to "".
                ViewModels.Clear();

                _documentRepository = DocumentRepository.sharedInstance;

                _docs = _documentRepository.GetDocuments();

                ObservableCollection<ViewModelBase> defVms = AddDefaultDocuments();

                for (int i = 0; i < defVms.Count; ++i)
                {
                    vms.Add(defVms[i]);
                }

                for (int i = 0; i < _docs.Count; i++)
                {
                    DocumentViewModel docviewmodel = new DocumentViewModel(_docs[i].Path, _docs[i].Name, _docs[i].UpdateTime);
                    docviewmodel.PropertyChanged += viewModel_PropertyChanged;
                    docviewmodel.DeleteDocumentEvent += DeleteDocumentVM;
                    vms.Add(docviewmodel);
                }

                _imgRepository = ImageRepository.sharedInstance;

                _folders = _imgRepository.GetFolders();
                _imgs = new List<OcrImage>();
                for (int i = 0; i < _folders.Count; i++)
                {
                    CaptureDocumentViewModel viewModel = new CaptureDocumentViewModel(_folders[i]);
                    viewModel.PropertyChanged += viewModel_PropertyChanged;
                    viewModel.DeleteFolderEvent += DeleteDocumentVM;
                    vms.Add(viewModel);
                }

                // Insertion sort, newest first. Each entry goes before the first placed entry with
                // a strictly older time, or is appended if there is none, so equal times keep
                // their load order. At step i ViewModels holds exactly i entries, so j covers all
                // of them. Example: times 9:00, 8:00 and 10:00 give [9:00], then [9:00, 8:00],
                // then [10:00, 9:00, 8:00].
                if (vms.Count > 0)
                {
                    ViewModels.Add(vms[0]);

                    for (int i = 1; i < vms.Count; i++)
                    {
                        DateTime d1;
                        if (vms[i] is CaptureDocumentViewModel)
                        {
                            CaptureDocumentViewModel cvm = (CaptureDocumentViewModel)vms[i];
                            d1 = cvm.Folder.UpdateTime;
                        }
                        else
                        {
                            DocumentViewModel dvm = (DocumentViewModel)vms[i];
                            // Document update times are strings and are parsed here on each
                            // comparison. Folder times are already DateTime values.
                            d1 = DateTime.Parse(dvm.Document.UpdateTime);
                        }

                        bool mark = false;
                        for (int j = 0; j < i; j++)
                        {
                            DateTime d2;
                            if (ViewModels[j] is CaptureDocumentViewModel)
                            {
                                CaptureDocumentViewModel cvm = (CaptureDocumentViewModel)ViewModels[j];
                                d2 = cvm.Folder.UpdateTime;
                            }
                            else
                            {
                                DocumentViewModel dvm = (DocumentViewModel)ViewModels[j];
                                d2 = DateTime.Parse(dvm.Document.UpdateTime);
                            }
                            if (DateTime.Compare(d1, d2) > 0)
                            {
                                ViewModels.Insert(j, vms[i]);
                                mark = true;
                                break;
                            }
                        }
                        if (!mark)
                        {
                            ViewModels.Add(vms[i]);
                        }
                    }
                }
                // Reading ViewModels here also refreshes DocNumberString for the final count.
                Swift.__Global.println(ViewModels.Count.ToString());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Puts a newly added document at the top without re-sorting and wires it to the same
        /// handlers as loaded entries.
        /// </summary>
        public void AddDocumentVM(Document tmpDocument)
        {
            DocumentViewModel viewModel = new DocumentViewModel(tmpDocument.Path, tmpDocument.Name, tmpDocument.UpdateTime);

            viewModel.PropertyChanged += viewModel_PropertyChanged;
            viewModel.DeleteDocumentEvent += DeleteDocumentVM;

            ViewModels.Insert(0, viewModel);
            // Read again, so the count label includes the new entry.
            Swift.__Global.println(ViewModels.Count.ToString());
        }

        /// <summary>
        /// Shared delete handler for both kinds of entry. The main window must be a MainWindow, and
        /// a sender that isn't a document is cast to CaptureDocumentViewModel. Nothing is removed
        /// unless the confirm window returns true.
        /// </summary>
        public void DeleteDocumentVM(object sender, MyEventArgs e)
        {
            MainWindow mainWnd = (MainWindow)System.Windows.Application.Current.MainWindow;

            if (sender is DocumentViewModel)
            {
                DocumentViewModel docVM = (DocumentViewModel)sender;
                // The two bundled files are refused, matched by the same full paths that
                // AddDefaultDocuments uses. LoadData adds them back to the repository whenever
                // they are missing.
                if (docVM.DocumentPath == System.Windows.Forms.Application.StartupPath + "/document/Welcome to Natural Reader text to speech software.txt" ||
                    docVM.DocumentPath == System.Windows.Forms.Application.StartupPath + "/document/Sample(PDF).pdf")
                {
                    mainWnd.ShowConfirmWindow("", "Sorry, this file can't be removed.", "", true);
                    return;
                }
                else
                {
                    if (mainWnd.ShowConfirmWindow("", string.Format("Do you want to delete \" {0} \"", docVM.DocumentName), "delete", false) == true)
                    {
                        DocumentRepository.sharedInstance.RemoveDocument(docVM.DocumentPath, docVM.DocumentName);

                        ViewModels.Remove(docVM);

                        // If the deleted file is open in the rich editor, that editor is switched
                        // to "NEWDOC". If it is open in the PDF view, the path is cleared before
                        // both the viewer and the processor close the document.
                        MainWindowViewModel vm = (MainWindowViewModel)mainWnd.DataContext;
                        if (vm.DXRichEditorVM.OpenFilePath == docVM.DocumentPath)
                            vm.DXRichEditorVM.OpenFilePath = "NEWDOC";
                        if (vm.DXPDFVM.OpenFilePath == docVM.DocumentPath)
                        {
                            vm.DXPDFVM.OpenFilePath = "";
                            mainWnd.dxPDFView.pdfReader.CloseDocumentCommand.Execute(null);
                            mainWnd.dxPDFView.pdfProcessor.CloseDocument();
                        }

                        // A non-empty marker is used here because OpenDocumentPath raises no
                        // change for an empty value.
                        if (docVM.DocumentPath == OpenDocumentPath)
                            OpenDocumentPath = "NRDELETE";
                    }
                }

            }
            else
            {
                CaptureDocumentViewModel capVM = (CaptureDocumentViewModel)sender;
                if (mainWnd.ShowConfirmWindow("", string.Format("Do you want to delete \" {0} \"", capVM.FolderName), "delete", false) == true)
                {
                    ImageRepository.sharedInstance.RemoveFolder(capVM.Folder);

                    ViewModels.Remove(capVM);

                    if (capVM.DocumentPath == OpenDocumentPath)
                        OpenDocumentPath = "NRDELETE";
                }
            }
            // Re-reads ViewModels to refresh the count label after a removal.
            Swift.__Global.println(ViewModels.Count.ToString());
        }
    }
}
