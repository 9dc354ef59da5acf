/*
 * Runs and then judges a cloak-phase test in which the transmitter side starts the exit from
 * cloak. ExecuteTestcase starts the tester service, starts test sequence 5 for the cloak phase,
 * waits for messages, stores what was captured in a QIvalidationhelper in qIvalidationhelpers, and
 * stops the service. ValidateTest later passes the first stored helper to ValidateSubtest.
 * ValidateSubtest walks the message log forward in this order: frequency assertions, entry into
 * power transfer, cloak entry, three cloak cycles, ASK Cloak answered by ATN, Report[PRx ID]
 * answered by ACK, GET[PTx XID] answered by an XID response, and a return to power transfer. Each
 * step searches from where the previous match ended, up to TestStopInd, so the steps only work in
 * this order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


using System.IO.Ports;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest, because ValidateTest reads only the helpers
    /// that ExecuteTestcase appended to qIvalidationhelpers.
    /// </summary>
    public class TD_1_10_4_5_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT : iTestCase
    {
        /// <summary>
        /// Taken from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor; every capture,
        /// message search and result mapping below goes through this object.
        /// </summary>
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
        /// ExecuteTestcase adds one helper per run, but ValidateTest looks only at index 0, so
        /// helpers added by any later run are not validated.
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

        /// <summary>
        /// Both are read from the captured helper's tcParams at the start of ValidateSubtest and
        /// must pass before any message search starts.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        public TD_1_10_4_5_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// The captured data reaches the validation step only through qIvalidationhelpers; the
        /// returned flag stays false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait grows with the number of selected test cases; for example, a per-case
            // constant of 60 s with 3 cases selected gives a 180 s limit.
            int TestCaseWaitTimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType coiltype = CoilType.PTx;
            ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Cloak_Phase);
            // Getupdatedmsgs on the next line reads the messages collected during this wait, so
            // the wait has to finish before the capture is stored.
            ObjComm.waitforvalidMsgs(10, TestCaseWaitTimeInSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // The capture is tagged as a negative compliance subtest for a PTx coil.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NegativeTestCase, coiltype));
            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }
        /// <summary>
        /// With no captured helper the whole test is marked INCOMPLETE with a setup hint; otherwise
        /// ValidateSubtest writes the sub-results into TestResultObject, and the TestResult it ends
        /// up with is committed again through UpdateTestResult.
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
        /// All six sub-results are created before the try. This lets the finally block always hand
        /// every one of them to UpdateMainTestRes, even when an assertion check returns early, a
        /// later step is skipped, or an exception is logged.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool functionReturnValue = false;
            QITestResult itest1 = new QITestResult("Verify PTx initiates Cloak phase", 1);
            QITestResult itest2 = new QITestResult("Verify 3 cycles of tcloak-cloak ping to pass", 1);
            QITestResult itest3 = new QITestResult("Verify PTx sent ATN in response to ASK CLOAK to initiate cloak exit", 2);
            QITestResult itest4 = new QITestResult("Verify PRx sends REPORT[PRx ID]",3);
            QITestResult itest5 = new QITestResult("Verify PRx sends GET[PTx XID]", 4);
            QITestResult itest6 = new QITestResult("Verify system goes back to Power Transfer Phase", 4);

            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // StInd is the moving search start and SpInd is the fixed upper bound from
                // TestStopInd; every search below is limited to this window.
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd; 
                bool assertionstatus = false;

                // CheckForAssertionStatus records into itest2 and can move StInd by ref. A false
                // result returns from inside the try, but the finally block still runs and
                // aggregates the sub-results.
                assertionstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _128kHzAssertion, ref StInd, "128kHz");
                if (!assertionstatus) return functionReturnValue;

                assertionstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _360kHzAssertion, ref StInd, "360kHz");
                if (!assertionstatus) return functionReturnValue;

                // Power transfer counts as reached when there is either an XCE
                // (Extended_Identification) or a PLA (DynamicMessage) firmware message; when both
                // are found, the XCE index becomes the new start.
                QIMsg Msg_XCE = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Identification, StInd, SpInd, false, MsgCategory.FWM);
                QIMsg QiMsg_PLA = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.DynamicMessage, StInd, SpInd, false, MsgCategory.FWM);
                {
                    if (Msg_XCE != null || QiMsg_PLA != null)
                    {
                        if (Msg_XCE != null)
                            StInd = Msg_XCE.iMsgInd;
                        else
                            StInd = QiMsg_PLA.iMsgInd;

                        itest1.UpdateTestDesc("System entered power transfer phase");
                        // The helper returns a pair: whether the step passed, and the index to
                        // continue from, which replaces StInd.
                        bool foundtest1 = false;
                        (foundtest1, StInd) = ObjComm.obj_MPPhelper.VerifyPTxInitiatesCloakPhase(QiPktData, itest1, StInd, SpInd);

                        // Each later step runs only when the previous one passed, so a failure
                        // leaves the remaining sub-results as they were created.
                        if (foundtest1)
                        {
                            
                            (foundtest1, StInd) = ObjComm.obj_MPPhelper.Verify3CycleCloakPassRec(QiPktData, itest2, StInd, SpInd);
                            if (foundtest1)
                            {
                                // These local checks take StInd by ref and, on success, move it
                                // past each request and its response, chaining ASK Cloak/ATN,
                                // Report/ACK and GET/XID in that order.
                                foundtest1 = VerifyPTxInitiateCloakExit(QiPktData,itest3, ref StInd,SpInd);
                                if (foundtest1)
                                {
                                    foundtest1 = VerifyPRxExitClaokWithReport(QiPktData, itest4, ref StInd, SpInd);
                                    if (foundtest1)
                                    {
                                        foundtest1 = VerifyPTxXID(QiPktData, itest5, ref StInd, SpInd);
                                        if (foundtest1)
                                        {
                                            // After the XID exchange, a new XCE or PLA message
                                            // past StInd shows the return to power transfer; XCE
                                            // is used for the reported time when both are found.
                                            QIMsg Msg_XCE1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Identification, StInd, SpInd, false, MsgCategory.FWM);
                                            QIMsg QiMsg_PLA1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.DynamicMessage, StInd, SpInd, false, MsgCategory.FWM);
                                            if (Msg_XCE1 != null || QiMsg_PLA1 != null)
                                            {
                                                if (Msg_XCE1 == null) Msg_XCE1 = QiMsg_PLA1;
                                                itest6.UpdateTestResult(TestResult.PASS);
                                                itest6.UpdateTestDesc("System goes back to Power transfer phase");
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, Msg_XCE1, "Received XCE/PLA packet at " + StaticHelpers.FormatTime(Msg_XCE1.dStartTime));

                                            }
                                            else
                                            {
                                                itest6.UpdateTestResult(TestResult.FAIL);
                                                itest6.UpdateTestDesc("[FAIL]:System failed to go back to Power transfer phase.Couldn't capture XCE/PLA packet");
                                            }

                                        }
                                    }


                                }

                            }
                        }
                    }

                    else
                    {
                        // When neither XCE nor PLA appears after the assertions, the INCOMPLETE
                        // result is recorded on itest2 and none of the cloak steps run.
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        itest2.UpdateTestDesc("[INC]:System failed to enter power transfer phase. Couldn't capture XCE/PLA packet");
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged here; the finally block still reports whatever
                // sub-results had been set by then.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }

            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3, itest4, itest5, itest6 });
            }
            return functionReturnValue;
        }
        /// <summary>
        /// Looks in [StInd, SpInd] for a QI GetXid request whose IdPowerTransmitterReq element
        /// equals 0, then for its XidResp response. A missing request is FAIL and a missing
        /// response is INCOMPLETE. Only a found response returns true and leaves StInd on it. The
        /// itest4 parameter receives the caller's fifth sub-result.
        /// </summary>
        private bool VerifyPTxXID(QIvalidationhelper QiPktData, QITestResult itest4, ref int StInd, int SpInd)
        {
            bool functionReturnValue = false;
   
            QIMsg Msg_GetReq1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.GetXid, MsgDecodedEnum.IdPowerTransmitterReq, 0d, out QIMsgElement elem, StInd, SpInd, false, MsgCategory.QI);
            if (Msg_GetReq1 != null)
            {
                //found GetRequest
                StInd = Msg_GetReq1.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, Msg_GetReq1, "Received Get Request[Parameter = 0] at " + StaticHelpers.FormatTime(Msg_GetReq1.dStartTime));
                QIMsg respmsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, Msg_GetReq1, null, null, MsgType.XidResp, true);
                if (respmsg != null)
                {
                    functionReturnValue = true;
                    StInd = respmsg.iMsgInd;
                    itest4.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, respmsg, "Received Extended_Power_Transmitter_Identification response at " + StaticHelpers.FormatTime(respmsg.dStartTime));
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.INCOMPLETE);
                    itest4.UpdateTestDesc("[INC]:PTx failed to send Extended_Power_Transmitter_Identification response " + String.Format("to GetRequest[PTx, ID] at {0}s", Msg_GetReq1.dStartTime));

                }
            }
            else
            {
                itest4.UpdateTestResult(TestResult.FAIL);
                itest4.UpdateTestDesc("[FAIL]:PRx failed to send GetRequest[PTx, ID]");
            }
            return functionReturnValue;

        }
        /// <summary>
        /// Looks for a QI Report whose PropId element equals 2, then for an ACK in reply. Finding
        /// the Report moves StInd to it even when the ACK is missing. The method returns true only
        /// when the ACK is found, and StInd then sits on the ACK.
        /// </summary>
        private bool VerifyPRxExitClaokWithReport(QIvalidationhelper QiPktData, QITestResult itest3, ref int StInd, int SpInd)
        {
            bool functionReturnValue = false;
            QIMsg Msg_Report = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Report, MsgDecodedEnum.PropId, 2, out QIMsgElement elem, StInd, SpInd, false, MsgCategory.QI);
            if (Msg_Report != null)
            {
                StInd = Msg_Report.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, Msg_Report, "Received Report[PRx, ID] at " + StaticHelpers.FormatTime(Msg_Report.dStartTime));
                QIMsg cr2 = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, Msg_Report, null, null, MsgType.ACK, true);
                if (cr2 != null)
                {
                    functionReturnValue = true;
                    StInd = cr2.iMsgInd;
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, cr2, "Recieved ACK response at " + StaticHelpers.FormatTime(cr2.dStartTime));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                    itest3.UpdateTestDesc("[INC]:PTx failed to send ACK response " + String.Format("to Report[PRx, ID] at {0}s", Msg_Report.dStartTime));
                    return functionReturnValue;
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PRx failed to send Report[PRx, ID]");
            }
            return functionReturnValue;

        }
        /// <summary>
        /// Finds the first QI ASK Cloak in the window, then an ATN reply to it. StInd moves to the
        /// ASK Cloak when it is found and to the ATN on success. A missing ASK Cloak and a missing
        /// ATN are both recorded as INCOMPLETE, not FAIL.
        /// </summary>
        private bool VerifyPTxInitiateCloakExit(QIvalidationhelper QiPktData, QITestResult itest2, ref int StInd, int SpInd)
        {
            bool functionReturnValue = false;
            QIMsg Msg_ASKCloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.AskCloak, StInd, SpInd, false, MsgCategory.QI);
            if (Msg_ASKCloak != null)
            {
                //found ASK cloak
                StInd = Msg_ASKCloak.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, Msg_ASKCloak, "Recieved ASK Cloak at " + StaticHelpers.FormatTime(Msg_ASKCloak.dStartTime));
                QIMsg cr2 = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, Msg_ASKCloak, null, null, MsgType.Att, false);
                if (cr2 != null)
                {
                    StInd = cr2.iMsgInd;
                    functionReturnValue = true;
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, cr2, "Recieved ATN response at " + StaticHelpers.FormatTime(cr2.dStartTime));

                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("[INC]:PTx failed to send ATN response to initiate cloak exit handshake");

                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                itest2.UpdateTestDesc("[INC]:PRx failed to send ASK cloak after 3 cloak cycles");

            }
            return functionReturnValue;
        }

    }
}
