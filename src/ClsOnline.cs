using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace GALMENIX
{
    /// <summary>
    /// The online voices: their list, read from onlinevoice.xml beside the program, and the playing of a
    /// list of sentences whose speech the service makes (BaseAPI, POST /tts with text, voice and speed; a
    /// WAV answer). The next sentence is fetched while one plays. The callbacks come on the thread that
    /// made the player.
    /// </summary>
    public class ClsOnline
    {
        public struct VoiceListStc
        {
            internal List<onlinevoiceitem> voicelist;
        }

        public struct voicelangList
        {
            public string langname;
        }

        public struct onlinevoiceitem
        {
            public string showname;
            public string vindex;
            public string langname;
        }

        public int speaker { get; set; }
        public int speed { get; set; }
        public List<string> sentences { get; set; } = new List<string>();

        public Action PlayFinished { get; set; }
        public Action BufferingStart { get; set; }
        public Action BufferingFinish { get; set; }
        /// <summary>Told the index of each sentence as it starts to play.</summary>
        public Action<short> PlayWithIndex { get; set; }

        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private int generation, current;
        private bool paused;
        private SoundPlayer player;

        public VoiceListStc Voice_EnumerateByXMLFile()
        {
            var st = new VoiceListStc { voicelist = new List<onlinevoiceitem>() };
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "onlinevoice.xml"));
            foreach (XmlElement v in doc.DocumentElement.SelectNodes("voice"))
            {
                st.voicelist.Add(new onlinevoiceitem { showname = v.GetAttribute("name"), vindex = v.GetAttribute("index"), langname = v.GetAttribute("lang") });
            }
            return st;
        }

        /// <summary>The languages in the order in which they first come in the list.</summary>
        public List<voicelangList> getOnlinelang(VoiceListStc st)
        {
            return (st.voicelist ?? new List<onlinevoiceitem>()).Select(v => v.langname).Distinct()
                .Select(l => new voicelangList { langname = l }).ToList();
        }

        public List<onlinevoiceitem> getOnlineVoiceItemByLang(voicelangList lang, VoiceListStc st)
        {
            return (st.voicelist ?? new List<onlinevoiceitem>()).Where(v => v.langname == lang.langname).ToList();
        }

        public void PlayWithSentences(List<string> list)
        {
            sentences = list;
            PlayTwoOnlineSentence(0);
        }

        /// <summary>Plays sentences from index on, fetching one ahead of the one that plays.</summary>
        public void PlayTwoOnlineSentence(int index)
        {
            Stop();
            int g = generation;
            List<string> list = sentences;
            new Thread(() => PlayFrom(list, index, g)) { IsBackground = true }.Start();
        }

        /// <summary>Resumes after Pause, from the start of the sentence that was playing.</summary>
        public void Play()
        {
            if (!paused) return;
            PlayTwoOnlineSentence(current);
        }

        public void Pause()
        {
            int at = current;
            Stop();
            current = at;
            paused = true;
        }

        public void Stop()
        {
            Interlocked.Increment(ref generation);
            paused = false;
            player?.Stop();
        }

        private void PlayFrom(List<string> list, int index, int g)
        {
            Task<byte[]> next = Fetch(list, index);
            for (int i = index; i < list.Count; i++)
            {
                if (!next.IsCompleted)
                {
                    Raise(() => BufferingStart?.Invoke());
                    next.Wait();
                    Raise(() => BufferingFinish?.Invoke());
                }
                byte[] wav = next.Result;
                next = Fetch(list, i + 1);
                if (g != generation) return;
                current = i;
                short n = (short)i;
                Raise(() => PlayWithIndex?.Invoke(n));
                if (wav != null)
                {
                    try
                    {
                        player = new SoundPlayer(new MemoryStream(wav));
                        player.PlaySync();
                    }
                    catch (Exception) { }
                }
                if (g != generation) return;
            }
            Raise(() => PlayFinished?.Invoke());
        }

        private Task<byte[]> Fetch(List<string> list, int i)
        {
            if (i >= list.Count || string.IsNullOrWhiteSpace(list[i])) return Task.FromResult<byte[]>(null);
            var data = new Dictionary<string, string> { { "text", list[i] }, { "voice", speaker.ToString() }, { "speed", speed.ToString() } };
            return Task.Run(() =>
            {
                Tuple<bool?, string, List<byte>> r = new BaseAPI().CallAPI("POST", "/tts", data);
                return r.Item1 == false && r.Item3 != null ? r.Item3.ToArray() : null;
            });
        }

        private void Raise(Action a)
        {
            if (context != null) context.Post(_ => a(), null); else a();
        }
    }
}
