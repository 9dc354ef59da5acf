using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WelriNo
{
    /// <summary>
    /// The tester link: one TCP connection to the tester controller. Every request is a frame of a
    /// 4-byte little-endian length and the payload; every request gets one reply frame of the same
    /// form. A write is acknowledged with the single byte 0x01, a read is answered with its bytes.
    /// The address and port come from the setting BRIVATRA_TESTER_ADDRESS ("host" or "host:port")
    /// and BRIVATRA_TESTER_PORT (environment); when the setting is present it is used for every
    /// connection. Creating the object opens nothing; InitilizePort opens the connection.
    /// </summary>
    public class BrivatraEthernetLink : IDisposable
    {
        /// <summary>Environment setting with the tester address ("host" or "host:port").</summary>
        public const string AddressSetting = "BRIVATRA_TESTER_ADDRESS";
        /// <summary>Environment setting with the tester port.</summary>
        public const string PortSetting = "BRIVATRA_TESTER_PORT";
        public const int DefaultPort = 5002;
        public const byte WriteAck = 0x01;

        /// <summary>Address chosen by the UI or by UpdateBRIVATRAControllerConfig.</summary>
        public static string m_ipAddress = "127.0.0.1";
        public static int m_port = DefaultPort;

        public bool m_DebugRead = false;
        public bool m_DebugWrite = false;
        public bool m_DebugRead_Lsadc = false;
        public bool m_DebugRead_QIPkts = false;
        public int iWritetimeDelay = 5;
        public int iReadtimeDelay = 10;
        /// <summary>Size of one DMA chunk read from the controller (12 header bytes + data).</summary>
        public int m_databuffersize = 1024;
        public bool unexpectedError = false;
        public bool IsForcestopeventcalled = false;
        public int iConnectTimeout_mS = 2000;
        public int iReplyTimeout_mS = 5000;

        private TcpClient m_client;
        private NetworkStream m_stream;
        private readonly object m_lock = new object();

        public bool IsConnected
        {
            get { lock (m_lock) { return m_client != null && m_client.Connected; } }
        }

        /// <summary>The address the next InitilizePort connects to: the setting first, else m_ipAddress.</summary>
        public static void GetTargetAddress(out string host, out int port)
        {
            host = m_ipAddress;
            port = m_port;
            string setting = Environment.GetEnvironmentVariable(AddressSetting);
            if (!string.IsNullOrWhiteSpace(setting))
            {
                setting = setting.Trim();
                int colon = setting.LastIndexOf(':');
                if (colon > 0 && int.TryParse(setting.Substring(colon + 1), out int settingPort))
                {
                    host = setting.Substring(0, colon);
                    port = settingPort;
                }
                else
                    host = setting;
            }
            string portSetting = Environment.GetEnvironmentVariable(PortSetting);
            if (!string.IsNullOrWhiteSpace(portSetting) && int.TryParse(portSetting.Trim(), out int envPort))
                port = envPort;
        }

        /// <summary>The host of the address setting where it is set, else the given address.</summary>
        public static string SettingHostOr(string address)
        {
            if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(AddressSetting)))
                return address;
            GetTargetAddress(out string host, out int port);
            return host;
        }

        /// <summary>Opens the connection to the tester; true when connected.</summary>
        public bool InitilizePort()
        {
            lock (m_lock)
            {
                CloseConnection();
                GetTargetAddress(out string host, out int port);
                try
                {
                    TcpClient client = new TcpClient();
                    IAsyncResult connect = client.BeginConnect(host, port, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(iConnectTimeout_mS) || !client.Connected)
                    {
                        client.Close();
                        Trace.WriteLine("EthernetEngine : InitilizePort() : no answer from " + host + ":" + port);
                        unexpectedError = true;
                        EthernetEngine.RaiseConnectionChanged(false);
                        return false;
                    }
                    client.EndConnect(connect);
                    client.NoDelay = true;
                    m_client = client;
                    m_stream = client.GetStream();
                    m_stream.ReadTimeout = iReplyTimeout_mS;
                    m_stream.WriteTimeout = iReplyTimeout_mS;
                    unexpectedError = false;
                    IsForcestopeventcalled = false;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("EthernetEngine : InitilizePort() : " + host + ":" + port + " : " + ex.Message);
                    CloseConnection();
                    unexpectedError = true;
                    EthernetEngine.RaiseConnectionChanged(false);
                    return false;
                }
            }
            EthernetEngine.RaiseConnectionChanged(true);
            return true;
        }

        /// <summary>Closes the connection; the object stays usable for the next InitilizePort.</summary>
        public void Dispose()
        {
            bool wasOpen;
            lock (m_lock)
            {
                wasOpen = m_client != null;
                CloseConnection();
            }
            if (wasOpen)
                EthernetEngine.RaiseConnectionChanged(false);
        }

        private void CloseConnection()
        {
            try { m_stream?.Close(); } catch { }
            try { m_client?.Close(); } catch { }
            m_stream = null;
            m_client = null;
        }

        /// <summary>Sends one request frame and returns the reply frame's payload, or null on failure.</summary>
        public byte[] Transact(byte[] request, string apiName, bool isRead)
        {
            if (request == null) return null;
            lock (m_lock)
            {
                if (m_stream == null)
                {
                    if (m_DebugWrite || m_DebugRead)
                        Trace.WriteLine("EthernetEngine : " + apiName + " : port not open");
                    return null;
                }
                try
                {
                    byte[] frame = new byte[request.Length + 4];
                    BitConverter.GetBytes(request.Length).CopyTo(frame, 0);
                    Buffer.BlockCopy(request, 0, frame, 4, request.Length);
                    if (m_DebugWrite)
                        Trace.WriteLine("EthernetEngine W " + apiName + " : " + BitConverter.ToString(request));
                    m_stream.Write(frame, 0, frame.Length);
                    m_stream.Flush();

                    int delay = isRead ? iReadtimeDelay : iWritetimeDelay;
                    if (delay > 0) Thread.Sleep(delay);

                    byte[] lengthBytes = ReadExactly(4);
                    int length = BitConverter.ToInt32(lengthBytes, 0);
                    if (length < 0 || length > 16 * 1024 * 1024)
                        throw new IOException("bad reply length " + length);
                    byte[] reply = ReadExactly(length);
                    if (m_DebugRead && isRead)
                        Trace.WriteLine("EthernetEngine R " + apiName + " : " + BitConverter.ToString(reply, 0, Math.Min(reply.Length, 64)));
                    return reply;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("EthernetEngine : " + apiName + " : " + ex.Message);
                    unexpectedError = true;
                    CloseConnection();
                    EthernetEngine.RaiseConnectionChanged(false);
                    return null;
                }
            }
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = m_stream.Read(buffer, offset, count - offset);
                if (read <= 0) throw new IOException("connection closed by the tester");
                offset += read;
            }
            return buffer;
        }
    }

    /// <summary>
    /// Register access to the tester controller over the Ethernet link (BrivatraEthernetLink).
    /// </summary>
    public class EthernetEngine
    {
        /// <summary>Group byte of the direct read requests (CD 03 FRAM, CD 0A read-back).</summary>
        public const byte ReadGroup = 0xCD;
        /// <summary>Read request of one DMA chunk: CD 0D channel.</summary>
        public const byte DmaChunkRead = 0x0D;
        /// <summary>Group byte of a named command: EC opcodeLo opcodeHi arguments...</summary>
        public const byte NamedCommandGroup = 0xEC;

        private static EthernetEngine m_EthernetEngine = null;
        private static readonly object m_InstanceLock = new object();

        /// <summary>Controller firmware version, as read by ReadControllerVersion.</summary>
        public static string FwVersion = "";
        /// <summary>Eload firmware version of the board.</summary>
        public static double eloadInBoard = 0;
        public static bool mDebugSSvalue = false;
        public static int m_ControllerIndex = 0;
        public static BrivatraEthernetLink EthernetCommunication = new BrivatraEthernetLink();

        /// <summary>Raised with true when the link opens and false when it closes or fails.</summary>
        public static event Action<bool> ConnectionChanged;

        internal static void RaiseConnectionChanged(bool connected)
        {
            try { ConnectionChanged?.Invoke(connected); }
            catch (Exception ex) { Trace.WriteLine("EthernetEngine : ConnectionChanged : " + ex.Message); }
        }

        private EthernetEngine()
        {
        }

        /// <summary>The engine; opens no connection (InitilizePort does).</summary>
        public static EthernetEngine GetEthernetEngine(bool isNewObjReq = false)
        {
            lock (m_InstanceLock)
            {
                if (m_EthernetEngine == null || isNewObjReq)
                    m_EthernetEngine = new EthernetEngine();
                return m_EthernetEngine;
            }
        }

        /// <summary>Sets the controller address used by the next InitilizePort.</summary>
        public static void UpdateBRIVATRAControllerConfig(int controllerIndex, string ipAddress)
        {
            m_ControllerIndex = controllerIndex;
            if (!string.IsNullOrWhiteSpace(ipAddress))
                BrivatraEthernetLink.m_ipAddress = ipAddress.Trim();
        }

        /// <summary>Writes a register payload; true when the controller acknowledged it.</summary>
        public bool WriteReg(byte[] data, string apiName)
        {
            byte[] reply = EthernetCommunication.Transact(data, apiName, false);
            return reply != null && reply.Length > 0 && reply[0] == BrivatraEthernetLink.WriteAck;
        }

        /// <summary>Sends the read request in data; on success data is replaced with the reply.</summary>
        public bool ReadReg(ref byte[] data, string apiName)
        {
            byte[] reply = EthernetCommunication.Transact(data, apiName, true);
            if (reply == null)
                return false;
            data = reply;
            return true;
        }

        /// <summary>Reads one DMA chunk of the channel: 2-byte LE count, 10 header bytes, data.</summary>
        public bool ReadDMAChunk(DMAList channel, ref byte[] chunk, string apiName)
        {
            byte[] data = new byte[] { ReadGroup, DmaChunkRead, (byte)channel,
                (byte)(EthernetCommunication.m_databuffersize & 0xFF), (byte)((EthernetCommunication.m_databuffersize >> 8) & 0xFF),
                (byte)((EthernetCommunication.m_databuffersize >> 16) & 0xFF) };
            if (!ReadReg(ref data, apiName))
                return false;
            if (data.Length < EthernetCommunication.m_databuffersize)
                Array.Resize(ref data, EthernetCommunication.m_databuffersize);
            chunk = data;
            return true;
        }

        /// <summary>A named command with no byte encoding of its own: EC opcode arguments.</summary>
        public static byte[] BuildNamedCommand(TesterCommand command, params object[] args)
        {
            List<byte> payload = new List<byte> { NamedCommandGroup, (byte)((int)command & 0xFF), (byte)(((int)command >> 8) & 0xFF) };
            if (args != null)
                foreach (object arg in args)
                    AppendArgument(payload, arg);
            return payload.ToArray();
        }

        /// <summary>Sends a named command; true when acknowledged.</summary>
        public bool SendCommand(TesterCommand command, params object[] args)
        {
            return WriteReg(BuildNamedCommand(command, args), command.ToString());
        }

        /// <summary>Sends a named query; the reply bytes, or null when there is none.</summary>
        public byte[] QueryCommand(TesterCommand command, params object[] args)
        {
            byte[] data = BuildNamedCommand(command, args);
            return ReadReg(ref data, command.ToString()) ? data : null;
        }

        /// <summary>Arguments go out little-endian: bool/byte 1 byte, enums and int 4, long 8,
        /// float 4, double 8, text and lists as a 2-byte count then the items.</summary>
        private static void AppendArgument(List<byte> payload, object arg)
        {
            switch (arg)
            {
                case null: payload.Add(0); payload.Add(0); break;
                case bool b: payload.Add(b ? (byte)1 : (byte)0); break;
                case byte b: payload.Add(b); break;
                case sbyte sb: payload.Add((byte)sb); break;
                case Enum e: payload.AddRange(BitConverter.GetBytes(Convert.ToInt32(e))); break;
                case short s: payload.AddRange(BitConverter.GetBytes(s)); break;
                case ushort us: payload.AddRange(BitConverter.GetBytes(us)); break;
                case int i: payload.AddRange(BitConverter.GetBytes(i)); break;
                case uint ui: payload.AddRange(BitConverter.GetBytes(ui)); break;
                case long l: payload.AddRange(BitConverter.GetBytes(l)); break;
                case ulong ul: payload.AddRange(BitConverter.GetBytes(ul)); break;
                case float f: payload.AddRange(BitConverter.GetBytes(f)); break;
                case double d: payload.AddRange(BitConverter.GetBytes(d)); break;
                case decimal m: payload.AddRange(BitConverter.GetBytes((double)m)); break;
                case string str:
                    byte[] text = Encoding.UTF8.GetBytes(str);
                    payload.AddRange(BitConverter.GetBytes((ushort)text.Length));
                    payload.AddRange(text);
                    break;
                case byte[] bytes:
                    payload.AddRange(BitConverter.GetBytes((ushort)bytes.Length));
                    payload.AddRange(bytes);
                    break;
                case IEnumerable list:
                    List<object> items = new List<object>();
                    foreach (object item in list) items.Add(item);
                    payload.AddRange(BitConverter.GetBytes((ushort)items.Count));
                    foreach (object item in items) AppendArgument(payload, item);
                    break;
                default:
                    AppendArgument(payload, arg.ToString());
                    break;
            }
        }
    }
}
