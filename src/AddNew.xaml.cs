/*
 * Dialog for adding material to the library in one of five ways: a document file, a blank
 * document, a screen capture, a web page, or images for OCR. A file import copies the file into
 * the app's document folder, registers it, adds it to the main list and opens it. An image import
 * creates a new folder whose Ocr object receives the images. The file and blank-document paths
 * need the constructor that takes the main view model, and the capture, web page and image paths
 * need the dialog's Owner to be the MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Microsoft.Win32;
using NaturalReaderModel;
using System.IO;
namespace GALMENIX
{
    public partial class AddNew : Window
    {
        public AddNew(MainWindowViewModel vm)
        {
            InitializeComponent();
            this.mainVM = vm;
            // tmpOCR starts as an empty Ocr, so it holds an object even before any image import
            // replaces it.
            this.tmpOCR = new Ocr();
        }

        public AddNew()
        {
            this.tmpOCR = new Ocr();
            InitializeComponent();
        }

        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog od = new OpenFileDialog();
            od.Filter = "All supported files|*.rtf;*.txt;*.pdf;*.doc;*.docx;*.epub;*.html|RTF Files (*.rtf)|*.rtf|text files|*.txt|PDF Files(*.pdf)|*.pdf|Word(*.doc,*.docx)|*.doc;*.docx|Epub(*.epub)|*.epub|HTML(*.html)|*.html";
            od.FileName = "";
            od.CheckFileExists = false;
            od.CheckPathExists = true;
            od.ValidateNames = false;

            Nullable<bool> result = od.ShowDialog();
            // A cancelled dialog leaves FileName empty, so the method returns and this window
            // stays open.
            if (od.FileName == "")
            {
                return;
            }
            if (result == true)
            {
                // The copy keeps the original file name, so importing a second file with the same
                // name replaces the earlier copy.
                string newFilePath = ClsUtils.sharedInstance.getDocumentPath() + System.IO.Path.GetFileName(od.FileName);
                FileInfo fi = new FileInfo(newFilePath);
                string docName = fi.Name;
                string extension = fi.Extension;

                // Only the last extension goes: "a.txt.b.txt" becomes "a.txt.b".
                docName = System.IO.Path.GetFileNameWithoutExtension(docName);//-.txt

                MainWindow curWin = (MainWindow)System.Windows.Application.Current.MainWindow;
                try
                {
                    File.Copy(od.FileName, newFilePath, true);//大小写不同，但windows下还是认为是同一个文件，会导致覆盖，而不添加新列表

                    Document doc = Document.CreateDocument(newFilePath, docName, "");
                    DocumentRepository.sharedInstance.AddDocument(doc.Path, doc.Name);//doc.Path is newName

                    mainVM.DocListVM.AddDocumentVM(doc);//必须创建成功后再添加，此时doc.Path是newPath
                    int count = mainVM.DocListVM.ViewModels.Count;
                    DocumentViewModel vm = (DocumentViewModel)mainVM.DocListVM.ViewModels[0];
                    vm.OpenDocumentCommand.Execute(null);
                    if (count > 0)
                        curWin.ucDocList.docList.SelectedIndex = 0;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // This line runs on success and on failure alike, so an error message is followed
                // by the dialog closing.
                this.Close();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnInput_Click(object sender, RoutedEventArgs e)
        {
            DXRichEditorViewModel dxrichvm = mainVM.DXRichEditorVM;
            dxrichvm.OpenFilePath = "";
            // Clearing the path first means NEWDOC is always assigned over a different value, even
            // when it was already set.
            dxrichvm.OpenFilePath = "NEWDOC";
            mainVM.VisibilityForLib = false;
            dxrichvm.IsVisibility = true;
            mainVM.DXPDFVM.IsVisibility = false;
            mainVM.TopBarTitle = "New Document";
            this.Close();
            MainWindow curWin = (MainWindow)System.Windows.Application.Current.MainWindow;

            // After the dialog closes, focus moves to the rich editor in the main window and the
            // caret is set to the start of its document.
            curWin.dxRichView.richEditControl1.Focus();
            curWin.dxRichView.richEditControl1.FocusKeyCodeTextBox();
            curWin.dxRichView.richEditControl1.Document.CaretPosition = curWin.dxRichView.richEditControl1.Document.Range.Start;
        }

        private void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            // Owner is used here rather than Application.Current.MainWindow, so the dialog must be
            // shown with a MainWindow as owner for these calls to work.
            MainWindow curWin = (MainWindow)this.Owner;
            curWin.ShowCaptureBar();

            this.Close();
        }

        private void btnWebpage_Click(object sender, RoutedEventArgs e)
        {
            MainWindow curWin = (MainWindow)this.Owner;
            curWin.NewWebPage();
            this.Close();
        }

        internal virtual Ocr tmpOCR
        {
            get;
            set;
        }

        private void btnImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog od = new OpenFileDialog();
            od.Filter = "All supported files|*.png;*.jpg|PNG Files (*.png)|*.png|JPG Files(*.jpg)|*.jpg";
            od.FileName = "";
            od.CheckFileExists = false;
            od.CheckPathExists = true;
            od.ValidateNames = false;
            od.Multiselect = true;

            Nullable<bool> result = od.ShowDialog();
            if (od.FileNames.Count<string>() == 0)
            {
                return;
            }
            if (result == true)
            {
                // The dialog closes before the import starts, yet Owner is still read from it
                // afterwards.
                this.Close();//after show dialog success.
                List<string> selectedImageFilePath = new List<string>(od.FileNames);
                MainWindow curWin = (MainWindow)this.Owner;

                string firstPath = od.FileNames[0];
                FileInfo fi = new FileInfo(firstPath);
                DirectoryInfo dir = fi.Directory;
                string fileDir = dir.Name;

                string countStr = selectedImageFilePath.Count<string>().ToString();
                if (selectedImageFilePath.Count<string>() > 1)
                    countStr += " pics ";
                else
                    countStr += " pic ";
                // Example: three images from a folder named Scans, picked at 14:05:09.123, give
                // Scans(3 pics #14-05-09-123); a single image gives pic instead of pics.
                string timeStr = System.DateTime.Now.ToString("#HH-mm-ss-fff");
                string folderName = fileDir + "(" + countStr + timeStr + ")";

                // Names over 100 characters are cut to exactly 100, which can drop the closing
                // parenthesis and part of the time.
                if (folderName.Length > 100)
                    folderName = folderName.Substring(0, 100);
                // AddFolderVM returns the Ocr of the new folder; it replaces tmpOCR and becomes
                // the target for the image paths.
                this.tmpOCR = curWin.AddFolderVM(folderName);

                //添加图片到该folder即：add to ocr的images
                curWin.AddImageByImagePathList(selectedImageFilePath, this.tmpOCR);//20150424
            }
        }

        public virtual MainWindowViewModel mainVM
        {
            get;
            set;
        }
    }
}
