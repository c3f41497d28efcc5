/*
 * Wraps a DevExpress rich edit control in a WPF user control driven by bindable dependency
 * properties. DocumentContent replaces the text, StartPos and Length select and scroll to a span,
 * and StartColorPos and LengthColor give one span a yellow background. Each property's static
 * change callback first raises PropertyChanged for the affected names and then calls a virtual
 * instance handler that does the editor work. ChangeDocFontFamily applies the font name and size
 * from the RichTextBoxExViewModel data context to all text. The selection and scrolling calls sit
 * in try blocks that ignore any exception.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GALMENIX.View
{
    public partial class RichTextBoxExView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps a subscriber removed between the null check and
            // the call from causing a null reference.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public RichTextBoxExView()
        {
            // InitializeComponent creates richEditControl1 from the XAML, so it must run before
            // the editor options below are touched.
            InitializeComponent();
            //in order to hide the horizontal and vertical ruler we need to set the corresponding properties to false
            richEditControl1.Options.HorizontalRuler.Visibility = RichEditRulerVisibility.Hidden;
            richEditControl1.Options.VerticalRuler.Visibility = RichEditRulerVisibility.Hidden;
            richEditControl1.ActiveViewType = RichEditViewType.Simple;
        }

        /// <summary>
        /// Called after each DocumentContent change; because it is virtual, a derived view can
        /// reapply its font settings there.
        /// </summary>
        public virtual void RefreshRichTextEditorFont()
        {
        }

        /// <summary>
        /// This method is used to change fontfamily of entire document
        /// </summary>
        internal virtual void ChangeDocFontFamily()
        {
            try
            {
                // A DataContext that is not a RichTextBoxExViewModel makes this cast throw, and
                // the catch below ignores it, leaving the document unchanged.
                var context = (RichTextBoxExViewModel)DataContext;
                // Selecting everything makes the selection the range for the character update, so
                // the font change covers the whole document.
                richEditControl1.SelectAll();
                DocumentRange range = richEditControl1.Document.Selection;
                CharacterProperties cp = richEditControl1.Document.BeginUpdateCharacters(range);
                cp.FontName = context.FontNameVal;
                cp.FontSize = (float)context.FontSizeVal;
                // EndUpdateCharacters must pair with BeginUpdateCharacters for the changed
                // properties to be applied.
                richEditControl1.Document.EndUpdateCharacters(cp);
                // Collapsing the selection to an empty range at 0 removes the select-all highlight
                // and puts the caret at the start, which ScrollToCaret then brings into view.
                range = richEditControl1.Document.CreateRange(0, 0);
                richEditControl1.Document.Selection = range;
                richEditControl1.ScrollToCaret();
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Shared by StartPos and Length, so setting both runs the selection twice, the first time
        /// with the other property's old value; both names are notified since either may have moved
        /// the span.
        /// </summary>
        internal static void OnCaptionPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var obj = ((RichTextBoxExView)dependencyObject);
            obj.OnPropertyChanged("Length");
            obj.OnPropertyChanged("StartPos");
            obj.OnCaptionPropertyChanged(e);
        }

        internal virtual void OnCaptionPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Null values count as 0, so StartPos 10 and Length 5 select the five characters from
            // position 10, and Length 0 only places an empty selection there. Only the selection
            // and scrolling below are inside the try.
            DocumentRange range = richEditControl1.Document.CreateRange(StartPos.GetValueOrDefault(), Length.GetValueOrDefault());
            try
            {
                richEditControl1.Document.Selection = range;
                richEditControl1.ScrollToCaret();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shared by StartColorPos and LengthColor, so, as with the selection, setting both
        /// highlights twice, first with the other property's old value.
        /// </summary>
        internal static void OnColorPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var obj = ((RichTextBoxExView)dependencyObject);
            obj.OnPropertyChanged("LengthColor");
            obj.OnPropertyChanged("StartColorPos");
            obj.OnColorPropertyChanged(e);
        }

        internal virtual void OnColorPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            DocumentRange range = richEditControl1.Document.CreateRange(StartColorPos.GetValueOrDefault(), LengthColor.GetValueOrDefault());
            SetLineRangeFormatting(range, System.Drawing.Color.Yellow);
            try
            {
                // Only the caret moves, to the start of the highlighted span; the selection itself
                // is left as it was.
                richEditControl1.Document.CaretPosition = range.Start;
                richEditControl1.ScrollToCaret();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Every character's background is reset to transparent before the given range is colored,
        /// so only one span stays highlighted; highlighting 20–30 and then 40–45 leaves just 40–45
        /// colored. The reset must come first or it would wipe out the new color.
        /// </summary>
        internal virtual void SetLineRangeFormatting(DocumentRange currentLineRange, System.Drawing.Color rangeColor)
        {
            DocumentRange fullTextRange = richEditControl1.Document.CreateRange(0, richEditControl1.Document.Text.Length);
            CharacterProperties characterPropertiesFullText = richEditControl1.Document.BeginUpdateCharacters(fullTextRange);
            characterPropertiesFullText.BackColor = System.Drawing.Color.Transparent;
            richEditControl1.Document.EndUpdateCharacters(characterPropertiesFullText);
            CharacterProperties characterPropertiesCurrentLineRange = richEditControl1.Document.BeginUpdateCharacters(currentLineRange);
            characterPropertiesCurrentLineRange.BackColor = rangeColor;
            richEditControl1.Document.EndUpdateCharacters(characterPropertiesCurrentLineRange);
        }

        /// <summary>
        /// Bound start of the selection; the registered default is 0, and GetValueOrDefault in the
        /// handler maps null to 0.
        /// </summary>
        public virtual int? StartPos
        {
            get
            {
                return (int?)GetValue(TextSelectionStartPosProperty);
            }
            set
            {
                SetValue(TextSelectionStartPosProperty, value);
            }
        }

        /// <summary>
        /// Bound selection length, counted from StartPos.
        /// </summary>
        public virtual int? Length
        {
            get
            {
                return (int?)GetValue(TextSelectionLengthPosProperty);
            }
            set
            {
                SetValue(TextSelectionLengthPosProperty, value);
            }
        }

        public static DependencyProperty TextSelectionStartPosProperty
        {
            get;
            set;
        }

        public static DependencyProperty TextSelectionLengthPosProperty
        {
            get;
            set;
        }

        static RichTextBoxExView()
        {
            // Registered names match the CLR wrapper names; the two selection properties share one
            // callback, as do the two highlight properties.
            TextSelectionStartPosProperty = DependencyProperty.Register("StartPos", typeof(int), typeof(RichTextBoxExView), new PropertyMetadata(0, OnCaptionPropertyChanged));
            TextSelectionLengthPosProperty = DependencyProperty.Register("Length", typeof(int), typeof(RichTextBoxExView), new PropertyMetadata(0, OnCaptionPropertyChanged));
            TextColorStartPosProperty = DependencyProperty.Register("StartColorPos", typeof(int), typeof(RichTextBoxExView), new PropertyMetadata(0, OnColorPropertyChanged));
            TextColorLenProperty = DependencyProperty.Register("LengthColor", typeof(int), typeof(RichTextBoxExView), new PropertyMetadata(0, OnColorPropertyChanged));
            DocumentContentProperty = DependencyProperty.Register("DocumentContent", typeof(string), typeof(RichTextBoxExView), new PropertyMetadata(string.Empty, OnDocumentContentPropertyChanged));
        }

        internal static void OnDocumentContentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Notification is raised before the editor text is replaced.
            var obj = ((RichTextBoxExView)dependencyObject);
            obj.OnPropertyChanged("DocumentContent");
            obj.OnDocumentContentPropertyChanged(e);
        }

        internal virtual void OnDocumentContentPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Replaces the whole editor content with the bound string; the registered default is
            // an empty string.
            richEditControl1.Document.Text = DocumentContent;
            RefreshRichTextEditorFont();
        }

        /// <summary>
        /// Bound start of the highlighted span, default 0.
        /// </summary>
        public virtual int? StartColorPos
        {
            get
            {
                return (int?)GetValue(TextColorStartPosProperty);
            }
            set
            {
                SetValue(TextColorStartPosProperty, value);
            }
        }

        /// <summary>
        /// Bound length of the highlighted span, counted from StartColorPos.
        /// </summary>
        public virtual int? LengthColor
        {
            get
            {
                return (int?)GetValue(TextColorLenProperty);
            }
            set
            {
                SetValue(TextColorLenProperty, value);
            }
        }

        public static DependencyProperty TextColorStartPosProperty
        {
            get;
            set;
        }

        public static DependencyProperty TextColorLenProperty
        {
            get;
            set;
        }

        public virtual string DocumentContent
        {
            get
            {
                // The as cast means a value that is not a string reads back as null.
                return this.GetValue(DocumentContentProperty) as string;
            }

            set
            {
                SetValue(DocumentContentProperty, value);
            }
        }

        public static DependencyProperty DocumentContentProperty
        {
            get;
            set;
        }
    }
}
