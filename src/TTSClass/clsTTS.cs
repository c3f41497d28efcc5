using System;
using System.Collections.Generic;
using System.Globalization;
using SpeechLib;

namespace TTSClass
{
    /// <summary>
    /// Wrapper over the SAPI voice: the installed voices, speaking aloud or into a WAV file, and the start,
    /// word and end events. VoiceEnd(true) tells that the speaking was stopped (EndSpeak, or a new
    /// BeginSpeak over it); VoiceEnd(false) that it reached the end of the text.
    /// </summary>
    public class clsTTS
    {
        public class VoiceItem
        {
            public int key { get; set; }
            public string name { get; set; }
            public string showname { get; set; }
            public string shortshowname { get; set; }
            public string language { get; set; }
        }

        public event Action VoiceStart;
        public event Action<bool> VoiceEnd;
        public event Action<int, int> VoiceHighLight;

        /// <summary>The text may carry SAPI XML tags.</summary>
        public bool IsSupportXml { get; set; }

        private readonly SpVoice voice = new SpVoice();
        private List<SpObjectToken> tokens = new List<SpObjectToken>();
        private List<VoiceItem> items = new List<VoiceItem>();
        private int lastStream, stoppedUpTo;
        /// <summary>The empty streams that EndSpeak speaks to stop; stopping is set while one is spoken, as its
        /// events may come before Speak returns: then a stream numbered after the stopped ones is its own.</summary>
        private readonly HashSet<int> stopStreams = new HashSet<int>();
        private bool stopping;

        public clsTTS()
        {
            voice.StartStream += (n, p) => { if (!IsStopStream(n)) VoiceStart?.Invoke(); };
            voice.Word += (n, p, pos, len) => VoiceHighLight?.Invoke(pos, len);
            voice.EndStream += (n, p) =>
            {
                if (IsStopStream(n)) return;
                if (n == lastStream) voice.AudioOutputStream?.Close();
                VoiceEnd?.Invoke(n <= stoppedUpTo);
            };
        }

        /// <summary>
        /// The voices in the engine's order, keyed from firstKey on. reload reads them anew from the
        /// engine; otherwise the last list is given.
        /// </summary>
        public List<VoiceItem> Voices(bool reload, int firstKey = 1)
        {
            if (!reload && items.Count > 0) return items;
            tokens = new List<SpObjectToken>(voice.GetVoices());
            items = new List<VoiceItem>();
            foreach (SpObjectToken t in tokens)
            {
                string name = t.GetAttribute("Name"), vendor = t.GetAttribute("Vendor");
                string language = t.GetAttribute("Language");
                try { language = new CultureInfo(Convert.ToInt32(language.Split(';')[0], 16)).DisplayName; }
                catch (Exception) { }
                items.Add(new VoiceItem
                {
                    key = firstKey + items.Count,
                    name = name,
                    showname = t.GetDescription(),
                    shortshowname = vendor != "" && name.StartsWith(vendor + " ") ? name.Substring(vendor.Length + 1) : name,
                    language = language
                });
            }
            return items;
        }

        /// <summary>Starts speaking and returns at once; with a file name the speech goes into that WAV
        /// file in the given SAPI format (e.g. "SAFT22kHz16BitMono").</summary>
        public void BeginSpeak(string text, int voiceKey, int rate, string fileName, string format)
        {
            Start(text, voiceKey, rate, fileName, format, SpeechVoiceSpeakFlags.SVSFlagsAsync);
        }

        /// <summary>As BeginSpeak, but returns when the speaking has ended.</summary>
        public void Speak(string text, int voiceKey, int rate, string fileName, string format)
        {
            Start(text, voiceKey, rate, fileName, format, SpeechVoiceSpeakFlags.SVSFDefault);
        }

        public void PauseSpeak()
        {
            voice.Pause();
        }

        public void ResumeSpeak()
        {
            voice.Resume();
        }

        public void EndSpeak()
        {
            lock (stopStreams)
            {
                stoppedUpTo = lastStream;
                stopping = true;
                try { stopStreams.Add(voice.Speak("", SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak)); }
                finally { stopping = false; }
            }
        }

        /// <summary>The empty stream that stops the speaking starts and ends no reading.</summary>
        private bool IsStopStream(int n)
        {
            lock (stopStreams) return stopping && n > stoppedUpTo || stopStreams.Contains(n);
        }

        private void Start(string text, int voiceKey, int rate, string fileName, string format, SpeechVoiceSpeakFlags flags)
        {
            if (tokens.Count == 0) Voices(true);
            int i = items.FindIndex(v => v.key == voiceKey);
            if (i >= 0) voice.Voice = tokens[i];
            voice.Rate = Math.Max(-10, Math.Min(10, rate));
            SpFileStream stream = null;
            if (!string.IsNullOrEmpty(fileName))
            {
                stream = new SpFileStream();
                SpeechAudioFormatType type;
                if (Enum.TryParse(format, out type)) stream.Format.Type = type;
                stream.Open(fileName, SpeechStreamFileMode.SSFMCreateForWrite, false);
            }
            stoppedUpTo = lastStream;
            voice.AudioOutputStream = stream;
            lastStream = voice.Speak(text, flags | SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak | (IsSupportXml ? SpeechVoiceSpeakFlags.SVSFIsXML : SpeechVoiceSpeakFlags.SVSFIsNotXML));
        }
    }
}
