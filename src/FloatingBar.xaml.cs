using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace GALMENIX
{
    /// <summary>
    /// Interaction logic for FloatingBar.xaml. The bar reads the text on the clipboard: each time
    /// the clipboard changes, its text becomes the view model's ClipboardContent.
    /// </summary>
    public partial class FloatingBar : Window
    {
        const int WM_CLIPBOARDUPDATE = 0x031D;
        [DllImport("user32.dll")]
        static extern bool AddClipboardFormatListener(IntPtr hwnd);
        [DllImport("user32.dll")]
        static extern bool RemoveClipboardFormatListener(IntPtr hwnd);

        MainWindow mainWin;

        public FloatingBar(MainWindow win)
        {
            mainWin = win;
            // One view model serves every bar of a run, so the reading cap counts the whole run and
            // the first run's allowance is not used up by the hidden bar that MainWindow makes at start.
            DataContext = win.floatWindow != null ? win.floatWindow.DataContext : new FloatingBarViewModel();
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ReadClipboard();
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WndProc);
            AddClipboardFormatListener(source.Handle);
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_CLIPBOARDUPDATE)
                ReadClipboard();
            return IntPtr.Zero;
        }

        /// <summary>
        /// Another program may hold the clipboard open; the text is then read at the next change.
        /// </summary>
        void ReadClipboard()
        {
            try
            {
                if (Clipboard.ContainsText())
                    ((FloatingBarViewModel)DataContext).ClipboardContent = Clipboard.GetText();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Showing the text grows the bar so the text view has room.
        /// </summary>
        private void btnShowText_Click(object sender, RoutedEventArgs e)
        {
            FloatingBarViewModel vm = (FloatingBarViewModel)DataContext;
            vm.IsShowText = !vm.IsShowText;
            vm.WindowHeight = vm.IsShowText ? 330 : 130;
        }

        /// <summary>
        /// The settings window finds the main window through its owner, this bar.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            FloatingBarSettingsWindow win = new FloatingBarSettingsWindow();
            win.Owner = this;
            win.ShowDialog();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            FloatingBarHelp win = new FloatingBarHelp();
            win.Owner = this;
            win.ShowDialog();
        }

        /// <summary>
        /// Stops reading and brings back the main window, which was hidden when the bar opened.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ((FloatingBarViewModel)DataContext).Stop(null);
            RemoveClipboardFormatListener(new WindowInteropHelper(this).Handle);
            mainWin.Show();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
