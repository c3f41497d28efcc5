using System;
using System.Collections.Generic;
using System.IO;
using PcAudioPlayer;
using TTSClass;

namespace NVROutput4
{
    /// <summary>
    /// Text to an audio file: the options form (ConvertForm), then the text spoken into a WAV file in the
    /// chosen SAPI format and, for MP3 or OGG, encoded at the chosen bit rate. The file is savePath +
    /// oriFileName + the file type's extension.
    /// </summary>
    public class ClsOutput
    {
        public delegate void ConvertFormClosedEventHandler(string format, int mp3Ogg, int simplyControl, int optionControl, string savePath);

        /// <summary>Raised with the options that the user kept, before the conversion.</summary>
        public event ConvertFormClosedEventHandler ConvertFormClosed;

        /// <summary>The formats in the settings window's order; from index 24 (32 kHz) on, the MP3 bit
        /// rates are MPEG-1's (level 1), below it MPEG-2's (level 0).</summary>
        internal static readonly string[] Formats = {
            "SAFT8kHz8BitMono", "SAFT8kHz8BitStereo", "SAFT8kHz16BitMono", "SAFT8kHz16BitStereo",
            "SAFT11kHz8BitMono", "SAFT11kHz8BitStereo", "SAFT11kHz16BitMono", "SAFT11kHz16BitStereo",
            "SAFT12kHz8BitMono", "SAFT12kHz8BitStereo", "SAFT12kHz16BitMono", "SAFT12kHz16BitStereo",
            "SAFT16kHz8BitMono", "SAFT16kHz8BitStereo", "SAFT16kHz16BitMono", "SAFT16kHz16BitStereo",
            "SAFT22kHz8BitMono", "SAFT22kHz8BitStereo", "SAFT22kHz16BitMono", "SAFT22kHz16BitStereo",
            "SAFT24kHz8BitMono", "SAFT24kHz8BitStereo", "SAFT24kHz16BitMono", "SAFT24kHz16BitStereo",
            "SAFT32kHz8BitMono", "SAFT32kHz8BitStereo", "SAFT32kHz16BitMono", "SAFT32kHz16BitStereo",
            "SAFT44kHz8BitMono", "SAFT44kHz8BitStereo", "SAFT44kHz16BitMono", "SAFT44kHz16BitStereo",
            "SAFT48kHz8BitMono", "SAFT48kHz8BitStereo", "SAFT48kHz16BitMono", "SAFT48kHz16BitStereo" };
        internal static readonly int[][] Bitrates = {
            new[] { 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 },
            new[] { 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 } };
        internal static readonly string[] Levels = { "Low", "Normal", "High" };
        /// <summary>Format and bit rate of the simple levels Low, Normal and High.</summary>
        private static readonly string[] simpleFormats = { "SAFT11kHz16BitMono", "SAFT22kHz16BitMono", "SAFT44kHz16BitStereo" };
        private static readonly int[] simpleBitrates = { 32, 64, 128 };
        internal static readonly string[] FileTypes = { "MP3", "OGG", "WAV" };

        internal int voice, rate, mp3Ogg, optionControl, simplyControl;
        internal string format = "SAFT22kHz16BitMono", backImagePath = "", oriFileName = "", savePath = "", fileType = "MP3";
        internal bool isSupportXml;

        public void SetVoice(int index) { voice = index; }
        public void SetRate(int value) { rate = value; }
        public void SetFormat(string value) { format = value; }
        public void SetMp3Ogg(int qualityIndex) { mp3Ogg = qualityIndex; }
        /// <summary>0 simple (Low/Normal/High), 1 advanced (format and bit rate).</summary>
        public void SetOptionControl(int value) { optionControl = value; }
        public void SetSimplyControl(int level) { simplyControl = level; }
        public void SetBackImagePath(string path) { backImagePath = path; }
        public void SetIsSupportXml(bool value) { isSupportXml = value; }
        public void setOriFileName(string name) { oriFileName = name; }
        public void SetSavePath(string path) { savePath = path; }

        /// <summary>
        /// Shows the options form, then converts text into the audio file. WinForms shows a form only in
        /// a user's session (Environment.UserInteractive); elsewhere the options stand as they were set.
        /// </summary>
        public void TranStr(string text)
        {
            if (Environment.UserInteractive)
            {
                using (var form = new ConvertForm(this))
                {
                    if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                }
            }
            ConvertFormClosed?.Invoke(format, mp3Ogg, simplyControl, optionControl, savePath);

            bool simple = optionControl == 0;
            int level = Math.Max(0, Math.Min(2, simplyControl));
            string wavFormat = simple ? simpleFormats[level] : format;
            int[] rates = Bitrates[Array.IndexOf(Formats, wavFormat) < 24 ? 0 : 1];
            int kbps = simple ? simpleBitrates[level] : rates[Math.Max(0, Math.Min(rates.Length - 1, mp3Ogg))];

            string target = savePath + oriFileName + "." + fileType.ToLower();
            string wav = fileType == "WAV" ? target : Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            var tts = new clsTTS();
            tts.IsSupportXml = isSupportXml;
            List<clsTTS.VoiceItem> voices = tts.Voices(true, 1);
            int key = voice >= 0 && voice < voices.Count ? voices[voice].key : 1;
            tts.Speak(text, key, rate, wav, wavFormat);
            if (fileType == "WAV") return;
            try
            {
                if (fileType == "MP3") NaAudioConvert.ConvertWavStreamToMp3File(wav, target, kbps);
                else NaAudioConvert.AudioToOgg(System.Windows.Forms.Application.StartupPath + "\\sox\\sox.exe", wav, target, kbps);
            }
            finally
            {
                File.Delete(wav);
            }
        }
    }
}
