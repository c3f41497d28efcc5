using Xunit;

namespace GALMENIX.Tests
{
    /// <summary>
    /// The trial reading cap of the floating bar (first run 15000 characters, later runs 8000). Its pause and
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
    }
}
