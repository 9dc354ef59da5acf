/*
 * Describes one packet entry in a sequence: strength and phase labels, timing values in the T_
 * fields, preamble and packet counts, payload text with its selected field list, checksum settings
 * and looping options. It also holds a nested list of QiControllerInfoModel objects and a type
 * string, and apart from data and type its fields match QiPacketInfoModel. The constructor zeroes
 * each number, blanks each string and creates empty lists, so a new instance has no null
 * collections.
 */
using System.Collections.Generic;

namespace MelreVan
{
    public class MPPPacketInfoModel
    {
        /// <summary>
        /// Nested controller records, each of which groups packet entries into lists by phase.
        /// </summary>
        public List<QiControllerInfoModel> data;
        public string type;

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

        public bool CorruptCheckSum;

        public double T_Wake;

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
        /// <summary>
        /// Not set in the constructor, so it keeps the enum's default value.
        /// </summary>
        public PhaseType phasetype;
        public bool IsLoopingEnabled;
        public bool insertPacketAfterRP_CE;
        public double loopingtIntervalTime;
        public string StartOfPTphaseLoopPacket;

        public MPPPacketInfoModel()
        {
            data = new List<QiControllerInfoModel>();
            type = "";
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
