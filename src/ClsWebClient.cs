using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace GALMENIX
{
    /// <summary>
    /// BaseAPI's HTTP client. The request runs on a pool thread; the callback then gets
    /// (false, the reply's Content-Type as sent, the body) or, when no reply or an error status
    /// came back, (true, null, null).
    /// </summary>
    public class ClsWebClient
    {
        /// <summary>
        /// data goes in the query string of a GET and as a form body with any other method.
        /// </summary>
        internal virtual void RequestData(string method, string url, Dictionary<string, string> data, Func<bool?, string, List<byte>, bool> ResponseCallback)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string type = null;
                List<byte> body = null;
                try
                {
                    string form = string.Join("&", (data ?? new Dictionary<string, string>()).Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
                    bool isGet = string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase);
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(isGet && form != "" ? url + (url.Contains("?") ? "&" : "?") + form : url);
                    request.Method = method;
                    if (!isGet)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(form);
                        request.ContentType = "application/x-www-form-urlencoded";
                        using (Stream stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
                    }
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        response.GetResponseStream().CopyTo(ms);
                        type = response.ContentType;
                        body = new List<byte>(ms.ToArray());
                    }
                }
                catch (Exception)
                {
                    ResponseCallback(true, null, null);
                    return;
                }
                ResponseCallback(false, type, body);
            });
        }
    }
}
