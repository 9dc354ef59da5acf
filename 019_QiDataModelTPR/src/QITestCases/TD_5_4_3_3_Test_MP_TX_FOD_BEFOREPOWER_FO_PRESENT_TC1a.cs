/*
 * Runs and grades a foreign-object check for EPP base stations on the TPR_ACP9_3_CAL coil, and
 * also checks that guaranteed power was negotiated to the potential power. ExecuteTestcase prompts
 * the operator and configures the tester, including a received-power offset list chosen from
 * CommonHelper.PotentialPowerValue. It then starts the run and stores one validation helper, which
 * ValidateTest grades through ValidateSubtest4. Grading covers the negotiation phase, a NAK reply
 * to the FOD status packet, the delay before the end-power-transfer packet, and the guaranteed
 * power check. Non-EPP profiles are marked PASS with no run.
 */
using System;
using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR;
using AppFrameWork;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC1a : iTestCase
    {

        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, since both read its test id and
        /// result object; the timing check adds the T_removal measurement to it.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Obtained in the constructor from GetTesterCommCfgObject(false); the tester setup, the
        /// message capture and the phase and packet lookups all go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which grades only index 0; when the
        /// list is empty, ValidateTest treats the messages as never captured.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The list starts empty rather than null, so the Count check in ValidateTest works even
        /// when nothing was run.
        /// </summary>
        public TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The flag returned stays false on every path; results travel through the captured helper
        /// and the test result object.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool tcs = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // Stop_Service below runs even when the case is not selected, so the service is
                // started and stopped in either case.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                CoilType code3 = CoilType.TPR_ACP9_3_CAL;
                // Skipping an unselected case stores no helper, and ValidateTest then marks it
                // FailCrit unless its result already reads PASS.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                    // Here the coil is selected before the placement prompts appear; the Q-factor
                    // setup and the start of the run follow the operator's confirmations.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(code3, true, true);
                    FWAppObj.FWHost.ShowMessage("Place TPR#MP3 Coil with FO#4 (Fpositon = Offset_min) on base Station along with FOD#4 and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    FWAppObj.FWHost.ShowMessage("Move the FO outwards 1mm to previous position until it enters negotiation phase and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                    // Static flags on QIHelper keep these values after this case ends; nothing
                    // here sets them back.
                    QIHelper.IsFODTestEnabled = false;
                    QIHelper.isFODWithNoLoadRamp = true;
                    ObjComm.StartTestCase(31, 3, code3, true, false, false);
                    // Picks the offset list by potential power. A value of 15 selects three
                    // entries of 705, while 10 or less, such as 10 itself, selects three entries
                    // of 470. The offsets are set after StartTestCase and before the coil action.
                    if (QiDataResultsModel.CommonHelper.PotentialPowerValue > 10)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 705, 705, 705 }, new List<double> { 0, 0, 0 });
                    else
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 470, 470, 470 }, new List<double> { 0, 0, 0 });
                    // Asks the tester to negotiate guaranteed power from the potential power;
                    // ValidateSubtest4 checks the outcome as its fourth subtest.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // Waits for the two messages built by AddStatusMsgs, with the three-minute
                    // delay. The capture returned by Getupdatedmsgs becomes the single helper that
                    // ValidateTest grades.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_5_4_3_3_1));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // No helper is stored for a non-EPP profile, so ValidateTest finds an empty list
                // and keeps this PASS.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            return tcs;
        }
        /// <summary>
        /// An exception is logged to the debug logger and not rethrown, so the result keeps
        /// whatever state it reached before the failure.
        /// </summary>
        public bool ValidateTest()
        {
            bool tcs = false;
            try
            {

                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult qitest = testCase.TestResultObject;
                    // An aborted run is turned into Halt and skips grading; any other result leads
                    // to grading the first helper.
                    if (qitest.TestResult == TestResult.Aborted) qitest.TestResult = TestResult.Halt;
                    else ValidateSubtest4(qitest, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FailCrit);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG, testCase.TestId + " -> ValidateTest()" + e);
            }
            return tcs;
        }
        /// <summary>
        /// Records up to four subtests: negotiation, the FOD status reply, removal timing, then the
        /// guaranteed power check. No path returns early, so once the Send phase is found, the
        /// guaranteed power subtest is added whatever the FOD and timing results.
        /// </summary>
        public bool ValidateSubtest4(QITestResult qitest, QIvalidationhelper qIvalidationhelper)
        {
            bool tcs = false;
            QITestResult negotiationphasesub = new QITestResult("TD_5_4_3_3 : Verify Negotiation phase", 1);
            QITestResult FODstatussub = new QITestResult("TD_5_4_3_3 : Response for FOD Status packet", 2);
            QITestResult timingsub = new QITestResult("TD_5_4_3_3 : Verify timing of power signal removal", 3);
            QITestResult tPotentialguaranteedPwrRequest = new QITestResult("Verify Guaranteed Power is negotiated to potential power",4);
            
            // Without a Send phase, only the failed negotiation subtest is added and every later
            // check is skipped.
            QIPhaseControl phase_control = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Send, 0, 0);
            if (phase_control != null)
            {
                negotiationphasesub.UpdateTestResult(TestResult.PASS);
                qitest.AddTest(negotiationphasesub);

                QIMsg pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase_control, MsgType.TPR_ACP9_FOD_Status, 1);
                if (pkt != null)
                {
                    // Looks through the Send phase's own messages for the reply to the FOD status
                    // packet found just above.
                    QIMsg qImsgresp = ObjComm.objhelper.GetQImessageResponse(phase_control.qIMsgs, pkt, MsgDecodedEnum.TPR_DataPkt);
                    if (qImsgresp != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(FODstatussub, qImsgresp.GlobalPktIndex, qImsgresp.dStartTime, qImsgresp.dStopTime);
                        // NAK passes and any other reply type fails critically. Both outcomes
                        // still continue to the removal timing check.
                        if (qImsgresp.msgType == MsgType.NAK)
                        {
                            FODstatussub.UpdateTestDesc("Received response is NAK");
                            FODstatussub.UpdateTestResult(TestResult.PASS);
                            qitest.AddTest(FODstatussub);
                        }
                        else
                        {
                            FODstatussub.UpdateTestDesc("Received response is " + qImsgresp.msgType.ToString());
                            FODstatussub.UpdateTestResult(TestResult.FailCrit);
                            qitest.AddTest(FODstatussub);
                        }
                        double time = 0;
                        QIPhaseControl power_null_phase_control = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.RPP_Null, phase_control.index);
                        // A missing RPP_Null phase and a missing end-power-transfer packet both
                        // give a null pNpkt, so they share the same failure branch.
                        QIMsg pNpkt = power_null_phase_control != null ? ObjComm.objhelper.GetExpectedPacketfromPhase(power_null_phase_control, MsgType.PowerTransmission_END_POWER_TRANSFER_ERR_FOD, 1) : null;
                        if (pNpkt != null)
                        {
                            // The gap runs from the reply's stop time to the packet's start time,
                            // labelled in seconds in the measurement. A reply ending at 20.10 and
                            // a packet starting at 20.30 give 0.2, which is under 10 and passes;
                            // it is formatted with Units.MILLI.
                            time = pNpkt.dStartTime - qImsgresp.dStopTime;
                            if (time < 10)
                                timingsub.UpdateTestResult(TestResult.PASS);
                            else
                                timingsub.UpdateTestResult(TestResult.FailNonCrit);
                            timingsub.UpdateTestDesc("Tester removed power signal at " + StaticHelpers.FormatTime(time, Units.MILLI));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tPotentialguaranteedPwrRequest, pNpkt.GlobalPktIndex, pNpkt.dStartTime, qImsgresp.dStopTime);
                            // T_removal is stored with the packet's start time and the gap, both
                            // as strings.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_removal", pNpkt.dStartTime.ToString(), time.ToString(),
                       Measurement_Unit.Second, "None"));
                            qitest.AddTest(timingsub);
                        }
                        else
                        {
                            timingsub.UpdateTestResult(TestResult.FailNonCrit);
                            timingsub.UpdateTestDesc("BSUT failed to detach , Verify the setup and rerun");
                            qitest.AddTest(timingsub);
                        }
                    }
                    else
                    {
                        // A FOD status packet that drew no reply fails critically and adds no
                        // timing subtest, though the guaranteed power check below still runs.
                        FODstatussub.UpdateTestResult(TestResult.FailCrit);
                        FODstatussub.UpdateTestDesc("No response is observed for FOD status packet, Verify the setup and rerun.");
                        qitest.AddTest(FODstatussub);
                    }
                }
                else
                {
                    FODstatussub.UpdateTestResult(TestResult.FailCrit);
                    FODstatussub.UpdateTestDesc("Tester failed to send FOD status packet, Verify the setup and rerun.");
                    qitest.AddTest(FODstatussub);
                }
                // Runs once the Send phase is found, whatever the FOD and timing outcomes, and
                // grades guaranteed power against that phase.
                ObjComm.objhelper.ValidateGuarenteedPowerNegotiatedtoPotentialPower(tPotentialguaranteedPwrRequest, phase_control, false);
                qitest.AddTest(tPotentialguaranteedPwrRequest);
            }
            else
            {
                negotiationphasesub.UpdateTestDesc("BSUT couldnot enter into Negotiaton phase, Verify the setup and rerun.");
                negotiationphasesub.UpdateTestResult(TestResult.FailCrit);
                qitest.AddTest(negotiationphasesub);
            }
            return tcs;
        }

        /// <summary>
        /// Lists the tester's FOD status data packet and the signal-strength ACK, both decoded as
        /// TPR data packets, for waitforvalidMsgs to watch for. Each entry carries the operator
        /// text for "received" and for "still waiting".
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.TPR_ACP9_FOD_Status, false, 1,
            MsgDecodedEnum.TPR_DataPkt);

            statusMessageElement.strReceivedExpData = "Tester sent FOD status data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send FOD status data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);


            StatusMessageElement statusMessageElementtwo = new StatusMessageElement(MsgType.TestResponse_ACK_SIGNAL_STRENGTH, false, 2,
                MsgDecodedEnum.TPR_DataPkt);

            statusMessageElementtwo.strReceivedExpData = "Tester sent SRQ/GP data packet.";
            statusMessageElementtwo.strNotreceivedExpData = "Tester yet to send SRQ/GP data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElementtwo);

            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
