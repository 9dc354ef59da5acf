// Stand-in for the tester controller (the device at the far end of WelriNo.EthernetEngine); it is
// not product code. A small TCP server on loopback that speaks the link's plain framing (4-byte LE
// length + payload, one reply frame per request), keeps a register and FRAM image, acknowledges
// writes and answers the reads the host software makes. It grants no licence: the FRAM image it
// starts with holds licence word 0 and no temporary licence; only a test's own call
// (PutLicenceBits / WriteFram) may put licence bits in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WelriNo;

namespace TesterStandIn
{
    /// <summary>FRAM banks of the tester.</summary>
    public enum FramBank
    {
        BaseBoard,
        Eload,
        Coil,
        ShortFixture
    }

    public sealed class TesterStandInServer : IDisposable
    {
        public const byte Ack = 0x01;
        public const int FramSize = 32 * 1024;
        /// <summary>Offset of the licence word in the base-board image.</summary>
        public readonly int LicenceOffset;

        private readonly string m_host;
        private int m_port;
        private TcpListener m_listener;
        private Thread m_acceptThread;
        private volatile bool m_running;
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        private readonly object m_lock = new object();

        private readonly Dictionary<FramBank, byte[]> m_fram = new Dictionary<FramBank, byte[]>();
        private byte[] m_pendingRead = new byte[0];
        private readonly Dictionary<int, ConcurrentQueue<byte[]>> m_dmaQueues = new Dictionary<int, ConcurrentQueue<byte[]>>();
        private readonly Dictionary<int, byte> m_dmaWriteIndex = new Dictionary<int, byte>();

        /// <summary>Last arguments of every named command (the register image).</summary>
        public readonly ConcurrentDictionary<TesterCommand, byte[]> Registers = new ConcurrentDictionary<TesterCommand, byte[]>();
        /// <summary>Last payload of every control write, keyed by its first three bytes.</summary>
        public readonly ConcurrentDictionary<int, byte[]> ControlRegisters = new ConcurrentDictionary<int, byte[]>();
        /// <summary>Every request payload received, in order.</summary>
        public readonly ConcurrentQueue<byte[]> Received = new ConcurrentQueue<byte[]>();
        /// <summary>Low-speed ADC readings by channel number (answered by ReadLSADCregisters).</summary>
        public readonly ConcurrentDictionary<int, double> LsAdcValues = new ConcurrentDictionary<int, double>();
        /// <summary>Raised with the channel number before a DMA chunk read is answered.</summary>
        public event Action<int> DmaChunkRead;

        public string FirmwareVersion = "5.2.1";
        public string SerialNumber = "1001.1";
        public string EloadVersion = "2.1";
        public string SSBLVersion = "E_4_0";
        public double ShortFixtureVersion = 0;
        public byte FirmwareMode = 0x00;
        public double SignalStrength = 0;
        public int ReceivedPower = 0;
        public float[] Temperatures = new float[] { 25.0f, 25.0f };

        /// <summary>Test status byte (AppFrameWork.TestStatus value): 0 none, 1 started, 4 ended.</summary>
        public byte TestStatus = 0;
        public int TestCaseNo = 0;
        public int SubTestCaseNo = 0;

        /// <summary>
        /// mode: the program's mode (C3_TPR, C3_TPT, MPP_TPR, MPP_TPT). The base board holds the
        /// system data in the layout that mode reads: C3_TPR the C3-TPR tester's, the others the
        /// MP boards'.
        /// </summary>
        public TesterStandInServer(string host = "127.0.0.1", int port = 0, string mode = "C3_TPR")
        {
            m_host = host;
            m_port = port;
            foreach (FramBank bank in Enum.GetValues(typeof(FramBank)))
                m_fram[bank] = new byte[FramSize];
            bool c3Tpr = mode == "C3_TPR";
            LicenceOffset = c3Tpr ? 72 : 80;
            byte[] image = c3Tpr ? BuildDefaultSystemImage(DateTime.Now) : BuildMppSystemImage(DateTime.Now);
            Buffer.BlockCopy(image, 0, m_fram[FramBank.BaseBoard], 0, image.Length);
        }

        public string Address { get { return m_host; } }
        /// <summary>The port listened on (the chosen one when 0 was given).</summary>
        public int Port { get { return m_port; } }

        public void Start()
        {
            m_listener = new TcpListener(IPAddress.Parse(m_host), m_port);
            m_listener.Start();
            m_port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_running = true;
            m_acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "TesterStandIn accept" };
            m_acceptThread.Start();
        }

        public void Stop()
        {
            m_running = false;
            try { m_listener?.Stop(); } catch { }
            lock (m_clients)
            {
                foreach (TcpClient client in m_clients)
                    try { client.Close(); } catch { }
                m_clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// The system-data image of the base-board FRAM (layout of TelroTra.SystemData): header
        /// 0A 0A + total length, then SYSTEM_DETAILS (licence word 0), MANUFACTURING_DETAILS and
        /// CALIBRATION_DETAILS blocks, each closed by ';', and ';' x4 at the end.
        /// </summary>
        public static byte[] BuildDefaultSystemImage(DateTime now)
        {
            List<byte> image = new List<byte> { 0x0A, 0x0A, 0, 0 };
            // SYSTEM_DETAILS (id 0)
            image.AddRange(new byte[] { 0x0A, 0x0A, 0x00 });
            image.Add(2);                                          // FRAM revision
            image.AddRange(BitConverter.GetBytes((ushort)1001));   // system serial number
            byte[] idn = new byte[50];
            Encoding.UTF8.GetBytes("TESTER STAND-IN").CopyTo(idn, 0);
            image.AddRange(idn);
            image.AddRange(new byte[] { 0x01, 0x00, 1 });          // SOM serial, revision
            image.AddRange(new byte[] { 0x02, 0x00, 1 });          // base board serial, revision
            image.AddRange(new byte[] { 0x03, 0x00, 1 });          // eload serial, revision
            image.AddRange(new byte[] { 0x04, 0x00, 1 });          // noise board serial, revision
            image.AddRange(new byte[] { 0x00, 0x00 });             // licence: none granted (LicenceOffset)
            image.AddRange(new byte[] { 0x00, 0x00 });             // usage
            image.Add(0x3B);
            // MANUFACTURING_DETAILS (id 1): month, year, location
            image.AddRange(new byte[] { 0x0A, 0x0A, 0x01, (byte)now.Month });
            image.AddRange(BitConverter.GetBytes((ushort)now.Year));
            image.Add(0);
            image.Add(0x3B);
            // CALIBRATION_DETAILS (id 2): calibration date, due date, name
            DateTime due = now.AddYears(1);
            image.AddRange(new byte[] { 0x0A, 0x0A, 0x02, (byte)now.Day, (byte)now.Month });
            image.AddRange(BitConverter.GetBytes((ushort)now.Year));
            image.AddRange(new byte[] { (byte)due.Day, (byte)due.Month });
            image.AddRange(BitConverter.GetBytes((ushort)due.Year));
            byte[] name = new byte[20];
            Encoding.UTF8.GetBytes("STAND-IN").CopyTo(name, 0);
            image.AddRange(name);
            image.AddRange(new byte[] { 0x3B, 0x3B, 0x3B, 0x3B });
            byte[] total = BitConverter.GetBytes((ushort)image.Count);
            image[2] = total[0];
            image[3] = total[1];
            return image.ToArray();
        }

        /// <summary>
        /// The system-data image of the MP boards' base-board FRAM (layout of CalibLibrary
        /// SystemData_Mpp, FRAM revision 7): header 0A 0A + total length, then blocks opened by
        /// 0A 0A + block id + length and closed by ';': SYSTEM_DETAILS (licence word 0),
        /// MANUFACTURING_DETAILS, CALIBRATION_DETAILS, TEMPORARY_LICENSE (none, no dates) and
        /// MPP_LicenseBlock_2 (all words 0), and ';' x4 at the end.
        /// </summary>
        public static byte[] BuildMppSystemImage(DateTime now)
        {
            List<byte> image = new List<byte> { 0x0A, 0x0A, 0, 0 };
            // SYSTEM_DETAILS (0): FRAM revision, serial, IDN, six board serial/revision pairs, licence, usage
            List<byte> block = new List<byte> { 7 };
            block.AddRange(BitConverter.GetBytes((ushort)1001));
            byte[] idn = new byte[50];
            Encoding.UTF8.GetBytes("TESTER STAND-IN").CopyTo(idn, 0);
            block.AddRange(idn);
            for (byte board = 1; board <= 6; board++)
                block.AddRange(new byte[] { board, 0x00, 1 });
            block.AddRange(new byte[4]);                           // licence: none granted (LicenceOffset), usage
            AddMppBlock(image, 0, block);
            // MANUFACTURING_DETAILS (1): month, year, location
            block = new List<byte> { (byte)now.Month };
            block.AddRange(BitConverter.GetBytes((ushort)now.Year));
            block.Add(0);
            AddMppBlock(image, 1, block);
            // CALIBRATION_DETAILS (2): calibration date, due date (day, month, year), name
            DateTime due = now.AddYears(1);
            block = new List<byte> { (byte)now.Day, (byte)now.Month };
            block.AddRange(BitConverter.GetBytes((ushort)now.Year));
            block.AddRange(new byte[] { (byte)due.Day, (byte)due.Month });
            block.AddRange(BitConverter.GetBytes((ushort)due.Year));
            byte[] name = new byte[20];
            Encoding.UTF8.GetBytes("STAND-IN").CopyTo(name, 0);
            block.AddRange(name);
            AddMppBlock(image, 2, block);
            // TEMPORARY_LICENSE (5): points, licence, start, end and last-run dates
            AddMppBlock(image, 5, new List<byte>(new byte[15]));
            // MPP_LicenseBlock_2 (21): LICENSE_2..11, TEMP_LICENSE_2..11, valid, last-run time, 33 reserved
            AddMppBlock(image, 21, new List<byte>(new byte[47 + 33]));
            image.AddRange(new byte[] { 0x3B, 0x3B, 0x3B });
            byte[] total = BitConverter.GetBytes((ushort)image.Count);
            image[2] = total[0];
            image[3] = total[1];
            return image.ToArray();
        }

        private static void AddMppBlock(List<byte> image, byte id, List<byte> data)
        {
            image.AddRange(new byte[] { 0x0A, 0x0A, id, (byte)(data.Count + 1), (byte)((data.Count + 1) >> 8) });
            image.AddRange(data);
            image.Add(0x3B);
        }

        /// <summary>Writes bytes into a FRAM bank (a test's own call).</summary>
        public void WriteFram(FramBank bank, int offset, byte[] data)
        {
            lock (m_lock)
                Buffer.BlockCopy(data, 0, m_fram[bank], offset, Math.Min(data.Length, FramSize - offset));
        }

        public byte[] ReadFram(FramBank bank, int offset, int length)
        {
            lock (m_lock)
                return Slice(m_fram[bank], offset, length);
        }

        /// <summary>Puts licence bits into the system-details licence word (only a test calls this).</summary>
        public void PutLicenceBits(ushort licence)
        {
            WriteFram(FramBank.BaseBoard, LicenceOffset, BitConverter.GetBytes(licence));
        }

        /// <summary>Queues stream data for a DMA channel; it is served by the next chunk reads.</summary>
        public void QueueDmaData(DMAList channel, byte[] data)
        {
            GetQueue((int)channel).Enqueue(data);
        }

        private ConcurrentQueue<byte[]> GetQueue(int channel)
        {
            lock (m_dmaQueues)
            {
                if (!m_dmaQueues.TryGetValue(channel, out ConcurrentQueue<byte[]> queue))
                    m_dmaQueues[channel] = queue = new ConcurrentQueue<byte[]>();
                return queue;
            }
        }

        private void AcceptLoop()
        {
            while (m_running)
            {
                TcpClient client;
                try { client = m_listener.AcceptTcpClient(); }
                catch { break; }
                lock (m_clients) m_clients.Add(client);
                new Thread(() => ServeClient(client)) { IsBackground = true, Name = "TesterStandIn client" }.Start();
            }
        }

        private void ServeClient(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                NetworkStream stream = client.GetStream();
                while (m_running)
                {
                    byte[] lengthBytes = ReadExactly(stream, 4);
                    if (lengthBytes == null) break;
                    int length = BitConverter.ToInt32(lengthBytes, 0);
                    if (length < 0 || length > 16 * 1024 * 1024) break;
                    byte[] request = ReadExactly(stream, length);
                    if (request == null) break;
                    byte[] reply = Handle(request);
                    byte[] frame = new byte[reply.Length + 4];
                    BitConverter.GetBytes(reply.Length).CopyTo(frame, 0);
                    Buffer.BlockCopy(reply, 0, frame, 4, reply.Length);
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            finally
            {
                lock (m_clients) m_clients.Remove(client);
                try { client.Close(); } catch { }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0) return null;
                offset += read;
            }
            return buffer;
        }

        /// <summary>Answers one request payload.</summary>
        public byte[] Handle(byte[] p)
        {
            Received.Enqueue(p);
            while (Received.Count > 1000) Received.TryDequeue(out _);
            if (p.Length == 0) return new byte[] { Ack };
            lock (m_lock)
            {
                switch (p[0])
                {
                    case EthernetEngine.ReadGroup:     // CD: direct reads
                        return HandleRead(p);
                    case 0x8D:                         // 8D 0A read-back, 8D 15 short-fixture read-back
                        return PadTo(m_pendingRead, p.Length);
                    case 0x03:                         // FRAM / I2C through a board
                        HandleFram(p);
                        return new byte[] { Ack };
                    case EthernetEngine.NamedCommandGroup:
                        return HandleNamed(p);
                    default:                           // control writes (01 .., 04 .., 05 ..)
                        HandleControl(p);
                        return new byte[] { Ack };
                }
            }
        }

        private byte[] HandleRead(byte[] p)
        {
            if (p.Length >= 6 && p[1] == 0x03)
            {
                int address = p[2] | (p[3] << 8);
                int length = p[4] | (p[5] << 8);
                return PadTo(Slice(m_fram[FramBank.BaseBoard], address, length), p.Length);
            }
            if (p.Length >= 3 && p[1] == EthernetEngine.DmaChunkRead)
            {
                int size = p.Length >= 6 ? (p[3] | (p[4] << 8) | (p[5] << 16)) : 1024;
                if (size < 12) size = 12;
                DmaChunkRead?.Invoke(p[2]);
                return BuildDmaChunk(p[2], size);
            }
            // CD 0A and any other read: the pending read-back buffer
            return PadTo(m_pendingRead, p.Length);
        }

        /// <summary>A DMA chunk: count (2 bytes LE), write index, overflow, 8 reserved, data.</summary>
        private byte[] BuildDmaChunk(int channel, int size)
        {
            ConcurrentQueue<byte[]> queue = GetQueue(channel);
            List<byte> data = new List<byte>();
            int room = size - 12;
            while (data.Count < room && queue.TryPeek(out byte[] next))
            {
                if (data.Count + next.Length > room)
                {
                    if (data.Count > 0) break;
                    // a record larger than a chunk goes out in pieces
                    queue.TryDequeue(out next);
                    data.AddRange(Slice(next, 0, room));
                    byte[] rest = Slice(next, room, next.Length - room);
                    ConcurrentQueue<byte[]> requeue = new ConcurrentQueue<byte[]>();
                    requeue.Enqueue(rest);
                    while (queue.TryDequeue(out byte[] item)) requeue.Enqueue(item);
                    while (requeue.TryDequeue(out byte[] item)) queue.Enqueue(item);
                    break;
                }
                queue.TryDequeue(out next);
                data.AddRange(next);
            }
            // only the used part goes out; the link pads the chunk to its buffer size
            byte[] chunk = new byte[12 + data.Count];
            chunk[0] = (byte)(data.Count & 0xFF);
            chunk[1] = (byte)((data.Count >> 8) & 0xFF);
            lock (m_dmaWriteIndex)
            {
                m_dmaWriteIndex.TryGetValue(channel, out byte index);
                if (data.Count > 0) index++;
                m_dmaWriteIndex[channel] = index;
                chunk[2] = index;
            }
            chunk[3] = 0;
            data.CopyTo(chunk, 12);
            return chunk;
        }

        private static FramBank BankOfDevice(int device)
        {
            switch (device)
            {
                case 2: return FramBank.Eload;
                case 3: return FramBank.Coil;
                default: return FramBank.BaseBoard;
            }
        }

        private void HandleFram(byte[] p)
        {
            if (p.Length < 7) return;
            byte sub = p[1];
            if (sub == 0x02 && p.Length >= 8)
            {
                // 03 02 device slave rw len addrHi addrLo [data | readLenLo [readLenHi]]
                FramBank bank = BankOfDevice(p[2]);
                int address = (p[6] << 8) | p[7];
                if (p[4] == 0x01)
                {
                    int length = p.Length >= 10 ? (p[8] | (p[9] << 8)) : (p.Length >= 9 ? p[8] : 0);
                    m_pendingRead = Slice(m_fram[bank], address, length);
                }
                else
                    Write(bank, address, p, 8, p.Length - 8);
                return;
            }
            if (sub == 0x06 && p[2] == 0x01 && p.Length >= 9)
            {
                // coil read: 03 06 01 AE 02 addrLo addrHi lenLo lenHi
                int address = p[5] | (p[6] << 8);
                int length = p[7] | (p[8] << 8);
                m_pendingRead = Slice(m_fram[FramBank.Coil], address, length);
                return;
            }
            // write: 03 board 00 slave len addrHi addrLo data (len = data + 2)
            FramBank target = sub == 0x05 ? FramBank.Eload : sub == 0x06 ? FramBank.Coil : FramBank.BaseBoard;
            int start = (p[5] << 8) | p[6];
            int count = Math.Min(p[4] - 2, p.Length - 7);
            Write(target, start, p, 7, count);
        }

        private void Write(FramBank bank, int address, byte[] source, int offset, int count)
        {
            if (count <= 0 || address >= FramSize) return;
            count = Math.Min(count, FramSize - address);
            Buffer.BlockCopy(source, offset, m_fram[bank], address, count);
        }

        private void HandleControl(byte[] p)
        {
            int key = p[0] | ((p.Length > 1 ? p[1] : 0) << 8) | ((p.Length > 2 ? p[2] : 0) << 16);
            ControlRegisters[key] = p;
            // 01 04 00 section testId 00 subLo subHi: start test case (TPT V2.0.1)
            if (p[0] == 0x01 && p.Length >= 8 && p[1] == 0x04 && p[2] == 0x00)
                StartTest(p[4], p[6] | (p[7] << 8));
            // 04 00 00 00 02 08 00 mode: short fixture; its version is read back through 8D 15
            if (p[0] == 0x04)
                m_pendingRead = BitConverter.GetBytes(ShortFixtureVersion);
        }

        private void StartTest(int testCase, int subTestCase)
        {
            TestStatus = 1;
            TestCaseNo = testCase;
            SubTestCaseNo = subTestCase;
        }

        /// <summary>Marks the running test as ended (TestStatus.Test_End).</summary>
        public void EndTest()
        {
            lock (m_lock) TestStatus = 4;
        }

        private byte[] HandleNamed(byte[] p)
        {
            if (p.Length < 3) return new byte[] { Ack };
            TesterCommand command = (TesterCommand)(p[1] | (p[2] << 8));
            byte[] args = Slice(p, 3, p.Length - 3);
            Registers[command] = args;
            string name = command.ToString();
            if (name.StartsWith("StartTestCase", StringComparison.OrdinalIgnoreCase) || name.StartsWith("startTestCase", StringComparison.Ordinal))
                StartTest(args.Length >= 4 ? BitConverter.ToInt32(args, 0) : 0, 0);
            switch (command)
            {
                case TesterCommand.ReadControllerVersion: return Encoding.UTF8.GetBytes(FirmwareVersion);
                case TesterCommand.GetControllerSerialNo: return Encoding.UTF8.GetBytes(SerialNumber);
                case TesterCommand.ReadEloadVersion: return Encoding.UTF8.GetBytes(EloadVersion);
                case TesterCommand.InitiateSSBLVersion: return Encoding.UTF8.GetBytes(SSBLVersion);
                case TesterCommand.GeneralGETAPI: return new byte[] { FirmwareMode };
                case TesterCommand.readShortFixtureFWVersionToSW: return BitConverter.GetBytes(ShortFixtureVersion);
                case TesterCommand.ReadSignalStrengthValue:
                case TesterCommand.ReadInstantSignalStrengthValue: return BitConverter.GetBytes(SignalStrength);
                case TesterCommand.ReadReceivedPowervalue: return BitConverter.GetBytes(ReceivedPower);
                case TesterCommand.GetCurrentTempValues:
                    {
                        List<byte> reply = new List<byte>(BitConverter.GetBytes((ushort)Temperatures.Length));
                        foreach (float t in Temperatures) reply.AddRange(BitConverter.GetBytes(t));
                        return reply.ToArray();
                    }
                case TesterCommand.ReadLSADCregisters:
                    {
                        // argument: count (2 bytes) + channel numbers (4 bytes each); reply: count + (channel, value)
                        int count = args.Length >= 2 ? BitConverter.ToUInt16(args, 0) : 0;
                        List<byte> reply = new List<byte>(BitConverter.GetBytes((ushort)count));
                        for (int i = 0; i < count && 2 + i * 4 + 4 <= args.Length; i++)
                        {
                            int channel = BitConverter.ToInt32(args, 2 + i * 4);
                            LsAdcValues.TryGetValue(channel, out double value);
                            reply.AddRange(BitConverter.GetBytes(channel));
                            reply.AddRange(BitConverter.GetBytes(value));
                        }
                        return reply.ToArray();
                    }
                case TesterCommand.GetTestStatus:
                    {
                        List<byte> reply = new List<byte> { TestStatus, 0, 0, 0 };
                        reply.AddRange(BitConverter.GetBytes(TestCaseNo));
                        reply.AddRange(BitConverter.GetBytes(SubTestCaseNo));
                        reply.AddRange(BitConverter.GetBytes(0));
                        return reply.ToArray();
                    }
                case TesterCommand.ClearPrevTestCase:
                case TesterCommand.ClearPrevTestCase_15W:
                    TestStatus = 0;
                    return new byte[] { Ack };
                default:
                    return new byte[] { Ack };
            }
        }

        private static byte[] Slice(byte[] source, int offset, int length)
        {
            byte[] result = new byte[Math.Max(0, length)];
            if (offset < 0 || offset >= source.Length) return result;
            Buffer.BlockCopy(source, offset, result, 0, Math.Min(length, source.Length - offset));
            return result;
        }

        private static byte[] PadTo(byte[] data, int length)
        {
            if (data.Length >= length) return data;
            byte[] padded = new byte[length];
            Buffer.BlockCopy(data, 0, padded, 0, data.Length);
            return padded;
        }
    }
}
