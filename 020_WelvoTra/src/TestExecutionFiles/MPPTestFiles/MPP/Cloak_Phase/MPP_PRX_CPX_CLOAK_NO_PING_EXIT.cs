/*
 * Runs one MPP compliance test in which the PRx cloaks and then re-enters digital ping, and grades
 * the captured packet log. ExecuteTestcase starts the tester service, captures messages and stores
 * them as a helper in qIvalidationhelpers. ValidateTest later hands the first stored helper to
 * ValidateSubTest. ValidateSubTest walks the log in order: each check starts at the message index
 * where the previous one ended (StInd) and is bounded by the helper's stop index (SpInd), so the
 * steps must run in sequence. Seven sub-results are built and merged into the main result however
 * far the walk gets.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PRX_CPX_CLOAK_NO_PING_EXIT : TCExecutionAbstract
    {
        /// <summary>
        /// Assertion records for the 128kHz and 360kHz states, copied from the helper's test
        /// parameters at the start of ValidateSubTest; they stay null until then.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_CPX_CLOAK_NO_PING_EXIT()
        {
            // Every tester call goes through ObjComm, so it must be set before ExecuteTestcase
            // runs. The list starts empty so that ValidateTest can detect a failed capture by its
            // count.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public override void PreExecutionCheck()
        {
        }

        public override Boolean ExecuteTestcase()
        {
            Boolean retResult = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // The wait scales with how many test cases are selected; with two selected, the
            // timeout is twice the per-test constant.
            int iTimeOut = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType ct = CoilType.PRx_CPx_CLOAK_NO_PING_EXIT;

            ObjComm.startTestCase_MPP(9, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.CD_DCP, false);
            // Blocks until valid messages arrive or iTimeOut expires; Getupdatedmsgs then hands
            // the gathered messages to the helper below.
            ObjComm.waitforvalidMsgs(10, iTimeOut, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRX_CPX_CLOAK_NO_PING_EXIT, ct));

            // The service is stopped only after the captured messages have been copied into the
            // helper.
            ObjComm.Stop_Service(testCase.TestId);
            return retResult;
        }

        /// <summary>
        /// Returns true without making any checks.
        /// </summary>
        public override Boolean PreValidationCheck()
        {
            return true;
        }

        public override Boolean ValidateTest()
        {

            Boolean retResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded. ValidateSubTest merges its sub-results into
                // TestResultObject, and the next line re-applies the result that merge produced.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means ExecuteTestcase never added a helper, so the run is marked
                // incomplete rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retResult;
        }



        public override Boolean ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            Boolean retResult = false;
            // Each sub-result carries a step number; the numbers used here are 1 to 5, 7 and 8.
            QITestResult itest2 = new QITestResult("Verify power transfer phase", 1);                                   //Verify power transfer phase
            QITestResult itest3 = new QITestResult("Verify ATN and its response", 2);                                   //Verify ATN and its response
            QITestResult itest4 = new QITestResult("Verify FSK Cloak: Coex Mitigation", 3);                             //Verify FSK Cloak: Coex Mitigation
            QITestResult itest5 = new QITestResult("Verify ASK CLOAK and its response", 4);                             //Verify ASK CLOAK and its response
            QITestResult itest6 = new QITestResult("Verify 2 cycles of tcloak-cloak ping with Response", 5);            //Verify 2 cycles of tcloak_cloak Ping with response
            QITestResult itest7 = new QITestResult("Verify ASK packet during delay cloak ping", 7);                     //Verify ASK packet during delay cloak Ping
            QITestResult itest8 = new QITestResult("Verify PRx to re-enter Digital ping", 8);                           //Verify PRx re-entered Digital Ping
            try
            {
                Boolean stepResult = false;
                Int32 StInd = 0;
                Int32 SpInd = QiPktData.tcParams.TestStopInd;               //index of last packet sent by Ping
                // Cached in fields so that the assertion checks below read the values for this
                // helper.
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                //1. Verify 128kHz and 360kHz state
                if (!ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _128kHzAssertion, ref StInd, "128kHz", true))
                {
                    // Returning inside the try still runs the finally block, so the step results
                    // recorded so far are still merged into the main result.
                    return retResult;
                }
                // StInd was advanced by the 128kHz check, so the 360kHz check starts where that
                // one stopped.
                if (!ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _360kHzAssertion, ref StInd, "360kHz", true))
                {
                    return retResult;
                }
                //2. Verify PTx/PRx CPx power transfer phase
                (Boolean, int) tuplePrxPTphase = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest2, StInd, SpInd);
                // Item2 is the index where the power transfer phase check ended, and the next step
                // searches from there.
                stepResult = tuplePrxPTphase.Item1;
                StInd = tuplePrxPTphase.Item2;

                if (stepResult)
                {
                    //3. Verify ATN and its response
                    StInd = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest3, StInd, SpInd, Constants_MPP_TPT.PTphasePkts, false);
                    // The ATN check returns -1 when it cannot proceed, which ends the walk here.
                    if (StInd != -1)
                    {
                        //4. Coex Mitigation and ASK Cloak
                        stepResult = ObjComm.obj_MPPhelper.ValidateFSK_ASK_Cloak(QiPktData, itest4, itest5, ref StInd, SpInd);

                        if (stepResult)
                        {
                            //PRx control error cloak pings 
                            List<AssersionMsg> CloakPing = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StInd && x.msgType == MsgType.AST_PRX_CTRL_ERR && x.iMsgInd < SpInd);
                            // At least three pings are needed. Validate2CloakPings bounds each of
                            // the first two pings by the next one, reading CloakPing[2] on its
                            // last pass, and the third ping's index is the start point for the
                            // final checks. The list holds only control error assertions strictly
                            // between StInd and SpInd.
                            if (CloakPing.Count >= 3)
                            {
                                //5. Validate 2 cloak pings
                                StInd = Validate2CloakPings(QiPktData, itest6, CloakPing);
                                if (StInd != -1)
                                {
                                    // The index returned by Validate2CloakPings is replaced by the
                                    // third ping's index, so the last two checks search only after
                                    // it.
                                    StInd = CloakPing[2].iMsgInd;
                                    //Cloak 
                                    AssersionMsg AssCloak = ObjComm.obj_MPPhelper.VerifyNoASKCloakRec(QiPktData, itest7, StInd, SpInd);
                                    // Passes the record returned by VerifyNoASKCloakRec on to the
                                    // SIG packet check for itest8, along with the measurement
                                    // object.
                                    ObjComm.obj_MPPhelper.VerifySIGPktRec(QiPktData, AssCloak, itest8, StInd, testCase.m_MeasurementObj);
                                }
                            }
                            else
                            {
                                // With fewer than three pings, the cloak ping step is marked
                                // incomplete and the later checks are not run.
                                ObjComm.obj_MPPhelper.UpdateTestHaltReason(itest6, QiPktData, "[INC] PTx failed to send minimum required Cloak Ping");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and method name and are not rethrown; the
                // finally block still merges whatever sub-results were set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Runs on every exit path (early return, normal end or exception), so all seven
                // sub-results are merged into testobj.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new[] { itest2, itest3, itest4, itest5, itest6, itest7, itest8 }.ToList());
            }
            return retResult;
        }
        #region internal functions
        /// <summary>
        /// Empty override; the helper list is filled only in ExecuteTestcase.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        /// <summary>
        /// Checks that a PRx control error assertion after stInd comes no sooner than an expected
        /// delay after the preceding SIC message. Returns that assertion's index on pass, or -1
        /// otherwise.
        /// </summary>
        private int ValidateDelayPing(QITestResult itest6, double tcloak, QIvalidationhelper qIPktData, int stInd, int spInd)
        {
            int iRetIndex = -1;
            try
            {
                AssersionMsg ASKCLOAK = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(qIPktData.allmgs, MsgType.AST_PRX_CTRL_ERR, stInd + 1, spInd, false, true);
                if (ASKCLOAK != null)
                {
                    // Expected delay in ms, derived from tcloak. For tcloak = 100: 100 × 1.05 + 50
                    // = 155, then × 1.155 = 179.025, then + 1 = 180.025 ms.
                    double expTime = ((tcloak * 1.05) + 50) * (1.1 * 1.05) + 1;
                    //search for the CLOAK RESPONSE SIC
                    QIMsg SICCLOAK = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPktData.allmgs, MsgType.SIC, stInd, ASKCLOAK.iMsgInd);
                    if (SICCLOAK != null)
                    {
                        // Times are in seconds, so the gap from the SIC's stop to the assertion's
                        // start is scaled by 1000 to get ms; 0.200 s − 0.010 s gives 190 ms, which
                        // passes against 180.025 ms.
                        double actDuration = (ASKCLOAK.dStartTime - SICCLOAK.dStopTime) * 1000;
                        itest6.UpdateTestDesc($"Obtained delay: {actDuration}ms [ {ASKCLOAK.dStartTime}s ~ {SICCLOAK.dStopTime}s ], Expected delay: {expTime}ms");
                        if (actDuration >= expTime)
                        {
                            iRetIndex = ASKCLOAK.iMsgInd;
                            itest6.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, SICCLOAK.GlobalPktIndex, SICCLOAK.dStartTime, ASKCLOAK.dStartTime, "PTx waited for expected time to send cloak ping");
                        }
                        else
                        {
                            itest6.UpdateTestResult(TestResult.INCOMPLETE);
                            itest6.UpdateTestDesc($"[INC] PRx failed to send cloak ping after expected delay");
                        }
                    }
                    else
                    {
                        // Reached when no SIC message lies between stInd and the assertion.
                        itest6.UpdateTestResult(TestResult.INCOMPLETE);
                        itest6.UpdateTestDesc($"[INC] DUT failed to send CLOAK packet");
                    }
                }
                else
                {
                    itest6.UpdateTestResult(TestResult.INCOMPLETE);
                    itest6.UpdateTestDesc($"[INC] PTx failed to send delayed cloak ping");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return iRetIndex;
        }
        /// <summary>
        /// Checks that, for each of the first two cloak pings, a CD message appears before the next
        /// ping and is answered with ACK. Missing ACKs are gathered in strTestDesc, and an empty
        /// string at the end means pass. Returns the index of the last ping examined (CloakPing[1]
        /// on a full run), or -1 if an exception is thrown before the first ping is read.
        /// </summary>
        private int Validate2CloakPings(QIvalidationhelper QiPktData, QITestResult itest5, List<AssersionMsg> CloakPing)
        {
            int iRetIndex = -1;
            try
            {
                string strTestDesc = string.Empty;
                for (int i = 0; i < 2; i++)
                {
                    int ind = CloakPing[i].iMsgInd;
                    // Needs CloakPing to hold at least i + 2 entries; with i up to 1 that is
                    // three, which the caller checks.
                    int nextind = CloakPing[i + 1].iMsgInd;
                    iRetIndex = ind;
                    QIMsg AskAckRes = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.CD, ind, nextind);
                    if (AskAckRes != null)
                    {
                        QIMsg AskAckREsponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, AskAckRes);
                        // A null response and a response of any type other than ACK both count as
                        // a failure.
                        if (AskAckREsponse == null || (AskAckREsponse != null && AskAckREsponse.msgType != MsgType.ACK))
                        {
                            strTestDesc += "[INC] PTx Failed to Respond with ACK at " + StaticHelpers.FormatTime(AskAckRes.dStartTime, Units.MILLI) + " \n";
                        }
                    }
                    else
                    {
                        itest5.UpdateTestResult(TestResult.INCOMPLETE);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, CloakPing[i], "[INC] PRx failed to send ASK Cloak for cloak ping at " + StaticHelpers.FormatTime(CloakPing[i].dStartTime, Units.MILLI));
                    }
                }

                if (string.IsNullOrEmpty(strTestDesc))
                {
                    itest5.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, CloakPing[0].GlobalPktIndex, CloakPing[0].dStartTime, CloakPing[1].dStartTime, "PTx responded with ACK for 2 cycles PRx Cloak pings");
                }
                else
                {
                    itest5.UpdateTestResult(TestResult.INCOMPLETE);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, CloakPing.First(), strTestDesc);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return iRetIndex;
        }
        /// <summary>
        /// Builds tcloak from the first XID_LONG messages after StInd, taking the one with XID 247
        /// as the high byte and the one with 245 as the low byte, and moves StInd to the high-byte
        /// message. If either message is missing, tcloak and StInd come back unchanged.
        /// </summary>
        private double UpdateTcloak(QIvalidationhelper QiPktData, ref int StInd, double tcloak)
        {
            try
            {
                // Lambdas cannot capture a ref parameter, so StInd is copied into a local for the
                // searches.
                int tempStInd = StInd;
                QIMsg CLOAKWINDOW_LSB = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.XID_LONG && x.iMsgInd > tempStInd && x.iMsgElements.GetMsgElement(MsgDecodedEnum.XID)?.DecodedVal == 245);
                QIMsg CLOAKWINDOW_MSB = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.XID_LONG && x.iMsgInd > tempStInd && x.iMsgElements.GetMsgElement(MsgDecodedEnum.XID)?.DecodedVal == 247);
                if (CLOAKWINDOW_MSB != null && CLOAKWINDOW_LSB != null)
                {
                    StInd = CLOAKWINDOW_MSB.iMsgInd;
                    // Element 1 of each message holds the byte; a high byte of 0x01 and a low byte
                    // of 0x2C give 256 | 44 = 300.
                    tcloak = ((int)CLOAKWINDOW_MSB.iMsgElements[1].DecodedVal) << 8 | (int)CLOAKWINDOW_LSB.iMsgElements[1].DecodedVal;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return tcloak;
        }
        #endregion
    }
}
