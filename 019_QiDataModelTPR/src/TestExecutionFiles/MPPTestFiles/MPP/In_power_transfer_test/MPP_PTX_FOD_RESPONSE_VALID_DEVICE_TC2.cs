/*
 * Drives an MPP power-transmitter test in which the tester loads the PTx to a percentage of its
 * potential power, guides the operator to place it, and captures the message stream. It then
 * grades up to seven sub-results from the captured phases and assertions: phase entry, control
 * stabilization, signal removal, NAK-and-throttle response to PLA packets, rectified power, the
 * applied offset and PLA monitoring time. ExecuteTestcase must run before ValidateTest, because it
 * fills qIvalidationhelpers and sets percentOfPP, which ValidateSubTest reads. Sub-results are
 * added to the parent result only on the branches that reach them, so a run stopped early reports
 * only the step that blocked.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    /// <summary>
    /// Test Case ID: MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2
    /// </summary>
    public class MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2 : TCExecutionAbstract
    {

        /// <summary>
        /// Sub-test percentage taken from the test-case enum in ExecuteTestcase; it picks the load
        /// level and, when zero, skips the Prect check in ValidateSubTest.
        /// </summary>
        int percentOfPP = 0;
        /// <summary>
        /// Offset, reported in mW in the descriptions, that the offset read from an offset
        /// assertion must equal exactly for sub-result 6 to pass.
        /// </summary>
        double expectedOffsetValue = 669;
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// No precondition is checked; validation is always allowed to proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Runs the operator-guided capture and stores one validation helper built from the updated
        /// messages; ValidateTest later reads that helper.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool returnVal = false;

            // The service is started before the selection check and stopped after it, so
            // Stop_Service runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value is passed to the tester start, both user interactions and
                // the stored helper, so all of them refer to one coil.
                CoilType coil = CoilType.Max_2cmed_Extended_Foreign_Object_L1;
                string position = CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);
                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK,
                         System.Windows.Forms.MessageBoxIcon.Asterisk);

                // The sub-test ID from the enum is used as the percentage of potential power, so
                // it must be one of the values the tester load setup accepts.
                percentOfPP = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);

                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(percentOfPP);

                // The test is started in the detach-pending phase, so the captured stream is
                // expected to end in a Detach phase, which ValidateSubTest looks for.
                ObjComm.startTestCase_MPP(3, coil, MPP_TestCase_Phase.MPP_Detach_TC_pending_phase);
                // Popups are turned off only for the two scripted interactions below, and the
                // saved setting is put back afterwards so later prompts behave as before.
                bool enable_popup = CommonHelper.Enable_Popup;
                CommonHelper.Enable_Popup = false;
                ObjComm.Pol_UserInteractions(TestAction.StartTestCase, coil, false);
                ObjComm.Pol_UserInteractions(TestAction.Turnoff_power_transfer, coil, false);
                CommonHelper.Enable_Popup = enable_popup;
                // The operator is asked to place the PTx only after the test is started and power
                // transfer is turned off, so the capture covers a fresh placement.
                FWAppObj.FWHost.ShowMessage("Please click OK and place the PTx on the TPR at position " + position, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK,
                   System.Windows.Forms.MessageBoxIcon.Asterisk);

                // Blocks until valid messages arrive under the given counts, passing an empty
                // status message and the current update count as the starting point.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The helper keeps the captured messages with no compliance subtest; ValidateTest
                // reads only the first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coil));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return returnVal;
        }

        /// <summary>
        /// Grades the first captured helper; with nothing captured, the whole test is marked
        /// Blocked with a setup hint instead.
        /// </summary>
        public override bool ValidateTest()
        {
            bool returnVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return returnVal;
        }

        /// <summary>
        /// Walks the captured phases in order: 360kHz power transfer, then the negotiation before
        /// it, then the Detach after it, then the load and settle assertions. Each missing item
        /// blocks or fails the matching sub-result and stops the deeper checks. Sub-results start
        /// unset, and later code compares against TestResult.NS to tell whether one has already
        /// been decided.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool returnVal = false;
            try
            {
                double user_interaction_Itolerance = 0.010;//10mw
                double control_error_tolerance = 0.05;
                switch (percentOfPP)
                {
                    case 0: control_error_tolerance = 0.05 - user_interaction_Itolerance; break;
                    case 25: control_error_tolerance = 0.312 - user_interaction_Itolerance; break;
                    case 50: control_error_tolerance = 0.625 - user_interaction_Itolerance; break;
                    case 75: control_error_tolerance = 0.803 - user_interaction_Itolerance; break;
                    case 100: control_error_tolerance = 1.071 - user_interaction_Itolerance; break;
                }

                // Seven sub-results are built, each with the spec test ID and its own index; only
                // those that reach an AddTest call appear in testobj.
                QITestResult testcase1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with PTx", 1);
                QITestResult testcase2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Stabilized", 2);
                QITestResult testcase3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power signal maintained", 3);
                QITestResult testcase4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PLA response", 4);
                QITestResult testcase5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PRECT", 5);
                QITestResult testcase6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Preceived application after Control is stabilized", 6);
                QITestResult testcase7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor PLA responses for atleast 1 minute", 7);

                // Finds the 360kHz power-transfer phase expected to carry the FWMSGWAITTIME
                // message; its index anchors the searches for the negotiation and detach phases.
                QIPhaseControl PhaseControl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl,
                                                                                            Phase_Type.i360kHzpowertransfer,
                                                                                            0, 0,
                                                                                            MsgType.FWMSGWAITTIME,
                                                                                        0);

                if (PhaseControl != null)
                {
                    // Searches back from the power-transfer index for the negotiation phase, which
                    // holds the PTx capability data.
                    QIPhaseControl PhaseControl_Neg = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl,
                                                                                              Phase_Type.i360kHzNegotiation,
                                                                                              PhaseControl.index);

                    if (PhaseControl_Neg != null)
                    {
                        // The XID message from negotiation supplies Maximum_power, which is the
                        // base for the expected Prect.
                        QIMsg XID_rx = PhaseControl_Neg.qIMsgs.Find(x => x.msgType == MsgType.XIDrx);

                        if (XID_rx != null)
                        {
                            double max_operating_power = XID_rx.iMsgElements.GetMsgElement(MsgDecodedEnum.Maximum_power).DecodedVal;

                            // Looks for a Detach phase after power transfer that carries an
                            // EPT_Fod message; finding it means the PTx removed the power signal.
                            QIPhaseControl PhaseControl_Detach = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl,
                                                                                            Phase_Type.iDetach,
                                                                                            PhaseControl.index, 0,
                                                                                            MsgType.EPT_Fod,
                                                                                        0);

                            if (PhaseControl_Detach != null)
                            {
                                // An offset assertion strictly between the first power-transfer
                                // message and the first detach message means the offset was
                                // applied before the signal dropped. That passes sub-result 3 and
                                // lets sub-result 6 be decided here.
                                AssersionMsg WPCext_appplied = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > PhaseControl.qIMsgs.First().dStartTime && x.dStartTime < PhaseControl_Detach.qIMsgs.First().dStartTime &&
                                                                        x.msgType == MsgType.TaskBoardIA);

                                if (WPCext_appplied != null)
                                {
                                    testcase3.UpdateTestResult(TestResult.PASS);

                                    // The offset read from the assertion is compared with ==
                                    // against 669, so any other value, however close, fails
                                    // sub-result 6.
                                    ObjComm.obj_MPPhelper.getOffsetValue(WPCext_appplied, out double offset, out double timing);

                                    if (offset == expectedOffsetValue)
                                        testcase6.UpdateTestResult(TestResult.PASS);
                                    else
                                        testcase6.UpdateTestResult(TestResult.FAIL);

                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase6, WPCext_appplied, "");
                                    testcase6.UpdateTestDesc(string.Format("TPR sent PLA Received power {0}mw offset, Expected offset {1}mw", offset, expectedOffsetValue));

                                    // Once sub-result 6 is set here it is no longer NS, so the PLA
                                    // loop below never refills MppFod and the later offset block
                                    // is skipped.
                                    testobj.AddTest(testcase6);
                                }
                                else
                                {
                                    testcase3.UpdateTestResult(TestResult.Blocked);
                                    testcase3.UpdateTestDesc("PTx removed the Power signal, before applying offsets");
                                }

                                // Sub-result 3 is mapped to the first detach message whether it
                                // passed or was blocked, so the report shows when the signal was
                                // removed.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase3, PhaseControl_Detach.qIMsgs.First(), "DUT removed the power signal at " + StaticHelpers.FormatTime(PhaseControl_Detach.qIMsgs.First().dStartTime));
                            }
                            else
                            {
                                // No Detach phase means the PTx kept power on, which fails
                                // sub-result 3.
                                testcase3.UpdateTestResult(TestResult.FAIL);
                                testcase3.UpdateTestDesc("PTx failed to remove the Power signal");
                            }

                            // The load ramp must have ended before control can be judged stable;
                            // without Load_End, sub-result 2 is blocked below.
                            AssersionMsg msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Load_End);

                            if (msgLOadEnd != null)
                            {
                                QIMsg XCE_pkt = null;
                                // Only a PowerSettle assertion after Load_End counts as control
                                // stabilizing after the ramp.
                                AssersionMsg assertionMsgPowerSettle = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLOadEnd.dStartTime && x.msgType == MsgType.PowerSettle);
                                if (assertionMsgPowerSettle != null)
                                {

                                    testcase2.UpdateTestResult(TestResult.PASS);
                                    // The XCE packet just before the settle assertion marks the
                                    // stabilization time; its start time anchors the
                                    // rectified-power reading and the search for the offset
                                    // assertion.
                                    XCE_pkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(PhaseControl.qIMsgs, assertionMsgPowerSettle);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase2, XCE_pkt.GlobalPktIndex, XCE_pkt.dStartTime, XCE_pkt.dStopTime, "Control Stabilized at " + StaticHelpers.FormatTime(XCE_pkt.dStartTime));
                                    testobj.AddTest(testcase2);

                                    double i_prect = 0, t_prect = 0, prect = 0, prectTimestamp = 0, cnt = 0;

                                    // Reads the stable rectified values around the XCE start;
                                    // prect is compared below, and prectTimestamp plus cnt bound
                                    // the mapped time range.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCE_pkt.dStartTime, out i_prect, out t_prect, out prect, out prectTimestamp, out cnt);

                                    if (percentOfPP != 0)
                                    {
                                        // Expected Prect is Maximum_power scaled by the
                                        // percentage, with 5% slack below it. For example, 15 at
                                        // 50% gives 7.5 and a threshold of 7.125. A shortfall
                                        // marks sub-result 5 Blocked rather than failed.
                                        double expectedPrect = (max_operating_power * percentOfPP / 100);
                                        if (prect >= expectedPrect - (expectedPrect * 0.05)) //ideal is -ve 5%
                                            testcase5.UpdateTestResult(TestResult.PASS);
                                        else
                                            testcase5.UpdateTestResult(TestResult.Blocked);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase5, XCE_pkt.GlobalPktIndex, prectTimestamp, prectTimestamp + cnt, " Measured Prect is " + prect.ToString("##.###") + "W");
                                        testobj.AddTest(testcase5);
                                    }
                                    else
                                        testcase5.TestResult = TestResult.PASS;

                                    // At 0% the Prect check is forced to PASS without being
                                    // reported, so the PLA checks still run.
                                    if (testcase5.TestResult == TestResult.PASS)
                                    {
                                        List<QIMsg> msgPLAPackets = new List<QIMsg>();

                                        // The PLA checks need an offset assertion after
                                        // stabilization; without one, sub-result 6 is blocked and
                                        // the method returns at once, reporting nothing for
                                        // sub-results 3, 4 and 7.
                                        AssersionMsg MPP_FOD = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > XCE_pkt.dStartTime && x.msgType == MsgType.TaskBoardIA);

                                        if (MPP_FOD == null)
                                        {
                                            testcase6.UpdateTestResult(TestResult.Blocked);
                                            testcase6.UpdateTestDesc("Tester unable to apply offsets");
                                            testobj.AddTest(testcase6);
                                            return returnVal;
                                        }

                                        // Only PLA packets in the power-transfer phase that start
                                        // after the offset assertion are graded.
                                        msgPLAPackets = PhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.PLA_MPP && x.dStartTime > MPP_FOD.dStartTime);

                                        QIMsg nak = null;
                                        List<AssersionMsg> MppFod = new List<AssersionMsg>();

                                        bool nak_found = false;
                                        bool throttling = false;
                                        QIMsg apkt = null;
                                        // window is the largest rise, in watts, between the two
                                        // power readings that still counts as throttling.
                                        double actualVoltage = 0, actualVoltage1 = 0, expPower = 0, expPower1 = 0,
                                            expPower2 = 0, expPower3 = 0, window = 0.050;
                                        double min_tW, max_tW, tOFF;
                                        bool voltagePrint = true;

                                        // Provides the two measuring times after a packet and the
                                        // off time used with each.
                                        ObjComm.obj_MPPhelper.getThrottleMeasuringTiming(out min_tW, out max_tW, out tOFF);
                                        for (int j = 0; j < msgPLAPackets.Count; j++)
                                        {
                                            // While sub-result 6 is undecided, MppFod is rebuilt
                                            // for each packet from the offset assertions before
                                            // it; the block at the end reads its last entry.
                                            if (testcase6.TestResult == TestResult.NS)
                                            {
                                                // MppFod keeps the offset assertions before the
                                                // latest PLA packet checked. The block at the end
                                                // reads the most recent one, MppFod.Last().
                                                MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgPLAPackets[j].dStartTime && x.msgType == MsgType.TaskBoardIA);
                                                // No offset assertion before this packet blocks
                                                // sub-result 6 at this packet; the result then stops
                                                // being NS, so this happens at most once.
                                                if (MppFod.Count == 0)
                                                {
                                                    testcase6.UpdateTestResult(TestResult.Blocked);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase6, msgPLAPackets[j], "TPR unable to apply offset");
                                                    testobj.AddTest(testcase6);
                                                }
                                            }
                                            // A NOT_0_ACK response to a PLA packet is the NAK that
                                            // sub-result 4 requires.
                                            nak = ObjComm.obj_MPPhelper.GetQImessageResponse(PhaseControl.qIMsgs, msgPLAPackets[j], MsgDecodedEnum.PLA);
                                            if (nak != null && nak.msgType == MsgType.NOT_0_ACK)
                                            {
                                                nak_found = true;
                                                // Power is measured only when the timing check for
                                                // this NAK passes with the 0.052 limit; otherwise
                                                // the NAK still counts but no throttle is looked
                                                // for.
                                                if (ObjComm.obj_MPPhelper.verifyTimingsBeforeShutdown(PhaseControl.qIMsgs, msgPLAPackets[j], 0.052))
                                                {
                                                    apkt = msgPLAPackets[j];
                                                    // The two calls measure after the packet at the
                                                    // minimum and maximum times, and the second power
                                                    // value of each is compared.
                                                    ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(msgPLAPackets[j].dStopTime, min_tW, tOFF, out actualVoltage, out expPower, out expPower2);
                                                    ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(msgPLAPackets[j].dStopTime, max_tW, tOFF, out actualVoltage1, out expPower1, out expPower3);
                                                    // A rise of at most window counts as throttling, a
                                                    // drop included. For example, 1.200 W then 1.230 W
                                                    // gives 0.030, which is 0.050 or less. The loop
                                                    // stops at the first throttle, leaving apkt on that
                                                    // packet.
                                                    double diff = expPower3 - expPower2;

                                                    if (diff <= window)
                                                    {
                                                        throttling = true;
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrMsg, string.Format("PLA Power1 {0}W, PLA Power2 {1}W, PLA pkt time - {2}", expPower2.ToString("0.####"), expPower3.ToString("0.####"), msgPLAPackets[j].dStopTime));
                                                        if (voltagePrint)
                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrMsg, string.Format("PLA volt_1 {0}V, PLA volt_2 {1}W, PLA pkt time - {2}", actualVoltage.ToString("0.####"), actualVoltage1.ToString("0.####"), msgPLAPackets[j].dStopTime));
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // Sub-result 4 passes only when a NAK was seen and a
                                        // throttle found; a NAK without throttle or no NAK at all
                                        // fails it, and no PLA packets blocks it.
                                        if (msgPLAPackets.Count > 0)
                                        {
                                            if (nak_found)
                                            {
                                                // The mapped range runs 24 to 47 ms after the end of
                                                // the last packet that passed the timing check, not
                                                // necessarily the throttled one unless the loop
                                                // broke.
                                                if (apkt != null)
                                                    ModuleHelperTPR.Map_TestResult_Timing(testcase4, apkt.dStopTime + 0.024, apkt.dStopTime + 0.047);

                                                if (throttling)
                                                {
                                                    testcase4.UpdateTestResult(TestResult.PASS);
                                                    testcase4.UpdateTestDesc("PTx throttled while sending NAK to PLA packets");
                                                }
                                                else
                                                {
                                                    testcase4.UpdateTestResult(TestResult.FAIL);
                                                    testcase4.UpdateTestDesc("Throttle didn't happened atleast once while sending NAK to PLA packet");
                                                }

                                            }
                                            else
                                            {
                                                testcase4.UpdateTestResult(TestResult.FAIL);
                                                testcase4.UpdateTestDesc("PTx didn't sent NAK to PLA packets after applying offset");
                                            }
                                        }
                                        else
                                        {
                                            testcase4.UpdateTestResult(TestResult.Blocked);
                                            testcase4.UpdateTestDesc("PLA packet not found after applying offset");
                                        }

                                        if (msgPLAPackets.Count > 0)
                                        {
                                            // Monitoring time spans from the start of the first
                                            // PLA packet to the end of the last. Only more than 60
                                            // s passes; a shorter span leaves sub-result 7 NS, so
                                            // it is not reported.
                                            double time = Math.Abs(msgPLAPackets.Last().dStopTime - msgPLAPackets.First().dStartTime);
                                            if (time > 60)
                                            {
                                                testcase7.UpdateTestResult(TestResult.PASS);
                                                ModuleHelperTPR.Map_TestResult_Timing(testcase7, msgPLAPackets.First().dStartTime, msgPLAPackets.Last().dStopTime);
                                                testcase7.UpdateTestDesc("TPR monitored PLA packets for at least 1 minute after stabilizing.");

                                            }
                                        }
                                        else
                                        {
                                            testcase7.UpdateTestResult(TestResult.Blocked);
                                            testcase7.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute.");
                                        }


                                        // When sub-result 6 is still undecided, the last offset
                                        // assertion before the last examined packet is graded with
                                        // the same exact comparison.
                                        if (testcase6.TestResult != TestResult.Blocked)
                                        {
                                            if (MppFod.Count > 0)
                                            {
                                                ObjComm.obj_MPPhelper.getOffsetValue(MppFod.Last(), out double offset, out double timing);

                                                if (offset == expectedOffsetValue)
                                                    testcase6.UpdateTestResult(TestResult.PASS);
                                                else
                                                    testcase6.UpdateTestResult(TestResult.FAIL);

                                                // The PLA packet mapped for sub-result 6 is the
                                                // first in the whole capture whose message index
                                                // follows that assertion.
                                                QIMsg PLA_pkt = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.Last().iMsgInd && x.msgType == MsgType.PLA_MPP);
                                                if (PLA_pkt != null)
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase6, PLA_pkt, "");

                                                testcase6.UpdateTestDesc(string.Format("TPR sent PLA Received power {0}mw offset, Expected offset {1}mw",
                                                    offset, expectedOffsetValue));

                                                testobj.AddTest(testcase6);
                                            }
                                        }

                                        if (testcase7.TestResult != TestResult.NS)
                                            testobj.AddTest(testcase7);

                                        // Sub-results 3 and 4 are both added when they agree on
                                        // passing or not passing; when they disagree, only the
                                        // passing one is added.
                                        if ((testcase3.TestResult == TestResult.PASS) && (testcase4.TestResult == TestResult.PASS) || (testcase3.TestResult != TestResult.PASS) && (testcase4.TestResult != TestResult.PASS))
                                        {
                                            testobj.AddTest(testcase3);
                                            testobj.AddTest(testcase4);
                                        }
                                        else if ((testcase3.TestResult == TestResult.PASS) && (testcase4.TestResult != TestResult.PASS))
                                            testobj.AddTest(testcase3);
                                        else if ((testcase3.TestResult != TestResult.PASS) && (testcase4.TestResult == TestResult.PASS))
                                            testobj.AddTest(testcase4);
                                    }
                                }
                                else
                                {

                                    testcase2.UpdateTestResult(TestResult.Blocked);
                                    testcase2.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun");
                                    testobj.AddTest(testcase2);
                                }
                            }
                            else
                            {
                                testcase2.UpdateTestResult(TestResult.Blocked);
                                testcase2.UpdateTestDesc("Load ramp was not complete, verify setup and rerun");
                                testobj.AddTest(testcase2);
                            }
                        }
                        else
                        {
                            testcase5.UpdateTestResult(TestResult.Blocked);
                            testcase5.UpdateTestDesc("Tester unable to send ECAP packet");
                            testobj.AddTest(testcase5);
                        }
                    }
                    else
                    {
                        testcase5.UpdateTestResult(TestResult.Blocked);
                        testcase5.UpdateTestDesc("PTx failed to enter 360kHz Negotiation phase");
                        testobj.AddTest(testcase5);
                    }
                }
                else
                {
                    testcase1.UpdateTestResult(TestResult.Blocked);
                    testcase1.UpdateTestDesc("PTx failed to enter 360kHz Power transfer phase");
                    testobj.AddTest(testcase1);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with the test ID, and the sub-results already added to
                // testobj stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrMsg, testCase.TestId + " --> " + "ValidateSubtest()" + e);
            }
            return returnVal;
        }

    }
}
