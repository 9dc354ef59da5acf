/*
 * Checks a recorded capture to see whether a receiver that supports Cloak and Detect Ping finishes
 * three cloak cycles, each followed by short detect pings, before the power signal resumes.
 * ExecuteTestcase runs the tester in the power transfer phase and wraps the captured messages into
 * one validation helper. ValidateTest passes that helper to ValidateSubTest, which runs a chain of
 * checks. Each check searches a message-index window and returns a new start index that the next
 * check uses, so the checks must run in this order. All six assertion results are merged into the
 * test result in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using WelvoTra.MPP_Development;
using static WelvoTra.MPP_Development.Constants_MPP_TPT;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    /// <summary>
    /// MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY - Test case cpx11-0-2, MPP Section 8.4.2
    /// Verify that a PRx supporting Cloak and Detect Ping sends three cycles of tcloak-cloak ping 
    /// to pass short ping detection process.
    /// </summary>
    public class MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY : TCExecutionAbstract
    {
        #region --|Global decleration|--

        /// <summary>
        /// Cloak retry count read from the ESDF in the constructor; VerifyNRetryRec requires
        /// exactly this many cloak packets.
        /// </summary>
        int retryValue;
        /// <summary>
        /// Assertion messages copied from the helper's tcParams at the start of ValidateSubTest;
        /// CheckForAssertionStatus gates the rest of validation on them.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;

        /// <summary>
        /// Cloak detect value
        /// </summary>
        double t_cloakDet = 0;

        /// <summary>
        /// Set once in the constructor from the SDF. When false, ExecuteTestcase captures nothing
        /// and ValidateTest leaves the test result untouched.
        /// </summary>
        public bool IS_DETECT_PING_SUPPORTED = false;

        #endregion           

        #region --|Test Execution Flow|--
        public MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY()
        {
            // The comm config must be obtained first, because the SDF check two lines below goes
            // through its MPP helper.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            IS_DETECT_PING_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CLOAK_AND_DETECT_PING);
            // Only VerifyNRetryRec reads the retry count.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.Mpp_Cloak_RetryCount,out retryValue);
        }
        #endregion

        #region --|Execution override methods|--

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// This method is used to start ParameterRecordingMode or PowerTransferMode to capture the Messages
        /// </summary>
        /// <returns> if it is completed then true; otherwise false</returns>
        public override bool ExecuteTestcase()
        {
            bool iRetValue = false;
            if(IS_DETECT_PING_SUPPORTED)
            {
                // The service is started before the test case and stopped only after the captured
                // messages are collected, so the capture covers the whole run.
                ObjComm.Start_Service(testCase.TestId);

                // The wait time grows with the number of selected test cases: the per-case
                // constant is multiplied by MPP_Helper.noOfTestCaseSel.
                int timeWait = TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                CoilType coilType = CoilType.Parallel_Primary;
                // The tester runs in frequency-ping detection mode in the power transfer phase,
                // which is where the cloak sequence is expected.
                ObjComm.startTestCase_MPP((uint)TestDetails.DetectionMode.Frequency_Ping, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase);
                ObjComm.waitforvalidMsgs(10, timeWait, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // At most one helper is added per run, and ValidateTest reads only index 0. The
                // capture is labelled as the CPX subtest on the Parallel_Primary coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPX, coilType));
                ObjComm.Stop_Service(testCase.TestId);
            }
            return iRetValue;
        }

        /// <summary>
        /// This method is used to do some pre-validations on the messages captured before validating the test results
        /// </summary>
        /// <returns>Returns whether this pre-validation is completed or not</returns>
        public override bool PreValidationCheck() { return true; }

        /// <summary>
        /// This method is respinsible for decode the received messages and validates the test results
        /// </summary>
        public override bool ValidateTest()
        {
            bool isCompleted = false;
            if(IS_DETECT_PING_SUPPORTED)
            {
                // An empty list means ExecuteTestcase did not capture, so the test is marked
                // INCONCLUSIVE instead of validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // ValidateSubTest has already written its verdict into TestResultObject, and
                    // this line re-applies that result to the object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return isCompleted;
        }

        /// <summary>
        /// This method is responsible for validation the test results
        /// </summary>
        /// <param name="testobj">Existing Test Result Obect</param>
        /// <param name="QiPktData">Validation Helper Object to be Validated</param>
        /// <returns>Returns whether the validation is completed or not</returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isTestCompleted = false;

            #region -- Test Assertion
            // The second argument of each QITestResult is passed through unchanged; the six
            // results are merged together in the finally block.
            QITestResult itest1 = new QITestResult("Verify SRQ/detect received", 2);
            QITestResult itest2 = new QITestResult("Verify PTx initiates Cloak phase", 5);
            QITestResult itest3 = new QITestResult("Verify 3 tcloak-cloak ping cycle and PRx detects short ping0", 8);
            QITestResult itest4 = new QITestResult("Verify PTx cloak ping attach", 9);
            QITestResult itest5 = new QITestResult("Verify No ASK cloak response for cloak Ping", 1);
            QITestResult itest6 = new QITestResult("Verify  PRx sends SIG packet", 10);
            #endregion -- Test Assertion

            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                //should be atleast starting but for cloak phase keeping here
                int iDigitalPingStInd = 0;
                int iDigitalPingSpInd = QiPktData.tcParams.TestStopInd;
                bool flag = false;
                // Both frequency assertions are recorded against itest2. Each call can move
                // iDigitalPingStInd through ref. A false result returns early, but the finally
                // block still merges all six results.
                flag = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _128kHzAssertion, ref iDigitalPingStInd, "128kHz");
                if (flag == false) { return isTestCompleted; }

                flag = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _360kHzAssertion, ref iDigitalPingStInd, "360kHz");
                if (flag == false) { return isTestCompleted; }


                #region verify end of ping
                bool isXCEsucess = false;
                (isXCEsucess, iDigitalPingStInd) = ValSRQDetectRec(QiPktData, itest1, iDigitalPingStInd, iDigitalPingSpInd);

                if (isXCEsucess)
                {
                    // The Identification message must come after the SRQ/detect. Its index becomes
                    // the start for the cloak phase checks.
                    var IDT = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Identification, iDigitalPingStInd, iDigitalPingSpInd);
                    if (IDT != null)
                    {
                        iDigitalPingStInd = IDT.iMsgInd;
                        itest1.UpdateTestDesc($"System enterted power transfer phase");

                        (isXCEsucess, iDigitalPingStInd) = ObjComm.obj_MPPhelper.VerifyPTxInitiatesCloakPhase(QiPktData, itest2, iDigitalPingStInd, iDigitalPingSpInd);

                        if (isXCEsucess)
                        {
                            (isXCEsucess, iDigitalPingStInd) = Verify3CycleCloakPassRec(QiPktData, itest3, iDigitalPingStInd, iDigitalPingSpInd);

                            if (isXCEsucess)
                            {
                                (isXCEsucess, iDigitalPingStInd) = VerifyPingAttach(QiPktData, itest4, iDigitalPingStInd, iDigitalPingSpInd);

                                if (isXCEsucess)
                                {
                                    var cloakPkt =ObjComm.obj_MPPhelper.VerifyNoASKCloakRec(QiPktData, itest5, iDigitalPingStInd, iDigitalPingSpInd);
                                    ObjComm.obj_MPPhelper.VerifySIGPktRec(QiPktData, cloakPkt, itest6, iDigitalPingStInd, testCase.m_MeasurementObj);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A missing Identification message is reported on itest2, not itest1,
                        // because the cloak phase checks that would set itest2 never run.
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc($"[FAIL]:System failed to enter power transfer phase. Couldn't capture XCE packet");
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the test fails softly. The finally block still
                // publishes whatever results were set before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Every path through the try block reaches this merge, including the early returns
                // after the assertion checks.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3, itest4, itest5, itest6});
            }

            return isTestCompleted;
        }

        /// <summary>
        /// This method is no use for this test case
        /// </summary>
        /// <param name="grpMsgs">List of updated msgs</param>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs) { }
        #endregion

        #region  -------------------------- Validation Methods ----------------------------

        /// <summary>
        /// Finds the first SRQ/detect in the window and reads its cloak duration into t_cloakDet.
        /// The test passes only when the decoded duration is greater than zero. A zero or negative
        /// value gives INCONCLUSIVE and returns false, while still moving the start index to the
        /// SRQ. When no SRQ is found, the original StInd is returned unchanged.
        /// </summary>
        private (bool, int) ValSRQDetectRec(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool success = false;

            QIMsg QIpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Specific_Request, MsgDecodedEnum.XID, 248, out QIMsgElement XIDele, StInd, SpInd);

            if (QIpkt != null)
            {
                StInd = QIpkt.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, QIpkt, $"Recieved SRQ/detect at {StaticHelpers.FormatTime(QIpkt.dStartTime, Units.SECONDS)}");
                var eleCloak = ObjComm.obj_MPPhelper.GetQIdecodedElement(QIpkt.iMsgElements, MsgDecodedEnum.Detect_Sig_Tcloak_Duration);
                if (eleCloak != null)
                {
                    t_cloakDet = eleCloak.DecodedVal;
                    string note = "";
                    if (t_cloakDet > 0)
                    {
                        success = true;
                        itest1.UpdateTestResult(TestResult.PASS);
                    }
                    else { note = "[INC]:"; itest1.UpdateTestResult(TestResult.INCONCLUSIVE); }
                    itest1.UpdateTestDesc($"{note}Received Cloak Detect Ping Value = {t_cloakDet}s");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc($"[INC]:Couldn't decode Cloak Detect Ping Value from SRQ/detect");
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("[FAIL]:PRx failed to send SRQ/detect");
            }

            return (success, StInd);
        }

        /// <summary>
        /// Needs at least four protected cloak packets in the window, because each of the three
        /// cycles is bounded by a pair of neighbouring packets. For example, with packets at
        /// indices 100, 200, 300 and 400, the windows are (100,200), (200,300) and (300,400).
        /// Packets 200, 300 and 400 are checked for an ACK, and each window must contain a short
        /// ping. The first failure stops the loop.
        /// </summary>
        public (bool,int) Verify3CycleCloakPassRec(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool success = false;
            // Unlike the other filters, the lower bound here includes StInd, so a packet found
            // exactly at the start index is counted.
            List<QIMsg> cloakPkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= StInd && x.iMsgInd < SpInd && x.msgType == MsgType.ASK_CLK_USERPROPRIATE_INLINE && x.msgCategory == MsgCategory.PROTECTED);

            if (cloakPkts != null && cloakPkts.Count > 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    var cloakPkt = cloakPkts[i + 1];
                    // These overwrite the method's own parameters. After the loop, SpInd no longer
                    // holds the caller's stop index.
                    StInd = cloakPkts[i].iMsgInd;
                    SpInd = cloakPkts[i + 1].iMsgInd;
                    
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cloakPkt, $"Received ASK Cloak {i + 1} at {StaticHelpers.FormatTime(cloakPkt.dStartTime, Units.SECONDS)}");

                        (success,_) = VerifyResRecForClaok(QiPktData, itest1, cloakPkt);

                        if (success)
                        {
                            (success, StInd) = ValShortPingDetected(QiPktData, itest1, cloakPkt, StInd, SpInd);
                            if (!success)
                            {
                                break;
                            }
                        }
                        else { break; }

                }

            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]:PRx failed to send 3 cycles of tcloak-cloak ping to pass");
            }

            return (success, StInd);
        }

        /// <summary>
        /// Looks for an ACK to the given cloak packet. The returned index is the ACK when one is
        /// found, otherwise the cloak packet itself. A missing ACK is INCONCLUSIVE.
        /// </summary>
        public (bool, int) VerifyResRecForClaok(QIvalidationhelper QiPktData, QITestResult itest1,QIMsg cloakPkt)
        {
            bool success = false;
            int stInd = cloakPkt.iMsgInd;
            var ackRes = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, cloakPkt, null, null, MsgType.ACK, false);
            if (ackRes == null)
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cloakPkt, $"[INC]:PTx failed to ACK ASK Cloak at {StaticHelpers.FormatTime(cloakPkt.dStartTime, Units.SECONDS)}");
            }
            else
            {
                stInd = ackRes.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ackRes, $"Recieved ACK response at {StaticHelpers.FormatTime(ackRes.dStartTime, Units.SECONDS)}");
                success = true;
            }

            return (success, stInd);
        }


        public (bool, int) ValShortPingDetected(QIvalidationhelper QiPktData, QITestResult itest1, QIMsg cloakPkt, int StInd, int SpInd)
        {
            bool success = false;

            // Both bounds are exclusive, so a ping at exactly StInd or SpInd is ignored. Only the
            // first match is reported.
            List<AssersionMsg> sortPkt = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.DETECT_PING_ANALOG);

            if (sortPkt != null && sortPkt.Count > 0)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, sortPkt[0]);
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc($"Received short pings at {StaticHelpers.FormatTime(sortPkt[0].dStartTime, Units.SECONDS)}");
                success = true;
                StInd = sortPkt[0].iMsgInd;
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]:PTx failed to send short pings");
            }

            return (success, StInd);
        }

        /// <summary>
        /// The opposite of ValShortPingDetected. Any short ping strictly inside the window gives
        /// INCONCLUSIVE, and an empty window passes.
        /// </summary>
        public bool ValShortNotPingDetected(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool success = false;

            List<AssersionMsg> sortPkt = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.DETECT_PING_ANALOG);

            if (sortPkt != null && sortPkt.Count >= 1)
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]:PTx failed to remove short pings."+$"\nReceived short ping at {sortPkt[0].dStartTime}");
            }
            else
            {
                success = true;
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc("PTx removed short pings");
            }

            return success;
        }

        /// <summary>
        /// Takes the first protected cloak packet and its ACK. The window then runs from the ACK to
        /// the next cloak packet, or to the caller's SpInd if there is no next packet. That window
        /// must contain no short pings.
        /// </summary>
        public (bool, int) VerifyPTxMutedShortPings(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool success = false;
            var cloakPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ASK_CLK_USERPROPRIATE_INLINE, StInd, SpInd, false, MsgCategory.PROTECTED);
            if (cloakPkt != null)
            {
                StInd = cloakPkt.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cloakPkt, $"Recieved ASK Cloak at {StaticHelpers.FormatTime(cloakPkt.dStartTime, Units.SECONDS)}");

                (success, StInd) = VerifyResRecForClaok(QiPktData, itest1, cloakPkt);
                if (success)
                {
                    var retCloakPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ASK_CLK_USERPROPRIATE_INLINE, StInd, SpInd, false, MsgCategory.PROTECTED);
                    if(retCloakPkt != null)
                        SpInd = retCloakPkt.iMsgInd;
                    success = ValShortNotPingDetected(QiPktData,itest1,StInd,SpInd);
                    
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]:PRx failed to send ASK cloak packet");
            }

            return (success, StInd);
        }

        /// <summary>
        /// The number of protected cloak packets strictly inside the window must equal retryValue.
        /// For example, with retryValue 3 and four packets found, the result is INCONCLUSIVE with
        /// "Received 4 retries". If retryValue is 0 and no packets are found, the loop does not run
        /// and success stays false.
        /// </summary>
        public (bool,int) VerifyNRetryRec(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool success = false;
            List<QIMsg> cloakPkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.ASK_CLK_USERPROPRIATE_INLINE && x.msgCategory == MsgCategory.PROTECTED);

            if (cloakPkts != null)
            {
                if (cloakPkts.Count == retryValue)
                {
                    for (int i = 0; i < cloakPkts.Count; i++)
                    {
                        var cloakPkt = cloakPkts[i];
                        StInd = cloakPkt.iMsgInd;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cloakPkt, $"Received ASK Cloak {i + 1} at {StaticHelpers.FormatTime(cloakPkt.dStartTime, Units.SECONDS)}");

                        (success, StInd) = VerifyResRecForClaok(QiPktData, itest1, cloakPkt);

                        if (success)
                        {
                            int spInd = SpInd;
                            // Each window ends at the next cloak packet, and the last one ends at
                            // the caller's stop index.
                            if (i + 1 < cloakPkts.Count)
                                spInd = cloakPkts[i+1].iMsgInd;
                            success = ValShortNotPingDetected(QiPktData, itest1, StInd, spInd);
                            if (!success)
                            {
                                break;
                            }
                        }
                        else { break; }
                    }
                    
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc($"[INC]:PRx failed to send {retryValue} ASK cloak retry."+ $"\nReceived {cloakPkts.Count} retries");
                }

            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("[FAIL]:PRx failed to send 3 cycles of tcloak-cloak ping to pass");
            }

            return (success, StInd);
        }

        public (bool, int) VerifyPingAttach(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool success = false;

            // FindLast takes the latest ping attach assertion in the window. Later checks then
            // start after every earlier attach.
            var pingAttachAss = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.CAP_LOW_DURING_DET_PING);

            if (pingAttachAss != null)
            {
                success = true;
                StInd = pingAttachAss.iMsgInd;
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc($"PTx: Cloak ping attach {pingAttachAss.dStartTime}S");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, pingAttachAss);
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]: PTx did not send cloak ping attach assertion");
            }

            return (success, StInd);
        }

        /// <summary>
        /// The first protected packet in the window, skipping advertisements, must be a Signal
        /// Strength packet. Any other type fails and is named in the description. No match gives
        /// INCONCLUSIVE.
        /// </summary>
        public void VerifySIGPacket(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd )
        {
            var retSignQI = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType != MsgType.ADVERTISEMENT && x.msgCategory == MsgCategory.PROTECTED);
            if (retSignQI != null)
            {
                string note = "";
                if (retSignQI.msgType == MsgType.Signal_Strength)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    note = "[FAIL]";
                }
                itest1.UpdateTestDesc($"{note}PRx: {retSignQI.msgType.ToString()} at {retSignQI.dStartTime}S");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, retSignQI);
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]: DUT packets not found");
            }


        }

        #endregion
    }
}
