using System;
using System.Collections.Generic;

namespace NaturalReaderModel
{
    /// <summary>A document in the library, with the place where reading stopped.</summary>
    public class Book
    {
        public string Title { get; set; }
        public string OriPath { get; set; }
        public string LocalPath { get; set; }
        public int CurrentPage { get; set; }
        public int CurrentSentence { get; set; }
        public DateTime UpdateTime { get; set; }
    }

    /// <summary>The document library, kept in books.xml.</summary>
    public class BookList
    {
        const string FileName = "books.xml";
        static readonly object sync = new object();
        static BookList instance;

        public List<Book> Books { get; set; }

        public static BookList SharedInstance()
        {
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new BookList();
                    instance.load();
                }
                return instance;
            }
        }

        public void load()
        {
            Books = ModelFile.Load<List<Book>>(FileName);
        }

        void save()
        {
            ModelFile.Save(FileName, Books);
        }

        /// <summary>kind names where the document came from ("Local"); the list keeps no use for it.</summary>
        public void addABook(string title, string kind, string oriPath, string localPath)
        {
            Books.Add(new Book { Title = title, OriPath = oriPath, LocalPath = localPath, UpdateTime = DateTime.Now });
            save();
        }

        /// <summary>Saves the new values of a book taken from Books.</summary>
        public void updateABook(Book book)
        {
            save();
        }

        public void removeABook(Book book)
        {
            Books.Remove(book);
            save();
        }
    }
}
