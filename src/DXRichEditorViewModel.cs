/*
 * Holds the bindable state behind a rich-text editor view: file paths and content, caret position,
 * two separate position-and-length ranges, image positions, toolbar and panel flags, and font and
 * line-spacing values. Each property setter stores the value and then raises a change notification
 * under the property's own name. The three IsType properties keep no state of their own: they read
 * and write string flags on SettingsRepository.sharedInstance, so every view model sees the same
 * values. DeleteDocumentCommand is wired in the constructor and raises DeleteDocumentEvent with an
 * argument of 0. Font size and font name are copied from the settings once, when the object is
 * created.
 */
using System;
using System.Collections.Generic;

namespace GALMENIX
{
    public class DXRichEditorViewModel :ViewModelBase
    {
        /// <summary>
        /// The three strings are assigned through their properties rather than their fields, so a
        /// change notification fires for each one during construction.
        /// </summary>
        public DXRichEditorViewModel()
        {
            this.OpenFilePath = "";
            this.FileContent = "";
            this.SaveFilePath = "";
            // Running the command calls DeleteDocument, which calls OnDeleteDocument(0), which
            // raises DeleteDocumentEvent.
            DeleteDocumentCommand = new DelegateCommand(DeleteDocument);
        }
        public DelegateCommand  DeleteDocumentCommand { get; set; }    
        /// <summary>
        /// Backing field for IsVisibility, which is declared further down. It starts as false.
        /// </summary>
        internal bool _bIsVisibility = false;
        internal string _openFilePath = "";
        public string OpenFilePath
        {
            get { return _openFilePath; }
            set
            {
                this._openFilePath = value;
                RaisePropertyChanged("OpenFilePath");
            }
        }

        internal string _fileContent = "";
        public string FileContent
        {
            get { return _fileContent; }
            set 
            {
                this._fileContent = value;
                RaisePropertyChanged("FileContent");
            }
        }

        /// <summary>
        /// Backing field for CursorPos. The setter stores any int as given, with no check against
        /// the length of FileContent.
        /// </summary>
        internal int _caretpos = 0;
        public int CursorPos
        {
            get
            {
                return _caretpos;
            }
            set
            {
                _caretpos = value;
                RaisePropertyChanged("CursorPos");
            }
        }

        /// <summary>
        /// StartPos and Length form one range. Both start at 0 and are stored unchecked, so callers
        /// must keep them inside the text.
        /// </summary>
        internal int _startpos = 0;
        public int StartPos
        {
            get {
                return _startpos;
            }
            set
            {
                _startpos = value;
                RaisePropertyChanged("StartPos");
            }
        }

        internal int _length = 0;
        public int Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
                RaisePropertyChanged("Length");
            }
        }

        /// <summary>
        /// StartColorPos and ColorLength form a second range that is independent of StartPos and
        /// Length. Setting one pair never changes the other.
        /// </summary>
        internal int _startcolorpos = 0;
        public int StartColorPos
        {
            get
            {
                return _startcolorpos;
            }
            set
            {
                _startcolorpos = value;
                RaisePropertyChanged("StartColorPos");
            }
        }

        internal int _colorlength = 0;
        public int ColorLength
        {
            get
            {
                return _colorlength;
            }
            set
            {
                _colorlength = value;
                RaisePropertyChanged("ColorLength");
            }
        }

        public bool IsVisibility
        {
            get { return _bIsVisibility; }
            set
            {
                this._bIsVisibility = value;
                RaisePropertyChanged("IsVisibility");
            }
        }

        /// <summary>
        /// ShowToolBar and EnableToolBar default to true, unlike the other boolean flags here.
        /// </summary>
        internal bool _showToolBar = true;
        public bool ShowToolBar
        {
            get
            {
                return _showToolBar;
            }
            set
            {
                _showToolBar = value;
                RaisePropertyChanged("ShowToolBar");
            }
        }

        internal bool _enableToolBar = true;
        public bool EnableToolBar
        {
            get
            {
                return _enableToolBar;
            }
            set
            {
                _enableToolBar = value;
                RaisePropertyChanged("EnableToolBar");
            }
        }

        internal bool _spellingHelperOn = false;
        public bool SpellingHelperOn
        {
            get
            {
                return _spellingHelperOn;
            }
            set
            {
                _spellingHelperOn = value;
                RaisePropertyChanged("SpellingHelperOn");
            }
        }

        internal bool _showFontPanel = false;
        public bool ShowFontPanel
        {
            get { return _showFontPanel; }
            set 
            {
                _showFontPanel = value;
                RaisePropertyChanged("ShowFontPanel");
            }
        }

        /// <summary>
        /// TextModified and NeedSave are independent. Nothing in this class sets one when the other
        /// changes.
        /// </summary>
        internal bool _textModified = false;
        public bool TextModified
        {
            get
            {
                return _textModified;
            }
            set
            {
                _textModified = value;
                RaisePropertyChanged("TextModified");
            }
        }

        internal bool _needSave = false;
        public bool NeedSave
        {
            get
            {
                return _needSave;
            }
            set
            {
                _needSave = value;
                RaisePropertyChanged("NeedSave");
            }
        }

        internal string _saveFilePath = "";
        public string SaveFilePath
        {
            get { return _saveFilePath; }
            
            set 
            {
                this._saveFilePath = value;
                RaisePropertyChanged("SaveFilePath");
            }
        }


        /// <summary>
        /// The public field and the property share the same list instance. Calling Add or Remove on
        /// it raises no notification; only assigning a new list through the setter does.
        /// </summary>
        public List<int> _imgPosList=new List<int>();

        public List<int> ImgPosList
        {
            get {
                return _imgPosList;
            }
            set
            {
                _imgPosList = value;
                RaisePropertyChanged("ImgPosList");
            }
        }

        /// <summary>
        /// The getter overwrites this field from the setting on every read, so a value written
        /// straight to the field does not last past the next get.
        /// </summary>
        internal bool _bIsTypeLetter = false;
        public bool IsTypeLetter
        {
            get
            {
                // Only the exact string "0" reads as false. "1", an empty string or any other text
                // reads as true.
                if (SettingsRepository.sharedInstance.ByLetter == "0")
                    this._bIsTypeLetter = false;
                else
                    this._bIsTypeLetter = true;
                return _bIsTypeLetter;
            }
            set
            {
                // The setter writes back the normalized "1" or "0", so the next get returns the
                // value that was set.
                _bIsTypeLetter = value;
                if (_bIsTypeLetter == true)
                    SettingsRepository.sharedInstance.ByLetter = "1";
                else
                    SettingsRepository.sharedInstance.ByLetter = "0";
                RaisePropertyChanged("IsTypeLetter");
            }
        }

        internal bool _bIsTypeWord = false;
        public bool IsTypeWord
        {
            get
            {
                // Same mapping as IsTypeLetter, applied to ByWord: only "0" is false.
                if (SettingsRepository.sharedInstance.ByWord == "0")
                    _bIsTypeWord = false;
                else
                    _bIsTypeWord = true;
                return _bIsTypeWord;
            }
            set
            {
                _bIsTypeWord = value;
                if (_bIsTypeWord == true)
                    SettingsRepository.sharedInstance.ByWord = "1";
                else
                    SettingsRepository.sharedInstance.ByWord = "0";
                RaisePropertyChanged("IsTypeWord");
            }
        }

        internal bool _bIsTypeSentence = false;
        public bool IsTypeSentence
        {
            get
            {
                // Same mapping again, applied to BySentence.
                if (SettingsRepository.sharedInstance.BySentence == "0")
                    _bIsTypeSentence = false;
                else
                    _bIsTypeSentence = true;
                return _bIsTypeSentence;
            }
            set
            {
                _bIsTypeSentence = value;
                if (_bIsTypeSentence == true)
                    SettingsRepository.sharedInstance.BySentence = "1";
                else
                    SettingsRepository.sharedInstance.BySentence = "0";
                RaisePropertyChanged("IsTypeSentence");
            }
        }
        /// <summary>
        /// The command parameter is ignored, and 0 is always passed on.
        /// </summary>
        internal void DeleteDocument(object obj)
        {
            this.OnDeleteDocument(0);
        }

        /// <summary>
        /// The event is raised only when it has subscribers; with none, the call does nothing. The
        /// value e is wrapped in a MyEventArgs.
        /// </summary>
        internal void OnDeleteDocument(nint e)
        {
            if (DeleteDocumentEvent != null)
                DeleteDocumentEvent(this, new MyEventArgs(e));
        }
        public event EventHandler<MyEventArgs> DeleteDocumentEvent;

        internal double _fontSize = Convert.ToDouble(SettingsRepository.sharedInstance.FontSize);
        public double FontSizeVal
        {
            get
            {
                return _fontSize;
            }
            set
            {
                _fontSize = value;
                RaisePropertyChanged("FontSizeVal");
            }
        }

        /// <summary>
        /// Also copied once at construction. After that, FontNameVal changes only through its
        /// setter.
        /// </summary>
        internal string _fontName = SettingsRepository.sharedInstance.FontName;
        public string FontNameVal
        {
            get
            {
                return _fontName;
            }
            set
            {
                _fontName = value;
                RaisePropertyChanged("FontNameVal");
            }
        }

        /// <summary>
        /// The line-spacing multiplier starts at 1.0 and is not read from the settings.
        /// </summary>
        internal Single _lineSpacing = 1.0f;
        public Single LineSpacingVal
        {
            get
            {
                return _lineSpacing;
            }
            set
            {
                _lineSpacing = value;
                RaisePropertyChanged("LineSpacingVal");
            }
        }
    }
}
