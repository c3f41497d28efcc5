using System.Collections.Generic;

namespace NaturalReaderModel
{
    /// <summary>The web panel's address history, oldest first, kept in urlhistory.xml.</summary>
    public class UrlHistoryManager
    {
        const string FileName = "urlhistory.xml";
        static readonly object sync = new object();
        static UrlHistoryManager instance;

        public List<string> UrlList { get; set; }

        public static UrlHistoryManager SharedInstance()
        {
            lock (sync)
            {
                if (instance == null)
                    instance = new UrlHistoryManager { UrlList = ModelFile.Load<List<string>>(FileName) };
                return instance;
            }
        }

        /// <summary>An address visited again moves to the end instead of appearing twice.</summary>
        public void addUrlToHistory(string url)
        {
            UrlList.Remove(url);
            UrlList.Add(url);
            ModelFile.Save(FileName, UrlList);
        }

        public void clearUrlHistory()
        {
            UrlList.Clear();
            ModelFile.Save(FileName, UrlList);
        }
    }
}
