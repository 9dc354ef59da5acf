/*
 * Holds one assertion message as a plain data record that implements iMsg. It carries timing,
 * indexes, a category and description, raw packet bytes, error details, test and load settings,
 * and a list of decoded elements. The class has no behaviour of its own: every property reads and
 * writes a private field, and callers fill the public fields directly. The constructor gives every
 * member a starting value and turns the three lists from null into empty lists, so a new instance
 * can be appended to at once.
 */
using System.Collections.Generic;

namespace TeldeVio
{
    public class AssersionMsg : iMsg
    {
        #region Declarations
        /// <summary>
        /// Start and stop are each kept twice, as double times and as long tick counts. The two
        /// pairs are set independently, and nothing here keeps them in step.
        /// </summary>
        double startTime = 0;
        double stopTime = 0;
        long startTick = 0;
        long stopTick = 0;
        int globalpktindex = 0;
        string msgDesc = "";
        /// <summary>
        /// Unlike msgDesc, MsgInterruptDesc is a public field with no property around it.
        /// </summary>
        public string MsgInterruptDesc = "";
        int imsgind = 0;
        double _dStartheaderTime = 0;
        MsgCategory msgCat = MsgCategory.UNKNOWN;
        int _subtestCaseMsgInd = 0;
        #endregion
        #region Public_variables
        public Phase_Type phaseType = Phase_Type.Unknown;
        public MsgType msgType = MsgType.NONE;
        public Error ErrorType = Error.NONE;
        public string ErrorDesc = "";
        /// <summary>
        /// PktByteList, errordatabytes and iMsgElements are null by initializer. They only become
        /// empty lists in the constructor, which every new instance runs.
        /// </summary>
        public List<byte> PktByteList = null;
        public List<byte> errordatabytes = null;
        public TestStatus testStatus = TestStatus.NONE;
        public TestAction testAction = TestAction.NONE;
        public EloadMode eloadMode = EloadMode.Disable;
        public double EloadValue = 0;
        public double F_operatingFreq_KHz = 0;
        public SwitchState EloadSwitchState = SwitchState.OFF;
        /// <summary>
        /// iTestID, iSubTestID and iTestNo are three separate integers, all starting at 0; this
        /// class does not relate them to each other.
        /// </summary>
        public int iTestID = 0;
        public int iSubTestID = 0;
        public int iTestNo=0;
        public HW_PheripheralSet pheripheralSet = HW_PheripheralSet.NONE;
        public double RectVoltofSS = 0;
        /// <summary>
        /// Fault is a single raw byte, so it holds 0 to 255.
        /// </summary>
        public byte Fault = 0;
        public int OperatingTime = 0;
        public double R_Load = 0;
        public Auth_Pkt_Type AuthPktType = Auth_Pkt_Type.Null;
        public Auth_Status AuthStat = Auth_Status.Null;
        public List<QIMsgElement> iMsgElements = null;
        public double voltRegulationVal_mV = 0;

        #endregion
        #region Properties
        /// <summary>
        /// Each property below passes straight through to its field with no validation. Any value,
        /// including negative times or indexes, is stored as given.
        /// </summary>
        public double dStartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
            }
        }
        public double dStopTime
        {
            get
            {
                return stopTime;
            }
            set
            {
                stopTime = value;
            }
        }
        public long dStartTick
        {
            get
            {
                return startTick;
            }
            set
            {
                startTick = value;
            }
        }
        public long dStopTick
        {
            get
            {
                return stopTick;
            }
            set
            {
                stopTick = value;
            }
        }
        public int GlobalPktIndex
        {
            get
            {
                return globalpktindex;
            }
            set
            {
                globalpktindex = value;
            }
        }
        public string MsgDesc
        {
            get
            {
                return msgDesc;
            }
            set
            {
                msgDesc = value;
            }
        }
        public int iMsgInd
        {
            get
            {
                return imsgind;
            }
            set
            {
                imsgind = value;
            }
        }
        public double dStartheaderTime
        {
            get
            {
                return _dStartheaderTime;
            }
            set
            {
                _dStartheaderTime = value;
            }
        }
        public MsgCategory msgCategory
        {
            get
            {
                return msgCat;
            }
            set
            {
                msgCat = value;
            }
        }
        public int iSubtestmsgind
        {
            get
            {
                return _subtestCaseMsgInd;
            }
            set
            {
                _subtestCaseMsgInd = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Most assignments repeat the initializer values, while the three lists are created here.
        /// GlobalPktIndex and F_operatingFreq_KHz are not assigned and keep their initializer value
        /// of 0.
        /// </summary>
        public AssersionMsg()
        {
            startTime = 0;
            stopTime = 0;
            startTick = 0;
            imsgind = 0;
            stopTick = 0;
            msgDesc = "";
            MsgInterruptDesc = "";
            ErrorType = Error.NONE;
            ErrorDesc = "";
            PktByteList = new List<byte>();
            errordatabytes = new List<byte>();
            eloadMode = EloadMode.Disable;
            testStatus = TestStatus.NONE;
            testAction = TestAction.NONE;
            EloadValue = 0;
            msgType = MsgType.NONE;
            // Goes through the msgCategory property rather than the msgCat field; the effect is
            // the same, since the setter only stores the value.
            msgCategory = MsgCategory.UNKNOWN;
            EloadSwitchState = SwitchState.OFF;
            iTestID = 0;
            iSubTestID = 0;
            iTestNo = 0;
            pheripheralSet = HW_PheripheralSet.NONE;
            iMsgElements = new List<QIMsgElement>();
            _dStartheaderTime = 0;
            Fault = 0;
            OperatingTime = 0;
            _subtestCaseMsgInd = 0;
            R_Load = 0;
            RectVoltofSS = 0;
            AuthPktType = Auth_Pkt_Type.Null;
            AuthStat = Auth_Status.Null;
            phaseType = Phase_Type.Unknown;
            voltRegulationVal_mV = 0;

        }
        #endregion
    }
}
