/*
 * Runs and judges a test in which the transmitter under test negotiates twice, with a coil removed
 * and placed back in between, and checks that the gap is 5 to 10 seconds and that both
 * negotiations report the same SRQ/en count. ExecuteTestcase warns the operator, starts the tester
 * service, prompts the removal and the placement, waits for captured messages and stores them as
 * one QIvalidationhelper in the shared list. ValidateTest reads the first entry of that list and
 * passes it to ValidateSubtest, which walks the first negotiation phase, the timing gap and the
 * second negotiation phase in that order. ExecuteTestcase must therefore run on the same instance
 * before ValidateTest.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_10_3_3_MPP_PTX_CPX_NEG_ENTRY_INIT : iTestCase
    {
        /// <summary>
        /// Tester communication object, set in the constructor and used for the service, the user
        /// prompts, message capture and every phase or message lookup helper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest reads only index 0, so captures added by a later
        /// run on the same instance are not judged.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region Constructor/Properties

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_10_3_3_MPP_PTX_CPX_NEG_ENTRY_INIT()
        {
            // Fetched once at construction, so every method of this instance works through the
            // same communication object.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        #endregion

        #region Test procedure
        public bool ExecuteTestcase()
        {
            bool blnResult = false;
            // The modal warning comes before the service starts, so the operator knows in advance
            // the 5 to 10 second window that ValidateSubtest later enforces.
            FWAppObj.FWHost.ShowMessage("Alert: This test case requires the removal and placement of coils within 5~10 seconds. Please exercise caution while executing this test case.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

            // The service starts whether or not the test is selected, and Stop_Service below runs
            // on both paths, so every start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected nothing is captured, the list stays empty and
            // ValidateTest reports FAIL with the capture message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Condition 1: LLL Light is on. Incoming voltage is between 4.5V to 20V
                //Condition 2: LC panel should be set at 1x voltage
                //Condition 3 : Send Analog ping, WPC BPP should properly detects the PTx                              
                var suT_CoilOutputTypes = CoilType.BBB;
                ObjComm.startTestCase_MPP(3, suT_CoilOutputTypes, MPP_TestCase_Phase.iNITIAL);
                // Prompt order matters: ValidateSubtest looks up the recorded Replace_DUT and
                // Locate_BPP assertion messages, and the Locate_BPP one is the split point between
                // the first and second sequence.
                ObjComm.Pol_UserInteractions(TestAction.Replace_DUT, CoilType.SWITCH, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Locate_BPP, suT_CoilOutputTypes, true, true, false);
                // Blocks until captured messages are available, counting from the current update
                // count, so Getupdatedmsgs below sees this run's traffic.
                ObjComm.waitforvalidMsgs(1, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The snapshot is tagged as Test_1 with the BBB coil type and is the only data
                // ValidateTest later judges.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Test_1, suT_CoilOutputTypes));
            }

            ObjComm.Stop_Service((testCase.TestId));
            // The static flag is cleared so the next test case does not start with it still set.
            LordeLix.QIHelper.stopTestCase_CoilDetectionMismatch = false;

            return blnResult;
        }
        #endregion

        #region Validate Functions
        public bool ValidateTest()
        {
            bool blnResult = false;

            // An empty list means ExecuteTestcase captured nothing, either because the test was
            // not selected or because it was never run.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current result after ValidateSubtest has added its
                // sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return blnResult;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool validate = false;
            try
            {
                // All sub-results are created up front, but each is added to testobj only on the
                // path that evaluates it, so an early failed lookup reports only the step that
                // could not be checked.
                QITestResult _negoIni_res = new QITestResult("TD_1_10_3_3 : Establish communication with BSUT", 1);
                QITestResult negoCount_res = new QITestResult("TD_1_10_3_3 : Verify SRQ/en packet in 1st sequence of negotiation phase  at 128kHz operating frequency", 2);
                QITestResult negoCount_res2 = new QITestResult("TD_1_10_3_3 : Verify SRQ/en packet in 2nd sequence of negotiation phase at 128kHz operating frequency", 3);
                QITestResult negCompa_res = new QITestResult("TD_1_10_3_3 : Verify SRQ Count 1 equals to SRQ Count 2", 4);
                QITestResult negTime_res = new QITestResult("TD_1_10_3_3 : Verify timing between 1 & 2 Sequence", 4);
                // First negotiation phase in the capture; when none is found, only the
                // communication sub-result is reported, as a failure.
                QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, 0, 0);
                if (qIPhase_Neg != null)
                {
                    var endNegCount1 = 0;
                    // Takes the last SRQ/en message in that phase that carries the SRQ count
                    // element.
                    QIMsg ssqrenMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.SsrqenMessage, MsgDecodedEnum.EndNegotiation_srqen_srqCount);

                    if (ssqrenMsg != null)
                    {
                        var endnego = ssqrenMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.EndNegotiation_srqen_count);
                        if (endnego != null)
                        {
                            // endNegCount1 keeps 0 when the count element is absent, and that
                            // value is what the later comparison uses.
                            endNegCount1 = endnego.ParamValue;
                            negoCount_res.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negoCount_res, ssqrenMsg, string.Format("{0} End negotiation at {1}.", ssqrenMsg.msgType, StaticHelpers.FormatTime(ssqrenMsg.dStartTime, Units.SECONDS)));
                        }
                        else
                        {
                            negoCount_res.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negoCount_res, ssqrenMsg, "End negotiation count was not found in SRQ/en packet negotiation phase. Verify setup and rerun");
                        }
                    }
                    else
                    {
                        negoCount_res.UpdateTestResult(TestResult.FAIL);
                        negoCount_res.UpdateTestDesc("SRQ/en was not found in negotiation phase. Verify setup and rerun.", -1);
                    }

                    testobj.AddTest(negoCount_res, true);

                    // Looks for a Replace_DUT prompt recorded after the last message of the first
                    // phase; Last() throws on a phase with no messages, and the catch block below
                    // handles that.
                    AssersionMsg msgreplaceCoil = QIPktData.FWassersionMsgs.Find(x => (x.iMsgInd > qIPhase_Neg.qIMsgs.Last().iMsgInd) && x.testAction == TestAction.Replace_DUT);
                    // Both the removal prompt and the first SRQ/en message are needed; without
                    // either, the second-sequence sub-result fails with the detach message.
                    if (msgreplaceCoil != null && ssqrenMsg != null)
                    {

                        AssersionMsg msgCoilPlace = QIPktData.FWassersionMsgs.Find(x => (x.iMsgInd > qIPhase_Neg.qIMsgs.Last().iMsgInd) && x.testAction == TestAction.Locate_BPP);
                        if (msgCoilPlace != null)
                        {
                            // The last RSS power control message before the placement prompt marks
                            // the end of the first session; its stop time is where the gap starts.
                            QIMsg qirss = QIPktData.qIMsgs.FindLast(x => (int)x.msgType == (int)MsgType.PowerControlRSS && x.iMsgInd < msgCoilPlace.iMsgInd);
                            // The first analog renegotiation after the placement prompt marks the
                            // start of the second sequence.
                            QIMsg qiRenegt = QIPktData.qIMsgs.Find(x => (x.iMsgInd > msgCoilPlace.iMsgInd) && (int)x.msgType == (int)MsgType.AnalogRenegotiation);//Analog_ping_2nd_seq
                            double timing = -1;
                            QIMsg consObserved = null;
                            if (qiRenegt != null && qirss != null)
                            {
                                // Worked example: RSS stops at 12.0 s and renegotiation starts at
                                // 19.5 s, giving 7.5 s, inside 5 to 10, so PASS; a 3.0 s gap gives
                                // FAIL.
                                timing = qiRenegt.dStartTime - qirss.dStopTime;
                                consObserved = QIPktData.qIMsgs.Find(x => x.iMsgInd > qirss.iMsgInd && x.iMsgInd < qiRenegt.iMsgInd);
                            }
                            // timing stays -1 when either message is missing, and the null checks
                            // keep that value from being judged against the window.
                            if ((timing < 5 || timing > 10) && (qiRenegt != null && qirss != null))
                            {
                                negTime_res.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negTime_res, qiRenegt.GlobalPktIndex, qirss.dStartTime, qiRenegt.dStartTime, "Remove and place coil measured timing is " + StaticHelpers.FormatTime(timing, Units.SECONDS));
                            }
                            else if ((timing >= 5 || timing <= 10) && (qiRenegt != null && qirss != null))
                            {
                                negTime_res.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negTime_res, qiRenegt.GlobalPktIndex, qirss.dStartTime, qiRenegt.dStartTime, "Remove and place coil measured timing is " + StaticHelpers.FormatTime(timing, Units.SECONDS));
                            }
                            else if (consObserved != null)
                            {
                                negTime_res.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negTime_res, consObserved.GlobalPktIndex, consObserved.dStartTime, consObserved.dStartTime, "Remove and place coil was not done correctly seen ping with in 10sec");
                            }
                            // negTime_res is added even when no branch above set its result.
                            testobj.AddTest(negTime_res, true);
                            if (qiRenegt != null)
                            {
                                // Looks up the next negotiation phase after the first phase's
                                // index, which is expected to be the 128 kHz negotiation of the
                                // second sequence.
                                QIPhaseControl phase128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase_Neg.index);
                                if (phase128 != null)
                                {
                                    // Same lookup as for the first sequence, applied to the second
                                    // phase's messages.
                                    QIMsg expectedendConSrQ2 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phase128.qIMsgs, MsgType.SsrqenMessage, MsgDecodedEnum.EndNegotiation_srqen_srqCount);
                                    if (expectedendConSrQ2 != null)
                                    {
                                        var endNegCount2 = 0;
                                        var endnego = expectedendConSrQ2.iMsgElements.GetMsgElement(MsgDecodedEnum.EndNegotiation_srqen_count);
                                        if (endnego != null)
                                        {
                                            endNegCount2 = endnego.ParamValue;
                                            negoCount_res2.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negoCount_res2, expectedendConSrQ2, string.Format("{0} End negotiation at {1}.", ssqrenMsg.msgType, StaticHelpers.FormatTime(expectedendConSrQ2.dStartTime, Units.SECONDS)));
                                            testobj.AddTest(negoCount_res2, true);
                                            //compare endNegCount1 with endNegCount2                     
                                            negCompa_res.UpdateTestResult(endNegCount1 == endNegCount2 ? TestResult.PASS : TestResult.FAIL);
                                            negCompa_res.UpdateTestDesc(negCompa_res.TestResult == TestResult.PASS ? "SRQ Count 1 matches with SRQ Count 2" : "SRQ Count 1 not matches with SRQ Count 2", -1);
                                            // The mapping spans from the start of the first SRQ/en
                                            // message to the start of the second.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negCompa_res, ssqrenMsg.GlobalPktIndex, ssqrenMsg.dStartTime, expectedendConSrQ2.dStartTime, "");
                                            testobj.AddTest(negCompa_res, true);
                                        }
                                        else
                                        {
                                            negoCount_res2.UpdateTestResult(TestResult.FAIL);
                                            negoCount_res2.UpdateTestDesc("End negotiation count was not found in negotiation phase. Verify setup and rerun.", -1);
                                            testobj.AddTest(negoCount_res2, true);
                                        }
                                    }
                                    else
                                    {
                                        negoCount_res2.UpdateTestResult(TestResult.FAIL);
                                        negoCount_res2.UpdateTestDesc("SRQ/en packet was not found in 2nd sequence of negotiation phase. Verify setup and rerun.", -1);
                                        testobj.AddTest(negoCount_res2, true);
                                    }
                                }
                                else
                                {
                                    negoCount_res2.UpdateTestResult(TestResult.FAIL);
                                    negoCount_res2.UpdateTestDesc("128kHZ Negotiation phase was not found after first EPT packet, verify setup and rerun", -1);
                                    testobj.AddTest(negoCount_res2, true);
                                }
                            }
                            else
                            {
                                // No analog renegotiation after the placement prompt means the
                                // second sequence never started.
                                negoCount_res2.UpdateTestResult(TestResult.FAIL);
                                negoCount_res2.UpdateTestDesc("Expected SRQ Count2 sequence was not found. After removing the coil popup, double-check that the coil is properly removed.", -1);
                                testobj.AddTest(negoCount_res2, true);
                            }
                        }
                        else
                        {
                            negoCount_res2.UpdateTestResult(TestResult.FAIL);
                            negoCount_res2.UpdateTestDesc("Expected 2 sequence was not found. After removing the coil popup, double-check that the coil is properly removed.", -1);
                            testobj.AddTest(negoCount_res2, true);
                        }
                    }
                    else
                    {
                        negoCount_res2.UpdateTestResult(TestResult.FAIL);
                        negoCount_res2.UpdateTestDesc("Detach was not found after 128KHz Negotiation phase, verify setup and rerun", -1);
                        testobj.AddTest(negoCount_res2, true);
                    }
                }
                else
                {
                    _negoIni_res.UpdateTestResult(TestResult.FAIL);
                    _negoIni_res.UpdateTestDesc("BSUT failed to enter Negotiation Phase, verify setup and rerun", -1);
                    testobj.AddTest(_negoIni_res, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-results already added to testobj stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return validate;
        }
        #endregion
    }
}
