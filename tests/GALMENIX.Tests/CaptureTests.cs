/*
 * Captures a 120 by 90 rectangle twice into a fresh temp folder and checks what comes back. The
 * test waits for the finish callback, then checks that one callback per capture came before the
 * list, that the list matches the saved PNG files, and that each image has the size given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using CaptureModule;
using Xunit;

namespace GALMENIX.Tests
{
    public class CaptureTests
    {
        // Needs a screen: on Linux an X display (.ci/run gives one with xvfb-run).
        [Fact]
        public void Each_page_of_the_rectangle_becomes_a_png_file_reported_before_the_list()
        {
            // On Unix without DISPLAY the test fails here with this hint, before the capture is
            // tried.
            Assert.True(Environment.OSVersion.Platform != PlatformID.Unix || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")),
                "the capture needs a display: run the tests under xvfb-run");
            string dir = Path.Combine(Path.GetTempPath(), "capturetest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                List<string> events = new List<string>();
                List<string> paths = null;
                ManualResetEvent done = new ManualResetEvent(false);
                Capture capture = new Capture(10, 20, 120, 90, "");
                capture.savePath = dir;
                capture.CaptureOneFinishDelegate += () => events.Add("one");
                capture.CaptureFinishDelegate += list => { events.Add("all"); paths = list; done.Set(); };

                capture.RepeatCapture(2);

                // Waits at most 30 seconds; false means CaptureFinishDelegate never ran.
                Assert.True(done.WaitOne(30000));
                Assert.Equal(new[] { "one", "one", "all" }, events);
                string[] files = Directory.GetFiles(dir, "*.png");
                // Sorting makes the file order fixed, so the reported paths must come in sorted
                // order.
                Array.Sort(files);
                Assert.Equal(files, paths.ToArray());
                foreach (string path in paths)
                    using (Image img = Image.FromFile(path))
                        Assert.Equal(new Size(120, 90), img.Size);
            }
            finally
            {
                // The recursive delete removes the PNGs even when an assertion above failed.
                Directory.Delete(dir, true);
            }
        }
    }
}
