/*
 * Lets the user change the application's colour theme by pointing the first merged resource
 * dictionary at one of four XAML files. OK and Close only close the window, since each colour
 * button applies its theme as soon as it is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALMENIX
{
    /// <summary>
    /// ThemeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ThemeWindow : Window
    {
        public ThemeWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, so the button state is checked
            // first.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnBlueGray_Click(object sender, RoutedEventArgs e)
        {
            // Setting Source reloads the dictionary, and resources referenced dynamically take the
            // new values. All four buttons assume that index 0 exists and holds the theme
            // dictionary.
            Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Model/BlueGray.xaml", UriKind.Relative);
        }

        private void btnBlue_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Model/Blue.xaml", UriKind.Relative);
        }

        private void btnLightBlue_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Model/LightBlue.xaml", UriKind.Relative);
        }

        private void btnTeal_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Resources.MergedDictionaries[0].Source = new Uri("Model/Teal.xaml", UriKind.Relative);
        }
    }
}
