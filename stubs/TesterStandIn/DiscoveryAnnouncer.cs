// Stand-in for the tester controller; not product code. Announces the stand-in as the tester does for the
// program's discovery: the datagram "BRIVATRA-USB-Qi:<address>" on UDP port 1500 every few seconds, sent to
// the stand-in's own address (this machine), never to an address the program names.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TesterStandIn
{
    public sealed class DiscoveryAnnouncer : IDisposable
    {
        public const int Port = 1500;
        public static readonly TimeSpan Interval = TimeSpan.FromSeconds(2);

        private readonly UdpClient m_udp = new UdpClient();
        private readonly Timer m_timer;

        public DiscoveryAnnouncer(string address)
        {
            byte[] datagram = Encoding.UTF8.GetBytes("BRIVATRA-USB-Qi:" + address);
            IPEndPoint target = new IPEndPoint(IPAddress.Parse(address), Port);
            m_timer = new Timer(state =>
            {
                try { m_udp.Send(datagram, datagram.Length, target); }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }, null, TimeSpan.Zero, Interval);
        }

        public void Dispose()
        {
            m_timer.Dispose();
            m_udp.Close();
        }
    }
}
