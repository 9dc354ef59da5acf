/*
 * Holds the settings of one packet as public fields: timing, repeat count, header, checksum mode
 * and value, phase, preamble count, payload bytes, and the retry and random-payload flags.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    public class QiPacket
    {
        public double Time;
        public int Repeat;
        public int Header;
        public CustomChucksumMode ChucksumMode = CustomChucksumMode.Default;
        public int packetInd;

        public Phase_Type Phase_Type ;
        public byte Chucksumvalue = 0;
        public byte PreambleCount = 0;
        public List<byte> payload = null;
        public bool IsRetryDisabled;
        public bool enableRandomPayload;
        public bool enableRandomReservedPayload;
        /// <summary>
        /// The constructor overrides the field initializers. PreambleCount becomes 11, Phase_Type
        /// becomes Ping_Phase, and payload becomes a new empty list instead of null. The byte
        /// parameters rep and hdr keep Repeat and Header between 0 and 255.
        /// </summary>
        public QiPacket(double time = 40, byte rep = 0, byte hdr = 0, byte Checksumvalue=0,bool enablerandomPayload=false, bool randomReservedPayload=false)
        {
            Time = time;
            Repeat = rep;
            Header = hdr;            
            ChucksumMode = CustomChucksumMode.Default;
            this.Phase_Type = Phase_Type.Ping_Phase;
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
