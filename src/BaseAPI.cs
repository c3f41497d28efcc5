/*
 * Sends requests through ClsWebClient to an address built as _baseurl + _basever + path, and
 * reduces each reply to an error flag, a content type and body bytes. CallAPI blocks its caller on
 * a ClsLock until the client's callback has filled captured locals. CallAPIAsync passes the same
 * values to the caller's callback instead. In both, a reply whose text equals ERROR_BADREQUEST
 * becomes an error, and StringilyResult decides which replies get that text check.
 */
using System;
using System.Collections.Generic;

namespace GALMENIX
{
    public class BaseAPI
    {
        private int defaultTimeout;
        /// <summary>
        /// Inserted between the base address and the path, so a path "/books" is requested at the
        /// base address followed by "/v4/books".
        /// </summary>
        private string baseVer = "/v4";
        private string baseUrl = "http://api.reader-service.example";
        /// <summary>
        /// Compared by exact string equality with the decoded reply, so a reply with extra
        /// whitespace or other fields counts as success.
        /// </summary>
        internal readonly string ERROR_BADREQUEST = "{\"rst\":\"ERROR_BADREQUEST\"}";

        internal BaseAPI()
        {
            _defaulttimeout = 300000;
        }

        /// <summary>
        /// Only these three exact type strings are decoded. Any other value, including one with a
        /// parameter such as "text/plain; charset=utf-8", gives null, which never equals
        /// ERROR_BADREQUEST.
        /// </summary>
        internal virtual string StringilyResult(string rstType, List<byte> rstBytes)
        {
            if (rstType == "application/json" || rstType == "text/plain" || rstType == "text/html")
            {
                return ClsUtils.StringHelper.BytesToString(rstBytes);
            }
            return null;
        }

        internal virtual Tuple<bool?, string, List<byte>> CallAPI(string method, string path, Dictionary<string, string> data)
        {
            // Written inside the callback and read only after Lock returns.
            bool rstIsErr = false;
            string rstType = null;
            List<byte> rstBytes = null;
            ClsWebClient client = new ClsWebClient();
            ClsLock responseLock = new ClsLock();
            client.RequestData(method, _baseurl + _basever + path, data, new Func<bool?, string, List<byte>, bool>((isErr, repType, repData) =>
            {
                if ((bool)isErr)
                {
                    rstIsErr = true;
                    rstType = null;
                    rstBytes = null;
                }
                else
                {
                    rstIsErr = false;
                    rstType = repType;
                    rstBytes = repData;
                    string result = StringilyResult(rstType, rstBytes);
                    if (result == ERROR_BADREQUEST)
                    {
                        rstIsErr = true;
                        rstType = null;
                        rstBytes = null;
                    }
                }
                // Must run on every path through the callback. An AutoResetEvent that is set
                // before Lock is reached stays signaled, so a reply that arrives early still
                // releases the wait.
                responseLock.UnLock();
                return true;
            }));
            // Waits with no timeout until the callback has run.
            responseLock.Lock();
            return new Tuple<bool?, string, List<byte>>(rstIsErr, rstType, rstBytes);
        }

        internal virtual void CallAPIAsync(string method, string path, Dictionary<string, string> data, Func<bool?, string, List<byte>, bool> rcb)
        {
            ClsWebClient client = new ClsWebClient();
            client.RequestData(method, _baseurl + _basever + path, data, new Func<bool?, string, List<byte>, bool>((isErr, repType, repData) =>
            {
                bool rstIsErr;
                string rstType;
                List<byte> rstBytes;
                if ((bool)isErr)
                {
                    rstIsErr = true;
                    rstType = null;
                    rstBytes = null;
                }
                else
                {
                    rstIsErr = false;
                    rstType = repType;
                    rstBytes = repData;
                    string result = StringilyResult(rstType, rstBytes);
                    if (result == ERROR_BADREQUEST)
                    {
                        rstIsErr = true;
                        rstType = null;
                        rstBytes = null;
                    }
                }
                rcb(rstIsErr, rstType, rstBytes);
                return true;
            }));
        }

        internal virtual int _defaulttimeout
        {
            get { return defaultTimeout; }
            set { defaultTimeout = value; }
        }

        internal virtual string _basever
        {
            get { return baseVer; }
            set { baseVer = value; }
        }

        internal virtual string _baseurl
        {
            get { return baseUrl; }
            set { baseUrl = value; }
        }
    }
}
