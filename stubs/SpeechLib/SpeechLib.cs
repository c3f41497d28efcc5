// Stand-in for SAPI 5's COM interop (Interop.SpeechLib), Windows' speech engine: only the members that
// TTSClass.clsTTS calls. The speaking is handed to Debian's espeak-ng: its voices are the tokens, a file
// stream is really written (espeak-ng -w, then sox for a format other than espeak-ng's own), and the word
// events carry the positions of the words in the text given to Speak. Events come on the thread that made
// the voice (through its SynchronizationContext, as SAPI sends them to the creating thread).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SpeechLib
{
    [Flags]
    public enum SpeechVoiceSpeakFlags
    {
        SVSFDefault = 0,
        SVSFlagsAsync = 1,
        SVSFPurgeBeforeSpeak = 2,
        SVSFIsXML = 8,
        SVSFIsNotXML = 16
    }

    public enum SpeechStreamFileMode
    {
        SSFMCreateForWrite = 3
    }

    public enum SpeechAudioFormatType
    {
        SAFT8kHz8BitMono = 4, SAFT8kHz8BitStereo, SAFT8kHz16BitMono, SAFT8kHz16BitStereo,
        SAFT11kHz8BitMono, SAFT11kHz8BitStereo, SAFT11kHz16BitMono, SAFT11kHz16BitStereo,
        SAFT12kHz8BitMono, SAFT12kHz8BitStereo, SAFT12kHz16BitMono, SAFT12kHz16BitStereo,
        SAFT16kHz8BitMono, SAFT16kHz8BitStereo, SAFT16kHz16BitMono, SAFT16kHz16BitStereo,
        SAFT22kHz8BitMono, SAFT22kHz8BitStereo, SAFT22kHz16BitMono, SAFT22kHz16BitStereo,
        SAFT24kHz8BitMono, SAFT24kHz8BitStereo, SAFT24kHz16BitMono, SAFT24kHz16BitStereo,
        SAFT32kHz8BitMono, SAFT32kHz8BitStereo, SAFT32kHz16BitMono, SAFT32kHz16BitStereo,
        SAFT44kHz8BitMono, SAFT44kHz8BitStereo, SAFT44kHz16BitMono, SAFT44kHz16BitStereo,
        SAFT48kHz8BitMono, SAFT48kHz8BitStereo, SAFT48kHz16BitMono, SAFT48kHz16BitStereo
    }

    public delegate void _ISpeechVoiceEvents_StartStreamEventHandler(int StreamNumber, object StreamPosition);
    public delegate void _ISpeechVoiceEvents_EndStreamEventHandler(int StreamNumber, object StreamPosition);
    public delegate void _ISpeechVoiceEvents_WordEventHandler(int StreamNumber, object StreamPosition, int CharacterPosition, int Length);

    /// <summary>A voice: espeak-ng's language code behind SAPI's attributes.</summary>
    public class SpObjectToken
    {
        private readonly string description;
        private readonly Dictionary<string, string> attributes;
        internal readonly string espeakVoice;

        internal SpObjectToken(string espeakVoice, string description, Dictionary<string, string> attributes)
        {
            this.espeakVoice = espeakVoice;
            this.description = description;
            this.attributes = attributes;
        }

        public string GetDescription(int Locale = 0) { return description; }

        public string GetAttribute(string AttributeName)
        {
            string v;
            return attributes.TryGetValue(AttributeName, out v) ? v : "";
        }
    }

    public class ISpeechObjectTokens : IEnumerable<SpObjectToken>
    {
        private readonly List<SpObjectToken> tokens;
        internal ISpeechObjectTokens(List<SpObjectToken> tokens) { this.tokens = tokens; }
        public IEnumerator<SpObjectToken> GetEnumerator() { return tokens.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return tokens.GetEnumerator(); }
    }

    public class SpAudioFormat
    {
        public SpeechAudioFormatType Type { get; set; } = SpeechAudioFormatType.SAFT22kHz16BitMono;
    }

    /// <summary>A WAV file to speak into; it is written when the speaking that uses it ends.</summary>
    public class SpFileStream
    {
        internal string fileName;
        public SpAudioFormat Format { get; set; } = new SpAudioFormat();
        public void Open(string FileName, SpeechStreamFileMode FileMode = SpeechStreamFileMode.SSFMCreateForWrite, bool DoEvents = false) { fileName = FileName; }
        public void Close() { }
    }

    public class SpVoice
    {
        public event _ISpeechVoiceEvents_StartStreamEventHandler StartStream;
        public event _ISpeechVoiceEvents_EndStreamEventHandler EndStream;
        public event _ISpeechVoiceEvents_WordEventHandler Word;

        /// <summary>-10 (slowest) to 10 (fastest); 0 is espeak-ng's own 175 words a minute.</summary>
        public int Rate { get; set; }
        public SpObjectToken Voice { get; set; }
        /// <summary>Null speaks aloud.</summary>
        public SpFileStream AudioOutputStream { get; set; }

        private static List<SpObjectToken> allVoices;
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly object gate = new object();
        private int streams, purgedUpTo;
        private Process speaking;
        private bool paused;

        public ISpeechObjectTokens GetVoices(string RequiredAttributes = "", string OptionalAttributes = "")
        {
            if (allVoices == null) allVoices = ReadVoices();
            return new ISpeechObjectTokens(allVoices);
        }

        /// <summary>Lines of `espeak-ng --voices`: Pty Language Age/Gender VoiceName File ...; a voice whose
        /// language has no Windows locale id is left out, as a SAPI token always carries one.</summary>
        private static List<SpObjectToken> ReadVoices()
        {
            var list = new List<SpObjectToken>();
            string output;
            try
            {
                Process p = Process.Start(new ProcessStartInfo("espeak-ng", "--voices") { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true });
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
            catch (Exception) { return list; }
            foreach (string line in output.Split('\n').Skip(1))
            {
                string[] f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 4) continue;
                int lcid;
                try { lcid = CultureInfo.GetCultureInfo(f[1]).LCID; }
                catch (ArgumentException) { continue; }
                if (lcid == 0x1000 || lcid == 0x7F) continue;
                string name = f[3].Replace('_', ' ');
                var attributes = new Dictionary<string, string>
                {
                    { "Name", name }, { "Vendor", "eSpeak NG" }, { "Age", "Adult" },
                    { "Gender", f[2].EndsWith("F") ? "Female" : "Male" }, { "Language", lcid.ToString("X") }
                };
                list.Add(new SpObjectToken(f[1], name, attributes));
            }
            // English voices first, as an English Windows lists its own voices first; the rest keep their order.
            return list.OrderBy(t => t.espeakVoice.StartsWith("en") ? 0 : 1).ToList();
        }

        public int Speak(string Text, SpeechVoiceSpeakFlags Flags = SpeechVoiceSpeakFlags.SVSFDefault)
        {
            if ((Flags & SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak) != 0) Purge();
            // An empty text is a stream too: it starts and ends (into a file, a WAV of no speech).
            Text = Text ?? "";
            int n = Interlocked.Increment(ref streams);
            // Tags are not spoken; blanking them keeps every word at its place in Text.
            string spoken = (Flags & SpeechVoiceSpeakFlags.SVSFIsXML) != 0 ? Regex.Replace(Text, "<[^>]*>", m => new string(' ', m.Length)) : Text;
            SpObjectToken voice = Voice ?? GetVoices().FirstOrDefault();
            int wpm = (int)Math.Max(80, Math.Min(450, 175 * Math.Pow(3, Math.Max(-10, Math.Min(10, Rate)) / 10.0)));
            string file = AudioOutputStream?.fileName;
            SpeechAudioFormatType format = AudioOutputStream?.Format.Type ?? SpeechAudioFormatType.SAFT22kHz16BitMono;
            ThreadStart work = () => SpeakStream(n, spoken, voice?.espeakVoice, wpm, file, format);
            if ((Flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) != 0) new Thread(work) { IsBackground = true }.Start();
            else work();
            return n;
        }

        public void Pause() { Signal("STOP", true); }

        public void Resume() { Signal("CONT", false); }

        private void Signal(string signal, bool pause)
        {
            lock (gate)
            {
                paused = pause;
                if (speaking != null) try { Process.Start("kill", "-" + signal + " " + speaking.Id)?.WaitForExit(); } catch (Exception) { }
            }
        }

        private void Purge()
        {
            lock (gate)
            {
                purgedUpTo = streams;
                paused = false;
                if (speaking != null) try { speaking.Kill(); } catch (Exception) { }
            }
        }

        private bool Purged(int n) { lock (gate) return n <= purgedUpTo; }

        private void SpeakStream(int n, string text, string voice, int wpm, string file, SpeechAudioFormatType format)
        {
            var words = Regex.Matches(text, @"[\p{L}\p{N}]+(?:['’.\-][\p{L}\p{N}]+)*").Cast<Match>().ToList();
            Match f = Regex.Match(format.ToString(), @"SAFT(\d+)kHz(\d+)Bit(Mono|Stereo)");
            int khz = int.Parse(f.Groups[1].Value);
            int rate = khz == 11 || khz == 22 || khz == 44 ? khz * 11025 / 11 : khz * 1000;
            bool own = rate == 22050 && f.Groups[2].Value == "16" && f.Groups[3].Value == "Mono";
            string textFile = Path.GetTempFileName();
            string wav = file == null ? null : own ? file : Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            File.WriteAllText(textFile, text, new UTF8Encoding(false));
            Raise(() => StartStream?.Invoke(n, 0));
            try
            {
                string args = (voice != null ? "-v " + voice + " " : "") + "-s " + wpm + " -b 1" + (wav != null ? " -w \"" + wav + "\"" : "") + " -f \"" + textFile + "\"";
                Process p = Process.Start(new ProcessStartInfo("espeak-ng", args) { UseShellExecute = false, CreateNoWindow = true });
                lock (gate) { if (Purged(n)) p.Kill(); speaking = p; }
                if (file == null)
                {
                    // Aloud: each word is told when espeak-ng should have reached it, about ten
                    // characters a second at 100 words a minute; paused time does not count.
                    var clock = Stopwatch.StartNew();
                    foreach (Match w in words)
                    {
                        while (!p.HasExited && !Purged(n) && (paused || clock.Elapsed.TotalSeconds < w.Index / (wpm / 10.0)))
                        {
                            if (paused) clock.Stop(); else clock.Start();
                            Thread.Sleep(20);
                        }
                        if (Purged(n)) break;
                        Raise(() => Word?.Invoke(n, 0, w.Index, w.Length));
                    }
                }
                p.WaitForExit();
                lock (gate) if (speaking == p) speaking = null;
                if (file != null && !own && !Purged(n))
                {
                    string b = f.Groups[2].Value, c = f.Groups[3].Value == "Mono" ? "1" : "2";
                    if (!TryRun("sox", "\"" + wav + "\" -r " + rate + " -b " + b + " -c " + c + " \"" + file + "\"")) File.Copy(wav, file, true);
                    File.Delete(wav);
                }
            }
            catch (Exception) { }
            finally { File.Delete(textFile); }
            // Into a file the words are told when it is written, all in one go with the end.
            Raise(() =>
            {
                if (file != null && !Purged(n)) foreach (Match w in words) Word?.Invoke(n, 0, w.Index, w.Length);
                EndStream?.Invoke(n, 0);
            });
        }

        private void Raise(Action a)
        {
            if (context != null) context.Post(_ => a(), null); else a();
        }

        private static bool TryRun(string program, string args)
        {
            try
            {
                Process p = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardError = true });
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode == 0;
            }
            catch (Exception) { return false; }
        }
    }
}
