// Stand-in for the tester controller; not product code. Starts TesterStandInServer on loopback.
using System;
using System.Threading;
using WelriNo;

namespace TesterStandIn
{
    public static class Program
    {
        /// <summary>
        /// TesterStandIn.exe [address[:port]] [port]; without arguments the setting
        /// BRIVATRA_TESTER_ADDRESS / BRIVATRA_TESTER_PORT is used, else 127.0.0.1:5002.
        /// </summary>
        public static int Main(string[] args)
        {
            string host;
            int port;
            if (args.Length > 0)
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, args[0]);
            if (args.Length > 1)
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, args[1]);
            BrivatraEthernetLink.GetTargetAddress(out host, out port);

            using (TesterStandInServer server = new TesterStandInServer(host, port))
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
