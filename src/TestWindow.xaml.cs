using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

namespace GALMENIX
{
    /// <summary>
    /// TestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TestWindow : Window
    {
        /// <summary>
        /// One CCWindow instance is created with this window and reused by every click on the
        /// button until it is closed; a closed one is replaced.
        /// </summary>
        internal CCWindow ccWindow = new CCWindow();

        public TestWindow()
        {
            InitializeComponent();
            // The callback is wired in the constructor so that it is set before CCWindow can first
            // be shown.
            ccWindow.insertCC = insertCC;
        }

        internal void insertCC(string ccType, string ccValue)
        {
            System.Windows.Forms.MessageBox.Show(ccValue);
            DevExpress.XtraRichEdit.API.Native.Document doc = richEditControl1.Document;
            DocumentRange range = doc.Selection;
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ccClick(object sender, RoutedEventArgs e)
        {
            // Show is modeless, so both windows stay usable. A closed WPF window cannot be shown
            // again, so a failed Show builds a new CCWindow and wires it the same way.
            try
            {
                ccWindow.Show();
            }
            catch (System.InvalidOperationException)
            {
                ccWindow = new CCWindow();
                ccWindow.insertCC = insertCC;
                ccWindow.Show();
            }
        }
    }
}
