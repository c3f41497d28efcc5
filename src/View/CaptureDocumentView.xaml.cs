/*
 * Code-behind for the capture document view; its constructor just loads the XAML-defined layout
 * through InitializeComponent.
 */
namespace GALMENIX.View
{
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;

    public partial class CaptureDocumentView
    {
        public CaptureDocumentView()
        {
            this.InitializeComponent();
        }
    }
}
