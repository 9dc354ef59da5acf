/*
 * Two test cases, one per class, make the tester keep injecting an auxiliary data transport packet
 * during power transfer, then judge from the captured message log how the BSUT reacts.
 * ExecuteTestcase sets up the injected packet and starts the session. It then runs the start and
 * place prompts, waits for the messages listed by AddStatusMsgs and appends the captured log to
 * qIvalidationhelpers. ValidateTest later reads the first stored log and builds three numbered
 * sub-results: the power transfer packet, the timing and count of the injected packets, and the
 * termination that follows. The classes differ in the packet header, the ADT message type they
 * search for, their texts and the Stop_Service call.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
 
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Variant that injects and checks Auxiliary_Data_Transport_5_Even packets. ExecuteTestcase has
    /// to run before ValidateTest; otherwise the helper list is still empty and ValidateTest
    /// reports FAIL.
    /// </summary>
    internal class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_023 : iTestCase
    {
        /// <summary>
        /// Set by the constructor from GetTesterCommCfgObject(false). The public setter can replace
        /// it before ExecuteTestcase runs.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each ExecuteTestcase run on a selected test appends one entry. ValidateTest only reads
        /// index 0, so entries from repeated runs are never checked.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_023()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Start_Service runs whether or not the test is selected, and Stop_Service below also
            // runs either way, so the two calls stay paired.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the test is not selected nothing is captured and the list stays empty, which
            // ValidateTest reports as FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> qipackets = new List<QiPacket>();
                // The single packet to inject. Per the trailing comment on the loop call, 5.0 is
                // its sending time. The header value here must match the one given to
                // UpdatePayload just below.
                QiPacket iPac = new QiPacket(5.0, 0, 0x56, 0, false, false);
                iPac.payload = new List<byte>();
                iPac.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x56));
                iPac.PreambleCount = 0;
                // With random payload enabled, the payload built above is only a starting
                // template; the tester varies it on each send.
                iPac.enableRandomPayload = true;
                qipackets.Add(iPac);
                // The previous test case is cleared, then the packet list is loaded with the loop
                // timer, and only then is the session started. Keep this order when adding steps.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Time, qipackets); //5ms sending time sending packet with random payload
                ObjComm.StartTestCase_V_1_3(5,CoilType.CoilA4,SectionID.POWER_EXCHANGE);
                // The user prompts must come in this order: Start first, then Place, both for coil
                // A4.
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.CoilA4,true,true);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.CoilA4,true,true);
                // Waits for the expected messages from AddStatusMsgs, bounded by the three-minute
                // timing parameter. The user sees their received or not-received texts meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // Snapshots the messages captured so far into a new helper tagged with no
                // compliance subtest and coil A4. This snapshot is the only input ValidateTest
                // uses.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE,CoilType.CoilA4));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            // With no captured log, the overall result is set to FAIL with a setup hint instead of
            // running the detailed checks.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever overall result the detailed overload left on the result
                // object, so the sub-result evaluation is committed.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return retval;
        }

        /// <summary>
        /// Walks the captured log in order: the power transfer phase, then its PT packet, then the
        /// injected ADT packets, then what the BSUT sends afterwards. Sub-results are added to
        /// qITest only on the branches that are reached, so an early failure reports CEtest alone.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;

            try
            {
                // The second argument numbers the sub-result, 1 to 3, in the order the checks run.
                QITestResult CEtest = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult ADTtest = new QITestResult("TD_8_4_5 : Verify ADT/5e packet", 2);
                QITestResult Ttest = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                double dTimeForMsg5View = 0;
                // Finds the power transfer phase in the captured phase list, with 0 and 20 passed
                // as the search bounds. Everything below depends on this phase.
                QIPhaseControl PT_phaseCtrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransfer_P9_1, 0, 20);
                if (PT_phaseCtrl != null)
                {
                    QIMsg PTmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_phaseCtrl, MsgType.PT);
                    if (PTmsg != null)
                    {
                        // Start and end are both the PT packet start, so the sub-result points at
                        // one moment in the log.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CEtest, PTmsg.GlobalPktIndex, 
                            PTmsg.dStartTime, PTmsg.dStartTime);  
                        // Info marks the PT packet as a reference point rather than a pass or fail
                        // verdict.
                        CEtest.UpdateTestResult(TestResult.Info);
                        qITest.AddTest(CEtest);

                        // The first ADT packet inside the power transfer phase is used for the
                        // window check against the PT packet.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_phaseCtrl, MsgType.Auxiliary_Data_Transport_5_Even);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADTtest, Illegal_pkt.GlobalPktIndex,
                            Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // Both bounds are strict. With PT at 100, an ADT at 105 gives Info,
                            // while an ADT at exactly 102 or 108 gives FAIL.
                            if (Illegal_pkt.dStartTime < PTmsg.dStartTime + 8 && Illegal_pkt.dStartTime > PTmsg.dStartTime + 2)
                                ADTtest.UpdateTestResult(TestResult.Info);
                            else
                                ADTtest.UpdateTestResult(TestResult.FAIL);

                            ADTtest.UpdateTestDesc("Tester sent ADT/5e packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI) + " Limits[ " + (PTmsg.dStartTime + 2).FormatTime(Units.MILLI) + "~" + (PTmsg.dStartTime + 8).FormatTime(Units.MILLI) + " ]");
                            // Collects every ADT packet of this type in the phase. Illegal_pkt is
                            // then moved to the last one, so the later searches look only past the
                            // final injected packet.
                            List<QIMsg> QImsgs = PT_phaseCtrl.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_5_Even);
                            if (QImsgs.Count > 0)
                                Illegal_pkt = QImsgs.Last();
                            else
                                Illegal_pkt = null;
                            ADTtest.UpdateTestDesc("Tester sent " + QImsgs.Count.ToString() + " consecutive ADT/5e packets.");
                            // Checks the spacing between consecutive injected packets, with 5000
                            // and 3000 passed as the timing arguments.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(ADTtest, QImsgs, 5000, 3000);
                            qITest.AddTest(ADTtest);

                            // Searches the whole captured log, not just the power transfer phase,
                            // for the first COM_1 message that starts after the last injected
                            // packet.
                            QIMsg Negotiation_Configure = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COM_1 && x.dStartTime > Illegal_pkt.dStartTime);
                           
                            //Verify T-termiinate
                            AssersionMsg FwAssertMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == AppFrameWork.MsgType.COM_FWAssertSts && x.dStartTime > Illegal_pkt.dStartTime);
                            // A COM_1 after the injection is how the code detects that the BSUT
                            // ended power transfer. Without it, the T-terminate sub-result fails.
                            if (Negotiation_Configure != null)
                            {
                                // If a firmware assertion status came after the injection,
                                // termination timing is taken from that coil-voltage event.
                                // Otherwise it is taken from the COM_1 message.
                                if (FwAssertMsg != null)
                                    //Wrong Coil Voltage Event - Validate T-terminate
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Ttest, FwAssertMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                else
                                    ObjComm.objhelper.GetT_terminate(Ttest, Negotiation_Configure, Illegal_pkt, ObjComm.m_MeasurementObj);

                                //Verify T-removed
                                QIMsg RemovalMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs,
                                   false, MsgType.COM_3, MsgCategory.None, 0, Negotiation_Configure.iMsgInd);
                                // The result is a nullable double. When no earlier COM_3 is found
                                // it is null, the comparison below is false, and no failure is
                                // recorded.
                                var dPowerTimeDiff = Negotiation_Configure.dStartTime - RemovalMsg?.dStartTime;
                                var Timediff = 60.0;
                                // With COM_1 at 130 and the preceding COM_3 at 50, the gap is 80,
                                // which exceeds 60, so the sub-result fails. The description calls
                                // this limit one minute.
                                if (dPowerTimeDiff > Timediff)
                                {
                                    Ttest.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    Ttest.UpdateTestResult(TestResult.FAIL);
                                    // The failure is mapped onto the log from COM_1 to COM_3 only
                                    // when a COM_3 exists.
                                    if (RemovalMsg != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Ttest, Negotiation_Configure.GlobalPktIndex, Negotiation_Configure.dStartTime, RemovalMsg.dStartTime);
                                }
                                qITest.AddTest(Ttest);
                            }
                            else
                            {
                                // No COM_1 followed the injected packets, so the BSUT is reported
                                // as not removing power.
                                Ttest.UpdateTestDesc("BSUT didn't removed power signal");
                                Ttest.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Ttest);
                            }
                        }
                        else
                        {
                            // No ADT packet was captured in the phase, so the last message of the
                            // power transfer phase becomes the reference point for termination.
                            PTmsg = PT_phaseCtrl.qIMsgs.Last();
                            // Looks for a ComDetection phase after the power transfer phase's
                            // index, passing 1 as the search bound.
                            QIPhaseControl CD_phaseCtrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ComDetection_P3, PT_phaseCtrl.index, 1);
                            if (CD_phaseCtrl != null)
                            {
                                QIMsg MOC_4 = ObjComm.objhelper.GetExpectedPacketfromPhase(CD_phaseCtrl, MsgType.MOC_4);
                                // MOC_4 may be null here; the helper gets it together with the ADT
                                // message length derived from the message type enum.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Ttest, PTmsg, MOC_4, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_5_Even));
                            }
                            else
                            {
                                Ttest.UpdateTestDesc("BSUT didn't removed power signal");
                                Ttest.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(Ttest);
                        }
                    }
                    else
                    {
                        // A power transfer phase was found but contained no PT packet, so the
                        // injection cannot be judged and the check fails.
                        CEtest.UpdateTestDesc("Tester unable to send CE packets with ADT/5e,Verify the setup and re run");
                        CEtest.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(CEtest);
                    }
                }
                else
                {
                    // Without a power transfer phase no other sub-result is built; only this
                    // failed CEtest is reported.
                    CEtest.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/5e,Verify the setup and re run");
                    CEtest.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(CEtest);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with the test id. Sub-results added before the failure
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e?.ToString());
            }
            return retval;
        }

        /// <summary>
        /// Builds the expected-message list that waitforvalidMsgs shows while it waits. Each entry
        /// carries one text for received and one for not received. The entries are numbered 1 and 2
        /// in the order the user should see them.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ExpMsgList = new List<StatusMessageElement>();

            // First expectation: a PT message seen during communication detection, meaning the
            // link with the BSUT is up.
            StatusMessageElement MSG3 = new StatusMessageElement(MsgType.PTasComDetect, false,
                1, MsgDecodedEnum.QiDecoded);
            MSG3.strReceivedExpData = "Tester establishes Communication with BSUT.";
            MSG3.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ExpMsgList.Add(MSG3);

            // Second expectation: the injected ADT packet of this class's type. Its message type
            // must match the one the validation searches for.
            StatusMessageElement MSG5 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Even, false,
                2, MsgDecodedEnum.QiDecoded);
            MSG5.strReceivedExpData = "Tester sent ADT/5e data packet.";
            MSG5.strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!";
            ExpMsgList.Add(MSG5);

            // The list is wrapped with the value 2 in a StatusMessage that waitforvalidMsgs
            // consumes.
            return new StatusMessage(ExpMsgList, 2);
        }
    }

    /// <summary>
    /// Mirrors the ..._023 case but injects and checks Auxiliary_Data_Transport_5_Odd packets.
    /// Stop_Service is called with two arguments instead of three.
    /// </summary>
    internal class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_024 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_024()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retval = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            { 
                List<QiPacket> qipackets = new List<QiPacket>();
                // The header value here must match the one given to UpdatePayload and pair with
                // the Auxiliary_Data_Transport_5_Odd type that validation looks for.
                QiPacket iPac = new QiPacket(5.0, 0, 0x57, 0, false, false);
                iPac.payload = new List<byte>();
                iPac.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x57));
                iPac.PreambleCount = 0;
                iPac.enableRandomPayload = true;
                qipackets.Add(iPac);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Time, qipackets); //5ms sending time sending packet with random payload
                ObjComm.StartTestCase_V_1_3(5,CoilType.CoilA4,SectionID.POWER_EXCHANGE);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.CoilA4,true,true);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.CoilA4,true,true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE,CoilType.CoilA4));
            }
            // Unlike the ..._023 case, the trailing false argument is omitted here.
            ObjComm.Stop_Service(testCase.TestId, null);
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return retval;
        }

        /// <summary>
        /// Same three-stage walk as the ..._023 overload, with Auxiliary_Data_Transport_5_Odd as
        /// the injected type in every search, count and length lookup.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;

            try
            {
                QITestResult CEtest = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult ADTtest = new QITestResult("TD_8_4_5 : Verify ADT/5o packet", 2);
                QITestResult Ttest = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                double dTimeForMsg5View = 0;
                QIPhaseControl PT_phaseCtrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransfer_P9_1, 0, 20);
                if (PT_phaseCtrl != null)
                {
                    QIMsg PTmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_phaseCtrl, MsgType.PT);
                    if (PTmsg != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CEtest, PTmsg.GlobalPktIndex, 
                            PTmsg.dStartTime, PTmsg.dStartTime);   
                        CEtest.UpdateTestResult(TestResult.Info);
                        qITest.AddTest(CEtest);

                        // The first ADT/5o packet in the power transfer phase must fall strictly
                        // between PT start plus 2 and PT start plus 8 to be marked Info.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_phaseCtrl, MsgType.Auxiliary_Data_Transport_5_Odd);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADTtest, Illegal_pkt.GlobalPktIndex, 
                            Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            if (Illegal_pkt.dStartTime < PTmsg.dStartTime + 8 && Illegal_pkt.dStartTime > PTmsg.dStartTime + 2)
                                ADTtest.UpdateTestResult(TestResult.Info);
                            else
                                ADTtest.UpdateTestResult(TestResult.FAIL);

                            ADTtest.UpdateTestDesc("Tester sent ADT/5o packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI) + " Limits[ " + (PTmsg.dStartTime + 2).FormatTime(Units.MILLI) + "~" + (PTmsg.dStartTime + 8).FormatTime(Units.MILLI) + " ]");
                            // As in the ..._023 case, the last of these packets becomes the anchor
                            // for the COM_1 and firmware assertion searches that follow.
                            List<QIMsg> QImsgs = PT_phaseCtrl.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_5_Odd);
                            if (QImsgs.Count > 0)
                                Illegal_pkt = QImsgs.Last();
                            else
                                Illegal_pkt = null;
                            ADTtest.UpdateTestDesc("Tester sent " + QImsgs.Count.ToString() + " consecutive ADT/5o packets.");
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(ADTtest, QImsgs, 5000, 3000);
                            qITest.AddTest(ADTtest);

                            //Verify T-termiinate
                            QIMsg Negotiation_Configure = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COM_1 && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg FwAssertMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == AppFrameWork.MsgType.COM_FWAssertSts && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Negotiation_Configure != null)
                            {
                                if (FwAssertMsg != null)
                                    //Wrong Coil Voltage Event - Validate T-terminate
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Ttest, FwAssertMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                else
                                    ObjComm.objhelper.GetT_terminate(Ttest, Negotiation_Configure, Illegal_pkt, ObjComm.m_MeasurementObj);
                                
                                //Verify T-removed
                                QIMsg RemovalMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs,
                                   false, MsgType.COM_3, MsgCategory.None, 0, Negotiation_Configure.iMsgInd);
                                // Null when no earlier COM_3 exists, in which case the 60 limit
                                // check is skipped without a failure.
                                var dPowerTimeDiff = Negotiation_Configure.dStartTime - RemovalMsg?.dStartTime;
                                var Timediff = 60.0;
                                if (dPowerTimeDiff > Timediff)
                                {
                                    Ttest.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    Ttest.UpdateTestResult(TestResult.FAIL);
                                    if (RemovalMsg != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Ttest, Negotiation_Configure.GlobalPktIndex, Negotiation_Configure.dStartTime, RemovalMsg.dStartTime);
                                }
                                qITest.AddTest(Ttest);
                            }
                            else
                            {
                                Ttest.UpdateTestDesc("BSUT didn't removed power signal");
                                Ttest.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Ttest);
                            }
                        }
                        else
                        {
                            // With no ADT/5o captured, termination is judged from the last power
                            // transfer message and the MOC_4 of the following ComDetection phase.
                            PTmsg = PT_phaseCtrl.qIMsgs.Last();
                            QIPhaseControl CD_phaseCtrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ComDetection_P3, PT_phaseCtrl.index, 1);
                            if (CD_phaseCtrl != null)
                            {
                                QIMsg MOC_4 = ObjComm.objhelper.GetExpectedPacketfromPhase(CD_phaseCtrl, MsgType.MOC_4);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Ttest, PTmsg, MOC_4, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_5_Odd));
                            }
                            else
                            {
                                Ttest.UpdateTestDesc("BSUT didn't removed power signal");
                                Ttest.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(Ttest);
                        }
                    }
                    else
                    {
                        // This failure text differs from the ..._023 case in not mentioning the
                        // ADT type.
                        CEtest.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        CEtest.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(CEtest);
                    }
                }
                else
                {
                    CEtest.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/5o,Verify the setup and re run");
                    CEtest.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(CEtest);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e?.ToString());
            }
            return retval;
        }
        /// <summary>
        /// Same two expectations as the ..._023 AddStatusMsgs, with the second one set to the odd
        /// ADT type.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {   
            List<StatusMessageElement> ExpMsgList = new List<StatusMessageElement>();

            StatusMessageElement MSG3 = new StatusMessageElement(MsgType.PTasComDetect, false,
                1, MsgDecodedEnum.QiDecoded);
            MSG3.strReceivedExpData = "Tester establishes Communication with BSUT.";
            MSG3.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ExpMsgList.Add(MSG3);

            // Must use the same ADT type as the validation searches; otherwise the wait and the
            // checks look for different packets.
            StatusMessageElement MSG5 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Odd, false,
                2, MsgDecodedEnum.QiDecoded);
            MSG5.strReceivedExpData = "Tester sent ADT/5o data packet.";
            MSG5.strNotreceivedExpData = "Tester yet to send ADT/5o data packet, please adjust the coil!";
            ExpMsgList.Add(MSG5);

            return new StatusMessage(ExpMsgList, 2);
        }
    }
}
