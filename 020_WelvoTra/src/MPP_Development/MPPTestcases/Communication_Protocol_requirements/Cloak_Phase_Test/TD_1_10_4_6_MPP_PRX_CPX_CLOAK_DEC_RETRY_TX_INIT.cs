/*
 * Runs and judges a cloak-phase test in which the transmitter leaves the receiver's ASK Cloak
 * packets, including a retry, unanswered. ExecuteTestcase captures messages for test sequence 6
 * using the same start, wait, capture and stop order as the cloak-exit test, and ValidateTest
 * passes the first captured helper to ValidateSubtest. ValidateSubtest checks the 128 kHz and 360
 * kHz assertions and requires an XCE message. It then chains cloak entry, three cloak cycles, two
 * unanswered ASK Cloak packets, an ASK Cloak firmware assertion, no further ASK Cloak, and a SIG
 * packet. A shared start index StInd moves forward after each step, bounded by TestStopInd, so the
 * checks depend on running in this order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test
{
    /// <summary>
    /// ExecuteTestcase must run first, because ValidateTest reads only what it appended to
    /// qIvalidationhelpers.
    /// </summary>
    public class TD_1_10_4_6_MPP_PRX_CPX_CLOAK_DEC_RETRY_TX_INIT : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { this.m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is added per ExecuteTestcase run, and only index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        public TD_1_10_4_6_MPP_PRX_CPX_CLOAK_DEC_RETRY_TX_INIT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            ObjComm.Start_Service(testCase.TestId);
            // The time limit is the per-case constant multiplied by the number of selected test
            // cases.
            int TestCaseWaitTimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType coiltype = CoilType.PTx;
            ObjComm.startTestCase_MPP(6, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Cloak_Phase);
            ObjComm.waitforvalidMsgs(10, TestCaseWaitTimeInSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Getupdatedmsgs reads what the preceding wait collected, tagged as a negative
            // compliance subtest for a PTx coil.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NegativeTestCase, coiltype));
            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }

        /// <summary>
        /// With no captured helper the result is INCOMPLETE; otherwise the sub-results are rolled
        /// up and the resulting TestResult is committed again.
        /// </summary>
        public bool ValidateTest()
        {
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return functionReturnValue;
        }

        /// <summary>
        /// The five sub-results exist before the try, so the finally block can report all of them
        /// after an early return, a skipped step or a logged exception.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool functionReturnValue = false;
            QITestResult itest1 = new QITestResult("TD_1_10_4_6 : Verify PTx initiates Cloak phase", 1);
            QITestResult itest2 = new QITestResult("TD_1_10_4_6 : Verify 3 cycles of tcloak-cloak ping to pass", 1);
            QITestResult itest3 = new QITestResult("TD_1_10_4_6 : Verify PRx initates 2 cloak packet and PTx does not respond", 2);
            QITestResult itest4 = new QITestResult("TD_1_10_4_6 : Verify PRx dose not send ASK Cloak for cloak ping after ASK cloak retry", 4);
            QITestResult itest5 = new QITestResult("TD_1_10_4_6 : Verify PRx sends SIG packet when TPT does 128kHz Digital Ping", 5);

            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                int StInd = 0;
                // Every search below is limited to the window from the moving StInd up to the
                // fixed SpInd.
                int SpInd = QiPktData.tcParams.TestStopInd; 
                bool assertionstatus = false;

                // Both frequency assertions record into itest2; returning early here still runs
                // the finally block.
                assertionstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _128kHzAssertion, ref StInd, "128kHz");
                if (!assertionstatus) return functionReturnValue;

                assertionstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _360kHzAssertion, ref StInd, "360kHz");
                if (!assertionstatus) return functionReturnValue;

                // Only an XCE message counts as entering power transfer here; unlike the
                // cloak-exit test, a PLA message alone is not accepted.
                QIMsg Msg_XCE = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Identification, StInd, SpInd, false, MsgCategory.FWM);
                {
                    if (Msg_XCE != null)
                    {
                        StInd = Msg_XCE.iMsgInd;
                        itest1.UpdateTestDesc("System enterted power transfer phase");
                        bool foundtest1 = false;
                        (foundtest1, StInd) = ObjComm.obj_MPPhelper.VerifyPTxInitiatesCloakPhase(QiPktData, itest1, StInd, SpInd);

                        if (foundtest1)
                        {
                            
                            (foundtest1, StInd) = ObjComm.obj_MPPhelper.Verify3CycleCloakPassRec(QiPktData, itest2, StInd, SpInd);
                            // VerifyPtxNotRespondToCloak returns its index in a tuple, not by ref,
                            // and that index replaces StInd whether or not the step passed.
                            if (foundtest1)
                            {

                                (foundtest1, StInd) = VerifyPtxNotRespondToCloak(QiPktData, itest3,StInd,SpInd);
                                if (foundtest1)
                                {
                                    // Searches the firmware assertion messages, not the QI message
                                    // log, for an ASK Cloak assertion strictly between StInd and
                                    // SpInd; only the first match is used.
                                    var _Msg_ASKCloak = QiPktData.FWassersionMsgs.FindAll(x => (x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == AssertionEnum.QiASKCLOAKMessage));
                                    if (_Msg_ASKCloak?.Count > 0)
                                    {
                                        //found ASK cloak
                                        StInd = _Msg_ASKCloak[0].iMsgInd;
                                        // The element returned by VerifyNoASKCloakRec is passed to
                                        // VerifySIGPktRec, so the SIG check builds on the
                                        // no-ASK-Cloak check; both start from the assertion's
                                        // index.
                                        var elem = ObjComm.obj_MPPhelper.VerifyNoASKCloakRec(QiPktData, itest4, StInd, SpInd);
                                        ObjComm.obj_MPPhelper.VerifySIGPktRec(QiPktData, elem, itest5,StInd, null);
                                    }
                                    else
                                    {
                                        // With no ASK Cloak assertion in the window, itest4 is
                                        // INCOMPLETE and itest5 keeps its initial state.
                                        itest4.UpdateTestResult(TestResult.INCOMPLETE);
                                        itest4.UpdateTestDesc("[INC]:PTx failed to send cloak ping after ASK cloak retry");
                                    }

                                }

                            }

                        }
                    }
                    else
                    {
                        // A missing XCE is recorded on itest2 as FAIL, and every cloak step is
                        // skipped.
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc("[FAIL]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                    }

                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the finally block still reports the sub-results set
                // so far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3, itest4, itest5});
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Expects two ASK Cloak packets from the receiver with no reply to either. It returns true
        /// only when both packets exist and neither got a response, together with the index
        /// reached. A missing ASK Cloak is FAIL and a reply from the transmitter is INCOMPLETE.
        /// </summary>
        private (bool,int) VerifyPtxNotRespondToCloak(QIvalidationhelper QiPktData, QITestResult itest3,int StInd,int SpInd)
        {
            bool functionReturnValue = false;

            QIMsg Msg_ASKCloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.AskCloak, StInd, SpInd, false, MsgCategory.QI);
            if (Msg_ASKCloak != null)
            {
                //found ASK cloak
                StInd = Msg_ASKCloak.iMsgInd;
                // MsgType.NONE below means any reply counts, so a null result shows that nothing
                // answered this ASK Cloak.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, Msg_ASKCloak, "Recieved ASK Cloak at " + StaticHelpers.FormatTime(Msg_ASKCloak.dStartTime));
                // MsgType.NONE is used as the response type, so any reply to the request counts as
                // a response.
                QIMsg TPTCloak2Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, Msg_ASKCloak, null, null, MsgType.NONE, false);
                if (TPTCloak2Resp == null)
                {
                    // Moves the start one past the first ASK Cloak so the retry search begins
                    // after it; for example, a first ASK Cloak at index 40 makes the retry search
                    // start at 41.
                    StInd+=1;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, TPTCloak2Resp, "PTx did not respond to PRx cloak");
                    QIMsg Msg_ASKCloak2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.AskCloak, StInd, SpInd, false, MsgCategory.QI);
                    if (Msg_ASKCloak2 != null)
                    {
                        StInd = Msg_ASKCloak2.iMsgInd;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, Msg_ASKCloak2, "Received another ASK Cloak(Retry) at " + StaticHelpers.FormatTime(Msg_ASKCloak2.dStartTime));
                        QIMsg PTx2Cloak2Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, Msg_ASKCloak2, null, null, MsgType.NONE, false);
                        // The step passes only when the retry also goes unanswered, and StInd then
                        // stays on the retry packet.
                        if (PTx2Cloak2Resp == null)
                        {
                            functionReturnValue = true;
                            itest3.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, TPTCloak2Resp, "PTx did not respond to PRx cloak packet");

                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.INCOMPLETE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, PTx2Cloak2Resp, "[INC]: PTx responds to PRx cloak packet at " + StaticHelpers.FormatTime(PTx2Cloak2Resp.dStartTime));

                        }

                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL);
                        itest3.UpdateTestDesc("[FAIL]:PRx failed to send ASK retry cloak packet");

                    }

                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, TPTCloak2Resp, "[INC]: PTx responds to PRx cloak at " + StaticHelpers.FormatTime(TPTCloak2Resp.dStartTime));

                }

            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PRx failed to send ASK cloak packet");
            }

            // The returned index shows how far the search got, including on the FAIL and
            // INCOMPLETE paths.
            return (functionReturnValue,StInd);
        }
    }
}
