/*
 * A WPF user control that shows a PDF in a DevExpress viewer and exposes its path, page count,
 * current page, page text and search text as bindable dependency properties. A path set on
 * OpenDocument is first loaded into a separate PdfDocumentProcessor, and only a path that loads
 * there is handed to the viewer; the processor copy then supplies page text and full text. When
 * the viewer finishes loading, a one-shot DispatcherTimer restores bookmarks and the saved page
 * through the main window's view models. The viewer's page changes and the CurrentPage property
 * feed each other. The zoom buttons persist the zoom factor, and the edit button exports the text
 * as a new .txt document and opens it.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.PdfViewer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using DevExpress.Pdf;
using System.Windows.Threading;

namespace GALMENIX.View
{
    /// <summary>
    /// PDFView.xaml 的交互逻辑
    /// </summary>
    public partial class DXPDFView : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        //添加下面代码来实现INotifyPropertyChanged接口中的PropertyChanged事件
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; each dependency-property callback below calls
        /// it so that INotifyPropertyChanged listeners also see the change.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            //最简洁的一句代码
        }
        /// <summary>
        /// Holds a second, non-visual copy of the open PDF, used to check that a file loads and to
        /// extract text.
        /// </summary>
        public PdfDocumentProcessor pdfProcessor { get; set; }
        /// <summary>
        /// Delays the bookmark and page restore until after the viewer has loaded a document; one
        /// timer exists per view.
        /// </summary>
        public DispatcherTimer actionTimer { get; set; }
        public DXPDFView()
        {
            pdfProcessor = new PdfDocumentProcessor();
            actionTimer = new System.Windows.Threading.DispatcherTimer();
            if (OpenDocumentProperty == null)
                OpenDocumentProperty = DependencyProperty.Register(OpenDocumentPropertyName, typeof(string),
                typeof(DXPDFView),
                new PropertyMetadata(string.Empty,
                    new PropertyChangedCallback(OnOpenDocumentPropertyChanged)));
            // Registered once, by the first view, after the page's XAML was read, so each view binds it here.
            SetBinding(OpenDocumentProperty, new System.Windows.Data.Binding("OpenFilePath"));
            // The binding is set before InitializeComponent, so the OpenDocument callback can run
            // once the DataContext supplies OpenFilePath.
            InitializeComponent();
            actionTimer.Interval = new TimeSpan(500);
            // SetBookMarkByTimer stops the timer first, so each Start in pdfReader_DocumentLoaded
            // causes exactly one tick.
            actionTimer.Tick += SetBookMarkByTimer;//超时后执行下列方法
        }
        // The OpenDocument dependency property's name.
        public const string OpenDocumentPropertyName = "OpenDocument";

        public string OpenDocument
        {
            get { return (string)GetValue(OpenDocumentProperty); }
            set { SetValue(OpenDocumentProperty, value); }
        }

        /// <summary>
        /// Settable and not readonly, because the constructor fills it in when it is still null.
        /// </summary>
        public static DependencyProperty OpenDocumentProperty { get; set; }

        public static readonly DependencyProperty PageContentProperty =
            DependencyProperty.Register(PageContentPropertyName, typeof(string),
                typeof(DXPDFView),
                new PropertyMetadata(string.Empty,
                    new PropertyChangedCallback(OnPageContentPropertyChanged)));
        public const string PageContentPropertyName = "PageContent";
        public string PageContent
        {
            get { return GetValue(PageContentProperty) as string; }
            set { SetValue(PageContentProperty, value); }
        }
        public static readonly DependencyProperty FindTextProperty =
            DependencyProperty.Register(FindTextPropertyName, typeof(string),
                typeof(DXPDFView),
                new PropertyMetadata(string.Empty,
                    new PropertyChangedCallback(OnFindTextPropertyChanged)));
        public const string FindTextPropertyName = "FindText";
        public string FindText
        {
            get { return GetValue(FindTextProperty) as string; }
            set { SetValue(FindTextProperty, value); }
        }

        /// <summary>
        /// True after the user selects non-blank text in the viewer; a new search or a failed
        /// selection read sets it back to false.
        /// </summary>
        public bool IsManualSelected { get; set; }


        public static readonly DependencyProperty TotalPagesProperty =
            DependencyProperty.Register(TotalPagesPropertyName, typeof(int),
                typeof(DXPDFView),
                new PropertyMetadata(default(int),
                    new PropertyChangedCallback(OnTotalPagesPropertyChanged)));
        public const string TotalPagesPropertyName = "TotalPages";
        /// <summary>
        /// Exposed as int? over a dependency property registered as int, so the getter unboxes the
        /// stored int.
        /// </summary>
        public int? TotalPages
        {
            get { return (int?)GetValue(TotalPagesProperty); }
            set { SetValue(TotalPagesProperty, value); }
        }
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register(CurrentPagePropertyName, typeof(int),
                typeof(DXPDFView),
                new PropertyMetadata(default(int),
                    new PropertyChangedCallback(OnCurrentPagePropertyChanged)));
        public const string CurrentPagePropertyName = "CurrentPage";
        public int? CurrentPage
        {
            get { return (int?)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        public static void OnOpenDocumentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Static callbacks only cast to the owning view and forward the change to the instance
            // methods.
            var att = (DXPDFView)dependencyObject;
            att.OnPropertyChanged(OpenDocumentPropertyName);
            att.OnOpenDocumentPropertyChanged(e);
        }

        public virtual void OnOpenDocumentPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The default value is an empty string, so clearing the path does nothing and leaves
            // the current document shown.
            if (OpenDocument == "") return;
            var dataContext = (DXPDFViewModel)DataContext;
            try
            {
                // Loading into the processor first means the viewer only receives a path that
                // PdfDocumentProcessor could open.
                pdfProcessor.LoadDocument(OpenDocument);
            }
            catch (System.Exception)
            {
                // A file that fails to load stays on disk and is flagged through IsOpenError.
                // pdfReader keeps whatever DocumentSource it had.
                pdfProcessor.CloseDocument();
                dataContext.IsOpenError = true;
                return;
            }
            // The error flag is cleared only after a successful load, so it always matches the
            // most recent attempt.
            dataContext.IsOpenError = false;
            pdfReader.DocumentSource = OpenDocument;
        }
        /// <summary>
        /// 只有当pdfReader加载文档后，才调用OnCurrentPagePropertyChanged方法。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void pdfReader_DocumentLoaded(object sender, RoutedEventArgs e)
        {
            // Runs after the viewer's own load, so the page count comes from the document the
            // viewer actually shows.
            TotalPages = pdfReader.Document.Pages.Count();
            PageContent = getContentText();

            System.Windows.Forms.Application.DoEvents();
            // The saved zoom uses the "pdfzoom" setting, defaulting to "1", and is read with
            // Convert.ToSingle under the current culture, matching how the zoom buttons write it.
            float zoom = Convert.ToSingle(SettingsRepository.sharedInstance.getXMLvalue("pdfzoom", "1"));
            pdfReader.ZoomFactor = zoom;
            // Starts the one-shot restore so that bookmarks and the saved page are applied after
            // the load event has returned.
            actionTimer.Start();
    
        }
        private void SetBookMarkByTimer(Object sender, EventArgs e)
        {
            actionTimer.Stop();
            MainWindow window = (MainWindow)System.Windows.Application.Current.MainWindow;
            MainWindowViewModel mainWindowVM = (MainWindowViewModel)window.DataContext;
            mainWindowVM.GetBookMark();//获取书签并设置书签
            System.Windows.Forms.Application.DoEvents();
            // A stored page of 0 means no saved position for this path, and reading then begins at
            // page 1.
            int currentPage = DocumentRepository.sharedInstance.getcurrentPage(OpenDocument);
            if(currentPage == 0)
                currentPage = 1;
            System.Windows.Forms.Application.DoEvents();
            // Setting page 1 first makes the next assignment a change whenever the saved page is
            // not 1, so the jump to the saved page is pushed again.
            mainWindowVM.DXPDFVM.CurPage = 1;
            mainWindowVM.DXPDFVM.CurPage = currentPage;
            var dataContext = (DXPDFViewModel)DataContext;
            // A search string already on this view's DataContext is forwarded to the main view
            // model after the page is restored, so it is applied to the newly shown document.
            var cFindStr = dataContext.FindContent;
            
         
            if (cFindStr != "")
                mainWindowVM.DXPDFVM.FindContent = cFindStr;
        }
        void pdfReader_CurrentPageNumberChanged(object sender, RoutedEventArgs e)
        {
            // Copying the viewer's page into CurrentPage fires OnCurrentPagePropertyChanged, where
            // the equality check stops the page from being pushed back to the viewer.
            CurrentPage = pdfReader.CurrentPageNumber;
            PageContent = getContentText();
        }
        public string getAllText()
        {
            return pdfProcessor.Text;
        }
        public string getContentText()
        {
            // Returns an empty string while the processor has no document, such as before the
            // first load or after a failed one.
            if (pdfProcessor.Document == null) return "";
            // Text comes from the processor copy, but the page number comes from the viewer, so
            // both must hold the same file.
            return pdfProcessor.GetPageText(pdfReader.CurrentPageNumber);

        }
        public static void OnPageContentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var att = (DXPDFView)dependencyObject;
            att.OnPropertyChanged(PageContentPropertyName);
        }
        /// <summary>
        /// 查找
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="e"></param>
        public static void OnFindTextPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var att = (DXPDFView)dependencyObject;
            att.OnPropertyChanged(FindTextPropertyName);
            att.OnFindTextPropertyChanged(e);
        }

        public virtual void OnFindTextPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Each new search clears the manual-selection flag, including an empty one that
            // performs no search.
            IsManualSelected = false;
            if (FindText == string.Empty)
            {

                return;
            }
            TextSearchParameter param = new TextSearchParameter();
            // The search starts at the bound current page, so a hit on that page or after it is
            // found first.
            param.CurrentPage = CurrentPage.GetValueOrDefault();
            param.Text = FindText;
            pdfReader.Document.PerformSearch(param);
            System.Windows.Forms.Application.DoEvents();
        }
        /// <summary>
        /// 选中操作
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        void pdfReader_SelectionEnded(DependencyObject d, SelectionEventArgs e)
        {
            try
            {
                // Whitespace-only selections are trimmed to nothing and leave the flag unchanged;
                // an exception while reading the selection sets it to false.
                string s = pdfReader.Document.SelectionResults.Text.Trim();
                if (s.Length > 0)
                    IsManualSelected = true;
            }
            catch(System.Exception)
            {
                IsManualSelected = false;
            }
        }

        public static void OnTotalPagesPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var att = (DXPDFView)dependencyObject;
            att.OnPropertyChanged(TotalPagesPropertyName);
        }

        public static void OnCurrentPagePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var att = (DXPDFView)dependencyObject;
            att.OnPropertyChanged(CurrentPagePropertyName);
            att.OnCurrentPagePropertyChanged(e);
        }

        public virtual void OnCurrentPagePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Values outside 1..TotalPages are ignored, as is the page the viewer already shows.
            // For example, with 10 pages a value of 12 is dropped, and 4 while the viewer is on 4
            // causes no write.
            if (CurrentPage < 1 || CurrentPage > TotalPages || pdfReader.CurrentPageNumber == CurrentPage)
            {
                return;
            }
            pdfReader.CurrentPageNumber = CurrentPage.GetValueOrDefault();
        }
        //放大
        private void btnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // The step is 0.2 and is taken while the zoom is below 5, so 4.9 can grow to 5.1 but
            // then stops growing; the new value is saved for the next load.
            if (pdfReader.ZoomFactor<5)
            {
                pdfReader.ZoomFactor = pdfReader.ZoomFactor + 0.2;
                
                SettingsRepository.sharedInstance.setXMLvalue("pdfzoom", pdfReader.ZoomFactor.ToString());
            }
        }
        //缩小
        private void btnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // The step is 0.2 and is taken while the zoom is above 0.5, so 0.6 can drop to 0.4,
            // after which it stops shrinking; the value is saved like the zoom-in value.
            if (pdfReader.ZoomFactor > 0.5)
            {
                pdfReader.ZoomFactor = pdfReader.ZoomFactor - 0.2;
      
                SettingsRepository.sharedInstance.setXMLvalue("pdfzoom", pdfReader.ZoomFactor.ToString());
            }
        }
        private void pdfReader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = (MainWindow)System.Windows.Application.Current.MainWindow;

            // When GetVersion returns 0 for the stored serial number, editing is not offered and
            // the upgrade window opens with PdfEditing instead.
            if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 0)
            {
                window.ShowConfigureWindow(ClsUtils.Upgrade.PdfEditing);
                return;
            }
            // The export name is the PDF's base name plus a time stamp. For example, "report.pdf"
            // exported at 14:05:09.123 becomes "report(#14-05-09-123).txt" in the document folder,
            // so repeated exports get distinct files.
            String dstFilepath = ClsUtils.sharedInstance.getDocumentPath() + @"\" + Path.GetFileNameWithoutExtension(OpenDocument) + DateTime.Now.ToString("(#HH-mm-ss-fff)") + ".txt";

            FileInfo org_file_info = new FileInfo(dstFilepath);
            string filename = org_file_info.Name;
            string extension = org_file_info.Extension;
            // Removing the extension gives the display name that is used for the new document
            // entry.
            filename = filename.Replace(extension, "");

            // The false argument overwrites rather than appends, and the file receives the
            // processor's full text.
            StreamWriter sw = new StreamWriter(dstFilepath, false);
            sw.Write(getAllText());
            sw.Flush();
            sw.Close();

            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            MainWindowViewModel mainWindowVM = (MainWindowViewModel)mainWindow.DataContext;
            try
            {
                List<Document> Docs = DocumentRepository.sharedInstance.GetDocuments();
                bool found = false;
                if (Docs != null)
                {
                    foreach (Document d in Docs)
                    {
                        // Documents are matched by full path, so a file already in the repository
                        // is not added or listed twice.
                        if (d.Path == dstFilepath)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                Document doc = Document.CreateDocument (dstFilepath, filename, "");
                if (!found)
                {
                    DocumentRepository.sharedInstance.AddDocument(doc.Path, doc.Name);
                    mainWindowVM.DocListVM.AddDocumentVM(doc);
                }
                mainWindowVM.DXRichEditorVM.OpenFilePath = "NEWDOC";
                // After the loop, index is the position of the first DocumentViewModel whose path
                // equals the exported file.
                int index = 0;
                if (mainWindowVM.DocListVM.ViewModels != null)
                    foreach (ViewModelBase view in mainWindowVM.DocListVM.ViewModels)
                    {
                        if ((view is DocumentViewModel)
                            && (((DocumentViewModel)view).DocumentPath == dstFilepath))
                            break;
                        index++;
                    }
                DocumentViewModel doc1 = (DocumentViewModel)mainWindowVM.DocListVM.ViewModels[index];
                // The matching entry's own open command opens the text file, and the list
                // selection is then moved to the same position.
                doc1.OpenDocumentCommand.Execute(null);

                if (mainWindowVM.DocListVM.ViewModels.Count > 0)
                    mainWindow.ucDocList.docList.SelectedIndex = index;
            }
            catch (Exception error)
            {
                // Any failure while registering or opening the export is shown to the user as a
                // message, and the written .txt file stays on disk.
                System.Windows.MessageBox.Show(error.Message);
            }
        }
    }
}
