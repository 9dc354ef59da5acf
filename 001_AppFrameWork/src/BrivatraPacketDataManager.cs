/*
 * Collects one run's decoded protocol messages, error messages, phase records and authentication
 * messages into separate lists, and offers filtered views over the main message list. The
 * constructor creates only the main message list. Each Add method for the other three lists
 * silently ignores a list that is still null, so ResetMessages must run before phases, errors or
 * authentication entries can be stored. The two UpdatePacketSorting overloads order messages or
 * packets by start tick and renumber them. The GetPowerDataDisplayText overloads turn power-field
 * values into display strings with units.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppFrameWork
{
    public class BrivatraPacketDataManager
    {
        /// <summary>
        /// Built fresh on each read by filtering the live list: null entries, assertion messages
        /// and uncategorised (None) messages are skipped, and Cast then requires each remaining
        /// entry to be a QIMsg. When the backing list is null the property yields null rather than
        /// an empty list.
        /// </summary>
        public List<QIMsg> QImsgList => m_iMsgList?.FindAll(x => x != null && x.msgCategory != MsgCategory.FW_Assertion && x.msgCategory != MsgCategory.None)?.Cast<QIMsg>().ToList();

        /// <summary>
        /// Keeps only FW_Assertion entries, so together with QImsgList every non-null, categorised
        /// message lands in exactly one of the two views; like QImsgList it yields null when the
        /// backing list is null.
        /// </summary>
        public List<AssersionMsg> FWAssersionList => m_iMsgList?.FindAll(x => x != null && x.msgCategory == MsgCategory.FW_Assertion && x.msgCategory != MsgCategory.None)?.Cast<AssersionMsg>().ToList();
        /// <summary>
        /// Hands out the live list itself, so callers that add or remove through it change what the
        /// manager holds. ResetMessages swaps in a new instance and leaves earlier references
        /// pointing at the old one.
        /// </summary>
        public List<iMsg> MsgList
        {
            get => m_iMsgList;
            private set => m_iMsgList = value;
        }
        /// <summary>
        /// Unlike MsgList this setter is public, so a caller can replace the error list outright,
        /// including with null, after which AddErrorMessage drops every message.
        /// </summary>
        public List<iMsg> ErrorMsgList
        {
            get => m_iErrorMsgList;
            set => m_iErrorMsgList = value;
        }
        public List<QIPhaseControl> QIPhaseList
        {
            get => m_qIPhaseList;
        }
        public List<AuthMsg> AuthenticationMsgs
        {
            get => m_authenticationMsg;
        }
        public int CertificateChainTotalBytes
        {
            get
            {
                return m_CertificateChainTotalBytes;
            }

            set
            {
                m_CertificateChainTotalBytes = value;
            }
        }
        /// <summary>
        /// Undecoded Packets Data Sets
        /// </summary>
        private List<iMsg> m_iMsgList = null;

        /// <summary>
        /// Null from construction until ResetMessages; the same holds for the phase and
        /// authentication lists below.
        /// </summary>
        private List<iMsg> m_iErrorMsgList = null;
        private List<QIPhaseControl> m_qIPhaseList = null;
        private List<AuthMsg> m_authenticationMsg = null;
        private List<MsgType> powerTransferMsgTypes = new List<MsgType>()
        {
            MsgType.Extended_Power_Transmitter_Extended_Capabilities,
            MsgType.Power_Loss_Accounting,
            MsgType.Extended_Control_Error,
            MsgType.MPLA_Losses,
            MsgType.FPDI,
            MsgType.MPLA_AC_DC_Current,
            MsgType.MPLA_Vin_Ppt,
            MsgType.MPLA_PFO_Offset,
            MsgType.Signal_Strength,
        };
        private int m_CertificateChainTotalBytes = 0;
        public bool IgnoreEloadpackets = false;
        public bool IgnoreAttachandDetach = false;
        public bool EnableOnlySSvaluepacket = false;
        public float MaxTemp = 0f;
        public float _AMbTemp = 0.0f;
        public float _Coiltemp = 0.0f;
        /// <summary>
        /// When true and the host runs in MPP_TPT mode, AddMessage writes a debug line for every
        /// message it stores.
        /// </summary>
        public bool m_LogBMCDecoded = false;


        public CoilType CoiltypeOfflinepacketupdate = CoilType.TPR_1A;

       
        /// <summary>
        /// Class Constructor
        /// </summary>
        public BrivatraPacketDataManager(AppModule Appmode)
        {
            // Only the main list is created here; the other three lists stay null, so
            // AddErrorMessage, AddPhase and AddAuthentication do nothing until ResetMessages is
            // called.
            m_iMsgList = new List<iMsg>();
        }

        /// <summary>
        /// Reset Message Lists
        /// </summary>
        public void ResetMessages()
        {
            // Replaces every list with a new empty instance rather than clearing it, so lists
            // previously read through the properties keep their old contents.
            m_iMsgList = new List<iMsg>();
            m_iErrorMsgList = new List<iMsg>();

            m_qIPhaseList = new List<QIPhaseControl>();
            m_authenticationMsg = new List<AuthMsg>();
        }
        /// <summary>
        /// Add message to Iterations Msg List
        /// </summary>
        /// <param name="msg"></param>
        public void AddMessage(iMsg msg)
        {
            // The logged count is taken before Add, so it equals the zero-based position the
            // message will get, e.g. "Message added:0 ..." for the first one. Any exception, such
            // as one raised while logging a null message, is caught and logged, and in that case
            // the message is not stored.
            try
            {
                if (m_iMsgList != null)
                {
                    if(FWAppObj.FWHost.AppMode == AppModule.MPP_TPT && m_LogBMCDecoded)
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("Message added:{0} {1} {2}", m_iMsgList.Count, msg.msgType, msg.MsgDesc));
                    m_iMsgList.Add(msg);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(exp));

            }
        }
        /// <summary>
        /// Add Error Message to Iteration Msg List
        /// </summary>
        /// <param name="msg"></param>
        public void AddErrorMessage(iMsg msg)
        {
            if (m_iErrorMsgList != null)
                m_iErrorMsgList.Add(msg);
        }
        /// <summary>
        /// Add messages to Iterations Msg List
        /// </summary>
        /// <param name="msgs"></param>
        public void AddMessage(List<iMsg> msgs)
        {
            // Not wrapped in a try like the single-message overload: a null msgs argument makes
            // AddRange throw to the caller.
            if (m_iMsgList != null)
                m_iMsgList.AddRange(msgs);
        }
        public void AddPhase(QIPhaseControl phase)
        {
            if (m_qIPhaseList != null)
                m_qIPhaseList.Add(phase);

        }
        public void AddPhase(List<QIPhaseControl> phase)
        {
            if (m_qIPhaseList != null)
                m_qIPhaseList.AddRange(phase);
        }

        public void AddAuthentication(AuthMsg Authmsg)
        {
            if (m_authenticationMsg != null)
                m_authenticationMsg.Add(Authmsg);
        }
        public void AddAuthentication(List<AuthMsg> Authmsgs)
        {
            if (m_authenticationMsg != null)
                m_authenticationMsg.AddRange(Authmsgs);
        }



        /// <summary>
        /// Returns a new list ordered by dStartTick, with equal ticks keeping their input order
        /// because OrderBy is stable. It rewrites iMsgInd on the message objects themselves, so the
        /// caller's objects are renumbered too. Assertions and all other messages are counted
        /// separately, each from 1: sorted [QI, FW, QI, FW] gets 1, 1, 2, 2. An empty input returns
        /// an empty list; a null input throws inside the try, is logged, and also gives an empty
        /// list.
        /// </summary>
        public List<iMsg> UpdatePacketSorting(List<iMsg> allmsgs)
        {
            List<iMsg> localMsg = new List<iMsg>();
            try
            {
                if (allmsgs.Count > 0)
                {

                    localMsg = (from x in allmsgs
                                orderby x.dStartTick
                                select x).ToList();

                    int Qimsgindex = 0;
                    int FWmsgindex = 0;

                    localMsg.ForEach(x =>
                    {
                        x.iMsgInd = (x.msgCategory == MsgCategory.FW_Assertion ? ++FWmsgindex : ++Qimsgindex);
                    });
                }
            }
            catch(Exception Execp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(Execp));
            }

            return localMsg;
        }
        /// <summary>
        /// Sorts packets by StartTick and numbers RowIndex consecutively, continuing from the
        /// real-time manager's m_lastQImsgIndex rather than from zero. Post-increment means the
        /// first packet takes that value itself, so with m_lastQImsgIndex = 40 three packets get
        /// 40, 41, 42. The stored index is read but not advanced here. Empty or null input gives an
        /// empty list, as in the other overload.
        /// </summary>
        public List<QIPktData> UpdatePacketSorting(List<QIPktData> pktlist)
        {
            List<QIPktData> localPktData = new List<QIPktData>();
            try
            {
                if (pktlist.Count > 0)
                {
                    localPktData = (from x in pktlist
                                    orderby x.StartTick
                                    select x).ToList();
                    int imsgindex = 0;
                    if (pktlist?.Count > 0)
                    {
                        imsgindex = FWAppObj.FWHost.RTDataManager.m_lastQImsgIndex;
                        localPktData.ForEach(x =>
                        {
                            x.RowIndex = imsgindex++;
                        });
                    }
                }
            }
            catch (Exception Execp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(Execp));
            }
            return localPktData;
        }
        /// <summary>
        /// To Get String from MPLATPTPowerFieldGUI Value
        /// </summary>
        /// <param name="msgEleName">MPLATPTPowerFieldGUI field</param>
        /// <param name="value">Value to  display as String</param>
        /// <returns>Returns String for MPLATPTPowerFieldGUI Value</returns>
        public string GetPowerDataDisplayText(MPLATPTPowerFieldGUI msgEleName, double value)
        {
            string displayText = String.Empty;
            try
            {
                switch (msgEleName)
                {
                    case MPLATPTPowerFieldGUI.PFM:
                    case MPLATPTPowerFieldGUI.PCIRCUIT:
                    case MPLATPTPowerFieldGUI.PCOIL:
                    case MPLATPTPowerFieldGUI.PINV:
                    case MPLATPTPowerFieldGUI.PPT:
                    case MPLATPTPowerFieldGUI.DPLoss:
                    case MPLATPTPowerFieldGUI.PPR:
                    case MPLATPTPowerFieldGUI.PRECT:
                    case MPLATPTPowerFieldGUI.PLNEG:
						displayText = String.Format("{0:0.###} W", value);
                        break;
                    case MPLATPTPowerFieldGUI.PFO:
                        // PFO arrives scaled by 1000 and is shown in watts as a sign marker plus
                        // magnitude: -2500 becomes "(-) 2.5 W", 1500 becomes "(+) 1.5 W", and 0
                        // gets no marker, just "0 W".
                        value = value / 1000;
                        if (value > 0)
                            displayText = "(+) ";
                        else if (value < 0)
                        {
                            displayText = "(-) ";
                            value *= -1;
                        }
                        displayText += String.Format("{0:0.###} W", value);
                        break;
                    case MPLATPTPowerFieldGUI.VIN:
                    case MPLATPTPowerFieldGUI.VRECT:
                        displayText = String.Format("{0:0.###} V", value);
                        break;
                    case MPLATPTPowerFieldGUI.IIN:
                    case MPLATPTPowerFieldGUI.IRECT:
                        displayText = String.Format("{0:0.###} A", value);
                        break;
                    case MPLATPTPowerFieldGUI.FREQUENCY:
                        displayText = String.Format("{0:0.###} kHz", value);
                        break;
                    case MPLATPTPowerFieldGUI.DUTY:
                    case MPLATPTPowerFieldGUI.EFFICIENCY:
                        displayText = String.Format("{0:0.###} %", value);
                        break;
                    case MPLATPTPowerFieldGUI.PHASE:
                        displayText = String.Format("{0:0.###} °", value);
                        break;
                    case MPLATPTPowerFieldGUI.XCE:
                    case MPLATPTPowerFieldGUI.CE:
                        // Same sign handling as PFO but with no scaling and no unit: -0.25 gives
                        // "(-) 0.25".
                        if (value > 0)
                            displayText = "(+) ";
                        else if (value < 0)
                        {
                            displayText = "(-) ";
                            value *= -1;
                        }
                        displayText += String.Format("{0:0.###}", value);
                        break;
                    case MPLATPTPowerFieldGUI.K:
                    case MPLATPTPowerFieldGUI.SSV:
                        displayText = String.Format("{0:0.###}", value);
                        break;
                    case MPLATPTPowerFieldGUI.CTX:
                        displayText = String.Format("{0:0.###} nF", value);
                        break;
                    case MPLATPTPowerFieldGUI.AUX:
                        // Unlike the other cases, AUX uses default formatting, so the value is not
                        // rounded to three decimals.
                        displayText = String.Format("{0}", value); ;
                        break;
                }
            }
            catch (Exception ep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ep));
            }
            return displayText;
        }
        /// <summary>
        /// To Get String from MPLATPTPowerFieldGUI Value For Fallback Power Controller Support
        /// </summary>
        /// <param name="msgEleName">MPLATPTPowerFieldGUI field</param>
        /// <param name="value">Value to  display as String</param>
        /// <returns>Returns String for MPLATPTPowerFieldGUI Value</returns>
        public string GetPowerDataDisplayText(MPLATPTPowerFieldGUI msgEleName, string value)
        {
            string displayText = String.Empty;
            try
            {
                switch (msgEleName)
                {
                    case MPLATPTPowerFieldGUI.FALLBACK:
                        displayText = value;
                        break;
                }
            }
            catch (Exception ep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ep));
            }
            return displayText;
        }
    }

}
