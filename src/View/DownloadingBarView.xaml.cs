/*
 * Shows one voice download. setDownloadParm stores the source address, the voice name and the
 * destination file, and StartDownload then fetches the file in the background with a WebClient,
 * putting the percent into the bar and the label. When the download completes, finishDownload runs
 * the installer named after the voice. When that installer exits, process_Exited shows the outcome
 * in the main window's confirm dialog, saves the voice as "trialreader" on success, and starts a
 * timer that clears the main view model's IsDownloading flag. A confirmed cancel, a download error
 * or an installer that fails to start clear that flag at once.
 */
using static GALMENIX.LaunchWindow;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GALMENIX.View
{
    public partial class DownloadingBarView : UserControl
    {
        string _downloadadd = "";
        string _voicename = "";
        string _savefileadd = "";
        /// <summary>
        /// This timer is started only from process_Exited, and its tick stops it again, so each
        /// start makes it fire once, 500 ms later.
        /// </summary>
        DispatcherTimer actionTimer = new DispatcherTimer();
        /// <summary>
        /// Holds every WebClient that downloadFile has started, so that btnclose_Click can cancel
        /// all of them; the list is emptied on cancel.
        /// </summary>
        List<webObject> webs;
        /// <summary>
        /// Set by a confirmed cancel so that the completion handler of a cancelled download neither
        /// reports an error nor starts the installer; each downloadFile call resets it.
        /// </summary>
        bool isCancel = false;
        /// <summary>
        /// The same Process object is used by both startinstall and finishDownload.
        /// </summary>
        Process process = new Process();

        public DownloadingBarView()
        {
            InitializeComponent();
            webs = new List<webObject>();
            actionTimer.Interval = TimeSpan.FromMilliseconds(500);
            actionTimer.Tick += new EventHandler(actionTimer_Tick);
        }

        /// <summary>
        /// Call this before StartDownload, which reads the stored address and path. The voice name
        /// also chooses the installer file that finishDownload runs and the value that is saved on
        /// success.
        /// </summary>
        public virtual void setDownloadParm(string downloadAdd, string voiceName, string saveadd )
        {
            _downloadadd = downloadAdd;
            _voicename = voiceName;
            _savefileadd = saveadd;
            lbl1.Content = _voicename;
        }

        // Provide a simple background downloader.
        internal virtual void downloadFile(string sourcePath, string localPath )
        {
            WebClient webClient = new WebClient();
            webObject webo = new webObject();
            webo.sourcePath = sourcePath;
            webo.webClient = webClient;
            webs.Add(webo);

            // Downloads the resource with the specified URI to a local file.
            isCancel = false;
            if (webClient.IsBusy)
                webClient.CancelAsync();
            // The first download makes the download folder; a folder that can't be made fails the
            // download, which then tells its error.
            try { Directory.CreateDirectory(Path.GetDirectoryName(localPath)); } catch (Exception) { }
            webClient.DownloadFileAsync(new Uri(sourcePath), localPath);

            // ProgressPercentage is a whole percent from 0 to 100, so a value of 42 shows 42 in
            // the bar and "42%" in the label.
            webClient.DownloadProgressChanged += (object senderD, DownloadProgressChangedEventArgs eD) =>
            {
                processChange(sourcePath, eD.ProgressPercentage);//当先从什么地方下载到哪里
            };

            // The client is disposed whatever the outcome. With no cancel and no error, the
            // installer is started; an error shows its message and closes the view. After a cancel
            // nothing more happens, because btnclose_Click has already closed the view.
            webClient.DownloadFileCompleted += (object senderInner, AsyncCompletedEventArgs eInner) =>
            {
                webClient.Dispose();
                if (!isCancel && eInner.Error == null)
                     finishDownload(sourcePath);
                else if (!isCancel)
                {
                    System.Windows.MessageBox.Show(eInner.Error.Message);
                    closeView();
                }
            };
        }

        internal virtual void driverSpaceCheck()
        {
            DriveInfo[] driversInfo;
            driversInfo = System.IO.DriveInfo.GetDrives();

            foreach (DriveInfo driveInfo in driversInfo)
            {
                MessageBox.Show(driveInfo.Name + " " + driveInfo.DriveType + " " + driveInfo.AvailableFreeSpace);
            }
        }
        /// <summary>
        /// Splits the command line at its last backslash: the part before it becomes the working
        /// directory, and after it the text up to the first space is the file name and the rest is
        /// the arguments. For example, "C:\tools\setup.exe /q" runs setup.exe in C:\tools with /q.
        /// The exit is handled by process_Exited.
        /// </summary>
        public virtual void ShellExecute(string CommandLine)
        {
            Process p = new Process();
            int i = CommandLine.LastIndexOf("\\");
            if (i >= 0)
                p.StartInfo.WorkingDirectory = CommandLine.Substring(0, i);
            i++;
            int j = CommandLine.IndexOf(" ", i);
            if (j >= 0)
            {
                p.StartInfo.FileName = CommandLine.Substring(i, j - i);
                p.StartInfo.Arguments = CommandLine.Substring(j + 1);
            }
            else
                p.StartInfo.FileName = CommandLine.Substring(i);

            p.EnableRaisingEvents = true;
            p.StartInfo.UseShellExecute = false;
            p.Exited += process_Exited;
            p.Start();
        }

        // 开始安装
        public virtual void startinstall()
        {
            ProcessStartInfo info = new ProcessStartInfo(System.Windows.Forms.Application.StartupPath + "/download/lucy.exe");
            info.Verb = "runas";
            process.StartInfo = info;
            process.EnableRaisingEvents = true;
            process.StartInfo.UseShellExecute = false;
            process.Exited += process_Exited;
            process.Start();
        }


        internal virtual void processChange(string downloadPath, float progress)
        {
            // The same percent drives both the bar and the label.
            downloadProgress.Value = progress;
            lbl2.Content = progress.ToString() + "%";

            switch (downloadPath)
            {
                case "":
                    break;
                default:
                    break;
            }
        }

        internal virtual void finishDownload(string downloadPath)
        {
            // The installer path is built from the voice name as download\<name>.exe under the
            // program folder, not from the path downloadFile wrote. If Start throws, for example
            // because the file is missing or elevation was refused, the message is shown and the
            // view closes.
            ProcessStartInfo info = new ProcessStartInfo(System.Windows.Forms.Application.StartupPath + "/download/" + _voicename +".exe");
            try
            {
                info.Verb = "runas";
                process.StartInfo = info;
                process.EnableRaisingEvents = true;
                process.StartInfo.UseShellExecute = true;
                process.Exited += process_Exited;
                process.Start();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                closeView();
            }

        }

        internal virtual void downloadClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Exited is raised off the UI thread, so the dialogs and the timer are run on the
        /// control's dispatcher. Exit code 0 counts as installed; both outcomes start the timer
        /// that closes the view.
        /// </summary>
        internal virtual void process_Exited(System.Object sender, System.EventArgs e)
        {
            try
            {

                Dispatcher.Invoke(() =>
                {
                    MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
                    if (((Process)sender).ExitCode != 0)
                    {
                        // A nonzero exit code is reported as a failure, and nothing is saved.
                        mainWin.ShowConfirmWindow("", "The voice has not been installed, please try it again.", "", true);
                        actionTimer.Start();
                        return;
                    }
                    mainWin.ShowConfirmWindow("", "The voice has been installed successfully, but you have to restart the software to load the new voices.", "restart",true);
                    SettingsRepository.sharedInstance.setXMLvalue("trialreader", _voicename);
                    actionTimer.Start();
                }
                );
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        internal virtual void cancelWebClient(string downloadPath)
        {
            switch (downloadPath)
            {
                case "":
                    break;
                default:
                    break;
            }
        }

        internal virtual void btnclose_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
            // Nothing changes unless the user confirms. isCancel is set before the clients are
            // cancelled so that their completion handlers stay silent.
            if (mainWin.ShowConfirmWindow("","Are you sure you want to cancel?","",false))
            {
                isCancel = true;
                if (webs != null)
                {
                    foreach (webObject web in webs)
                    {
                        web.webClient.CancelAsync();
                    }
                }
                webs.Clear();
                closeView();
            }
        }

        public virtual void StartDownload()
        {
            downloadFile(_downloadadd, _savefileadd);
        }

        internal virtual void actionTimer_Tick(System.Object sender, System.EventArgs e)
        {
            actionTimer.Stop();
            closeView();
        }

        /// <summary>
        /// The view is closed by clearing IsDownloading on the main window's view model. The casts
        /// expect the main window to be a MainWindow whose DataContext is a MainWindowViewModel,
        /// and they throw otherwise.
        /// </summary>
        internal virtual void closeView()
        {
            MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
            MainWindowViewModel vo = (MainWindowViewModel)mainWin.DataContext;
            vo.IsDownloading = false;
        }

    }

}
