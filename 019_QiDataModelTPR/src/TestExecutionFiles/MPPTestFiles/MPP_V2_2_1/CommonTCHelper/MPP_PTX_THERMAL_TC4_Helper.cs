/*
 * Splits the negotiation-phase messages of a thermal test into exchanges bounded by start and stop
 * control packets, and types each exchange from its data packets. It then groups exchanges that
 * occur in the set order SET_COOLING_PARAM, COOLING_PARA_RSP, COOLING_INFO, COOLING_PARAM.
 * BringUpForThermalTC4 runs the splitting and grouping, and TR1ValidateResponse passes its groups
 * to CheckCoolingLevelCondition, which compares the requested cooling level with the maximum level
 * and calls one of two validators. The validators write PASS or FAIL into the shared test result
 * and return whether to stop. The final summary is mapped only while the result is still PASS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static QiDataResultsModel.CommonHelper;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.TestCaseModelHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper
{
    public static class MPP_PTX_THERMAL_TC4_Helper
    {
        #region Thermal Messages Validation
        /// <summary>
        /// BringUp for thermal TC's
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="itest1"></param>
        public static List<List<ThermalMessagesData>> BringUpForThermalTC4(QIvalidationhelper QiPktData, QITestResult itest1, QI_TesterCommCfg ObjComm)
        {
            ThermalMessagetypeModel thermalMessagetype = new ThermalMessagetypeModel();
            // The negotiation phase comes from verify360PTPhase, which also receives the test
            // result. Its message list is split into exchanges and then grouped.
            QIPhaseControl qiphaseNego = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData, false, MsgType.EPP_RESERVED);
            thermalMessagetype = AssignThermalMsgtype(qiphaseNego.qIMsgs);
            List<List<ThermalMessagesData>> GroupedThermalSeq = new List<List<ThermalMessagesData>>();
            // The order of this list fixes the index of each entry in every returned group: 0
            // SET_COOLING_PARAM, 1 COOLING_PARA_RSP, 2 COOLING_INFO, 3 COOLING_PARAM.
            // CheckCoolingLevelCondition reads entries by these indexes, so reordering this list
            // changes what it reads.
            List<ThermalMessageType> ThermalmsgTypes = new List<ThermalMessageType>(new ThermalMessageType[] { ThermalMessageType.SET_COOLING_PARAM, ThermalMessageType.COOLING_PARA_RSP, ThermalMessageType.COOLING_INFO, ThermalMessageType.COOLING_PARAM });
            GroupedThermalSeq = GroupThermalMessagesByTypeSequence(thermalMessagetype, ThermalmsgTypes);
            return GroupedThermalSeq;
        }

        /// <summary>
        /// Assign Thermal message type to all thermal seq
        /// </summary>
        /// <param name="allMsgs"></param>
        /// <returns></returns>
        public static ThermalMessagetypeModel AssignThermalMsgtype(List<QIMsg> allMsgs)
        {
            // Thermalmsgtype collects finished exchanges, while ObjThermalMessages is the exchange
            // being built.
            ThermalMessagetypeModel Thermalmsgtype = new ThermalMessagetypeModel();
            ThermalMessagesData ObjThermalMessages = new ThermalMessagesData();
            // ThermalmsgSequence is true between a start and a stop control packet. isAssigntype
            // records whether the start packet came from the PTx and picks which of the two
            // branches below fills the exchange. It keeps its value after a stop until the next
            // start.
            bool ThermalmsgSequence = false;
            bool isAssigntype = false;

            try
            {
                foreach (QIMsg msg in allMsgs)
                {
                    if (msg.msgType == MsgType.Control)
                    {
                        var controlValue = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.CONTROL_SEL_VALUE).DecodedVal;
                        // A control value of 4 opens a new exchange. The loop then falls through,
                        // so the start packet itself is added below as a control packet and
                        // becomes the first packet of the exchange. That packet later supplies the
                        // start index and time for the report.
                        if (controlValue == 4)
                        {
                            ThermalmsgSequence = true;
                            if (ThermalmsgSequence)
                            {
                                ObjThermalMessages.StatusCode = StatusCode.START;
                                isAssigntype = msg.msgCategory == MsgCategory.Pri_PTx_Msg;
                                // Whatever the current object holds, such as packets gathered
                                // after a stop or an exchange left open by an earlier start, is
                                // dropped here.
                                ObjThermalMessages = new ThermalMessagesData();
                            }
                        }
                        else if (controlValue == 3)
                        {
                            // A stop packet closes only an open exchange: it is added, the
                            // exchange is stored and the loop skips the rest. A stop with no open
                            // exchange falls through to the branches below. An exchange still open
                            // when the list ends is never stored.
                            if (ThermalmsgSequence)
                            {
                                ThermalmsgSequence = false;
                                ObjThermalMessages.StatusCode = StatusCode.STOP;
                                ObjThermalMessages.ThermalMessages.Add(msg);
                                Thermalmsgtype.objThermalMessages.Add(ObjThermalMessages);
                                ObjThermalMessages = new ThermalMessagesData();
                                continue;
                            }
                        }
                    }
                    // PTx-started exchange: data packets are kept. When DST_ID is 2 and the packet
                    // comes from the PTx, its ID sets the exchange type, 1 as COOLING_INFO and 2
                    // as SET_COOLING_PARAM. A later matching packet overwrites an earlier type.
                    if (isAssigntype)
                    {
                        if (msg.msgType == MsgType.PDET)
                        {
                            ObjThermalMessages.ThermalMessages.Add(msg);
                        }
                        else if (msg.msgType == MsgType.SADT || msg.msgType == MsgType.SADTq ||
                            msg.msgType == MsgType.SCoolAS || msg.msgType == MsgType.SCoolAq ||
                            msg.msgType == MsgType.HSDT || msg.msgType == MsgType.HSDTq)
                        {
                            ObjThermalMessages.ThermalMessages.Add(msg);
                            if (msg.iMsgElements.GetMsgElement(MsgDecodedEnum.DST_ID).ParamValue == 2)
                            {
                                if (msg.msgCategory == MsgCategory.Pri_PTx_Msg)
                                {
                                    if (msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ID).ParamValue == 1)
                                    {
                                        ObjThermalMessages.ThermalMessageType = ThermalMessageType.COOLING_INFO;
                                    }
                                    else if (msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ID).ParamValue == 2)
                                    {
                                        ObjThermalMessages.ThermalMessageType = ThermalMessageType.SET_COOLING_PARAM;
                                    }
                                }
                            }
                        }
                        else if (msg.msgType == MsgType.Control)
                        {
                            ObjThermalMessages.ThermalMessages.Add(msg);
                        }
                        else
                        {
                            // A packet of any other type is kept only when it comes straight after
                            // a data packet, as its reply. On an empty exchange the packet is
                            // skipped.
                            if (ObjThermalMessages.ThermalMessages.Count > 0 && (ObjThermalMessages.ThermalMessages.Last().msgType == MsgType.SADT || ObjThermalMessages.ThermalMessages.Last().msgType == MsgType.SADTq ||
                                ObjThermalMessages.ThermalMessages.Last().msgType == MsgType.SCoolAS || ObjThermalMessages.ThermalMessages.Last().msgType == MsgType.SCoolAq ||
                                ObjThermalMessages.ThermalMessages.Last().msgType == MsgType.HSDT || ObjThermalMessages.ThermalMessages.Last().msgType == MsgType.HSDTq))
                            {
                                ObjThermalMessages.ThermalMessages.Add(msg);
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // Exchange not started by the PTx: PDET packets are kept. The packet right
                        // after a PDET is also kept and sets the type by its ID, 1 as
                        // COOLING_PARAM, 2 as COOLING_PARA_RSP and 14 as SADT_HSDT_PTx. Other
                        // packets are skipped unless they are control packets.
                        if (msg.msgType == MsgType.PDET)
                        {
                            ObjThermalMessages.ThermalMessages.Add(msg);
                        }
                        else if (ObjThermalMessages.ThermalMessages.Count > 0 && ObjThermalMessages?.ThermalMessages?.Last()?.msgType == MsgType.PDET)
                        {
                            ObjThermalMessages.ThermalMessages.Add(msg);

                            // The null-conditional chain makes a packet without elements or
                            // without an ID element compare false, leaving the type unchanged.
                            if (msg.iMsgElements?.GetMsgElement(MsgDecodedEnum.ID)?.ParamValue == 1)
                            {
                                ObjThermalMessages.ThermalMessageType = ThermalMessageType.COOLING_PARAM;
                            }
                            else if (msg.iMsgElements?.GetMsgElement(MsgDecodedEnum.ID)?.ParamValue == 2)
                            {
                                ObjThermalMessages.ThermalMessageType = ThermalMessageType.COOLING_PARA_RSP;
                            }
                            else if (msg.iMsgElements?.GetMsgElement(MsgDecodedEnum.ID)?.ParamValue == 14)
                            {
                                ObjThermalMessages.ThermalMessageType = ThermalMessageType.SADT_HSDT_PTx;
                            }
                        }
                        else if (msg.msgType == MsgType.Control)
                        {
                            ObjThermalMessages.ThermalMessages.Add(msg);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged, and the exchanges stored so far are returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogError, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            return Thermalmsgtype;
        }

        /// <summary>
        /// Grouping thermal sequence based on thermal msg type's
        /// </summary>
        /// <param name="thermalMessagetypeModel"></param>
        /// <param name="msgTypes"></param>
        /// <returns></returns>
        public static List<List<ThermalMessagesData>> GroupThermalMessagesByTypeSequence(ThermalMessagetypeModel thermalMessagetypeModel, List<ThermalMessageType> msgTypes)
        {
            // Seqlist holds complete groups, Msglist the group being matched, and msgtype the
            // index of the type expected next.
            List<List<ThermalMessagesData>> Seqlist = new List<List<ThermalMessagesData>>();
            List<ThermalMessagesData> Msglist = new List<ThermalMessagesData>();
            int msgtype = 0;

            try
            {
                foreach (ThermalMessagesData msg in thermalMessagetypeModel.objThermalMessages)
                {
                    // Exchanges must match msgTypes in exact consecutive order. For example, with
                    // types A, B, C, D and exchanges A, B, A, B, C, D: A and B match, then the
                    // second A breaks the run and restarts it as a new first match. B, C and D
                    // then complete one group. An unfinished run at the end is not returned.
                    if (msg.ThermalMessageType == msgTypes[msgtype])
                    {
                        // Copies are stored, so the groups do not share message lists with the
                        // model passed in.
                        Msglist.Add(new ThermalMessagesData
                        {
                            ThermalMessageType = msg.ThermalMessageType,
                            ThermalMessages = new List<QIMsg>(msg.ThermalMessages),
                            StatusCode = msg.StatusCode
                        });

                        msgtype++;

                        if (msgtype == msgTypes.Count)
                        {
                            // The group is copied before Msglist is cleared for the next run.
                            Seqlist.Add(new List<ThermalMessagesData>(Msglist));
                            Msglist.Clear();
                            msgtype = 0;
                        }
                    }
                    else
                    {
                        // On a mismatch the run restarts and the same exchange is tried as the
                        // first type, so it is not lost if it begins a new run.
                        Msglist.Clear();
                        msgtype = 0;

                        if (msg.ThermalMessageType == msgTypes[msgtype])
                        {
                            Msglist.Add(new ThermalMessagesData
                            {
                                ThermalMessageType = msg.ThermalMessageType,
                                ThermalMessages = new List<QIMsg>(msg.ThermalMessages),
                                StatusCode = msg.StatusCode
                            });

                            msgtype++;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // An empty msgTypes list fails on its first index. That exception, like any other,
                // is only logged, and the groups completed so far are returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogError, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            return Seqlist;
        }


        public static void TR1ValidateResponse(List<List<ThermalMessagesData>> GroupedThermalSeq, QITestResult itest1, QI_TesterCommCfg ObjComm)
        {
            // No complete group means no thermal sequence to judge, so the result is NotSure.
            if (GroupedThermalSeq.Count == 0)
            {
                itest1.UpdateTestResult(TestResult.NotSure);
                itest1.UpdateTestDesc("TPR failed to receive Thermal Sequence", -1);
            }
            else
                CheckCoolingLevelCondition(GroupedThermalSeq, itest1, ObjComm);
        }

        public static void CheckCoolingLevelCondition(List<List<ThermalMessagesData>> GroupedThermalSeq, QITestResult itest1, QI_TesterCommCfg ObjComm)
        {
            // The flags record which of the two cooling level cases passed at least once. They
            // decide which summary is mapped at the end.
            bool isCondition1 = false;
            bool isCondition2 = false;
            foreach (var thermalSeq in GroupedThermalSeq)
            {
                // Each packet is picked from the group entry at the index used here. The PTx
                // SADT-type packet with ID 2 comes from entry 0, the host reply with ID 2 from
                // entry 1, and the host packet with ID 1, used as COOLING_INFO, from entry 3.
                QIMsg setCooling = thermalSeq[0].ThermalMessages.Where(msg => allSADTPackets.Contains(msg.msgType) && msg.msgCategory == MsgCategory.Pri_PTx_Msg)
                                    .FirstOrDefault(msg => msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ID).ParamValue == 2);
                QIMsg coolingInfo = thermalSeq[3].ThermalMessages.Where(msg => allSADTPackets.Contains(msg.msgType) && msg.msgCategory == MsgCategory.Pri_HOST_Msg)
                                    .FirstOrDefault(msg => msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ID).ParamValue == 1);
                QIMsg coolingResp = thermalSeq[1].ThermalMessages.Where(msg => allSADTPackets.Contains(msg.msgType) && msg.msgCategory == MsgCategory.Pri_HOST_Msg)
                                    .FirstOrDefault(msg => msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ID).ParamValue == 2);
                // A group missing any of the three packets is skipped without changing the result.
                if (setCooling != null && coolingInfo != null && coolingResp != null)
                {
                    // The requested cooling level chooses the case. A requested level of 3 with a
                    // maximum of 5 checks the OK case. A requested level of 7 with a maximum of 5
                    // checks the ERR case, where the current level must then equal 5.
                    if (setCooling.iMsgElements.GetMsgElement(MsgDecodedEnum.Cooling_Level).ParamValue <= coolingInfo.iMsgElements.GetMsgElement(MsgDecodedEnum.MAX_COOL_LEVEL).ParamValue)
                    {
                        bool isFailed = ValidateTR_1CoolingLevelIfLessthnMaxCoolLevel(setCooling, coolingInfo, coolingResp, itest1, ObjComm);
                        // The first failing group stops the loop, leaving its FAIL and its mapped
                        // description as the outcome.
                        if (isFailed)
                            break;
                        isCondition1 = true;
                    }
                    else if (setCooling.iMsgElements.GetMsgElement(MsgDecodedEnum.Cooling_Level).ParamValue > coolingInfo.iMsgElements.GetMsgElement(MsgDecodedEnum.MAX_COOL_LEVEL).ParamValue)
                    {
                        bool isFailed = ValidateTR_1CoolingLevelIfHighthnMaxCoolLevel(setCooling, coolingInfo, coolingResp, itest1, ObjComm);
                        if (isFailed)
                            break;
                        isCondition2 = true;
                    }
                }
            }

            // The summary spans all groups, from the first packet of the first group to the stop
            // time of the first packet in entry 3 of the last group. Both summaries are mapped
            // when both cases passed.
            if (itest1.TestResult == TestResult.PASS && isCondition1)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, GroupedThermalSeq[0][0].ThermalMessages.FirstOrDefault().GlobalPktIndex, GroupedThermalSeq[0].FirstOrDefault().ThermalMessages.FirstOrDefault().dStartTime, GroupedThermalSeq.LastOrDefault()[3].ThermalMessages.FirstOrDefault().dStopTime, "PTx responded RSP_COOLING_PARA(OK) upon receiving SET_COOLING_PARAM, when TPR's requested cooling level in SET_COOLING_PARAM is less than or equal to MAX_COOLING_LEVEL in COOLING_INFO\nCurrent Cooling Level in COOLING_INFO matches the TPR's requested cooling level in SET_COOLING_PARAM");
            }

            if (itest1.TestResult == TestResult.PASS && isCondition2)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, GroupedThermalSeq[0][0].ThermalMessages.FirstOrDefault().GlobalPktIndex, GroupedThermalSeq[0].FirstOrDefault().ThermalMessages.FirstOrDefault().dStartTime, GroupedThermalSeq.LastOrDefault()[3].ThermalMessages.FirstOrDefault().dStopTime, "PTx responded RSP_COOLING_PARA(ERR) upon receiving SET_COOLING_PARAM, when TPR's requested cooling level in SET_COOLING_PARAM is greater than MAX_COOLING_LEVEL in COOLING_INFO\nCurrent Cooling Level in COOLING_INFO matches the TPR's requested maximum cooling level in COOLING_INFO");
            }
        }

        public static bool ValidateTR_1CoolingLevelIfLessthnMaxCoolLevel(QIMsg SetCooling, QIMsg CoolingInfo, QIMsg CoolingParamRSP, QITestResult itest1, QI_TesterCommCfg ObjComm)
        {
            bool isFailed = false;
            // A null reply returns false without touching the result. CheckCoolingLevelCondition
            // already passes a non-null reply.
            if (CoolingParamRSP != null)
            {
                // A reply value of 0 is read as OK. The result is set to PASS first and changed to
                // FAIL if the current cooling level in COOLING_INFO differs from the requested
                // level, so the last update decides.
                if (CoolingParamRSP.iMsgElements.GetMsgElement(MsgDecodedEnum.CoolingParam_RSP_VALUE).ParamValue == 0)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    if (CoolingInfo.iMsgElements.GetMsgElement(MsgDecodedEnum.Current_Cooling_Level).ParamValue == SetCooling.iMsgElements.GetMsgElement(MsgDecodedEnum.Cooling_Level).ParamValue)
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, CoolingInfo.GlobalPktIndex, CoolingInfo.dStartTime, CoolingInfo.dStopTime, $"Current Cooling Level in COOLING_INFO does not matches the TPR's requested cooling level in SET_COOLING_PARAM");
                        // Returning true tells the caller to stop checking further groups.
                        isFailed = true;
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, CoolingParamRSP.GlobalPktIndex, CoolingParamRSP.dStartTime, CoolingParamRSP.dStopTime, $"PTx failed to respond RSP_COOLING_PARA(OK) upon receiving SET_COOLING_PARAM");
                    isFailed = true;
                }
            }
            return isFailed;
        }
        public static bool ValidateTR_1CoolingLevelIfHighthnMaxCoolLevel(QIMsg SetCooling, QIMsg CoolingInfo, QIMsg CoolingParamRSP, QITestResult itest1, QI_TesterCommCfg ObjComm)
        {
            bool isFailed = false;
            // Here a reply value of 1 is read as ERR, and the current cooling level must equal the
            // maximum level in the same COOLING_INFO packet. The reply is not null-checked here;
            // CheckCoolingLevelCondition only calls this with a non-null reply.
            if (CoolingParamRSP.iMsgElements.GetMsgElement(MsgDecodedEnum.CoolingParam_RSP_VALUE).ParamValue == 1)
            {
                itest1.UpdateTestResult(TestResult.PASS);
                if (CoolingInfo.iMsgElements.GetMsgElement(MsgDecodedEnum.Current_Cooling_Level).ParamValue == CoolingInfo.iMsgElements.GetMsgElement(MsgDecodedEnum.MAX_COOL_LEVEL).ParamValue)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, CoolingInfo.GlobalPktIndex, CoolingInfo.dStartTime, CoolingInfo.dStopTime, $"Current Cooling Level in COOLING_INFO does not matches the TPR's requested Maximum cooling level in COOLING_INFO");
                    isFailed = true;
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, CoolingParamRSP.GlobalPktIndex, CoolingParamRSP.dStartTime, CoolingParamRSP.dStopTime, $"PTx failed to RSP_COOLING_PARA(ERR) upon receiving SET_COOLING_PARAM");
                isFailed = true;
            }
            return isFailed;
        }


        #endregion

    }

}
