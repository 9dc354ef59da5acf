/*
 * Runs one FOD check for a PTx placed on the TPR before power transfer starts, then grades the
 * captured traffic into seven numbered sub-results. ExecuteTestcase prompts the operator, sets the
 * load to a percentage taken from the test enum, starts the MPP test in the BEFORE_POWERTRANSFER
 * phase and saves the captured messages into qIvalidationhelpers. ValidateTest hands the first
 * capture to ValidateSubtest. That method locates the power-transfer, negotiation and detach
 * phases and the FOD assertions, checks the stabilized rectified power against the ECAP value, and
 * then judges the PTx's responses to PLA packets. ExecuteTestcase must run first, because
 * percentOfPP and the capture list are filled there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.Pre_Power_transfer_test
{
    /// <summary>
    /// The Class represent the inheritance of iTestCase interface
    /// </summary>
    public class TD_1_12_1_4_MPP_PTX_FOD_BEFOREPOWER_RESPONSE_VALID_DEVICE_TC2 : iTestCase
    {
        /// <summary>
        /// Properties declaration for QI Tester Object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Qidata model interface reference
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Declare the Set/Get objects of iTestcase interface memebers
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Starts empty in the constructor and receives one entry per selected run of
        /// ExecuteTestcase; validation reads only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// iValidationhelper to hold the QI Phase and Message information post the script execution
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Constructors for instance initialization.
        /// </summary>
        public TD_1_12_1_4_MPP_PTX_FOD_BEFOREPOWER_RESPONSE_VALID_DEVICE_TC2()
        {
            // The communication object comes from QI_TesterCommCfg.GetTesterCommCfgObject rather
            // than being created here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Written by ExecuteTestcase and read by ValidateSubtest. If the test case was not
        /// selected it stays 0, and the Prect check is then forced to PASS.
        /// </summary>
        int percentOfPP = 0;
        /// <summary>
        /// The offsetApplied value of an MPP_FOD assertion must equal this exactly for sub-result 6
        /// to pass. It is also printed in the result text.
        /// </summary>
        double expectedOffsetValue = -458; 
        /// <summary>
        /// Runs only when the test result object is marked selected. Start_Service and Stop_Service
        /// bracket the run either way.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRetValue = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Middle;
                // The coil position is shown to the operator only. The tester is always driven
                // with CoilType.Middle.
                string coilPosition = EnumHelper.GetCoilPositionFromEnum(testCase.TestCaseEnum);
                FWAppObj.FWHost.ShowMessage("Ensure PTx is powered off and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                FWAppObj.FWHost.ShowMessage($"Place the PTx on the TPR at position {coilPosition} and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                // The same enum that gives the position also gives the load percentage. That
                // percentage configures the tester here and later scales the expected Prect.
                percentOfPP = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(percentOfPP);
                // The load must be configured before the MPP test case is started in the
                // before-power-transfer phase.
                ObjComm.startTestCase_MPP(4, coilType, MPP_TestCase_Phase.BEFORE_POWERTRANSFER);
                // Saves the popup flag and switches popups off for the two power interactions,
                // then restores the saved value.
                var val = CommonHelper.Enable_Popup; CommonHelper.Enable_Popup = false;
                ObjComm.Pol_UserInteractions(TestAction.ContInterPowerOnOff, coilType, false, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ContInterPowerOn, coilType, false, true, true);
                CommonHelper.Enable_Popup = val;
                FWAppObj.FWHost.ShowMessage("Power on the PTx and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                // Waits on message updates, with the current update count as the baseline, before
                // the messages are read in the next step.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                // The snapshot is stored with index 0 and the coil type used for the run, for
                // ValidateTest to read.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return blnRetValue;
        }

        /// <summary>
        /// Grades only the first capture. An empty list means ExecuteTestcase saved nothing, so the
        /// whole test fails with a setup message.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnRetValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return blnRetValue;
        }

        /// <summary>
        /// Walks a nested chain of lookups. Each missing item fails the sub-result it belongs to
        /// and skips everything nested under it. Sub-results are added to testobj only on the paths
        /// that reach them, so a run may report fewer than seven. Any exception is logged and not
        /// rethrown.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool blnRetValue = false;
            try
            {
                // The second constructor argument is the sub-result number. The numbers follow the
                // order of the checks, although results are added to testobj in a different order.
                QITestResult QITestResult_1 = new QITestResult("TD_1_12_1_4 : Establish communication with BSUT", 1);
                QITestResult QITestResult_2 = new QITestResult("TD_1_12_1_4 : Verify Control Stabilized", 2);
                QITestResult QITestResult_3 = new QITestResult("TD_1_12_1_4 : Verify power signal maintained", 3);
                QITestResult QITestResult_4 = new QITestResult("TD_1_12_1_4 : Verify PLA response", 4);
                QITestResult QITestResult_5 = new QITestResult("TD_1_12_1_4 : Verify PRECT", 5);
                QITestResult QITestResult_6 = new QITestResult("TD_1_12_1_4 : Verify Preceived application after Control is stabilized", 6);
                QITestResult QITestResult_7 = new QITestResult("TD_1_12_1_4 : Monitor PLA responses for atleast 1 minute", 7);

                // Looks for the assertion object in the Power_transfer phase, searching from index
                // 0. Every later phase and packet search is anchored to this phase.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.QI_ASSERTION_OBJ, 0);
                if (qIPhase_PT_360 != null)
                {
                    // Searches backward from the power phase's index, so only a Negotiation phase
                    // that precedes it counts.
                    var NegotiationCheck = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase_PT_360.index);
                    if (NegotiationCheck != null)
                    {
                        // Takes the first QI_MSG330000 message in that negotiation phase. Without
                        // one, sub-result 5 fails and nothing further is checked.
                        var ECAP = NegotiationCheck.qIMsgs.Find(x => x.msgType == MsgType.QI_MSG330000);
                        if (ECAP != null)
                        {
                            // The decoded final PLP is the base for the expected Prect computed
                            // later.
                            double ecapPLP = ECAP.iMsgElements.GetMsgElement(MsgDecodedEnum.msg330000_ECAPFINALPLP).DecodedVal;

                            // The Detach phase is searched starting from the power phase's index,
                            // so only a detach after power transfer counts.
                            QIPhaseControl qIPhase_Detach = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Detach, qIPhase_PT_360.index, 0, MsgType.QI_MSG_DETACH, 0);
                            if (qIPhase_Detach != null)
                            {
                                // Looks for an MPP_FOD assertion strictly between the first
                                // message of the power phase and the first message of the detach
                                // phase. If one is found, the power signal was held until an
                                // offset was applied.
                                var IdealRectV = QIPktData.FWassersionMsgs.Find(
                                              x => x.dStartTime > qIPhase_PT_360.qIMsgs.First().dStartTime
                                              && x.dStartTime < qIPhase_Detach.qIMsgs.First().dStartTime
                                              && x.msgType == ASSERTION_STR.MPP_FOD);
                                if (IdealRectV != null)
                                {
                                    QITestResult_3.UpdateTestResult(TestResult.PASS);
                                    // Sub-result 6 is graded and added here when the offset was
                                    // seen before detach, and it may be graded and added again
                                    // further down.
                                    QITestResult_6.UpdateTestResult(IdealRectV.offsetApplied == expectedOffsetValue ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITestResult_6, IdealRectV, "");
                                    QITestResult_6.UpdateTestDesc($"TPR sent PLA Received power {IdealRectV.offsetApplied}mw offset, Expected offset {expectedOffsetValue}mw");
                                    testobj.AddTest(QITestResult_6);
                                }
                                else
                                {
                                    QITestResult_3.UpdateTestResult(TestResult.FAIL);
                                    QITestResult_3.UpdateTestDesc($"PTx removed the Power signal, before applying offsets");
                                }

                                // Sub-result 3 is mapped to the first detach message whether it
                                // passed or failed, so the report always shows when the signal
                                // dropped.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITestResult_3, qIPhase_Detach.qIMsgs.First(), $"DUT removed the power signal at {StaticHelpers.FormatTime(qIPhase_Detach.qIMsgs.First().dStartTime)}");
                                testobj.AddTest(QITestResult_3);
                            }
                            else
                            {
                                // No detach in the capture means the power-maintained check could
                                // not be judged, so it is NOT_EXECUTED rather than FAIL.
                                QITestResult_3.UpdateTestResult(TestResult.NOT_EXECUTED);
                                QITestResult_3.UpdateTestDesc($"PTx failed to remove the Power signal");
                                testobj.AddTest(QITestResult_3);
                            }

                            // Runs whatever the detach outcome. It searches all assertions for the
                            // load-ramp-complete marker.
                            var msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == ASSERTION_STR.FWMPP_XCE_MPP_FODLOADcomplete);
                            if (msgLOadEnd != null)
                            {
                                // Takes only the first vIdeal-ready assertion that comes after the
                                // load completed. Its absence fails sub-result 2.
                                var xceStart = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLOadEnd.dStartTime && x.msgType == ASSERTION_STR.FWMPP_XCE_MPP_FODvIdealRdy);

                                if (xceStart == null)
                                {
                                    QITestResult_2.UpdateTestResult(TestResult.FAIL);
                                    QITestResult_2.UpdateTestDesc($"Control not stabilized after Load ramp, Verify setup and rerun");
                                    testobj.AddTest(QITestResult_2);
                                    // Returns early, so sub-results 4 to 7 are never added.
                                    // Sub-result 3 was already added above.
                                    return blnRetValue;
                                }
                                QITestResult_2.UpdateTestResult(TestResult.PASS);
                                // Finds the XCE packet in the power phase that precedes the
                                // vIdeal-ready assertion. Its start time anchors the Prect window
                                // and the offset search.
                                var Xce_ = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_PT_360.qIMsgs, xceStart);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITestResult_2, Xce_.GlobalPktIndex, Xce_.dStartTime, Xce_.dStopTime, $"Control Stabilized at {StaticHelpers.FormatTime(Xce_.dStartTime)}");
                                testobj.AddTest(QITestResult_2);

                                double measuredPrect = 0, stableStartTime = 0, stableDuration = 0;
                                // Only the stable power, its start time and its duration are kept.
                                // The first two outputs are discarded.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(Xce_.dStartTime, out _, out _, out measuredPrect, out stableStartTime, out stableDuration, "");
                                if (percentOfPP != 0)
                                {
                                    // Example: with ecapPLP 15 and percentOfPP 50, expectedPrect
                                    // is 7.5. The pass threshold is 95 % of that, 7.125, so a
                                    // measured 7.2 passes and 7.0 fails. There is no upper limit.
                                    double expectedPrect = ecapPLP * percentOfPP / 100;
                                    QITestResult_5.UpdateTestResult(measuredPrect >= expectedPrect - expectedPrect * 0.05 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITestResult_5, Xce_.GlobalPktIndex, stableStartTime, stableStartTime + stableDuration, $" Measured Prect is {measuredPrect.ToString("##.###")}W");
                                    testobj.AddTest(QITestResult_5);
                                }
                                else
                                {
                                    // Set directly so the check below passes. This result is not
                                    // added to testobj on this path.
                                    QITestResult_5.TestResult = TestResult.PASS;
                                }

                                // When Prect fails, sub-results 4, 6 and 7 are skipped entirely.
                                if (QITestResult_5.TestResult == TestResult.PASS)
                                {
                                    List<QIMsg> msgPLAPackets = new List<QIMsg>();

                                    // Takes the first MPP_FOD assertion after the XCE start.
                                    // Without it, sub-result 6 fails and the method returns before
                                    // sub-results 4 and 7 are added.
                                    var MPPFODOffsetApplied = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > Xce_.dStartTime && x.msgType == ASSERTION_STR.MPP_FOD);
                                    
                                    if (MPPFODOffsetApplied == null)
                                    {
                                        QITestResult_6.UpdateTestResult(TestResult.FAIL);
                                        QITestResult_6.UpdateTestDesc($"Tester unable to apply offsets");
                                        testobj.AddTest(QITestResult_6);
                                        return blnRetValue;
                                    }
                                    // Only PLA packets inside the power phase that start after the
                                    // offset was applied are examined.
                                    msgPLAPackets = qIPhase_PT_360.qIMsgs.FindAll(x => x.msgType == MsgType.QI_MSG_PLA && x.dStartTime > MPPFODOffsetApplied.dStartTime);
                                    QIMsg PTxPLAResponse = null;
                                    var MppFod = new List<AssersionMsg>();
                                    bool XCFPktSent = false;
                                    double plaVType = -1, plaIType = -1, plaPType = -1;
                                    double plaVType_P2 = -1, plaIType_P2 = -1, plaPType_P2 = -1;
                                    bool isThrottled = false;
                                    QIMsg valuesinput = null;
                                    // For each PLA packet, checks that an offset preceded it and
                                    // looks at the PTx's reply. The loop stops at the first
                                    // throttled reply.
                                    for (int i = 0; i < msgPLAPackets.Count; i++)
                                    {
                                        // While sub-result 6 is still ONGOING, MppFod is refreshed
                                        // to the MPP_FOD assertions before the current packet. The
                                        // first packet with none marks a FAIL, which freezes
                                        // MppFod at that empty list.
                                        if (QITestResult_6.TestResult == TestResult.ONGOING)
                                        {
                                            MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgPLAPackets[i].dStartTime && x.msgType == ASSERTION_STR.MPP_FOD);
                                            if (MppFod.Count == 0)
                                            {
                                                QITestResult_6.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITestResult_6, msgPLAPackets[i], "TPR failed to apply offset");
                                            }
                                        }

                                        // Finds the PTx reply to this PLA packet. Packets with no
                                        // reply are skipped.
                                        PTxPLAResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT_360.qIMsgs, msgPLAPackets[i], MsgDecodedEnum.msg_XCFPacket);
                                        if (PTxPLAResponse != null)
                                        {
                                            // The values read with the 0.047 and 0.003 arguments
                                            // after the packet stop go into the _P2 variables.
                                            // They serve as the baseline voltage for the throttle
                                            // comparison.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(msgPLAPackets[i].dStopTime, 0.047, 0.003, out plaVType_P2, out plaIType_P2, out plaPType_P2);

                                            if (PTxPLAResponse.msgType == MsgType.XCF_PACKET)
                                            {
                                                XCFPktSent = true;
                                                // Only packets that pass verifyTimingsBeforeShutdown
                                                // with 0.052 are compared. valuesinput then holds
                                                // the last such packet.
                                                if (ObjComm.obj_MPPhelper.verifyTimingsBeforeShutdown(qIPhase_PT_360.qIMsgs, msgPLAPackets[i], 0.052))
                                                {
                                                    valuesinput = msgPLAPackets[i];
                                                    ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(msgPLAPackets[i].dStopTime, 0.024, 0.003, out plaVType, out plaIType, out plaPType);
                                                    // Example: a baseline of 5.00 V and a reading of
                                                    // 5.05 V gives 5.05 ≥ 5.04, so the reply counts as
                                                    // throttled. A reading of 5.03 V does not.
                                                    if (plaVType >= plaVType_P2 + 0.04)
                                                    {
                                                        isThrottled = true;
                                                        FWAppObj.FWHost.WriteToDebugLogger(0, "Pla Volt " + plaVType.ToString("0.####") + "V, Pla_P2 Volt " + plaVType_P2.ToString("0.####") + "V");
                                                        // The break stops the scan at the first throttled
                                                        // packet, so valuesinput and MppFod reflect that
                                                        // packet.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Sub-result 4 passes only if at least one XCF reply was seen
                                    // and one of them was throttled. An XCF reply without
                                    // throttling gives NOT_EXECUTED, and no PLA packets gives
                                    // FAIL.
                                    if (msgPLAPackets.Count > 0)
                                    {
                                        if (XCFPktSent)
                                        {
                                            // The timing window is mapped from 0.024 to 0.047
                                            // after the stop of valuesinput, the same offsets used
                                            // for the two voltage readings.
                                            if (valuesinput != null)
                                                ModuleHelperTPR.Map_TestResult_Timing(QITestResult_4, valuesinput.dStopTime + 0.024, valuesinput.dStopTime + 0.047);
                                            if (isThrottled)
                                            {
                                                QITestResult_4.UpdateTestResult(TestResult.PASS);
                                                QITestResult_4.UpdateTestDesc("PTx throttled while sending NAK to PLA packets");
                                            }
                                            else
                                            {
                                                QITestResult_4.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                QITestResult_4.UpdateTestDesc("Throttle didn't happened atleast once while sending NAK to PLA packet");
                                            }
                                        }
                                        else
                                        {
                                            QITestResult_4.UpdateTestResult(TestResult.NOT_EXECUTED);
                                            QITestResult_4.UpdateTestDesc("PTx didn't sent NAK to PLA packets after applying offset");
                                        }
                                    }
                                    else
                                    {
                                        QITestResult_4.UpdateTestResult(TestResult.FAIL);
                                        QITestResult_4.UpdateTestDesc("PLA packet not found after applying offset");

                                    }

                                    // Uses the full list of PLA packets, even when the scan
                                    // stopped early.
                                    if (msgPLAPackets.Count > 0)
                                    {
                                        // The span runs from the first packet's start to the last
                                        // packet's stop. A span of 60 or less leaves sub-result 7
                                        // unchanged, and it is then left out of the results below
                                        // if still ONGOING.
                                        if (Math.Abs(msgPLAPackets.Last().dStopTime - msgPLAPackets.First().dStartTime) > 60)
                                        {
                                            QITestResult_7.UpdateTestResult(TestResult.PASS);
                                            ModuleHelperTPR.Map_TestResult_Timing(QITestResult_7, msgPLAPackets.First().dStartTime, msgPLAPackets.Last().dStopTime);
                                            QITestResult_7.UpdateTestDesc("TPR monitored PLA packets for at least 1 minute after stabilizing.");
                                        }
                                    }
                                    else
                                    {
                                        QITestResult_7.UpdateTestResult(TestResult.FAIL);
                                        QITestResult_7.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute.");
                                    }

                                    // Unless sub-result 6 already failed, it is graded on the last
                                    // MPP_FOD assertion collected in the loop. If there were no
                                    // PLA packets, MppFod is empty and sub-result 6 is added
                                    // without a new grade.
                                    if (QITestResult_6.TestResult != TestResult.FAIL)
                                    {
                                        if (MppFod.Count > 0)
                                        {
                                            QITestResult_6.UpdateTestResult(MppFod.Last().offsetApplied == expectedOffsetValue ? TestResult.PASS : TestResult.FAIL);
                                            // Looks for the next PLA by message index across the
                                            // whole capture, not only the power phase, so it can
                                            // be mapped as evidence.
                                            var offsetpkt = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.Last().iMsgInd && x.msgType == MsgType.QI_MSG_PLA);
                                            if (offsetpkt != null)
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITestResult_6, offsetpkt, "");
                                            QITestResult_6.UpdateTestDesc($"TPR sent PLA Received power {MppFod[0].offsetApplied}mw offset, Expected offset {expectedOffsetValue}mw");
                                        }
                                    }
                                    testobj.AddTest(QITestResult_6);
                                    // Sub-result 7 is added only once it has been graded PASS or
                                    // FAIL.
                                    if (QITestResult_7.TestResult != TestResult.ONGOING)
                                        testobj.AddTest(QITestResult_7);
                                    testobj.AddTest(QITestResult_4);
                                }


                            }
                            else
                            {
                                QITestResult_2.UpdateTestResult(TestResult.FAIL);
                                QITestResult_2.UpdateTestDesc($"Load ramp was not complete, verify setup and rerun");
                                testobj.AddTest(QITestResult_2);
                            }
                        }
                        else
                        {
                            QITestResult_5.UpdateTestResult(TestResult.FAIL);
                            QITestResult_5.UpdateTestDesc($"Tester unable to send ECAP packet");
                            testobj.AddTest(QITestResult_5);
                        }

                    }

                    else
                    {
                        QITestResult_5.UpdateTestResult(TestResult.FAIL);
                        QITestResult_5.UpdateTestDesc($"BSUT failed to enter 360KHz Negotiation phase");
                        testobj.AddTest(QITestResult_5);
                    }
                }
                else
                {
                    QITestResult_1.UpdateTestResult(TestResult.FAIL);
                    QITestResult_1.UpdateTestDesc($"BSUT failed to enter 360KHz Power transfer phase");
                    testobj.AddTest(QITestResult_1);
                }
            }

            catch (Exception ex)
            {
                // The exception is logged with the test id. Sub-results added before the failure
                // stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(0, testCase.TestId + " --> ValidateSubtest()" + ex);

            }
            // Every path returns blnRetValue unchanged. Outcomes are reported only through
            // testobj.
            return blnRetValue;
        }
    }
}
