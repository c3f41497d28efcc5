/*
 * Converts a queue of document files to MP3 audio one at a time through text-to-speech. Paths are
 * queued as ConvertObject entries, and startConvert picks the entry at _currentIndex.
 * convertWithIndex extracts its text and has ClsTTS render it into a shared temporary WAV.
 * voiceendsub, registered as the speech end handler, turns that WAV into an MP3 in folderPath,
 * advances the index and calls startConvert again, so the chain ends once the index passes the
 * last entry or a step throws. Four Action<int> hooks report per-index progress, and one shared
 * instance is reached through sharedInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.IO;

namespace GALMENIX
{
    /// <summary>
    /// One queued source path with a status string that starts as "waiting...". It changes to
    /// "converting..." or "finished" only when the matching hook is set.
    /// </summary>
    public class ConvertObject
    {
        private string _filePath = "";
        private string _progress = "waiting...";

        public virtual string filePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        public virtual string progress
        {
            get { return _progress; }
            set { _progress = value; }
        }
    }

    public class BatchConvertManager
    {
        //Stauts
        private int _currentIndex;
        /// <summary>
        /// List order is the conversion order. _currentIndex points into this list, and -1 means no
        /// file has been started.
        /// </summary>
        private List<ConvertObject> _files;

        //Parameter
        private string _folderPath;

        //TTS 
        private int _speaker;
        private int _speed;
        private string _mp3Path = "";
        private string _wavPath = "";
        private ClsTTS.TTSFormatType _format;
        private ClsTTS _Tvoice;

        //Static
        public struct Static
        {
            internal static readonly BatchConvertManager instance = new BatchConvertManager();
        }

        public static BatchConvertManager sharedInstance
        {
            get { return Static.instance; }
        }

        internal BatchConvertManager()
        {

            _mp3Path = "";
            _wavPath = "";
            // Speaker and speed are read from settings only here, and they become 0 when
            // Swift.__ncf8c5a5b24fd29e62aadf2f9.toInt yields no value. Later settings changes
            // reach this instance only through the speaker and speed setters.
            _speaker = (int)Swift.__ncf8c5a5b24fd29e62aadf2f9.toInt(GALMENIX.SettingsRepository.sharedInstance.Reader).GetValueOrDefault();
            _speed = (int)Swift.__ncf8c5a5b24fd29e62aadf2f9.toInt(GALMENIX.SettingsRepository.sharedInstance.Speed).GetValueOrDefault();
            _Tvoice = new ClsTTS();

            _format = default(ClsTTS.TTSFormatType);


            _currentIndex = -1;
            _folderPath = "";
            _files = new List<ConvertObject>();
        }

        /// <summary>
        /// A null list is ignored. Each path becomes a new entry even if it is already queued.
        /// </summary>
        internal virtual void appendFiles(List<String> paths)
        {
            if(paths != null)
            {
                foreach (string path in paths)
                {
                    ConvertObject file = new ConvertObject();
                    file.filePath = path;
                    file.progress = "waiting...";
                    _files.Add(file);
                }
            }
        }

        /// <summary>
        /// The speech engine is stopped before the range check, so removing the running entry halts
        /// it. Removing an earlier entry shifts the index down so it stays on the same file: with
        /// current 3, removing 1 gives current 2.
        /// </summary>
        internal virtual void removeFileWithIndex(int index)
        {
            if(index == _currentIndex)
                _Tvoice.Stop();

            if (index < 0)
                return;
            _files.RemoveAt(index);

            if (index < _currentIndex)
                _currentIndex = _currentIndex - 1;
        }

        internal virtual void startConvert()
        {
            // Exceptions from text extraction or from starting speech are swallowed, which stops
            // the chain with the failing file still current.
            try
            {
                // A fresh queue starts at 0. After the last file, voiceendsub leaves the index
                // equal to Count, so the range check below ends the chain.
                if (_currentIndex == -1 && _files.Count > 0)
                    _currentIndex = 0;
                if (_currentIndex >= 0 && _currentIndex < _files.Count)
                {
                    convertWithIndex(_currentIndex);
                }
            }
            catch (Exception)
            {

            }
            
        }

        internal virtual void StopConvert()
        {
            // Empties the queue and sets the index to 0, so files appended later start from the
            // first entry without going through the -1 case.
            _currentIndex = 0;
            _files.Clear();
            _Tvoice.Stop();
        }

        internal virtual void convertWithIndex(int index)
        {
            // Text is extracted before the converting hook fires, so for each index the extraction
            // hooks come first.
            string content = getContentWithIndex(index);

            if (startConvertWithIndex != null)
            {
                _files[_currentIndex].progress = "converting...";
                startConvertWithIndex(index);
            }

            _currentIndex = index;
            ConvertObject obj = _files[index];
            // Every file renders into the same temp.wav, so only one conversion can run at a time.
            _wavPath = ClsUtils.sharedInstance.getNRPath() + "temp.wav";

            // For folderPath "C:\out" and source "D:\docs\book.pdf" this gives "C:\out\book.mp3".
            // Sources with the same base name write the same MP3.
            _mp3Path = _folderPath + "\\"
            + Path.GetFileNameWithoutExtension(obj.filePath) + ".mp3";

            _Tvoice.BeginSpeak(content, _speaker, _speed, _wavPath, format);
            _Tvoice.VoiceEnd = voiceendsub;
        }

        internal virtual void voiceendsub(bool isAuto)
        {
            try
            {
                // Reads the WAV that BeginSpeak produced. If this or a hook throws, the catch
                // swallows it and the index does not advance.
                PcAudioPlayer.NaAudioConvert.ConvertWavStreamToMp3File(_wavPath, _mp3Path);
                if (finishConvertWithIndex != null)
                {
                    _files[_currentIndex].progress = "finished";
                    finishConvertWithIndex(_currentIndex);
                }

                _currentIndex = _currentIndex + 1;
                startConvert();
            }
            catch(Exception)
            {
                
            }
        }

        internal virtual String getContentWithIndex(int index)
        {
            if(startGetContentWithIndex != null)
                startGetContentWithIndex(index);

            String path = _files[index].filePath;
            String content = getContentFromFile(path);

            if (finishGetContentWithIndex != null)
                finishGetContentWithIndex(index);

            return content;
        }

        internal virtual String getContentFromFile(String filePath)
        {
            // The extension, which includes its leading dot, is lower-cased first, so "Book.PDF"
            // takes the PDF branch.
            if (Path.GetExtension(filePath).ToLower() == ".doc" || Path.GetExtension(filePath).ToLower() == ".docx" || Path.GetExtension(filePath).ToLower() == ".rtf")
            {
                ClassLibraryDocToTxt.ClsDocUtils ins = ClassLibraryDocToTxt.ClsDocUtils.Instance;
                // Word and RTF files go to doctotext.exe in the sox folder under the application's
                // startup path.
                return ins.OfficeExtraer(System.Windows.Forms.Application.StartupPath + @"\sox\doctotext.exe", filePath);
            }
            else if (Path.GetExtension(filePath).ToLower() == ".pdf")
            {
                ClsUtils utils = new ClsUtils();
                return utils.getTextFromPdf(filePath, "");
            }
            else if (Path.GetExtension(filePath).ToLower() == ".epub")
            {
                ClsUtils utils = new ClsUtils();
                return utils.getTextfromEpub(filePath);
            }
            else if (Path.GetExtension(filePath).ToLower() == ".txt")
            {
                // FileShare.ReadWrite lets a text file that another process holds open for writing
                // still be read.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader sr = new StreamReader(fs))
                {
                    sr.BaseStream.Seek(0, SeekOrigin.Begin);

                    return sr.ReadToEnd();
                }
            }
            
            // Any other extension yields empty text, which is still spoken and converted.
            return "";
        }

        //Properties
        internal virtual string mp3Path
        {
            get { return _mp3Path; }
            set { _mp3Path = value; }
        }

        internal virtual string wavPath
        {
            get { return _wavPath; }
            set { _wavPath = value; }
        }

        internal virtual int currentIndex
        {
            get
            {
                return _currentIndex;
            }
            set
            {
                _currentIndex = value;
            }
        }

        internal virtual List<ConvertObject> files
        {
            get
            {
                return _files;
            }
            set
            {
                _files = value;
            }
        }

        internal virtual String folderPath
        {
            get
            {
                return _folderPath;
            }
            set
            {
                _folderPath = value;
            }
        }

        //tts property
        internal virtual int speaker
        {
            get
            {
                return _speaker;
            }
            set
            {
                _speaker = value;
            }
        }

        internal virtual int speed
        {
            get
            {
                return _speed;
            }
            set
            {
                _speed = value;
            }
        }

        //dialog
        internal virtual Action<int> startGetContentWithIndex { get; set; }
        /// <summary>
        /// The hooks run synchronously inside the conversion steps. From the second file on, they
        /// run on the thread that raises VoiceEnd. Each hook is checked for null before it is
        /// called.
        /// </summary>
        internal virtual Action<int> finishGetContentWithIndex { get; set; }
        internal virtual Action<int> startConvertWithIndex { get; set; }
        internal virtual Action<int> finishConvertWithIndex { get; set; }


        /// <summary>
        /// Output format handed to BeginSpeak; it starts as the struct's default value.
        /// </summary>
        internal virtual ClsTTS.TTSFormatType format
        {
            get { return _format; }
            set { _format = value; }
        }

        internal virtual ClsTTS Tvoice
        {
            get { return _Tvoice; }
            set { _Tvoice = value; }
        }
    }
}
