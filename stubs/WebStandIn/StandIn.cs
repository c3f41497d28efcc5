// Stand-in for the maker's web services (update check, OCR page quota, OCR and QR uploads, trial voice
// list and downloads, help-desk question, online voice speech), which can't be had here. A small HTTP/1.1
// server on 127.0.0.1 that takes both proxy-form requests ("GET http://host/path HTTP/1.1", as sent through
// the default web proxy) and plain ones, and computes each answer from the request. Given a certificate,
// it also answers a CONNECT to the maker's hosts (*.example, an https address through the proxy) over TLS
// and serves the request inside it as any other; without one a CONNECT is dropped. The licence server
// is not stood in for: like every other unknown address it gets 404.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace WebStandIn
{
    public class StandIn
    {
        public const int DefaultPort = 8780;
        public const int StartOCRPages = 50;

        readonly TcpListener listener;
        readonly Version newest;
        readonly X509Certificate2 certificate;
        readonly Dictionary<string, int> ocrPages = new Dictionary<string, int>();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        readonly List<NameValueCollection> questions = new List<NameValueCollection>();
        int nextId;

        public StandIn(int port, string newestVersion, X509Certificate2 certificate = null)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            newest = new Version(newestVersion);
            this.certificate = certificate;
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public List<NameValueCollection> Questions { get { lock (questions) return questions.ToList(); } }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try { while (true) { var c = listener.AcceptTcpClient(); ThreadPool.QueueUserWorkItem(_ => Serve(c)); } }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Stop();

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try { Serve(stream, "http"); }
                catch (Exception) { } // a request that can't be read (or a CONNECT that isn't taken) is dropped
            }
        }

        void Serve(Stream stream, string scheme)
        {
            string[] first = ReadLine(stream).Split(' ');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (string line; (line = ReadLine(stream)) != "";)
            {
                int colon = line.IndexOf(':');
                if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (first[0] == "CONNECT")
            {
                if (certificate == null || !first[1].Split(':')[0].EndsWith(".example", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException();
                Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                using (var tls = new SslStream(stream, true))
                {
                    tls.AuthenticateAsServer(certificate);
                    Serve(tls, "https");
                }
                return;
            }
            if (headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
            byte[] body = new byte[headers.TryGetValue("Content-Length", out string len) ? int.Parse(len) : 0];
            for (int read = 0, n; read < body.Length; read += n)
                if ((n = stream.Read(body, read, body.Length - read)) == 0) throw new EndOfStreamException();

            // Proxy form carries the host in the target; plain form in the Host header.
            Uri uri = first[1].StartsWith("/")
                ? new Uri(scheme + "://" + (headers.TryGetValue("Host", out string host) ? host : "127.0.0.1") + first[1])
                : new Uri(first[1]);
            headers.TryGetValue("Content-Type", out string type);
            Reply reply;
            try { reply = Answer(first[0], uri, type ?? "", body); }
            catch (Exception e) { reply = new Reply { Status = "500 Internal Server Error", Type = "text/plain", Body = Encoding.UTF8.GetBytes(e.Message) }; }

            Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 " + reply.Status + "\r\nContent-Type: " + reply.Type
                + "\r\nContent-Length: " + reply.Body.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n"));
            if (first[0] != "HEAD") Write(stream, reply.Body);
        }

        class Reply
        {
            public string Status = "200 OK", Type = "application/json";
            public byte[] Body;
        }

        static Reply Json(string json) => new Reply { Body = Encoding.UTF8.GetBytes(json) };

        static Reply NotFound() => new Reply { Status = "404 Not Found", Type = "text/plain", Body = Encoding.ASCII.GetBytes("not found") };

        static string Quote(string s) => "\"" + HttpUtility.JavaScriptStringEncode(s) + "\"";

        Reply Answer(string method, Uri uri, string type, byte[] body)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
            string path = uri.AbsolutePath.ToLowerInvariant();
            string site = "http://" + uri.Authority;

            if (path.EndsWith("/ws/wscheckupdate.php"))
                return CheckUpdate(query, site);

            if (path.EndsWith("/restore/leftocrs") || path.EndsWith("/restore/useocr"))
            {
                string sn = query["snkey"];
                if (string.IsNullOrEmpty(sn)) return Json("{\"rst\":\"ERROR_SNKEY\"}");
                lock (ocrPages)
                {
                    if (!ocrPages.TryGetValue(sn, out int left)) left = StartOCRPages;
                    if (path.EndsWith("/useocr"))
                    {
                        if (!int.TryParse(query["num"], out int used) || used < 0 || used > left)
                            return Json("{\"rst\":\"ERROR_NUM\",\"num\":" + Quote(left.ToString()) + "}");
                        left -= used;
                    }
                    ocrPages[sn] = left;
                    return Json("{\"rst\":\"OK\",\"num\":" + Quote(left.ToString()) + "}");
                }
            }

            if (path.EndsWith("/files/up") && method == "POST")
                return Upload(query["action"], type, body, site);

            if (path.Contains("/files/") && method != "POST")
            {
                byte[] data;
                lock (files) if (!files.TryGetValue(path.Substring(path.IndexOf("/files/") + 7), out data)) return NotFound();
                string ext = Path.GetExtension(path);
                return new Reply { Type = ext == ".pdf" ? "application/pdf" : ext == ".png" ? "image/png" : "application/octet-stream", Body = data };
            }

            Match trial = Regex.Match(uri.AbsolutePath, @"^/voices/(\w+)Trial\.exe$", RegexOptions.IgnoreCase);
            if (trial.Success && method == "GET")
                return new Reply { Type = "application/octet-stream", Body = TrialInstaller(trial.Groups[1].Value) };

            if (path.EndsWith("/web/trialvoicelist.xml"))
                return new Reply { Type = "text/xml", Body = Encoding.UTF8.GetBytes(TrialVoiceList()) };

            if (path.EndsWith("/reply/ask") && method == "POST")
            {
                NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                if (string.IsNullOrEmpty(form["question"])) return Json("{\"rst\":\"ERROR_QUESTION\"}");
                lock (questions) questions.Add(form);
                return Json("{\"rst\":\"OK\"}");
            }

            if (path.EndsWith("/tts") && method == "POST")
                return Speech(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));

            if (path.EndsWith("/reply.php"))
            {
                var page = new StringBuilder("<html><body>");
                foreach (NameValueCollection q in Questions.Where(q => q["recognkey"] == query["recognkey"]))
                    page.Append("<p>").Append(HttpUtility.HtmlEncode(q["question"])).Append("</p><p><i>Received; an answer will follow here.</i></p>");
                return new Reply { Type = "text/html", Body = Encoding.UTF8.GetBytes(page.Append("</body></html>").ToString()) };
            }

            return NotFound();
        }

        // op=checkupdate sends version "win<major>" and subversion "<minor>"; op=checkosupdate sends
        // version "<major>.<minor>". A version older than the newest known gets its address; for
        // checkosupdate an older major version must update ("true"), an older minor one may ("suggest").
        Reply CheckUpdate(NameValueCollection query, string site)
        {
            string address = site + "/download/win" + newest.Major + "." + newest.Minor + ".exe";
            if (query["op"] == "checkupdate")
            {
                Version sent;
                if (!Version.TryParse((query["version"] ?? "").Replace("win", "") + "." + query["subversion"], out sent) || sent >= newest)
                    return Json("{\"success\":\"false\"}");
                return Json("{\"success\":\"true\",\"subversion\":" + Quote(newest.Minor.ToString()) + ",\"address\":" + Quote(address) + "}");
            }
            if (query["op"] == "checkosupdate")
            {
                Version sent;
                if (!Version.TryParse(query["version"] ?? "", out sent) || sent >= newest)
                    return Json("{\"success\":\"false\"}");
                return Json("{\"success\":" + Quote(sent.Major < newest.Major ? "true" : "suggest") + ",\"address\":" + Quote(address) + "}");
            }
            return NotFound();
        }

        // action=ocr: the uploaded image comes back as a one-page PDF holding it (no text recognition);
        // action=qr: the file is kept and a QR code PNG of the address where it can be fetched comes back.
        Reply Upload(string action, string type, byte[] body, string site)
        {
            string name;
            byte[] data = FormFile(type, body, out name);
            if (data == null) return Json("{\"rst\":\"ERROR_FILE\"}");
            string id = Interlocked.Increment(ref nextId).ToString();
            string fileKey = id + "/" + Uri.EscapeDataString(Path.GetFileName(name) ?? "file").ToLowerInvariant();
            string fileUrl = site + "/v4/files/" + fileKey;

            if (action == "ocr")
            {
                byte[] pdf;
                try { pdf = Documents.ImageToPdf(data); }
                catch (Exception) { return Json("{\"rst\":\"ERROR_IMAGE\"}"); }
                lock (files) { files[fileKey] = data; files[id + ".pdf"] = pdf; }
                return Json("{\"rst\":\"OK\",\"fileurl\":" + Quote(fileUrl) + ",\"pdfurl\":" + Quote(site + "/v4/files/" + id + ".pdf") + "}");
            }
            if (action == "qr")
            {
                lock (files) { files[fileKey] = data; files[id + ".png"] = Documents.QrPng(fileUrl); }
                return Json("{\"rst\":\"OK\",\"fileurl\":" + Quote(fileUrl) + ",\"qrpng\":" + Quote(site + "/v4/files/" + id + ".png") + "}");
            }
            return Json("{\"rst\":\"ERROR_ACTION\"}");
        }

        // The first file part of a multipart/form-data body, as WebClient.UploadFile sends it.
        static byte[] FormFile(string type, byte[] body, out string name)
        {
            name = null;
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0) return null;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Trim('"'));
            int start = IndexOf(body, boundary, 0);
            int headEnd = start < 0 ? -1 : IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            if (headEnd < 0) return null;
            string head = Encoding.UTF8.GetString(body, start, headEnd - start);
            int f = head.IndexOf("filename=\"");
            if (f >= 0) name = head.Substring(f + 10, head.IndexOf('"', f + 10) - f - 10);
            int end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n").Concat(boundary).ToArray(), headEnd + 4);
            if (end < 0) return null;
            byte[] data = new byte[end - headEnd - 4];
            Array.Copy(body, headEnd + 4, data, 0, data.Length);
            return data;
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }

        // espeak-ng voices for the online voice indexes, in the order of the program's online voice list
        // (src/onlinevoice.xml: US female, US male, UK female, UK male, French, German, Spanish).
        static readonly string[] OnlineVoices = { "en-us+f3", "en-us", "en-gb+f3", "en-gb", "fr-fr+f3", "de", "es+f3" };

        // POST /tts with text, voice (index) and speed (-10..10, as the SAPI rate): the speech as a WAV,
        // made by espeak-ng as the SAPI stand-in makes it.
        static Reply Speech(NameValueCollection form)
        {
            if (string.IsNullOrWhiteSpace(form["text"]) || !int.TryParse(form["voice"], out int voice) || voice < 0 || voice >= OnlineVoices.Length)
                return new Reply { Status = "400 Bad Request", Body = Encoding.UTF8.GetBytes("{\"rst\":\"ERROR_BADREQUEST\"}") };
            int.TryParse(form["speed"], out int rate);
            int wpm = (int)Math.Max(80, Math.Min(450, 175 * Math.Pow(3, Math.Max(-10, Math.Min(10, rate)) / 10.0)));
            string text = Path.GetTempFileName(), wav = text + ".wav";
            try
            {
                File.WriteAllText(text, form["text"], new UTF8Encoding(false));
                using (Process p = Process.Start(new ProcessStartInfo("espeak-ng", "-v " + OnlineVoices[voice] + " -s " + wpm + " -b 1 -w \"" + wav + "\" -f \"" + text + "\"") { UseShellExecute = false, CreateNoWindow = true }))
                    p.WaitForExit();
                return new Reply { Type = "audio/wav", Body = File.ReadAllBytes(wav) };
            }
            finally { File.Delete(text); File.Delete(wav); }
        }

        // The trial voice list in the shape ClsUtils.Voice_EnumerateByXMLFile reads: no declaration, each
        // voice holds its download address as text, then empty elements named by the voice name, the
        // language key, the sex ("f_"/"m_") and its install path (three parts joined by '-').
        static string TrialVoiceList()
        {
            var xml = new StringBuilder("<categories>");
            foreach (string[] v in new[] { new[] { "Heather", "en_us", "f" }, new[] { "Lucy", "en_uk", "f" }, new[] { "Ryan", "en_us", "m" }, new[] { "Peter", "en_uk", "m" } })
                xml.Append("<voice>http://downloads.example/voices/" + v[0] + "Trial.exe<" + v[0] + "/><" + v[1] + "/><" + v[2] + "_adult/><"
                    + v[0] + "-" + v[1] + "-" + v[0].ToLowerInvariant() + ".dat/></voice>");
            return xml.Append("</categories>").ToString();
        }

        // GET /voices/<Name>Trial.exe: the voice's installer is a Windows program that can't be had; in its
        // place comes a file of about 256 KB (so that a download shows its progress) naming the voice.
        static byte[] TrialInstaller(string voice)
        {
            var text = new StringBuilder();
            while (text.Length < 256 * 1024)
                text.Append("Stand-in for the installer of the trial voice " + voice + ".\r\n");
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        static string ReadLine(Stream s)
        {
            var line = new StringBuilder();
            for (int c; (c = s.ReadByte()) != '\n';)
            {
                if (c < 0) throw new EndOfStreamException();
                if (c != '\r') line.Append((char)c);
            }
            return line.ToString();
        }

        static void Write(Stream s, byte[] bytes) => s.Write(bytes, 0, bytes.Length);
    }
}
