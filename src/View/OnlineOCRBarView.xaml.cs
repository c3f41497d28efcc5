/*
 * Converts a captured image folder into one searchable PDF, one page at a time, and shows progress
 * either as a centered window over a scrim or as a small bar at the bottom left. setOCRParm resets
 * the run state and routes finished pages to OCRFinish, using the local engine for Ultimate and
 * the upload service for other versions. StartOCR then checks the folder, deletes zero-length
 * files, reserves one PDF slot per image and starts the one-shot actionTimer. Each tick updates
 * the percentage and either reuses an existing page PDF or starts converting the current page.
 * OCRFinish stores the result, advances convertIndex and restarts the timer, and after the last
 * page CombinePDF merges the slots into the documents folder. The shared bIsStop flag makes
 * callbacks that arrive after completion or cancellation do nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using NaturalReaderModel;
using GALMENIX;
using System.Windows.Threading;
using System.Diagnostics;
using ClassLocalOCR;
using Swift;
using Microsoft.Win32;

namespace GALMENIX.View
{
    public partial class OnlineOCRBarView : UserControl
    {
        /// <summary>
        /// Folder being converted; its Images list is indexed by convertIndex, and each image
        /// supplies a source Path and a target PdfPath.
        /// </summary>
        internal Ocr _ocrFolder { get; set; }
        /// <summary>
        /// Page count taken from the folder's Images in StartOCR; it is the divisor for the
        /// progress percentage.
        /// </summary>
        internal int nImgNumber { get; set; }
        internal string folderName { get; set; }
        /// <summary>
        /// One slot per page, filled by index in OCRFinish and handed in order to mergePdfFiles.
        /// </summary>
        internal List<string> pdfList { get; set; }
        /// <summary>
        /// Index of the page now being converted; it only moves forward in OCRFinish, once that
        /// page's PDF exists.
        /// </summary>
        internal int convertIndex { get; set; }
        /// <summary>
        /// When true, OCRFinish ignores late results. It is set on completion, on confirmed cancel
        /// and after the activation prompt.
        /// </summary>
        internal bool bIsStop { get; set; }
        internal string finalPDFPath { get; set; }
        /// <summary>
        /// Used as a one-shot: RefreshProgress stops it first, so each Start produces exactly one
        /// progress step.
        /// </summary>
        internal DispatcherTimer actionTimer { get; set; }
        /// <summary>
        /// One-shot as well; each tick lowers the main window's OCR page count by one.
        /// </summary>
        internal DispatcherTimer reduceTimer { get; set; }
        /// <summary>
        /// Written only by mergePdfFiles and read right after by CombinePDF to decide whether to
        /// offer the result.
        /// </summary>
        internal bool bIsCombineSuccess { get; set; }
        /// <summary>
        /// Created only for the Ultimate version in setOCRParm; other versions convert through
        /// ClsDownloadAndUpload.
        /// </summary>
        internal ClassLocalOCR.ClassLocalOCR localOCR { get; set; }

        /// <summary>
        /// Sizes applied by SetViewModeToWindow: 400x50 for bar mode and 500x360 for window mode.
        /// </summary>
        internal readonly int BARWIDTH;
        internal readonly int BARHEIGHT;
        internal readonly int WINWIDTH;
        internal readonly int WINHEIGHT;


        public OnlineOCRBarView()
        {
            this.BARWIDTH=400;
            this.BARHEIGHT=50;
            this.WINWIDTH=500;
            this.WINHEIGHT=360;
            this.nImgNumber=0;
            this.folderName="";
            this.pdfList=new List<string>();
            this.convertIndex=0;
            this.bIsStop=false;
            this.finalPDFPath="";
            this.actionTimer=new DispatcherTimer();
            this.reduceTimer=new DispatcherTimer();
            this.bIsCombineSuccess=false;
            this.InitializeComponent();
            // TimeSpan(long) counts 100-nanosecond ticks, so 100L is 10 microseconds and 500L
            // below is 50 microseconds; the timers only defer the work to the next dispatcher
            // pass.
            this.actionTimer.Interval=new TimeSpan(100L);
            this.actionTimer.Tick+=new EventHandler(this.RefreshProgress);
            this.reduceTimer.Interval=new TimeSpan(500L);
            this.reduceTimer.Tick+=new EventHandler(this.ReduceInvoke);
        }


        internal virtual void ReduceInvoke(object sender,EventArgs e)
        {
            this.reduceTimer.Stop();
            MainWindow mainWindow=(MainWindow)Application.Current.MainWindow;
            mainWindow.ReduceTotalOCRPages(1);
        }
        internal virtual void RefreshProgress(object sender,EventArgs e)
        {
            this.actionTimer.Stop();
            // Integer percentage of finished pages; for example, 3 of 8 pages gives 300/8 = 37.
            // StartOCR returns early when nImgNumber is 0, so it is never started with a zero
            // divisor.
            int value=this.convertIndex*100/this.nImgNumber;
            this.ocrProgress.Value=value;
            this.ocrProgressWin.Value=value;
            this.processLbl.Content=value.ToString()+"%";
            this.processLblWin.Content=value.ToString()+"%";
            if(this.convertIndex<this.nImgNumber)
            {
                OcrImage ocrImage=(this._ocrFolder.Images)[this.convertIndex];

                // A PDF already on disk for this page is accepted at once, without converting the
                // page again.
                if(CheckOCRFinish(ocrImage.PdfPath))
                {
                    OCRFinish(ocrImage.PdfPath);
                }
                else
                {
                    ClsUtils.Version version=ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN);

                    // Ultimate converts locally; other versions upload the image to the online
                    // service.
                    if(version==ClsUtils.Version.Ultimate)
                    {
                        // Either converter reports back through the OCRFinish handler wired in
                        // setOCRParm.
                        this.localOCR.ConvertImgtoPdf(ocrImage.Path);
                    }
                    else
                    {
                        ClsDownloadAndUpload.sharedInstance.UploadImageToGetPdf(ocrImage.Path);
                    }
                }
            }
            else
            {
                // All pages are done: stopping first makes any late converter callback a no-op
                // before the merge.
                this.bIsStop=true;
                this.CombinePDF();
            }
        }

        /// <summary>
        /// Must run before StartOCR. It opens the view in window mode, clears all per-run state and
        /// attaches this view as the converter's result handler.
        /// </summary>
        public virtual void setOCRParm(Ocr ocrFolder)
        {
            this.SetViewModeToWindow(true);
            this._ocrFolder=ocrFolder;
            this.nImgNumber=0;
            this.folderName="";
            this.pdfList=new List<string>();
            this.convertIndex=0;
            this.bIsStop=false;
            this.finalPDFPath="";
            ClsUtils.Version version=ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN);

            if(version==ClsUtils.Version.Ultimate)
            {
                // An earlier run's engine may still finish a page; its result is kept from this run.
                if(this.localOCR!=null)
                    this.localOCR.Finished-=new ClassLocalOCR.ClassLocalOCR.FinishedEventHandler(this.OCRFinish);
                this.localOCR=new ClassLocalOCR.ClassLocalOCR(System.Windows.Forms.Application.StartupPath);
                // The engine's Finished event delivers a page's PDF path to OCRFinish; NeedActive
                // starts the activation prompt.
                this.localOCR.Finished+=new ClassLocalOCR.ClassLocalOCR.FinishedEventHandler(this.OCRFinish);
                this.localOCR.NeedActive+=new ClassLocalOCR.ClassLocalOCR.NeedActiveEventHandler(this.OCRNeedActive);
            }
            else
            {
                // Replaces the shared service's callback, so only the most recently set-up view
                // receives the uploaded pages.
                ClsDownloadAndUpload.sharedInstance.convertOcrCallback=new Action<string>(this.OCRFinish);
            }

            // During a run, the window shows Close (cancel) and hides Open.
            this.btnClose.Visibility=Visibility.Visible;
            this.btnOpen.Visibility=Visibility.Collapsed;
        }
        /// <summary>
        /// Raised by the local engine when it needs activation. If the user confirms, it launches
        /// FREngineLM.exe from the bin folder with elevation ("runas") and the OCR serial, then
        /// ends the run whatever the outcome.
        /// </summary>
        internal virtual void OCRNeedActive()
        {
            MainWindow mainWindow=(MainWindow)Application.Current.MainWindow;

            if(mainWindow.ShowConfirmWindow("","The OCR function can not be used before activating it, please press \"Next\" to proceed...(please make sure your computer is connected to Internet)","ocractive",true))
            {
                Dispatcher.Invoke(new Action(()=>
                {
                    TimeSpan timeSpan=new TimeSpan(0L);
                    bool bIsSuccess=false;

                    try
                    {
                        #region

                        // A stored OCR serial that is empty or "false" counts as missing. In that
                        // case one is fetched from the product SN and saved before the activator
                        // is launched with it.
                        string ocrSN=SettingsRepository.sharedInstance.getXMLvalue("OCRSN","");

                        if(string.Empty==ocrSN||ocrSN.ToLower()=="false")
                        {
                            ocrSN=ClsUtils.sharedInstance.GetOCRReg(SettingsRepository.sharedInstance.SN);
                            System.Windows.Forms.Application.DoEvents();
                            SettingsRepository.sharedInstance.setXMLvalue("OCRSN",ocrSN);
                            ProcessStartInfo processStartInfo=new ProcessStartInfo();
                            Process process=new Process();
                            processStartInfo.WorkingDirectory=System.Windows.Forms.Application.StartupPath+"\\bin";
                            processStartInfo.Verb="runas";
                            processStartInfo.FileName="FREngineLM.exe";
                            processStartInfo.Arguments="/SN="+ocrSN+" /SilentActivation";
                            process=Process.Start(processStartInfo);
                        }
                        else
                        {
                            ProcessStartInfo processStartInfo=new ProcessStartInfo();
                            Process process=new Process();
                            processStartInfo.WorkingDirectory=System.Windows.Forms.Application.StartupPath+"\\bin";
                            processStartInfo.Verb="runas";
                            processStartInfo.FileName="FREngineLM.exe";
                            processStartInfo.Arguments="/SN="+ocrSN+" /SilentActivation";
                            process=Process.Start(processStartInfo);
                        }

                        System.Windows.Forms.Application.DoEvents();

                        #endregion

                    }
                    catch(Exception)
                    {
                    }
                    finally
                    {
                        // Runs even when fetching or launching fails, since those errors are
                        // caught and dropped; the conversion is ended in every case.
                        this.bIsStop=true;
                        this.closeView();
                    }

                }));
            }
        }
        /// <summary>
        /// Entry point after setOCRParm. Each early return closes the view without starting any
        /// timer.
        /// </summary>
        public virtual void StartOCR()
        {
            MainWindow mainWindow=(MainWindow)Application.Current.MainWindow;
            MainWindowViewModel dataContext=(MainWindowViewModel)mainWindow.DataContext;

            // For a missing folder, the user is told, then the matching document is dropped from
            // both the image repository and the document list.
            if(!Directory.Exists(this._ocrFolder.FolderPath))
            {
                DocumentListViewModel docListVM=dataContext.DocListVM;

                foreach(ViewModelBase viewModelBase in docListVM.ViewModels)
                {
                    if(viewModelBase is CaptureDocumentViewModel)
                    {
                        CaptureDocumentViewModel captureDocumentViewModel=(CaptureDocumentViewModel)viewModelBase;

                        if(captureDocumentViewModel.Folder==this._ocrFolder)
                        {
                            mainWindow.ShowConfirmWindow("","The document does not exist.","",true);
                            ImageRepository.sharedInstance.RemoveFolder(captureDocumentViewModel.Folder);
                            docListVM.ViewModels.Remove(captureDocumentViewModel);
                            break;
                        }
                    }
                }

                Swift.__Global.println(docListVM.ViewModels.Count.ToString());
                this.closeView();
                return;
            }//if file doesn't exist

            string[] files=Directory.GetFiles(this._ocrFolder.FolderPath);
            int i;
            string text;
            FileInfo fileInfo;

            #region remove zero file

            // Each empty file is deleted independently, and a failure on one file does not stop
            // the others; the folder is listed again afterward so the count below excludes them.
            for(i=0;i<files.Length;i++)
            {
                text=files[i];

                try
                {
                    fileInfo=new FileInfo(text);

                    if(0L==fileInfo.Length)
                    {
                        File.Delete(text);
                    }
                }
                catch(Exception)
                {
                }
            }//for

            files=Directory.GetFiles(this._ocrFolder.FolderPath);
            #endregion

            dataContext.IsOCRing=true;
            // The page count comes from the folder model's Images, not from the file listing; the
            // listing only guards against an empty folder.
            this.nImgNumber=Enumerable.Count<OcrImage>(this._ocrFolder.Images);
            this.folderName=new FileInfo(this._ocrFolder.FolderPath).Name;
            this.bookLbl.Content=this.folderName;
            this.bookLblWin.Text=this.folderName;

            // No images or no files on disk takes the same removal path as a missing folder.
            if((this.nImgNumber==0||0==Enumerable.Count<string>(files))||!Directory.Exists(this._ocrFolder.FolderPath))
            {
                DocumentListViewModel docListVM=dataContext.DocListVM;

                foreach(ViewModelBase viewModelBase in docListVM.ViewModels)
                {
                    if(viewModelBase is CaptureDocumentViewModel)
                    {
                        CaptureDocumentViewModel captureDocumentViewModel=(CaptureDocumentViewModel)viewModelBase;

                        if(captureDocumentViewModel.Folder==this._ocrFolder)
                        {
                            mainWindow.ShowConfirmWindow("","The document does not exist.","",true);
                            ImageRepository.sharedInstance.RemoveFolder(captureDocumentViewModel.Folder);
                            docListVM.ViewModels.Remove(captureDocumentViewModel);
                            break;
                        }
                    }
                }

                Swift.__Global.println(docListVM.ViewModels.Count.ToString());
                this.closeView();
                return;
            }

            // Pre-sizing the list lets OCRFinish assign pdfList[convertIndex] directly.
            for(i=0;i<this.nImgNumber;i++)
            {
                this.pdfList.Add("");
            }

            this.OnlineOCRAtIndex(this.convertIndex);
        }
        /// <summary>
        /// The tick reads convertIndex itself, so starting the timer is enough to schedule the
        /// page.
        /// </summary>
        internal virtual void OnlineOCRAtIndex(int nIndex)
        {
            actionTimer.Start();
        }
        internal virtual bool CheckOCRFinish(string pdfPath)
        {
            bool result;

            if(!File.Exists(pdfPath))
            {
                result=false;
            }
            else
            {
                result=true;
            }

            return result;
        }
        /// <summary>
        /// Called by both converters and by RefreshProgress for PDFs that already exist. A missing
        /// file retries the same page on the next tick; otherwise the page is recorded, the index
        /// advances, the next tick is scheduled and one page is deducted.
        /// </summary>
        internal virtual void OCRFinish(string filePath)
        {
            if(this.bIsStop)
            {
                return;
            }

            if(!File.Exists(filePath))
            {
                this.OnlineOCRAtIndex(this.convertIndex);
            }
            else
            {
                this.pdfList[this.convertIndex]=filePath;
                this.convertIndex++;
                this.OnlineOCRAtIndex(this.convertIndex);
                this.reduceTimer.Start();
            }
        }
        internal virtual void CombinePDF()
        {
            MainWindow mainWindow=(MainWindow)Application.Current.MainWindow;
            MainWindowViewModel dataContext=(MainWindowViewModel)mainWindow.DataContext;
            // The name is documents path + folder name + ".pdf" with no separator added, so a
            // folder "Book1" gives getDocumentPath() + "Book1.pdf".
            this.finalPDFPath=ClsUtils.sharedInstance.getDocumentPath()+this.folderName+".pdf";
            this.mergePdfFiles(this.pdfList,this.finalPDFPath);

            // On failure, mergePdfFiles has already shown the error, so the view just closes.
            if(this.bIsCombineSuccess)
            {
                DocumentListViewModel docListVM=dataContext.DocListVM;

                foreach(ViewModelBase viewModelBase in docListVM.ViewModels)
                {
                    if(viewModelBase is CaptureDocumentViewModel)
                    {
                        CaptureDocumentViewModel captureDocumentViewModel=(CaptureDocumentViewModel)viewModelBase;

                        if(captureDocumentViewModel.Folder==this._ocrFolder)
                        {
                            captureDocumentViewModel.IsOCRed=true;

                            // A visible bar means the user sent the job to the background, so
                            // opening is offered; in window mode the scrim is hidden and the
                            // document opens directly.
                            if(barGrid.Visibility==Visibility.Visible)
                            {
                                if(mainWindow.ShowConfirmWindow("","The file has been processed, do you wish to open it now?","finish",false))
                                {
                                    captureDocumentViewModel.OpenDocumentCommand.Execute(null);
                                }
                            }
                            else
                            {
                                mainWindow.ocrScrim.Visibility=Visibility.Collapsed;
                                captureDocumentViewModel.OpenDocumentCommand.Execute(null);
                            }

                            break;
                        }
                    }
                }
                //end for
            }

            this.closeView();
        }
        /// <summary>
        /// Appends the page PDFs in list order. The first page that fails to append is deleted and
        /// the error is shown, and the method returns with nothing saved and bIsCombineSuccess
        /// still false.
        /// </summary>
        public virtual void mergePdfFiles(List<string> inPaths,string outFile)
        {
            DevExpress.Pdf.PdfDocumentProcessor pdfDocumentProcessor=new DevExpress.Pdf.PdfDocumentProcessor();
            this.bIsCombineSuccess=false;

            if(inPaths!=null)
            {
                foreach(string text in inPaths)
                {
                    try
                    {
                        pdfDocumentProcessor.AppendDocument(text);
                    }
                    catch(Exception)
                    {
                        try
                        {
                            File.Delete(text);
                        }
                        catch(Exception)
                        {
                        }

                        MainWindow mainWindow=(MainWindow)Application.Current.MainWindow;
                        mainWindow.ShowConfirmWindow("Error","Conversion failed, please try again later.","",true);
                        return;
                    }
                }
                //end for
            }

            pdfDocumentProcessor.SaveDocument(outFile);
            this.bIsCombineSuccess=true;
        }

        /// <summary>
        /// Opens the converted document tied to this folder, hiding the scrim first.
        /// </summary>
        internal virtual void btnOpen_Click(object sender,RoutedEventArgs e)
        {
            MainWindow mainWindow=(MainWindow)Application.Current.MainWindow;
            MainWindowViewModel dataContext=(MainWindowViewModel)mainWindow.DataContext;
            DocumentListViewModel docListVM=dataContext.DocListVM;

            foreach(ViewModelBase viewModelBase in docListVM.ViewModels)
            {
                if(viewModelBase is CaptureDocumentViewModel)
                {
                    CaptureDocumentViewModel captureDocumentViewModel=(CaptureDocumentViewModel)viewModelBase;

                    if(captureDocumentViewModel.Folder==this._ocrFolder)
                    {
                        mainWindow.ocrScrim.Visibility=Visibility.Collapsed;
                        captureDocumentViewModel.OpenDocumentCommand.Execute(null);
                        break;
                    }
                }
            }

            this.closeView();
        }
        /// <summary>
        /// Cancels only after confirmation. A page still converting is not aborted; bIsStop makes
        /// its result ignored.
        /// </summary>
        internal virtual void btnClose_Click(object sender,RoutedEventArgs e)
        {
            MainWindow mainWindow=(MainWindow)Application.Current.MainWindow;

            if(mainWindow.ShowConfirmWindow("","Are you sure you wish to cancel the conversion?","",false))
            {
                this.bIsStop=true;
                this.closeView();
            }
        }
        /// <summary>
        /// Clears the main view model's OCR flag and hides the scrim; run state stays in place
        /// until the next setOCRParm.
        /// </summary>
        internal virtual void closeView()
        {
            MainWindow mainWindow=(MainWindow)Application.Current.MainWindow;
            MainWindowViewModel dataContext=(MainWindowViewModel)mainWindow.DataContext;
            dataContext.IsOCRing=false;
            mainWindow.ocrScrim.Visibility=Visibility.Collapsed;
        }
        /// <summary>
        /// Both cancel buttons go through the same confirmation as Close.
        /// </summary>
        internal virtual void btnCancel_Click(object sender,RoutedEventArgs e)
        {
            this.btnClose_Click(sender,null);
        }
        /// <summary>
        /// Moves the job to the background bar so the main window can be used.
        /// </summary>
        internal virtual void btnBackground_Click(object sender,RoutedEventArgs e)
        {
            this.SetViewModeToWindow(false);
        }
        internal virtual void btnCloseWin_Click(object sender,RoutedEventArgs e)
        {
            this.btnClose_Click(sender,null);
        }
        /// <summary>
        /// True gives a centered 500x360 window over the scrim; false gives a 400x50 bar at the
        /// bottom left without the scrim. CombinePDF tells the modes apart by barGrid's visibility.
        /// </summary>
        internal virtual void SetViewModeToWindow(bool bIsWin)
        {
            MainWindow mainWindow=(MainWindow)Application.Current.MainWindow;

            if(bIsWin)
            {
                this.windowGrid.Visibility=Visibility.Visible;
                this.barGrid.Visibility=Visibility.Collapsed;
                this.Height=this.WINHEIGHT;
                this.Width=this.WINWIDTH;
                this.HorizontalAlignment=HorizontalAlignment.Center;
                this.VerticalAlignment=VerticalAlignment.Center;
                mainWindow.ocrScrim.Visibility=Visibility.Visible;
            }
            else
            {
                this.windowGrid.Visibility=Visibility.Collapsed;
                this.barGrid.Visibility=Visibility.Visible;
                this.Height=this.BARHEIGHT;
                this.Width=this.BARWIDTH;
                this.HorizontalAlignment=HorizontalAlignment.Left;
                this.VerticalAlignment=VerticalAlignment.Bottom;
                mainWindow.ocrScrim.Visibility=Visibility.Collapsed;
            }
        }
    }
}
