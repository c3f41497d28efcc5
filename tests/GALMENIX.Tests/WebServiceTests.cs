/*
 * Runs the program's web-service clients (ClsCheckService, ClsDownloadAndUpload, ClsUtils,
 * BaseAPI) against a local StandIn server, each test on its own server, proxy setting and temp
 * folder built in the constructor and undone in Dispose. Requests leave with the client code's own
 * addresses and reach the server because the process-wide default web proxy points at it.
 * Asynchronous WebClient completions are queued on an Outcome context and run only when a test
 * calls Wait or RunUntil. Each callback under test records a "name:value" string, which the test
 * then compares.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GALMENIX;
using WebStandIn;
using Xunit;

namespace GALMENIX.Tests
{
    // The program's web-service clients against the stand-in (stubs/WebStandIn), reached as the program
    // reaches it: through the default web proxy, with the code's own addresses unchanged.
    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// Base64 of a small PNG written to disk as the image that the upload tests send.
        /// </summary>
        const string Png4x4 = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR42mP4z8AARwzEcQCukw/xOF6MEQAAAABJRU5ErkJggg==";
        /// <summary>
        /// The update tests expect download names that carry the "1.2" passed here.
        /// </summary>
        readonly StandIn standIn = new StandIn(0, "1.2");
        /// <summary>
        /// Saved because the default proxy is process-wide; Dispose puts it back so that later code
        /// is not routed to a stopped server.
        /// </summary>
        readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own freshly named
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "webstandin-" + Guid.NewGuid().ToString("N"));

        public WebServiceTests()
        {
            standIn.Start();
            // The second argument bypasses the proxy for local addresses, so only non-local hosts
            // are sent to the server's port.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + standIn.Port, true);
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The server is stopped first, then the proxy is restored; the recursive delete
            // removes whatever files a test left in the folder.
            standIn.Stop();
            WebRequest.DefaultWebProxy = oldProxy;
            Directory.Delete(dir, true);
        }

        // Plays the part of the program's UI thread: the code's WebClient completions are queued on this
        // context and run here, after the call that started them has returned (as the code expects), until
        // the one callback that the request ends in has come.
        class Outcome : SynchronizationContext
        {
            /// <summary>
            /// Posted completions wait here until Wait or RunUntil takes them on the test thread.
            /// </summary>
            readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
            /// <summary>
            /// Set by a Named or Named0 callback; Wait resets it so the same Outcome can await the
            /// next request.
            /// </summary>
            readonly ManualResetEventSlim done = new ManualResetEventSlim();
            string result;
            /// <summary>
            /// Becomes the current thread's context, so WebClient operations started afterwards on
            /// this thread post their completions to Post.
            /// </summary>
            public Outcome() { SetSynchronizationContext(this); }
            /// <summary>
            /// Post only queues and never runs the work inline, so a completion can never run
            /// inside the call that started the request.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            /// <summary>
            /// For example, Named("num") given "50" records "num:50"; Named0 records the bare name.
            /// </summary>
            public Action<string> Named(string name) => v => { result = name + ":" + v; done.Set(); };
            public Action Named0(string name) => () => { result = name; done.Set(); };
            /// <summary>
            /// Runs queued work in 50 ms slices for up to 20 seconds; it fails the test if no
            /// recording callback fired in that time.
            /// </summary>
            public string Wait()
            {
                for (DateTime end = DateTime.Now.AddSeconds(20); !done.IsSet && DateTime.Now < end;)
                    if (queue.TryTake(out var work, 50)) work.Key(work.Value);
                Assert.True(done.IsSet, "no callback");
                done.Reset();
                return result;
            }
            /// <summary>
            /// Unlike Wait, it neither asserts nor needs a callback, so a test can let quiet
            /// endings run out.
            /// </summary>
            public void RunUntil(Func<bool> until, int seconds)
            {
                for (DateTime end = DateTime.Now.AddSeconds(seconds); !until() && DateTime.Now < end;)
                    if (queue.TryTake(out var work, 50)) work.Key(work.Value);
            }
        }

        [Fact]
        public void Update_check_suggests_the_newest_version_to_an_older_one_forces_it_on_an_older_major_and_answers_no_update_otherwise()
        {
            var check = new ClsCheckService();
            var o = new Outcome();
            check.CheckNoUpdateCallback = o.Named0("none");
            // Adapts the two-argument callback so the result reads "update:" followed by the
            // second argument, a space, then the address.
            check.CheckUpdateSuccessCallback = (address, sub) => o.Named("update")(sub + " " + address);
            check.CheckUpdateErrorCallback = o.Named0("error");
            check.CheckOSNoUpdateCallback = o.Named0("osnone");
            check.CheckOSSuggestUpdateCallback = o.Named("suggest");
            check.CheckOSUpdateSuccessCallback = o.Named("force");
            check.CheckOSUpdateErrorCallback = o.Named0("oserror");

            check.checkUpdate("win1", "0");
            Assert.Equal("update:2 http://api.readerservice.example/download/win1.2.exe", o.Wait());
            check.checkUpdate("win1", "2");
            Assert.Equal("none", o.Wait());

            // By the test name, a lower version of the same major ("1.1") gets a suggestion and an
            // older major ("0.9") a forced update.
            check.checkOSUpdate("win10.0", "1.1");
            Assert.Equal("suggest:http://api.readerservice.example/download/win1.2.exe", o.Wait());
            check.checkOSUpdate("win10.0", "0.9");
            Assert.Equal("force:http://api.readerservice.example/download/win1.2.exe", o.Wait());
            check.checkOSUpdate("win10.0", "1.2");
            Assert.Equal("osnone", o.Wait());
        }

        [Fact]
        public void Ocr_page_count_is_kept_per_serial_and_useocr_lowers_it_but_not_below_zero()
        {
            var check = new ClsCheckService();
            var o = new Outcome();
            check.GetOCRNumCallback = o.Named("num");
            check.CheckErrorCallback = o.Named0("error");
            check.setOCRNumErrorCallback = o.Named0("seterror");

            // Each serial starts at 50 pages; lowering SN-A by 1 leaves SN-B at 50.
            check.checkOCRNum("SN-A");
            Assert.Equal("num:50", o.Wait());
            check.setOCRNum("1", "SN-A");
            Assert.Equal("num:49", o.Wait());
            check.checkOCRNum("SN-A");
            Assert.Equal("num:49", o.Wait());
            check.checkOCRNum("SN-B");
            Assert.Equal("num:50", o.Wait());
            // Asking for 50 pages with 49 left must fail rather than go below zero.
            check.setOCRNum("50", "SN-A");
            Assert.Equal("seterror", o.Wait());
        }

        [Fact]
        public void Ocr_upload_of_an_image_gives_a_pdf_holding_it_on_disk()
        {
            string image = Path.Combine(dir, "page1.png");
            File.WriteAllBytes(image, Convert.FromBase64String(Png4x4));
            var up = new ClsDownloadAndUpload();
            var o = new Outcome();
            up.convertOcrCallback = o.Named("pdf");

            up.UploadImageToGetPdf(image);

            // Substring(4) strips the "pdf:" prefix, leaving the local path of the downloaded PDF.
            string path = o.Wait().Substring(4);
            Assert.NotEqual("", path);
            up.cancelDownloadPdf(); // no download is running: the finished PDF stays
            string pdf = Encoding.ASCII.GetString(File.ReadAllBytes(path));
            File.Delete(path);
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("/Subtype/Image", pdf);
            // The upload removes its image from ocrPaths once the request has finished.
            Assert.Empty(up.ocrPaths);
        }

        [Fact]
        public void Failed_uploads_end_in_an_empty_result_or_quietly_with_no_callback_and_free_the_image_for_another_try()
        {
            string image = Path.Combine(dir, "page1.png");
            File.WriteAllText(image, "not an image");
            var up = new ClsDownloadAndUpload();
            var o = new Outcome();
            up.convertOcrCallback = o.Named("pdf");

            // The service can't read the image: its answer has no PDF address.
            up.UploadImageToGetPdf(image);
            // The callback still fires, with an empty value after the prefix.
            Assert.Equal("pdf:", o.Wait());
            Assert.Empty(up.ocrPaths);

            // The server goes away once the PDF is downloaded, so its length can't be checked. The
            // progress handler is attached after the download starts, so a small PDF can arrive before
            // it and report no progress: such a download leaves the server up and is tried again.
            File.WriteAllBytes(image, Convert.FromBase64String(Png4x4));
            bool stopped = false;
            // Stopping the server at 100 percent makes the follow-up length check fail.
            up.downloadProgressCallback = p => { if (p == 100) { standIn.Stop(); stopped = true; } };
            string result = "";
            // Up to five tries; a try that reported no 100 percent leaves stopped false and the
            // loop sends again.
            for (int i = 0; i < 5 && !stopped; i++)
            {
                up.UploadImageToGetPdf(image);
                result = o.Wait();
            }
            Assert.Equal("pdf:", result);
            // The PDF written beside the image is removed, using a Windows path separator.
            File.Delete(Path.GetDirectoryName(image) + "\\page1.pdf");

            // With no callback assigned, failed uploads end quietly.
            up.convertOcrCallback = null;
            up.UploadImageToGetPdf(image);
            up.UploadFileToGetQrFile(image);
            // Waits until both uploads have left ocrPaths, then pumps two more seconds so that any
            // late completion can still run.
            o.RunUntil(() => up.ocrPaths.Count == 0, 20);
            o.RunUntil(() => false, 2);
            Assert.Empty(up.ocrPaths);
        }

        [Fact]
        public void Qr_upload_of_a_file_gives_a_png()
        {
            string doc = Path.Combine(dir, "notes.txt");
            File.WriteAllText(doc, "Text for the phone.");
            var up = new ClsDownloadAndUpload();
            var o = new Outcome();
            up.getQrCallback = o.Named("qr");

            up.UploadFileToGetQrFile(doc);

            // Substring(3) strips "qr:".
            string path = o.Wait().Substring(3);
            Assert.NotEqual("", path);
            byte[] png = File.ReadAllBytes(path);
            File.Delete(path);
            // The first four bytes of a PNG file are 0x89 followed by "PNG".
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        }

        [Fact]
        public void Trial_voice_list_is_read_from_the_server_xml_and_its_first_voice_downloads()
        {
            ClsUtils.TrialVoiceListStc list = new ClsUtils().Voice_EnumerateByXMLFile();

            Assert.Equal("OK", list.rst);
            Assert.Equal(4, list.voicelist.Count);
            ClsUtils.TrialVoiceItem first = list.voicelist[0];
            Assert.Equal("Heather", first.voiceName);
            Assert.Equal("US English", first.voiceLanguage);
            Assert.Equal("http://downloads.example/voices/HeatherTrial.exe", first.voiceAddress);
            Assert.Equal("Female", new ClsUtils().getsex(first.voiceSex));
            // The check path uses Windows separators as the server list gives them.
            Assert.Equal("Heather\\en_us\\heather.dat", first.checkdir);

            // As the download bar fetches it, with its progress.
            string installer = Path.Combine(dir, first.voiceName + ".exe");
            var progress = new List<int>();
            var o = new Outcome();
            // The test drives its own WebClient, whose completion is posted to the Outcome made
            // just before it.
            using (var web = new WebClient())
            {
                web.DownloadProgressChanged += (s, e) => progress.Add(e.ProgressPercentage);
                web.DownloadFileCompleted += (s, e) => o.Named0("done")();
                web.DownloadFileAsync(new Uri(first.voiceAddress), installer);
                Assert.Equal("done", o.Wait());
            }
            Assert.Contains("Heather", File.ReadAllText(installer));
            // At least one progress report must have reached 100.
            Assert.Contains(100, progress);
        }

        [Fact]
        public void Online_voice_speech_comes_back_as_a_wav_and_an_unknown_voice_as_an_error()
        {
            var api = new BaseAPI();

            // Item1 is false on success, Item2 is the content type, and Item3 holds the response
            // bytes.
            Tuple<bool?, string, List<byte>> speech = api.CallAPI("POST", "/tts", new Dictionary<string, string> { { "text", "Hello there." }, { "voice", "2" }, { "speed", "0" } });

            Assert.Equal(false, speech.Item1);
            Assert.Equal("audio/wav", speech.Item2);
            // A WAV file starts with the ASCII "RIFF" tag.
            Assert.Equal("RIFF", Encoding.ASCII.GetString(speech.Item3.Take(4).ToArray()));
            // An unknown voice number sets Item1 to true.
            Assert.Equal(true, api.CallAPI("POST", "/tts", new Dictionary<string, string> { { "text", "Hello." }, { "voice", "99" } }).Item1);
        }

        [Fact]
        public void With_the_server_out_of_reach_the_page_count_ends_in_the_error_callback()
        {
            // The proxy still points at the stopped port, so the request cannot connect and must
            // end in CheckErrorCallback.
            standIn.Stop();
            var check = new ClsCheckService();
            var o = new Outcome();
            check.GetOCRNumCallback = o.Named("num");
            check.CheckErrorCallback = o.Named0("error");

            check.checkOCRNum("SN-A");

            Assert.Equal("error", o.Wait());
        }
    }
}
