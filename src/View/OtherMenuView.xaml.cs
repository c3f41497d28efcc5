/*
 * Handles the "other" menu by dispatching a selected list item, matched on its Grid's Tag text, to
 * a handler that forwards to the main window; the batch converter is offered only to versions
 * above Personal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Swift;
using NaturalReaderModel;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;

namespace GALMENIX.View
{
    public partial class OtherMenuView : UserControl
    {
        /// <summary>
        /// Taken in the constructor, so the main window must already be
        /// Application.Current.MainWindow when this view is created.
        /// </summary>
        internal MainWindow mainWin { get; set; }

        public OtherMenuView()
        {
            mainWin=(MainWindow)Application.Current.MainWindow;
            this.InitializeComponent();
        }
        //SelectedEvent
        internal virtual void ListBoxItemSelected(object sender,RoutedEventArgs e)
        {
            ListBoxItem listBoxItem=(ListBoxItem)sender;

            if(listBoxItem.Content is Grid)
            {
                Grid grid=(Grid)listBoxItem.Content;
                string text=(string)grid.Tag;

                if(Equals(text,"Batch Converter"))
                {
                    this.btnBC_Click(sender,null);
                    return;
                }

                if(Equals(text,"Help or Feedback"))
                {
                    this.btnHelpCenter_Click(sender,null);
                    return;
                }

                if(Equals(text,"Settings"))
                {
                    this.btnSettings_Click(sender,null);
                    return;
                }

                if(Equals(text,"Apps"))
                {
                    this.btnApps_Click(sender,null);
                    return;
                }
            }

        }
        internal virtual void btnBC_Click(object sender,RoutedEventArgs e)
        {
            ClsUtils.Version version=ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN);

            // Free and Personal versions get the upgrade window instead of the batch
            // converter.
            if(version==ClsUtils.Version.Free||version==ClsUtils.Version.Personal)
            {
                // Every other version opens the batch converter window directly.
                mainWin.ShowConfigureWindow(ClsUtils.Upgrade.BatchConverter);
            }
            else
            {
                mainWin.ShowBCWindow();
            }
        }

        /// <summary>
        /// These handlers pass no event args and only forward to the main window's own handlers.
        /// </summary>
        internal virtual void btnHelpCenter_Click(object sender,RoutedEventArgs e)
        {
            mainWin.btnHelpShift_Click(sender,null);
        }
        internal virtual void btnSettings_Click(object sender,RoutedEventArgs e)
        {
            mainWin.btnSettings_Click(sender,null);
        }

        internal virtual void btnApps_Click(object sender,RoutedEventArgs e)
        {
            mainWin.ShowAppsAdWindow();
        }
    }
}
