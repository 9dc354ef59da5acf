/*
 * Waits for the PT and PI capability responses, builds and compares a default capabilities record,
 * and translates between packet header bytes and message types for the MPP custom mode.
 * waitforexpectedMsginReadcap polls the stream server's received-message list until both responses
 * appear or a one-shot timer fires, and takes the spec version from the PI response.
 * UpdateMessageType maps a packet's descriptive text to an MPP message type and writes it into the
 * packet model. UpdateHeaderUsingMsgType goes back from message type to header byte, using isS_ADT
 * to pick the ReadCap variants whose header is the high byte. Both mapping methods pass the header
 * through unchanged when QIHelper's global custom mode is None or TPR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using TelroTra;
using QiDataModelTPR.Helpers;
using System.Timers;
using QiDataResultsModel.Models;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_MPP_TPR
    {
        /// <summary>
        /// This function is waiting for PI and PT in Readcap(0X81) Response 
        /// </summary>
        /// <param name="iInitTimeoutSecs"></param>
        /// <param name="iEstTimeSecs"></param>
        /// <param name="msg_PI"></param>
        /// <param name="msg_PT"></param>
        /// <param name="qISpecVersion"></param>
        /// <returns></returns>
        public bool waitforexpectedMsginReadcap(int iInitTimeoutSecs, int iEstTimeSecs, out QIMsg msg_PI, out QIMsg msg_PT, out QISpecVersion qISpecVersion)
        {
            // False on the early stop, on timeout and on error; true once both responses
            // arrive.
            bool isExpWait = false;
            // The out messages start as null, so an early stop, an exception or a timeout before
            // anything arrives leaves them null.
            msg_PI = null;
            msg_PT = null;

            QI_TesterCommCfg testerCommCfg = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // V_1_3 is the result unless a PI response is found whose revision decodes to exactly
            // 3.0.
            qISpecVersion = QISpecVersion.V_1_3;
            try
            {
                // A pending force-stop returns false before any waiting, with both messages null
                // and version V_1_3.
                if (CommonHelper.ForceStoptestCase)
                    return isExpWait;

                // Converts the second-based arguments into the millisecond interval the timer
                // expects.
                int iWaitFactor_ms = 1000;
                List<QIMsg> listOfMsgsRecvd = null;

                // A fixed pause of 20 × 100 ms, about 2 seconds, runs before the timer starts, so
                // the whole wait is roughly 2 s plus (iEstTimeSecs − iInitTimeoutSecs) s; with 10
                // and 4 the timer gets 6000 ms, giving about 8 s in all.
                for (int lp = 0; lp < 20; lp++) System.Threading.Thread.Sleep(100);
                int nState = 0;
                // System.Timers.Timer throws ArgumentException for an interval of zero or less, so
                // iEstTimeSecs not greater than iInitTimeoutSecs ends in the catch block and a
                // false result.
                System.Timers.Timer estimateTimer = new System.Timers.Timer((iEstTimeSecs - iInitTimeoutSecs) * iWaitFactor_ms);
                // With AutoReset off, the timer raises Elapsed once, giving a single deadline.
                estimateTimer.AutoReset = false;
                // The handler runs on a thread-pool thread and only flips the captured nState,
                // which the polling loop checks on each pass.
                estimateTimer.Elapsed += (object s, System.Timers.ElapsedEventArgs args) =>
                {
                    nState = 1;
                };

                // Started after the fixed pause, so the interval covers only the polling phase.
                estimateTimer.Start();

                // Leaves either when both PT and PI are in the received list or when the timer
                // fires. Only the first path sets the return value to true.
                while (nState == 0) // Wait till Cap Response is received or Timeout 
                {
                    // Ten 10 ms sleeps put about 100 ms between polls.
                    for (int lp = 0; lp < 10; lp++)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    // The list is read afresh on each pass, because messages are added to it
                    // outside this method while the loop runs.
                    listOfMsgsRecvd = testerCommCfg.m_StrmSrv.QiMsgList;
                    // Find returns the first matching message or null, so if several PT or PI
                    // responses were received, the earliest in the list is used.
                    msg_PT = listOfMsgsRecvd.Find(x => x.msgType == MsgType.MSGCustMpp_Readcap_PT);
                    msg_PI = listOfMsgsRecvd.Find(x => x.msgType == MsgType.MSGCustMpp_Readcap_PI);
                    // Both responses are required. On timeout the method returns false, but the
                    // out parameters keep whatever the last poll found, so one of them may be
                    // non-null.
                    if (msg_PT != null && msg_PI != null)
                    {
                        // An exact double comparison: only a decoded revision of 3.0 switches the
                        // reported version to v1_4.
                        if (msg_PI.iMsgElements.GetMsgElement(MsgDecodedEnum.Parameter_Revision_Version).DecodedVal == 3.0)
                            qISpecVersion = QISpecVersion.v1_4;
                        isExpWait = true;
                        // Leaves the loop at once; the timer path never sets the result to true.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from polling or decoding gives false after it is written to the
                // debug log.
                isExpWait = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CommonError, "HelperMethod -> waitforexpectedMsginReadcap()" + e);
            }

            return isExpWait;
        }

        /// <summary>
        /// This method is used to create the object for  default getCaps value. 
        /// </summary>
        /// <returns></returns>
        public GetCapabilitiesModel GetDefaultgetCapsValue()
        {
            // Each call builds a new object with fixed values, so callers can change it without
            // affecting later defaults.
            GetCapabilitiesModel defaultgetCapsObj = new GetCapabilitiesModel();
            defaultgetCapsObj.bsutName = "Sample";
            defaultgetCapsObj.MajorVersion = 1;

            // The minor version depends on the global app mode: 3 in NON_POWERANDENGINE mode and 2
            // otherwise, so the default reads as version 1.3 or 1.2.
            if (QIHelper.QIAppmode == QIAppMode.NON_POWERANDENGINE)
                defaultgetCapsObj.MinorVersion = 3;
            else
                defaultgetCapsObj.MinorVersion = 2;

            // The manufacturer code is kept as the text "0x0000", so Compare_GetCaps_DefaultValues
            // compares it as a string value, not as a number.
            defaultgetCapsObj.ManufacturerCode = "0x0000";
            // Guaranteed and potential power both default to 5.0 and are later compared as exact
            // doubles.
            defaultgetCapsObj.GuaranteedPower = 5.0;
            defaultgetCapsObj.PotentialPower = 5.0;
            defaultgetCapsObj.Wpid = false;
            defaultgetCapsObj.AI = false;
            defaultgetCapsObj.OB = false;
            defaultgetCapsObj.DupSupport = false;
            defaultgetCapsObj.NRS = false;
            defaultgetCapsObj.BufferSize = 0;
            return defaultgetCapsObj;
        }

        /// <summary>
        /// This method is used to compare the is device GetCaps and current device GetCaps Default values
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public bool Compare_GetCaps_DefaultValues(GetCapabilitiesModel obj1, GetCapabilitiesModel obj2)
        {
            // Returns false when either argument is null, including when both are null.
            bool isEqual = false;
            if (obj1 != null && obj2 != null)
            {
                // Starts as equal and clears the flag on any mismatch. Every check runs even after
                // a mismatch, and only these twelve fields decide the result.
                isEqual = true;

                if (obj1.AI != obj2.AI)
                    isEqual = false;

                if (obj1.DupSupport != obj2.DupSupport)
                    isEqual = false;

                if (obj1.ManufacturerCode != obj2.ManufacturerCode)
                    isEqual = false;

                // Exact floating-point comparison: 5.0 against 4.9999 counts as a mismatch.
                if (obj1.GuaranteedPower != obj2.GuaranteedPower)
                    isEqual = false;

                if (obj1.MajorVersion != obj2.MajorVersion)
                    isEqual = false;

                if (obj1.NRS != obj2.NRS)
                    isEqual = false;

                if (obj1.MinorVersion != obj2.MinorVersion)
                    isEqual = false;

                if (obj1.bsutName != obj2.bsutName)
                    isEqual = false;

                if (obj1.BufferSize != obj2.BufferSize)
                    isEqual = false;

                if (obj1.OB != obj2.OB)
                    isEqual = false;

                if (obj1.PotentialPower != obj2.PotentialPower)
                    isEqual = false;

                if (obj1.Wpid != obj2.Wpid)
                    isEqual = false;
            }
            return isEqual;
        }

        /// <summary>
        /// Returns the message type only on the pass-through paths. When an MPP-specific type is
        /// matched, that type is written only into qiPacketInfoModel.msgType and the return value
        /// stays default(MsgType). In a mode that is neither None, TPR nor MPP, nothing is written
        /// and default is returned.
        /// </summary>
        public MsgType UpdateMessageType(QiPacketInfoModel qiPacketInfoModel, byte iheader)
        {
            MsgType messageType = default(MsgType);
            // In None or TPR mode, the header byte is cast straight to MsgType, stored in the
            // model and returned.
            if (QIHelper.CustomVer == CustomModeVersion.None || QIHelper.CustomVer == CustomModeVersion.TPR)
            {
                qiPacketInfoModel.msgType = (MsgType)iheader;
                messageType = (MsgType)iheader;
            }
            else if (QIHelper.IsMPPCustomMode())
            {
                // Each test is a substring match on PacketStrength, and the first hit in this
                // chain wins. A text holding both "0x81" and "0x28" becomes ReadCap_Req, so
                // reordering the branches changes the results.
                if (qiPacketInfoModel.PacketStrength.Contains("0x81"))// ReadCap(81)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req;
                }
                else if(qiPacketInfoModel.PacketStrength.Contains("0x28"))// 0x28(Get PLUS)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Get_PLUS;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x84"))// 0x84(Control PDL Read)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Control_PDL_Read;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x86"))// 0x86(Control PDL Update)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Control_PDL_Update;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x19"))// 0x19 (Authenticate_1)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Authenticate_1;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x78"))// 0x78(Control_ID_PDL_read)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Control_ID_PDL_read_req;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x29"))// 0x29 (Auth Cert_1)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Auth_Cert_1;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x58"))// 0x58(Control_Profile_PDL_read)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Control_Profile_PDL_read;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x18"))// 0x18
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Req_18;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x38"))// SECC_Req
                {
                    // Opcode 0x38 splits on the payload: a Selector field whose DefaultValue
                    // equals the exact text "FF" gives SECC_Req_FF, and anything else gives plain
                    // SECC_Req.
                    if (qiPacketInfoModel.SelectedPacketsPayLoadList.Find(x => x.FieldName.Equals("Selector") && x.DefaultValue.Equals("FF")) != null)
                    {
                        qiPacketInfoModel.msgType = MsgType.MSGCustMpp_SECC_Req_FF;
                    }
                    else
                    {
                        qiPacketInfoModel.msgType = MsgType.MSGCustMpp_SECC_Req;
                    }
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x26"))// ReadCap(26)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_26;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x27"))// ReadCap(27)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_27;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x36"))// ReadCap(36)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_36;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x37"))// ReadCap(37)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_37;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x46"))// ReadCap(46)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_46;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x47"))// ReadCap(47)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_47;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x56"))// ReadCap(56)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_56;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x57"))// ReadCap(57)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_57;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x66"))// ReadCap(66)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_66;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x67"))// ReadCap(67)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_67;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x76"))// ReadCap(76)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_76;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0x77"))// ReadCap(77)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_ReadCap_Req_77;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("Proprietary(0x1A)"))// Authenticate_2
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Authenticate_2;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("Proprietary(0x1B)"))// Authenticate_3
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Authenticate_3;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("Proprietary(0x2A)"))// Auth Cert2 
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Auth_Cert_2;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("Proprietary(0x2B)"))// Auth Cert3
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Auth_Cert_3;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("Proprietary(0x39)"))// Random_Gen_1 
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Random_Gen_1;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("Proprietary(0x49)"))// Random_Gen_2
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Random_Gen_2;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("Proprietary(0x59)"))// Random_Gen_3
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_Random_Gen_3;
                }
                else if (qiPacketInfoModel.PacketStrength.Contains("0xA8"))// 0xA8 (NewPower Request)
                {
                    qiPacketInfoModel.msgType = MsgType.MSGCustMpp_NewPowerRequest;
                }
                else
                {
                    // Text that matches no known code falls back to the raw header byte, which is
                    // both stored and returned, as in the pass-through mode.
                    qiPacketInfoModel.msgType = (MsgType)iheader;
                    messageType = (MsgType)iheader;
                }
            }
            return messageType;
        }
        
        /// <summary>
        /// Returns 0 when the mode is neither None, TPR nor MPP. Most MPP branches test the model's
        /// stored msgType, while the high-byte and fallback branches use the msgType parameter.
        /// </summary>
        public byte UpdateHeaderUsingMsgType(QiPacketInfoModel qiPacketInfoModel, MsgType msgType)
        {
            byte messageType = 0;
            if (QIHelper.CustomVer == CustomModeVersion.None || QIHelper.CustomVer == CustomModeVersion.TPR)
            {
                // The cast keeps only the low byte of the enum's numeric value in an unchecked
                // context.
                messageType = (byte)msgType;
            }
            else if (QIHelper.IsMPPCustomMode())
            {
                if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_ReadCap_Req)
                {
                    messageType = 0x81;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_Get_PLUS)
                {
                    messageType = 0x28;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_Control_PDL_Read)
                {
                    messageType = 0x84;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_Control_PDL_Update)
                {
                    messageType = 0x86;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_Authenticate_1)
                {
                    messageType = 0x19;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_Control_ID_PDL_read_req)
                {
                    messageType = 0x78;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_Auth_Cert_1)
                {
                    messageType = 0x29;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_Control_Profile_PDL_read || qiPacketInfoModel.msgType == MsgType.MSGCustMpp_Control_Profile_PDL_read_value)
                {
                    messageType = 0x58;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_NewPowerRequest)
                {
                    messageType = 0xA8;
                }
                else if (isS_ADT(qiPacketInfoModel.msgType) || qiPacketInfoModel.msgType == MsgType.MSGCustMpp_STA_Req || qiPacketInfoModel.msgType == MsgType.MSGCustMpp_SECC_Req)
                {
                    byte HighByte = (byte)((int)msgType >> 8);
                    messageType = HighByte;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MessageLibrary_Version)
                {
                    messageType = 0x13;
                }
                else if (qiPacketInfoModel.msgType == MsgType.AlignmentAssessment)
                {
                    messageType = 0x2C;
                }
                else if (qiPacketInfoModel.msgType == MsgType.Authentication_status)
                {
                    messageType = 0x2D;
                }
                else if (qiPacketInfoModel.msgType == MsgType.MSGCustMpp_Power_Mode_Transition)
                {
                    messageType = 0x96;
                }
                else if (qiPacketInfoModel.msgType == MsgType.ProprietaryHeader_23)
                {
                    messageType = 0x23;
                }
                else
                {
                    // Any other MPP type falls back to the low byte of the parameter's value.
                    messageType = (byte)msgType;
                }
            }

            return messageType;
        }
        /// <summary>
        /// True only for the twelve ReadCap_Req variants 26 through 77 that UpdateMessageType
        /// assigns. The 0x81 ReadCap_Req and every other type give false, which routes them away
        /// from the high-byte header rule.
        /// </summary>
        public bool isS_ADT(MsgType S_ADT)
        {
            switch (S_ADT)
            {
                case MsgType.MSGCustMpp_ReadCap_Req_26:
                case MsgType.MSGCustMpp_ReadCap_Req_27:
                case MsgType.MSGCustMpp_ReadCap_Req_36:
                case MsgType.MSGCustMpp_ReadCap_Req_37:
                case MsgType.MSGCustMpp_ReadCap_Req_46:
                case MsgType.MSGCustMpp_ReadCap_Req_47:
                case MsgType.MSGCustMpp_ReadCap_Req_56:
                case MsgType.MSGCustMpp_ReadCap_Req_57:
                case MsgType.MSGCustMpp_ReadCap_Req_66:
                case MsgType.MSGCustMpp_ReadCap_Req_67:
                case MsgType.MSGCustMpp_ReadCap_Req_76:
                case MsgType.MSGCustMpp_ReadCap_Req_77:
                    return true;
            }
            return false;
        }
    }
}
