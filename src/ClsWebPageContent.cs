using System;
using System.Text.RegularExpressions;
using System.Threading;
using HtmlAgilityPack;

namespace GALMENIX
{
    /// <summary>
    /// Fetches a web page for "listen now" and hands its readable text to recieveContent: the
    /// page's words without scripts, styles, navigation, forms and comments, one line per block.
    /// </summary>
    public class ClsWebPageContent
    {
        public static ClsWebPageContent sharedInstance { get; } = new ClsWebPageContent();

        /// <summary>Gets the text, or "" when the page could not be read.</summary>
        internal Action<string> recieveContent { get; set; }

        /// <summary>
        /// The page is fetched on a pool thread; recieveContent runs back on the caller's
        /// synchronization context (the UI thread) when there is one.
        /// </summary>
        internal virtual void GetContentFromWebPage(string url)
        {
            SynchronizationContext caller = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string text;
                try
                {
                    text = ReadableText(new HtmlWeb().Load(url));
                }
                catch (Exception)
                {
                    text = "";
                }
                Action<string> receive = recieveContent;
                if (receive == null) return;
                if (caller != null) caller.Post(t => receive((string)t), text);
                else receive(text);
            });
        }

        internal static string ReadableText(HtmlDocument doc)
        {
            HtmlNodeCollection hidden = doc.DocumentNode.SelectNodes("//head|//script|//style|//noscript|//nav|//aside|//form|//comment()");
            if (hidden != null)
                foreach (HtmlNode node in hidden) node.Remove();
            HtmlNodeCollection blocks = doc.DocumentNode.SelectNodes("//p|//div|//br|//li|//tr|//h1|//h2|//h3|//h4|//h5|//h6|//footer|//header|//article|//section|//blockquote|//pre");
            if (blocks != null)
                foreach (HtmlNode node in blocks) node.ParentNode.InsertAfter(doc.CreateTextNode("\n"), node);
            string text = HtmlEntity.DeEntitize(doc.DocumentNode.InnerText);
            text = Regex.Replace(text, @"[ \t\u00a0]+", " ");
            return Regex.Replace(text, @"\s*\n\s*", "\r\n").Trim();
        }
    }
}
