/*
 * Runs one transmitter test and then grades the traffic it captured. ExecuteTestcase runs only
 * when the test is selected, the truncated potential power is at least 7 and the profile is MP1.
 * It configures the tester coil, asks the operator to position the receiver and object, captures
 * messages and stores them as a QIvalidationhelper in qIvalidationhelpers. ValidateTest() must run
 * afterwards: it grades the first stored helper, checking each FOD status packet's reported value
 * against coil-derived limits, the type of response to it, and the delay before the next power
 * phase. AddStatusMsgs supplies the packet the capture waits for.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_1_6_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2a : iTestCase
    {

        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return this.testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_10_1_6_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2a()
        {
            // Every instance starts with the tester configuration object and an empty helper list,
            // so ValidateTest() can read Count without a null check.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns _bRes, which nothing in this method assigns, so the outcome is carried by
        /// testCase.TestResultObject and qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _bRes = false;
            // This flag is cleared on every call, before the selection check, so it is false even
            // when the test is skipped.
            LordeLix.QIHelper.IsFODTestEnabled = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The cast truncates, so 7.9 passes and 6.9 fails; any other profile takes the
                // else branch and is recorded as PASS with a not-applicable description.
                if ((int)CommonHelper.potentialPower >= 7 && QIHelper._dutProfile == DutProfile.MP1)
                {
                    // Stop_Service near the end of this block runs whether or not the capture ran,
                    // so the service started here is always stopped.
                    ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    // The same coil type is hardcoded again in ValidateTest, where the expected Q
                    // factor and resonance frequency are read; changing it here alone would grade
                    // against another coil's limits.
                    CoilType _cointype = CoilType.MP1Bench_5_145cmMPP;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(_cointype, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                    var result = FWAppObj.FWHost.ShowMessage("Place TPR#MP1B along with FO#4 , FOposition = Offset min " + Environment.NewLine + "Change Postion TPR with FO#4 (FOposition = FOposition + 1mm), until BSUT enters into Negotiation Phase", FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Capture and the helper are only produced on OK; otherwise the list stays
                    // empty and ValidateTest() reports FAIL.
                    if (result == DialogResult.OK)
                    {

                        ObjComm.StartTestCase_V_1_3(6, _cointype, SectionID.SECTION_10_1_BASE_POWER_DEMODULATOR_TEST,true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
                        ObjComm.HwCoilAction(testCase.TestCaseEnum);
                        // Waits for the FOD status packet described by AddStatusMsgs; the operator
                        // messages in that description guide coil adjustment meanwhile.
                        ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The stored helper is the only link to ValidateTest(), which reads only
                        // index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST_A, _cointype));
                    }
                    ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                    testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable EPP Power Transmitter Products having a Potential Load Power of 15W or higher ", -1);
                }
            }
            return _bRes;
        }


        /// <summary>
        /// With no helper, a result already set to PASS (the not-applicable branch) is kept;
        /// anything else becomes FAIL.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRes = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRes = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the overload left on the result object, so
                // UpdateTestResult runs on it after grading.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bRes;
        }
        /// <summary>
        /// Builds up to three sub-results on qITest and returns bRes, which is never set here;
        /// exceptions are logged and swallowed, leaving any sub-results already added on qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRes = false;
            try
            {
                QITestResult t10161 = new QITestResult("TD 10_1_6 : Verify the Response of FOD packets", 1);
                QITestResult t10162 = new QITestResult("TD 10_1_6 : Verify the Timing for Removal of Power signal", 2);
                QITestResult t101631 = new QITestResult("TD_10_1_6 : Verify FOD packets", 3);
                QITestResult t101632 = new QITestResult("TD_10_1_6 : Measure T_terminate at RP", 4);
                double expectQ = ObjComm.objhelper.updateCoilQFactor(CoilType.MP1Bench_5_145cmMPP);
                double expectedfreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.MP1Bench_5_145cmMPP);
                // Looks for the PHASE_1 phase holding a FOD status packet with argument 1 and,
                // when none is found, retries with 0.
                var phase4 = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_1, MsgType.QiFODStatus, 1, MsgDecodedEnum.FOD_Status);
                if (phase4 == null)
                    phase4 = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_1, MsgType.QiFODStatus, 0, MsgDecodedEnum.FOD_Status);

                if (phase4 != null)
                {
                    List<QIMsg> qifodstatusList = new List<QIMsg>();
                    // At most two packets are collected, the one looked up with 0 first. Both
                    // branches below write t101631, so the last packet checked sets its final
                    // result.
                    QIMsg lastqifodstatusList = ObjComm.objhelper.GetExpectedLastQIMessage(phase4.qIMsgs, MsgType.QiFODStatus, MsgDecodedEnum.FOD_Status, 0);
                    QIMsg qifodQFactorList = ObjComm.objhelper.GetExpectedLastQIMessage(phase4.qIMsgs, MsgType.QiFODStatus, MsgDecodedEnum.FOD_Status, 1);
                    if (lastqifodstatusList != null)
                        qifodstatusList.Add(lastqifodstatusList);

                    if (qifodQFactorList != null)
                        qifodstatusList.Add(qifodQFactorList);

                    foreach (QIMsg qi in qifodstatusList)
                    {
                        string testMode = "FOD";
                        QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
                        QIMsgElement fodStatus = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.FOD_Status);
                        // A status of 0 is graded against the Q factor, 1 against the resonance
                        // frequency; any other status leaves t101631 untouched and only the
                        // response is checked.
                        if (fodStatus != null && fodStatus.DecodedVal == 0)
                        {
                            // The pass window is the rounded value plus or minus one. For example,
                            // expectQ 50 gives 50 − 5 = 45, so 44 to 46 inclusive passes if
                            // nearestNumberToDouble maps 45 to 45.
                            int lowerLimit = ObjComm.objhelper.nearestNumberToDouble(expectQ - (expectQ * 10 / 100));
                            testMode = "FOD/QF";
                            var receivedQ = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.FodQfRfValue);
                            // When the value element is missing, the check fails.
                            if (receivedQ == null || receivedQ.DecodedVal < (lowerLimit - 1) || receivedQ.DecodedVal > (lowerLimit + 1))
                            {
                                t101631.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                t101631.UpdateTestResult(TestResult.PASS);
                            }
                            t101631.UpdateTestDesc("Tester set FOD/QF value to " + receivedQ?.DecodedVal.ToString("#0.##"));

                        }
                        else if (fodStatus != null && fodStatus.DecodedVal == 1)
                        {
                            // Frequency is raised 2 percent. For example, expectedfreq 100 gives
                            // 102, so a reported 101 to 103 passes if that rounds to 102.
                            int lowerLimit = ObjComm.objhelper.nearestNumberToDouble(expectedfreq + (expectedfreq * 2 / 100));
                            testMode = "FOD/RF";
                            var receivedQ = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.FodQfRfValue);
                            if (receivedQ == null || receivedQ.DecodedVal < (lowerLimit - 1) || receivedQ.DecodedVal > (lowerLimit + 1))
                                t101631.UpdateTestResult(TestResult.FAIL);
                            else
                                t101631.UpdateTestResult(TestResult.PASS);
                            t101631.UpdateTestDesc("Tester set FOD/RF value to " + receivedQ?.DecodedVal.ToString("#0.##"));

                        }
                        // Finds the tester's reply to this packet; a missing reply fails t10161
                        // for this packet.
                        QIMsg phase5_Msg = ObjComm.objhelper.GetQImessageResponse(phase4.qIMsgs, qi, MsgDecodedEnum.test_status);
                        if (phase5_Msg != null)
                        {
                            // An ACK ends the loop after the power-removal timing check. A NAK
                            // passes t10161 and moves to the next collected packet.
                            if (phase5_Msg.msgType == MsgType.QiAck)
                            {
                                t10161.UpdateTestResult(TestResult.PASS);
                                t10161.UpdateTestDesc("Received Response for " + testMode + " packet at " + StaticHelpers.FormatTime(qi.dStartTime) +
                                " is " + phase5_Msg.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(t10161, phase5_Msg.GlobalPktIndex, phase5_Msg.dStartTime, phase5_Msg.dStartTime);
                                // Looks for the first PHASE_4 phase after the FOD phase's index;
                                // its cable-loss packet marks when power was next applied.
                                var nextPhaseObj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_4, phase4.index, 0);
                                var nextqiMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(nextPhaseObj, MsgType.QiCableLoss, 1);
                                if (nextqiMsg != null)
                                {
                                    // Interval from the end of the ACK to the start of that
                                    // packet. For example, a stop at 10.0 and a start at 13.5 give
                                    // 3.5, which is within the limit of 5.
                                    double timeIntervaltTerminateRP = (nextqiMsg.dStartTime - phase5_Msg.dStopTime);
                                    if (timeIntervaltTerminateRP <= 5)
                                    {
                                        t10162.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        // Exceeding the limit records NOT_EXECUTED, not FAIL.
                                        t10162.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    }
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(t10162, phase5_Msg.GlobalPktIndex, nextqiMsg.dStartTime, phase5_Msg.dStopTime);
                                    t10162.UpdateTestDesc("BSUT removed the power signal at " + StaticHelpers.FormatTime(nextqiMsg.dStartTime) + " after receiving NAK Response with Tremoval as " + StaticHelpers.FormatTime(timeIntervaltTerminateRP));
                                    // t10162 is added only on the ACK path, either here or in the
                                    // missing-packet case below.
                                    qITest.AddTest(t10162);
                                }
                                else
                                {
                                    t10162.UpdateTestResult(TestResult.FAIL);
                                    t10162.UpdateTestDesc("BSUT unable to remove the power signal");
                                    qITest.AddTest(t10162);
                                }
                                break;
                            }
                            else if (phase5_Msg.msgType == MsgType.QiNak)
                            {
                                t10161.UpdateTestResult(TestResult.PASS);
                                t10161.UpdateTestDesc("Received Response for " + testMode + " packet at " + StaticHelpers.FormatTime(qi.dStartTime) + " is " + phase5_Msg.msgType.ToString());
                            }
                            else
                            {
                                t10161.UpdateTestResult(TestResult.FAIL);
                                t10161.UpdateTestDesc("Received Response for " + testMode + " packet at " + StaticHelpers.FormatTime(qi.dStartTime) + " is " + phase5_Msg.msgType.ToString());
                            }
                        }
                        else
                        {
                            t10161.UpdateTestResult(TestResult.FAIL);
                            t10161.UpdateTestDesc("No response for " + testMode + " packet at " + StaticHelpers.FormatTime(qi.dStartTime));
                        }
                    }
                    // Added after the loop, so the sub-results hold the state left by the last
                    // packet processed.
                    qITest.AddTest(t10161);
                    qITest.AddTest(t101631);
                }
                else
                {
                    // No FOD phase was found under either lookup, so only t10161 is reported.
                    t10161.UpdateTestResult(TestResult.FAIL);
                    t10161.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase with FOD packets, Verify the setup and rerun");
                    qITest.AddTest(t10161);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionError, testCase.TestId + "-> ValidateTest()" + Ex);
            }
            return bRes;
        }
        /// <summary>
        /// Describes a single expected FOD status packet, with the texts shown when it has and has
        /// not yet arrived during waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageList = new List<StatusMessageElement>();
            StatusMessageElement fodMessage = new StatusMessageElement(MsgType.QiFODStatus, false, 1, MsgDecodedEnum.test_status);
            fodMessage.strReceivedExpData = "Tester sent FOD data packet.";
            fodMessage.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil";
            statusMessageList.Add(fodMessage);
            return new StatusMessage(statusMessageList, 1);
        }
    }
}
