#region "USING"

using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel; 

#endregion

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {

        #region methods

        #region QI_Common

        /// <summary>
        /// Builds the phase list for the GlobalStatus subtest; it holds only the tap that
        /// ModuleHelperTPR.GetGSTap returns for the series measurement channel.
        /// </summary>
        public static List<QIPhaseControl> GetGSSubTestPhases(QIvalidationhelper qIPhase)
        {
            List<QIPhaseControl> subphases = new List<QIPhaseControl>();

            MeasurementChannels method = MeasurementChannels.Series;

            subphases.Add(ModuleHelperTPR.GetGSTap(qIPhase.QIPhaseControl, method));

            return subphases;
        }


        /// <summary>
        /// Retrieves the list of QI message phases from the QIPhaseControl object that are relevant for subtest execution.
        /// </summary>
        /// <param name="qIPhase">The QIvalidationhelper instance containing phase control data.</param>
        /// <returns>List of QIPhaseControl representing subtest execution phases.</returns>
        public static List<QIPhaseControl> GetQIsubTestPhases(QIvalidationhelper qIPhase = null)
        {
            // With no argument, this reads the latest captured messages. It can still be null
            // after that, in which case the list is returned before the clear-fault tap.
            if (qIPhase == null)
                qIPhase = FWAppObj.FWHost.PacketDataManager.GetLatestqimsgs();

            List<QIPhaseControl> subphases = new List<QIPhaseControl>();

            FWAppObj.FWHost.LogME("Get The Valid Sub Test Phases in the sub test Execution", MsgLevel.detail_level, "QI_Helpers", 0);

            // The subtest-specific phases are added only when a subtest is set. GlobalStatus also
            // gets its series tap appended after the generic result phases.
            if (qIPhase != null && qIPhase.CompSubtestEnum != ComplianceSubtestEnum.NONE)
            {
                subphases.AddRange(ModuleHelperTPR.GetSubtestResult(qIPhase.QIPhaseControl, qIPhase.CompSubtestEnum));

                if (qIPhase.CompSubtestEnum == ComplianceSubtestEnum.GlobalStatus)
                    subphases.AddRange(GetGSSubTestPhases(qIPhase));
            }

            if (qIPhase == null)
                return subphases;

            // The phases from here on are added for every subtest, so the list order is subtest
            // phases, then clear fault, then the fixed message groups.
            subphases.AddRange(ModuleHelperTPR.GetClearFaultTap(qIPhase.QIPhaseControl));

            FWAppObj.FWHost.LogME("Get All The Phases in the QI Execution", MsgLevel.detail_level, "QI_Helpers", 0);
            // LastOrDefault can add a null entry when no loop-exceeded phase exists, so callers
            // must tolerate null items in the list.
            subphases.Add(qIPhase.QIPhaseControl?.LastOrDefault(x => x.qIMsgs.Exists(y => y.msgType == MsgType.loopExceeded_C3_TPR))); //Loop Expire

            // Each FindAll runs independently, so a phase holding several of these message types
            // is added once per matching type.
            subphases.AddRange(qIPhase.QIPhaseControl?.FindAll(x => x.qIMsgs.Exists(y => (y.msgType == MsgType.isPresent_C3_TPR))));
            subphases.AddRange(qIPhase.QIPhaseControl?.FindAll(x => x.qIMsgs.Exists(y => (y.msgType == MsgType.rectifiedVoltage_C3_TPR))));
            subphases.AddRange(qIPhase.QIPhaseControl?.FindAll(x => x.qIMsgs.Exists(y => (y.msgType == MsgType.zLoadMag_C3_TPR))));
            subphases.AddRange(qIPhase.QIPhaseControl?.FindAll(x => x.qIMsgs.Exists(y => (y.msgType == MsgType.measurement_C3_TPR))));
            subphases.AddRange(qIPhase.QIPhaseControl?.FindAll(x => x.qIMsgs.Exists(y => (y.msgType == MsgType.measDone_C3_TPR))));
            subphases.AddRange(qIPhase.QIPhaseControl?.FindAll(x => x.qIMsgs.Exists(y => (y.msgType == MsgType.pingTargetDone_C3_TPR))));


            // Only manufacturer-information responses carrying a WaitTime element qualify here;
            // the ADT tap wait time is collected separately below.
            subphases.AddRange(qIPhase.QIPhaseControl?.FindAll(x => x.qIMsgs.Exists(y => y.msgType == MsgType.TransmitterManufacturerInformationResponse_TPR
                                            && y.iMsgElements?.Exists(x => x.msgDecoded == MsgDecodedEnum.WaitTime_MfI152_ETPR) == true)));

            subphases.AddRange(qIPhase.QIPhaseControl?.FindAll(x => x.qIMsgs.Exists(y => y.msgType == MsgType.TransmitterManufacturerInformationResponse_TPR
                                            && y.iMsgElements?.Exists(x => x.msgDecoded == MsgDecodedEnum.ADT_Tap1WaitTime_MfI152_ETPR) == true)));

            subphases.AddRange(ModuleHelperTPR.GetInOutCalTap(qIPhase.QIPhaseControl));
            // Adds the first qControl phase whose Support_Msg_Param6 is 7. Find returns null when
            // there is none, and that null is added to the list.
            subphases.Add(qIPhase.QIPhaseControl?.Find(x => x.qIMsgs.Exists(y => y.msgType == MsgType.qControl_C3_TPR && y.Support_Msg_Param6 == 7))); //CloseChannel      

            FWAppObj.FWHost.LogME("Phases in the log: " + subphases.Count(), MsgLevel.detail_level, "QI_Helpers", 0);

            return subphases;
        }

        public static StatusMessageElement BiasCmdSentDuringSubtestExec(iMsg QIMsg,
                                        StatusMessageElement statelementmsg)
        {
            // Only elements that expect SetBias are touched; any other element is returned
            // unchanged.
            if (statelementmsg.expectedmsg == MsgType.SetBias_TPR)
            {
                // An eLoad or XX_XX message marks this element as firmware data decoded with
                // Bias_ToRECV_FWData_ETPR.
                if (QIMsg != null && (QIMsg.msgType == MsgType.eLoad_C3_TPR || QIMsg.msgType == MsgType.XX_XX))
                {
                    statelementmsg.IsFwMsg = true;

                    statelementmsg.decode_element = MsgDecodedEnum.Bias_ToRECV_FWData_ETPR;
                }

                // The cast to AssersionMsg throws for a message of any other type. Param1 is
                // converted to milli units and passed to GlobalResponseCheck, and a non-null
                // result counts as received.
                if (QIMsg != null && FWAppObj.FWHost.PacketDataManager.GlobalResponseCheck(new iMsg(MsgType.SetBias_TPR), QIMsg, CommonUtils.Units.ToMilli(((AssersionMsg)QIMsg).Support_Msg_Param1)) != null)
                {
                    AssersionMsg assersionMsg = (AssersionMsg)QIMsg;

                    // Port Status reads Connected only when Param6 is 1; any other value,
                    // including 0, reads Disconnected.
                    statelementmsg.strReceivedExpData = statelementmsg.strReceivedExpData + " \n[Bias_ToSEND_FWCmdEx_GTPR: " + statelementmsg.decoded_Value + " mA]" + " [Port Status: " + (assersionMsg.Support_Msg_Param6 == 1 ? "Connected" : assersionMsg.Support_Msg_Param6 == 0 ? "Disconnected" : "Disconnected") + "]";
                }
                else
                {
                    // A null message also ends up here, so the bias value is reported as not
                    // received.
                    statelementmsg.strNotreceivedExpData = statelementmsg.strNotreceivedExpData + " \n[Bias_ToSEND_FWCmdEx_GTPR: " + statelementmsg.decoded_Value + " mA]";
                }
            }
            return statelementmsg;
        }

        #endregion

        #endregion

        #region apis

        /// <summary>
        /// Retrieves the last valid message from the latest QI message list based on the specified message type and decoding enumeration.
        /// </summary>
        /// <param name="msgType">The type of the message to retrieve.</param>
        /// <param name="decodeEn">The message decoding enumeration.</param>
        /// <returns>The last valid iMsg if found, otherwise null.</returns>
        public static iMsg GetLastValidMessage(MsgType msgType, MsgDecodedEnum decodeEn)
        {
            FWAppObj.FWHost.LogME("Get Last Valid Message of the  MessageType " +
                msgType + " With DecodedEnum " + decodeEn, MsgLevel.detail_level, "GetLastValidMessage", 0);
            // This returns null if there are no latest messages. It filters by type first, then returns
            // the first match on the decoded enum, not the last one.
            List<iMsg> iMsgs = FWAppObj.FWHost.PacketDataManager.GetLatestqimsgs()?.qIMsgs.FindAll(x => x.msgType == msgType).ToList<iMsg>();
            if (iMsgs != null && iMsgs.Count > 0)
            {
                return iMsgs.Find(x => x.msgDecoded == decodeEn);
            }
            return null;
        }

        #endregion
    }
}
