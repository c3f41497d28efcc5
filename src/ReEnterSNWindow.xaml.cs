/*
 * Window with no behavior of its own; the constructor only loads its XAML-defined content.
 */
namespace GALMENIX
{
    using System.Runtime.InteropServices;
    using System.Windows;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public partial class ReEnterSNWindow : Window
    {
        public ReEnterSNWindow()
        {
            this.InitializeComponent();
        }
    }
}
