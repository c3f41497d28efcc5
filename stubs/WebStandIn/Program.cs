// Starts the stand-in for the maker's web services: WebStandIn.exe [port] [newest version], by default
// port 8780 and newest version 1.0; it runs until stopped.
using System;
using System.Threading;

namespace WebStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            var standIn = new StandIn(args.Length > 0 ? int.Parse(args[0]) : StandIn.DefaultPort, args.Length > 1 ? args[1] : "1.0");
            standIn.Start();
            Console.WriteLine("Web services stand-in on http://127.0.0.1:" + standIn.Port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
