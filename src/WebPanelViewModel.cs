/*
 * Backs the web panel with its loading and listen flags, the document made from a page, and the
 * address history shown in the popup. Stored history lives in UrlHistoryManager's shared instance.
 * Both the constructor and AddURL read its UrlList, trim it to the last 20 entries, and rebuild
 * HistoryList. The rebuilt list is the three default addresses followed by the stored entries in
 * reverse of their stored order. ClearURL empties the stored history and leaves only the defaults.
 * The view runs AddURLCommand after navigating to a typed address and ClearURLCommand from its
 * clear button.
 */
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Windows;
using System;
using System.Collections.Generic;

using System.IO.MemoryMappedFiles;
using System.Runtime.Remoting.Channels;
using System.Web;





using mshtml;
using NaturalReaderModel;

namespace GALMENIX
{
    public class WebPanelViewModel : ViewModelBase
    {

        public WebPanelViewModel()
        {
            // This empty list is replaced below by the list returned from the history manager.
            this._tmpHistoryList = new List<string>();
            this._bIsLoadingWebPage = false;
            this._bIsListenNow = false;
            this._historyList = new ObservableCollection<string>();


            _tmpHistoryList = UrlHistoryManager.SharedInstance().UrlList;
            // With 25 stored entries, RemoveRange(0, 5) drops the first five and keeps the last
            // 20.
            if (_tmpHistoryList.Count > 20)
                _tmpHistoryList.RemoveRange(0, _tmpHistoryList.Count - 20);

            this.HistoryList.Clear();
            // The defaults always come first, so HistoryList holds at most 23 entries: 3 defaults
            // plus 20 stored ones.
            AddDefaultAddress();


           
            //原来添加url条目的循序
            for (int i = 0; i < _tmpHistoryList.Count; i++)
            {
                // Indexing from the end reverses the order: the stored list [a, b, c] is added as
                // c, b, a after the defaults.
                string strAddress = _tmpHistoryList[_tmpHistoryList.Count - 1 - i];
                this.HistoryList.Add(strAddress);

            }


            //add command
            this.AddURLCommand = new DelegateCommand(AddURL);
            // Both commands exist once the constructor returns; the view executes them directly.
            this.ClearURLCommand = new DelegateCommand(ClearURL);



        }



        /// <summary>
        /// Called after every Clear of HistoryList, so these three addresses always head the list.
        /// </summary>
        void AddDefaultAddress()
        {

            this.HistoryList.Add("https://news.google.com/");
            this.HistoryList.Add("http://news.yahoo.com/us/");
            this.HistoryList.Add("http://www.huffingtonpost.com/");

        }



        DelegateCommand _addURLCommand;
        /// <summary>
        /// The view executes this with the navigated address as its parameter.
        /// </summary>
        public virtual DelegateCommand AddURLCommand
        {
            get
            {
                return this._addURLCommand;
            }
            set
            {
                this._addURLCommand = value;
            }
        }




        EventHandler<MyEventArgs> _addURLEvent;
        public virtual event EventHandler<MyEventArgs> AddURLEvent
        {
            add
            {
                this._addURLEvent = (EventHandler<MyEventArgs>)Delegate.Combine(this._addURLEvent, value);
            }
            remove
            {
                this._addURLEvent = (EventHandler<MyEventArgs>)Delegate.Remove(this._addURLEvent, value);
            }
        }


        /// <summary>
        /// The parameter must be a string, or the cast throws. After storing the URL, the list is
        /// rebuilt exactly as in the constructor; how duplicates are handled is up to
        /// addUrlToHistory.
        /// </summary>
        void AddURL(object obj)
        {
            string strURL = (string)obj;


            UrlHistoryManager.SharedInstance().addUrlToHistory(strURL);



            _tmpHistoryList = UrlHistoryManager.SharedInstance().UrlList;
            if (_tmpHistoryList.Count > 20)
                _tmpHistoryList.RemoveRange(0, _tmpHistoryList.Count - 20);

            this.HistoryList.Clear();
            AddDefaultAddress();

            //原来添加url条目的循序
            for (int i = 0; i < _tmpHistoryList.Count; i++)
            {
                string strAddress = _tmpHistoryList[_tmpHistoryList.Count - 1 - i];
                this.HistoryList.Add(strAddress);

            }

            // Prints the rebuilt count, for example 23 when 20 stored entries remain.
            Swift.__Global.println(this.HistoryList.Count.ToString());

        }




        DelegateCommand _clearURLCommand;
        public virtual DelegateCommand ClearURLCommand
        {
            get
            {
                return this._clearURLCommand;
            }
            set
            {
                this._clearURLCommand = value;
            }
        }


        EventHandler<MyEventArgs> _clearURLEvent;
        public virtual event EventHandler<MyEventArgs> ClearURLEvent
        {
            add
            {
                this._clearURLEvent = (EventHandler<MyEventArgs>)Delegate.Combine(this._clearURLEvent, value);
            }
            remove
            {
                this._clearURLEvent = (EventHandler<MyEventArgs>)Delegate.Remove(this._clearURLEvent, value);
            }
        }

        /// <summary>
        /// The parameter is not read; afterwards HistoryList holds only the three default
        /// addresses.
        /// </summary>
        void ClearURL(object obj)
        {
            UrlHistoryManager.SharedInstance().clearUrlHistory();
            _tmpHistoryList = UrlHistoryManager.SharedInstance().UrlList;
            this.HistoryList.Clear();

            AddDefaultAddress();

        }


        internal List<string> _tmpHistoryList;
        internal bool _bIsLoadingWebPage;
        /// <summary>
        /// Set true by the view when navigation starts and false when the page finishes loading.
        /// </summary>
        public bool IsLoadingWebPage
        {
            get
            {
                return _bIsLoadingWebPage;
            }
            set
            {
                _bIsLoadingWebPage = value;
                this.RaisePropertyChanged("IsLoadingWebPage");

            }

        }


        internal bool _bIsListenNow;
        /// <summary>
        /// Gates RecieveContent in the view: fetched content is used only while this is true. The
        /// listen button sets it true, and blank content sets it back to false.
        /// </summary>
        public bool IsListenNow
        {
            get
            {
                return _bIsListenNow;
            }
            set
            {
                _bIsListenNow = value;
                this.RaisePropertyChanged("IsListenNow");

            }

        }



        internal Document _webPageDocument;
        /// <summary>
        /// Set by the view to a Document built from the saved HTML file and the page title.
        /// </summary>
        public Document WebPageDocument
        {
            get
            {
                return _webPageDocument;
            }
            set
            {
                _webPageDocument = value;
                this.RaisePropertyChanged("WebPageDocument");

            }

        }



        internal ObservableCollection<string> _historyList;
        /// <summary>
        /// The setter notifies only when the collection is replaced; the in-place Clear and Add
        /// calls in this class are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<string> HistoryList
        {
            get
            {
                return this._historyList;
            }
            set
            {
                this._historyList = value;
                base.RaisePropertyChanged("HistoryList");
            }


        }




    }
}
