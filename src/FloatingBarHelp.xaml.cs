/*
 * Shows a draggable help window whose buttons either hand an external help-video page to the shell
 * or close the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALMENIX
{
    /// <summary>
    /// Interaction logic for FloatingBarHelp.xaml
    /// </summary>
    public partial class FloatingBarHelp : Window
    {
        public FloatingBarHelp()
        {
            InitializeComponent();
        }

        internal virtual void btnVideo_Click(object sender, RoutedEventArgs e)
        {
                System.Diagnostics.Process.Start("http://www.reader-vendor.example/help.html?index=1&info=video");

        }

        internal virtual void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        internal virtual void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is held, so this check lets clicks with other
            // buttons pass without moving the window.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
