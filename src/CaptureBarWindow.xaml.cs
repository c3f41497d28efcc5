/*
 * Floating capture bar. The user picks a running window from a list of processes that have a
 * main-window title; a one-second timer then hides the bar, saves the first screen as a PNG, and
 * shows it as the background of a modal CaptureFrameWindow. AutoCapture reads the rectangle in RC
 * and a page count, brings the target to the front, creates a folder entry through the main
 * window, and starts a Capture that repeats that many times, playing a shutter sound per image.
 * When capture finishes, the folder may be renamed from the book title, and a second one-second
 * timer returns to the main window and adds the captured image paths to that folder.
 */
using CaptureModule;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NaturalReaderModel;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using Application = System.Windows.Application;
using System.Media;

namespace GALMENIX
{
    public partial class CaptureBarWindow
    {
        /// <summary>
        /// TagList holds process names parallel to processComb's items, index for index, so a
        /// selected combo index maps to the process to target.
        /// </summary>
        internal List<string> TagList = new List<string>();
        internal List<string> PermitProcessList = new List<string>();
        /// <summary>
        /// Window heights: BIGSIZE is used while the capturehelp setting is "0" (hint checked),
        /// SMALLSIZE otherwise.
        /// </summary>
        internal readonly int BIGSIZE = 680;
        internal readonly int SMALLSIZE = 80;
        internal int nCapturePages = 0;
        /// <summary>
        /// When the selected process name equals ANYAPP, bringing a window to the front is skipped
        /// and Capture gets an empty process name.
        /// </summary>
        internal readonly string ANYAPP = "Any";
        internal readonly string SELFAPP = "GALMENIX";
        
        public MainWindow mainWin { get; set; }
        /// <summary>
        /// RC must hold the capture rectangle before AutoCapture runs. Its values are doubles,
        /// converted with Convert.ToInt32, which rounds halves to even (10.5 gives 10).
        /// </summary>
        public Rect RC { get; set; } = new Rect(0, 0, 0, 0);
        internal SoundPlayer shutterSound = new SoundPlayer();
        public Capture captureOP { get; set; } = new Capture(0, 0, 500, 500, "");
        public Process[] processCurrent { get; set; }
        public CaptureBarWindow(MainWindow win)
        {
            InitializeComponent();
            this.mainWin = win;
        }

        public CaptureBarWindow()
        {
            InitializeComponent();
        }
		
        internal DispatcherTimer actionTimer = new DispatcherTimer();
        internal DispatcherTimer finishTimer = new DispatcherTimer();

        internal string tmpFolderName = "";
        internal NaturalReaderModel.Ocr tmpOCR = new Ocr();
        internal List<string> finalPaths = new List<string>();
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            mainWin.Show();
            this.Close();
        }
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // An index of -1 means nothing is selected, for example when the list is empty.
            if (processComb.SelectedIndex == -1)
                return;
            string processname = TagList[processComb.SelectedIndex];
            if (processname != ANYAPP)
            { 
                if (processExist(processname) == false)
                {
                    this.mainWin.ShowConfirmWindow("", "Please open \"" + processComb.SelectedItem.ToString() + "\" first.", "", true);
                    return;
                }
                this.captureOP.BringWindowToFront(processname);
                this.captureOP.BringWindowToFront(processname);
                // DoEvents lets pending window messages run before the delay timer starts.
                System.Windows.Forms.Application.DoEvents();
            }
            // A new timer per click keeps handlers from earlier clicks off this one; the
            // one-second delay lets the window order settle before SelectRect takes the
            // screenshot. The earlier click's timer is stopped, as its tick stops only the newest.
            actionTimer.Stop();
            actionTimer = new DispatcherTimer();
            actionTimer.Interval = new TimeSpan(0, 0, 1);
            actionTimer.Tick += this.CaptureInvoke;
            actionTimer.Start();
            // The bar is raised again after the target window, so it stays on top during the
            // one-second wait.
            this.captureOP.BringWindowToFront(SELFAPP);
        }

        void CaptureInvoke(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once. SelectRect opens a modal window, and a
            // running DispatcherTimer would keep ticking inside that dialog's message loop.
            actionTimer.Stop();
            this.SelectRect();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PermitProcessList.Add("Kindle");
            PermitProcessList.Add("AcroRd32");
            PermitProcessList.Add("DigitalEditions");
            PermitProcessList.Add("Acrobat");

            RefreshList();
            Height = BIGSIZE;
            // A missing capturehelp value defaults to "0", which starts the window tall with the
            // hint checked; any other value starts it short.
            if (SettingsRepository.sharedInstance.getXMLvalue("capturehelp", "0") == "0")
            {
                Height = BIGSIZE;
                btnHint.IsChecked = true;
            }
            else
            {
                Height = SMALLSIZE;
                btnHint.IsChecked = false;
            }
            // Only the handler is attached here; the interval is set in
            // capture_CaptureFinishDelegate just before each start.
            finishTimer = new DispatcherTimer();
            finishTimer.Tick += this.FinishInvoke;

            shutterSound.SoundLocation = System.Windows.Forms.Application.StartupPath + "/photoShutter.wav";
            // LoadAsync loads the sound from the startup folder in the background, so the first
            // Play need not wait for loading.
            shutterSound.LoadAsync();
        }

        void RefreshList()
        {
            // The previous selection is kept when it still fits the new list; -1 or 0 selects the
            // first item. For example, idx 5 with only 4 items falls back to 0.
            int idx = processComb.SelectedIndex;
            this.captureOP = new Capture(0,0,500,500,"");
            processCurrent = Process.GetProcesses();
            processComb.Items.Clear();
            TagList.Clear();
            foreach (Process p in processCurrent)
            {
                // Only processes with a main-window title are listed, except one titled
                // CaptureBarWindow. The title is shown in the combo, and the process name goes
                // into TagList at the same position.
                if (p.MainWindowTitle.Length != 0 && p.MainWindowTitle != "CaptureBarWindow")
                {
                    processComb.Items.Add(p.MainWindowTitle);
                    TagList.Add(p.ProcessName);
                }
            }
            if (idx == -1 || idx == 0)
                processComb.SelectedIndex = 0;
            else
            {
                if (processComb.Items.Count >= idx + 1)
                    processComb.SelectedIndex = idx;
                else
                    processComb.SelectedIndex = 0;
            }
        }

        bool processExist(string processname)
        {
            // Takes a fresh process snapshot. Only processes with a main-window title count, so a
            // running process without one reports false.
            processCurrent = Process.GetProcesses();

            foreach (Process p in processCurrent)
            {
                if (p.MainWindowTitle.Length != 0)
                {
                    if (p.ProcessName == processname)
                        return true;
                }
            }
            return false;
        }
        void SelectRect()
        {
            string folderPath = ClsUtils.sharedInstance.getOCRPath();
            mainWin.deletefile(folderPath);
            // The bar is hidden before the screen copy so it does not appear in the screenshot.
            this.Hide();
            CaptureFrameWindow frame = new CaptureFrameWindow();
            //1.截图
            System.Drawing.Image img = new System.Drawing.Bitmap(System.Windows.Forms.Screen.AllScreens[0].Bounds.Width, System.Windows.Forms.Screen.AllScreens[0].Bounds.Height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img);
            // Copying from (0,0) with the first screen's size captures only that area, into a
            // bitmap of the same size.
            g.CopyFromScreen(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), System.Windows.Forms.Screen.AllScreens[0].Bounds.Size);
            //2.保存当前截图
            string tempPath = ClsUtils.sharedInstance.getOCRPath() + "/capture" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff") + ".png";
            // A millisecond timestamp in the file name keeps each screenshot distinct within the
            // OCR folder.
            img.Save(tempPath, System.Drawing.Imaging.ImageFormat.Png);
            //3.设置为背景
            ImageBrush imgBrush = new ImageBrush();
            // The brush loads the PNG from its absolute path, so the file must already be saved at
            // this point.
            imgBrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(tempPath, UriKind.Absolute));
            imgBrush.Stretch = Stretch.Fill;
            //4.释放资源
            img.Dispose();
            g.Dispose();

            frame.Background = imgBrush;
            frame.Owner = this;
            // ShowDialog blocks until the frame window closes; this bar stays hidden meanwhile.
            frame.ShowDialog();
            System.Windows.Forms.Application.DoEvents();
            imgBrush = new ImageBrush();
        }

        public void AutoCapture(int nPages)
        {
            string processname = TagList[processComb.SelectedIndex];
            if (processname != ANYAPP)
                captureOP.BringWindowToFront(processname);
            Rect rc = RC;

            // Width and height come from Right - Left and Bottom - Top. For example, a rect from
            // (100,50) to (700,850) gives a 600 by 800 capture at (100,50).
            if (processname != ANYAPP)
                captureOP = new Capture(Convert.ToInt32(rc.Left), Convert.ToInt32(rc.Top), Convert.ToInt32(rc.Right - rc.Left), Convert.ToInt32(rc.Bottom - rc.Top), processname);
            else captureOP = new Capture(Convert.ToInt32(rc.Left), Convert.ToInt32(rc.Top), Convert.ToInt32(rc.Right - rc.Left), Convert.ToInt32(rc.Bottom - rc.Top), "");
            captureOP.CaptureFinishDelegate += new Capture.CaptureDelegate(capture_CaptureFinishDelegate);
            captureOP.CaptureOneFinishDelegate += new Capture.CaptureOneDelegate(capture_CaptureAudioDelegate);

            finalPaths = new List<string>();
            this.nCapturePages = nPages;
            // With zero or fewer pages only the new Capture is set up. A positive count builds a
            // folder name like "Book (1 pic #HH-mm-ss-fff)", using "pics" above one, and starts
            // the repeated capture.
            if (nCapturePages > 0)
            {
                string sPages = this.nCapturePages.ToString();
                if (nCapturePages > 1)
                    sPages = sPages + " pics ";
                else
                    sPages = sPages + " pic ";
                string sTime = "#" + DateTime.Now.ToString("HH-mm-ss-fff");
                tmpFolderName = "Book (" + sPages + sTime + ")";
                // tmpOCR is the folder entry that the finished images are added to and that
                // capture_CaptureFinishDelegate may rename.
                tmpOCR = mainWin.AddFolderVM(tmpFolderName);


                string filepath = ClsUtils.sharedInstance.getImgTmpPath();
                captureOP.savePath = filepath;
                // The image temp folder becomes Capture's save path and is passed to
                // mainWin.deletefile before capturing starts.
                mainWin.deletefile(filepath);
                captureOP.RepeatCapture(nCapturePages);
            }
        }
        void capture_CaptureAudioDelegate()
        {
            this.shutterSound.Play();
        }
        void capture_CaptureFinishDelegate(List<String> paths)
        {
            string validName = ClsUtils.sharedInstance.getValidefilename(captureOP.bookTitle);
            // An empty name derived from the book title keeps the temporary folder name. Otherwise
            // the folder is renamed to that name plus the page count and time, cut to 100
            // characters.
            if (validName != "")
            {
                string sPages = this.nCapturePages.ToString();
                if (nCapturePages > 1)
                    sPages = sPages + " pics ";
                else
                    sPages = sPages + " pic ";
                string sTime = "#" + DateTime.Now.ToString("HH-mm-ss-fff");
                string newName = validName + "(" + sPages + sTime + ")";
                if (newName.Length > 100)
                    newName = newName.Substring(0, 100);
                ImageRepository.sharedInstance.RenameFolder(newName, tmpOCR);
            }

            finalPaths = paths;
            // FinishInvoke is deferred by one second through finishTimer rather than called
            // directly from the capture callback.
            finishTimer.Interval = new TimeSpan(0, 0, 1);
            finishTimer.Start();
        }

        void FinishInvoke(object sender, EventArgs e)
        {
            // Stopping first makes FinishInvoke run once per finished capture.
            finishTimer.Stop();

            // btnBack_Click shows the main window and closes this bar before the image paths are
            // handed to the main window with the tmpOCR folder.
            btnBack_Click(null, null);
            this.captureOP.BringWindowToFront(SELFAPP);
            System.Windows.Forms.Application.DoEvents();
            this.mainWin.AddImageByImagePathList(finalPaths, tmpOCR);
        }

        
        private void btnHint_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between the two heights and saves the choice as capturehelp, which
            // Window_Loaded reads on the next open.
            if (Height == SMALLSIZE)
            {
                Height = BIGSIZE;
                btnHint.IsChecked = true;
                SettingsRepository.sharedInstance.setXMLvalue("capturehelp", "0");
            }
            else
            {
                Height = SMALLSIZE;
                btnHint.IsChecked = false;
                SettingsRepository.sharedInstance.setXMLvalue("capturehelp", "1");
            }
        }
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshList();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The close button calls btnHint_Click, so it switches the height and saves the
            // setting rather than closing the window.
            btnHint_Click(sender, null);
        }

        private void btnVideo_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a URL opens it with the system's default handler.
            Process.Start("http://www.reader.example/help.html?index=1&info=video");
        }
    }
}
