/*
 * Code-behind for the document view; its constructor only builds the markup-declared controls
 * through InitializeComponent.
 */
namespace GALMENIX.View
{
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;

    public partial class DocumentView
    {
        public DocumentView()
        {
            this.InitializeComponent();
        }
    }
}
