using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using GALMENIX;
using System.Runtime.InteropServices;
using System.Reflection;

using Swift;

using System.Windows.Input;
using NaturalReaderModel;
using System.ServiceModel;
using System.Net.NetworkInformation;
using mshtml;
using DevExpress.Xpf.RichEdit;
using System.Text.RegularExpressions;




namespace GALMENIX.View
{
    /// <summary>
    /// Interaction logic for WebPanelView.xaml
    /// </summary>
    public partial class WebPanelView : System.Windows.Controls.UserControl
    {
        public WebPanelView()
        {
            InitializeComponent();
            this.tbAddress.Tag = false;

            // Routes content fetched by ClsWebPageContent to RecieveContent; this is how the
            // listen request started by btnListenNow_Click gets its answer.
            ClsWebPageContent.sharedInstance.recieveContent = new Action<string>(RecieveContent);
            actionTimer.Tick += new EventHandler(HistoryInvoke);
            // With a zero interval the timer fires on the dispatcher's next pass after Start, so
            // HistoryInvoke runs after the current mouse handling has finished.
            actionTimer.Interval = new TimeSpan(0, 0, 0);
        }

        private void btnListenNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty or about:blank address means no page to read, so the click does
                // nothing; any exception, such as a failed cast when no document is loaded, is
                // swallowed.
                mshtml.HTMLDocumentClass document = (mshtml.HTMLDocumentClass)(webReader.Document);
                if ((document.url.Trim() == "") || (document.url == "about:blank"))
                    return;

                WebPanelViewModel webPanelVM = (WebPanelViewModel)(this.DataContext);
                // The flag is set before the request so that RecieveContent accepts the reply;
                // content that arrives while it is false is dropped.
                if (webPanelVM != null)
                    webPanelVM.IsListenNow = true;
                ClsWebPageContent.sharedInstance.GetContentFromWebPage(document.url.Trim());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// For non-blank content the flag stays true and a document is built; blank or
        /// whitespace-only content clears IsListenNow instead.
        /// </summary>
        void RecieveContent(string content)
        {

            WebPanelViewModel webPanelVM = (WebPanelViewModel)(this.DataContext);
            if (webPanelVM.IsListenNow == false)
                return;



            if (content.Trim() != "")
            {
                mshtml.HTMLDocumentClass document = (mshtml.HTMLDocumentClass)(webReader.Document);
                string strExt = ".html";

                // A new GUID for each call gives every saved page its own file name in the web
                // page folder.
                string tmpPath = ClsUtils.sharedInstance.getWebPagePath() + Guid.NewGuid().ToString() + strExt;


                // Only img tags are stripped; all other markup is kept and written out as HTML.
                content = NoHTML(content);
                File.WriteAllText(tmpPath, content);

                webPanelVM = (WebPanelViewModel)(this.DataContext);

                // The title defaults to the address text and switches to the page title whenever
                // getValidefilename returns non-blank text; that text is trimmed.
                string strTitle = this.tbAddress.Text;
                string strTile2 = "";
                strTile2 = document.title;
                strTile2 = ClsUtils.sharedInstance.getValidefilename(strTile2);

                if ((strTile2 != null) && (strTile2.Trim() != ""))
                    strTitle = strTile2.Trim();

                // A title of 130 characters keeps only characters 0 to 99.
                if(strTitle.Length > 100)
                    strTitle = strTitle.Substring(0, 100);

                // The setter raises WebPageDocument's change notification, so anything bound to it
                // receives the new document.
                webPanelVM.WebPageDocument = Document.CreateDocument(tmpPath, strTitle, "");
            }
            else
            {
                webPanelVM.IsListenNow = false;
            }

        }

        /// <summary>
        /// The pattern runs from "&lt;img" to the first "&gt;", so "&lt;p&gt;a&lt;img
        /// src='x'&gt;b&lt;/p&gt;" becomes "&lt;p&gt;ab&lt;/p&gt;". The match is case-sensitive.
        /// </summary>
        string NoHTML(string htmlstring)
        {


            htmlstring = Regex.Replace(htmlstring, "<img[^>]*>", string.Empty);
            return htmlstring;

        }




        /// <summary>
        /// Reads the WPF WebBrowser's private _axIWebBrowser2 field by reflection and sets its
        /// Silent property through late binding, which stops script error dialogs. If the field or
        /// its value is null, nothing changes.
        /// </summary>
        private void SuppressScriptErrors(WebBrowser wb, bool silent)
        {


            FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { silent });
        }



        private void webReader_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            WebBrowser wb2 = (WebBrowser)sender;
            // This is applied on every navigation, so the setting takes hold once the inner
            // browser object exists.
            SuppressScriptErrors(wb2, true);

            // about:blank brings back the intro grid and clears the address; any other address
            // shows the browser and puts the target address in the box.
            if (e.Uri.ToString() == "about:blank")
            {
                this.tbAddress.Text = "";
                this.introGrid.Visibility = System.Windows.Visibility.Visible;
                this.webGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.introGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.webGrid.Visibility = System.Windows.Visibility.Visible;
                this.tbAddress.Text = e.Uri.ToString();
            }


            WebPanelViewModel webPanelVM = (WebPanelViewModel)(this.DataContext);
            // The flag stays true until webReader_LoadCompleted clears it.
            if (webPanelVM != null)
                webPanelVM.IsLoadingWebPage = true;

        }

        /// <summary>
        /// The page has loaded: the address box shows the address reached (after any redirect), and
        /// the view model's loading flag set in webReader_Navigating is cleared.
        /// </summary>
        private void webReader_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if (e.Uri != null && e.Uri.ToString() != "about:blank")
                this.tbAddress.Text = e.Uri.ToString();

            WebPanelViewModel webPanelVM = (WebPanelViewModel)(this.DataContext);
            if (webPanelVM != null)
                webPanelVM.IsLoadingWebPage = false;
        }

        private void tbAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                GoToPage();

        }

        void GoToPage()
        {

            if ((this.tbAddress.Text.Trim() == "") ||
                (this.tbAddress.Text == "about:blank"))
                return;

            if (Uri.IsWellFormedUriString(this.tbAddress.Text, UriKind.RelativeOrAbsolute))
            {
                WebPanelViewModel webPanelVM = (WebPanelViewModel)(this.DataContext);


                if ((this.tbAddress.Text.Contains("http://")) || (this.tbAddress.Text.Contains("https://")) ||
                    (this.tbAddress.Text == "about:blank"))
                    this.webReader.Navigate(this.tbAddress.Text);
                else
                {
                    this.tbAddress.Text = "http://" + this.tbAddress.Text;
                    this.webReader.Navigate(this.tbAddress.Text);
                }



                // The address recorded is the possibly prefixed text; AddURL stores it and
                // rebuilds the view model's HistoryList.
                webPanelVM.AddURLCommand.Execute(this.tbAddress.Text);

            }

        }




        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // GoForward throws when there is no forward page; the catch makes the click do
                // nothing in that case.
                this.webReader.GoForward();

            }
            catch (Exception ex)
            {

            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {




        }




        private void backward_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // As with forward, GoBack throws when there is no earlier page, and the catch
                // swallows it.
                this.webReader.GoBack();

            }
            catch (Exception ex)
            {

            }

        }

        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            this.Pop_list.IsOpen = true;


        }


        /// <summary>
        /// Picking an entry navigates to it directly rather than through GoToPage, so the entry is
        /// not recorded again and gets no prefix. The selection is then reset to -1 so the same
        /// entry can be picked again. That reset raises this handler again, and the -1 check
        /// ignores it.
        /// </summary>
        private void lbAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lbAddress.SelectedIndex == -1)
                return;


            string address = (string)this.lbAddress.SelectedItem;
            this.tbAddress.Text = address;

            this.webReader.Navigate(address);

            this.Pop_list.IsOpen = false;

            this.lbAddress.SelectedIndex = -1;



        }


        /// <summary>
        /// Clears the stored history through the view model; the list then shows only the default
        /// addresses.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            WebPanelViewModel webPanelVM = (WebPanelViewModel)(this.DataContext);
            webPanelVM.ClearURLCommand.Execute(null);


            this.Pop_list.IsOpen = false;

        }

        private void btnGo_Click(object sender, RoutedEventArgs e)
        {

            GoToPage();

        }


        /// <summary>
        /// Closes the popup and lets DoEvents process pending messages. If the popup is still
        /// closed, the timer reopens it on the next tick, with StaysOpen false so that a click
        /// elsewhere dismisses it.
        /// </summary>
        private void tbAddress_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Pop_list.IsOpen = false;
            this.Pop_list.StaysOpen = true;

            System.Windows.Forms.Application.DoEvents();

            if (!this.Pop_list.IsOpen)
                actionTimer.Start();



        }

        /// <summary>
        /// Used only to delay reopening the history popup after a click in the address box.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer actionTimer = new System.Windows.Threading.DispatcherTimer();
        void HistoryInvoke(object sender, EventArgs e)
        {


            actionTimer.Stop();
            this.Pop_list.IsOpen = true;
            this.Pop_list.StaysOpen = false;

        }

        /// <summary>
        /// A double-click selects the whole address so it can be typed over.
        /// </summary>
        private void tbAddress_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.tbAddress.SelectAll();
        }

    }
}
