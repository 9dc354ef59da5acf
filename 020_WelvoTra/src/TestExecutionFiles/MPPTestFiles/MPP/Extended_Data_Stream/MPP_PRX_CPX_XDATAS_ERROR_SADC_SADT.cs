/*
 * Runs an extended data stream check in which the PTx answers the PRx's S-ADC open with an error,
 * or NAKs an S-ADT packet, and then verifies that the PRx retries. ExecuteTestcase captures one
 * run's packets into a QIvalidationhelper, but only when the constructor found the PRx supports
 * the feature. ValidateTest passes the first captured helper to ValidateSubTest. ValidateSubTest
 * walks the packet list with a start index StInd that only moves forward: assertions, negotiation,
 * EDS, power transfer, then the S-ADC exchange. The test case enum then chooses between
 * VerifySADCRetry and the S-ADT NAK path, and the three sub-results are merged into the main
 * result in a finally block.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using WelvoTra;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    /// <summary>
    /// Each sub-result is an instance field, so one instance validates one captured run; the names
    /// of itest2 and itest3 are set only once GetExpectedParamsForCurrTC has run.
    /// </summary>
    public class MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT : TCExecutionAbstract
    {
        /// <summary>
        /// itest1 collects the assertion, negotiation and power transfer phase checks.
        /// </summary>
        private QITestResult itest1 = new QITestResult("Verify system proceeds power transfer phase", 1);
        /// <summary>
        /// itest2 starts with an empty name and records the PTx error or NAK response to the PRx's
        /// S-ADC or S-ADT.
        /// </summary>
        private QITestResult itest2 = new QITestResult("", 1);
        /// <summary>
        /// itest3 starts with an empty name and records whether the PRx retried after the error or
        /// NAK.
        /// </summary>
        private QITestResult itest3 = new QITestResult("", 2);

        /// <summary>
        /// Both assertion messages are copied from the captured test parameters at the start of
        /// ValidateSubTest.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;

        /// <summary>
        /// Set once in the constructor; when false, ExecuteTestcase captures nothing and
        /// ValidateTest leaves the test result unchanged.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;

        public MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            // Asks the MPP helper whether the PRx supports the extended data stream feature; this
            // is the only place the flag is set.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.Extended_Data_Stream, null);

        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool IsRetryOccured = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // The per-test wait scales with the number of selected test cases; for example,
                // with 3 cases selected the wait is three times the constant.
                int waitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Power_Transfer_QIGRL_AI_EDS_FOD_CLOAK, true, 0);
                // Blocks until valid messages arrive or waitTime runs out, so the helper built
                // next may hold only a partial capture.
                ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Exactly one helper is added per run, which is why ValidateTest reads only index
                // 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Q0, testCase.TestResultObject.TestCoilType));
                // The service is stopped only after the captured messages have been copied into
                // the helper.
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            return IsRetryOccured;

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            if (IS_AUTH_SUPPORTED)
            {
                // An empty helper list means ExecuteTestcase did not capture anything, so the
                // result is marked inconclusive instead of being validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes back the result that ValidateSubTest already merged into the test
                    // result object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retvalue=false;
            try
            {
                int StInd = 0;
                // SpInd is the upper bound for every packet search below, and StInd is the lower
                // bound that each step moves forward.
                int SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool IsAssertion = false;
                //Verify Assertion
                IsAssertion = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!IsAssertion)
                {
                    return retvalue;
                }

                IsAssertion = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!IsAssertion)
                {
                    return retvalue;
                }

                bool IsNegotiationEntered;
                // Looks for a Configuration packet with the Comp_Responsibility element between
                // StInd and SpInd; the out flag says whether one was found.
                QIMsg QIMsgNegotiation = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.Configuration, MsgDecodedEnum.Comp_Responsibility, 0, itest1, StInd, SpInd, out IsNegotiationEntered, "", false, MsgCategory.MPP);
                if (IsNegotiationEntered)
                {
                    // Later searches start at the negotiation packet so that earlier traffic
                    // cannot match.
                    StInd = QIMsgNegotiation.iMsgInd;
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("System entered negotiation phase", -1);
                    // ValidateEDS takes StInd by reference and may move it past the EDS exchange
                    // before the XCE search.
                    ObjComm.obj_MPPhelper.ValidateEDS(itest1, QiPktData, ref StInd, SpInd);

                    // The first Extended_Control_Error after the EDS exchange is taken as the
                    // start of power transfer.
                    QIMsg QIMsgXCE = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Control_Error, StInd, SpInd, false, MsgCategory.MPP);
                    if (QIMsgXCE != null)
                    {
                        itest1.UpdateTestDesc("System entered power transfer phase", -1);
                        StInd = QIMsgXCE.iMsgInd;

                        // The expected PTx reason code, the NAK branch flag and the pass and fail
                        // texts all depend on the test case enum.
                        ValueTuple<List<QIMsgElement>, bool, string, string> tuple = GetExpectedParamsForCurrTC();
                        List<QIMsgElement> reasonCode = tuple.Item1;
                        bool IsEDSNAK = tuple.Item2;
                        string failIncMsg = tuple.Item3;
                        string passMsg = tuple.Item4;

                        // The S-ADC open is searched for among PRx (PC category) packets only,
                        // starting after the XCE.
                        QIMsg QIMsgSADC = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.QMsg, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd, false, MsgCategory.PC);
                        if (QIMsgSADC != null)
                        {
                            StInd = QIMsgSADC.iMsgInd;
                            itest2.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, QIMsgSADC, "Received PRx S-ADC at " + QIMsgSADC.dStartTime.FormatTime(Units.MILLI));

                            // The response must be a ShortRPP to this S-ADC carrying the reason
                            // code chosen for the current test case.
                            QIMsg retryQIMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, QIMsgSADC, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, reasonCode, MsgType.ShortRPP, true);
                            if (retryQIMsg != null)
                            {
                                StInd = retryQIMsg.iMsgInd;
                                itest2.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, retryQIMsg, passMsg + " at " + retryQIMsg.dStartTime.FormatTime(Units.MILLI));
                                // Test cases 1412 and 1413 expect an S-ADC retry after the error;
                                // 1414 instead follows the S-ADT NAK path, with StInd at the ACK
                                // response.
                                if (!IsEDSNAK)
                                {
                                    StInd = VerifySADCRetry(QiPktData, StInd, SpInd);
                                }
                                else
                                {
                                    SpInd = VerifyNAKRecForSADTAndSADTRetry(QiPktData, StInd, SpInd);
                                }
                            }
                            else
                            {
                                // A missing PTx response is marked inconclusive, and the retry
                                // check is skipped, so itest3 keeps its initial state.
                                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                itest2.UpdateTestDesc(failIncMsg, -1);
                            }

                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                            itest2.UpdateTestDesc("[INC]:PRx failed to send S-ADC open", -1);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet", -1);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]:System failed to enter negitiation phase", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the method returns false and the finally block
                // still merges whatever sub-results were set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                // Merges all three sub-results into the caller's result object on every exit path,
                // including the early returns.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3 });
            }
            return retvalue;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }

        private ValueTuple<List<QIMsgElement>, bool, string, string> GetExpectedParamsForCurrTC()
        {
            // These defaults (S-DSR:UNEXPECTED) apply to 1412 and to any enum value not matched
            // below, in which case the itest2 and itest3 names stay empty.
            List<QIMsgElement> reasonCode = Constants_MPP_TPT.SDSRAuthUnexpectedExpMsgEle;
            bool IsEdsNak = false;
            string failMsg = "PTx failed to respond error S-DSR:UNEXPECTED";
            string passMsg = "PTx responds error S-DSR:UNEXPECTED";
            if (testCase.TestCaseEnum == EDSTestCaseEnum.MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT_1412)
            {
                itest2.TestName = "Verify PTx send error S-DSR:UNEXPECTED response for PRx S-ADC";
                itest3.TestName = "Verify PRx retries for S-ADC";
            }
            else if (testCase.TestCaseEnum == EDSTestCaseEnum.MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT_1413)
            {
                itest2.TestName = "Verify PTx send error S-DSR:ERR_BUSY response for PRx S-ADC";
                itest3.TestName = "Verify PRx retries for S-ADC";
                reasonCode = Constants_MPP_TPT.SDSRAuthErroBusyExpMsgEle;
                failMsg = "PTx failed to respond error S-DSR:ERR_BUSY";
                passMsg = "PTx responds error S-DSR:ERR_BUSY";
            }
            else if (testCase.TestCaseEnum == EDSTestCaseEnum.MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT_1414)
            {
                itest2.TestName = "Verify PTx send NAK response for PRx S-ADT";
                itest3.TestName = "Verify PRx retries for S-ADT";
                reasonCode = Constants_MPP_TPT.SDSRAuthACKExpMsgEle;
                failMsg = "PTx failed to respond error S-DSR:ACK";
                passMsg = "PTx responds S-DSR:ACK";
                // Only 1414 sets this flag, which sends ValidateSubTest into the S-ADT NAK branch
                // instead of the S-ADC retry branch.
                IsEdsNak = true;
            }
            return (reasonCode, IsEdsNak, failMsg, passMsg);
        }

        /// <summary>
        /// Verifies that PRx retries the S-ADC open and PTx acknowledges it
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <returns></returns>
        private int VerifySADCRetry(QIvalidationhelper QiPktData, int StInd, int SpInd)
        {
            // If no retry is found, the caller gets back its own StInd.
            int retIndex = StInd;

            // A second S-ADC open after the error response counts as the PRx retry.
            QIMsg QIMsgReAuthRequest = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.QMsg, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd, false, MsgCategory.PC);
            if (QIMsgReAuthRequest != null)
            {
                retIndex = QIMsgReAuthRequest.iMsgInd;
                itest3.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, QIMsgReAuthRequest, "Received PRx retry S-ADC at " + QIMsgReAuthRequest.dStartTime.FormatTime(Units.MILLI));

                // This time the PTx must accept the retried open with an S-DSR ACK, not with the
                // earlier error code.
                QIMsg retAuthSuccQIMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, QIMsgReAuthRequest, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, Constants_MPP_TPT.SDSRAuthACKExpMsgEle, MsgType.ShortRPP, true);
                if (retAuthSuccQIMsg != null)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, retAuthSuccQIMsg, "PTx responds S-DSR ack at " + retAuthSuccQIMsg.dStartTime.FormatTime(Units.MILLI));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestDesc("[INC]:PTx failed to respond S-DSR ACK", -1);
                }
            }
            else
            {
                // A missing retry is a PRx failure (FAIL), while a missing ACK to the retry is
                // only inconclusive.
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PRx failed to retry S-ADC open", -1);
            }
            return retIndex;
        }

        /// <summary>
        /// 1. PRx transmits the SADC packet 
        /// 2. PRx receives error response S-DSR:XXXXX from PTx
        /// 3. PRx transmits the SADC Close packet to PTx along with completing packet data in Ext_Message 
        ///    (Should support transmitting CompletingData treatment when there is a need to retry the S-ADT packets)
        /// 4. PTx should not respond to this SADC packet with error S-DSR:XXXXXX
        /// 5. PTx receives NAK (5) for S-ADT and associated retries
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <returns></returns>
        private int VerifyNAKRecForSADTAndSADTRetry(QIvalidationhelper QiPktData, int StInd, int SpInd)
        {
            // If the PRx sends an S-ADC close with completing data, the window ends there, so only
            // S-ADT packets sent before the close are examined.
            QIMsg QIMsgRespDataCompOpen = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.QMsg, Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, StInd, SpInd, false, MsgCategory.PC);
            if (QIMsgRespDataCompOpen != null)
                SpInd = QIMsgRespDataCompOpen.iMsgInd;

            // Keeps PRx packets strictly between the two indices whose type is in the S-ADT list
            // and whose Request element decodes to 1; a packet without that element gives null and
            // is excluded.
            List<QIMsg> lstSADTPkt = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.PC && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Request)?.DecodedVal == 1 && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType));
            if (lstSADTPkt != null && lstSADTPkt.Count > 0)
            {
                bool IsNakRecdAnySADTPkt = false;
                // Stops at the first NAKed S-ADT that has a packet after it; later S-ADT packets
                // are not checked once a retry has been evaluated.
                for (int i = 0; i < lstSADTPkt.Count; i++)
                {
                    QIMsg rspNakMessage = lstSADTPkt[i];
                    // Searches qIMsgs, not allmgs, for a Renegotiate-type response to this S-ADT;
                    // a non-null result counts as the NAK.
                    QIMsg QIMsgRspNak = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, rspNakMessage, MsgDecodedEnum.Comp_Responsibility, MsgDecodedEnum.Comp_Responsibility, -1, MsgType.Renegotiate);
                    if (QIMsgRspNak != null)
                    {
                        // If the NAKed packet is the last one in the list, no retry check runs and
                        // itest3 is left unchanged.
                        IsNakRecdAnySADTPkt = true;
                        itest2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, rspNakMessage, "Received S-ADT packet with FSK NAK ressponse at " + rspNakMessage.dStartTime.FormatTime(Units.MILLI));
                        // No need to process apart from SADT
                        if (i + 1 < lstSADTPkt.Count)
                        {
                            // The S-ADT that directly follows the NAKed one in the filtered list
                            // is the retry candidate.
                            QIMsg nextQIMsg = lstSADTPkt[i + 1];
                            VerifySADTRetry(QiPktData, rspNakMessage, nextQIMsg);
                            break;
                        }
                    }
                }
                // NAK responses were searched for, but none of the S-ADT packets received one.
                if (!IsNakRecdAnySADTPkt)
                {
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest2.UpdateTestDesc("[INC]:PTx failed to send NAK to S-ADT packet", -1);
                }
            }
            else
            {
                // With no matching S-ADT packet in the window there is nothing to NAK, so the PRx
                // is failed.
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("[FAIL]:PRx failed to send S-ADT packet", -1);
            }
            // Returns the window end, narrowed to the S-ADC close if one was found.
            return SpInd;
        }

        /// <summary>
        /// Verifies that PRx retries the S-ADT packet and PTx responds to the retry
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="currnSADTPkt"></param>
        /// <param name="nextQIMsg"></param>
        private void VerifySADTRetry(QIvalidationhelper QiPktData, QIMsg currnSADTPkt, QIMsg nextQIMsg)
        {
            // The next S-ADT in the list is treated as a retry only if CheckIfRetry matches it to
            // the NAKed packet.
            bool IsMessageRetryed = CheckIfRetry(currnSADTPkt, nextQIMsg);
            if (IsMessageRetryed)
            {
                itest3.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, nextQIMsg, "Received PRX S-ADT retry packet at " + nextQIMsg.dStartTime.FormatTime(Units.MILLI));

                // No request elements are passed, so any ShortRPP response to the retry that
                // carries the S-DSR ACK elements matches.
                QIMsg retAuthSuccQIMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, nextQIMsg, null, Constants_MPP_TPT.SDSRAuthACKExpMsgEle, MsgType.ShortRPP, true);
                if (retAuthSuccQIMsg != null)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, retAuthSuccQIMsg, "Received PTx S-DSR:ACK response for PRx retry SADT at " + retAuthSuccQIMsg.dStartTime.FormatTime(Units.MILLI));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestDesc("[INC]:PTx failed to send S-DSR:ACK for PRx SADT retry packet", -1);
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PRx failed to send S-ADT retry packet", -1);
            }
        }

        /// <summary>
        /// Check if the current packet is retry
        /// </summary>
        /// <param name="currnSADTPkt"></param>
        /// <param name="nextQIMsg"></param>
        /// <returns></returns>
        private bool CheckIfRetry(QIMsg currnSADTPkt, QIMsg nextQIMsg)
        {
            bool retry = false;
            // Only message type and category are compared, not payload; for example, two
            // PC-category S-ADT packets of the same type count as a retry even if their data
            // differs.
            if (currnSADTPkt.msgType == nextQIMsg.msgType &&
                currnSADTPkt.msgCategory == nextQIMsg.msgCategory)
            {
                retry = true;
            }
            return retry;
        }

    }
}
