/*
 * Code-behind for a list that holds two kinds of item view models: document and capture-document.
 * Double-clicking an item runs that item's open command. A selection change keeps each model's
 * selected flag in step with the list box's current selection.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Collections;

namespace GALMENIX.View
{
    public partial class DocumentListView
    {
        /// <summary>
        /// Sender is the clicked ListBoxItem, so its DataContext is the bound view model. Any item
        /// that is not a DocumentViewModel is handled as a CaptureDocumentViewModel.
        /// </summary>
        internal virtual void ListBoxMouseDoubleClick(object sender, System.EventArgs e)
        {

            ListBoxItem item = (ListBoxItem)sender;
            if (item.DataContext is DocumentViewModel)
            {
                DocumentViewModel vo = (DocumentViewModel)item.DataContext;
                vo.OpenDocumentCommand.Execute(null);
            } else
            {
                CaptureDocumentViewModel vo = (CaptureDocumentViewModel)item.DataContext;
                vo.OpenDocumentCommand.Execute(null);
            }


           
        }
        public DocumentListView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Clears every item's selected flag, then sets the flag of the new selection only, so
        /// after the call at most one item reports selected. Example: with A (document, flagged)
        /// and B (capture) listed, selecting B sets A.DocumentSelected false, then B.FolderSelected
        /// true.
        /// </summary>
        internal virtual void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox box = (ListBox)sender;
            ItemCollection items = box.Items;
            if (items != null)
            {
                // Enumerates the items by hand and disposes the enumerator in finally, as a
                // foreach loop would.
                IEnumerator enumerator = ((IEnumerable)items).GetEnumerator();
                if (enumerator != null)
                {
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            object item = enumerator.Current;
                            if( item is DocumentViewModel)
                            {
                                DocumentViewModel vo = (DocumentViewModel)item;
                                // Assigns only when the flag is set, so items that are already
                                // clear get no property write.
                                if (vo.DocumentSelected == true)
                                {
                                    vo.DocumentSelected = false;
                                }
                            } else
                            {
                                CaptureDocumentViewModel vo = (CaptureDocumentViewModel)item;
                                if (vo.FolderSelected == true)
                                {
                                    vo.FolderSelected = false;
                                }
                            }
                           
                           
                        }
                    }
                    finally
                    {
                        System.IDisposable disposable = enumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }

            // SelectedItem is null when the selection was cleared, and then every flag stays
            // false.
            if (box.SelectedItem != null)
            {
                if (box.SelectedItem is DocumentViewModel)
                {
                    DocumentViewModel vo = (DocumentViewModel)box.SelectedItem;
                    vo.DocumentSelected = true;
                }
                else
                {
                    CaptureDocumentViewModel vo = (CaptureDocumentViewModel)box.SelectedItem;
                    vo.FolderSelected = true;
                }



            }
        }
    }
}
