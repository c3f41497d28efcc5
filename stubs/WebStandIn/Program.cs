// Starts the stand-in for the maker's web services: WebStandIn.exe [port] [newest version] [certificate.pfx],
// by default port 8780 and newest version 1.0, and no certificate (https calls are dropped); it runs until stopped.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace WebStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            var standIn = new StandIn(args.Length > 0 ? int.Parse(args[0]) : StandIn.DefaultPort, args.Length > 1 ? args[1] : "1.0",
                args.Length > 2 ? new X509Certificate2(args[2]) : null);
            standIn.Start();
            Console.WriteLine("Web services stand-in on http://127.0.0.1:" + standIn.Port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
