/*
 * Describes one packet entry within a phase: strength and phase labels, timing values in the T_
 * fields, preamble and packet counts, payload text with its selected field list, checksum options
 * and looping settings. Instances of this type fill the phase lists of QiControllerInfoModel. The
 * constructor zeroes each number, blanks each string and creates an empty field list, and it
 * leaves phasetype at its enum default.
 */
using System.Collections.Generic;

namespace MelreVan
{
    public class QiPacketInfoModel
    {
        public string PacketStrength;
        public string PacketPhase;
        public double T_Start;
        public double T_Interval;
        public bool IsRowSelected;

        /// Tpreamble
        public double PreambleCount;

        public double T_Silent;

        public double T_Recevied;

        public double T_Control;

        public double T_ResponseTimeOut;

        public double T_Received_Mode1;

        public double T_Received_Mode2;

        public double T_Charge;

        /// <summary>
        /// Kept next to Checksum_Value; both start cleared.
        /// </summary>
        public bool CorruptCheckSum;

        public double T_Wake;

        /// <summary>
        /// PacketCount and PreambleCount are doubles, even though they start at the whole number
        /// zero.
        /// </summary>
        public double PacketCount;
        public string PayLoad;
        public int Id;
        public int repetmsgindex;
        public int Checksum_Value;
        public int EachPacketTypeLength;
        /// <summary>
        /// Fields chosen for this packet's payload; the list starts empty and non-null.
        /// </summary>
        public List<QiPacketField> SelectedPacketsPayLoadList;
        public PhaseType phasetype;
        public bool IsLoopingEnabled;
        public bool insertPacketAfterRP_CE;
        public double loopingtIntervalTime;
        public string StartOfPTphaseLoopPacket;

        public QiPacketInfoModel()
        {
            PacketStrength = "";
            PacketPhase = "";
            T_Start = 0.0;
            T_Silent = 0.0;
            T_Interval = 0.0;
            T_Wake = 0.0;
            PreambleCount = 0;
            CorruptCheckSum = false;
            PacketCount = 0;
            PayLoad = "";
            Id = 0;
            T_Recevied = 0.0;
            T_Control = 0.0;
            T_ResponseTimeOut = 0.0;
            T_Received_Mode1 = 0.0;
            T_Received_Mode2 = 0.0;
            T_Charge = 0.0;
            repetmsgindex = 0;
            Checksum_Value = 0;
            EachPacketTypeLength = 0;
            SelectedPacketsPayLoadList = new List<QiPacketField>();
            IsLoopingEnabled = false;
            insertPacketAfterRP_CE = false;
            loopingtIntervalTime = 0.0;
            StartOfPTphaseLoopPacket = "";
        }
    }
}
