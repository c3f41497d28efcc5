/*
 * Enforces a single running copy at startup: if another process has the same name, it shows a
 * notice and ends those other copies, keeping the new one. It then opens the main window modally
 * with a fresh MainWindowViewModel as its data context.
 */
using System.Windows;

namespace GALMENIX
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            //prevent duplicate start
            //check if instance already exist
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            // GetProcessesByName includes the current process, so a count above one means at least
            // one other copy exists.
            if (System.Diagnostics.Process.GetProcessesByName(current.ProcessName).Length > 1)
            {
                System.Windows.MessageBox.Show("Application is already running.");
                // kill the other running instances
                KillProcess(current.ProcessName);
            }

            //initialize some common data
            MainWindow win = new MainWindow();
            MainWindowViewModel MainWindowVM = new MainWindowViewModel();
            win.DataContext = MainWindowVM;
            // ShowDialog blocks OnStartup until the main window closes. With OnExplicitShutdown
            // set, the application ends only when Shutdown is called.
            win.ShowDialog();
        }

        void KillProcess(string processName)
        {
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);
            // closing all instances of the process
            foreach (System.Diagnostics.Process process in processes)
            {
                // The Id check skips the current process, so only the other copies are killed.
                if (process.ProcessName == processName && current.Id != process.Id)
                    process.Kill();
            }
        }
    }
}
