/*
 * Keeps the reader's document list and per-document reading position on top of the BookList and
 * OcrManager singletons, reached through one shared instance created on first use of
 * sharedInstance. The constructor loads BookList before anything else can read it. Position
 * lookups and bookmark saves first look for a book whose OriPath equals the given path. If none
 * matches, they look for an OCR folder whose PDF resolves to that path; the PDF path is the
 * folder's last path segment plus ".pdf" under the document path. GetDocuments rebuilds the cached
 * Document list from BookList on every call instead of keeping earlier additions.
 */
namespace GALMENIX
{
    using NaturalReaderModel;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public class DocumentRepository
    {
        /// <summary>
        /// Cache of Document entries. GetDocuments clears and refills it, so entries added by
        /// AddDocument last only until the next listing.
        /// </summary>
        private List<Document> docs;

        internal virtual void SaveDocument()
        {
            BookList.SharedInstance().addABook("abc", "Local", Application.StartupPath + "//1.pdf", Application.StartupPath + "//1.pdf");
        }

        internal DocumentRepository()
        {
            // A fresh instance has no list yet, so this creates an empty one.
            if (this._docs == null)
            {
                this._docs = new List<Document>();
            }
            // Loading here means the first access to sharedInstance reads the stored book list
            // before any lookup below runs.
            BookList.SharedInstance().load();
        }

        /// <summary>
        /// Returns the saved page for a path: the first book whose OriPath matches exactly, else
        /// the first matching OCR folder, else 1, so an unknown document opens on its first page.
        /// </summary>
        internal virtual int getcurrentPage(string filepath)
        {
            List<Book> books = BookList.SharedInstance().Books;
            if (books != null)
            {
                foreach (Book book in books)
                {
                    if (book.OriPath == filepath)
                    {
                        return book.CurrentPage;
                    }
                }
            }
            List<Ocr> ocrList = OcrManager.SharedInstance().OcrList;
            if (ocrList != null)
            {
                foreach (Ocr ocr in ocrList)
                {
                    // Example: a folder path ending in Scan1 gives name "Scan1" and the candidate
                    // getDocumentPath() + "Scan1.pdf". FullName makes that candidate absolute, so
                    // filepath only matches when it is given as a full path in the same form.
                    FileInfo info = new FileInfo(ocr.FolderPath);
                    string name = info.Name;
                    string pdfPath = ClsUtils.sharedInstance.getDocumentPath() + name + ".pdf";
                    if (new FileInfo(pdfPath).FullName == filepath)
                    {
                        return ocr.CurrentPage;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Unlike getcurrentPage, a book match only records its sentence and the OCR folders are
        /// still searched, so a matching folder overrides the book. With no match the result is 0.
        /// </summary>
        internal virtual int getcurrentSentence(string filepath)
        {
            int num = 0;
            List<Book> books = BookList.SharedInstance().Books;
            if (books != null)
            {
                foreach (Book book in books)
                {
                    if (book.OriPath == filepath)
                    {
                        num = book.CurrentSentence;
                        break;
                    }
                }
            }
            List<Ocr> ocrList = OcrManager.SharedInstance().OcrList;
            if (ocrList != null)
            {
                foreach (Ocr ocr in ocrList)
                {
                    FileInfo info = new FileInfo(ocr.FolderPath);
                    string name = info.Name;
                    string pdfPath = ClsUtils.sharedInstance.getDocumentPath() + name + ".pdf";
                    if (new FileInfo(pdfPath).FullName == filepath)
                    {
                        return ocr.CurrentSentence;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Writes page and sentence to the first match, book before OCR folder, and persists it
        /// through the owning singleton's update call. A book match returns before folders are
        /// checked, and a path with no match saves nothing.
        /// </summary>
        internal virtual void saveBookMark(string filepath, int currentpage, int currentsen)
        {
            List<Book> books = BookList.SharedInstance().Books;
            if (books != null)
            {
                foreach (Book book in books)
                {
                    if (book.OriPath == filepath)
                    {
                        book.CurrentPage = currentpage;
                        book.CurrentSentence = currentsen;
                        BookList.SharedInstance().updateABook(book);
                        return;
                    }
                }
            }
            List<Ocr> ocrList = OcrManager.SharedInstance().OcrList;
            if (ocrList != null)
            {
                foreach (Ocr ocr in ocrList)
                {
                    FileInfo info = new FileInfo(ocr.FolderPath);
                    string name = info.Name;
                    string pdfPath = ClsUtils.sharedInstance.getDocumentPath() + name + ".pdf";
                    if (new FileInfo(pdfPath).FullName == filepath)
                    {
                        ocr.CurrentPage = currentpage;
                        ocr.CurrentSentence = currentsen;
                        OcrManager.SharedInstance().updateOcr(ocr);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Registers the file with BookList using the same path for both path arguments, then adds
        /// a Document with an empty third argument to the cache.
        /// </summary>
        internal virtual void AddDocument(string filepath, string title)
        {
            BookList.SharedInstance().addABook(title, "Local", filepath, filepath);
            this._docs.Add(Document.CreateDocument(filepath, title, ""));
        }

        /// <summary>
        /// Removes only the first book whose OriPath matches. The title is not used, OCR folders
        /// are untouched, and the cache changes only at the next GetDocuments.
        /// </summary>
        internal virtual void RemoveDocument(string filepath, string title)
        {
            List<Book> books = BookList.SharedInstance().Books;
            if (books != null)
            {
                foreach (Book book in books)
                {
                    if (book.OriPath == filepath)
                    {
                        BookList.SharedInstance().removeABook(book);
                        // Leaving the loop right after removeABook keeps the foreach from
                        // continuing over a list that call may have changed.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds each Document from the book's LocalPath, not OriPath, with the update time as
        /// text. It returns a new list so callers cannot alter the cache.
        /// </summary>
        internal virtual List<Document> GetDocuments()
        {
            this._docs.Clear();
            List<Book> books = BookList.SharedInstance().Books;
            if (books != null)
            {
                foreach (Book book in books)
                {
                    this._docs.Add(Document.CreateDocument(book.LocalPath, book.Title, book.UpdateTime.ToString()));
                }
            }
            return new List<Document>(this._docs);
        }

        // Properties
        internal virtual List<Document> _docs
        {
            get
            {
                return this.docs;
            }
            set
            {
                this.docs = value;
            }
        }

        /// <summary>
        /// Reading Static.instance runs Static's static constructor once, so the repository and its
        /// BookList load are created on first access and shared afterwards.
        /// </summary>
        internal static DocumentRepository sharedInstance
        {
            get
            {
                return Static.instance;
            }
        }

        // Nested Types
        public struct Static
        {
            internal static readonly DocumentRepository instance;
            static Static()
            {
                DocumentRepository.Static.instance = new DocumentRepository();
            }
        }
    }
}
