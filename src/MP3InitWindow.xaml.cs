/*
 * Window with no behaviour beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALMENIX
{
    public partial class MP3InitWindow : Window
    {
        public MP3InitWindow()
        {
            InitializeComponent();
        }
    }
}
