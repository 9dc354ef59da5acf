/*
 * Runs one cloak-phase capture on the tester and then checks the captured packets in a fixed
 * sequence. ExecuteTestcase starts sniffing, starts the cloak phase, waits for messages and stores
 * them as one validation helper before stopping sniffing. ValidateTest passes that helper to
 * ValidateSubtest. ValidateSubtest checks power transfer, ATN, FSK and ASK cloak, two cloak-ping
 * cycles, the absence of an ASK cloak and re-entry to digital ping. Each step moves a shared start
 * index forward through the message list. ExecuteTestcase must run before ValidateTest; otherwise
 * the helper list is empty and the result is inconclusive.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static AppFrameWork.ExtensionMethods;
using static WelvoTra.MPP_Helper;
using static AppFrameWork.FWAppObj;
namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test
{
    public class TD_1_10_4_9_MPP_PRX_CPX_CLOAK_NO_PING_EXIT : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Both assertion messages are copied from the helper's parameters in ValidateSubtest and
        /// checked before power transfer is verified.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;

        public TD_1_10_4_9_MPP_PRX_CPX_CLOAK_NO_PING_EXIT()
        {
            // The communication object is fetched once here, so ExecuteTestcase and the helper
            // calls all use the same instance.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty so that ValidateTest can use its count to tell whether a
            // capture happened.
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool teststatus = false;
            #region Start Packet Sniffing
            // The hex value is passed through to the sniffing service unchanged.
            ObjComm.Start_Service(testCase.TestId, null, false, 0x000000DF);
            #endregion
            #region Execution of sub tests
            CoilType cointype = (CoilType)FWAppObj.AFCoilCurrentType;
            ObjComm.startTestCase_MPP((int)MPP_TestCase_Phase_TPT.Cloak_Phase, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Cloak_Phase, false, 0);
            // The wait limit grows with the number of selected test cases: the per-case constant
            // is multiplied by MPP_Helper.noOfTestCaseSel.
            ObjComm.waitforvalidMsgs((int)MPP_TestCase_Phase_TPT.LOAD_CHANGE, Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount);
            // Whatever messages have arrived by now become the single Subtest_1 helper, tagged
            // with the coil type read above.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_1, cointype));
            #endregion
            #region Stop Packet Sniffing
            ObjComm.Stop_Service(testCase.TestId, null, false);
            #endregion
            // Returns false, because teststatus is never reassigned.
            return teststatus;
        }

        public bool ValidateTest()
        {
            bool retvalue = false;
            // Only the first helper is validated, since ExecuteTestcase adds exactly one per run.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means ExecuteTestcase never stored a capture.
                testCase.TestResultObject.UpdateTestResult(TestResult.Inconlusive);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retvalue;
        }
        /// <summary>
        /// Each stage returns early when it fails, so later items keep their initial state. The
        /// finally block still reports every item, and RetVal stays false on all paths.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool RetVal = false;
            //Test Item 1 Variables
            QITestResult itest1 = new QITestResult("Verify power transfer phase", 1);
            bool checktest1 = false;
            QITestResult itest2 = new QITestResult("Verify ATN and its response", 2);
            QITestResult itest3 = new QITestResult("Verify FSK Cloak: Coex Mitigation", 3);
            QITestResult itest4 = new QITestResult("Verify ASK CLOAK and its response", 4);
            QITestResult itest6 = new QITestResult("Verify 2 cycles of tcloak-cloak ping with Response", 5);
            QITestResult itest11 = new QITestResult("Verify ASK packet during delay cloak ping", 7);
            QITestResult itest12 = new QITestResult("Verify PRx to re-enter Digital ping", 8);
            try
            {
                try
                {
                    // StInd starts at the beginning of the capture. SpInd, taken from the test
                    // parameters, is the exclusive upper bound for every search below.
                    int StInd = 0, SpInd = QiPktData.tcParams.TestStopInd;
                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                    // Both assertion checks take StInd by ref and may move it forward before power
                    // transfer is checked.
                    if (!ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true))
                    {
                        return RetVal;
                    }
                    if (!ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true))
                    {
                        return RetVal;
                    }

                    checktest1 = false;
                    (checktest1, StInd) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, StInd, SpInd, false, true);
                    if (!checktest1)
                    {
                        return RetVal;
                    }
                    #region Verify  ATN and its response
                    // Returns -1 on failure; otherwise returns the index the cloak checks start
                    // from.
                    StInd = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest2, StInd, SpInd, Constants_MPP_TPT.PTphasePkts);
                    if(StInd == -1) // Means test2 is Failed
                    {
                        return RetVal;
                    }
                    #endregion
                    #region FSk and ASK Cloak
                    // Both cloak items are judged here, and StInd advances past the cloak packets.
                    checktest1 = ObjComm.obj_MPPhelper.ValidateFSK_ASK_Cloak(QiPktData, itest3, itest4, ref StInd, SpInd);
                    if (!checktest1)
                    {
                        return RetVal;
                    }
                    #endregion
                    #region 2 Cloak pings
                    // Collects cloak-ping assertions strictly between StInd and SpInd.
                    List<AssersionMsg> CloakPingInd = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StInd && x.msgType == MsgType.PRX_NO_PING_CLOAK && x.iMsgInd < SpInd);
                    // Three pings are needed because each cycle runs from one ping to the next.
                    // For example, i = 1 in Validate2CloakPings reads CloakPingInd[2].
                    if (CloakPingInd.Count < 3)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestHaltReason(itest6, QiPktData, "[INC] PTx failed to send minimum required Cloak Ping");
                        return RetVal;
                    }
                    StInd = Validate2CloakPings(QiPktData, itest6, CloakPingInd);
                    if (StInd == -1) // Means test6 is Failed
                    {
                        return RetVal;
                    }
                    #endregion
                    // Resets the start index to the third ping, whatever index Validate2CloakPings
                    // returned.
                    StInd = CloakPingInd[2].iMsgInd;

                    #region Check ASK Cloak is not 
                    // The assertion returned here is the reference point for the SIG packet check.
                    AssersionMsg askCloakPing = ObjComm.obj_MPPhelper.VerifyNoASKCloakRec(QiPktData, itest11, StInd, SpInd);
                    #endregion
                    #region Verify SIG pkt
                    ObjComm.obj_MPPhelper.VerifySIGPktRec(QiPktData, askCloakPing, itest12, StInd);
                    #endregion
                }
                catch (Exception ex)
                {
                    // After logging, the finally block still records all items.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
                }
            }
            finally
            {
                // Runs on every early return and on exceptions, so all seven items always reach
                // the main result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3, itest4, itest6, itest11, itest12 });
            }
            return RetVal;
        }
        /// <summary>
        /// Finds the first cloak-ping assertion after stInd, then the Req_dig message between stInd
        /// and that assertion. It measures the gap from the end of that message to the start of the
        /// assertion. Returns the assertion index on pass and -1 otherwise.
        /// </summary>
        private int ValidateDelayPing(QITestResult itest6, double tcloak, QIvalidationhelper qIPktData, int stInd, int spInd)
        {
            int StInd = -1;
            try
            {
                AssersionMsg spiltimeAssertion = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(qIPktData.allmgs, MsgType.PRX_NO_PING_CLOAK, stInd + 1, spInd);
                if (spiltimeAssertion != null)
                {
                    // Example: tcloak 1000 gives ((1050 + 50) × 1.1 × 1.05) + 1 = 1271.5 ms.
                    double ExpectedTime = ((tcloak * 1.05) + 50) * 1.1 * 1.05 + 1; // here 1.05 s Tx timing corrrection and 1.1 sec Xpns timer and 1 Sec control error 
                    QIMsg PTXRes = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPktData.allmgs, MsgType.Req_dig, stInd, spiltimeAssertion.iMsgInd);
                    if (PTXRes != null)
                    {
                        // Timestamps are in seconds, so the difference is multiplied by 1000 to
                        // compare with ExpectedTime in milliseconds.
                        double diff = (spiltimeAssertion.dStartTime - PTXRes.dStopTime) * 1000;
                        itest6.UpdateTestDesc($"Obtained delay: {diff}ms [ {spiltimeAssertion.dStartTime}s ~ {PTXRes.dStopTime}s ], Expected delay: {ExpectedTime}ms");
                        // A gap exactly equal to the expected delay passes.
                        if (diff >= ExpectedTime)
                        {
                            StInd = spiltimeAssertion.iMsgInd;
                            itest6.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, PTXRes.GlobalPktIndex, PTXRes.dStartTime, spiltimeAssertion.dStartTime, $"PTx waited for expected time to send cloak ping");
                        }
                        else
                        {
                            itest6.UpdateTestResult(TestResult.Inconlusive);
                            itest6.UpdateTestDesc("[INC] PRx failed to send cloak ping after expected delay");
                        }
                    }
                    else
                    {
                        itest6.UpdateTestResult(TestResult.Inconlusive);
                        itest6.UpdateTestDesc("[INC] DUT failed to send CLOAK packet");
                    }
                }
                else
                {
                    itest6.UpdateTestResult(TestResult.Inconlusive);
                    itest6.UpdateTestDesc("[INC] PTx failed to send delayed cloak ping");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return StInd;
        }
        /// <summary>
        /// Checks two windows, ping 0 to ping 1 and ping 1 to ping 2. In each window it finds the
        /// PRx Req_dig and requires the PTx response to be ACK. Response failures are collected in
        /// script. StInd holds the start of the last window reached, so it stays -1 only if the
        /// loop throws before its first assignment.
        /// </summary>
        private int Validate2CloakPings(QIvalidationhelper QiPktData, QITestResult itest5, List<AssersionMsg> CloakPing)
        {
            int StInd = -1;
            try
            {
                String script = String.Empty;
                // The caller guarantees at least three entries, so CloakPing[i + 1] stays in range
                // for i = 0 and 1.
                for (int i = 0; i < 2; i++)
                {
                    int StI = CloakPing[i].iMsgInd;
                    int SpI = CloakPing[i + 1].iMsgInd;
                    StInd = StI;
                    QIMsg PRxPing = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Req_dig, StI, SpI);
                    if(PRxPing != null)
                    {
                        QIMsg PTXPingRes = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, PRxPing);
                        // A missing response and a non-ACK response are reported the same way,
                        // with the ping time in milliseconds.
                        if (PTXPingRes == null || (PTXPingRes != null && PTXPingRes.msgType != MsgType.ACK))
                        {
                            script += "[INC] PTx Failed to Respond with ACK at " + (PRxPing.dStartTime).FormatTime(Units.MILLI) + " \n";
                        }
                    }
                    else
                    {
                        // This path writes to itest5 directly and leaves script unchanged, so the
                        // check after the loop looks only at ACK failures.
                        itest5.UpdateTestResult(TestResult.Inconlusive);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, CloakPing[i], $"[INC] PRx failed to send ASK Cloak for cloak ping at {(CloakPing[i].dStartTime).FormatTime(Units.MILLI)}");
                    }                   
                 
                }
                if (String.IsNullOrEmpty(script))
                {
                    itest5.UpdateTestResult(TestResult.PASS);
                    // The pass result is mapped to the span from the first ping to the second.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, CloakPing[0].GlobalPktIndex, CloakPing[0].dStartTime, CloakPing[1].dStartTime, $"PTx responded with ACK for 2 cycles PRx Cloak pings");
                }
                else
                {
                    itest5.UpdateTestResult(TestResult.Inconlusive);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, CloakPing.First(), script);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return StInd;
        }
        /// <summary>
        /// Searches for the first ASK_CLOAK message after StInd whose modulation index decodes to
        /// 245, and the first whose modulation index decodes to 247. Their second elements are
        /// combined into a 16-bit tcloak. If either is missing, tcloak and StInd are returned
        /// unchanged.
        /// </summary>
        private double UpdateTcloak(QIvalidationhelper QiPktData, ref int StInd, double tcloak)
        {
            try
            {
                // A ref parameter cannot be captured in a lambda, so a local copy is used in the
                // searches.
                int tempStInd = StInd;
                QIMsg LSCloak = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.ASK_CLOAK && x.iMsgInd > tempStInd && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ModulationIndex)?.DecodedVal == 245);
                QIMsg MSCloak = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.ASK_CLOAK && x.iMsgInd > tempStInd && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ModulationIndex)?.DecodedVal == 247);
                if (LSCloak != null && MSCloak != null)
                {
                    // StInd moves to the 247 message, so later searches start after it.
                    StInd = MSCloak.iMsgInd;
                    // The 247 message supplies the high byte and the 245 message the low byte. For
                    // example, 0x01 and 0xF4 give 256 + 244 = 500.
                    tcloak = ((int)MSCloak.iMsgElements[1].DecodedVal) << 8 | ((int)LSCloak.iMsgElements[1].DecodedVal);

                }
            }
            catch (Exception ex)
            {
                // On an exception, the tcloak passed in is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return tcloak;
        }
    }
}
