/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace GALMENIX.View
{
    /// <summary>
    /// Interaction logic for LocalVoiceView.xaml
    /// </summary>
    public partial class LocalVoiceView : System.Windows.Controls.UserControl
    {
        public LocalVoiceView()
        {
            InitializeComponent();
        }


    }
}
