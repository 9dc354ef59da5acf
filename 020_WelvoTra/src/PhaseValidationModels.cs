using System.Collections.Generic;
using AppFrameWork;

namespace WelvoTra
{
    /// <summary>
    /// One packet expected in a phase: its type and direction (Request = ASK from the PRx,
    /// Response = FSK from the PTx), the text shown when it is missing, the decoded fields it must
    /// carry (null: any), and whether the validation found it.
    /// </summary>
    public class PacketDataModel
    {
        public MsgType msgType;
        public MsgCategory msgCategory;
        public string PktDesc = "";
        public List<QIMsgElement> msgElements = null;
        public bool packetFnd = false;

        public PacketDataModel(MsgType msgType, MsgCategory msgCategory, string desc, List<QIMsgElement> msgElements = null)
        {
            this.msgType = msgType;
            this.msgCategory = msgCategory;
            PktDesc = desc;
            this.msgElements = msgElements;
        }
    }

    /// <summary>The packets expected in one phase at one operating frequency.</summary>
    public class CompletePhaseInfo
    {
        public Phase_Type PhaseType;
        public List<PacketDataModel> LstOfExpPkts = null;
        public OperatingFrequency FreqMode;

        public CompletePhaseInfo(Phase_Type phaseType, List<PacketDataModel> lstOfExpPkts, OperatingFrequency freqMode)
        {
            PhaseType = phaseType;
            LstOfExpPkts = lstOfExpPkts;
            FreqMode = freqMode;
        }
    }

    /// <summary>The expected packet sequence of the MPP phases; it starts empty.</summary>
    public class ExpectedPhaseInfo
    {
    }

    /// <summary>
    /// Reason field (MPP_ASKEndPowertransfer) of the End Power Transfer request that the expected
    /// negotiation sequence looks for. No decoder in the code base yields this field yet, so the
    /// values are only this code base's own numbering.
    /// </summary>
    public enum ASKEndPowertransfer
    {
        EndPowerTransfer = 0,
        FrequencySelects = 1
    }

    /// <summary>
    /// Requested-data field (MPP_ReqPTXData) of the PRx's GET request in the expected negotiation
    /// sequence. No decoder in the code base yields this field yet, so the values are only this
    /// code base's own numbering.
    /// </summary>
    public enum ReqPTXData
    {
        PhoneManufacturer = 0,
        PowerLossesAtMinAndMaxLoad = 1,
        PowerLossesAtMinAndMaxLoad2 = 2
    }
}
