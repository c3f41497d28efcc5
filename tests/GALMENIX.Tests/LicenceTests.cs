/*
 * Checks that a sample serial fails checkSN yet maps to the Free edition, both as the enum value
 * and by name.
 */
using GALMENIX;
using Xunit;

namespace GALMENIX.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void No_serial_passes_and_every_serial_is_of_the_free_edition()
        {
            const string sn = "ABCD1234EFGH5678";
            Assert.False(ClsUtils.sharedInstance.checkSN(sn));
            Assert.Equal(ClsUtils.Version.Free, ClsUtils.sharedInstance.GetVersion(sn));
            Assert.Equal("Free", ClsUtils.sharedInstance.GetVersionName(sn));
        }
    }
}
