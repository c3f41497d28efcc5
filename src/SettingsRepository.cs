/*
 * Gathers app settings behind one shared object: hotkey storage through the HotKey singleton,
 * online voice lookups through a ClsOnline instance it owns, and plain values through the
 * NaSettings singleton. The settings properties keep no state of their own; most get and set calls
 * go straight to NaSettings, so a value written here is what other NaSettings users read next.
 * Hotkeys must be loaded before they are registered, which registerHotkeys does in one step.
 * Online voices are read in three steps: the full list, then its languages, then the voices for
 * one language.
 */
namespace GALMENIX
{
    using NaturalReaderModel;
    using System;
    using System.Collections.Generic;
	using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public class SettingsRepository
    {
        /// <summary>
        /// Voice lookup helper owned by this repository and reused by all three online voice
        /// methods.
        /// </summary>
        private ClsOnline tVoice;

        /// <summary>
        /// Builds the ClsOnline helper up front, so the voice methods see a non-null TVoice unless
        /// it is reassigned through the property.
        /// </summary>
        internal SettingsRepository()
        {
            this.TVoice = new ClsOnline();
        }

        /// <summary>
        /// Forwards straight to the HotKey singleton; no key keeps the stored one, and cmd is not checked here.
        /// </summary>
        public virtual void addHotkey(bool isCtl, bool isShift, bool isAlt, string key, string cmd)
        {
            if (key == null) return;
            HotKey.SharedInstance().AddHotKey(isCtl, isShift, isAlt, key, cmd);
        }

        /// <summary>
        /// Reloads the stored hotkeys into the HotKey singleton and then returns that singleton's
        /// list.
        /// </summary>
        public virtual List<HotKeyObject> loadHotkey()
        {
            HotKey.SharedInstance().load();
            return HotKey.SharedInstance().HotKeyList;
        }

        /// <summary>
        /// Loads the stored hotkeys and passes each back through addHotkey, so entries with a null
        /// key are skipped. Any exception stops the rest of the list without being reported.
        /// </summary>
        public virtual void registerHotkeys()
        {
            try
            {
                List<HotKeyObject> list = this.loadHotkey();
                if (list != null)
                {
                    foreach (HotKeyObject hotKey in list)
                    {
                        this.addHotkey(hotKey.isCtl, hotKey.isShift, hotKey.isAlt, hotKey.key, hotKey.cmd);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// First step of the online voice lookup; the returned structure is what getOnlineLanguage
        /// and getOnlinevoiceBylang take.
        /// </summary>
        public virtual ClsOnline.VoiceListStc getOnlineVoiceList()
        {
            return this.TVoice.Voice_EnumerateByXMLFile();
        }

        /// <summary>
        /// Returns the languages found in the structure from getOnlineVoiceList; its entries feed
        /// getOnlinevoiceBylang.
        /// </summary>
        public virtual List<ClsOnline.voicelangList> getOnlineLanguage(ClsOnline.VoiceListStc l)
        {
            return this.TVoice.getOnlinelang(l);
        }

        /// <summary>
        /// Takes a language from getOnlineLanguage together with the structure it came from.
        /// </summary>
        public virtual List<ClsOnline.onlinevoiceitem> getOnlinevoiceBylang(ClsOnline.voicelangList l, ClsOnline.VoiceListStc t)
        {
            return this.TVoice.getOnlineVoiceItemByLang(l, t);
        }

        /// <summary>
        /// Generic keyed write to NaSettings for values that have no property below; section is the
        /// key and value is stored as given.
        /// </summary>
        public virtual void setXMLvalue(string section, string value)
        {
            NaSettings.SharedInstance().SetEverything(section, value);
        }

        /// <summary>
        /// Keyed read from NaSettings; defaultvalue is passed through together with the key.
        /// </summary>
        public virtual string getXMLvalue(string section, string defaultvalue)
        {
            return NaSettings.SharedInstance().GetEverything(section, defaultvalue);
        }

        // Properties
        internal virtual ClsOnline TVoice
        {
            get
            {
                return this.tVoice;
            }
            set
            {
                this.tVoice = value;
            }
        }

        /// <summary>
        /// Reading Static.instance runs Static's static constructor once, so the repository and its
        /// ClsOnline are built on first access and shared afterwards.
        /// </summary>
        internal static SettingsRepository sharedInstance
        {
            get
            {
                return Static.instance;
            }
        }

        /// <summary>
        /// This and the settings properties that follow hold no copy of their own. They read and
        /// write the NaSettings singleton directly, so changes made elsewhere through NaSettings
        /// show up here at once.
        /// </summary>
        public virtual string AudioFormat
        {
            get
            {
                return NaSettings.SharedInstance().AudioFormat;
            }
            set
            {
                NaSettings.SharedInstance().AudioFormat = value;
            }
        }

        public virtual string AudioPath
        {
               get
            {
                return NaSettings.SharedInstance().AudioPath;
            }
            set
            {
                NaSettings.SharedInstance().AudioPath = value;
            }
        }

        public virtual string Style
        {
            get
            {
                return NaSettings.SharedInstance().Style;
            }
            set
            {
                NaSettings.SharedInstance().Style = value;
            }
        }

        /// <summary>
        /// Stored as a string; its meaning is defined by NaSettings, not here.
        /// </summary>
        public virtual string MP3Ogg
        {
            get
            {
                return NaSettings.SharedInstance().MP3Ogg;
            }
            set
            {
                NaSettings.SharedInstance().MP3Ogg = value;
            }
        }

        public virtual string OptionControl
        {
            get
            {
                return NaSettings.SharedInstance().OptionControl;
            }
            set
            {
                NaSettings.SharedInstance().OptionControl = value;
            }
        }

        public virtual string SimplyControl
        {
            get
            {
                return NaSettings.SharedInstance().SimplyControl;
            }
            set
            {
                NaSettings.SharedInstance().SimplyControl = value;
            }
        }

        public virtual string ByLetter
        {
            get
            {
                return NaSettings.SharedInstance().ByLetter;
            }
            set
            {
                NaSettings.SharedInstance().ByLetter = value;
            }
        }

        public virtual string ByWord
        {
            get
            {
                return NaSettings.SharedInstance().ByWord;
            }
            set
            {
                NaSettings.SharedInstance().ByWord = value;
            }
        }

        public virtual string BySentence
        {
            get
            {
                return NaSettings.SharedInstance().BySentence;
            }
            set
            {
                NaSettings.SharedInstance().BySentence = value;
            }
        }

        /// <summary>
        /// Backed by NaSettings.iSTypingEchoEnabled and typed as a string, not a bool, so callers
        /// read and write it as text.
        /// </summary>
        public virtual string TypingEchoEnabled
        {
            get
            {
                return NaSettings.SharedInstance().iSTypingEchoEnabled;
            }
            set
            {
                NaSettings.SharedInstance().iSTypingEchoEnabled = value;
            }
        }

        public virtual string Reader
        {
            get
            {
                return NaSettings.SharedInstance().Reader;
            }
            set
            {
                NaSettings.SharedInstance().Reader = value;
            }
        }

        /// <summary>
        /// Passes the stored SN through unchanged; no format check is made here.
        /// </summary>
        public virtual string SN
        {
            get
            {
                return NaSettings.SharedInstance().SN;
            }
            set
            {
                NaSettings.SharedInstance().SN = value;
            }
        }

        /// <summary>
        /// Speed is kept as text; no conversion to a number happens here.
        /// </summary>
        public virtual string Speed
        {
            get
            {
                return NaSettings.SharedInstance().Speed;
            }
            set
            {
                NaSettings.SharedInstance().Speed = value;
            }
        }

        public virtual bool IsOffline
        {
             get
             {
                 return true;
             } 
            set
            {
                NaSettings.SharedInstance().IsOnline = !value;
            }
        }

        /// <summary>
        /// Maps to NaSettings.OnlineKey. The two index properties that follow likewise map to
        /// OnlineLanguageIndex and OnlineVoiceIndex and are stored as text.
        /// </summary>
        public virtual string OnLinekey
        {
            get
            {
                return NaSettings.SharedInstance().OnlineKey;
            }
            set
            {
                NaSettings.SharedInstance().OnlineKey = value;
            }
        }

        public virtual string OnLineLangIndex
        {
            get
            {
                return NaSettings.SharedInstance().OnlineLanguageIndex;
            }
            set
            {
                NaSettings.SharedInstance().OnlineLanguageIndex = value;
            }
        }

        public virtual string OnLineVoiceIndex
        {
            get
            {
                return NaSettings.SharedInstance().OnlineVoiceIndex;
            }
            set
            {
                NaSettings.SharedInstance().OnlineVoiceIndex = value;
            }
        }

        /// <summary>
        /// Font name, size and the colors are strings, while bold, italic, strikethru and underline
        /// below are bools written straight to NaSettings.
        /// </summary>
        public virtual string FontName
        {
            get
            {
                return NaSettings.SharedInstance().FontName;
            }
            set
            {
                NaSettings.SharedInstance().FontName = value;
            }
        }

        public virtual string FontSize
        {
            get
            {
                return NaSettings.SharedInstance().FontSize;
            }
            set
            {
                NaSettings.SharedInstance().FontSize = value;
            }
        }

        public virtual string FontColor
        {
            get
            {
                return NaSettings.SharedInstance().FontColor;
            }
            set
            {
                NaSettings.SharedInstance().FontColor = value;
            }
        }

        public virtual string BackGroundColor
        {
            get
            {
                return NaSettings.SharedInstance().BackGroundColor;
            }
            set
            {
                NaSettings.SharedInstance().BackGroundColor = value;
            }
        }

        public virtual string HighLightColor
        {
            get
            {
                return NaSettings.SharedInstance().HighLightColor;
            }
            set
            {
                NaSettings.SharedInstance().HighLightColor = value;
            }
        }

        public virtual string FontStyle
        {
            get
            {
                return NaSettings.SharedInstance().FontStyle;
            }
            set
            {
                NaSettings.SharedInstance().FontStyle = value;
            }
        }

        public virtual bool FontBold
        {
            get
            {
                return NaSettings.SharedInstance().FontBold;
            }
            set
            {
                NaSettings.SharedInstance().FontBold = value;
            }
        }

        public virtual bool FontItalic
        {
            get
            {
                return NaSettings.SharedInstance().FontItalic;
            }
            set
            {
                NaSettings.SharedInstance().FontItalic = value;
            }
        }

        public virtual bool FontStrikethru
        {
            get
            {
                return NaSettings.SharedInstance().FontStrikethru;
            }
            set
            {
                NaSettings.SharedInstance().FontStrikethru = value;
            }
        }

        public virtual bool FontUnderline
        {
            get
            {
                return NaSettings.SharedInstance().FontUnderline;
            }
            set
            {
                NaSettings.SharedInstance().FontUnderline = value;
            }
        }

        // Nested Types
        public struct Static
        {
            /// <summary>
            /// Set once by the static constructor below and never replaced, since the field is
            /// readonly.
            /// </summary>
            internal static readonly SettingsRepository instance;
            static Static()
            {
                SettingsRepository.Static.instance = new SettingsRepository();
            }
        }
    }
}
