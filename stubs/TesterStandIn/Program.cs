// Stand-in for the tester controller; not product code. Starts TesterStandInServer on loopback.
using System;
using System.Collections.Generic;
using System.Threading;
using WelriNo;

namespace TesterStandIn
{
    public static class Program
    {
        /// <summary>
        /// TesterStandIn.exe [address[:port]] [port] [mode] [--packets FILE]; without an address the setting
        /// BRIVATRA_TESTER_ADDRESS / BRIVATRA_TESTER_PORT is used, else 127.0.0.1:5002. The mode
        /// (C3_TPR, C3_TPT, MPP_TPR, MPP_TPT; default C3_TPR) picks the system-data layout it reads. FILE: Qi
        /// packets played into the packet stream each time the program starts its capture (see PacketFile).
        /// </summary>
        public static int Main(string[] args)
        {
            string host;
            int port;
            List<string> positional = new List<string>(args);
            int packetsAt = positional.IndexOf("--packets");
            string packetFile = packetsAt >= 0 && packetsAt + 1 < positional.Count ? positional[packetsAt + 1] : null;
            if (packetsAt >= 0)
                positional.RemoveRange(packetsAt, Math.Min(2, positional.Count - packetsAt));
            string mode = positional.Find(a => a.EndsWith("_TPR") || a.EndsWith("_TPT")) ?? "C3_TPR";
            positional.Remove(mode);
            if (positional.Count > 0)
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, positional[0]);
            if (positional.Count > 1)
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, positional[1]);
            BrivatraEthernetLink.GetTargetAddress(out host, out port);

            using (TesterStandInServer server = new TesterStandInServer(host, port, mode))
            using (new DiscoveryAnnouncer(host))
            {
                if (packetFile != null)
                {
                    PacketFile packets = new PacketFile(packetFile);
                    packets.PlayOnCapture(server);
                    Console.WriteLine("Tester stand-in: " + packets.Packets.Count + " packets from " + packetFile + " play when a capture starts");
                }
                server.Start();
                Console.WriteLine("Tester stand-in listening on " + server.Address + ":" + server.Port + ", announcing BRIVATRA-USB-Qi:" + host + " to " + host + ":" + DiscoveryAnnouncer.Port + " every " + DiscoveryAnnouncer.Interval.TotalSeconds + " s (Ctrl+C to stop)");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
