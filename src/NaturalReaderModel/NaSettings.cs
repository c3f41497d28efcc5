/*
 * Holds every setting as a name-to-string pair in one dictionary, loaded from settings.xml the
 * first time SharedInstance is called and rewritten in full on each write. All reads and writes go
 * through GetEverything and SetEverything under one static lock. The typed properties are thin
 * wrappers that supply each setting's default, and the bool ones store "True" or "False".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NaturalReaderModel
{
    /// <summary>
    /// The program's settings, each a named string kept in settings.xml. Every write is saved at
    /// once; a setting never written reads as the default its caller gives.
    /// </summary>
    public class NaSettings
    {
        const string FileName = "settings.xml";
        static readonly object sync = new object();
        static NaSettings instance;
        /// <summary>
        /// Only names that were written or read from the file are present; their absence is what
        /// makes a getter return its default.
        /// </summary>
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// The constructor runs inside this lock and takes the same lock again; Monitor locks are
        /// re-entrant on one thread, so this does not block.
        /// </summary>
        public static NaSettings SharedInstance()
        {
            lock (sync)
            {
                if (instance == null)
                    instance = new NaSettings();
                return instance;
            }
        }

        internal NaSettings()
        {
            // Under the lock that a write holds, so the file is never read half written.
            lock (sync)
            try
            {
                string path = ModelFile.PathOf(FileName);
                if (File.Exists(path))
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        // A repeated name keeps its last value. Any failure, such as a missing
                        // root element or an entry without a name, ends the load at that point and
                        // keeps what was read before it, so the rest read as defaults.
                        foreach (XElement e in XDocument.Load(stream).Root.Elements("setting"))
                            values[(string)e.Attribute("name")] = e.Value;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public string GetEverything(string name, string defaultValue)
        {
            lock (sync)
            {
                string value;
                // An empty stored string is returned as is; the default applies only to names that
                // have no entry.
                return values.TryGetValue(name, out value) ? value : defaultValue;
            }
        }

        public void SetEverything(string name, string value)
        {
            lock (sync)
            {
                // null is stored as "", so after a null write the getter returns "" and no longer
                // the default.
                values[name] = value ?? "";
                // File.Create truncates the file and the whole dictionary is written again, so
                // each single change costs a full rewrite.
                using (FileStream stream = File.Create(ModelFile.PathOf(FileName)))
                {
                    // Writes a settings root with one setting element per entry, its name in the
                    // name attribute, which is the shape the constructor reads back.
                    new XDocument(new XElement("settings", values.Select(v => new XElement("setting", new XAttribute("name", v.Key), v.Value)))).Save(stream);
                }
            }
        }

        bool GetBool(string name)
        {
            // Only the exact text "True" counts. bool.ToString writes "True" or "False", so the
            // setters below round-trip, while "true" or "1" read as false.
            return GetEverything(name, "False") == "True";
        }

        // The defaults are the values the screens start with (SettingsWindow, ClsTTS).
        public string AudioFormat { get { return GetEverything("AudioFormat", "SAFT22kHz16BitMono"); } set { SetEverything("AudioFormat", value); } }
        public string AudioPath { get { return GetEverything("AudioPath", ""); } set { SetEverything("AudioPath", value); } }
        public string Style { get { return GetEverything("Style", "1"); } set { SetEverything("Style", value); } }
        /// <summary>
        /// Numeric settings such as this one stay text here; parsing them is left to callers.
        /// </summary>
        public string MP3Ogg { get { return GetEverything("MP3Ogg", "0"); } set { SetEverything("MP3Ogg", value); } }
        public string OptionControl { get { return GetEverything("OptionControl", "0"); } set { SetEverything("OptionControl", value); } }
        public string SimplyControl { get { return GetEverything("SimplyControl", "1"); } set { SetEverything("SimplyControl", value); } }
        public string ByLetter { get { return GetEverything("ByLetter", "0"); } set { SetEverything("ByLetter", value); } }
        public string ByWord { get { return GetEverything("ByWord", "0"); } set { SetEverything("ByWord", value); } }
        public string BySentence { get { return GetEverything("BySentence", "0"); } set { SetEverything("BySentence", value); } }
        public string iSTypingEchoEnabled { get { return GetEverything("iSTypingEchoEnabled", "0"); } set { SetEverything("iSTypingEchoEnabled", value); } }
        public string Reader { get { return GetEverything("Reader", "0"); } set { SetEverything("Reader", value); } }
        public string SN { get { return GetEverything("SN", ""); } set { SetEverything("SN", value); } }
        public string Speed { get { return GetEverything("Speed", "0"); } set { SetEverything("Speed", value); } }
        public string OnlineKey { get { return GetEverything("OnlineKey", "0"); } set { SetEverything("OnlineKey", value); } }
        public string OnlineLanguageIndex { get { return GetEverything("OnlineLanguageIndex", "0"); } set { SetEverything("OnlineLanguageIndex", value); } }
        public string OnlineVoiceIndex { get { return GetEverything("OnlineVoiceIndex", "0"); } set { SetEverything("OnlineVoiceIndex", value); } }
        public string FontName { get { return GetEverything("FontName", "Times New Roman"); } set { SetEverything("FontName", value); } }
        public string FontSize { get { return GetEverything("FontSize", "16"); } set { SetEverything("FontSize", value); } }
        public string FontColor { get { return GetEverything("FontColor", ""); } set { SetEverything("FontColor", value); } }
        public string BackGroundColor { get { return GetEverything("BackGroundColor", ""); } set { SetEverything("BackGroundColor", value); } }
        public string HighLightColor { get { return GetEverything("HighLightColor", ""); } set { SetEverything("HighLightColor", value); } }
        public string FontStyle { get { return GetEverything("FontStyle", ""); } set { SetEverything("FontStyle", value); } }
        public bool FontBold { get { return GetBool("FontBold"); } set { SetEverything("FontBold", value.ToString()); } }
        public bool FontItalic { get { return GetBool("FontItalic"); } set { SetEverything("FontItalic", value.ToString()); } }
        public bool FontStrikethru { get { return GetBool("FontStrikethru"); } set { SetEverything("FontStrikethru", value.ToString()); } }
        public bool FontUnderline { get { return GetBool("FontUnderline"); } set { SetEverything("FontUnderline", value.ToString()); } }
        /// <summary>
        /// Write-only: there is no getter, so its value can be read back only through GetEverything
        /// with the name "IsOnline".
        /// </summary>
        public bool IsOnline { set { SetEverything("IsOnline", value.ToString()); } }
    }
}
