// Stand-in for the tester controller; not product code. A plain text file of Qi packets that the stand-in
// plays into its packet stream (DMA0) each time the program starts its capture: one packet a line, as hex
// bytes (header, then message; the checksum is added), '#' starts a comment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WelriNo;

namespace TesterStandIn
{
    public sealed class PacketFile
    {
        /// <summary>The program reads DMA0 every few ms while it captures: a read after a longer pause starts a capture.</summary>
        public static readonly TimeSpan CaptureGap = TimeSpan.FromSeconds(2);
        /// <summary>Time stamp ticks (10 ns) of one ASK bit at 2 kbit/s.</summary>
        private const ulong BitTicks = 50000;

        public readonly List<byte[]> Packets;
        private DateTime m_lastRead = DateTime.MinValue;

        public PacketFile(string path)
        {
            Packets = File.ReadAllLines(path)
                .Select(line => line.Split('#')[0].Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(bytes => bytes.Length > 0)
                .Select(bytes => bytes.Select(b => byte.Parse(b.Replace("0x", ""), NumberStyles.HexNumber)).ToArray())
                .ToList();
        }

        /// <summary>Plays the packets into the server's packet stream whenever the program starts a capture.</summary>
        public void PlayOnCapture(TesterStandInServer server)
        {
            server.DmaChunkRead += channel =>
            {
                if (channel != (int)DMAList.DMA0_QiPacketStream)
                    return;
                DateTime now = DateTime.UtcNow;
                if (now - m_lastRead > CaptureGap)
                {
                    ulong start = 0;
                    foreach (byte[] packet in Packets)
                    {
                        start += 100 * BitTicks;
                        server.QueueDmaData(DMAList.DMA0_QiPacketStream, QiPacketRecord(start, start + (ulong)(packet.Length + 2) * 11 * BitTicks, packet));
                    }
                    Console.WriteLine("Tester stand-in: capture started, " + Packets.Count + " packets played");
                }
                m_lastRead = now;
            };
        }

        /// <summary>
        /// A Qi packet the receiver sent (ASK) as a record of the DMA0 stream: selector 00 00 01 00, the start
        /// time stamp (8 bytes: high word, then low word, each low byte first), the packet (header, message,
        /// checksum = XOR of the others) padded with zeros to whole words, a status word (byte 2 the preamble
        /// bit count), the end time stamp; then the word count (3 bytes), the end-of-packet byte (the number of
        /// pad zeros), the twelve 0xFF code word and four bytes more.
        /// </summary>
        public static byte[] QiPacketRecord(ulong startTicks, ulong endTicks, byte[] headerAndMessage)
        {
            List<byte> packet = new List<byte>(headerAndMessage);
            packet.Add(packet.Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
            int pad = (4 - packet.Count % 4) % 4;
            List<byte> record = new List<byte> { 0, 0, 1, 0 };
            record.AddRange(BitConverter.GetBytes((uint)(startTicks >> 32)));
            record.AddRange(BitConverter.GetBytes((uint)startTicks));
            record.AddRange(packet);
            record.AddRange(new byte[pad]);
            record.AddRange(new byte[] { 0, 0, 11, 0 });
            record.AddRange(BitConverter.GetBytes((uint)(endTicks >> 32)));
            record.AddRange(BitConverter.GetBytes((uint)endTicks));
            int words = record.Count / 4;
            record.AddRange(new[] { (byte)words, (byte)(words >> 8), (byte)(words >> 16), (byte)pad });
            record.AddRange(Enumerable.Repeat((byte)0xFF, 12));
            record.AddRange(new byte[4]);
            return record.ToArray();
        }
    }
}
