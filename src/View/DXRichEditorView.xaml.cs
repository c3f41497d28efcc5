/*
 * Hosts a DevExpress RichEditControl in a WPF user control and links it to a DXRichEditorViewModel
 * through dependency properties. Setting OpenDocument either starts a blank document or loads a
 * file on a timer tick. Setting SaveDocument to true writes the document and then resets the flag.
 * StartPos/Length select a range, and StartColorPos/LengthColor paint a range yellow. Toolbar
 * handlers change zoom, font, alignment and line spacing, and store zoom and font in
 * SettingsRepository. Editor key handlers drive two features that read the text before the caret:
 * a word-suggestion list filtered by the prefix in sbLastWords, and a typing echo that builds
 * m_strFeedBack for each key and sends it to the main window's view model to be spoken.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Xpf.SpellChecker;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System.Windows.Threading;
using System.Collections;



namespace GALMENIX.View
{
    /// <summary>
    /// Interaction logic for DXRichEditorView.xaml
    /// </summary>
    /// 
    public partial class DXRichEditorView : UserControl, INotifyPropertyChanged
    {
        #region Method
        
        /// <summary>
        /// Maps the three "1"/"0" setting strings (letter, word, sentence) to a read mode: 100→0,
        /// 010→1, 001→2, 110→3, 111→4, 011→5, 101→6. The conditions exclude each other, so at most
        /// one assignment runs. If all three are "0", or any value is other than "0" or "1",
        /// m_nReadMode keeps its previous value. richEditControl1_KeyUp returns before calling this
        /// when all three are "0".
        /// </summary>
        internal virtual void GetReadMode()
        {
            try
            {
                if ((SettingsRepository.sharedInstance.ByLetter == "1" && SettingsRepository.sharedInstance.ByWord == "0") && SettingsRepository.sharedInstance.BySentence == "0") m_nReadMode = 0;
                if ((SettingsRepository.sharedInstance.ByLetter == "0" && SettingsRepository.sharedInstance.ByWord == "1") && SettingsRepository.sharedInstance.BySentence == "0") m_nReadMode = 1;
                if ((SettingsRepository.sharedInstance.ByLetter == "0" && SettingsRepository.sharedInstance.ByWord == "0") && SettingsRepository.sharedInstance.BySentence == "1") m_nReadMode = 2;
                if ((SettingsRepository.sharedInstance.ByLetter == "1" && SettingsRepository.sharedInstance.ByWord == "1") && SettingsRepository.sharedInstance.BySentence == "0") m_nReadMode = 3;
                if ((SettingsRepository.sharedInstance.ByLetter == "1" && SettingsRepository.sharedInstance.ByWord == "1") && SettingsRepository.sharedInstance.BySentence == "1") m_nReadMode = 4;
                if ((SettingsRepository.sharedInstance.ByLetter == "0" && SettingsRepository.sharedInstance.ByWord == "1") && SettingsRepository.sharedInstance.BySentence == "1") m_nReadMode = 5;
                if ((SettingsRepository.sharedInstance.ByLetter == "1" && SettingsRepository.sharedInstance.ByWord == "0") && SettingsRepository.sharedInstance.BySentence == "1") m_nReadMode = 6;
            }
            catch (Exception ex)
            {
                return;
            }
        }
        /// <summary>
        /// Raises PropertyChanged for the given name, and does nothing when there are no
        /// subscribers. The dependency property callbacks below call it so that plain
        /// INotifyPropertyChanged listeners also hear about their changes.
        /// </summary>
        internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
       
        /// <summary>
        /// InitializeComponent must run first because every following line uses named elements such
        /// as richEditControl1 and FontComb. The registration tells XtraSpellChecker which
        /// controller to use for the WPF RichEditControl, which checker.Check needs later. The
        /// theme name is set for the whole application, not only for this control.
        /// </summary>
        public DXRichEditorView()
        {
            InitializeComponent();
            DevExpress.XtraSpellChecker.Native.SpellCheckTextControllersManager.Default.RegisterClass(typeof(DevExpress.Xpf.RichEdit.RichEditControl), typeof(DevExpress.XtraRichEdit.SpellChecker.RichEditSpellCheckController));
            richEditControl1.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            richEditControl1.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            DevExpress.Xpf.Core.ThemeManager.ApplicationThemeName = DevExpress.Xpf.Core.Theme.LightGray.Name;
            InitSystemFontName();
            // AppPath is assigned before LoadWordHelp runs. FilterAssistBoxItemsSource later
            // queries the word lists of this same helper instance.
            ClassSpellingHelper.SpellingHelper.Instance.AppPath = System.Windows.Forms.Application.StartupPath;
            ClassSpellingHelper.SpellingHelper.Instance.LoadWordHelp();

            // TimeSpan(100) is 100 ticks, which is 10 microseconds. The load therefore runs on the
            // first dispatcher pass after OnOpenDocumentPropertyChanged starts the timer.
            // LoadDocumentByTimer stops the timer again, so it fires once per open.
            actionTimer.Interval = new TimeSpan(100);
            actionTimer.Tick += new EventHandler(LoadDocumentByTimer);
        }
        
        //取得系统字体，并添加至ComboBox,供用户选择
        internal virtual void InitSystemFontName()
        {
            // The name of every installed font family is added in collection order.
            // FontComb_SelectionChanged later reads the chosen name back and applies it as the
            // document font.
            System.Drawing.Text.InstalledFontCollection fonts = new System.Drawing.Text.InstalledFontCollection();

            System.Drawing.FontFamily[] fontFamilies = fonts.Families;

            foreach (System.Drawing.FontFamily font in fontFamilies)
            {

                FontComb.Items.Add(font.Name);
            }
        }


        ///<summary>
        ///定位开头结尾点
        ///</summary>
        ///<param name="dependencyObject">源</param>
        ///<param name="e">参数</param>
        internal static void OnCaptionPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // This callback is registered for both StartPos and Length, so changing either one
            // reselects. Setting both one after the other selects twice, and the first time uses
            // the other property's old value. The cast assumes the property is only set on a
            // DXRichEditorView.
            DXRichEditorView r = (DXRichEditorView)dependencyObject;
            r.OnPropertyChanged("Length");
            r.OnPropertyChanged("StartPos");
            r.OnCaptionPropertyChanged(e);
        }

        internal virtual void OnCaptionPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // GetValueOrDefault turns an unset value into 0. Example: StartPos 10 and Length 5
            // select the five characters from index 10, and ScrollToCaret brings them into view.
            DocumentRange range = richEditControl1.Document.CreateRange(StartPos.GetValueOrDefault(), Length.GetValueOrDefault());
            richEditControl1.Document.Selection = range;
            richEditControl1.ScrollToCaret();
        }
        //定位光标
        internal static void OnCursorPosPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Only passes the change on to INotifyPropertyChanged listeners; it does not move the
            // editor's caret. CaretPos is written by richEditControl1_SelectionChanged.
            DXRichEditorView r = (DXRichEditorView)dependencyObject;
            r.OnPropertyChanged("CaretPos");

        }
        //保存修改的文档内容
        internal static void OnSaveDocumentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            DXRichEditorView r = (DXRichEditorView)dependencyObject;
            r.OnPropertyChanged("SaveDocument");
            r.OnSaveDocumentPropertyChanged(e);

        }
        internal virtual void OnSaveDocumentPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Acts only on the change to true. Setting SaveDocument back to false re-enters this
            // callback with false, which does nothing, so the flag works as a one-shot save
            // request.
            if (SaveDocument == true)
            {
                SaveFile();
                SaveDocument = false;
            }
        }
        internal virtual void SaveFile()
        {
            // The DataContext must be a DXRichEditorViewModel. The cast runs before the try, so
            // any other type throws here rather than showing a message box.
            var viewModel = ((DXRichEditorViewModel)(this.DataContext));
            try
            {
                // NEWDOC marks a document that has no file yet, so a file name is built from its
                // text. Any other OpenDocument value was loaded from a file and is saved through
                // the control's parameterless SaveDocument overload.
                if (OpenDocument == "NEWDOC")
                {
                    string name;
                    // The name comes from at most the first 10 characters. Example: the text
                    // "Hello world again" gives "Hello worl", which passes through
                    // getValidefilename and Trim and then gets ".txt" appended.
                    if (richEditControl1.Document.Text.Length > 10)
                        name = ClsUtils.sharedInstance.getValidefilename(richEditControl1.Document.Text.Substring(0, 10)).Trim() + ".txt";
                    else
                        name = ClsUtils.sharedInstance.getValidefilename(richEditControl1.Document.Text).Trim() + ".txt";
                    // If cleaning and trimming leave nothing, the name would be only ".txt", so a
                    // GUID-based name is used instead.
                    if (name == "" || name == ".txt") name = "Input-" + Guid.NewGuid() + ".txt";
                    // The directory from getDocumentPath is joined to the name by plain string
                    // concatenation.
                    string path = ClsUtils.sharedInstance.getDocumentPath() + name;
                    // An earlier file of that name is kept: this one takes the first free
                    // "name (2).txt", "name (3).txt" and so on.
                    for (int n = 2; File.Exists(path); n++)
                        path = ClsUtils.sharedInstance.getDocumentPath() + Path.GetFileNameWithoutExtension(name) + " (" + n + ").txt";
                    richEditControl1.SaveDocument(path, DevExpress.XtraRichEdit.DocumentFormat.PlainText);
                    // Only this branch records the new path in the view model.
                    viewModel.SaveFilePath = path;
                    
                }
                else
                    richEditControl1.SaveDocument();
                // Reached only when the save did not throw, so a failed save leaves the document
                // marked as modified.
                richEditControl1.Modified = false;
            }
            catch (Exception ex)
            {
                // Nothing was saved: the user is told why.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        //实现颜色的跳转
        internal static void OnColorPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Registered for both StartColorPos and LengthColor, so a change to either one
            // repaints the highlight.
            DXRichEditorView r = (DXRichEditorView)dependencyObject;
            r.OnPropertyChanged("LengthColor");
            r.OnPropertyChanged("StartColorPos");
            r.OnColorPropertyChanged(e);
        }
        internal virtual void OnColorPropertyChanged(DependencyPropertyChangedEventArgs e) 
        {            DocumentRange range = richEditControl1.Document.CreateRange(StartColorPos.GetValueOrDefault(), LengthColor.GetValueOrDefault());
            SetLineRangeFormatting(range, System.Drawing.Color.Yellow);
            richEditControl1.Document.CaretPosition = range.Start;
            richEditControl1.ScrollToCaret();
        }
        internal virtual void SetLineRangeFormatting(DocumentRange currentLineRange, System.Drawing.Color rangeColor)
        {
            // Highlight the currently spoken text. 
            DevExpress.XtraRichEdit.API.Native.DocumentRange range = richEditControl1.Document.CreateRange(0, richEditControl1.Document.Text.Length);
            // The back color of every character is first reset to transparent, so at most one
            // range stays highlighted. The given range is then painted with rangeColor.
            DevExpress.XtraRichEdit.API.Native.CharacterProperties beginUpdateCharacters = richEditControl1.Document.BeginUpdateCharacters(range);
            beginUpdateCharacters.BackColor = Color.Transparent;
            richEditControl1.Document.EndUpdateCharacters(beginUpdateCharacters);
            DevExpress.XtraRichEdit.API.Native.CharacterProperties beginUpdateCharacters1 = richEditControl1.Document.BeginUpdateCharacters(currentLineRange);
            beginUpdateCharacters1.BackColor = rangeColor;
            richEditControl1.Document.EndUpdateCharacters(beginUpdateCharacters1);
        }
        //打开文档
        internal static void OnOpenDocumentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            DXRichEditorView r = (DXRichEditorView)dependencyObject;
            r.OnPropertyChanged("OpenDocument");
            r.OnOpenDocumentPropertyChanged(e);
        }
        internal virtual void OnOpenDocumentPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // An empty string is the registered default and means no document, so nothing changes.
            // A dependency property callback fires only when the value actually changes, so
            // assigning the same path again does not reload it.
            if (OpenDocument == string.Empty)
            {
                return;
            }
            var viewModel = (DXRichEditorViewModel)DataContext;
            // NEWDOC starts a blank document at once. Its path stays empty until SaveFile gives it
            // a name.
            if (OpenDocument == "NEWDOC")
            {
                richEditControl1.CreateNewDocument(true);
                richEditControl1.Document.Text = "";
                this.DocumentContent = richEditControl1.Document.Text;
                this.SaveDocument = false;
                viewModel.SaveFilePath = "";
                RefreshRichTextEditorFont();
            }
            else
            {
                // For a file path, the main window's view model is told to show its loading state
                // and the editor is emptied. The actual load is left to the timer tick.
                // IsPopLoadDocument is set back to false in richEditControl1_DocumentLoaded.
                var mw = (MainWindow)System.Windows.Application.Current.MainWindow;
                var mvm = (MainWindowViewModel)mw.DataContext;
                mvm.IsPopLoadDocument = true;
                richEditControl1.CreateNewDocument(true);
                actionTimer.Start();
            }
        }

        internal virtual void LoadDocumentByTimer(object sender, EventArgs e)
        {
            // Stopped first so that this handler runs once per start.
            actionTimer.Stop();
            var viewModel = (DXRichEditorViewModel)DataContext;
            richEditControl1.Document.Text = "";
            // OpenDocument is used as the file path. The text is cleared before loading.
            richEditControl1.LoadDocument(OpenDocument);

            this.DocumentContent = richEditControl1.Document.Text;
            //没有读epub
            if (DocumentContent == "")
            {
                FileInfo fileInfo = new FileInfo(OpenDocument);
                if (fileInfo.Extension.ToLower() == ".epub")
                {
                    DocumentContent = ClsUtils.sharedInstance.getTextfromEpub(OpenDocument);
                    richEditControl1.Document.Text = DocumentContent;
                }
            }
            //去正文的所有链接
            int p_linkCount = richEditControl1.Document.Hyperlinks.Count() - 1;
            // Links are removed from the last index downward, so removing one does not shift the
            // indices still to be visited. With no links the start index is -1 and the loop does
            // not run.
            for (int p_l = p_linkCount; p_l >= 0; p_l--) 
            {
                richEditControl1.Document.RemoveHyperlink(richEditControl1.Document.Hyperlinks[p_l]);
            }

            var wholeDocument = richEditControl1.Document.CreateRange(0, richEditControl1.Document.Text.Length);
            // List numbering is removed from every paragraph in the range covering the whole text.
            richEditControl1.Document.RemoveNumberingFromParagraphs(wholeDocument);
            // ImgPosList is rebuilt from scratch. It ends up holding each image's start offset in
            // the order the Images collection gives them, or stays empty when there are no images.
            if (richEditControl1.Document.Images.Count > 0)
            {
                viewModel.ImgPosList.Clear();
                var imgs = richEditControl1.Document.Images;
                if (imgs != null)
                {
                    foreach (var i in imgs)
                    {
                        viewModel.ImgPosList.Add(i.Range.Start.ToInt());
                    }
                }
            }
            else
            {
                viewModel.ImgPosList.Clear();
            }
            // After a file load, SaveFilePath is empty and SaveDocument is false. Once the editor
            // has focus, the caret is placed at the start of the document.
            this.SaveDocument = false;
            viewModel.SaveFilePath = "";
            this.richEditControl1.Focus();
            this.richEditControl1.FocusKeyCodeTextBox();
            this.richEditControl1.Document.CaretPosition = richEditControl1.Document.Range.Start;
        }
        // Initializes spell checking dictionaries.


        internal virtual void initSCDic()
        {
            // The checker uses the invariant culture while dictionaries are added and switches to
            // en-US only at the end, matching the culture given to both dictionaries.
            checker.Culture = System.Globalization.CultureInfo.InvariantCulture;
            var culture = new System.Globalization.CultureInfo("en-US");
            // The OpenOffice-format dictionary needs a word list (.dic), affix rules (.aff) and an
            // alphabet file, all read from Data/Dictionaries under the startup folder.
            DevExpress.XtraSpellChecker.SpellCheckerOpenOfficeDictionary dic1 = new DevExpress.XtraSpellChecker.SpellCheckerOpenOfficeDictionary();
            dic1.Culture = culture;
            dic1.DictionaryPath = System.Windows.Forms.Application.StartupPath + "/Data/Dictionaries/en/en_US.dic";
            dic1.GrammarPath = System.Windows.Forms.Application.StartupPath + "/Data/Dictionaries/en/en_US.aff";
            dic1.AlphabetPath = System.Windows.Forms.Application.StartupPath + "/Data/Dictionaries/EnglishAlphabet.txt";
            checker.Dictionaries.Add(dic1);

            // The custom dictionary file adds a second word source for the same culture. Each call
            // appends both dictionaries to checker; the method runs from UserControl_Loaded.
            SpellCheckerCustomDictionary dic2 = new DevExpress.XtraSpellChecker.SpellCheckerCustomDictionary(System.Windows.Forms.Application.StartupPath + "/Data/Dictionaries/CustomEnglish.dic", culture);            checker.Dictionaries.Add(dic2);
            checker.Culture = culture;
            // Assigning the checker to the control lets btnSpellingCheck_Click run checker.Check
            // on it.
            richEditControl1.SpellChecker = checker;
        }
        internal static void OnDocumentContentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            DXRichEditorView r = (DXRichEditorView)dependencyObject;
            r.OnPropertyChanged("DocumentContent");
        }
        #endregion
        internal virtual void richEditControl1_SelectionChanged(object sender, System.EventArgs e)
        {
            // The caret's document position is converted to an int and written to CaretPos, which
            // notifies listeners through OnCursorPosPropertyChanged.
            CaretPos = (richEditControl1.Document.CaretPosition.ToInt());
        }

        internal virtual void btnZoomIn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The limit is tested before the 0.2 step is added, so the factor can pass 5 by one
            // step: from 4.9 it becomes 5.1, and further clicks then do nothing. The new factor is
            // stored as the richzoom setting, which RefreshRichTextEditorFont reads back.
            if (richEditControl1.ActiveView.ZoomFactor < 5)
            {
                richEditControl1.ActiveView.ZoomFactor = (float)(richEditControl1.ActiveView.ZoomFactor + 0.2);
                SettingsRepository.sharedInstance.setXMLvalue("richzoom", richEditControl1.ActiveView.ZoomFactor.ToString());
            }
        }
        internal virtual void btnZoomOut_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The same rule applies downward: from 0.6 a click gives 0.4, after which the test
            // fails and the factor stays.
            if (richEditControl1.ActiveView.ZoomFactor > 0.5f)
            {
                richEditControl1.ActiveView.ZoomFactor = (float)(richEditControl1.ActiveView.ZoomFactor - 0.2);
                SettingsRepository.sharedInstance.setXMLvalue("richzoom", richEditControl1.ActiveView.ZoomFactor.ToString());
            }
        }
        //字体设置栏的开启和关闭
        internal virtual void btnFontSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = (DXRichEditorViewModel)DataContext;
            viewModel.ShowFontPanel = !viewModel.ShowFontPanel;
        }
        //确定字体并赋值
        internal virtual void FontComb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var viewModel = (DXRichEditorViewModel)DataContext;
            // SelectedItem must be set here. The chosen name is copied to the view model and the
            // settings before ChangeDocFontFamily applies it to the whole document. Setting
            // FontComb.SelectedItem in RefreshRichTextEditorFont also leads here whenever the
            // selection changes.
            viewModel.FontNameVal = FontComb.SelectedItem.ToString();
            SettingsRepository.sharedInstance.FontName = viewModel.FontNameVal;
            ChangeDocFontFamily();
        }
        //改变字体大小并写入设置
        internal virtual void FontSizeSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            var viewModel = (DXRichEditorViewModel)DataContext;
            // The slider can raise ValueChanged while InitializeComponent is still applying its
            // XAML values, before richEditControl1 exists, so the handler stops in that case. The
            // size is read from the view model, not from the event arguments.
            if (richEditControl1 == null)
                return;
            SettingsRepository.sharedInstance.FontSize = viewModel.FontSizeVal.ToString();
            ChangeDocFontFamily();
        }
        //字体大小调整
        internal virtual void btnFontSizeDown_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The slider limits are tested before the step of 4 is applied, so the view model
            // value can move past a limit by up to one step. This handler does not change the
            // document itself.
            if (FontSizeSlider.Value > FontSizeSlider.Minimum)
            {
                var viewModel = (DXRichEditorViewModel)DataContext;
                viewModel.FontSizeVal -= 4;
            }
        }
        internal virtual void btnFontSizeUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (FontSizeSlider.Value < FontSizeSlider.Maximum)
            {
                var viewModel = (DXRichEditorViewModel)DataContext;
                viewModel.FontSizeVal += 4;
            }
        }


        //刷新编辑窗口
        public virtual void RefreshRichTextEditorFont()
        {
            try
            {
                var viewModel = (DXRichEditorViewModel)DataContext;
                viewModel.FontNameVal = SettingsRepository.sharedInstance.FontName;
                viewModel.FontSizeVal = Convert.ToDouble(SettingsRepository.sharedInstance.FontSize);
                FontComb.SelectedItem = viewModel.FontNameVal;
                ChangeDocFontFamily();
                float zoom = Convert.ToSingle(SettingsRepository.sharedInstance.getXMLvalue("richzoom", "1"));
                richEditControl1.ActiveView.ZoomFactor = zoom;
            }
            catch (Exception ex)
            {
                return;
            }
        }
        internal virtual void ChangeDocFontFamily()
        {
            try
            {
                var viewModel = (DXRichEditorViewModel)DataContext;
                // The whole document is selected so that the selection can serve as the range for
                // the font change. Afterwards the selection collapses to position 0, so the user's
                // previous selection and caret position are lost and the view scrolls to the top.
                richEditControl1.SelectAll();
                
                DevExpress.XtraRichEdit.API.Native.DocumentRange wholeDocument = richEditControl1.Document.Selection;
                DevExpress.XtraRichEdit.API.Native.CharacterProperties beginUpdateCharacters = richEditControl1.Document.BeginUpdateCharacters(wholeDocument);
                beginUpdateCharacters.FontName = viewModel.FontNameVal;
                beginUpdateCharacters.FontSize = (float)viewModel.FontSizeVal;
                richEditControl1.Document.EndUpdateCharacters(beginUpdateCharacters);
                wholeDocument = richEditControl1.Document.CreateRange(0, 0);

               

                richEditControl1.Document.Selection = wholeDocument;
                richEditControl1.ScrollToCaret();
            }
            catch (Exception ex)
            {
                return;
            }
        }
        //text left center right
        internal virtual void btnLeftAlignment_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Changes the document's default paragraph alignment rather than only the selected
            // paragraphs, and marks the clicked button as checked.
            richEditControl1.Document.DefaultParagraphProperties.Alignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment.Left;
            btnLeftAlignment.IsChecked = true;
        }
        internal virtual void btnCenterAlignment_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            richEditControl1.Document.DefaultParagraphProperties.Alignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment.Center;
            btnCenterAlignment.IsChecked = true;
        }
        internal virtual void btnRightAlignment_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            richEditControl1.Document.DefaultParagraphProperties.Alignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment.Right;
            btnRightAlignment.IsChecked = true;
        }

        //行距
        internal virtual void LineSpacingSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            var viewModel = (DXRichEditorViewModel)DataContext;
            // Uses the same early-return guard as the font size slider. The spacing type is set to
            // Multiple before the multiplier, so LineSpacingVal acts as a factor of single
            // spacing, such as 1.5.
            if (richEditControl1 == null)
            {
                return;
            }
            richEditControl1.Document.DefaultParagraphProperties.LineSpacingType = DevExpress.XtraRichEdit.API.Native.ParagraphLineSpacing.Multiple;
            richEditControl1.Document.DefaultParagraphProperties.LineSpacingMultiplier = viewModel.LineSpacingVal; 

        }

        //保存
        internal virtual void btnTextSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the control's Save As dialog. Unlike SaveFile, it does not change the view
            // model's SaveFilePath or the Modified flag here.
            richEditControl1.SaveDocumentAs();
        }
        //复制
        internal virtual void btnTextCopy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            richEditControl1.Document.Copy();
        }
        //剪切
        internal virtual void btnTextCut_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            richEditControl1.Document.Cut();
        }
        //粘贴
        internal virtual void btnTextPaste_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            richEditControl1.Document.Paste();
        }
        //撤销
        internal virtual void btnTextUndo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            richEditControl1.Undo();
        }
        //查找替换 
        internal virtual void btnTextFind_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clearing the selection lets the user pick the same entry, Find or Replace, again and
            // still raise ListBoxItemSelected.
            findList.SelectedIndex = -1;
            Pop_find.IsOpen = true;
        }

        //文档是否修改，传递参数
        internal virtual void richEditControl1_ModifiedChanged(object sender, System.EventArgs e)
        {
            // While no document is open (OpenDocument is empty, its default), the modified state
            // is not passed on.
            if (OpenDocument == "")
                return;
            var viewModel = (DXRichEditorViewModel)DataContext;
            viewModel.TextModified = richEditControl1.Modified;
        }
        //文档内容变化，传递参数
        internal virtual void richEditControl1_TextChanged(object sender, System.EventArgs e)
        {
            var viewModel = (DXRichEditorViewModel)DataContext;
            // Every text change copies the whole text to FileContent and rebuilds ImgPosList the
            // same way LoadDocumentByTimer does, so the image offsets follow each edit.
            viewModel.FileContent = richEditControl1.Document.Text;
            if (richEditControl1.Document.Images.Count > 0)
            {
                viewModel.ImgPosList.Clear();
                var imgs = richEditControl1.Document.Images;
                if (imgs != null)
                {
                    foreach (var i in imgs)
                    {
                        viewModel.ImgPosList.Add(i.Range.Start.ToInt());
                    }
                }
            }
            else
                viewModel.ImgPosList.Clear();
        }
        //拼写检查
        internal virtual void btnSpellingCheck_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            // The Free version gets the configure window for this feature instead of the check.
            // Other versions check the whole document against the dictionaries set up in
            // initSCDic.
            if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Free)
            {
                mw.ShowConfigureWindow(ClsUtils.Upgrade.SpellingCheck);
                return;
            }
            checker.Check(richEditControl1);
        }
        internal virtual DevExpress.Xpf.SpellChecker.SpellChecker CreateDefaultSpellCheckerControl()
        {
            // Returns a new instance on each call; this is not the checker field that initSCDic
            // configures.
            return new DevExpress.Xpf.SpellChecker.SpellChecker();
        }

        #region Spelling Helper

        public virtual void InvokeMethod()
        {
        }

        internal virtual void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // initSCDic runs here rather than in the constructor. The suggestion list starts
            // hidden with fixed size limits. Its key and double-click handlers are attached with
            // +=, once per call of this method.
            initSCDic();
            AssistListBox.MaxHeight = 100;
            AssistListBox.MinWidth = 100;
            AssistListBox.HorizontalAlignment = HorizontalAlignment.Left;
            AssistListBox.VerticalAlignment = VerticalAlignment.Top;
            AssistListBox.Visibility = Visibility.Hidden;
            AssistListBox.MouseDoubleClick += new MouseButtonEventHandler(AssistListBox_MouseDoubleClick);
            AssistListBox.PreviewKeyDown += new KeyEventHandler(AssistListBox_PreviewKeyDown);
        }

        internal virtual void AssistListBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter, Tab and Space insert the selected suggestion and are marked handled so the
            // list does not process them further. Backspace removes the last character of the
            // typed prefix and returns focus to the editor without marking the key handled.
            if (e.Key == Key.Enter || e.Key == Key.Tab || e.Key == Key.Space)
            {
                InsertAssistWord();
                e.Handled = true;
            }
            else if (e.Key == Key.Back)
            {
                if (sbLastWords.Length >= 1)
                    sbLastWords = sbLastWords.Remove(sbLastWords.Length - 1, 1);
                this.richEditControl1.Focus();
                this.richEditControl1.ShowCaret();
            }
        }

        internal virtual void AssistListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        //插入选中的提示单词
        internal virtual bool InsertAssistWord()
        {
            try
            {
                bool inserted = false;
                if (AssistListBox.SelectedIndex != -1)
                {
                    // The typed prefix is cut from the front of the selected word, and only the
                    // remainder is inserted at the caret. Example: prefix "hel" and item "hello"
                    // insert "lo", or "lo " when AutoAddWhiteSpaceAfterTriggered is true, which is
                    // its default. An item shorter than the prefix makes Remove throw, and the
                    // catch returns false before the list is hidden.
                    string word = AssistListBox.SelectedItem.ToString().Remove(0, sbLastWords.Length);
                    if (AutoAddWhiteSpaceAfterTriggered)
                        word = word + " ";
                    richEditControl1.Document.InsertText(richEditControl1.Document.CaretPosition, word);
                    inserted = true;
                }
                // Whether or not anything was inserted, the list is hidden, the prefix is cleared
                // and focus returns to the editor.
                AssistListBox.Visibility = Visibility.Collapsed;
                sbLastWords = "";
                IsAssistKeyPressed = false;
                this.richEditControl1.Focus();
                this.richEditControl1.ShowCaret();
                return inserted;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        #endregion
        #region Controls Event Handler

        #region Core Content
        //传递CC参数值
        internal virtual void incc(string ccType, string ccValue)
        {
            // l_CC is the opening tag placed in front of every inserted value.
            string l_CC = "<set xml=true>";
            DevExpress.XtraRichEdit.API.Native.Document document = this.richEditControl1.Document;
            DevExpress.XtraRichEdit.API.Native.DocumentRange selection = document.Selection;
            string text = document.GetText(selection);
            // Whatever is currently selected is colored brown first, whichever of the three
            // branches follows.
            CharacterProperties beginUpdateCharacters = this.richEditControl1.Document.BeginUpdateCharacters(selection);
            beginUpdateCharacters.ForeColor = Color.Brown;
            this.richEditControl1.Document.EndUpdateCharacters(beginUpdateCharacters);
            if (ccType == "volume")
            {
                // For volume and spell, the selection is replaced by the opening tag, the value,
                // the selected text and a closing tag. Example: selection "hi" with value "x"
                // becomes "<set xml=true>xhi</volume>". EndUpdate sits in finally, so the update
                // bracket is closed even if Replace throws.
                document.BeginUpdate();
                try
                {
                    document.Replace(selection, l_CC + ccValue+text + "</volume>");
                    document.Selection = selection;
                }
                finally
                {
                    document.EndUpdate();
                }
             
                
            }
            else if (ccType == "spell")
            {
                document.BeginUpdate();
                try
                {
                    document.Replace(selection, l_CC + ccValue + text + "</spell>");
                    document.Selection = selection;
                    
                }
                finally
                {
                    document.EndUpdate();
                }
                
            }
            else
            {
                // Other types insert only the opening tag and the value at the caret, then color
                // that inserted span brown. nCaret is captured first because the caret moves after
                // the insert.
                int nCaret = richEditControl1.Document.CaretPosition.ToInt();
                richEditControl1.Document.InsertText(richEditControl1.Document.CaretPosition, l_CC + ccValue);
                DocumentRange range = richEditControl1.Document.CreateRange(richEditControl1.Document.CreatePosition(nCaret), (l_CC + ccValue).Length);
                CharacterProperties ch = richEditControl1.Document.BeginUpdateCharacters(range);
                ch.ForeColor = Color.Brown;
                richEditControl1.Document.EndUpdateCharacters(ch);
            }
            richEditControl1.ShowCaret();
        }

        //打开CC页面
        internal virtual void btnCC_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            // Unlike the other features, Personal is also sent to the upgrade window here.
            if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Free ||
                ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Personal)
            {
                mw.ShowConfigureWindow(ClsUtils.Upgrade.CC);
                return;
            }
            // The delegate is set before each show, so the CC window calls back into incc with the
            // chosen type and value.
            ccWin.insertCC = incc;
            try
            {
                
                ccWin.Owner = mw;
                ccWin.Show();
            }
            catch (Exception ex)
            {
                // A WPF window that has been closed cannot be shown again, and Show throws. A
                // fresh CCWindow is then created, wired up and shown in its place.
                ccWin = new CCWindow();
                ccWin.insertCC = incc;
                ccWin.Owner = mw;
                ccWin.Show();
            }
        }
        #endregion

        #region PE

        
        //打开PE页面
        internal virtual void btnPE_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Free)
            {
                mw.ShowConfigureWindow(ClsUtils.Upgrade.PE);
                return;
            }
            // A new PE window is created on every click and shown modally, owned by the main
            // window.
            PEWindow peWin = new PEWindow();
            peWin.Owner = mw;
            peWin.ShowDialog();
        }
         #endregion

        #region Find Replace

        
        internal virtual void btnPopFind_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the control's own search form (or replace form, below) and closes the popup
            // menu.
            richEditControl1.ShowSearchForm("");
            Pop_find.IsOpen = false;
        }

        internal virtual void btnPopReplace_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            richEditControl1.ShowReplaceForm();
            Pop_find.IsOpen = false;
        }

        #endregion

        #region TypingEcho

        
        internal virtual void btnTypingEcho_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Free)
            {
                mw.ShowConfigureWindow(ClsUtils.Upgrade.TypingEcho);
                return;
            }
            var viewModel = (DXRichEditorViewModel)DataContext;
            //去掉默认选择
            typingList.SelectedIndex = -1;
            Pop_TE.IsOpen = true;
        }
        internal virtual int Asc(string character)
        {
            try
            {
                // Returns the character code of the string's first character, for example 53 for
                // "5". An empty string makes Asc throw, so keys mapped to "" (the shift keys) give
                // 0.
                return Microsoft.VisualBasic.Strings.Asc(character);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        internal virtual void richEditControl1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        internal virtual bool ISWordFinish(string chr)
        {
            // Matches a single string against eight word terminators, including the space and the
            // double quote. Multi-character strings such as key names never match. The loop bound
            // of 8 equals the list's size.
            var wordtag = new List<string>() { ".", " ", ";", ",", "?", "!", "\"", "\n" };
            wordtag = (wordtag != null && wordtag.Count() > 0) ? wordtag : new List<string>();

            for (var index = 0; index < 8; index++)
            {
                string s = wordtag[index];
                if (s == chr)
                    return true;
            }
            return false;
        }
        internal virtual bool ISSenfinish(string chr)
        {
            // Works like ISWordFinish but with six sentence terminators. Space and double quote
            // are left out, while comma and semicolon count.
            var wordtag = new List<string>() { ".", ";", ",", "?", "!", "\n" };
            wordtag = (wordtag != null && wordtag.Count() > 0) ? wordtag : new List<string>();
            for (var index = 0; index < 6; index++)
            {
                string s = wordtag[index];
                if (s == chr)
                    return true;
            }
            return false;
        }
        internal virtual string getWord()
        {
            try
            {
                System.Windows.Forms.Application.DoEvents();
                string all_text = richEditControl1.Document.Text.Replace("\n", "");
                int position = richEditControl1.Document.CaretPosition.ToInt();
                string str_before = all_text.Substring(0, position - 1);
                string wordtag = ". ;,?!\"\n\r";
                char[] chars = wordtag.ToCharArray();
                int position2 = str_before.LastIndexOfAny(chars);
                if (position2 == -1)
                    return str_before;
                return str_before.Substring(position2, str_before.Length - position2);
            }
            catch (Exception ex)
            {
                return "";
            }

        }
        internal virtual string getsen()
        {
            try
            {
                // Same as getWord, but the text is trimmed and cut only at sentence terminators.
                // Example: "Hi, you there." with the caret at 14 gives "Hi, you there"; the last
                // comma is at index 2, so ", you there" is returned. With no terminator before the
                // caret, the whole trimmed text counts as the sentence.
                System.Windows.Forms.Application.DoEvents();
                string all_text = richEditControl1.Document.Text.Replace("\n", "");
                int position = richEditControl1.Document.CaretPosition.ToInt();
                string str_before = all_text.Substring(0, position - 1).Trim();
                string wordtag = ".;,?!\n\r";
                char[] chars = wordtag.ToCharArray();
                int position2 = str_before.LastIndexOfAny(chars);
                if (position2 == -1)
                    return str_before;
                return str_before.Substring(position2, str_before.Length - position2);
            }
            catch (Exception ex)
            {
                return "";
            }

        }
        // Define Keys' convert table using Dictionary.
       
        #endregion

        #endregion
        
        static Dictionary<string, int> _convert_table;
        /// <summary>
        /// Looks up the WPF key name in a table built on first use and returns the typed character,
        /// using shift to choose the upper symbol. Example: OemComma gives "," or "&lt;" with
        /// shift. The shift keys give "". Any key not in the table returns its enum name unchanged,
        /// so Key.A yields "A" whether or not shift is held.
        /// </summary>
        internal virtual string ConvertInputKeyToString(System.Windows.Input.Key key, bool shift)
        {
            string strSymbol = key.ToString();
            // TryGetValue writes into key_int itself. A missing name gives -1, which falls through
            // to the default case.
            int key_int = strSymbol == null ? -1 : (_convert_table ?? CreateConvertTable()).TryGetValue(strSymbol, out key_int) ? key_int : -1;
            switch (key_int)
            {
                case 0:
                    return " ";
                case 1:
                    return "\n";
                case 2:
                    return shift ? "<" : ",";
                case 3:
                    return shift ? ">" : ".";
                case 4:
                    return shift ? "?" : "/";
                case 5:
                    return shift ? ":" : ";";
                case 6:
                    return shift ? "\"" : "\'";
                case 7:
                    return shift ? "!" : "1";
                case 8:
                    return shift ? "@" : "2";
                case 9:
                    return shift ? "#" : "3";
                case 10:
                    return shift ? "$" : "4";
                case 11:
                    return shift ? "%" : "5";
                case 12:
                    return shift ? "^" : "6";
                case 13:
                    return shift ? "&" : "7";
                case 14:
                    return shift ? "*" : "8";
                case 15:
                    return shift ? "(" : "9";
                case 16:
                    return shift ? ")" : "0";
                case 17:
                    return "";
                case 18:
                    return "";
                default:
                    return strSymbol;
            }
        }
        private static Dictionary<string, int> CreateConvertTable()
        {
            // The names map to the case numbers of the switch in ConvertInputKeyToString, so the
            // two must be changed together. The table is stored in the static field so later calls
            // reuse it.
            var table = new Dictionary<string, int>(19);
            table.Add("Space", 0);
            table.Add("Return", 1);
            table.Add("OemComma", 2);
            table.Add("OemPeriod", 3);
            table.Add("OemQuestion", 4);
            table.Add("OemSemicolon", 5);
            table.Add("OemQuotes", 6);
            table.Add("D1", 7);
            table.Add("D2", 8);
            table.Add("D3", 9);
            table.Add("D4", 10);
            table.Add("D5", 11);
            table.Add("D6", 12);
            table.Add("D7", 13);
            table.Add("D8", 14);
            table.Add("D9", 15);
            table.Add("D0", 16);
            table.Add("LeftShift", 17);
            table.Add("RightShift", 18);
            _convert_table = table;
            return table;
        }
        internal virtual void richEditControl1_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // With the helper off, the list is hidden and keys reach the editor unchanged.
            if (isSpellingHelper == false)
            {
                AssistListBox.Visibility = Visibility.Collapsed;
                return;
            }
            if (e.Key == Key.Escape)
            {
                AssistListBox.Visibility = Visibility.Collapsed;
                return;
            }
            // While the list is visible, Up and Down move focus into it and are marked handled so
            // the caret does not move.
            if (AssistListBox.Visibility == Visibility.Visible && e.Key == Key.Up)
            {
                AssistListBox.Focus();
                e.Handled = true;
            }

            if (AssistListBox.Visibility == Visibility.Visible && e.Key == Key.Down)
            {
                AssistListBox.Focus();
                e.Handled = true;
            }

            // While the list is showing, Enter, Space or Tab pick its first item, and the key is
            // swallowed only if a word was inserted. Example: with prefix "hel" and first item
            // "hello", Space inserts "lo " and the space itself is not typed a second time.
            if (e.Key == Key.Enter || e.Key == Key.Space || e.Key == Key.Tab)
            {
                if ((AssistListBox.Visibility == Visibility.Collapsed) || (AssistListBox.Visibility == Visibility.Hidden))
                    return;
                AssistListBox.SelectedIndex = 0;
                if (InsertAssistWord())
                    e.Handled = true;
            }
        }
        internal virtual void MatchesLastWords(string str, ref bool b)
        {
            // Tests, ignoring case, whether str starts with the current prefix, and reports the
            // result through the ref parameter.
            b = str.ToUpper().StartsWith(sbLastWords.ToString().ToUpper());
        }
        internal virtual void FilterAssistBoxItemsSource()
        {
            int total_num = 0;
            int page = 0;
            // The prefix is trimmed first; an empty prefix clears and hides the list.
            sbLastWords = sbLastWords.Trim();
            if (sbLastWords == "")
            {
                AssistListBox.Items.Clear();
                AssistListBox.Visibility = Visibility.Collapsed;
                return;
            }
            // The first query asks the helper for up to 10 words of kind 1, starting at offset
            // page*10, which is 0 here.
            var basicWords = ClassSpellingHelper.SpellingHelper.Instance.GetSpellWordHelper(ClassSpellingHelper.SpellingHelper.Instance.WordTotalAdBs, ClassSpellingHelper.SpellingHelper.Instance.g_WordNBas, sbLastWords.ToString(), page * 10, 10, 1);
            string otherWords = "";
            // total_num fills the rest of ten slots, less one. With 4 basic words, 10 - 4 - 1 = 5
            // more are requested from the second word set (kind 2). With 9 or more basic words,
            // the second query is skipped.
            int basicCount = Swift.__Global.split(basicWords.Trim(), " ").Count();
            total_num = 10 - basicCount - 1;
            if (basicCount < 9)
            {
                otherWords = ClassSpellingHelper.SpellingHelper.Instance.GetSpellWordHelper(ClassSpellingHelper.SpellingHelper.Instance.WordTotalAd, ClassSpellingHelper.SpellingHelper.Instance.g_WordN, sbLastWords.ToString(), page * 10, total_num, 2);
            }
            else
                otherWords = "";
            // Both results are space-separated word strings. They are joined, split on spaces and
            // loaded into the list in that order, basic words first. If both are empty, the
            // trimmed result is empty and the list is hidden.
            string result = basicWords.Trim() + " " + otherWords.Trim();
            if (result.Trim() != "")
            {
                AssistListBox.Visibility = Visibility.Visible;
                List<string> list = Swift.__Global.split(result.Trim(), " ");
                AssistListBox.Items.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    AssistListBox.Items.Add(list[i]);
                }
            }
            else
                AssistListBox.Visibility = Visibility.Collapsed;
        }
        internal virtual void ResetAssistListBoxLocation()
        {
            // The caret bounds arrive in document units and are converted to pixels using the
            // editor's DPI. The bottom-right corner of that box anchors the list.
            var documentPos = richEditControl1.Document.CaretPosition;
            var rect = richEditControl1.GetBoundsFromPosition(documentPos);
            var rect1 = DevExpress.Office.Utils.Units.DocumentsToPixels(rect, richEditControl1.DpiX, richEditControl1.DpiY);
            var point = new System.Drawing.Point(rect1.Right, rect1.Bottom);

            // The caret is in the editor's pixels; the list's margin is taken in its parent's.
            var p = richEditControl1.TranslatePoint(new System.Windows.Point(point.X, point.Y), (UIElement)AssistListBox.Parent);
            // Each coordinate is kept at 20 or more. X below 20 becomes 20, Y below 20 becomes 20,
            // and a Y of 20 or more gets 20 added. The editor padding is then subtracted and 5
            // added. Example: a point at (300, 150) with no padding gives a margin of (305, 175).
            var pleft = p.X >= 20 ? p.X : 20;
            var ptop = p.Y >= 20 ? p.Y + 20 : 20;
            pleft = pleft - this.richEditControl1.Padding.Left;
            ptop = ptop - this.richEditControl1.Padding.Top;
            // SetCurrentValue changes the margin without replacing any binding or style that also
            // sets it.
            AssistListBox.SetCurrentValue(MarginProperty, new Thickness(pleft + 5, ptop + 5, 0, 0));
        }

        #region TypingEcho Speak
        //按设置朗读输入的字母、单词或句子
        internal virtual void richEditControl1_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            string keyword = "";
            // A read-only editor echoes nothing.
            if (richEditControl1.ReadOnly)
                return;
            // With all three echo settings off, nothing is echoed. A pending UNDO of 2 is still
            // consumed here: the key is marked handled and UNDO resets to 0.
            if ((SettingsRepository.sharedInstance.ByLetter == "0" && SettingsRepository.sharedInstance.ByWord == "0") && SettingsRepository.sharedInstance.BySentence == "0")
            {
                if (UNDO == 2)
                {
                    e.Handled = true;
                    UNDO = 0;
                }
                return;
            }
            // The read mode is read from the settings on every key, so a settings change takes
            // effect at the next key.
            GetReadMode();
            bool shift = false;
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                shift = true;
            else
                shift = false;
            // c is the character for the released key; totalword collects every one of them.
            string c = ConvertInputKeyToString(e.Key, shift);
            totalword = totalword + c;

            switch (m_nReadMode)
            {
                case 0:
                    // Mode 0 echoes each key. While UNDO is 2, digits (codes 48 to 57, "0" to "9")
                    // are not echoed. Example: Key.A gives "A", code 65, so " A" is added.
                    if (UNDO != 2 || Asc(c) < 48 || Asc(c) > 57)
                        m_strFeedBack = m_strFeedBack + " " + c;
                    break;
                case 1:
                    // Mode 1 speaks only at a word terminator, appending the word before it from
                    // getWord.
                    if (ISWordFinish(c) == true)
                        m_strFeedBack = m_strFeedBack + " " + getWord();
                    break;
                case 2:
                    // Mode 2 speaks only at a sentence terminator, appending ", " and the sentence
                    // from getsen.
                    if (c == "\n" || ISSenfinish(c) == true)
                        m_strFeedBack = m_strFeedBack + ", " + getsen();
                    break;
                case 3:
                    if (UNDO != 2 || Asc(c) < 48 || Asc(c) > 57)
                        keyword = c;
                    if (c == "\n" || ISWordFinish(c) == true)
                        keyword = keyword + getWord();
                    // keyword is local and starts empty on each key. Here the letter and, at
                    // a word end, the finished word are joined into one entry.
                    m_strFeedBack = m_strFeedBack + ", " + keyword;
                    break;
                case 4:
                    if (UNDO != 2 || Asc(c) < 48 || Asc(c) > 57)
                        keyword = c;
                    if (c == "\n" || ISWordFinish(c) == true)
                        keyword = keyword + " " + getWord();
                    if (c == "\n" || ISSenfinish(c) == true)
                        keyword = keyword + ", " + getsen();
                    m_strFeedBack = m_strFeedBack + " " + keyword;
                    break;
                case 5:
                    // Mode 5 gives word and sentence without the key itself; keyword is reset
                    // explicitly.
                    keyword = "";
                    if (c == "\n" || ISWordFinish(c) == true)
                        keyword = keyword + " " + getWord();
                    if (c == "\n" || ISSenfinish(c) == true)
                        keyword = keyword + ", " + getsen();
                    m_strFeedBack = m_strFeedBack + " " + keyword;
                    break;
                case 6:
                    // Mode 6 gives the key plus the finished sentence, with no separate word.
                    if (UNDO != 2 || Asc(c) < 48 || Asc(c) > 57)
                        keyword = c;
                    if (c == "\n" || ISSenfinish(c) == true)
                        keyword = keyword + ", " + getsen();
                    m_strFeedBack = m_strFeedBack + " " + keyword;
                    break;
            }
            // Text is spoken, then cleared, only when it holds more than blanks and a lone comma.
            // A feedback of only ", " (for example a shift key in mode 3) is neither spoken nor
            // cleared, so it carries into the next key's text.
            if (m_strFeedBack.Trim() != "" && m_strFeedBack.Trim() != ",")
            {
                var frm = (MainWindow)System.Windows.Application.Current.MainWindow;
                var fvm = (MainWindowViewModel)frm.DataContext;

                // DoEvents runs before the main window's view model is asked to speak the text.
                System.Windows.Forms.Application.DoEvents();
                fvm.SpeakTypingEchoTxt(m_strFeedBack);
                m_strFeedBack = "";
            }
            // An UNDO of 2 is consumed after one key and reset to 0.
            if (UNDO == 2)
            {
                e.Handled = true;
                UNDO = 0;
            }
        }
        #endregion
        //listbox之间的切换
        internal virtual void ListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            // The sender must be a ListBoxItem. Only items whose content is a Label act: the label
            // text "Find" or "Replace" calls the matching popup handler directly with null event
            // arguments.
            ListBoxItem lbi = (ListBoxItem)sender;
            if (lbi.Content is Label)
            {
                Label lb = (Label)lbi.Content;
                string flagstr = (string)(lb.Content);
                switch (flagstr)
                {
                    case "Find":
                        btnPopFind_Click(sender, null);
                        break;
                    case "Replace":
                        btnPopReplace_Click(sender, null);
                        break;
                    default:
                        break;
                }
            }
        }

        internal virtual void richEditControl1_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
        }

        internal virtual void richEditControl1_ContentChanged(object sender, System.EventArgs e)
        {
        }

        #region SpellingHelper

        internal virtual void btnSpellingHelperOn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Free)
            {
                mw.ShowConfigureWindow(ClsUtils.Upgrade.WordPrediction);
                return;
            }
            var viewModel = (DXRichEditorViewModel)DataContext;
            // This handler switches the helper off (false) in both the view model and
            // isSpellingHelper. The Free version gets the configure window instead.
            viewModel.SpellingHelperOn = false;
            isSpellingHelper = false;
            this.richEditControl1.Focus();
        }

        internal virtual void btnSpellingHelperOff_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Free)
            {
                mw.ShowConfigureWindow(ClsUtils.Upgrade.WordPrediction);
                return;
            }
            var viewModel = (DXRichEditorViewModel)DataContext;
            // This handler switches the helper on and hides any list left over from before.
            viewModel.SpellingHelperOn = true;
            isSpellingHelper = true;
            AssistListBox.Visibility = Visibility.Collapsed;
            this.richEditControl1.Focus();
        }


        internal virtual void richEditControl1_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Runs after each key while the helper is on, keeping sbLastWords in step with the
            // word at the caret.
            if (isSpellingHelper == false)
                return;
            if (e.Key == Key.Escape)
            {
                AssistListBox.Visibility = Visibility.Collapsed;
                return;
            }
            // Backspace with a prefix re-reads the word at the caret, but the list contents are
            // not refiltered here. With no prefix, the list is hidden.
            if (e.Key == Key.Back)
            {
                if (sbLastWords.Length > 0)
                    sbLastWords = getWordForSH();
                else
                {
                    sbLastWords = "";
                    AssistListBox.Visibility = Visibility.Collapsed;
                }
            }
            else if (!(e.Key == Key.Enter || e.Key == Key.Space || e.Key == Key.Tab))
            {

                // Enter, Space and Tab are left to PreviewKeyDown. Down moves focus to the list.
                // Every other key repositions the list, reads the word at the caret and refilters.
                if (e.Key == Key.Down)
                {
                    AssistListBox.Focus();
                }
                else
                {           
                    ResetAssistListBoxLocation();
                    sbLastWords = getWordForSH();
                    FilterAssistBoxItemsSource();
                }
            }
        }
        internal virtual string getWordForSH()
        {
            try
            {
                System.Windows.Forms.Application.DoEvents();
                string all_text = richEditControl1.Document.Text.Replace("\n", "");
                int position = richEditControl1.Document.CaretPosition.ToInt();
                string str_before = all_text.Substring(0, position);
                string wordtag = ". ;,?!\"\n\r";
                char[] chars = wordtag.ToCharArray();
                int position2 = str_before.LastIndexOfAny(chars);
                if (position2 == -1)
                {
                    str_before = str_before.Replace("\t", "");
                    return str_before.Trim();
                }
                string res = str_before.Substring(position2 + 1, str_before.Length - position2 - 1);
                res = res.Replace("\t", "");
                return res.Trim();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        #endregion


        internal virtual void richEditControl1_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
        }

        internal virtual void richEditControl1_DocumentLoaded(object sender, EventArgs e)
        {
            // Clears the main window's loading state. The first section's footer is replaced with
            // "Page " followed by a PAGE field, and fields are updated before EndUpdateFooter.
            // Fonts and zoom are then reapplied from the settings, DoEvents runs, and GetBookMark
            // is called on the main view model.
            var mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            var model = (MainWindowViewModel)mw.DataContext;
            model.IsPopLoadDocument = false;
            var sc = richEditControl1.Document.Sections[0];
            SubDocument footer = sc.BeginUpdateFooter();
            footer.Delete(footer.Range);
            footer.InsertText(footer.CreatePosition(footer.Range.End.ToInt()), "Page ");
            footer.Fields.Create(footer.CreatePosition(footer.Range.End.ToInt()), "PAGE");
            footer.Fields.Update();
            sc.EndUpdateFooter(footer);
            RefreshRichTextEditorFont();
            System.Windows.Forms.Application.DoEvents();
            model.GetBookMark();
        }


        internal virtual void AssistListBox_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A mouse release inserts the selected item as Enter would. Focus and caret are set
            // again after InsertAssistWord has done the same.
            InsertAssistWord();
            this.richEditControl1.Focus();
            this.richEditControl1.ShowCaret();
        }

        /// <summary>
        /// Fields behind the internal properties below. _ccWin creates one CCWindow along with each
        /// view, and btnCC_Click replaces it once it has been closed.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _actionTimer = new System.Windows.Threading.DispatcherTimer();
        private string _feedBack = "";
        /// <summary>
        /// Holds a value from 0 to 6 set by GetReadMode.
        /// </summary>
        private int _readMode = 0;
        private DevExpress.Xpf.SpellChecker.SpellChecker _checker = new DevExpress.Xpf.SpellChecker.SpellChecker();
        private bool _isAssistKeyPressed = false;
        private string _sbLastWords = "";
        private CCWindow _ccWin = new CCWindow();
        /// <summary>
        /// The value 2 suppresses echoing of digits until one key has been processed, after which
        /// it returns to 0.
        /// </summary>
        private int _undo = 0;
        private string _totalword = "";
        private string _totalsen = "";
        /// <summary>
        /// Starts false, so the suggestion list stays off until it is switched on.
        /// </summary>
        private bool _isSpellingHelper = false;

        /// <summary>
        /// Backing fields for the dependency properties, filled once in the static constructor; the
        /// public static properties expose them.
        /// </summary>
        private static DependencyProperty _startPosProperty;
        private static DependencyProperty _lengthProperty;
        private static DependencyProperty _caretPosProperty;
        private static DependencyProperty _saveDocumentProperty;
        private static DependencyProperty _startColorPosProperty;
        private static DependencyProperty _lengthColorProperty;
        private static DependencyProperty _openDocumentProperty;
        private static DependencyProperty _documentContentProperty;
        private static DependencyProperty _autoAddWhiteSpaceAfterTriggeredProperty;
        private static DependencyProperty _contentAssistSourceProperty;
        private static DependencyProperty _contentAssistTriggersProperty;

        internal virtual System.Windows.Threading.DispatcherTimer actionTimer {
            get {return _actionTimer; }
            set { _actionTimer = value; }
        }

        internal virtual string m_strFeedBack {
            get { return _feedBack; }
            set { _feedBack = value; }
        }

        internal virtual int m_nReadMode {
            get { return _readMode; }
            set { _readMode = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// StartPos and Length together select a range through OnCaptionPropertyChanged.
        /// </summary>
        public virtual int? StartPos
        {
            get { return (int?)GetValue(_startPosProperty); }
            set { SetValue(_startPosProperty, value); }
        }
        public virtual int? Length
        {
            get { return (int?)GetValue(_lengthProperty); }
            set { SetValue(_lengthProperty, value); }
        }
        public static DependencyProperty TextSelectionStartPosProperty
        {
            get {return _startPosProperty; }
            set {_startPosProperty = value; }
        }
        public static DependencyProperty TextSelectionLengthPosProperty
        {
            get {return _lengthProperty; }
            set {_lengthProperty = value; }
        }
        public virtual int? CaretPos
        {
            get { return (int?)GetValue(_caretPosProperty); }
            set { SetValue(_caretPosProperty, value); }
        }
        public static DependencyProperty CaretPosProperty
        {
            get {return _caretPosProperty; }
            set {_caretPosProperty = value; }
        }
        /// <summary>
        /// A one-shot save request; see OnSaveDocumentPropertyChanged.
        /// </summary>
        public virtual bool? SaveDocument
        {
            get { return (bool?)GetValue(_saveDocumentProperty); }
            set { SetValue(_saveDocumentProperty, value); }
        }
        public static DependencyProperty SaveDocumentProperty
        {
            get {return _saveDocumentProperty; }
            set {_saveDocumentProperty = value; }
        }
        public virtual int? StartColorPos
        {
            get { return (int?)GetValue(_startColorPosProperty); }
            set { SetValue(_startColorPosProperty, value); }
        }
        public virtual int? LengthColor
        {
            get { return (int?)GetValue(_lengthColorProperty); }
            set { SetValue(_lengthColorProperty, value); }
        }
        public static DependencyProperty TextColorStartPosProperty
        {
            get {return _startColorPosProperty; }
            set {_startColorPosProperty = value; }
        }
        public static DependencyProperty TextColorLenProperty
        {
            get {return _lengthColorProperty; }
            set {_lengthColorProperty = value; }
        }
        /// <summary>
        /// Holds "NEWDOC", an empty string for no document, or a file path to load.
        /// </summary>
        public virtual string OpenDocument
        {
            get { return GetValue(_openDocumentProperty) as string; }
            set { SetValue(_openDocumentProperty, value); }
        }
        public static DependencyProperty OpenDocumentProperty
        {
            get {return _openDocumentProperty; }
            set {_openDocumentProperty = value; }
        }
        /// <summary>
        /// Set from the editor text after a new or loaded document. Later edits go to the view
        /// model's FileContent, not here.
        /// </summary>
        public virtual string DocumentContent
        {
            get { return GetValue(_documentContentProperty) as string; }
            set { SetValue(_documentContentProperty, value); }
        }
        public static DependencyProperty DocumentContentProperty
        {
            get {return _documentContentProperty; }
            set {_documentContentProperty = value; }
        }

        internal virtual DevExpress.Xpf.SpellChecker.SpellChecker checker {
            get { return _checker; }
            set { _checker = value; }
        }

        internal virtual bool IsAssistKeyPressed {
            get { return _isAssistKeyPressed; }
            set { _isAssistKeyPressed = value; }
        }

        /// <summary>
        /// Read by InsertAssistWord. Its default is true, which appends a space after each inserted
        /// suggestion.
        /// </summary>
        public virtual bool AutoAddWhiteSpaceAfterTriggered
        {
            get
            {
                return (bool)this.GetValue(AutoAddWhiteSpaceAfterTriggeredProperty);
            }
            set
            {
                this.SetValue(AutoAddWhiteSpaceAfterTriggeredProperty, value);
            }
        }
        public static DependencyProperty AutoAddWhiteSpaceAfterTriggeredProperty
        {
            get {return _autoAddWhiteSpaceAfterTriggeredProperty; }
            set {_autoAddWhiteSpaceAfterTriggeredProperty = value; }
        }
        public virtual IList<string> ContentAssistSource
        {
            get { return (IList<string>)GetValue(_contentAssistSourceProperty); }
            set { SetValue(_contentAssistSourceProperty, value); }
        }
        public static DependencyProperty ContentAssistSourceProperty
        {
            get {return _contentAssistSourceProperty; }
            set {_contentAssistSourceProperty = value; }
        }
        public virtual IList<char> ContentAssistTriggers
        {
            get { return (IList<char>)GetValue(_contentAssistTriggersProperty); }
            set { SetValue(_contentAssistTriggersProperty, value); }
        }
        public static DependencyProperty ContentAssistTriggersProperty
        {
            get {return _contentAssistTriggersProperty; }
            set {_contentAssistTriggersProperty = value; }
        }

        static DXRichEditorView()
        {
            // StartPos and Length share OnCaptionPropertyChanged; StartColorPos and LengthColor
            // share OnColorPropertyChanged.
            _startPosProperty = DependencyProperty.Register("StartPos", typeof(int), typeof(DXRichEditorView), new PropertyMetadata(default(int), OnCaptionPropertyChanged));
            _lengthProperty = DependencyProperty.Register("Length", typeof(int), typeof(DXRichEditorView), new PropertyMetadata(default(int), OnCaptionPropertyChanged));
            _caretPosProperty = DependencyProperty.Register("CaretPos", typeof(int), typeof(DXRichEditorView), new PropertyMetadata(default(int), OnCursorPosPropertyChanged));
            // SaveDocument starts false, and OpenDocument and DocumentContent start as the empty
            // string, so the first assignment of a path or NEWDOC raises the callback.
            _saveDocumentProperty = DependencyProperty.Register("SaveDocument", typeof(bool), typeof(DXRichEditorView), new PropertyMetadata(false, OnSaveDocumentPropertyChanged));
            _startColorPosProperty = DependencyProperty.Register("StartColorPos", typeof(int), typeof(DXRichEditorView), new PropertyMetadata(default(int), OnColorPropertyChanged));
            _lengthColorProperty = DependencyProperty.Register("LengthColor", typeof(int), typeof(DXRichEditorView), new PropertyMetadata(default(int), OnColorPropertyChanged));
            _openDocumentProperty = DependencyProperty.Register("OpenDocument", typeof(string), typeof(DXRichEditorView), new PropertyMetadata(string.Empty, OnOpenDocumentPropertyChanged));
            _documentContentProperty = DependencyProperty.Register("DocumentContent", typeof(string), typeof(DXRichEditorView), new PropertyMetadata(string.Empty, OnDocumentContentPropertyChanged));
            _autoAddWhiteSpaceAfterTriggeredProperty = DependencyProperty.Register("AutoAddWhiteSpaceAfterTriggered", typeof(bool), typeof(DXRichEditorView), new UIPropertyMetadata(true));
            // These UIPropertyMetadata defaults are single list instances shared by every
            // DXRichEditorView that does not set its own value.
            _contentAssistSourceProperty = DependencyProperty.Register("ContentAssistSource", typeof(IList<string>), typeof(DXRichEditorView), new UIPropertyMetadata(new List<string>()));
            _contentAssistTriggersProperty = DependencyProperty.Register("ContentAssistTriggers", typeof(IList<char>), typeof(DXRichEditorView), new UIPropertyMetadata(new List<char>()));
            
        }
        /// <summary>
        /// Holds the word prefix the suggestion list is filtered by.
        /// </summary>
        internal virtual string sbLastWords {
            get { return _sbLastWords; }
            set { _sbLastWords = value; }
        }

        internal virtual CCWindow ccWin {
            get { return _ccWin; }
            set { _ccWin = value; }
        }

        internal virtual int UNDO {
            get { return _undo; }
            set { _undo = value; }
        }

        internal virtual string totalword {
            get { return _totalword; }
            set { _totalword = value; }
        }

        internal virtual string totalsen {
            get { return _totalsen; }
            set { _totalsen = value; }
        }

        internal virtual bool isSpellingHelper {
            get { return _isSpellingHelper; }
            set { _isSpellingHelper = value; }
        }
    }
}
