/*
 * Holds the downloadable trial voices in one shared instance, which is loaded from voices.xml when
 * it is first requested and written back whole after each addition. Code must reach VoiceList
 * through SharedInstance, because only SharedInstance calls load.
 */
using System.Collections.Generic;

namespace NaturalReaderModel
{
    /// <summary>A trial voice that can be downloaded: where from, and the folder its installation leaves.</summary>
    public class VoiceObject
    {
        public string VoiceName { get; set; }
        public string Language { get; set; }
        public string Sex { get; set; }
        public string ConfigPath { get; set; }
        public string UrlPath { get; set; }
    }

    /// <summary>The trial voice list last fetched, kept in voices.xml.</summary>
    public class VoiceListManager
    {
        const string FileName = "voices.xml";
        static readonly object sync = new object();
        static VoiceListManager instance;

        public List<VoiceObject> VoiceList { get; set; }

        /// <summary>
        /// The lock makes callers that arrive at the same time build and load just one instance;
        /// every later call returns that same instance.
        /// </summary>
        public static VoiceListManager SharedInstance()
        {
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new VoiceListManager();
                    instance.load();
                }
                return instance;
            }
        }

        public void load()
        {
            VoiceList = ModelFile.Load<List<VoiceObject>>(FileName);
        }

        /// <summary>
        /// Each call appends a new entry, even for a voice name already listed, and then rewrites
        /// the whole file.
        /// </summary>
        public void addVoice(string name, string language, string sex, string configPath, string url)
        {
            VoiceList.Add(new VoiceObject { VoiceName = name, Language = language, Sex = sex, ConfigPath = configPath, UrlPath = url });
            ModelFile.Save(FileName, VoiceList);
        }
    }
}
