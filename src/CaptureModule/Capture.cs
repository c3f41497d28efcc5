using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace CaptureModule
{
    /// <summary>
    /// Captures one screen rectangle page after page into PNG files in savePath, turning the page of
    /// the named program's window with Page Down between captures.
    /// </summary>
    public class Capture
    {
        public delegate void CaptureDelegate(List<string> paths);
        public delegate void CaptureOneDelegate();
        public event CaptureDelegate CaptureFinishDelegate;
        public event CaptureOneDelegate CaptureOneFinishDelegate;

        public string savePath = "";
        /// <summary>The title of the program's main window, read when the last page is taken.</summary>
        public string bookTitle = "";

        // Time for the window to come forward, or to draw the turned page, before the next capture.
        internal const int DELAY = 1000;
        readonly Rectangle rect;
        readonly string processName;

        public Capture(int x, int y, int w, int h, string processName)
        {
            rect = new Rectangle(x, y, w, h);
            this.processName = processName;
        }

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        /// <summary>Restores and activates the main window of the process with this name, if it has one.</summary>
        public void BringWindowToFront(string processName)
        {
            foreach (Process p in Process.GetProcessesByName(processName))
            {
                IntPtr h = p.MainWindowHandle;
                if (h == IntPtr.Zero)
                    continue;
                if (IsIconic(h))
                    ShowWindow(h, 9); // SW_RESTORE
                SetForegroundWindow(h);
                return;
            }
        }

        /// <summary>
        /// Starts the capture of the given number of pages and returns; the events come on the caller's
        /// synchronization context (the window's dispatcher) when it has one.
        /// </summary>
        public void RepeatCapture(int pages)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            Action<Action> raise = a => { if (context != null) context.Post(_ => a(), null); else a(); };
            Thread worker = new Thread(() =>
            {
                List<string> paths = new List<string>();
                for (int i = 0; i < pages; i++)
                {
                    if (i > 0)
                    {
                        if (processName != "")
                            BringWindowToFront(processName);
                        SendKeys.SendWait("{PGDN}");
                    }
                    Thread.Sleep(DELAY);
                    string path = Path.Combine(savePath, "capture" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff") + ".png");
                    using (Bitmap img = new Bitmap(rect.Width, rect.Height))
                    {
                        using (Graphics g = Graphics.FromImage(img))
                            g.CopyFromScreen(rect.Location, Point.Empty, rect.Size);
                        img.Save(path, ImageFormat.Png);
                    }
                    paths.Add(path);
                    raise(() => CaptureOneFinishDelegate?.Invoke());
                }
                bookTitle = "";
                foreach (Process p in Process.GetProcessesByName(processName))
                    if (p.MainWindowTitle != "")
                    {
                        bookTitle = p.MainWindowTitle;
                        break;
                    }
                raise(() => CaptureFinishDelegate?.Invoke(paths));
            });
            worker.IsBackground = true;
            worker.Start();
        }
    }
}
