/*
 * Code-behind for the application menu. Each list entry is matched by its label text and routed to
 * a handler. A handler either opens a fixed web page through Process.Start or asks the main window
 * to show one of its dialogs. The main window reference is captured once, when the view is
 * created, and every dialog handler reuses it.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;


namespace GALMENIX.View
{
    public partial class MenuView
    {

        /// <summary>
        /// The field initializer runs before the constructor, so the application's main window must
        /// already be set, and be a MainWindow, when this view is built; otherwise the cast fails.
        /// </summary>
        MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;

        public MenuView()
        {
         
            this.InitializeComponent();
        }

        /// <summary>
        /// Dispatches on the exact text of the item's Label. Text that matches no case, or an item
        /// whose content is not a Label, does nothing. Handlers are called with a null event
        /// argument, which none of them reads.
        /// </summary>
        internal virtual void ListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)sender;
            if (item.Content is System.Windows.Controls.Label)
            {
                Label lb = (Label)item.Content;
                string contentTitle = (string)lb.Content;
                switch (contentTitle)
                {
                    case "Help":
                        btnHelp_Click(sender, null);
                        break;
                    case "Visit NaturalReader Website":
                        btnWebsite_Click(sender, null);
                        break;
                    case "Add More Voices":
                        btnMoreVoices_Click(sender, null);
                        break;
                    case "Re-enter Serial Number":
                        btnReEnterSN_Click(sender, null);
                        break;
                    case "Deactive Serial Number":
                        btnDeactiveSN_Click(sender, null);
                        break;
                    case "Settings":
                        btnSettings_Click(sender, null);
                        break;
                    case "Show OCR Pages":
                        btnOCRUsage_Click(sender, null);
                        break;
                    case "About Us":
                        btnAbout_Click(sender, null);
                        break;
                    default:
                        break;
                }
            }
          
        }

        internal virtual void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed help page by passing its address to Process.Start.
            System.Diagnostics.Process.Start("http://www.vendor.example/help.html?index=1&info=video");
        }

        internal virtual void btnWebsite_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/");
        }

        internal virtual void btnMoreVoices_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/order_information.php#voices");
        }

        internal virtual void btnReEnterSN_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the main window; this view keeps no dialog state of its own.
            mainWin.ShowSNWindow();
        }

        internal virtual void btnDeactiveSN_Click(object sender, RoutedEventArgs e)
        {
            mainWin.ShowDeactiveWindow();
        }

        internal virtual void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the main window's settings handler and passes this menu item as sender.
            mainWin.btnSettings_Click(sender, null);
       }

        internal virtual void btnConfigure_Click(object sender, RoutedEventArgs e)
        {
        }

        internal virtual void btnOCRUsage_Click(object sender, RoutedEventArgs e)
        {
            mainWin.ShowOCRUsageWindow();
        }

        internal virtual void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            mainWin.ShowAboutUsWindow();
        }
    }
}
