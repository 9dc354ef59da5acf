/*
 * Holds one decoded message as a plain data record that implements iMsg. It has the same timing,
 * index, category and description members as AssersionMsg, plus a checksum byte, a preamble count
 * and an IsTesterMsg flag. Properties only read and write private fields, and the public fields
 * can be set freely. The constructor creates the two byte lists and the element list, which start
 * as null, so each new instance has empty collections ready to fill.
 */
using System.Collections.Generic;

namespace TeldeVio
{
    public class QIMsg : iMsg
    {
        #region Declarations
        double startTime = 0;
        double stopTime = 0;
        long startTick = 0;
        long stopTick = 0;
        int globalpktindex = 0;
        string msgDesc = "";
        int imsgind = 0;
        double _dStartheaderTime = 0;
        MsgCategory msgCat=MsgCategory.UNKNOWN;
        /// <summary>
        /// The checksum is one byte, ranging from 0 to 255, and is exposed only through the
        /// Checksum property.
        /// </summary>
        byte _Checksum = 0;
        int _subtestCaseMsgInd=0;
        #endregion

        #region Public_variables
        public MsgType msgType = MsgType.NONE;
        public Phase_Type phaseType = Phase_Type.Unknown;
        public Error ErrorType = Error.NONE;
        public List<byte> PktByteList = null;
        public List<byte> errordatabytes = null;
        /// <summary>
        /// Defaults to false, both by initializer and again in the constructor.
        /// </summary>
        public bool IsTesterMsg = false;
        public string ErrorDesc = "";
        /// <summary>
        /// PreambleCount starts at 0 here, while QiPacket defaults its own PreambleCount to 11;
        /// nothing in this class copies one to the other.
        /// </summary>
        public int PreambleCount=0;
        public List<QIMsgElement> iMsgElements = null;
        #endregion

        #region Properties
        /// <summary>
        /// Each property stores and returns its field unchanged, with no range checks.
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
        public byte Checksum
        {
            get
            {
                return _Checksum;
            }
            set
            {
                _Checksum = value;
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
        #endregion

        #region Constructor
        /// <summary>
        /// Creates PktByteList, errordatabytes and iMsgElements as empty lists; the other
        /// assignments repeat the initializer values. GlobalPktIndex and PreambleCount are not
        /// assigned and keep their initializer value of 0.
        /// </summary>
        public QIMsg()
        {
            startTime = 0;
            stopTime = 0;
            imsgind = 0;
            startTick = 0;
            stopTick = 0;
            msgType = MsgType.NONE;
            // Goes through the msgCategory property instead of the msgCat field, which gives the
            // same result because the setter only stores the value.
            msgCategory = MsgCategory.UNKNOWN;
            PktByteList = new List<byte>();
            errordatabytes = new List<byte>();
            IsTesterMsg = false;
            msgDesc = "";
            ErrorType = Error.NONE;
            ErrorDesc = "";
            iMsgElements = new List<QIMsgElement>();
            _dStartheaderTime = 0;
            _Checksum = 0;
            _subtestCaseMsgInd = 0;
            phaseType = Phase_Type.Unknown;
        }
        #endregion
    }
}
