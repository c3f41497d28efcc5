/*
 * Drives real speech output through ClsTTS and the helpers built on it. Words and end events are
 * collected from callbacks, and each test is bounded by ManualResetEventSlim waits. The WAV and
 * MP3 files produced are judged by their header bytes and size. Several tests first set values in
 * the shared SettingsRepository, which the view models, the batch converter or the audio exporter
 * then read. Other checks cover voice choice, text normalisation and the online voice catalogue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Swift;
using Xunit;

namespace GALMENIX.Tests
{
    /// <summary>Speech through espeak-ng and sox (installed by .ci/run). Speech events come through the
    /// speaking thread's SynchronizationContext; the tests run without one, so they come at once.</summary>
    public class SpeechTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the context is cleared on the test thread
        /// before each one.
        /// </summary>
        public SpeechTests()
        {
            SynchronizationContext.SetSynchronizationContext(null);
        }

        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "speech" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Accepts a file over 1000 bytes that begins with an ID3 tag or an MPEG frame sync (0xFF,
        /// then a byte with its top three bits set). The size check rules out a bare header and
        /// keeps the b[2] read in range.
        /// </summary>
        private static bool IsMp3(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            return b.Length > 1000 && (b[0] == 'I' && b[1] == 'D' && b[2] == '3' || b[0] == 0xFF && (b[1] & 0xE0) == 0xE0);
        }

        [Fact]
        public void Speaking_into_a_wav_file_tells_each_word_in_order_and_ends_once()
        {
            const string text = "The first sentence is short. Here comes the second one!";
            string wav = Path.Combine(NewFolder(), "speech.wav");
            var tts = new ClsTTS();
            var words = new List<Tuple<int, int>>();
            var ends = new List<bool>();
            var ended = new ManualResetEventSlim();
            tts.oVoice.VoiceHighLight += (start, length) => words.Add(Tuple.Create(start, length));
            tts.VoiceEnd = isAuto => { ends.Add(isAuto); ended.Set(); };

            // The third argument is the rate (see the speed test), here 0. The output goes to the
            // WAV file in the default format.
            tts.BeginSpeak(text, 0, 0, wav, default(ClsTTS.TTSFormatType));

            Assert.True(ended.Wait(30000));
            // Waits a little after the first end event, so a second one would have arrived and the
            // "ends once" check means something.
            Thread.Sleep(300);
            // A reading that runs to its end reports false. The stop test shows true for a stopped
            // one.
            Assert.Equal(new[] { false }, ends);
            // The offsets index the original text. Punctuation is not part of any word, and both
            // sentences are reported in one run.
            Assert.Equal(new[] { "The", "first", "sentence", "is", "short", "Here", "comes", "the", "second", "one" },
                words.Select(w => text.Substring(w.Item1, w.Item2)));
            byte[] head = File.ReadAllBytes(wav).Take(12).ToArray();
            // A WAV file has RIFF at byte 0 and WAVE at byte 8.
            Assert.Equal("RIFFWAVE", System.Text.Encoding.ASCII.GetString(head, 0, 4) + System.Text.Encoding.ASCII.GetString(head, 8, 4));
            // More than 20000 bytes means real audio follows the header.
            Assert.True(new FileInfo(wav).Length > 20000);
        }

        [Fact]
        public void Stopping_ends_the_reading_once_as_stopped_and_starts_nothing_new()
        {
            var tts = new ClsTTS();
            int starts = 0;
            var ends = new List<bool>();
            var started = new ManualResetEventSlim();
            var ended = new ManualResetEventSlim();
            tts.oVoice.VoiceStart += () => { starts++; started.Set(); };
            // The list is locked because the end callback may come from the speaking thread while
            // the test reads the list.
            tts.VoiceEnd = isAuto => { lock (ends) ends.Add(isAuto); ended.Set(); };
            // 300 repeats make the reading last long enough that Stop surely comes before its
            // natural end.
            tts.BeginSpeak(string.Concat(Enumerable.Repeat("This sentence is read again and again. ", 300)), 0, 0, Path.Combine(NewFolder(), "long.wav"), default(ClsTTS.TTSFormatType));
            // Stop is called only after VoiceStart, so it hits a reading that is under way.
            Assert.True(started.Wait(30000));

            tts.Stop();

            Assert.True(ended.Wait(30000));
            Thread.Sleep(300);

            // A single start shows Stop did not go on to another sentence.
            Assert.Equal(1, starts);
            lock (ends) Assert.Equal(new[] { true }, ends);
        }

        [Fact]
        public void A_higher_speed_reads_the_same_text_in_less_time()
        {
            string folder = NewFolder();
            Func<int, long> speak = rate =>
            {
                string wav = Path.Combine(folder, "rate" + rate + ".wav");
                var ended = new ManualResetEventSlim();
                var tts = new ClsTTS();
                tts.VoiceEnd = isAuto => ended.Set();
                tts.BeginSpeak("The speed setting changes how long this sentence takes.", 0, rate, wav, default(ClsTTS.TTSFormatType));
                Assert.True(ended.Wait(30000));
                return new FileInfo(wav).Length;
            };

            // With one fixed format, the WAV size grows with spoken length, so rate +5 must give a
            // smaller file than -5 for the same sentence.
            Assert.True(speak(5) < speak(-5));
        }

        [Fact]
        public void The_stored_reader_picks_that_voice_of_the_engine_and_one_out_of_range_the_first_an_english_one()
        {
            List<TTSClass.clsTTS.VoiceItem> voices = new ClsTTS().vitem;
            Assert.StartsWith("English", voices[0].language);
            // SpeakerListViewModel takes the stored Reader index when it is constructed, so each
            // view model is built right after its value is set.
            SettingsRepository.sharedInstance.Reader = "2";
            SpeakerListViewModel picked = new SpeakerListViewModel();
            SettingsRepository.sharedInstance.Reader = "9999";
            SpeakerListViewModel outOfRange = new SpeakerListViewModel();

            Assert.Equal(voices.Count, picked.ViewModels.Count);
            Assert.Equal(2, picked.SpeakerIndex);
            Assert.Equal(voices[2].shortshowname, picked.SpeakerName);
            // An index past the voice list falls back to 0, which the earlier assert shows is an
            // English voice.
            Assert.Equal(0, outOfRange.SpeakerIndex);
            Assert.Equal(voices[0].shortshowname, outOfRange.SpeakerName);
        }

        [Fact]
        public void Batch_conversion_turns_each_file_into_an_mp3_in_the_chosen_folder_and_goes_past_an_empty_one()
        {
            string source = NewFolder(), target = NewFolder();
            File.WriteAllText(Path.Combine(source, "notes.txt"), "Buy milk. Call the office.");
            File.WriteAllText(Path.Combine(source, "empty.txt"), "");
            File.WriteAllText(Path.Combine(source, "story.txt"), "Once upon a time there was a reader.");
            BatchConvertManager manager = BatchConvertManager.sharedInstance;
            var finished = new List<int>();
            var done = new ManualResetEventSlim();
            // Index 2 is the last file, so this marks the whole batch done. Every finished index
            // is still recorded.
            manager.finishConvertWithIndex = i => { finished.Add(i); if (i == 2) done.Set(); };
            manager.folderPath = target;
            manager.appendFiles(new List<string> { Path.Combine(source, "notes.txt") });
            // An empty file ends at once and the batch goes on.
            manager.appendFiles(new List<string> { Path.Combine(source, "empty.txt"), Path.Combine(source, "story.txt") });
            // The manager is a shared instance, so its position is set explicitly before this run.
            manager.currentIndex = -1;

            manager.startConvert();

            Assert.True(done.Wait(60000));
            Assert.Equal(new[] { 0, 1, 2 }, finished);
            // Each output keeps the source file's name with .mp3 and goes into folderPath. The
            // empty file gets no MP3 check.
            Assert.True(IsMp3(target + "\\notes.mp3"));
            Assert.True(IsMp3(target + "\\story.mp3"));
            manager.StopConvert();
        }

        [Fact]
        public void The_audio_export_stores_the_options_it_was_given_back_into_the_settings()
        {
            SettingsRepository settings = SettingsRepository.sharedInstance;
            settings.OptionControl = "1";
            settings.SimplyControl = "2";
            settings.AudioFormat = "SAFT16kHz16BitMono";
            settings.MP3Ogg = "3";
            string folder = NewFolder();
            var co = new NVROutput4.ClsOutput();
            // Hooked before the export, so FloatingBarViewModel's handler runs when the convert
            // form closes.
            co.ConvertFormClosed += new FloatingBarViewModel().Mp3FormClosed;
            co.SetFormat(settings.AudioFormat);
            // toInt yields a nullable number, and GetValueOrDefault turns a missing one into 0.
            co.SetMp3Ogg((int)settings.MP3Ogg.toInt().GetValueOrDefault());
            co.SetOptionControl((int)settings.OptionControl.toInt().GetValueOrDefault());
            co.SetSimplyControl((int)settings.SimplyControl.toInt().GetValueOrDefault());
            co.setOriFileName("AudioFile");
            co.SetSavePath(folder + "\\");
            // The settings are blanked before the export, so the values asserted afterwards must
            // have been written back through the export's close.
            settings.OptionControl = settings.SimplyControl = settings.AudioFormat = settings.MP3Ogg = "";

            co.TranStr("Audio export keeps the options.");

            Assert.Equal(new[] { "1", "2", "SAFT16kHz16BitMono", "3" },
                new[] { settings.OptionControl, settings.SimplyControl, settings.AudioFormat, settings.MP3Ogg });
            Assert.True(IsMp3(folder + "\\AudioFile.mp3"));
        }

        [Fact]
        public void Normalising_puts_plain_signs_in_place_and_keeps_every_position()
        {
            // Curly quotes, a no-break space, an ellipsis, CR LF, a zero-width space and a
            // full-width A.
            string text = "\u201CQuoted\u201D\u00A0words\u2026\r\nNext\u200Bline \uFF21";

            string n = ClsUtils.sharedInstance.normolize(text);

            // Each character becomes exactly one plain character: the ellipsis becomes a single
            // '.', and CR and LF become two spaces. That keeps every offset in n valid for the
            // original text.
            Assert.Equal("\"Quoted\" words.  Next line A", n);
            Assert.Equal(text.Length, n.Length);
        }

        [Fact]
        public void The_online_voices_of_a_language_are_those_listed_for_it()
        {
            SettingsRepository settings = SettingsRepository.sharedInstance;
            ClsOnline.VoiceListStc all = settings.getOnlineVoiceList();
            List<ClsOnline.voicelangList> langs = settings.getOnlineLanguage(all);

            // langs[1] is English (UK), per the order asserted below.
            List<ClsOnline.onlinevoiceitem> uk = settings.getOnlinevoiceBylang(langs[1], all);

            Assert.Equal(new[] { "English (US)", "English (UK)", "French", "German", "Spanish" }, langs.Select(l => l.langname));
            Assert.Equal(new[] { "2", "3" }, uk.Select(v => v.vindex));
            Assert.All(uk, v => Assert.StartsWith("British English", v.showname));
        }
    }
}
