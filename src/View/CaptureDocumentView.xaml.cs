namespace GALMENIX.View
{
    using SpeakerLib ;
    using LaunchWindow;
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
