// Stand-in for the DevExpress.Xpf.DocumentViewer types that the PDF page names: the search parameter and
// the selection event.
using System;
using System.Windows;

namespace DevExpress.Xpf.DocumentViewer
{
    public class TextSearchParameter
    {
        /// <summary>The page, counted from 1, where the search starts.</summary>
        public int CurrentPage { get; set; }
        public string Text { get; set; }
    }

    public class SelectionEventArgs : EventArgs { }

    public delegate void SelectionEventHandler(DependencyObject d, SelectionEventArgs e);
}
