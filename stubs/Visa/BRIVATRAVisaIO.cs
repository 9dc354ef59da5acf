// Stand-in for the VISA instrument I/O wrapper BRIVATRAVisaIO (the VISA library behind it, visa32/
// visa64, cannot be had here); it is not product code (project stubs/Visa, referenced by 010). It
// speaks SCPI over a raw TCP socket:
// "TCPIP[n]::host::port::SOCKET", or "TCPIP[n]::host[::name]::INSTR" on the usual SCPI port 5025.
// Other resources (USB, GPIB, serial) do not open. GetAllVISAInstruments lists the resources named in
// the setting BRIVATRA_VISA_RESOURCES (';' between them) that answer *IDN?. Status codes follow VISA:
// 0 is success, negative values are errors.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace AppFrameWork
{
    public class BRIVATRAVisaIO
    {
        public const string ResourcesSetting = "BRIVATRA_VISA_RESOURCES";
        const int VI_SUCCESS = 0;
        const int VI_ERROR_SYSTEM_ERROR = unchecked((int)0xBFFF0000);
        const int VI_ERROR_INV_OBJECT = unchecked((int)0xBFFF000E);
        const int VI_ERROR_RSRC_NFOUND = unchecked((int)0xBFFF0011);
        const int VI_ERROR_TMO = unchecked((int)0xBFFF0015);
        const int ScpiSocketPort = 5025;
        static int m_lastHandle = 0;

        TcpClient m_client = null;
        NetworkStream m_stream = null;
        int m_timeout = 2000;
        bool m_termination = true;

        /// <summary>Session of the resource manager; 0 when none is open.</summary>
        public int Sesssion { get; set; }
        /// <summary>Handle of the open instrument; 0 when none is open.</summary>
        public int VI { get; set; }

        public int Open(string resourceName, AccessMode mode, int timeout)
        {
            Close();
            string[] parts = (resourceName ?? "").Split(new[] { "::" }, StringSplitOptions.None);
            if (parts.Length < 3 || !parts[0].StartsWith("TCPIP", StringComparison.OrdinalIgnoreCase))
                return VI_ERROR_RSRC_NFOUND;
            int port = ScpiSocketPort;
            string last = parts[parts.Length - 1].ToUpperInvariant();
            if (last == "SOCKET" && !int.TryParse(parts[2], out port))
                return VI_ERROR_RSRC_NFOUND;
            try
            {
                m_client = new TcpClient();
                if (!m_client.ConnectAsync(parts[1], port).Wait(timeout))
                {
                    Close();
                    return VI_ERROR_TMO;
                }
                m_stream = m_client.GetStream();
                SetTimeOut(m_timeout);
            }
            catch (Exception)
            {
                Close();
                return VI_ERROR_RSRC_NFOUND;
            }
            Sesssion = 1;
            VI = System.Threading.Interlocked.Increment(ref m_lastHandle);
            return VI_SUCCESS;
        }

        public int Close()
        {
            if (m_client != null)
                m_client.Close();
            m_client = null;
            m_stream = null;
            VI = 0;
            Sesssion = 0;
            return VI_SUCCESS;
        }

        public int SetTimeOut(int timeout)
        {
            m_timeout = timeout;
            if (m_stream != null)
            {
                m_stream.ReadTimeout = timeout;
                m_stream.WriteTimeout = timeout;
            }
            return VI_SUCCESS;
        }

        /// <summary>With termination on, a read ends at '\n'; off, it ends when the timeout passes
        /// with no more data.</summary>
        public int SetTerminationEnabled(bool enable)
        {
            m_termination = enable;
            return VI_SUCCESS;
        }

        /// <summary>Sends the command; a command without a trailing '\n' gets one, as the end of the
        /// message on a socket.</summary>
        public int WriteString(string command)
        {
            if (m_stream == null) return VI_ERROR_INV_OBJECT;
            if (!command.EndsWith("\n")) command += "\n";
            byte[] bytes = Encoding.ASCII.GetBytes(command);
            try
            {
                m_stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                return VI_ERROR_SYSTEM_ERROR;
            }
            return VI_SUCCESS;
        }

        /// <summary>Reads one reply; the terminator is not part of the text. Empty on no reply.</summary>
        public string ReadString()
        {
            List<byte> reply = ReadEndOfLine();
            if (reply == null) return "";
            return Encoding.ASCII.GetString(reply.ToArray()).TrimEnd('\n', '\r');
        }

        public string QueryString(string command)
        {
            if (WriteString(command) != VI_SUCCESS) return "";
            return ReadString();
        }

        /// <summary>Reads raw bytes up to the terminator (when on) or until the timeout passes with no
        /// more data; null when no instrument is open.</summary>
        public List<byte> ReadEndOfLine()
        {
            if (m_stream == null) return null;
            List<byte> data = new List<byte>();
            byte[] buffer = new byte[4096];
            try
            {
                while (true)
                {
                    int count = m_stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0) break;
                    for (int i = 0; i < count; i++) data.Add(buffer[i]);
                    if (m_termination && buffer[count - 1] == (byte)'\n') break;
                }
            }
            catch (System.IO.IOException)
            {
                // Timeout: what arrived so far is the reply.
            }
            return data;
        }

        public void GetAllVISAInstruments(ref List<TestEquipmentInfo> equipments)
        {
            if (equipments == null) equipments = new List<TestEquipmentInfo>();
            string setting = Environment.GetEnvironmentVariable(ResourcesSetting) ?? "";
            foreach (string resource in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                BRIVATRAVisaIO probe = new BRIVATRAVisaIO();
                if (probe.Open(resource.Trim(), AccessMode.NO_LOCK, m_timeout) != VI_SUCCESS) continue;
                string idn = probe.QueryString("*IDN?");
                probe.Close();
                if (idn != "") equipments.Add(new TestEquipmentInfo(idn, resource.Trim()));
            }
        }
    }
}
