/*
 * Gathers application-wide helpers reached through one shared instance: trial-voice listing,
 * phrase-replacement persistence, text cleanup, per-user folders, serial-number edition mapping,
 * an encrypted counter file and calls to a remote registration service. Voice lists come from
 * VoiceListManager and, when it holds none, from a downloaded XML catalogue whose entries are also
 * added to it. LoadPEXml and SavePEXml share one positional XML layout, with PEManager as the
 * in-memory list. Encrypt and Decrypt back writeOCRNum and readOCRNum. The folder, file, counter
 * and registration methods catch every exception and return a fallback, while the voice-catalogue,
 * PDF and EPUB readers let exceptions escape.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32; //for get app's path;
using System.Xml;
using System.Windows.Forms; //for application.startuppath
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using ClassLibrarySN;
using NaturalReaderModel;

using System.Net;

namespace GALMENIX
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class ClsUtils
    {
        public enum Upgrade
        {
            ReadLimited,
            MP3,
            PE,
            CC,
            TypingEcho,
            WordPrediction,
            SpellingCheck,
            PdfEditing,
            ToCellphone,
            OCR,
            BatchConverter
        }

        /// <summary>
        /// Returns the single object held by Static, so every read yields the same instance;
        /// calling new ClsUtils() still creates separate ones.
        /// </summary>
        public static ClsUtils sharedInstance { get => Static.instance; }

        /// <summary>
        /// Result of a voice-list lookup. Both builders below set only rst and voicelist, so
        /// listkey and voicecount stay null, and a default value has every member null.
        /// </summary>
        public struct TrialVoiceListStc
        {
            string rstValue;
            string listkeyValue;
            string voicecountValue;
            List<TrialVoiceItem> voicelistValue;

            public string rst { get => rstValue; set => rstValue = value; }
            public string listkey { get => listkeyValue; set => listkeyValue = value; }
            public string voicecount { get => voicecountValue; set => voicecountValue = value; }
            public List<TrialVoiceItem> voicelist { get => voicelistValue; set => voicelistValue = value; }

            public TrialVoiceListStc(string arst, string alistkey, string avoicecount, List<TrialVoiceItem> avoicelist)
            {
                this.rstValue = arst;
                this.listkeyValue = alistkey;
                this.voicecountValue = avoicecount;
                this.voicelistValue = avoicelist;
            }
        }

        public struct TrialVoiceItem
        {
            string nameValue, addressValue, languageValue, sexValue, checkdirValue;

            public string voiceName { get => nameValue; set => nameValue = value; }
            public string voiceAddress { get => addressValue; set => addressValue = value; }
            public string voiceLanguage { get => languageValue; set => languageValue = value; }
            public string voiceSex { get => sexValue; set => sexValue = value; }
            public string checkdir { get => checkdirValue; set => checkdirValue = value; }

            /// <summary>
            /// Arguments map in order to name, address, language, sex and check directory.
            /// </summary>
            public TrialVoiceItem(string avname, string avadd, string avc, string avs, string acheckdir)
            {
                this.nameValue = avname;
                this.addressValue = avadd;
                this.languageValue = avc;
                this.sexValue = avs;
                this.checkdirValue = acheckdir;
            }
        }

        /// <summary>
        /// Reads the part before the first underscore: "f_x" gives Female, while "m_x", "x" or an
        /// empty string give Male; a null argument throws.
        /// </summary>
        internal virtual string getsex(string str)
        {
            List<string> arr;

            // String.Split always returns at least one element, so the first branch is never taken
            // and arr[0] below always exists.
            if (str.Split('_') is null || str.Split('_').Length == 0) { arr = new List<string>(); }
            else { arr = new List<string>(str.Split('_')); }

            if (arr[0] == "f") return "Female";
            else return "Male";
        }

        /// <summary>
        /// Matches the locale key exactly and case-sensitively; any unlisted key returns an empty
        /// string.
        /// </summary>
        internal virtual string GetTrialVoiceLanguageName(string key)
        {
            switch (key)
            {
                case "en_us":
                    return "US English";
                case "en_uk":
                    return "UK English";
                case "es_us":
                    return "Spanish";
                case "de_de":
                    return "German";
                case "fr_fr":
                    return "French";
                case "fr_ca":
                    return "Canadian French";
                case "it_it":
                    return "Italian";
                case "ar_ar":
                    return "Arabic";
                case "zh_cn":
                    return "Chinese";
                case "kr_kr":
                    return "Korean";
                case "jp_jp":
                    return "Japanese";
                case "pt-pt":
                    return "Portuguese";

            }
            return "";
        }

        /// <summary>
        /// Fetches the trial-voice catalogue synchronously; network or HTTP errors throw from
        /// DownloadString and reach the caller.
        /// </summary>
        public virtual string downloadtrialvoicexml()
        {
            WebClient wc = new WebClient();

            //url
            string htmlstr = wc.DownloadString("http://api.tts-service.example/v2/web/trialvoicelist.xml");

            // An empty body is replaced by an empty root element, so LoadXml still parses it and
            // the enumerator sees zero entries.
            if (htmlstr == "") return "<categories></categories>";
            else return htmlstr;
        }

        /// <summary>
        /// Prefers the voices VoiceListManager loads. Only when it has none does this fall back to
        /// the downloaded catalogue, whose result is returned as is and which also calls addVoice
        /// for each entry.
        /// </summary>
        public virtual TrialVoiceListStc GettrialVoice()
        {
            TrialVoiceListStc st = default(TrialVoiceListStc);

            int i = 0;

            //VoiceListManager
            VoiceListManager.SharedInstance().load();

            if (VoiceListManager.SharedInstance().VoiceList.Count == 0)
                return Voice_EnumerateByXMLFile();

            List<TrialVoiceItem> arrv = new List<TrialVoiceItem>();

            // Copies each manager entry field by field into a TrialVoiceItem, with ConfigPath
            // becoming checkdir.
            for (i = 0; i < VoiceListManager.SharedInstance().VoiceList.Count; i++)
            {
                TrialVoiceItem vi = default(TrialVoiceItem);

                vi.voiceName = VoiceListManager.SharedInstance().VoiceList[i].VoiceName;
                vi.voiceAddress = VoiceListManager.SharedInstance().VoiceList[i].UrlPath;
                vi.voiceLanguage = VoiceListManager.SharedInstance().VoiceList[i].Language;
                vi.voiceSex = VoiceListManager.SharedInstance().VoiceList[i].Sex;
                vi.checkdir = VoiceListManager.SharedInstance().VoiceList[i].ConfigPath;

                arrv.Add(vi);
            }

            st.voicelist = arrv;
            st.rst = "OK";

            return st;
        }

        /// <summary>
        /// Each child of the root is one voice. The whole entry's InnerText is the address, and
        /// children 1 to 4 carry name, language key, sex and check directory in their element
        /// names, not their text; child 0 is not read. An entry with fewer than five children
        /// throws.
        /// </summary>
        public virtual TrialVoiceListStc Voice_EnumerateByXMLFile()
        {
            TrialVoiceListStc st = default(TrialVoiceListStc);

            XmlDocument doc = new XmlDocument();
            XmlNode root;
            // A null resolver stops LoadXml from fetching external DTDs or entities while parsing
            // the downloaded text.
            doc.XmlResolver = null;

            doc.LoadXml(downloadtrialvoicexml());
            // The document's first node is taken as the root; if it is missing, a default result
            // is returned with rst and voicelist both null.
            root = doc.ChildNodes.Item(0);
            if (root is null) return st;

            List<TrialVoiceItem> arrv = new List<TrialVoiceItem>();

            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                TrialVoiceItem vi = default(TrialVoiceItem);

                vi.voiceName = root.ChildNodes[i].ChildNodes[1].Name;
                vi.voiceAddress = root.ChildNodes[i].InnerText;
                // The raw key is translated, so voiceLanguage holds a display name such as US
                // English, or an empty string for an unknown key.
                vi.voiceLanguage = GetTrialVoiceLanguageName(root.ChildNodes[i].ChildNodes[2].Name);
                vi.voiceSex = root.ChildNodes[i].ChildNodes[3].Name;
                // The fifth child's name is split on hyphens and its first three parts are joined
                // with backslashes, so a-b-c gives a\b\c. Parts after the third are dropped, and
                // fewer than three parts throws IndexOutOfRangeException.
                vi.checkdir = root.ChildNodes[i].ChildNodes[4].Name.Split('-')[0] + "\\" + root.ChildNodes[i].ChildNodes[4].Name.Split('-')[1] + "\\" + root.ChildNodes[i].ChildNodes[4].Name.Split('-')[2];

                // After going into the returned list, each voice is also passed to
                // VoiceListManager.addVoice with the same translated values.
                arrv.Add(vi);
                //add to model
                VoiceListManager.SharedInstance().addVoice(vi.voiceName, vi.voiceLanguage, vi.voiceSex, vi.checkdir, vi.voiceAddress);
            }

            st.voicelist = arrv;
            st.rst = "OK";

            return st;
        }

        ////load pe xml
        public virtual void LoadPEXml(string path)
        {
            // Reads the layout SavePEXml writes: each child of the root holds the find text at
            // position 0 and the replacement at position 1, matched by position rather than by
            // name. Any exception, such as a missing or malformed file, is swallowed, and pairs
            // added before it stay in PEManager.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                XmlNode root = doc.ChildNodes[0];

                // Only the first entry is checked for a FindWord child, and nothing loads if it
                // lacks one. For a file saved from an empty list, ChildNodes[0] is null, so this
                // call throws and the catch ends the load with nothing added.
                if (root.ChildNodes[0].SelectSingleNode("FindWord") is null) return;

                for (int i = 0; i < root.ChildNodes.Count; i++)
                {
                    // Pairs are appended; nothing here clears PEManager first.
                    PEManager.SharedInstance().addPEditor(root.ChildNodes[i].ChildNodes[0].InnerText, root.ChildNodes[i].ChildNodes[1].InnerText);
                }
            }
            catch (Exception) { }
        }

        public virtual void test()
        {
        }

        //save pe xml
        public virtual void SavePEXml(string path)
        {
            // Writes a root named Xml with one child per PEManager entry, each holding FindWord
            // then ReplaceWord in that order, which LoadPEXml depends on. Errors are swallowed, so
            // the caller gets no sign of a failed save.
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement rt = doc.CreateElement("Xml");
                for (int i = 0; i < PEManager.SharedInstance().PeList.Count; i++)
                {
                    // Children are named W0, W1 and so on, but the index in the name is never read
                    // back; LoadPEXml walks the children in order.
                    XmlNode w = doc.CreateNode(XmlNodeType.Element, "", string.Concat("W", i), "");
                    XmlNode n1 = doc.CreateNode(XmlNodeType.Element, "", "FindWord", "");
                    n1.InnerText = PEManager.SharedInstance().PeList[i].SourceWord;
                    XmlNode n2 = doc.CreateNode(XmlNodeType.Element, "", "ReplaceWord", "");
                    n2.InnerText = PEManager.SharedInstance().PeList[i].ReplaceWord;

                    w.AppendChild(n1);
                    w.AppendChild(n2);
                    rt.AppendChild(w);
                }

                doc.AppendChild(rt);
                doc.Save(path);
            }
            catch (Exception) { }
        }

        //normalization_Full
        public virtual string normolize(string sen)
        {
            // Runs the shared string normaliser, then a UTF-8 round trip that turns any unpaired
            // surrogate into U+FFFD, then swaps each CR and each LF for a space, so a CR LF line
            // break becomes two spaces.
            string str = sen;

            str = ClassLibraryString.ClsString.SharedInstance().getNormalizeStr(str);

            byte[] Utf8Bytes = Encoding.UTF8.GetBytes(str);
            String Str1 = Encoding.UTF8.GetString(Utf8Bytes);
            Str1 = Str1.Replace("\r", " ");
            Str1 = Str1.Replace("\n", " ");
            return Str1;
        }

        /// <summary>
        /// Replaces each listed character with one space, keeping the length unchanged: "a/b:c?"
        /// becomes "a b c ".
        /// </summary>
        public virtual string getValidefilename(string filestr)
        {
            filestr = filestr.Replace("\\", " ");
            filestr = filestr.Replace("|", " ");
            filestr = filestr.Replace("/", " ");
            filestr = filestr.Replace("?", " ");
            filestr = filestr.Replace(":", " ");
            filestr = filestr.Replace("<", " ");
            filestr = filestr.Replace(">", " ");
            filestr = filestr.Replace("\"", " ");
            filestr = filestr.Replace("*", " ");
            filestr = filestr.Replace("\r", " ");
            filestr = filestr.Replace("\n", " ");
            filestr = filestr.Replace("\t", " ");
            return filestr;
        }

        //get document path
        public virtual string getDocumentPath()
        {
            // Returns the document subfolder of an application folder under USERPROFILE, with a
            // trailing backslash, creating both folders when missing; if the subfolder already
            // exists it returns early. Any exception falls back to a document folder under the
            // startup path, written with forward slashes and not created here.
            try
            {
                if (Directory.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel"))
                {
                    if (Directory.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\document\\")) return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\document\\";
                    else { Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\document\\"); }
                }
                else
                {
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel");
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\document\\");
                }

                return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\document\\";
            }
            catch (Exception) { return Application.StartupPath + "/document/"; }
        }

        //get ocr path
        public virtual string getOCRPath()
        {
            // Same steps as getDocumentPath, for the ocr subfolder and its startup-path fallback.
            try
            {
                if (Directory.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel"))
                {
                    if (Directory.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\ocr\\")) return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\ocr\\";
                    else { Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\ocr\\"); }
                }
                else
                {
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel");
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\ocr\\");
                }

                return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\ocr\\";
            }
            catch (Exception) { return Application.StartupPath + "/ocr/"; }
        }

        //other
        public virtual string getWebPagePath()
        {
            // Same steps as getDocumentPath, for the webpage subfolder.
            try
            {
                if (Directory.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel"))
                {
                    if (Directory.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\webpage\\")) return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\webpage\\";
                    else { Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\webpage\\"); }
                }
                else
                {
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel");
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\webpage\\");
                }

                return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\webpage\\";
            }
            catch (Exception) { return Application.StartupPath + "/webpage/"; }
        }

        public virtual string getImgTmpPath()
        {
            // Same steps as getDocumentPath, for the capturetmp subfolder.
            try
            {
                if (Directory.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel"))
                {
                    if (Directory.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\capturetmp\\")) return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\capturetmp\\";
                    else { Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\capturetmp\\"); }
                }
                else
                {
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel");
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\capturetmp\\");
                }

                return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\capturetmp\\";
            }
            catch (Exception) { return Application.StartupPath + "/capturetmp/"; }
        }

        public virtual string getNRPath()
        {
            // Returns the application folder itself, creating it if needed; on failure it returns
            // the startup path with a trailing backslash.
            try
            {
                if (Directory.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel")) return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\";
                else { Directory.CreateDirectory(Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel"); }

                return Environment.GetEnvironmentVariable("USERPROFILE") + "\\Velterel\\";
            }
            catch (Exception) { return Application.StartupPath + "\\"; }
        }

        /// <summary>
        /// Reads the install path from a read-only subkey under HKLM\SOFTWARE; a missing subkey or
        /// a missing apppath value gives the startup path plus a forward slash.
        /// </summary>
        public virtual string GetAPPPathbyReg()
        {
            RegistryKey HKLM = Registry.LocalMachine.OpenSubKey("SOFTWARE", false);
            RegistryKey naturalreaders = HKLM.OpenSubKey("Naturalreader10", false);
            // The parent can be closed at once because the opened subkey holds its own handle and
            // is still read below.
            HKLM.Close();
            if (naturalreaders is null) return Application.StartupPath + "/";

            string apppath = naturalreaders.GetValue("apppath", Application.StartupPath + "/").ToString();
            naturalreaders.Close();
            return apppath;
        }

        public virtual bool checkSN(string SN)
        {
            // Only a result of exactly 111 from CheckSN counts as valid; every other value returns
            // false.
            if (CLsSNCheck.Instance.CheckSN(SN) == 111) return true;
            return false;
        }

        /// <summary>
        /// Maps the edition code for the serial to a Version tier. Several codes share a tier
        /// (ENEDUE gives Pro, like ENET), and any unlisted code, including null, falls through to
        /// Free.
        /// </summary>
        public virtual Version GetVersion(string SN)
        {
            string ar = CLsSNCheck.Instance.GetVerBySN(SN);

            switch (ar)
            {
                case "ENFR":
                    return Version.Free;
                case "ENPR":
                    return Version.Personal;
                case "ENET":
                    return Version.Pro;
                case "ENUL":
                    return Version.Ultimate;
                case "ENEDUP":
                    return Version.Personal;
                case "ENEDUE":
                    return Version.Pro;
                case "ENKIDDEMO":
                    return Version.Ultimate;
            }

            return Version.Free;
        }

        /// <summary>
        /// Turns the edition name for the serial into the name shown. The three educational names
        /// become their matching retail names, and every other name, listed or not, comes back
        /// unchanged.
        /// </summary>
        public virtual string GetVersionName(string SN)
        {
            string ar = CLsSNCheck.Instance.GetVerBySN(SN);
            string ar1 = CLsSNCheck.Instance.GetVerName(ar);
            switch (ar1)
            {
                case "NaturalReader Professional":
                    return ar1;
                case "NaturalReader Educational Silver":
                    return "NaturalReader Personal";
                case "NaturalReader Personal":
                    return ar1;
                case "NaturalReader Ultimate":
                    return ar1;
                case "NaturalReader Educational Gold":
                    return "NaturalReader Professional";
                case "NaturalReader Educational Platinum":
                    return "NaturalReader Ultimate";
            }
            return ar1;
        }

        public virtual string getTextfromEpub(string filepath)
        {
            string str = "";
            eBdb.EpubReader.Epub epub = new eBdb.EpubReader.Epub(filepath);
            str = epub.GetContentAsPlainText();
            // Strips @page-style leftovers. The pattern is @pag, an optional e, then at least one
            // letter, digit, comma, colon or semicolon, ignoring case. "@page:first;" goes
            // entirely, but in "@page { margin:0 }" the e itself satisfies the class, so only
            // "@page" is removed.
            str = System.Text.RegularExpressions.Regex.Replace(str, @"@page?[,A-Z,a-z,:,0-9,;]+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return str;
        }


        /// <summary>
        /// Shared by Encrypt and Decrypt: its UTF-16 bytes serve as both DES key and IV. Changing
        /// it makes values already written by writeOCRNum undecryptable, so readOCRNum would then
        /// return "0".
        /// </summary>
        internal readonly string encryptKey = "XXXX"; //key
        /// <summary>
        /// Base address of the registration endpoints; CheckReg, GetOCRReg and RegLogout append a
        /// script name and query string to it.
        /// </summary>
        internal readonly string wsphpurl = "http://pay.tts-service.example/nr2010sn/";

        /// <summary>
        /// Encodes the text as UTF-16, DES-encrypts it in the provider's default CBC mode with
        /// PKCS7 padding using the key bytes as key and IV, and returns Base64.
        /// </summary>
        public virtual string Encrypt(string Strtxt)
        {
            DESCryptoServiceProvider dp = new DESCryptoServiceProvider();
            byte[] key = System.Text.Encoding.Unicode.GetBytes(encryptKey);
            byte[] data = System.Text.Encoding.Unicode.GetBytes(Strtxt);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, dp.CreateEncryptor(key, key), CryptoStreamMode.Write);
            cs.Write(data, 0, data.Length);
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// Inverse of Encrypt. Input that is not Base64 throws FormatException, and data encrypted
        /// under another key normally fails at the final block with CryptographicException.
        /// </summary>
        public virtual string Decrypt(string strtxt)
        {
            DESCryptoServiceProvider dp = new DESCryptoServiceProvider();
            byte[] key = System.Text.Encoding.Unicode.GetBytes(encryptKey);
            byte[] data = Convert.FromBase64String(strtxt);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, dp.CreateDecryptor(key, key), CryptoStreamMode.Write);
            cs.Write(data, 0, data.Length);
            cs.FlushFinalBlock();

            return System.Text.Encoding.Unicode.GetString(ms.ToArray());
        }

        public virtual void writeOCRNum(string num)
        {
            try
            {
                // Stores the encrypted value as a length-prefixed string in a file in the library
                // folder. OpenOrCreate does not truncate, so a shorter value leaves old bytes
                // after it; readOCRNum ignores them because ReadString reads only the prefixed
                // length.
                BinaryWriter readfile = new BinaryWriter(new FileStream(Application.StartupPath + "\\library\\" + "NFData.dll", FileMode.OpenOrCreate));
                readfile.Write(Encrypt(num));
                readfile.Close();
            }
            catch (Exception) { }
        }

        public virtual string readOCRNum()
        {
            try
            {
                // Returns the decrypted stored value, or "0" when the file is missing, unreadable
                // or fails to decrypt.
                BinaryReader readfile = new BinaryReader(new FileStream(Application.StartupPath + "\\library\\" + "NFData.dll", FileMode.Open));
                string str = readfile.ReadString();
                readfile.Close();

                return Decrypt(str);
            }
            catch (Exception) { return "0"; }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with MD5 and writes each byte as lowercase hex, padded to two
        /// digits, so 0x0A gives "0a" rather than "a".
        /// </summary>
        public virtual string getmd5(string s)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] data = Encoding.UTF8.GetBytes(s);
            data = md5.ComputeHash(data);
            md5.Clear();
            int i = 0;
            string str1 = "";
            for (i = 0; i < data.Length; i++)
            {
                str1 += Convert.ToString(data[i], 16).PadLeft(2, '0');
            }
            // Sixteen hash bytes always make 32 characters, so this PadLeft never changes the
            // result.
            return str1.PadLeft(32, '0');
        }

        public virtual void getcard()
        {
            try
            {
                string strhttp = "http://api.tts-service.example/fame/tick?k1=clientstat&k2=";
                WebClient wc = new WebClient();
                // Sends one GET carrying the machine code hashed by getmd5; the reply is discarded
                // and any failure is ignored.
                string htmlstr = wc.DownloadString(strhttp + "140" + "&v1=" + getmd5(CLsSNCheck.Instance.GetMachineCode()));
            }
            catch (Exception) { }
        }

        //get voice index by key
        public virtual int GetIndexByVoiceKey(List<TTSClass.clsTTS.VoiceItem> vitem, int voiceindex)
        {
            // Linear search for the first item whose key equals voiceindex. When none matches it
            // returns 0, which looks the same as a match at position 0.
            for (int i = 0; i < vitem.Count; i++)
            {
                if (voiceindex == vitem[i].key) return i;
            }
            return 0;
        }

        public virtual int GetVoiceKeyByIndex(List<TTSClass.clsTTS.VoiceItem> vitem, int index)
        {
            // Any failure, such as an index out of range or a null list, returns key 0.
            try
            {
                return vitem[index].key;
            }
            catch (Exception) { return 0; }
        }

        public virtual string CheckReg(string R, string M)
        {
            WebClient wc = new WebClient();

            try
            {
                // Posts an empty body with R and M in the query string and returns the server's
                // reply text. If the request fails for any reason this returns "true", whereas
                // GetOCRReg and RegLogout return "false".
                return wc.UploadString(wsphpurl + "nr2010.php?op=CheckReg&R=" + R + "&M=" + M, "");
            }
            catch (Exception) { return "true"; }
        }

        /// <summary>
        /// Same request shape as CheckReg, with only R; a failed request returns "false".
        /// </summary>
        public virtual string GetOCRReg(string R)
        {
            WebClient wc = new WebClient();

            try
            {
                return wc.UploadString(wsphpurl + "nr2010.php?op=GetOCRReg&R=" + R, "");
            }
            catch (Exception) { return "false"; }
        }

        /// <summary>
        /// Same request shape as CheckReg, with R and M; a failed request returns "false".
        /// </summary>
        public virtual string RegLogout(string R, string M)
        {
            WebClient wc = new WebClient();

            try
            {
                return wc.UploadString(wsphpurl + "nr2010.php?op=RegLogout&R=" + R + "&M=" + M, "");
            }
            catch (Exception) { return "false"; }
        }

        //read pdf txt from path with passwd
        public virtual string getTextFromPdf(string pdfPath, string passWord = "")
        {
            iTextSharp.text.pdf.PdfReader reader;

            // An empty password opens the file without one; otherwise the password's UTF-8 bytes
            // are handed to PdfReader.
            if (passWord == "")
                reader = new iTextSharp.text.pdf.PdfReader(pdfPath);
            else
                reader = new iTextSharp.text.pdf.PdfReader(pdfPath, Encoding.UTF8.GetBytes(passWord));

            string text = "";
            int maxpage = reader.NumberOfPages;
            // Pages are numbered from 1, so the loop runs from 1 through NumberOfPages inclusive:
            // a 3-page file reads pages 1, 2 and 3, and their texts are joined with no separator.
            // Zero pages gives an empty string.
            for (int i = 1; i != maxpage + 1; i++)
            {
                // A new strategy is made for each page, because a strategy collects all text fed
                // to it and a reused one would carry earlier pages into later results.
                iTextSharp.text.pdf.parser.SimpleTextExtractionStrategy strategy = new iTextSharp.text.pdf.parser.SimpleTextExtractionStrategy();
                text += iTextSharp.text.pdf.parser.PdfTextExtractor.GetTextFromPage(reader, i, strategy);
            }
            reader.Close();
            return text;
        }

        /// <summary>
        /// Static, so both flags are shared by every ClsUtils instance; each starts false.
        /// </summary>
        public static bool ReEnterSnSuccessFlag { get; set; } = false;
        public static bool ReEnterSnFlag { get; set; } = false;
        
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        public class StringHelper
        {
            internal static List<byte> ToBase64Bytes(string str) => new List<byte>();

            internal static string FromBase64Bytes(List<byte> bs) => "";

            internal static string ToBase64(string str) => "";

            internal static string FromBase64(string str) => "";

            /// <summary>
            /// Decodes the bytes as UTF-8; a null list gives an empty string.
            /// </summary>
            internal static string BytesToString(List<byte> bs) => bs == null ? "" : Encoding.UTF8.GetString(bs.ToArray());

            internal static List<byte> StringToBytes(string str)
            {
                List<byte> result = default;

                return result;
            }
        }

        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        public class PathHelper
        {
            internal static string GetFileName(string path) => "";

            internal static string GetExt(string path) => "";

            internal static string GetFullDir(string path) => "";

            internal static string PathFilt(string path) => "";

            internal static string ConfigPath(string fileName) => "";

            internal static string AppPath(string fileName) => "";

            internal static string TempPath(string fileName) => "";

            internal static string DocPath(string fileName) => "";

            internal static void OpenFileOrDir(string fullpath) { }
        }

        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        public class JsonHelper
        {
            /// <summary>
            /// Object serialisation for JSON string
            /// </summary>
            internal static string JsonSerializer<T>(T nt)
            {
                // Serialises against the contract of the declared type T, then reads the stream's
                // UTF-8 bytes back as the JSON string.
                System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
                MemoryStream ms = new MemoryStream();
                serializer.WriteObject(ms, nt);
                string jsonString = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
                return jsonString;
            }

            /// <summary>
            /// JSON string deserialisation to object
            /// </summary>
            internal static T JsonDeserialize<T>(string jsonString)
            {
                // Reverses JsonSerializer: the string's UTF-8 bytes are read as the contract of T.
                // Malformed JSON or a mismatched shape throws from ReadObject.
                System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
                return (T)serializer.ReadObject(ms);
            }
        }

        /// <summary>
        /// Tiers returned by GetVersion, which falls back to Free for any code it does not list.
        /// </summary>
        public enum Version
        {
            Free,
            Personal,
            Pro,
            Ultimate
        }

        public struct Static
        {
            /// <summary>
            /// Created once by Static's type initializer before first use, and never replaced
            /// because the field is readonly.
            /// </summary>
            internal static readonly ClsUtils instance = new ClsUtils();
        }

    }
}
