using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NaturalReaderModel
{
    /// <summary>A global hot-key: modifiers, key name (as SettingsWindow lists them) and the command it runs.</summary>
    public class HotKeyObject
    {
        public bool isCtl { get; set; }
        public bool isShift { get; set; }
        public bool isAlt { get; set; }
        public string key { get; set; }
        public string cmd { get; set; }
    }

    /// <summary>
    /// The global hot-keys, kept in hotkey.xml and registered with Windows for the window whose
    /// handle is receiveHandle. Command i of Commands is registered under id 1000 + i, the ids
    /// that MainWindow.getmsghook acts on.
    /// </summary>
    public class HotKey
    {
        const string FileName = "hotkey.xml";
        static readonly string[] Commands = { "play", "mp3", "miniboard", "pause", "speedup", "slowdown", "speaker" };
        const uint MOD_ALT = 1, MOD_CONTROL = 2, MOD_SHIFT = 4;
        static readonly object sync = new object();
        static HotKey instance;

        [DllImport("user32.dll")]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        public IntPtr receiveHandle { get; set; }
        public List<HotKeyObject> HotKeyList { get; set; }

        public static HotKey SharedInstance()
        {
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new HotKey();
                    instance.load();
                }
                return instance;
            }
        }

        /// <summary>Before any key was saved, the list holds one key for each command.</summary>
        public void load()
        {
            HotKeyList = ModelFile.Load<List<HotKeyObject>>(FileName);
            if (!System.IO.File.Exists(ModelFile.PathOf(FileName)))
            {
                string[] keys = { "P", "M", "F", "S", "Add", "Subtract", "V" };
                for (int i = 0; i < Commands.Length; i++)
                    HotKeyList.Add(new HotKeyObject { isCtl = true, isAlt = true, key = keys[i], cmd = Commands[i] });
            }
        }

        /// <summary>
        /// Registers the key for cmd, in place of the one it had, and saves the list. The entry of
        /// a known cmd is changed in place, so the list can be walked while keys are added.
        /// </summary>
        public void AddHotKey(bool ctl, bool shift, bool alt, string key, string cmd)
        {
            HotKeyObject item = HotKeyList.Find(o => o.cmd == cmd);
            if (item == null)
            {
                item = new HotKeyObject { cmd = cmd };
                HotKeyList.Add(item);
            }
            item.isCtl = ctl;
            item.isShift = shift;
            item.isAlt = alt;
            item.key = key;
            ModelFile.Save(FileName, HotKeyList);

            int index = Array.IndexOf(Commands, cmd);
            if (index < 0 || receiveHandle == IntPtr.Zero)
                return;
            uint modifiers = (ctl ? MOD_CONTROL : 0) | (shift ? MOD_SHIFT : 0) | (alt ? MOD_ALT : 0);
            // One letter or digit is its own key code; other names are those of the Keys enumeration.
            uint code = key.Length == 1 ? char.ToUpperInvariant(key[0]) : (uint)(Keys)Enum.Parse(typeof(Keys), key, true);
            try
            {
                UnregisterHotKey(receiveHandle, 1000 + index);
                RegisterHotKey(receiveHandle, 1000 + index, modifiers, code);
            }
            catch (DllNotFoundException)
            {
                // No user32 (Mono on Linux): the key is kept in the list only.
            }
            catch (EntryPointNotFoundException)
            {
            }
        }
    }
}
