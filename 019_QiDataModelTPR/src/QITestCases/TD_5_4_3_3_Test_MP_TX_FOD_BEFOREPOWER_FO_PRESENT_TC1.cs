/*
 * Runs and grades a foreign-object check for EPP base stations. ExecuteTestcase prompts the
 * operator to place the coil and object, configures the tester, starts the run and stores the
 * captured messages as one validation helper. ValidateTest then grades that helper through
 * ValidateSubtest3. The two calls share the qIvalidationhelpers list, so ExecuteTestcase must run
 * first. Grading finds the negotiation Send phase, checks that the tester's FOD status packet drew
 * a NAK, and times how soon the end-power-transfer packet followed that reply. Non-EPP profiles
 * are marked PASS without any run.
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
    public class TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC1 : iTestCase
    {
         
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, since both read its test id and
        /// result object; the timing check also adds the T_removal measurement to it.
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
        /// Filled by the constructor from GetTesterCommCfgObject(false); the tester control and the
        /// packet lookups here go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, and ValidateTest grades only the
        /// first entry; an empty list tells ValidateTest that nothing was captured.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Creating the list empty lets ValidateTest read its Count even when no run was captured.
        /// </summary>
        public TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The returned flag stays false on every path; the outcome is carried by the captured
        /// messages and by the result object.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool tcs = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // Start_Service and Stop_Service bracket the run. Stop_Service runs even when the
                // case is not selected, so an unselected case starts and stops the service without
                // touching the coil.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                CoilType code3 = CoilType.TPR_ACP9_1_CAL;
                // Only a selected case runs. Otherwise no helper is stored, and ValidateTest marks
                // the case FailCrit unless its result is already PASS.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    code3 = CoilType.TPR_ACP9_1_CAL;
                    // Clears what the previous test case left behind before the coil is chosen and
                    // the tester is configured.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                    // The operator confirms the coil and object placement through these two
                    // prompts before the coil is selected and the run starts.
                    FWAppObj.FWHost.ShowMessage("Place TPR#7 Coil with FO#4(Fpositon = Offset_min) on base Station along with FOD#4 and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    FWAppObj.FWHost.ShowMessage("Note : Move the FO outwards 1mm to previous position until it enters negotiation phase and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(code3, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                    // These are static flags on QIHelper, so they stay set after this case
                    // returns; nothing here restores them.
                    QIHelper.IsFODTestEnabled = false;
                    QIHelper.isFODWithNoLoadRamp = true;
                    ObjComm.StartTestCase(31, 2, code3, true, false, false);
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true, 0);
                    // Waits for the messages listed by AddStatusMsgs, passing the three-minute
                    // delay. Getupdatedmsgs then hands the capture to a new helper tagged as
                    // subtest TD_5_4_3_3_1.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_5_4_3_3_1));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // A non-EPP profile passes without a run. Because no helper is added, ValidateTest
                // sees an empty list and leaves this PASS in place.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            return tcs;
        }
        /// <summary>
        /// Any exception is written to the debug log and swallowed, which leaves the result as it
        /// stood when the throw happened; the returned flag stays false.
        /// </summary>
        public bool ValidateTest()
        {
            bool tcs = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult qitest = testCase.TestResultObject;
                    // An aborted run becomes Halt and no subtest is graded; otherwise only the
                    // first helper is graded.
                    if (qitest.TestResult == TestResult.Aborted) qitest.TestResult = TestResult.Halt;
                    else ValidateSubtest3(qitest, qIvalidationhelpers[0]);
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
        /// Adds up to three subtests to qitest, in order: negotiation, the FOD status reply, then
        /// removal timing. Each failure stops the later checks, except that a non-NAK reply still
        /// goes on to the timing check.
        /// </summary>
        public bool ValidateSubtest3(QITestResult qitest, QIvalidationhelper qIvalidationhelper)
        {
            bool tcs = false;
            QITestResult negotiationphasesub = new QITestResult("TD_5_4_3_3 : Verify Negotiation phase", 1);
            QITestResult FODstatussub = new QITestResult("TD_5_4_3_3 : Response for FOD Status packet", 2);
            QITestResult timingsub = new QITestResult("TD_5_4_3_3 : Verify timing of power signal removal",3);

            // Looks up the Send phase among the captured phases. If none is found, the base
            // station is taken never to have reached negotiation, and only that subtest is
            // recorded.
            QIPhaseControl phase_control = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Send, 0, 0);
            if (phase_control != null)
            {
                negotiationphasesub.UpdateTestResult(TestResult.PASS);
                qitest.AddTest(negotiationphasesub);

                // Finds the tester's FOD status packet in that phase; GetQImessageResponse then
                // searches the same phase's messages for the reply to it.
                QIMsg pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase_control, MsgType.TPR_ACP9_FOD_Status, 1);
                if (pkt != null)
                {
                    QIMsg qImsgresp = ObjComm.objhelper.GetQImessageResponse(phase_control.qIMsgs, pkt, MsgDecodedEnum.TPR_DataPkt);
                    if (qImsgresp != null)
                    {
                        // The reply's packet index and its start and stop times are recorded on
                        // the FOD subtest, whatever the reply type.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(FODstatussub, qImsgresp.GlobalPktIndex, qImsgresp.dStartTime, qImsgresp.dStopTime);
                        // A NAK is the passing reply and any other type is a critical failure, yet
                        // the removal timing below is checked either way.
                        if (qImsgresp.msgType == MsgType.NAK)
                        {
                            FODstatussub.UpdateTestDesc("Received response is NAK");
                            FODstatussub.UpdateTestResult(TestResult.PASS);
                            qitest.AddTest(FODstatussub);
                        }
                        else {
                            FODstatussub.UpdateTestDesc("Received response is " + qImsgresp.msgType.ToString());
                            FODstatussub.UpdateTestResult(TestResult.FailCrit);
                            qitest.AddTest(FODstatussub);
                        }
                        double time = 0;
                        // Searches for an RPP_Null phase, passing the Send phase's index, and then
                        // looks inside it for the END_POWER_TRANSFER_ERR_FOD packet.
                        QIPhaseControl power_null_phase_control = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.RPP_Null, phase_control.index);
                        if (power_null_phase_control != null) {
                            QIMsg pNpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(power_null_phase_control, MsgType.PowerTransmission_END_POWER_TRANSFER_ERR_FOD, 1);
                            // The removal time runs from the end of the NAK response to the start
                            // of the end-power-transfer packet, in seconds. For example, 12.40
                            // minus 12.35 gives 0.05, which is reported as 50 ms. A missing
                            // pNpkt is reported as a failed removal.
                            if (pNpkt == null)
                            {
                                timingsub.UpdateTestResult(TestResult.FailNonCrit);
                                timingsub.UpdateTestDesc("BSUT failed to detach , Verify the setup and rerun");
                                qitest.AddTest(timingsub);
                                return tcs;
                            }
                            time = pNpkt.dStartTime - qImsgresp.dStopTime;
                            // T_removal is stored with the packet's start time and the gap, both
                            // as strings, labelled in seconds.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_removal", pNpkt.dStartTime.ToString(), time.ToString(), Measurement_Unit.Second, "None"));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(timingsub, pNpkt.GlobalPktIndex, pNpkt.dStartTime, qImsgresp.dStopTime);
                            // A gap below 10 passes and 10 or more is a non-critical fail. For
                            // example, a reply ending at 5.00 and a packet starting at 17.00 give
                            // 12, which fails.
                            if (time < 10)
                                timingsub.UpdateTestResult(TestResult.PASS);
                            else
                                timingsub.UpdateTestResult(TestResult.FailNonCrit);
                            timingsub.UpdateTestDesc("Tester removed power signal at " + StaticHelpers.FormatTime(time, Units.MILLI));
                            qitest.AddTest(timingsub);
                        }
                        else {
                            // A missing RPP_Null phase gets the same failure text as a missing
                            // end-power-transfer packet.
                            timingsub.UpdateTestResult(TestResult.FailNonCrit);
                            timingsub.UpdateTestDesc("BSUT failed to detach , Verify the setup and rerun");
                            qitest.AddTest(timingsub);
                        }
                    }
                    else {
                        // A FOD status packet that was sent but drew no reply is a critical
                        // failure, and the timing subtest is not added.
                        FODstatussub.UpdateTestResult(TestResult.FailCrit);
                        FODstatussub.UpdateTestDesc("No response is observed for FOD status packet, Verify the setup and rerun.");
                        qitest.AddTest(FODstatussub);
                    }
                }
                else {
                    FODstatussub.UpdateTestResult(TestResult.FailCrit);
                    FODstatussub.UpdateTestDesc("Tester failed to send FOD status packet, Verify the setup and rerun.");
                    qitest.AddTest(FODstatussub);
                }
            }
            else {
                negotiationphasesub.UpdateTestDesc("BSUT couldnot enter into Negotiaton phase, Verify the setup and rerun.");
                negotiationphasesub.UpdateTestResult(TestResult.FailCrit);
                qitest.AddTest(negotiationphasesub);
            }
            return tcs;
        }

        /// <summary>
        /// Builds the two expected messages handed to waitforvalidMsgs: the tester's FOD status
        /// data packet and the signal-strength ACK response, both decoded as TPR data packets. Each
        /// one carries the text shown to the operator once the message arrives or while it is still
        /// awaited.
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
