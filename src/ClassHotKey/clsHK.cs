using System;
using System.Windows.Interop;

namespace ClassHotKey
{
    /// <summary>
    /// Watches the messages of the window in hwnd and raises sendmsghook with the id of each hot key
    /// pressed (the hot keys are registered against that window elsewhere).
    /// </summary>
    public class clsHK
    {
        public delegate void MSGHooK(IntPtr hotKeyId);
        public event MSGHooK sendmsghook;

        public IntPtr hwnd;

        const int WM_HOTKEY = 0x0312;
        static clsHK instance;

        public static clsHK SharedInstance()
        {
            if (instance == null)
                instance = new clsHK();
            return instance;
        }

        public void setHwnd()
        {
            HwndSource.FromHwnd(hwnd).AddHook(WndProc);
        }

        internal IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY)
            {
                sendmsghook?.Invoke(wParam);
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
