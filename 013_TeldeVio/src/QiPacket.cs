/*
 * Describes one packet to send: time, repeat, header, phase, checksum handling, preamble count,
 * payload and random-payload flags.
 */
using System.Collections.Generic;

namespace TeldeVio
{
    public class QiPacket
    {
        public double Time;
        public int Repeat;
        public int Header;
        public int packetInd;
        public Phase_Type Phase_Type;
        public bool IsRetryDisabled;
        public bool enableRandomPayload;
        public bool enableRandomReservedPayload;
        public CustomChucksumMode ChucksumMode = CustomChucksumMode.Default;
        public byte Chucksumvalue = 0;
        public byte PreambleCount = 0;
        public List<byte> payload = null;

        /// <summary>
        /// Phase is always set to Ping_Phase, checksum mode to Default and preamble count to 11,
        /// whatever the arguments. Repeat and header arrive as bytes, so they stay within 0 to 255
        /// here. With no arguments, Time is 40.
        /// </summary>
        public QiPacket(double time = 40, byte rep = 0, byte hdr = 0, byte Checksumvalue = 0,bool enablerandomPayload=false, bool randomReservedPayload=false)
        {
            Time = time;
            Repeat = rep;
            Header = hdr;
            ChucksumMode = CustomChucksumMode.Default;
            Phase_Type = Phase_Type.Ping_Phase;
            Chucksumvalue = Checksumvalue;
            packetInd = 0;
            PreambleCount = 11;
            payload = new List<byte>();
            IsRetryDisabled = false;
            enableRandomPayload = enablerandomPayload;
            enableRandomReservedPayload = randomReservedPayload;
        }
    }
}
