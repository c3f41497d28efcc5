/*
 * Drives a floating playback bar that reads ClipboardContent aloud with either the offline engine
 * Tvoice or the online engine NVoice. The choice is made on each call from
 * SettingsRepository.IsOffline. Engine callbacks come back into this class: highlight callbacks
 * move RTBExVM's StartPos and Length to mark the text being spoken, buffering callbacks toggle
 * IsLoading, and end callbacks show the play button again. nowLetters adds up the highlighted
 * lengths; once it reaches the limit, playback pauses and an upgrade window is shown. Setting
 * IsPlayShow, IsLoading or IsPause changes the others in a chain, so the order of assignments
 * determines the final button state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Swift;

namespace GALMENIX
{
    public class FloatingBarViewModel :ViewModelBase
    {
        /// <summary>
        /// All commands and both engines' callbacks are wired here, before any playback can start.
        /// </summary>
        public FloatingBarViewModel()
        {
            PlayCommand = new DelegateCommand(Play);
            StopCommand = new DelegateCommand(Stop);
            PauseCommand = new DelegateCommand(PauseVoice);
            ResumeCommand = new DelegateCommand(ResumeVoice);
            ConvertAudioCommand = new DelegateCommand(convertmp3);

            RTBExVM = new RichTextBoxExViewModel();

            Tvoice = new ClsTTS();
            Tvoice.VoiceEnd = delegatevoiceend;
            Tvoice.VoiceHighLight = delegatehighlight;

            NVoice = new ClsOnline();
            NVoice.PlayFinished = OnlineVoiceEnd;
            NVoice.BufferingStart = delegateneedwait;
            NVoice.BufferingFinish = delegatestartplay;
            NVoice.PlayWithIndex = delegatestartplayindex;

            // Limited Words!
            MAXLimitedLetters = 8000;
            // The allowance for a first run is larger than the regular one. getLimitedResult
            // chooses which of the two applies.
            FirstLimitedLetters = 15000;
            nowLetters = 0;

            // check whether first time app runs
            // value "0" means first running and value "1" means already ran app
            firstrun = SettingsRepository.sharedInstance.getXMLvalue("Run", "0");
            // This write happens after the read, so firstrun keeps its earlier value for the whole
            // life of this instance.
            SettingsRepository.sharedInstance.setXMLvalue("Run", "1");
        }

        internal int MAXLimitedLetters;
        internal int FirstLimitedLetters;
        internal string firstrun { get; set; }
        public int nowLetters { get; set; }

        /// <summary>
        /// The check uses &gt;=, so reaching the threshold exactly counts as the limit. For
        /// example, with firstrun "1" and nowLetters going from 7990 to 8002, the result is true
        /// because 8002 is at least 8000.
        /// </summary>
        internal bool getLimitedResult()
        {
            if (firstrun == "0")
            {
                return nowLetters >= FirstLimitedLetters;
            }
            else
            {
                return nowLetters >= MAXLimitedLetters;
            }
        }


        public RichTextBoxExViewModel RTBExVM { get; set; }

        public DelegateCommand PlayCommand { get; set; }
        public DelegateCommand StopCommand { get; set; }
        public DelegateCommand PauseCommand { get; set; }
        public DelegateCommand ResumeCommand { get; set; }
        public DelegateCommand ConvertAudioCommand { get; set; }


        /// <summary>
        /// Creates a fresh ClsTTS and attaches the same two callbacks as the constructor. Play
        /// calls this before every offline or online start.
        /// </summary>
        internal void newTTS()
        {
            Tvoice = new ClsTTS();
            Tvoice.VoiceEnd = delegatevoiceend;
            Tvoice.VoiceHighLight = delegatehighlight;
        }

        internal string _saveFilePath = "";
        internal string _extension = "";
        internal bool _bconvertmp3 = false;
        /// <summary>
        /// isAuto is not used. When the conversion flag is set, the end of speech is taken to mean
        /// that wavtmp.wav in the startup folder is complete, and that file is written to
        /// _saveFilePath.
        /// </summary>
        internal void delegatevoiceend(bool isAuto)
        {
            if (_bconvertmp3)
            {
                // The extension check ignores case. Any extension other than .mp3 or .ogg gets the
                // WAV copied unchanged. Like the converters, the copy replaces a file that already
                // has the chosen name.
                if (_extension.ToLower() == ".mp3")
                    PcAudioPlayer.NaAudioConvert.ConvertWavStreamToMp3File(System.Windows.Forms.Application.StartupPath + "\\wavtmp.wav", _saveFilePath);
                else if (_extension.ToLower() == ".ogg")
                    PcAudioPlayer.NaAudioConvert.AudioToOgg(System.Windows.Forms.Application.StartupPath + 
                        "\\sox\\sox.exe", System.Windows.Forms.Application.StartupPath + 
                        "\\wavtmp.wav" , _saveFilePath);
                else 
                    System.IO.File.Copy(System.Windows.Forms.Application.StartupPath + "\\wavtmp.wav", _saveFilePath, true);
                // Clearing the flag makes the next end of speech count as a normal end of
                // playback, which shows the play button.
                _bconvertmp3 = false;
            }
            else
                IsPlayShow = true;
        }
        internal ClsTTS Tvoice { get; set; }
        /// <summary>
        /// Each highlighted chunk adds its length to the counter before the limit is checked. For
        /// example, on a first run with the counter at 14990, a chunk of 20 makes 15010, so
        /// playback pauses, the ReadLimited window opens, the counter resets to 0, and that chunk's
        /// highlight is not applied.
        /// </summary>
        internal void delegatehighlight(int startpos, int length)
        {
            nowLetters = nowLetters + length;
            if (getLimitedResult())
            {
                object obj = new object();
                PauseVoice(obj);
                // The cast throws InvalidCastException if the application's main window is not a
                // MainWindow.
                MainWindow mainwin = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainwin.ShowConfigureWindow(ClsUtils.Upgrade.ReadLimited);
                nowLetters = 0;
            }
            else
            {
                RTBExVM.StartPos = startpos;
                RTBExVM.Length = length;
            }
        }

        internal ClsOnline NVoice { get; set; }
        internal ClsTextPrePare nlp { get; set; }
        internal string _clipboardContent = "";
        



        public string ClipboardContent
        {
            get
            {
                return _clipboardContent;
            }
            set
            {
                _clipboardContent = value;
                RaisePropertyChanged("ClipboardContent");
            }
        }

        /// <summary>
        /// The online end callback clears the highlight to the range 0,0. The offline end callback
        /// leaves the highlight as it is.
        /// </summary>
        internal void OnlineVoiceEnd()
        {
            IsPlayShow = true;
            RTBExVM.StartPos = 0;
            RTBExVM.Length = 0;
        }
        /// <summary>
        /// Setting IsLoading to true also sets IsPause to false through the IsLoading setter.
        /// </summary>
        internal void delegateneedwait()
        {
            IsLoading = true;
        }
        /// <summary>
        /// Setting IsLoading to false sets IsPause to the opposite of IsPlayShow.
        /// </summary>
        internal void delegatestartplay()
        {
            IsLoading = false;
        }
        /// <summary>
        /// Relies on nlp, which is created in Play's online branch before PlayWithSentences. The
        /// index is turned into a position and length through getDetectSentence, m_pos and
        /// m_length.
        /// </summary>
        internal void delegatestartplayindex(short index)
        {
            
            nlp.getDetectSentence(index);
            RTBExVM.StartPos = nlp.m_pos;
            RTBExVM.Length = nlp.m_length;
        }

        /// <summary>
        /// Stores the choices made in the conversion form in the settings, converting the ints to
        /// strings. These are the values convertmp3 reads back on its next run.
        /// </summary>
        internal void Mp3FormClosed(string formate, int mp3OGG, int simControl, int Optioncontrol, string savepath)
        {
            SettingsRepository.sharedInstance.OptionControl = Optioncontrol.ToString();
            SettingsRepository.sharedInstance.SimplyControl = simControl.ToString();
            SettingsRepository.sharedInstance.AudioFormat = formate;
            SettingsRepository.sharedInstance.MP3Ogg = mp3OGG.ToString();


        }
        /// <summary>
        /// Checks run in order. Version 0 opens the MP3 upgrade window and stops. Online mode shows
        /// a message and stops. Otherwise the numeric settings are read, with non-numeric values
        /// becoming 0, and applied to the converter.
        /// </summary>
        internal void convertmp3(object obj)
        {
            MainWindow mainwin = (MainWindow)Application.Current.MainWindow;
            if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 0)
            {
                mainwin.ShowConfigureWindow(ClsUtils.Upgrade.MP3);
                return;
            }


            NVROutput4.ClsOutput co = new NVROutput4.ClsOutput();
            co.ConvertFormClosed += Mp3FormClosed;
            if (SettingsRepository.sharedInstance.IsOffline == false)
            {
                System.Windows.Forms.MessageBox.Show("Can not Convert Audio By Online Voice");
                return;
            }
            int voice = (int)SettingsRepository.sharedInstance.Reader.toInt().GetValueOrDefault();
            int rate = (int)SettingsRepository.sharedInstance.Speed.toInt().GetValueOrDefault();
            int optioncontrol = (int)SettingsRepository.sharedInstance.OptionControl.toInt().GetValueOrDefault();
            int simlycontrol = (int)SettingsRepository.sharedInstance.SimplyControl.toInt().GetValueOrDefault();
            int mp3ogg = (int)SettingsRepository.sharedInstance.MP3Ogg.toInt().GetValueOrDefault();
            co.SetVoice(voice);
            co.SetRate(rate);
            co.SetFormat(SettingsRepository.sharedInstance.AudioFormat);
            co.SetMp3Ogg(mp3ogg);
            co.SetOptionControl(optioncontrol);
            co.SetSimplyControl(simlycontrol);
            co.SetBackImagePath(System.Windows.Forms.Application.StartupPath + "/res/convert/");
            // Versions 2 and 3 enable XML support; every other version returns false.
            if ((int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 3 || (int)ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == 2)
                co.SetIsSupportXml(true);
            else
                co.SetIsSupportXml(false);

            // The default file name is "AudioFile" followed by a timestamp down to milliseconds,
            // so two conversions started in different milliseconds get different names.
            co.setOriFileName("AudioFile" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff"));

            // An empty AudioPath falls back to the documents folder under USERPROFILE.
            if (SettingsRepository.sharedInstance.AudioPath == "")
                co.SetSavePath(Environment.GetEnvironmentVariable("USERPROFILE") + "\\documents\\");
            else
                co.SetSavePath(SettingsRepository.sharedInstance.AudioPath + "\\");

            // The clipboard text passes through replacePEditorWord before it reaches the
            // converter.
            co.TranStr(NaturalReaderModel.PEManager.SharedInstance().replacePEditorWord(ClipboardContent));
        }
        /// <summary>
        /// IsPlayShow is set to false before speaking, which changes IsPause and IsResume through
        /// their setters. RTBExVM.FileContent receives the text before any newlines are removed.
        /// </summary>
        internal void Play(object obj)
        {
            newTTS();
            IsPlayShow = false;

            RTBExVM.FileContent = ClipboardContent;
            if (SettingsRepository.sharedInstance.IsOffline == true)
            {

                int voice = (int)SettingsRepository.sharedInstance.Reader.toInt().GetValueOrDefault();
                int rate = (int)SettingsRepository.sharedInstance.Speed.toInt().GetValueOrDefault();
                // Only "\n" is removed, and ClipboardContent itself is changed with a
                // notification. For example, "a\r\nb" becomes "a\rb".
                ClipboardContent = ClipboardContent.Replace("\n","");
                Tvoice.BeginSpeak(ClipboardContent, voice, rate);
            }
            else
            {
                // In online mode, newlines are stripped only from the copy given to
                // ClsTextPrePare; ClipboardContent is left unchanged.
                nlp = new ClsTextPrePare(ClipboardContent.Replace("\n", ""));
                NVoice.speaker = (int)SettingsRepository.sharedInstance.OnLinekey.toInt().GetValueOrDefault();
                NVoice.speed = (int)SettingsRepository.sharedInstance.Speed.toInt().GetValueOrDefault();
                NVoice.PlayWithSentences(nlp.sentences);
            }
        }
        /// <summary>
        /// Both engines are stopped whichever mode is active.
        /// </summary>
        internal void Stop(object obj)
        {
            IsPlayShow = true;
            Tvoice.Stop();
            NVoice.Stop();
        }
        /// <summary>
        /// Offline, IsPause changes only when the engine calls back through VoicePause. Online, it
        /// changes right after NVoice.Pause.
        /// </summary>
        internal void PauseVoice(object obj)
        {
            if (SettingsRepository.sharedInstance.IsOffline == true)
            {
                Tvoice.VoicePause = pausefunc;
                Tvoice.Pause();
            }
            else
            {
                NVoice.Pause();
                pausefunc();
            }
        }
        internal void pausefunc()
        {
            
            IsPause = false;
        }

        /// <summary>
        /// Mirrors PauseVoice: offline waits for the VoiceResume callback, while online sets
        /// IsPause right after NVoice.Play.
        /// </summary>
        internal void ResumeVoice(object obj)
        {
            if (SettingsRepository.sharedInstance.IsOffline == true)
            {
                Tvoice.VoiceResume = resumefunc;
                Tvoice.Resume();
            }
            else
            {
                NVoice.Play();
                resumefunc();
            }
        }
        internal void resumefunc()
        {
           
            IsPause = true;
        }


        internal string _showText = "";
        public string ShowText
        {
            get
            {
                return _showText;
            }
            set
            {
                _showText = value;
                RaisePropertyChanged("ShowText");
            }
        }

        internal bool _bIsShowText = false;
        public bool IsShowText
        {
            get
            {
                return _bIsShowText;
            }
            set
            {
                _bIsShowText = value;
                RaisePropertyChanged("IsShowText");
            }
        }

        /// <summary>
        /// The float literal 130.0f is widened to double.
        /// </summary>
        internal double _winHeight = 130.0f;
        public double WindowHeight
        {
            get
            {
                return _winHeight;
            }
            set
            {
                _winHeight = value;
                this.RaisePropertyChanged("WindowHeight");
            }
        }

        /// <summary>
        /// For example, in offline mode Play sets this to false, which makes IsPause true; IsPause
        /// then sees playback shown and not loading, so IsResume becomes false. Setting it back to
        /// true also sets IsLoading to false, which sets IsPause to false.
        /// </summary>
        internal bool _bIsPlayShow=true;
        public bool IsPlayShow
        {
            get { return _bIsPlayShow; }
            set 
            {
                _bIsPlayShow = value;
                if (SettingsRepository.sharedInstance.IsOffline == true)
                    IsPause = !value;
                if (_bIsPlayShow)
                    IsLoading = false;
                RaisePropertyChanged("IsPlayShow");  
            }
        }

        /// <summary>
        /// IsResume is the opposite of IsPause only while playing and not loading. In every other
        /// state it equals IsPause.
        /// </summary>
        internal bool _bIsPause = false;
        public bool IsPause
        {
            get
            {
                return _bIsPause;
            }
            set
            {
                _bIsPause = value;
                if (IsPlayShow == false)
                    if (IsLoading == true)
                        IsResume = value;
                    else
                        IsResume = !value;
                else
                    IsResume = value;
                
                RaisePropertyChanged("IsPause");
            }
        }

        internal bool _bIsResume = false;
        public bool IsResume
        {
            get
            {
                return _bIsResume;
            }
            set
            {
                _bIsResume = value;
                RaisePropertyChanged("IsResume");
            }
        }
        /// <summary>
        /// When loading stops, IsPause becomes the opposite of IsPlayShow.
        /// </summary>
        internal bool _bIsLoading = false;
        public bool IsLoading
        {
            get
            {
                return _bIsLoading;
            }
            set
            {
                _bIsLoading = value;
                if (_bIsLoading == true)
                    IsPause = false;
                else
                    if (IsPlayShow == true)
                        IsPause = false;
                    else
                        IsPause = true;
                RaisePropertyChanged("IsLoading");
            }
        }


        /// <summary>
        /// These fields belong to this bar, not to RTBExVM. The highlight callbacks write RTBExVM's
        /// StartPos and Length and leave these unchanged.
        /// </summary>
        internal int _startpos = 0;
        public int StartPos
        {
            get
            {
                return _startpos;
            }
            set
            {
                _startpos = value;
                RaisePropertyChanged("StartPos");
            }
        }
        internal int _length = 0;
        public int Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
                RaisePropertyChanged("Length");
            }
        }
    }
}
