// Stand-in for the tester controller; not product code. Starts TesterStandInServer on loopback.
using System;
using System.Threading;
using WelriNo;

namespace TesterStandIn
{
    public static class Program
    {
        /// <summary>
        /// TesterStandIn.exe [address[:port]] [port] [mode]; without an address the setting
        /// BRIVATRA_TESTER_ADDRESS / BRIVATRA_TESTER_PORT is used, else 127.0.0.1:5002. The mode
        /// (C3_TPR, C3_TPT, MPP_TPR, MPP_TPT; default C3_TPR) picks the system-data layout it reads.
        /// </summary>
        public static int Main(string[] args)
        {
            string host;
            int port;
            string mode = Array.Find(args, a => a.EndsWith("_TPR") || a.EndsWith("_TPT")) ?? "C3_TPR";
            args = Array.FindAll(args, a => a != mode);
            if (args.Length > 0)
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, args[0]);
            if (args.Length > 1)
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, args[1]);
            BrivatraEthernetLink.GetTargetAddress(out host, out port);

            using (TesterStandInServer server = new TesterStandInServer(host, port, mode))
            {
                server.Start();
                Console.WriteLine("Tester stand-in listening on " + server.Address + ":" + server.Port + " (Ctrl+C to stop)");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
