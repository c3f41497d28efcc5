/*
 * Code-behind for a waiting view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Swift;
using NaturalReaderModel;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Win32;

namespace GALMENIX.View
{
    public partial class WaitingView : UserControl
    {
        public WaitingView()
        {
            this.InitializeComponent();
        }
    }
}
