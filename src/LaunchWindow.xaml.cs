/*
 * Downloads a voice installer, runs it with msiexec while showing progress, and then offers to
 * restart the application. The three public string properties must be set before the window loads.
 * Loading shows the voice name and starts the download from downloadadd into savefileadd. Each
 * download's WebClient is kept in webs so that closing the window can cancel it, and isCancel
 * tells the completion handlers to stay silent after that.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net;

namespace GALMENIX
{
    /// <summary>
    /// Interaction logic for LaunchWindow.xaml
    /// </summary>
    public partial class LaunchWindow : Window
    {
        /// <summary>
        /// Pairs a download's source path with its client. The struct is copied, but the client is
        /// a reference, so cancelling through a copy reaches the running download.
        /// </summary>
        public struct webObject
        {
            string _sourcePath;
            WebClient _webClient;

            internal string sourcePath
            {
                get
                {
                    return _sourcePath;
                }
                set
                {
                    _sourcePath = value;
                }
            }

            internal WebClient webClient
            {
                get
                {
                    return _webClient;
                }
                set
                {
                    _webClient = value;
                }
            }

            public webObject(string asourcePath, WebClient awebClient)
            {
                _sourcePath = asourcePath;
                _webClient = awebClient;
            }
        }

        string _voicename;
        public virtual string voicename
        {
            get
            {
                return _voicename;
            }
            set 
            {
                _voicename=value;
            }
        }

        string _downloadadd;
        public virtual string downloadadd
        {
            get
            {
                return _downloadadd;
            }
            set
            {
                _downloadadd = value;
            }
        }

        string _savefileadd;
        public virtual string savefileadd
        {
            get
            {
                return _savefileadd;
            }
            set
            {
                _savefileadd = value;
            }
        }

        List<webObject> _webs;
        internal virtual List<webObject> webs
        {
            get
            {
                return _webs;
            }
            set
            {
                _webs = value;
            }
        }

        /// <summary>
        /// Set when the window closes and never cleared, so any completion that arrives afterwards,
        /// whether cancelled or failed, is ignored.
        /// </summary>
        bool _isCancel = false;
        internal virtual bool isCancel
        {
            get
            {
                return _isCancel;
            }
            set
            {
                _isCancel = value;
            }
        }

        public LaunchWindow()
        {
            voicename = "";
            downloadadd = "";
            savefileadd = "";
            InitializeComponent();
            webs = new List<webObject>();

        }

        /// <summary>
        /// Each call creates its own client and records it before starting, so the close handler
        /// can find it.
        /// </summary>
        internal virtual void downloadFile(string sourcePath, string localPath)
        {
            WebClient client = new WebClient();


            Uri uri = new Uri(sourcePath);

            webObject web = new webObject();
            web.sourcePath = sourcePath;
            web.webClient=client;

            webs.Add(web);

            if (client.IsBusy)
                client.CancelAsync();            

            client.DownloadFileAsync(uri, localPath);

            // Progress percentages, from 0 to 100, go straight to the progress bar value.
            client.DownloadProgressChanged += delegate(object senderD, DownloadProgressChangedEventArgs eD)
            {
                processChange(sourcePath,eD.ProgressPercentage);
            };

            client.DownloadFileCompleted += delegate(object senderInner, AsyncCompletedEventArgs eInner)
            {
                // The client is disposed on every completion. While the window is open, a failed
                // download shows its error and a successful one starts the install.
                client.Dispose();
                if (!isCancel && eInner.Error == null)
                    finishDownload(sourcePath);
                else if (!isCancel)
                    MessageBox.Show(eInner.Error.Message);
            };
        }

        /// <summary>
        /// Shows one message box per drive, giving its name, type and free bytes.
        /// </summary>
        internal virtual void driverSpaceCheck()
        {
            DriveInfo[] drives = DriveInfo.GetDrives();

            foreach (DriveInfo d in drives)
            {
                MessageBox.Show(d.Name + " " + d.DriveType + " " + d.AvailableFreeSpace);
            }
        }

        internal virtual void processChange(string downloadPath,float progress)
        {
            this.ryanProgress.Value = progress;
        }

        internal virtual void finishDownload(string downloadPath)
        {
            Process procedure = new Process();
            // The installer path is built from voicename as download/<voicename>.msi relative to
            // the working directory, not from the saved file path, so savefileadd has to name that
            // file. The /passive switch shows progress with no prompts.
            ProcessStartInfo info = new ProcessStartInfo("msiexec.exe", "/i " + " download/" + voicename + ".msi" + "   /passive");
            // The runas verb asks the shell to start msiexec elevated, which needs UseShellExecute
            // set to true.
            info.Verb = "runas";
            procedure.StartInfo = info;
            // EnableRaisingEvents is required for Exited to fire when the installer ends.
            procedure.EnableRaisingEvents = true;

            procedure.StartInfo.UseShellExecute = true;
            procedure.Exited += new EventHandler(delegate(object sender, EventArgs e)
            {
                // On OK, a fresh copy of the running executable is started and this process exits
                // at once; Cancel leaves the application running.
                System.Windows.MessageBoxResult mresult = MessageBox.Show("是否重新启动软件？", "提示", MessageBoxButton.OKCancel);

                if (mresult== MessageBoxResult.OK)
                {
                    Process.Start(Assembly.GetExecutingAssembly().Location);
                    System.Environment.Exit(0);
                }
            });
            procedure.Start(); 
        }

        internal virtual void downloadClick(object sender, RoutedEventArgs e)
        {

        }

        internal virtual void cancelWebClient(string downloadPath)
        {
        }

        internal virtual void btnclose_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before cancelling, so the completions raised by CancelAsync see it
            // and skip both the install and the error message.
            isCancel = true;

            //cancel all downloads
            if (webs !=null)
                foreach(webObject web in webs)
                    web.webClient.CancelAsync();

            webs.Clear();
            Close();
        }

        internal virtual void Window_Loaded(object sender, RoutedEventArgs e)
        {
            voicenamelbl.Content = voicename;
            downloadFile(downloadadd, savefileadd);
        }
    }
}
