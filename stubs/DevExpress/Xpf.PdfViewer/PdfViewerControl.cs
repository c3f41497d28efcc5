// Stand-in for DevExpress.Xpf.PdfViewer.PdfViewerControl (and DevExpress.Pdf.PdfTextSearchResults): a plain
// WPF control that shows the current page's text, read from the PDF file by PdfDocumentProcessor, instead of
// drawing the page. Page Down / Page Up turn the pages; the zoom scales the text; text can be selected and
// searched.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Pdf;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Pdf
{
    public class PdfTextSearchResults
    {
    }
}

namespace DevExpress.Xpf.PdfViewer
{
    public class PdfSelectionResults
    {
        internal PdfSelectionResults(string text) { Text = text; }
        public string Text { get; }
    }

    /// <summary>The document the viewer shows: one text per page.</summary>
    public class PdfViewerDocument
    {
        readonly PdfViewerControl viewer;
        internal PdfViewerDocument(PdfViewerControl viewer, List<string> pages) { this.viewer = viewer; Pages = pages; }

        public IReadOnlyList<string> Pages { get; }

        public PdfSelectionResults SelectionResults { get { return new PdfSelectionResults(viewer.View.SelectedText); } }

        /// <summary>Finds the text after the selection on the start page, then on the pages after it, going round
        /// to the first; the match is shown selected.</summary>
        public PdfTextSearchResults PerformSearch(TextSearchParameter parameter)
        {
            int first = Math.Max(1, Math.Min(parameter.CurrentPage, Pages.Count));
            for (int i = 0; i <= Pages.Count && !string.IsNullOrEmpty(parameter.Text); i++)
            {
                int page = (first - 1 + i) % Math.Max(1, Pages.Count) + 1;
                int from = i == 0 && page == viewer.CurrentPageNumber ? viewer.View.SelectionStart + viewer.View.SelectionLength : 0;
                int at = page <= Pages.Count ? Pages[page - 1].IndexOf(parameter.Text, Math.Min(from, Pages[page - 1].Length), StringComparison.CurrentCultureIgnoreCase) : -1;
                if (at < 0) continue;
                viewer.CurrentPageNumber = page;
                viewer.View.Select(at, parameter.Text.Length);
                viewer.View.Focus();
                return new PdfTextSearchResults();
            }
            return new PdfTextSearchResults();
        }
    }

    public class PdfViewerControl : ContentControl
    {
        internal readonly TextBox View = new TextBox
        {
            IsReadOnly = true, TextWrapping = TextWrapping.Wrap, AcceptsReturn = true,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto, FontSize = BaseFontSize, Padding = new Thickness(24)
        };
        const double BaseFontSize = 14;
        object documentSource;
        int currentPage;
        double zoom = 1;

        public PdfViewerControl()
        {
            Content = View;
            Document = new PdfViewerDocument(this, new List<string>());
            CloseDocumentCommand = new CloseCommand(this);
            View.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.PageDown && currentPage < Document.Pages.Count) { CurrentPageNumber++; e.Handled = true; }
                else if (e.Key == Key.PageUp && currentPage > 1) { CurrentPageNumber--; e.Handled = true; }
            };
            View.PreviewMouseLeftButtonUp += (s, e) => SelectionEnded?.Invoke(this, new SelectionEventArgs());
        }

        public event RoutedEventHandler CurrentPageNumberChanged;
        public event RoutedEventHandler DocumentLoaded;
        public event SelectionEventHandler SelectionEnded;

        public PdfViewerDocument Document { get; private set; }
        public ICommand CloseDocumentCommand { get; }

        /// <summary>The path of the PDF to show. The page shown before goes to 0; the document is loaded at page 1,
        /// DocumentLoaded is raised, and then the page change from 0 to 1.</summary>
        public object DocumentSource
        {
            get { return documentSource; }
            set
            {
                var processor = new PdfDocumentProcessor();
                processor.LoadDocument((string)value);
                var pages = new List<string>();
                for (int i = 1; i <= processor.Document.PageTexts.Count; i++) pages.Add(processor.GetPageText(i));
                Close();
                documentSource = value;
                Document = new PdfViewerDocument(this, pages);
                if (pages.Count > 0) { currentPage = 1; View.Text = pages[0]; View.ScrollToHome(); }
                DocumentLoaded?.Invoke(this, new RoutedEventArgs());
                if (currentPage != 0) CurrentPageNumberChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        /// <summary>Counted from 1; a number outside the document is not taken.</summary>
        public int CurrentPageNumber
        {
            get { return currentPage; }
            set
            {
                if (value < 1 || value > Document.Pages.Count || value == currentPage) return;
                currentPage = value;
                View.Text = Document.Pages[value - 1];
                View.ScrollToHome();
                CurrentPageNumberChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        public double ZoomFactor
        {
            get { return zoom; }
            set { zoom = value; View.FontSize = BaseFontSize * value; }
        }

        /// <summary>The page goes to 0, and a page shown before is told as a page change.</summary>
        void Close()
        {
            bool shown = currentPage != 0;
            documentSource = null;
            Document = new PdfViewerDocument(this, new List<string>());
            currentPage = 0;
            View.Text = "";
            if (shown) CurrentPageNumberChanged?.Invoke(this, new RoutedEventArgs());
        }

        class CloseCommand : ICommand
        {
            readonly PdfViewerControl viewer;
            public CloseCommand(PdfViewerControl viewer) { this.viewer = viewer; }
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) { return true; }
            public void Execute(object parameter) { viewer.Close(); }
        }
    }
}
