/*
 * Mirrors the packet phase model for the TPT case, with an extra ping phase list.
 * QiTptPacketInfoModel pairs each decoded setting enum with a display string, defaults its timings
 * to -1 and keeps payload fields as PtxPacketField entries. MPP_TPT_PacketInfoModel wraps several
 * controller groups with type and mode strings.
 */
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataResultsModel.Models
{
    public class QiTptControllerInfoModel
    {
        /// <summary>
        /// All six phase lists start empty, so callers can add rows without null checks.
        /// </summary>
        public QiTptControllerInfoModel()
        {
            PingPhase = new List<QiTptPacketInfoModel>();
            ConfigPhase = new List<QiTptPacketInfoModel>();
            PowerTxPhase = new List<QiTptPacketInfoModel>();
            NegotiationPhase = new List<QiTptPacketInfoModel>();
            CalibrationPhase = new List<QiTptPacketInfoModel>();
            RunTime = new List<QiTptPacketInfoModel>();
        }

        public List<QiTptPacketInfoModel> PingPhase;
        public List<QiTptPacketInfoModel> ConfigPhase;
        public List<QiTptPacketInfoModel> PowerTxPhase;
        public List<QiTptPacketInfoModel> NegotiationPhase;
        public List<QiTptPacketInfoModel> CalibrationPhase;
        public List<QiTptPacketInfoModel> RunTime;
    }

    public class QiTptPacketInfoModel
    {
        /// <summary>
        /// Overwrites the "" initializers of the display strings with "0: None", so each string
        /// names the same None value its decoded enum starts with. Timings start at -1.
        /// t_response_UI starts at 3 and preamable_Count_UI at 4, equal to Timer_tResponse_Def and
        /// Preamble_Default_Count.
        /// </summary>
        public QiTptPacketInfoModel()
        {
            
            packetCount = 0;
            preamable_Count_UI = 4;
            maskResponseTillCount = 0;
            depth = "0: None";
            DepthUserDefinedValue = 0;
            scopeTrigger = "0: None";
            polarity = "0: None";
            fskCycles = "0: None";
            runtimeConfig = "0: None";
            maskResponse = "0: None";
            parityInversion = new List<string>();
            checksum_Inversion = false;
            PrxPacketName = "";
            PacketHeader = 0;
            SelectedPacketsPayLoadList = new List<PtxPacketField>();
            PacketStrength = "";
            PacketPhase = "";
            IsRowSelected = false;
            PayLoad = "";
            Id = 0;
            repetmsgindex = 0;
            CorruptCheckSum = false;
            EachPacketTypeLength = 0;
            msgType = MsgType.Signal_Strength;
            Checksum_Value = 0;
            enableReservedBits = false;
            IsLoopingEnabled = false;
            insertPacketAfterRP_CE = false;
            loopingtIntervalTime = 0;
            StartOfPTphaseLoopPacket = "";
            disableRetry = false;

            T_Delay = -1;
            T_Next = -1;
            T_Negotiate = -1;
            t_response_UI = 3;
            T_Power_Max_Mode1 = -1;
            T_Power_Max_Mode2 = -1;
            T_Timeout = -1;
            T_Active = -1;
            T_Settle = -1;
            T_Power_Max = -1;
            sendOnlyOddPacket = false;
            sendOnlyevenPacket = false;
        }
        /// <summary>
        /// Each decoded enum below is paired with the display string after it. The constructor sets
        /// only the strings, so the enums keep these None initializers and keeping each pair in
        /// step is left to callers.
        /// </summary>
        public FSK_CYCLES CfgCycles_Decoded = FSK_CYCLES.None;
        public string fskCycles="";
        public SCOPE_TRIGGER CfgScope_Decoded = SCOPE_TRIGGER.None;
        public string scopeTrigger = "";
        public DEPTH_FIELD CfgDepth_Decoded = DEPTH_FIELD.None;
        public string depth="";
        public POLARITY CfgPolarity_Decoded = POLARITY.None;
        public string polarity="";
        public Runtime_Config CfgRuntimeConfig_Decoded = Runtime_Config.CfgNONE;
        public string runtimeConfig="";
        public Mask_Response CfgMaskResponse_Decoded = Mask_Response.MaskResNONE;
        public string maskResponse="";
        public int Timer_tResponse_Def = 3;
        public int Preamble_Default_Count = 4;
        /// <summary>
        /// Starts at -1 while the other two defaults are positive; the constructor changes none of
        /// these three.
        /// </summary>
        public int Mask_Res_Default_Count = -1;
        public ResponseType CfgResponse_Decoded = ResponseType.TEST_PACKET_RESPONSE_NONE;
        public int DepthUserDefinedValue;
        public List<string> parityInversion;
        public int preamable_Count_UI;
        public int packetCount;
        public int maskResponseTillCount;
        public bool checksum_Inversion;
        public string PacketStrength;
        public int PacketHeader;
        public string PrxPacketName;
        public string PacketPhase;
        public bool IsRowSelected;
        /// <summary>
        /// Not set by the constructor, so it starts at 0; the UI preamble count is kept in
        /// preamable_Count_UI.
        /// </summary>
        public double PreambleCount;
        public double T_Delay;
        public double T_Next;
        public double T_Negotiate;
        public int t_response_UI;
        public double T_Power_Max_Mode1;
        public double T_Power_Max_Mode2;
        public double T_Timeout;
        public double T_Power_Max;
        public double T_Settle;
        public double T_Active;
        public bool CorruptCheckSum;
        public string PayLoad;
        public int Id;
        public int repetmsgindex;
        public MsgType msgType;
        public int Checksum_Value;
        public int EachPacketTypeLength;
        public bool enableReservedBits;
        public List<PtxPacketField> SelectedPacketsPayLoadList;
        public bool IsLoopingEnabled;
        public bool insertPacketAfterRP_CE;
        public double loopingtIntervalTime;
        public string StartOfPTphaseLoopPacket;
        public bool disableRetry;
        public bool sendOnlyOddPacket;
        public bool sendOnlyevenPacket;

        /// <summary>
        /// Returns PacketStrength, or an empty string when it is null, so converting a packet to a
        /// string never yields null.
        /// </summary>
        public override string ToString()
        {
            return PacketStrength ?? "";
        }

    }


    /// <summary>
    /// Works like MPPPacketInfoModel, but over TPT controller groups and with an extra mode string;
    /// all three members start empty.
    /// </summary>
    public class MPP_TPT_PacketInfoModel
    {
        public MPP_TPT_PacketInfoModel()
        {
            data = new List<QiTptControllerInfoModel>();
            type = "";
            mode = "";
        }

        public List<QiTptControllerInfoModel> data;
        public string type;
        public string mode;
    }
}
