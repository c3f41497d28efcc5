/*
 * Holds the state a PDF viewer binds to: the file path, page counts, the current page with its "n
 * / total" labels, visibility flags, and a cache of text per page. FileContents keeps slot 0 as a
 * placeholder and one slot per page from 1 up. AllPages and AllOCRPages both rebuild that same
 * list, so whichever is set last decides its length. Setting OpenFilePath rebuilds it as well, and
 * FileContent then fills the slot of CurPage only while that slot is still empty. The two OCR
 * commands only raise PrevOCREvent or NextOCREvent with argument 0 and leave the navigation itself
 * to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;

using Swift;
using DevExpress.Xpf.DocumentViewer;

namespace GALMENIX
{
    public class DXPDFViewModel : ViewModelBase
    {
        /// <summary>
        /// The order here matters: FileContents must exist before FileContent is set, because that
        /// setter indexes the list. Setting OpenFilePath to "" rebuilds the list from AllPages 0
        /// into a single empty slot, and FileContent "" then writes "" into slot 0. Each of these
        /// setters raises its change notification.
        /// </summary>
        public DXPDFViewModel()
        {
            FileContents = new List<string> { "" };
            _bIsVisibility = false;
            _findContent = string.Empty;
            _fileContent = string.Empty;
            _allPages = 0;
            _curPage = 0;
            _allOCRPages = 0;
            _curOCRPage = 0;
            _bIsOCRVisibility = false;
            _bIsWaitingVisibility = false;
            _pageString = string.Empty;
            _ocrPageString = string.Empty;
            _showToolBar = true;
            _bIsOpenError = false;
            OpenFilePath = "";
            FileContent = "";
            PrevOCRCommand = new DelegateCommand(PrevOCRAction);
            NextOCRCommand = new DelegateCommand(NextOCRAction);
        }

        /// <summary>
        /// Command handler. It ignores the command parameter and always passes argument 0 on to the
        /// event.
        /// </summary>
        void PrevOCRAction(object obj)
        {
            OnPrevOCRAction(0);
        }
        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed between
        /// the check and the call can't leave the call on null.
        /// </summary>
        void OnPrevOCRAction(int e)
        {
            EventHandler<MyEventArgs> handler = this.PrevOCREvent;
            if (null != handler) handler(this, new MyEventArgs((IntPtr)e));
        }
        void NextOCRAction(object obj)
        {
            OnNextOCRAction(0);
        }
        void OnNextOCRAction(int e)
        {
            EventHandler<MyEventArgs> handler = this.NextOCREvent;
            if (null != handler) handler(this, new MyEventArgs((IntPtr)e));
        }

        public DelegateCommand PrevOCRCommand { get; set; }
        public event System.EventHandler<MyEventArgs> PrevOCREvent;
        public DelegateCommand NextOCRCommand { get; set; }
        public event System.EventHandler<MyEventArgs> NextOCREvent;

        /// <summary>
        /// Index 0 is a placeholder, and the text of page n lives at index n, so the list holds
        /// page count + 1 entries.
        /// </summary>
        List<string> _fileContents;

        public List<string> FileContents
        {
            get { return _fileContents; }
            set { _fileContents = value; }
        }

        bool _bIsVisibility = false;
        string _openFilePath = string.Empty;

        public string OpenFilePath
        {
            get { return _openFilePath; }
            set
            {
                _openFilePath = value;
                // Another document starts with empty page texts, also when it has as many pages as
                // the last one and the page count does not change.
                AllPages = _allPages;
                RaisePropertyChanged("OpenFilePath");
            }
        }

        public bool IsVisibility
        {
            get { return _bIsVisibility; }
            set
            {
                _bIsVisibility = value;
                RaisePropertyChanged("IsVisibility");
            }
        }

        string _fileContent = string.Empty;

        public string FileContent
        {
            get { return _fileContent; }
            set
            {
                _fileContent = value;

                // Page 0 with non-empty text is treated as page 1, so text that arrives before a
                // page number is set lands in slot 1. Examples: CurPage 0 with "abc" goes to index
                // 1, CurPage 3 with "abc" goes to index 3, and CurPage 0 with "" goes to index 0.
                // Only an empty slot is written, so the first text stored for a page sticks.
                // CurPage must be below FileContents.Count, or the indexer throws.
                if (FileContents[CurPage == 0 && value != "" ? 1 : CurPage] == "")
                {
                    if (CurPage == 0 && value != "")
                        FileContents[1] = _fileContent;
                    else
                        FileContents[CurPage] = _fileContent;
                }
                RaisePropertyChanged("FileContent");
            }
        }

        string _findContent = string.Empty;

        public string FindContent
        {
            get { return _findContent; }
            set
            {
                _findContent = value;
                RaisePropertyChanged("FindContent");
            }
        }

        int _allPages = 0;

        public int AllPages
        {
            get { return _allPages; }
            set
            {
                _allPages = value;

                // Replaces the list instead of clearing it, leaving AllPages + 1 empty entries.
                // For 4 pages that is indices 0 to 4.
                FileContents = new List<string> { "" };
                for (int i = 0; i < _allPages; ++i)
                {
                    FileContents.Add("");
                }
                RaisePropertyChanged("AllPages");
            }
        }
        int _curPage = 0;

        public int CurPage
        {
            get { return _curPage; }
            set
            {
                _curPage = value;
                // Keeps the label in step: page 3 of 10 gives "3 / 10". AllPages is read only at
                // this moment, so a later AllPages change shows up in the label only when CurPage
                // is set again.
                this.PageString = (_curPage + " / " + AllPages);
                RaisePropertyChanged("CurPage");
            }
        }

        int _allOCRPages = 0;

        public int AllOCRPages
        {
            get { return _allOCRPages; }
            set
            {
                _allOCRPages = value;

                // Shares FileContents with AllPages and discards any page texts already cached,
                // whatever their source.
                FileContents = new List<string> { "" };
                for (int i = 0; i < _allOCRPages; ++i)
                {
                    FileContents.Add("");
                }
                RaisePropertyChanged("AllOCRPages");
            }
        }
        int _curOCRPage = 0;

        public int CurOCRPage
        {
            get { return _curOCRPage; }
            set
            {
                _curOCRPage = value;
                this.OCRPageString = (_curOCRPage + " / " + AllOCRPages);
                RaisePropertyChanged("CurOCRPage");
            }
        }

        bool _bIsOCRVisibility = false;

        public bool IsOCRVisibility
        {
            get { return _bIsOCRVisibility; }
            set
            {
                _bIsOCRVisibility = value;
                // Hiding the OCR area also hides the waiting indicator. Showing the OCR area
                // leaves that flag as it is.
                if(_bIsOCRVisibility == false)
                    IsWaitingVisibility = false;

                RaisePropertyChanged("IsOCRVisibility");
            }
        }

        bool _bIsWaitingVisibility = false;

        public bool IsWaitingVisibility
        {
            get { return _bIsWaitingVisibility; }
            set
            {
                _bIsWaitingVisibility = value;
                RaisePropertyChanged("IsWaitingVisibility");
            }
        }

        string _pageString = string.Empty;

        public string PageString
        {
            get { return _pageString; }
            set
            {
                _pageString = value;
                RaisePropertyChanged("PageString");
            }
        }

        string _ocrPageString = string.Empty;

        public string OCRPageString
        {
            get { return _ocrPageString; }
            set
            {
                _ocrPageString = value;
                RaisePropertyChanged("OCRPageString");
            }
        }

        bool _showToolBar = true;

        public bool ShowToolBar
        {
            get { return _showToolBar; }
            set
            {
                _showToolBar = value;
                RaisePropertyChanged("ShowToolBar");
            }
        }

        bool _bIsOpenError = false;

        public bool IsOpenError
        {
            get { return _bIsOpenError; }
            set
            {
                _bIsOpenError = value;
                RaisePropertyChanged("IsOpenError");
            }
        }
    }
}
