// Stand-in for the maker's licence check (ClassLibrarySN), whose rules are not here. It always refuses:
// no serial passes CheckSN and every serial is of the Free edition. No key exists for it.
using DeviceId;

namespace ClassLibrarySN
{
    public class CLsSNCheck
    {
        public static CLsSNCheck Instance { get; } = new CLsSNCheck();

        // 111 is the answer of a valid serial; this stand-in never gives it.
        public int CheckSN(string sn) => 0;

        public string GetVerBySN(string sn) => "ENFR";

        // Every serial is of the Free edition, so every code names it.
        public string GetVerName(string code) => "Free";

        // A hash of this machine's name and its network adapters' addresses: the same on every run.
        public string GetMachineCode() =>
            new DeviceIdBuilder().AddMachineName().AddMacAddress(true, true).ToString();
    }
}
