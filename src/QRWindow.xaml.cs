/*
 * Uploads the document open in the main window and shows the QR code image that comes back. The
 * constructor points the upload helper's single QR callback at QRFinish, and the Loaded handler
 * starts the upload. QRFinish swaps the waiting view for the image once a downloaded file exists.
 * The window must be owned by MainWindow, whose view model supplies the document path.
 */
namespace GALMENIX
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public partial class QRWindow : Window
    {
        public QRWindow()
        {
            this.InitializeComponent();
            // Assigning rather than adding means the most recently built QRWindow is the one that
            // receives the result.
            ClsDownloadAndUpload.sharedInstance.getQrCallback = new Action<string>(this.QRFinish);
        }

        internal virtual void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.StartUpload();
        }

        internal virtual void StartUpload()
        {
            try
            {
                // Owner must be a MainWindow whose DataContext is a MainWindowViewModel. Otherwise
                // the cast throws, the catch below swallows it, and the window stays on its
                // waiting view.
                MainWindowViewModel viewModel = (MainWindowViewModel) ((MainWindow) this.Owner).DataContext;
                DocumentListViewModel listViewModel = viewModel.DocListVM;
                // An .html document is not uploaded as is. The editor's current content is written
                // to a .txt in the TEMP folder named after the title, with spaces turned into
                // underscores, and that file is uploaded.
                if (Path.GetExtension(listViewModel.OpenDocumentPath).ToLower() == ".html")
                {
                    string path = Environment.GetEnvironmentVariable("TEMP") + @"\" + ClsUtils.sharedInstance.getValidefilename(viewModel.TopBarTitle).Replace(" ", "_") + ".txt";
                    File.WriteAllText(path, viewModel.DXRichEditorVM.FileContent);
                    // Lets pending Windows Forms messages run before the upload call.
                    System.Windows.Forms.Application.DoEvents();
                    ClsDownloadAndUpload.sharedInstance.UploadFileToGetQrFile(path);
                }
                else
                {
                    ClsDownloadAndUpload.sharedInstance.UploadFileToGetQrFile(listViewModel.OpenDocumentPath);
                }
            }
            catch (Exception)
            {
            }
        }

        internal virtual void QRFinish(string downloadPath)
        {
            // A missing file leaves the waiting view showing.
            if (File.Exists(downloadPath))
            {
                this.waitGrid.Visibility = Visibility.Hidden;
                this.qrGrid.Visibility = Visibility.Visible;
                this.qrImg.Source = new BitmapImage(new Uri(downloadPath));
            }
        }

        /// <summary>
        /// Lets the user drag the window by pressing the left button on the grid.
        /// </summary>
        internal virtual void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        internal virtual void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        internal virtual void btniOS_Click(object sender, RoutedEventArgs e)
        {
            // Opens the iOS download page in the default browser; the Android button does the same
            // with its own page.
            Process.Start("http://www.reader-app.example/fornr12/index_mobile_ios.htm");
        }

        internal virtual void btnAndroid_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.reader-app.example/fornr12/index_mobile_android.htm");
        }
    }
}
