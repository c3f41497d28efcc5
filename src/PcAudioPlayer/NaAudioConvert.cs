using System;
using System.Diagnostics;
using System.IO;

namespace PcAudioPlayer
{
    /// <summary>
    /// Turns a WAV file into MP3 or OGG with sox: the sox.exe that the caller names (in the sox folder
    /// beside the program), or, where that file is absent, the sox found on the PATH.
    /// </summary>
    public static class NaAudioConvert
    {
        public static void ConvertWavStreamToMp3File(string wav, string mp3, int kbps = 128)
        {
            Sox(System.Windows.Forms.Application.StartupPath + "\\sox\\sox.exe", wav, mp3, kbps);
        }

        public static void AudioToOgg(string soxPath, string wav, string ogg, int kbps = 128)
        {
            // Vorbis takes a quality from -1 to 10 instead of a bit rate: the highest one whose nominal
            // rate is within kbps.
            int[] nominal = { 45, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 500 };
            int quality = Array.FindLastIndex(nominal, r => r <= kbps);
            Sox(soxPath, wav, ogg, Math.Max(0, quality) - 1);
        }

        /// <summary>The output type follows the file's extension; -C is the MP3 bit rate in kbit/s or the Vorbis quality.</summary>
        private static void Sox(string soxPath, string input, string output, int compression)
        {
            var info = new ProcessStartInfo(File.Exists(soxPath) ? soxPath : "sox",
                "\"" + input + "\" -C " + compression + " \"" + output + "\"")
            { UseShellExecute = false, CreateNoWindow = true, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new IOException(error);
            }
        }
    }
}
