using System;
using ClassLibrarySN;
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

        [Fact]
        public void The_machine_code_is_the_same_in_a_fresh_domain()
        {
            AppDomain again = AppDomain.CreateDomain("again", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                again.DoCallBack(StoreMachineCode);
                string code = CLsSNCheck.Instance.GetMachineCode();
                Assert.NotEqual("", code);
                Assert.Equal(code, again.GetData("code"));
            }
            finally
            {
                AppDomain.Unload(again);
            }
        }

        static void StoreMachineCode() => AppDomain.CurrentDomain.SetData("code", CLsSNCheck.Instance.GetMachineCode());
    }
}
