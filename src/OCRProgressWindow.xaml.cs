/*
 * Converts a folder of images into one PDF, one image at a time, and shows percent progress while
 * it works. Window_Loaded sizes the job and starts OnlineOCRAtIndex. That method either reuses an
 * image's existing PDF or uploads the image through the shared ClsDownloadAndUpload instance. Each
 * result, whether it comes through convertOcrCallback or directly, goes to OCRFinish, which
 * records it and moves on to the next index; convertIndex, pdfList and nImgNumber are the state
 * this loop shares. After the last image, CombinePDF merges the PDFs in image order, hands the
 * merged file to the main window's document list and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using DevExpress.Xpf.PdfViewer;
using DevExpress.Pdf;

namespace GALMENIX
{
    /// <summary>
    /// OCRProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OCRProgressWindow : Window
    {
        /// <summary>
        /// Supplies the image list and folder path. Window_Loaded reads it without a null check, so
        /// _ocrFolder must be set before the window loads.
        /// </summary>
        NaturalReaderModel.Ocr ocrFolder;
        /// <summary>
        /// Holds one PDF path per image, stored at that image's index. Window_Loaded first fills it
        /// with empty strings.
        /// </summary>
        List<string> pdfPaths;
        /// <summary>
        /// Index of the image being converted. Only OCRFinish advances it.
        /// </summary>
        int currentIndex;
        int imgCount;
        /// <summary>
        /// Last segment of the folder path, used as the name of the merged file.
        /// </summary>
        string docFolderName;

        public OCRProgressWindow()
        {
            nImgNumber = 0;
            folderName = "";
            pdfList = new List<string>();

            convertIndex = 0;

            InitializeComponent();
            // This assignment replaces any callback set earlier on the shared instance. Results may
            // come on another thread, so they are handed to this window's thread.
            ClsDownloadAndUpload.sharedInstance.convertOcrCallback = p => Dispatcher.BeginInvoke(new Action(() => OCRFinish(p)));
        }

        public virtual NaturalReaderModel.Ocr _ocrFolder
        {
            get { return ocrFolder; }
            set { ocrFolder = value; }
        }

        internal virtual int nImgNumber
        {
            get
            {
                return this.imgCount;
            }
            set
            {
                this.imgCount = value;
            }
        }

        internal virtual string folderName
        {
            get
            {
                return this.docFolderName;
            }
            set
            {
                this.docFolderName = value;
            }
        }

        internal virtual List<string> pdfList
        {
            get
            {
                return this.pdfPaths;
            }
            set
            {
                this.pdfPaths = value;
            }
        }

        internal virtual int convertIndex
        {
            get
            {
                return this.currentIndex;
            }
            set
            {
                this.currentIndex = value;
            }
        }

        internal virtual void OnlineOCRAtIndex(int nIndex)
        {

            // The percent is integer division taken before the bounds check: image 3 of 8 gives
            // 37, and the final call gives 100. Window_Loaded closes the window on zero images.
            int nPercent = (nIndex * 100) / nImgNumber;
            this.ocrProgress.Value = nPercent;
            progressString.Content = nPercent.ToString();

            if (nIndex < nImgNumber)
            {
                
                NaturalReaderModel.OcrImage ocrImage = ocrFolder.Images[nIndex];
                // An image whose PdfPath already exists is not uploaded again, so a rerun after a
                // partial conversion skips the finished images. In that case OCRFinish is called
                // directly, and the loop recurses synchronously on this thread.
                if (CheckOCRFinish(ocrImage.PdfPath))
                    OCRFinish(ocrImage.PdfPath);
                else
                    ClsDownloadAndUpload.sharedInstance.UploadImageToGetPdf(ocrImage.Path);
            }
            else
            {
                // combine all pdf to one pdf file
                CombinePDF();
            }

        }



        /// <summary>
        /// A PDF already on disk counts as a finished conversion for its image.
        /// </summary>
        internal virtual bool CheckOCRFinish(string pdfPath)
        {
            
            if (System.IO.File.Exists(pdfPath))
                return true;
            
            return false;
        }

        internal virtual void OCRFinish(string filePath)
        {

            // When the reported file is missing, the same index is tried again: the PDF check runs
            // once more, and if it still fails the image is uploaded again.
            if (!System.IO.File.Exists(filePath))
            {
                OnlineOCRAtIndex(convertIndex);
            }else
            {
                // Stores the path that was reported, which is not necessarily the image's PdfPath.
                pdfList[convertIndex] = filePath;

                convertIndex = convertIndex + 1;
                OnlineOCRAtIndex(convertIndex);
            }

        }



        internal virtual void CombinePDF()
        {
            MainWindow mainWnd = (MainWindow)Application.Current.MainWindow;
            MainWindowViewModel mainwdmodel = (MainWindowViewModel)mainWnd.DataContext;
            // For example, a folder whose last segment is Trip gives Trip.pdf, appended to the
            // document path.
            string outFile = ClsUtils.sharedInstance.getDocumentPath() + folderName + ".pdf";
            mergePdfFiles(pdfList, outFile);
            // Setting OpenDocumentPath on the main window's view model is how the merged file
            // reaches the document list.
            mainwdmodel.DocListVM.OpenDocumentPath = outFile;
            this.Close();
        }


        public virtual void  mergePdfFiles(List<string> inPaths, string outFile)
        {
            // Documents are appended in list order, so the page order follows the image order. A
            // null list appends nothing before the save.
            PdfDocumentProcessor documentProcessor = new PdfDocumentProcessor();
            if (inPaths != null)
            {
                foreach (string s in inPaths)
                {
                    documentProcessor.AppendDocument(s);
                }
            }

            documentProcessor.SaveDocument(outFile);
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            nImgNumber = ocrFolder.Images.Count();
            if (nImgNumber == 0)
            {
                this.Close();
                return;
            }
            folderName = new System.IO.FileInfo(ocrFolder.FolderPath).Name;

            // pdfList gets exactly nImgNumber slots, so OCRFinish can assign by index. The loop
            // then starts at convertIndex, which the constructor set to 0.
            for(int i = 0; i < nImgNumber; i++)
            {
                pdfList.Add("");
            }

            OnlineOCRAtIndex(convertIndex);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

            // The window closes only after the user confirms; otherwise the conversion carries on.
            if (mainWindow.ShowConfirmWindow("", "Are you sure you wish to cancel the conversion?", "", false))
            {
                // Results still on their way no longer reach this window.
                ClsDownloadAndUpload.sharedInstance.convertOcrCallback = null;
                this.Close();
            }
        }
    }
}
