/*
 * Runs BaseAPI and ClsWebPageContent against a local HttpListener on the loopback interface. Each
 * test gives a handler that picks the reply by request path. Calls go through Task.Run or a
 * ManualResetEventSlim with a 15 second limit, so a hang fails the test instead of stalling the
 * run. The checks cover how query and form data are encoded, which replies become errors, and what
 * readable text is taken from an HTML page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GALMENIX;
using Xunit;

namespace GALMENIX.Tests
{
    /// <summary>A server on 127.0.0.1 that answers each request with the given handler.</summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        internal readonly string Url;

        internal LocalServer(Action<HttpListenerContext> handle)
        {
            // HttpListener prefixes must end with '/', and the port comes from FreePort.
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // GetContext blocks until the next request and throws once Dispose closes
                        // the listener. The catch below then ends this background thread. Requests
                        // are handled one at a time.
                        HttpListenerContext context = listener.GetContext();
                        handle(context);
                        // Closing the response sends it, even when the handler wrote nothing.
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free loopback port. It is read and released at
        /// once, so it can serve the server or give an address where nobody listens.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        internal static void Reply(HttpListenerContext c, int status, string type, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose() => listener.Close();
    }

    public class WebClientTests
    {
        /// <summary>
        /// Item1 is the error flag, Item2 the content type and Item3 the body bytes, as the asserts
        /// below read them.
        /// </summary>
        private static Tuple<bool?, string, List<byte>> Call(BaseAPI api, string method, string path, Dictionary<string, string> data)
        {
            Task<Tuple<bool?, string, List<byte>>> t = Task.Run(() => api.CallAPI(method, path, data));
            Assert.True(t.Wait(15000), "no answer");
            return t.Result;
        }

        [Fact]
        public void BaseAPI_turns_failures_and_the_exact_bad_request_reply_into_errors_and_hands_on_the_rest()
        {
            using (LocalServer server = new LocalServer(c =>
            {
                string path = c.Request.Url.AbsolutePath;
                string form = new StreamReader(c.Request.InputStream).ReadToEnd();
                if (path == "/v4/bad") LocalServer.Reply(c, 200, "application/json", "{\"rst\":\"ERROR_BADREQUEST\"}");
                else if (path == "/v4/badcharset") LocalServer.Reply(c, 200, "application/json; charset=utf-8", "{\"rst\":\"ERROR_BADREQUEST\"}");
                else if (path == "/v4/fail") LocalServer.Reply(c, 500, "text/plain", "down");
                else LocalServer.Reply(c, 200, "text/plain", c.Request.HttpMethod + " " + c.Request.Url.Query + " " + form);
            }))
            {
                BaseAPI api = new BaseAPI();
                api._baseurl = server.Url.TrimEnd('/');
                var data = new Dictionary<string, string> { { "apikey", "a b" }, { "n", "2" } };

                var get = Call(api, "GET", "/echo", data);
                Assert.Equal(false, get.Item1);
                Assert.Equal("text/plain", get.Item2);
                // The space in "a b" is sent as %20. The echo reads "method query form", so GET's
                // empty form leaves a trailing space.
                Assert.Equal("GET ?apikey=a%20b&n=2 ", Encoding.UTF8.GetString(get.Item3.ToArray()));

                var post = Call(api, "POST", "/echo", data);
                // POST moves the same pairs into the form body, leaving the query empty and two
                // spaces in the echo.
                Assert.Equal("POST  apikey=a%20b&n=2", Encoding.UTF8.GetString(post.Item3.ToArray()));

                var bad = Call(api, "GET", "/bad", null);
                // The exact bad-request reply becomes an error with no content type and no body.
                Assert.Equal(true, bad.Item1);
                Assert.Null(bad.Item2);
                Assert.Null(bad.Item3);

                // Only an exact "application/json" is checked against the marker.
                Assert.Equal(false, Call(api, "GET", "/badcharset", null).Item1);
                // An HTTP 500 is an error too.
                Assert.Equal(true, Call(api, "GET", "/fail", null).Item1);
            }

            BaseAPI nobody = new BaseAPI();
            nobody._baseurl = "http://127.0.0.1:" + LocalServer.FreePort();
            // With nothing listening, the failed connection comes back as an error.
            Assert.Equal(true, Call(nobody, "GET", "/echo", null).Item1);
        }

        private static string Listen(string url)
        {
            string got = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // The text arrives through this callback, not a return value, so the test waits for
            // it.
            ClsWebPageContent.sharedInstance.recieveContent = s => { got = s; done.Set(); };
            ClsWebPageContent.sharedInstance.GetContentFromWebPage(url);
            Assert.True(done.Wait(15000), "no content");
            return got;
        }

        [Fact]
        public void Listen_now_gets_the_readable_text_of_the_page_and_nothing_when_it_cannot_be_read()
        {
            const string page = "<html><head><title>T</title><style>p{color:red}</style></head><body>" +
                "<nav><a href='/'>Menu</a></nav><script>var hidden = 1;</script><!-- note -->" +
                "<h1>News</h1><p>Fish &amp; chips are  served.</p><p>Come <b>early</b>!</p></body></html>";
            using (LocalServer server = new LocalServer(c => LocalServer.Reply(c, 200, "text/html; charset=utf-8", page)))
            {
                // Title, style, nav, script and the comment are dropped. &amp; is decoded, the
                // double space is collapsed and the bold run is joined. Block elements are
                // separated by CR LF.
                Assert.Equal("News\r\nFish & chips are served.\r\nCome early!", Listen(server.Url + "article.html"));
            }
            // A page that cannot be fetched gives an empty string.
            Assert.Equal("", Listen("http://127.0.0.1:" + LocalServer.FreePort() + "/"));
        }
    }
}
