/*
 * Provides a draggable question-and-answer window backed by a web service. A typed question is
 * posted as form fields together with a machine code from CLsSNCheck, and the embedded browser
 * shows the reply page for that same code. The code is fetched once in the constructor and is used
 * for the post and for every page load. After a successful post, the page is reloaded and scrolled
 * to its end.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using ClassLibrarySN;

namespace GALMENIX
{
    /// <summary>
    /// Interaction logic for HelpShiftWindow.xaml
    /// </summary>
    public partial class HelpShiftWindow : Window
    {
        string  _machinecode;
        internal virtual string machinecode
        {
            get
            {
                return _machinecode;
            }
            set
            {
                _machinecode = value;
            }
        }

        public HelpShiftWindow()
        {
            machinecode = CLsSNCheck.Instance.GetMachineCode();
            InitializeComponent();  
        }

        internal virtual void btnSend_Click(object sender, RoutedEventArgs e)
        {
            String ques = txtBox.Text;
            // Only line feeds become spaces, so carriage returns stay in the text. A question that
            // is empty or only whitespace after trimming is not sent.
            ques = ques.Replace("\n", " ");
            if (ques.Trim() == "")
                return;
            AskQuestion(ques);
        }

        internal virtual void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        internal virtual void datacompleted(object sender, System.Net.UploadValuesCompletedEventArgs e)
        {
            try
            {
                // On error the message is shown and the text box keeps the question, so it can be
                // sent again.
                if (e.Error != null)
                {
                    MessageBox.Show(e.Error.Message);
                    return;
                }
                WB.Navigate("http://www.reader-vendor.example/reply.php?recognkey=" + machinecode);
                txtBox.Text = "";

            }
            catch (Exception exc)
            {
            }

        }

        internal virtual string getOSversion()
        {
            // Only the major version number is sent, for example "10" for version 10.0.
            return Environment.OSVersion.Version.Major.ToString();
        }

        internal virtual void AskQuestion(string ques)
        {
            System.Collections.Specialized.NameValueCollection nameValueCollection = new System.Collections.Specialized.NameValueCollection();
            nameValueCollection.Add("question", ques);
            nameValueCollection.Add("recognkey", machinecode);
            nameValueCollection.Add("sv", getOSversion());
            nameValueCollection.Add("pv", "1.0");
            nameValueCollection.Add("v", "ENFR");

            System.Net.WebClient client = new System.Net.WebClient();


            Uri uri = new Uri("http://api.reader-vendor.example/v2/reply/ask");
            try
            {
                // UploadValuesAsync returns at once; the outcome arrives through
                // UploadValuesCompleted in datacompleted.
                client.UploadValuesAsync(uri, nameValueCollection);
                client.UploadValuesCompleted += new System.Net.UploadValuesCompletedEventHandler(datacompleted);

            }
            catch (System.Exception e)
            { }
        }

        internal virtual void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        internal virtual void WB_LoadCompleted(object sender, NavigationEventArgs e)
        {
            mshtml.HTMLDocument doc = (mshtml.HTMLDocument)WB.Document;

            if (doc != null)
            {
                // Scrolling to a very large vertical offset moves the view to the end of the page.
                doc.parentWindow.scroll(0, 100000000);
            }
        }

        internal virtual void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WB.Navigate("http://www.reader-vendor.example/reply.php?recognkey=" + machinecode);
            // Application.DoEvents runs the pending message queue before the handler returns.
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
