/*
 * Runs the reader's main window. It creates the document list, web panel, rich-text editor, PDF
 * viewer, speaker list and download bar view models, and it reacts to their property changes. It
 * reads text aloud with either the offline engine (Tvoice) or the online player (NVoice), chosen
 * by SpeakerVM.IsOfflineVoice. Opening a document sends its path to the PDF viewer or to the
 * editor, and leaving the library restores the saved bookmark. ChangeLength starts reading by
 * splitting the text into sentences in nlp, and the engine callbacks then move sentenceIndex or
 * pdfSentenceIndex, highlight or find the sentence, turn pages and save bookmarks. The button
 * flags IsPlayShow, IsPause, IsResume and IsLoading set one another in their setters, so the order
 * of these assignments matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Swift;
using System.IO;
using PcAudioPlayer;
using System.Windows.Threading;
using System.Timers;
using System.Windows.Documents;
using ClassLibraryString;
using ClassLibraryDocToTxt;
using ClassSpellingHelper;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
namespace GALMENIX
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class MainWindowViewModel : ViewModelBase
    {
        #region Field    
        private int _sencount =  1;
        /// <summary>
        /// Target path of the audio export that delegatevoiceend performs while _bconvertmp3 is
        /// set.
        /// </summary>
        private string _saveFilePath =   "";
        /// <summary>
        /// Extension that picks the export format: .mp3 and .ogg are converted, and any other value
        /// gets the wav copied as it is.
        /// </summary>
        private string _extension = "";
        /// <summary>
        /// Null until first set, and the getter reads null as false. The constructor sets it to
        /// true, so the window starts on the library.
        /// </summary>
        private bool? _bIsVisibility4Lib = null;
        /// <summary>
        /// When true, the next delegatevoiceend writes the offline engine's wav output to
        /// _saveFilePath instead of moving to the next sentence, then clears itself.
        /// </summary>
        private bool _bconvertmp3 = false;
        /// <summary>
        /// Set while SpeakTypingEchoTxt speaks typed text. While it is set, delegatehighlight and
        /// delegatevoiceend ignore engine callbacks, so the reading position does not move.
        /// ChangeLength, Nextsentence and Lastsentence clear it.
        /// </summary>
        private bool _istypingecho = false;
        #endregion

        #region Propertise
        public DocumentListViewModel DocListVM { get; set; }
        public WebPanelViewModel WebVM { get; set; }
        public DXPDFViewModel DXPDFVM { get; set; }
        public DXRichEditorViewModel DXRichEditorVM { get; set; }
        public SpeakerListViewModel SpeakerVM { get; set; } 
        public DownloadingBarViewModel DownloadingVM { get; set; }
    
        #region Command
        public DelegateCommand ChangeLengthCommand { get; set; }
        public DelegateCommand StopCommand { get; set; }
        public DelegateCommand BackToLibCommand { get; set; }
        public DelegateCommand NowReadingCommand { get; set; }
        public DelegateCommand PauseCommand { get; set; }
        public DelegateCommand ResumeCommand{ get; set; }
        public DelegateCommand NextSentenceReadCommand { get; set; }
        public DelegateCommand LastSentenceReadCommand { get; set; }
   
        #endregion

        #region bool
        /// <summary>
        /// 获取或设置是否显示文档库
        /// </summary>
        public bool VisibilityForLib {
            get
            {
                return _bIsVisibility4Lib ?? false;
            }
            set
            {
                // Setting false leaves the library. If nothing is playing and the load dialog is
                // closed, GetBookMark then shows the saved position; while reading, the current
                // position is kept.
                _bIsVisibility4Lib = value;
                if (value == false && IsPlayShow && !IsPopLoadDocument)
                {
                    GetBookMark();
                }
                RaisePropertyChanged("VisibilityForLib");
            }
        }
        private bool _bIsDownloading = false;
        /// <summary>
        /// 获取或设置是否有下载文档
        /// </summary>
        public bool IsDownloading {
            get
            {
                return _bIsDownloading;
            }
            set
            {
                _bIsDownloading = value;
                RaisePropertyChanged("IsDownloading");
            }
        }
        private bool _bIsOCRing = false;
        /// <summary>
        /// 获取或设置是否有ocr转换
        /// </summary>
        public bool IsOCRing
        {
            get
            {
                return _bIsOCRing;
            }
            set
            {
            	_bIsOCRing = value;
            	RaisePropertyChanged("IsOCRing");
            }
        }
        private bool _bIsPlayShow = true;
        /// <summary>
        /// 获取或设置播放按钮是否可点击
        /// </summary>
        public bool IsPlayShow
        {
        	get 
        	{ 
        		return _bIsPlayShow; 
        	}
        	set
        	{
        	    _bIsPlayShow = value;
               // With the offline engine, pause is the inverse of play: showing play (stopped)
               // disables pause, and hiding it (reading) enables pause. The online path leaves
               // IsPause to IsLoading and to pausefunc and resumefunc.
               if(SpeakerVM.IsOfflineVoice)  IsPause = !value;
                // Showing play ends loading. Setting IsLoading false with play shown also forces
                // IsPause false through its setter.
                if (_bIsPlayShow)
                {
                    IsLoading = false;
                }

        	    // The editor toolbar can only be used while no reading is running.
        	    DXRichEditorVM.EnableToolBar = _bIsPlayShow;
        		RaisePropertyChanged("IsPlayShow");
        	}
        }
        private bool _bIsPause = false;
        /// <summary>
        /// 获取或设置暂停按钮是否可点击
        /// </summary>
        public bool IsPause
        {
        	get
        	{
        		return _bIsPause;
        	}
        	set
        	{
        		_bIsPause = value;
                // While reading, Resume is the opposite of Pause. During buffering both follow the
                // value, for example pausefunc setting false while not loading makes Resume true.
                // With play shown, the field is forced false whatever was assigned.
                if(!IsPlayShow) 
               		if(IsLoading) IsResume = value;
               		else IsResume = !value;
        		else
        		{
        			_bIsPause = false;
        			IsResume = false;
        		}
        		RaisePropertyChanged("IsPause");
        	}
        }
        private bool _bIsResume = false;
        /// <summary>
        /// 获取或设置继续按钮是否可点击
        /// </summary>
        public bool IsResume
        {
        	get
        	{
        		return _bIsResume;
        	}
        	set
        	{
        		_bIsResume = value;
        		RaisePropertyChanged("IsResume");
        	}
        }
        private bool _bIsLoading = false;
        /// <summary>
        /// 获取或设置是否正在加载
        /// </summary>
        public bool IsLoading
        {
        	get
        	{
        		return _bIsLoading;
        	}
        	set
        	{
        		_bIsLoading = value;
        		// Buffering disables pause, and through the IsPause setter it disables resume too.
        		// When buffering ends during reading, pause is enabled again; when play is shown,
        		// both stay off.
        		if(_bIsLoading) IsPause = false;
                else if (IsPlayShow)
                {
                    IsPause = false;
                }   
                else IsPause = true;
        		RaisePropertyChanged("IsLoading");
        	}
        }
        #endregion

        #region int
        /// <summary>
        /// Passed to every BeginSpeak and copied to NVoice.speed in ChangeLength. SpeedList offers
        /// the values 10 down to -10.
        /// </summary>
        private int _speed = 0;
        /// <summary>
        /// 获取或设置速度
        /// </summary>
        public int Speed
        {
        	set
        	{
        		_speed = value;
        		RaisePropertyChanged("Speed");
        	}
        	get
        	{
        		return _speed;
        	}
        }
        #endregion

        #region List<string>
        private List<string> _speedList = null;
        public List<string> SpeedList
        {
        	get
        	{
        		// Built on first read by initSpeedList.
        		if(_speedList ==null) initSpeedList();
        		return _speedList;
        	}
        }
        #endregion

        #region 对话框相关
        private bool _bIsShowReaderToolBar = true;
        public bool IsShowReaderToolBar
        {
        	get
        	{
        		return _bIsShowReaderToolBar;
        	}
        	set
        	{
        		_bIsShowReaderToolBar = value;
        		// One flag drives the toolbars of both viewers. Hiding them also closes the
        		// editor's font panel.
        		DXRichEditorVM.ShowToolBar = _bIsShowReaderToolBar;
        		DXPDFVM.ShowToolBar = _bIsShowReaderToolBar;
                if (!_bIsShowReaderToolBar)
                {
                   DXRichEditorVM.ShowFontPanel = false; 
                }
        		
        		RaisePropertyChanged("IsShowReaderToolBar");	
        	}
        }
        private bool _bIsPopSpeakerOpen = false;
        public bool IsPopSpeakerOpen
        {
        	get
        	{
        		return _bIsPopSpeakerOpen;
        	}
        	set
        	{
        		_bIsPopSpeakerOpen = value;
        		RaisePropertyChanged("IsPopSpeakerOpen");
        	}
        }
        private bool _bIsPopListenNow = false;
        public bool IsPopListenNow
        {
        	get
        	{
        		return _bIsPopListenNow;
        	}
        	set
        	{
        		_bIsPopListenNow = value;
        		RaisePropertyChanged("IsPopListenNow");
        	}
        }
        private bool _bIsPopLoadDocument = false;
        public bool IsPopLoadDocument
        {
        	get
        	{
        		return _bIsPopLoadDocument;
        	}
        	set
        	{
        		_bIsPopLoadDocument = value;
        		RaisePropertyChanged("IsPopLoadDocument");
        	}
        }
        private bool _bIsPopGetOCRPages = false;
		public bool IsPopGetOCRPages
		{
        	get
        	{
        		return _bIsPopGetOCRPages;
        	}
        	set
        	{
        		_bIsPopGetOCRPages = value;
        		RaisePropertyChanged("IsPopGetOCRPages");
        	}
        }
		private double _popScrimWidth = double.NaN;
		public double PopScrimWidth
		{
        	get
        	{
        		return _popScrimWidth;
        	}
        	set
        	{
        		_popScrimWidth = value;
        		RaisePropertyChanged("PopScrimWidth");
        	}
        }
		private double _popScrimHeight = double.NaN;
		public double PopScrimHeight
		{
        	get
        	{
        		return _popScrimHeight;
        	}
        	set
        	{
        		_popScrimHeight = value;
        		RaisePropertyChanged("PopScrimHeight");
        	}
        }
		private bool _bIsShowScrim = false;
		public bool IsShowScrim
		{
        	get
        	{
        		return _bIsShowScrim;
        	}
        	set
        	{
        		_bIsShowScrim = value;
        		RaisePropertyChanged("IsShowScrim");
        	}
		}
		private string _openOCRFilePath = "";
		public string OpenOCRFilePath
		{
        	get
        	{
        		return _openOCRFilePath;
        	}
        	set
        	{
        		_openOCRFilePath = value;
        		RaisePropertyChanged("OpenOCRFilePath");
        	}
		}
		private bool _bIsShowRename = false;
		public bool IsShowRename
		{
			get
			{
				return _bIsShowRename;
			}
			set
			{
				_bIsShowRename = value;
				RaisePropertyChanged("IsShowRename");
			}
		}
		
		private string _topBarTitle = "";
		public string TopBarTitle
		{
			get
			{
				return _topBarTitle;
			}
			set
			{
				_topBarTitle = value;
				RaisePropertyChanged("TopBarTitle");
			}
		}
		
		private bool _bIsNowReadingEnable = false;
		public bool IsNowReadingEnable
		{
			get
			{
				return _bIsNowReadingEnable;
			}
			set
			{
				_bIsNowReadingEnable = value;
				RaisePropertyChanged("IsNowReadingEnable");
			}
		}
		
		private bool _bIsWaiting = false;
		public bool IsWaiting
		{
			get
			{
				return _bIsWaiting;
			}
			set
			{
				_bIsWaiting = value;
				RaisePropertyChanged("IsWaiting");
			}
		}
		
		private double _speakerListHeight = double.NaN;
		public double SpeakerListHeight
		{
			get
			{
				return _speakerListHeight;
			}
			set
			{
				_speakerListHeight = value;
				RaisePropertyChanged("SpeakerListHeight");
			}
		}
		#endregion
        #endregion

        #region Methods
		/// <summary>
		/// Fills _speedList with 21 strings, "10" down to "-10" in steps of one, then resets Speed
		/// to 0, the middle entry.
		/// </summary>
		internal virtual void initSpeedList()
		{
			this._speedList = new List<string>();
			int i = 10;
			while(true)
			{
				if(!(i >= -10))
					break;
				this._speedList.Add(i.ToString());
				i -= 1;
			}
			this.Speed = 0;
		}
		#endregion Methods
        
        #region Fields
        private bool ismanulstop = false;
        /// <summary>
        /// Offline engine. newTTS replaces it and wires its end and highlight callbacks again.
        /// </summary>
        private ClsTTS Tvoice = null;
        /// <summary>
        /// Online player. Its four callbacks are wired once, in the constructor.
        /// </summary>
        private ClsOnline NVoice = null;
        /// <summary>
        /// Sentence index into nlp for the rich-text editor. It is saved as the bookmark with page
        /// 0.
        /// </summary>
        int sentenceIndex =0;
        /// <summary>
        /// Sentence index within page speakPDFPageNum. Every page turn resets it to 0, or to the
        /// last sentence when stepping back.
        /// </summary>
        int pdfSentenceIndex =0;
        /// <summary>
        /// Editor text that nlp was last built from. When FileContent differs, nlp is rebuilt
        /// before reading.
        /// </summary>
        string oldtxt = "";
        /// <summary>
        /// Sentence splitter for the text being read, either the editor content or one PDF page.
        /// m_pos and m_length describe the sentence last fetched by getDetectSentence, and the
        /// highlight code reads them.
        /// </summary>
        ClsTextPrePare nlp = null;
        private int indexMAX =0;
        /// <summary>
        /// 1-based page being read. DXPDFVM.FileContents is indexed by this number.
        /// </summary>
        private int speakPDFPageNum = 0;
        /// <summary>
        /// Set by a user jump until speech restarts. While it is set, delegatevoiceend returns
        /// early, so the stopped sentence does not move the index a second time.
        /// </summary>
        private bool isJumping = false;
        private int sd =0;
        private bool nflag=false;
        bool nextAct = false;
        /// <summary>
        /// Tick counter for actionTimer. actionVoice acts when it reaches 5.
        /// </summary>
        private int nActionNum =0;
        /// <summary>
        /// 100 ms timer. Each elapse re-arms it until the counter reaches 5, which delays the
        /// restart of online speech after a jump.
        /// </summary>
        private System.Timers.Timer actionTimer = new System.Timers.Timer(100);
        /// <summary>
        /// DispatcherTimer, so saveTimer runs on the UI thread after the editor saves a new file.
        /// </summary>
        private DispatcherTimer saveInputFileTimer = new DispatcherTimer();
        /// <summary>
        /// Sentence queued for the next spoken action by actionVoice or FindAndSpeakByPDFView.
        /// </summary>
        private string senActionSen = "";
        #endregion Fields
    
    
        #region Constructors
        /// <summary>
        /// Each child view model is created and subscribed before any setter runs, because setters
        /// such as IsPlayShow and IsShowReaderToolBar use DXRichEditorVM, DXPDFVM and SpeakerVM.
        /// </summary>
        public MainWindowViewModel():base()
        {
        	//init datacontext
            DocListVM = new DocumentListViewModel();
            DocListVM.PropertyChanged += doclistVM_propertyChanged;
            WebVM  = new WebPanelViewModel();
       		WebVM.PropertyChanged += WebVM_propertyChanged;
            DXRichEditorVM = new DXRichEditorViewModel();
            DXRichEditorVM.PropertyChanged += dxRichEditorVM_propertyChanged;
            DXRichEditorVM.DeleteDocumentEvent += Delete_DXRichEditorVM;
            DXPDFVM = new DXPDFViewModel();
            DXPDFVM.PrevOCREvent += PrevOCR_DXPDFVM;
            DXPDFVM.NextOCREvent += NextOCR_DXPDFVM;
            DXPDFVM.PropertyChanged += dxPDFVM_propertyChanged;
			SpeakerVM = new SpeakerListViewModel();
			SpeakerVM.PropertyChanged += SpeakerVM_propertyChanged;
			DownloadingVM = new DownloadingBarViewModel();
			// The setter calls GetBookMark only for false, so nothing is loaded here.
			VisibilityForLib = true;

			BackToLibCommand = new DelegateCommand(BackToLibrary);
			NowReadingCommand = new DelegateCommand(ToNowReading);
			
			ChangeLengthCommand = new DelegateCommand(ChangeLength);
			
			StopCommand = new DelegateCommand(StopVoice);
			PauseCommand = new DelegateCommand(PauseVoice);
			ResumeCommand = new DelegateCommand(ResumeVoice);
			NextSentenceReadCommand = new DelegateCommand(Nextsentence);
			LastSentenceReadCommand = new DelegateCommand(Lastsentence);

			newTTS();
            NVoice = new ClsOnline();
            // The online player reports back through these delegates: end of its sentence list,
            // buffering start and finish, and the index of the sentence it moves to.
            NVoice.PlayFinished = OnlineVoiceEnd;
            NVoice.BufferingStart = delegateneedwait;
            NVoice.BufferingFinish = delegatestartplay;
            NVoice.PlayWithIndex = delegatestartplayindex;

            actionTimer.Elapsed += actionVoice;
            // One-shot timer: each Elapsed needs Enabled set again, and actionVoice does this.
            actionTimer.AutoReset = false;
               
            // TimeSpan(1000) is 1000 ticks, a tenth of a millisecond, so saveTimer runs on an
            // early dispatcher pass once the timer starts.
            saveInputFileTimer.Interval = new TimeSpan(1000);
            saveInputFileTimer.Tick += saveTimer;
            
            InitTheme();
        }
        /// <summary>
        /// Replaces the first merged resource dictionary with a colour theme chosen by the Style
        /// setting. "2" gives Blue, "3" LightBlue, "4" Teal, and "1" or any other value BlueGray.
        /// The theme dictionary must therefore sit at index 0 of MergedDictionaries.
        /// </summary>
        internal virtual void InitTheme()
        {
        	string styleStr = SettingsRepository.sharedInstance.Style;
            if (styleStr != "1")
            {
                if (styleStr == "2")
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries[0].Source =new Uri("Model/Blue.xaml",UriKind.Relative);
                    return;
                }
                if (styleStr == "3")
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries[0].Source =new Uri("Model/LightBlue.xaml",UriKind.Relative);
                }
                else if (styleStr == "4")
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries[0].Source =new Uri("Model/Teal.xaml",UriKind.Relative);
                }
                else
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries[0].Source =new Uri("Model/BlueGray.xaml",UriKind.Relative);
                }
            }
            else
            {
                System.Windows.Application.Current.Resources.MergedDictionaries[0].Source =new Uri("Model/BlueGray.xaml",UriKind.Relative);
            }
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Drops any old engine and builds a new one. delegatevoiceend receives end of speech and
        /// delegatehighlight receives word positions.
        /// </summary>
        internal virtual void newTTS()
        {
        	Tvoice = null;
       		Tvoice = new ClsTTS();
            Tvoice.VoiceEnd = delegatevoiceend;
            Tvoice.VoiceHighLight = delegatehighlight;
        }
        /// <summary>
        /// Jump step chosen by sentence count: up to 5 sentences steps 1, 6 to 15 steps 3, and more
        /// steps 5. For example, 10 sentences gives 3 and 40 gives 5.
        /// </summary>
        internal virtual int getSenCount(int count)
		{
			if(count > 5) if(count > 5 && count <= 15) return 3; else return 5; else return 1;
		}
        
        #region ViewModel
        /// <summary>
        /// Stops reading, hides the editor's assist list and returns to the library. If the editor
        /// text was modified, it is first flagged with NeedSave. Every branch ends on the library.
        /// </summary>
        internal virtual void BackToLibrary(object obj)
        {
            StopVoice(obj);
            if (DXRichEditorVM.IsVisibility)
            {
                MainWindow mw = (MainWindow) System.Windows.Application.Current.MainWindow;
                mw.dxRichView.AssistListBox.Visibility = Visibility.Collapsed;
                if (DXRichEditorVM.TextModified)
                {
                    DXRichEditorVM.NeedSave = true;
                    VisibilityForLib = true;
                }
                else VisibilityForLib = true;
            }
            else VisibilityForLib = true;
        }
        
        /// <summary>
        /// Leaves the library only when one of the viewers is showing. Setting VisibilityForLib
        /// false may reload the bookmark.
        /// </summary>
        internal virtual void ToNowReading(object obj)
        {
			if(DXPDFVM.IsVisibility || DXRichEditorVM.IsVisibility)
			{
				VisibilityForLib = false;
			}
        }
        
        
        /// <summary>
        /// A SaveFilePath change reports a file just saved from the editor. The file is registered
        /// in the repository and the list under its name without extension, and saveInputFileTimer
        /// then opens list entry 0 in the editor. An empty path is ignored.
        /// </summary>
        internal virtual void dxRichEditorVM_propertyChanged(object sender,PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SaveFilePath")
            {
                DXRichEditorViewModel vm = (DXRichEditorViewModel) sender;
                if(vm.SaveFilePath == "")
                	return;
                String place = vm.SaveFilePath;
                FileInfo fileInfo = new FileInfo(place);
            	String filename = fileInfo.Name ;
            	String ext = fileInfo.Extension;
            	// Removes the extension text from the name, so "notes.txt" becomes "notes".
            	filename = filename.Replace(ext,"");
            
                Document doc = Document.CreateDocument(place,filename,"");
           
                DocumentRepository.sharedInstance.AddDocument(doc.Path,doc.Name);
                
                DocListVM.AddDocumentVM(doc);
               
                saveInputFileTimer.Start();
	           
            }
            
            else if(e.PropertyName == "IsVisibility")
            {
                // Now Reading stays enabled while either viewer is visible.
                // dxPDFVM_propertyChanged applies the same rule.
                if(DXRichEditorVM.IsVisibility)
                    IsNowReadingEnable = true;
                else if(DXPDFVM.IsVisibility)
                    IsNowReadingEnable = true;
                else
                    IsNowReadingEnable = false;
            }
            
        }
   
        /// <summary>
        /// Handles a new OpenDocumentPath from the list. The value NRDELETE stops reading and hides
        /// both viewers with their indexes reset. An existing .pdf goes to the PDF viewer and
        /// anything else to the editor. Reading stops and the index resets only when the path
        /// differs from the one already loaded, so reopening the same document keeps its position.
        /// A path no longer on disk shows a message and removes its first matching entry from the
        /// repository and the list.
        /// </summary>
        internal virtual void doclistVM_propertyChanged(object sender,PropertyChangedEventArgs e)
        {
        	if (e.PropertyName == "OpenDocumentPath")
        	{
        		DocumentListViewModel vm = (DocumentListViewModel) sender;
        		if(vm.OpenDocumentPath=="NRDELETE"){
        			StopCommand.Execute(null);
        			sentenceIndex =0;
        			pdfSentenceIndex =0;
        			DXRichEditorVM.IsVisibility=false;
        			DXPDFVM.IsVisibility=false;
        			return;
        		}
        		MainWindow mw = (MainWindow) System.Windows.Application.Current.MainWindow;
				FileInfo fileInfo = new FileInfo(vm.OpenDocumentPath);
				if (File.Exists(vm.OpenDocumentPath)) {
					if (fileInfo.Extension.lowercaseString() == ".pdf") {
						if (vm.OpenDocumentPath != DXPDFVM.OpenFilePath) {
							DXPDFVM.OpenFilePath = vm.OpenDocumentPath;
							StopCommand.Execute(null);
							pdfSentenceIndex = 0;
						}
						DXPDFVM.IsOCRVisibility = false;
						DXPDFVM.IsVisibility = true;
						DXRichEditorVM.IsVisibility = false;
					} else {
						if (vm.OpenDocumentPath != DXRichEditorVM.OpenFilePath) {
							DXRichEditorVM.OpenFilePath = vm.OpenDocumentPath;
							StopCommand.Execute(null);
                            // The editor resumes from the sentence saved for this file. The PDF
                            // index restarts at 0, and GetBookMark later restores the saved page
                            // and sentence.
                            sentenceIndex = DocumentRepository.sharedInstance.getcurrentSentence(DXRichEditorVM.OpenFilePath);
						}
						DXRichEditorVM.IsVisibility = true;
						DXPDFVM.IsVisibility = false;
                    }
					// A PDF's open error is checked after the viewer was given the path (the flag
					// stays set from a failed PDF until the next PDF opens). Unless the
					// OCR view is showing, the entry of the file that failed (the file stays on
					// disk) is removed from both the view and the repository.
					if (DXPDFVM.IsOpenError && DXPDFVM.IsVisibility) {
						VisibilityForLib = true;
						DXPDFVM.OpenFilePath = "";
						DocumentViewModel lastdoc = DocListVM.ViewModels.OfType<DocumentViewModel>().FirstOrDefault(d => d.DocumentPath == vm.OpenDocumentPath);
						if (!DXPDFVM.IsOCRVisibility && lastdoc != null) {
							DocListVM.ViewModels.Remove(lastdoc);
                            DocumentRepository.sharedInstance.RemoveDocument(lastdoc.DocumentPath, lastdoc.DocumentName);
						}
					} else VisibilityForLib = false;
					// Web documents take their title from the selected list entry, or from entry 0
					// when nothing is selected. Other files use the file name without extension.
					if (fileInfo.Extension == ".html") {
						int iindex = mw.ucDocList.docList.SelectedIndex;
						if (iindex == -1) iindex = 0;
						DocumentViewModel selectDoc = (DocumentViewModel) vm.ViewModels[iindex];
						TopBarTitle = selectDoc.DocumentName;
					} else TopBarTitle = Path.GetFileNameWithoutExtension(fileInfo.Name);
				} else {
					foreach (var item in vm.ViewModels) {
						if (item is DocumentViewModel) {
							DocumentViewModel doc = (DocumentViewModel) item;
							if (doc.DocumentPath == vm.OpenDocumentPath) {
								mw.ShowConfirmWindow("", "The document does not exist.", "", true);
                                DocumentRepository.sharedInstance.RemoveDocument(doc.DocumentPath, doc.DocumentName);
								DocListVM.ViewModels.Remove(doc);
								break;
							}
						}
					}
				}
			}
		}
        /// <summary>
        /// A downloaded web page is registered, added to the list, selected at index 0 and opened
        /// through that entry's command. IsListenNow is cleared before the null check. The second
        /// branch copies IsListenNow into IsPopListenNow.
        /// </summary>
        internal virtual void WebVM_propertyChanged(object sender,PropertyChangedEventArgs e)
        {
        	if(e.PropertyName == "WebPageDocument")
        	{
        		WebPanelViewModel vm = (WebPanelViewModel)sender;
        		vm.IsListenNow = false;
        		if(vm.WebPageDocument == null)
        			return;

                DocumentRepository.sharedInstance.AddDocument(vm.WebPageDocument.Path, vm.WebPageDocument.Name);
                DocListVM.AddDocumentVM(vm.WebPageDocument);
        		
        		int count = DocListVM.ViewModels.Count;
        		if(count > 0)
            	{
            	    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
        			mw.ucDocList.docList.SelectedIndex = 0;
            	}
				// Opens whatever entry is at index 0 of the list.
				DocumentViewModel doc = (DocumentViewModel) DocListVM.ViewModels[0];
                doc.OpenDocumentCommand.Execute(null);   
        	}
        	else if(e.PropertyName == "IsListenNow")
        	{
        	    WebPanelViewModel vm = (WebPanelViewModel) sender;
                if (vm.IsListenNow) IsPopListenNow = true;
                else IsPopListenNow = false;
        	}
        }
        
        /// 处理DXPDFView ViewModel属性变化
        internal virtual void dxPDFVM_propertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // On an open error, shows the corrupt-file message (the same text with or without the
            // OCR view) and returns to the library. It clears the path, so the next open of the
            // same file differs from OpenFilePath and is loaded again.
            if (e.PropertyName == "IsOpenError")
            {
                DXPDFViewModel vm = (DXPDFViewModel) sender;
                MainWindow mw = (MainWindow) System.Windows.Application.Current.MainWindow;
                if (vm.IsOpenError)
                {
                    if (vm.IsOCRVisibility)	mw.ShowConfirmWindow("", "Sorry, the file is corrupted, please try it again.","",true);
                    else mw.ShowConfirmWindow("", "Sorry, the file is corrupted, please try it again.", "",true);
                    DXPDFVM.OpenFilePath = "";
                    VisibilityForLib = true;
                }
            }
            else if (e.PropertyName == "IsVisibility")
            {
                if(DXPDFVM.IsVisibility)
                    IsNowReadingEnable = true;
                else if(DXRichEditorVM.IsVisibility)
                    IsNowReadingEnable = true;
                else
                    IsNowReadingEnable = false;
            }
        }
        
        
        /// <summary>
        /// Copies the speaker list's ListBoxHeight into SpeakerListHeight whenever the list reports
        /// ListHeight.
        /// </summary>
        internal virtual void SpeakerVM_propertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "ListHeight")
			{
				SpeakerListViewModel vm = (SpeakerListViewModel)sender;
				SpeakerListHeight = vm.ListBoxHeight;
			}
		}
		public virtual void SpeakerConfirmVM(object sender, MyEventArgs e)
		{
			StopVoice(sender);//停止朗读
		}
		public virtual void PrevOCR_DXPDFVM(object sender,MyEventArgs e)
		{

		}
		public virtual void NextOCR_DXPDFVM(object sender, MyEventArgs e)
		{

		}
		/// <summary>
		/// Shows the scrim together with the rename panel.
		/// </summary>
		public virtual void AddFolderVM(object sender, MyEventArgs e)
		{
			IsShowScrim = true;
			IsShowRename = true;
		}
		/// <summary>
		/// Deletes the list entry whose path matches the document open in the editor (first match
		/// only) and passes the event args on.
		/// </summary>
		public virtual void Delete_DXRichEditorVM(object sender, MyEventArgs e)
		{
            foreach( var item in DocListVM.ViewModels)
            {
                if (item is DocumentViewModel)
                {
                    DocumentViewModel vm = (DocumentViewModel) item;
                    if (vm.DocumentPath == DocListVM.OpenDocumentPath)
                    {
                        DocListVM.DeleteDocumentVM(vm, e);
                        //如果当前不在阅图模式，跳转到文档库标签
                        if(!DXRichEditorVM.IsVisibility) VisibilityForLib = true;
                        break;
                    }
               }     
           }
		}
		#endregion
        
        #region delegateset
        /// <summary>
        /// Online buffering start and finish map to IsLoading, whose setter updates the pause and
        /// resume buttons.
        /// </summary>
        internal virtual void delegateneedwait()
        {
        	IsLoading = true;
        }
        internal virtual void delegatestartplay()
        {
        	IsLoading = false;
        }
        /// <summary>
        /// Converts an engine offset, relative to the current sentence, into an editor position.
        /// nlp.m_pos is the sentence start in the plain text, and each ImgPosList entry below the
        /// running position adds one. Example: m_pos 100, startpos 5, entries 20 and 150. 20 is
        /// below 105, so startpos becomes 6; 150 is not, so StartPos is 106. Typing echo and the
        /// PDF viewer get no highlight.
        /// </summary>
        internal virtual void delegatehighlight(int startpos,int length)
    	{
            if (_istypingecho) return;
    		if(DXRichEditorVM.IsVisibility)
        	{
        		int imgnum = DXRichEditorVM.ImgPosList.Count;
    			if(imgnum != 0)
    			{
    				for(int i =0; i < imgnum; i ++)
    				{
    					if(DXRichEditorVM.ImgPosList[i]>=nlp.m_pos+startpos)
    					{
    						continue;
    					}
    					else
    					{
    						++ startpos;
    					}
    				}
    			}
        		DXRichEditorVM.StartPos = nlp.m_pos + startpos;
            	DXRichEditorVM.Length = length;
    		}
    		
    	}
    	#endregion
    	
 		#region function
        internal virtual void StopVoice(object obj)
        {
        	// The jump timer and its counter are reset first, so a pending actionVoice cannot
        	// restart speech after the stop.
        	nActionNum = 0;
            actionTimer.Enabled = false;
            IsPlayShow = true;
            IsPause = false;
            IsResume = false;
            IsLoading = false;
            // Both engines are stopped whichever one is in use, with DoEvents pumping pending
            // messages between the two calls.
            Tvoice.Stop();
            Application.DoEvents();
            NVoice.Stop();
            if(DXRichEditorVM.IsVisibility)
            {
            	// A colour length and length of zero remove the sentence and word highlight in the
            	// editor.
            	DXRichEditorVM.ColorLength = 0;
            	DXRichEditorVM.Length = 0;
            }
        }
        /// <summary>
        /// Offline pausing completes through the VoicePause callback set here. Online pausing is
        /// immediate, so pausefunc is called directly. pausefunc sets IsPause false, which enables
        /// Resume while reading.
        /// </summary>
        internal virtual void PauseVoice(object obj)
        {
            if(SpeakerVM.IsOfflineVoice)
            {
                Tvoice.VoicePause = pausefunc;
            	Tvoice.Pause();
            }
            else
            {	
            	NVoice.Pause();
            	pausefunc();
            }        	
        }
		internal virtual void pausefunc()
		{
			IsPause = false;
		}
		/// <summary>
		/// Works like PauseVoice in reverse. resumefunc sets IsPause true, which enables pause and
		/// disables resume while reading.
		/// </summary>
		internal virtual void ResumeVoice(object obj)
		{
			if(SpeakerVM.IsOfflineVoice)
			{
				Tvoice.VoiceResume = resumefunc;
                Tvoice.Resume();
			}
			else
			{	
				NVoice.Play();
				resumefunc();
			}
		}
		internal virtual void resumefunc()
		{
			IsPause = true;
		}
        
        /// <summary>
        /// Returns the first sentence whose end (sentencepos minus sentencechr) lies after pos, that
        /// is the sentence holding pos. Returns 0 when no sentence qualifies, so a cursor past the
        /// last sentence reads from the first sentence.
        /// </summary>
        internal virtual int getposindex(int pos)
        {
            for (int i = 0; i < nlp.sentencepos.Count; i++)
            {
                if (pos < nlp.sentencepos[i] - nlp.sentencechr[i])
                {
                    return i;
                }
            }
            return 0;
        }
     
        /// <summary>
        /// isJumping marks a user jump. Both engines are stopped first so the old sentence does not
        /// keep playing. An empty sentence means the end of the text, so the highlight is cleared
        /// and play is shown again.
        /// </summary>
        internal virtual void HighLightAndSpeakByRichEditor()
		{
			string sentence = nlp.getDetectSentence(sentenceIndex);				
			if(isJumping)
			{
				Tvoice.Stop();
                Application.DoEvents();
				NVoice.Stop();
                Application.DoEvents();
			}
			// m_pos and m_length belong to the sentence fetched above.
			int dpos = nlp.m_pos;
            int dlen = nlp.m_length;
              
            if (sentence == "")
            {
                DXRichEditorVM.ColorLength = 0;
           		DXRichEditorVM.Length = 0;
           		senActionSen = sentence;
                nActionNum = 0;
                actionTimer.Enabled = false;
                IsPlayShow = true;
                return;
            }
            
            // The whole sentence is coloured. Length 0 clears the word highlight until
            // delegatehighlight reports a position.
            DXRichEditorVM.StartColorPos = dpos;
            DXRichEditorVM.ColorLength = dlen;
            DXRichEditorVM.Length =0;

            // For a jump, the online path waits for actionVoice to start speaking, while the
            // offline path speaks at once and clears isJumping here.
            if (isJumping)
            {
                senActionSen = sentence;
                if (!SpeakerVM.IsOfflineVoice)
                {
                    nActionNum = 0;
                    actionTimer.Enabled = true;
                }
                else
                {
                    Tvoice.BeginSpeak(senActionSen, SpeakerVM.SpeakerIndex, Speed);
                    Application.DoEvents();
                    IsPause = true;
                    isJumping = false;
                }
                
            }
            else
            {
                if (SpeakerVM.IsOfflineVoice) 
                {
                    Tvoice.BeginSpeak(sentence, SpeakerVM.SpeakerIndex, Speed);
                    Application.DoEvents();
                    // IsPause true marks reading in progress, so the pause button is enabled.
                    IsPause = true;
                }
                else
                {	
                	
                   	// Index 0 hands the whole sentence list to the online player. Any other index
                   	// loads the list first and then starts from sentenceIndex.
                   	if(sentenceIndex == 0)
                    	NVoice.PlayWithSentences(nlp.sentences);
                   	else
                   	{
                   		NVoice.sentences = nlp.sentences;
                   		NVoice.PlayTwoOnlineSentence(sentenceIndex);	
                   	} 
                }          
            }
            
      }

    	          
    	
        /// <summary>
        /// Restores the reading position saved for the open document without speaking. In the
        /// editor, it splits the content again and colours the saved sentence with the caret at its
        /// start. For a PDF, the saved page is clamped to 1 through AllPages (a saved 0, or 12 in a
        /// 10-page file, becomes 1), then shown, and its saved sentence goes to the viewer's find;
        /// an empty page skips the find. Any exception ends the method with the state set so far.
        /// </summary>
        public virtual void GetBookMark()
        {
            try
            {
                string text = "";
                if (DXRichEditorVM.IsVisibility)
                {
                    text = "";
                    text = DXRichEditorVM.FileContent;
                    nlp = new ClsTextPrePare(text);
                    int bookmark = DocumentRepository.sharedInstance.getcurrentSentence(DXRichEditorVM.OpenFilePath);
                    
                    string str = nlp.getDetectSentence(bookmark);
                    
                    DXRichEditorVM.StartColorPos = nlp.m_pos;
                    DXRichEditorVM.ColorLength = nlp.m_length;
                    DXRichEditorVM.StartPos = nlp.m_pos;
                    DXRichEditorVM.Length = 0;
                }
                else
                {
                    text = "";
                    int splitnum = DocumentRepository.sharedInstance.getcurrentPage(DXPDFVM.OpenFilePath);
                    if (splitnum > DXPDFVM.AllPages || splitnum < 1) splitnum = 1;
                    MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                    DXPDFVM.CurPage = splitnum;
                    Application.DoEvents();
                    speakPDFPageNum = splitnum;
                    int bookmark = DocumentRepository.sharedInstance.getcurrentSentence(DXPDFVM.OpenFilePath);
                    pdfSentenceIndex = bookmark;
                    text = DXPDFVM.FileContents[speakPDFPageNum];
                    if (text != "")
                    {
                        // Removing a hyphen followed by a line break joins words split across
                        // lines before splitting into sentences; every PDF path does the same.
                        nlp = new ClsTextPrePare(text.Replace("-\r\n", ""));
                        
                        string str = nlp.getDetectSentence(bookmark);
                        DXPDFVM.FindContent = str;
                    }
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Starts reading from the current position. For the online player, the speaker (0 when
        /// toInt gives null) and Speed are copied first. In the editor, the text is split again and
        /// the sentence holding the caret becomes sentenceIndex; oldtxt records the text that was
        /// split. For a PDF, a page other than the last one read restarts at sentence 0, and an
        /// empty first sentence shows play again and returns.
        /// </summary>
        internal virtual void ChangeLength(object obj)
        {
            _istypingecho = false;
        	if(!SpeakerVM.IsOfflineVoice)
            {
            	NVoice.speaker = SettingsRepository.sharedInstance.OnLinekey.toInt() ?? 0;
            	NVoice.speed = Speed;
            }
            // Hiding play before speaking also enables pause for the offline engine and disables
            // the editor toolbar.
            IsPlayShow = false;
            
            if (DXRichEditorVM.IsVisibility)
            {
                string text = "";
                text = DXRichEditorVM.FileContent;

                if (text == oldtxt)
                {
                    nlp = new ClsTextPrePare(text);
                    sentenceIndex = getposindex(DXRichEditorVM.CursorPos);

                    HighLightAndSpeakByRichEditor();
                }
                else
                {
                    oldtxt = text;
                    nlp = new ClsTextPrePare(text);
                    sentenceIndex = getposindex(DXRichEditorVM.CursorPos);

                    HighLightAndSpeakByRichEditor();
                }   
            }
            else
            {
                string text = "";
                // Changing page by hand between reads drops the sentence index kept for the old
                // page.
                if (speakPDFPageNum != DXPDFVM.CurPage) pdfSentenceIndex = 0;
                speakPDFPageNum = DXPDFVM.CurPage;
                text = DXPDFVM.FileContents[speakPDFPageNum];
                nlp = new ClsTextPrePare(text.Replace("-\r\n", ""));

                string str = nlp.getDetectSentence(pdfSentenceIndex);
                if (str == "")
                {
                    IsPlayShow = true;
                    return;
                }
                DXPDFVM.FindContent = str;

                // Offline speaks one sentence and continues through delegatevoiceend. Online gets
                // the whole page's sentence list and reports progress through
                // delegatestartplayindex.
                if (SpeakerVM.IsOfflineVoice)
                {
                    Tvoice.BeginSpeak(str, SpeakerVM.SpeakerIndex, Speed);
                }
                else
                {
                	NVoice.PlayWithSentences(nlp.sentences);
                }
            }
            // Runs in both branches, so after an editor read it sets the PDF viewer back to the
            // last page read.
            DXPDFVM.CurPage = speakPDFPageNum;
        }

        /// <summary>
        /// Offline end-of-speech callback. It saves the bookmark first (page 0 for the editor). It
        /// then returns during a jump, or finishes a pending audio export, or stops when isAuto is
        /// true after storing it in ismanulstop. Otherwise it reads the next sentence: in the
        /// editor by raising sentenceIndex, in a PDF by the next sentence or the next page.
        /// </summary>
        internal virtual void delegatevoiceend(bool isAuto)
        {
            if (_istypingecho) return;
            if (DXRichEditorVM.IsVisibility)
            {
                DocumentRepository.sharedInstance.saveBookMark(DXRichEditorVM.OpenFilePath, 0, sentenceIndex);
            }
            else
            {
                DocumentRepository.sharedInstance.saveBookMark(DXPDFVM.OpenFilePath, speakPDFPageNum, pdfSentenceIndex);
            }

            // The jump stopped the engine on purpose, and the jump code restarts speech itself.
            if (isJumping) return;
            
            // Saving to an audio file: the offline engine wrote wavtmp.wav beside the executable.
            // .mp3 and .ogg are converted, and .ogg goes through sox.exe from the sox folder. Any
            // other extension gets the raw wav copied, replacing a file of that name as the
            // converters do.
            if (_bconvertmp3)
            {
                if(_extension.ToLower()==".mp3") NaAudioConvert.ConvertWavStreamToMp3File(Application.StartupPath + "\\wavtmp.wav", _saveFilePath);
                else if(_extension.ToLower()==".ogg") NaAudioConvert.AudioToOgg(Application.StartupPath+"\\sox\\sox.exe",Application.StartupPath +"\\wavtmp.wav" ,_saveFilePath);
                else  File.Copy(Application.StartupPath + "\\wavtmp.wav",_saveFilePath, true);;
                _bconvertmp3 = false;
                System.Windows.MessageBox.Show("Audio Completed!");
                return;
            }
            
		    Application.DoEvents();

            ismanulstop = isAuto;

            // isAuto true ends the chain here, leaving the position saved above.
            if (isAuto) return;

            string text;
			if(DXRichEditorVM.IsVisibility)
            {
	            text  = "";
	            text = DXRichEditorVM.FileContent;
	            // The index moves before a possible new split, so after an edit the next index
	            // applies to the new text.
	            ++sentenceIndex;
	            if(text == oldtxt)
	            {
	                HighLightAndSpeakByRichEditor();
                	Application.DoEvents();
	            }
	            else
	            {
	            	oldtxt = text;
	                nlp = new ClsTextPrePare(text );
                    
	                HighLightAndSpeakByRichEditor();
                	Application.DoEvents();
	            }   
			}
			else
			{
				text  = "";
				// Past the last sentence of a page, reading moves to the next page at sentence 0.
				// On the last page it stops and resets pdfSentenceIndex.
				++pdfSentenceIndex;
	            string str = nlp.getDetectSentence(pdfSentenceIndex);
	            if(str == "")
	            {
	            	// AllPages is the 1-based last page, so equality means the document is
	            	// finished.
	            	if(speakPDFPageNum==DXPDFVM.AllPages)
	            	{
	            		pdfSentenceIndex = 0;
                    	IsPlayShow = true;
	            		return;
	            	}
	            	speakPDFPageNum ++;
	            	DXPDFVM.CurPage = speakPDFPageNum;
                	Application.DoEvents();
	            	pdfSentenceIndex = 0;
	            	text = DXPDFVM.FileContents[speakPDFPageNum];
	           		nlp = new ClsTextPrePare(text.Replace("-\r\n",""));
	           		str = nlp.getDetectSentence(pdfSentenceIndex);
				}
	            Application.DoEvents();
	            senActionSen = str;
                FindAndSpeakByPDFView();
			}
      	}
        /// <summary>
        /// Online callback carrying the index of the current sentence. The index is stored in
        /// sentenceIndex. In the editor that sentence is coloured. In a PDF it is fetched for the
        /// find box; an empty one turns to the next page, or stops after the last page.
        /// </summary>
        internal virtual void delegatestartplayindex(short index)
        {
            sentenceIndex = index;
            string text;
            if (DXRichEditorVM.IsVisibility)
            {
                text = "";
                text = DXRichEditorVM.FileContent;

                string str = nlp.getDetectSentence(index);
                int dpos = nlp.m_pos;
                int dlen =nlp.m_length;
            
                DXRichEditorVM.StartColorPos = dpos;
                DXRichEditorVM.ColorLength = dlen;
            }
            else
            {
                text = "";
                string str = nlp.getDetectSentence(index);

                if (str == "")
                {
                    if (speakPDFPageNum == DXPDFVM.AllPages)
                    {
                        IsPlayShow = true;
                        pdfSentenceIndex = 0;
                        return;
                    }
                    speakPDFPageNum++;
                    DXPDFVM.CurPage = speakPDFPageNum;
                    Application.DoEvents();
                    pdfSentenceIndex = 0;
                    text = DXPDFVM.FileContents[speakPDFPageNum];
                    nlp = new ClsTextPrePare(text.Replace("-\r\n", ""));
                    str = nlp.getDetectSentence(pdfSentenceIndex);
                }
                DXPDFVM.FindContent = str;
            }
        }
        /// <summary>
        /// Speaks any typed text with the offline engine. _istypingecho is set first, so the
        /// resulting highlight and end callbacks leave the reading position alone.
        /// </summary>
        public virtual void SpeakTypingEchoTxt(string txt)
        {
            _istypingecho = true;
            Tvoice.Stop();
            Application.DoEvents();
            Tvoice.BeginSpeak(txt, SpeakerVM.SpeakerIndex, Speed);
        }

        /// <summary>
        /// The online player finished its sentence list. The editor ends with the highlight cleared
        /// and play shown. A PDF turns to the next page and plays all its sentences, or stops with
        /// the index reset after the last page.
        /// </summary>
        internal virtual void OnlineVoiceEnd()
        {
            if (DXRichEditorVM.IsVisibility)
            {
                DXRichEditorVM.StartColorPos = nlp.m_pos;
                DXRichEditorVM.ColorLength = 0;
                IsPlayShow = true;
            }
            else
            {
                if(speakPDFPageNum==DXPDFVM.AllPages)
            	{
            		pdfSentenceIndex = 0;
                    IsPlayShow = true;
            		return;
            	}
            	speakPDFPageNum ++;
            	DXPDFVM.CurPage = speakPDFPageNum;
                Application.DoEvents();
            	pdfSentenceIndex = 0;
                string text = DXPDFVM.FileContents[speakPDFPageNum];
           		nlp = new ClsTextPrePare(text.Replace("-\r\n",""));
           		string str = nlp.getDetectSentence(pdfSentenceIndex);
                DXPDFVM.FindContent = str;
           		NVoice.PlayWithSentences(nlp.sentences);
           		IsPlayShow = false;
            }
        }

        /// <summary>
        /// Jumps forward getSenCount sentences after stopping both engines. The step uses the
        /// sentence count of the current nlp, taken before any new split. The editor index is
        /// clamped to the last sentence.
        /// </summary>
        internal virtual void Nextsentence(object obj)
        {
            _istypingecho = false;
            isJumping = true;
            Tvoice.Stop();
            NVoice.Stop();
            Application.DoEvents();
        	string text;
			if(DXRichEditorVM.IsVisibility)
            {
	            text = "";
	            text = DXRichEditorVM.FileContent;
                sentenceIndex += (getSenCount(nlp.sentences.Count));
	            if (sentenceIndex > nlp.sentences.Count - 1) sentenceIndex = nlp.sentences.Count - 1;
	            
	            if(text == oldtxt)
	            {
                	Application.DoEvents();
	                HighLightAndSpeakByRichEditor();
	            }
	            else
	            {
	            	oldtxt = text;
	                nlp = new ClsTextPrePare(text);
                	Application.DoEvents();
	                HighLightAndSpeakByRichEditor();
                	Application.DoEvents();
	            }   
                Application.DoEvents();
			}  
			else
			{
				text = "";
                // Going past the end moves to sentence 0 of the next page, or clamps to the last
                // sentence on the last page. Example with 20 sentences: the step is 5, so index 17
                // becomes 22, which is clamped to 19.
                pdfSentenceIndex += (getSenCount(nlp.sentences.Count));
	            
	            string str;
	            
	            if(pdfSentenceIndex > nlp.sentences.Count-1)
	            {
	            	if(speakPDFPageNum == DXPDFVM.AllPages)
					{
						pdfSentenceIndex = nlp.sentences.Count-1;
					}
					else
					{
						speakPDFPageNum ++;
	            		DXPDFVM.CurPage = speakPDFPageNum;
                    	Application.DoEvents();
						pdfSentenceIndex = 0;
		            	text = DXPDFVM.FileContents[speakPDFPageNum];
		            	nlp = new ClsTextPrePare(text.Replace("-\r\n",""));
					}
				}
        		str = nlp.getDetectSentence(pdfSentenceIndex);
				// An empty sentence turns one more page, or stops at the end. The online player is
				// given the new page's sentences so later index reports match them.
				if (str == "")
				{
					if (speakPDFPageNum == DXPDFVM.AllPages)
					{
						IsPlayShow = true;
						pdfSentenceIndex = 0;
						return;
					}
					speakPDFPageNum++;
					DXPDFVM.CurPage = speakPDFPageNum;
					Application.DoEvents();
					pdfSentenceIndex = 0;
					text = DXPDFVM.FileContents[speakPDFPageNum];
					nlp = new ClsTextPrePare(text.Replace("-\r\n", ""));
            		str = nlp.getDetectSentence(pdfSentenceIndex);
					if (!SpeakerVM.IsOfflineVoice)
						NVoice.sentences = nlp.sentences;
				}
                senActionSen = str;
                FindAndSpeakByPDFView();
			}

        }
        
        /// <summary>
        /// Jumps back getSenCount sentences, stopping only the engine in use. The editor index
        /// never goes below 0.
        /// </summary>
        internal virtual void Lastsentence(object obj)
        {
            _istypingecho = false;
            isJumping = true;
        	if(SpeakerVM.IsOfflineVoice)
        		Tvoice.Stop();
        	else
        		NVoice.Stop();
            Application.DoEvents();
        	string text;
			if(DXRichEditorVM.IsVisibility)
            {
	            text = "";
	            text = DXRichEditorVM.FileContent;
                sentenceIndex -= (getSenCount(nlp.sentences.Count));
	            if(sentenceIndex<0) sentenceIndex = 0;
	            
	            if (text == oldtxt)
                {
	                HighLightAndSpeakByRichEditor();
                }
	            else
	            {
	            	oldtxt = text;
	                nlp = new ClsTextPrePare(text);
	                HighLightAndSpeakByRichEditor();
	            }
                Application.DoEvents();
	            isJumping = false;
			}  
			else
			{
				text = "";
                pdfSentenceIndex -= (getSenCount(nlp.sentences.Count));
				
				// Going below 0 moves to the last sentence of the previous page (sentencelength
				// minus 1), so stepping back continues backward. On page 1 it stays at sentence 0.
				if(pdfSentenceIndex < 0)
	            {
	            	if(speakPDFPageNum == 1)
					{
						pdfSentenceIndex = 0;
					}
					else
					{
						speakPDFPageNum --;
			            DXPDFVM.CurPage = speakPDFPageNum;
                    	Application.DoEvents();
		            	text = DXPDFVM.FileContents[speakPDFPageNum];
		            	nlp = new ClsTextPrePare(text.Replace("-\r\n",""));
		            	pdfSentenceIndex = nlp.sentencelength-1;
					}
				}
        		
	            string str = nlp.getDetectSentence(pdfSentenceIndex);
				// An empty sentence steps back one more page, or stops with play shown on page 1.
				if (str == "")
				{
					if (speakPDFPageNum == 1)
					{
						IsPlayShow = true;
						pdfSentenceIndex = 0;
						return;
					}
					speakPDFPageNum--;
					DXPDFVM.CurPage = speakPDFPageNum;
					Application.DoEvents();
					text = DXPDFVM.FileContents[speakPDFPageNum];
					nlp = new ClsTextPrePare(text.Replace("-\r\n", ""));
					pdfSentenceIndex = nlp.sentencelength - 1;
					str = nlp.getDetectSentence(pdfSentenceIndex);
					if (!SpeakerVM.IsOfflineVoice)
						NVoice.sentences = nlp.sentences;
				}
                senActionSen = str;
                FindAndSpeakByPDFView();
			}
        }
        /// <summary>
        /// 朗读senActionSen
        /// </summary>
        internal virtual void FindAndSpeakByPDFView()
        {
            // Shows the sentence in the viewer's find and speaks it with the offline engine. Pause
            // becomes enabled and the jump flag is cleared.
            DXPDFVM.FindContent = senActionSen;
            Tvoice.BeginSpeak(senActionSen, SpeakerVM.SpeakerIndex, Speed);
            Application.DoEvents();
            IsPause = true;
            isJumping = false;
        }


        /// <summary>
        /// Runs once: it stops itself, opens list entry 0 in the editor and selects that entry in
        /// the list.
        /// </summary>
        internal virtual void saveTimer(object sender,EventArgs e)
        {
            saveInputFileTimer.Stop();
            int a = DocListVM.ViewModels.Count;
            DocumentViewModel doc = (DocumentViewModel) DocListVM.ViewModels[0];
            DXRichEditorVM.OpenFilePath = doc.DocumentPath;
            MainWindow mw = (MainWindow) System.Windows.Application.Current.MainWindow;
            mw.ucDocList.docList.SelectedIndex = 0;
        }

        /// <summary>
        /// Each 100 ms elapse raises nActionNum and re-arms the timer. The call that finds 5, about
        /// 600 ms after Enabled was set (counts 0 to 5 take five elapses, the sixth acts), stops
        /// the timer and restarts speech from senActionSen offline. Online, it plays from the whole
        /// list when sentenceIndex is 0 and from sentenceIndex otherwise.
        /// </summary>
        internal virtual void actionVoice(object source,ElapsedEventArgs e)
        {
            if (nActionNum == 5)
            {
                nActionNum = 0;
                actionTimer.Enabled = false;
                if (SpeakerVM.IsOfflineVoice)
                {
                    Tvoice.BeginSpeak(senActionSen, SpeakerVM.SpeakerIndex,Speed);
                    IsPause = true;
                }
                else
                {
                	NVoice.Stop();
                    Application.DoEvents();
                	// Index 0 hands the whole list over; any other index uses the sentences
                	// already loaded into the player.
                	if(sentenceIndex==0) NVoice.PlayWithSentences(nlp.sentences);
                	else NVoice.PlayTwoOnlineSentence(sentenceIndex);
                }
                isJumping =false;
            }
            else
            {
                nActionNum++;
                actionTimer.Enabled = true;
            }
        }
        #endregion
        #endregion Methods
    }
}
