using System;
using System.IO;
using Xunit;

namespace GALMENIX.Tests
{
    /// <summary>
    /// The floating bar's export of a spoken WAV, and its trial reading cap (first run 15000 characters, later runs 8000). Its pause and
    /// upgrade prompt at the cap go through WPF's Application, which Mono lacks, so the test stops at the rule.
    /// </summary>
    public class FloatingBarTests
    {
        [Fact]
        public void The_first_run_reads_up_to_15000_characters_and_later_runs_up_to_8000()
        {
            SettingsRepository.sharedInstance.setXMLvalue("Run", "0");
            FloatingBarViewModel firstRun = new FloatingBarViewModel();
            FloatingBarViewModel laterRun = new FloatingBarViewModel();

            firstRun.nowLetters = 14999;
            Assert.False(firstRun.getLimitedResult());
            firstRun.nowLetters = 15000;
            Assert.True(firstRun.getLimitedResult());

            Assert.Equal("1", SettingsRepository.sharedInstance.getXMLvalue("Run", "0"));
            laterRun.nowLetters = 7999;
            Assert.False(laterRun.getLimitedResult());
            laterRun.nowLetters = 8000;
            Assert.True(laterRun.getLimitedResult());
        }

        [Fact]
        public void Exporting_as_wav_to_a_file_that_exists_replaces_it_and_ends_the_export()
        {
            string wav = System.Windows.Forms.Application.StartupPath + "\\wavtmp.wav";
            string target = Path.Combine(Path.GetTempPath(), "export" + Guid.NewGuid().ToString("N") + ".wav");
            File.WriteAllText(wav, "spoken");
            File.WriteAllText(target, "older export");
            FloatingBarViewModel bar = new FloatingBarViewModel();
            bar._bconvertmp3 = true;
            bar._extension = ".wav";
            bar._saveFilePath = target;

            bar.delegatevoiceend(false);
            File.Delete(wav);

            Assert.Equal("spoken", File.ReadAllText(target));
            Assert.False(bar._bconvertmp3);
        }
    }
}
