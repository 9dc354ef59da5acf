/*
 * Checks that a power receiver handles a CRC error during authentication: after the transmitter
 * answers the receiver's closing S-ADC packet with ERR_CRC, the receiver must reopen the stream
 * and send the payload again. ExecuteTestcase runs the capture only when the support check made in
 * the constructor succeeds, and it stores one QIvalidationhelper holding the captured messages.
 * ValidateTest passes that capture to ValidateSubtest, which walks forward through the messages.
 * It uses a start index StInd that each found message advances, bounded by the stop index SpInd.
 * Three sub-results are built along the way, and the finally block in ValidateSubtest merges them
 * into the main result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_1_10_5_8_MPP_PRX_CPX_XDATAS_CRC16_ERROR_HANDLING : iTestCase
    {
        #region Data_members
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj ; set => testObj=value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm=value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation=value; }

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set once in the constructor; when false, ExecuteTestcase and ValidateTest skip all work
        /// and leave the test result untouched.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        #endregion Data_members

        public TD_1_10_5_8_MPP_PRX_CPX_XDATAS_CRC16_ERROR_HANDLING()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // The support query targets the PRx side, so whether this case runs depends on the
            // receiver's declared support.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.PRx);
        }

        public bool ExecuteTestcase()
        {
            bool testresult = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // The wait scales with the number of selected test cases; for example, two
                // selected cases double the per-case wait.
                int timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC* MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(8, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.AUTH_CTR_SK, true, 0);
                // Waits with an empty status message list, so the capture is bounded only by the
                // message count and the timeout computed above.
                ObjComm.waitforvalidMsgs(10, timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                // Only one helper is added per run, and ValidateTest reads index 0, so a second
                // ExecuteTestcase on the same object would append an entry that validation
                // ignores.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            return testresult;
        }

        public bool ValidateTest()
        {
            bool testresult = false;
            if (IS_AUTH_SUPPORTED)
            {
                // An empty list means ExecuteTestcase never stored a capture, so the result is
                // reported as INCOMPLETE instead of being validated.
                if (_qivalidation.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return testresult;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool testresult = false;
            QITestResult itest0 = new QITestResult("Verify system proceeded to negotiation phase", 1);
            QITestResult itest1 = new QITestResult("Verify ERR_CRC code received", 2);
            QITestResult itest2 = new QITestResult("Verify PRx resends payload", 2);
            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                // StInd starts at the first captured message and SpInd comes from the test
                // parameters; every search below is given this window.
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                bool assertFound = false;
                //assert status check
                assertFound = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest0, _128kHzAssertion, ref StInd, "128kHz");
                {
                    if (!assertFound)
                        return testresult;
                }
                assertFound = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest0, _360kHzAssertion, ref StInd, "360kHz");
                {
                    if (!assertFound)
                        return testresult;
                }

                // Searches for a DCA transmitter report request; DcaRespfound decides whether the
                // negotiation phase counts as reached.
                var dcaTrMsg = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.DCATransmitterReportHeader, 
                    MsgDecodedEnum.Request, 0, itest0, StInd, SpInd, out bool DcaRespfound, "", false, MsgCategory.S_DCA);

                if (DcaRespfound)
                {
                    // Moving StInd to the report means the data stream and power control searches
                    // only consider messages after it.
                    StInd = dcaTrMsg.iMsgInd;
                    itest0.UpdateTestResult(TestResult.PASS);
                    itest0.UpdateTestDesc("System enterted negotiation phase");
                    // StInd is passed by ref, so the XPowerControl search begins after whatever
                    // ValidateEDS consumed.
                    ObjComm.obj_MPPhelper.ValidateEDS(itest0, QiPktData, ref StInd, SpInd);                    
                    var xceMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.XPowerControl, StInd, SpInd, msgCategory: MsgCategory.S_DCA);
                    if(xceMsg != null)
                    {
                        // Only the description is set here; itest1 gets its PASS or INCOMPLETE
                        // later in the authentication chain.
                        itest1.UpdateTestDesc("System enterted power transfer phase");
                        StInd = xceMsg.iMsgInd;

                       
                        // itest1 and itest2 are passed on under the names itest2 and itest3, so
                        // the callee's itest2 is the ERR_CRC check and its itest3 is the resend
                        // check.
                        StInd = VerifyERRCHandling_Sp5To6(QiPktData, itest1, itest2, StInd, SpInd);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                    }

               }
               else
               {
                        // When the negotiation phase is missing, itest1 and itest2 keep the state
                        // they had at construction.
                        itest0.UpdateTestResult(TestResult.INCOMPLETE);
                        itest0.UpdateTestDesc("[INC]:System failed to enter negitiation phase");
               }



              }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so a failure part way through leaves the
                // sub-results as far as they got.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FILELOGGER, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns after a
                // failed assertion check.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest0, itest1, itest2 });
            }
            return testresult;
        }


        /// <summary>
        /// The first step of the chain looks for the PRx S-ADC open request and then the PTx ACK
        /// that answers it. Each found message moves StInd to its index before the next lookup, and
        /// the last index reached is returned. Any missing step marks the ERR_CRC sub-result
        /// INCOMPLETE and ends the chain there.
        /// </summary>
        private int VerifyERRCHandling_Sp5To6(QIvalidationhelper QiPktData, QITestResult itest2, QITestResult itest3,
                                                     int StInd, int SpInd)
        {
            try
            {


                var ADCPrxOpenMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.AuthenticationPRxRequestHeader, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd);
                if (ADCPrxOpenMsg != null)
                {
                    StInd = ADCPrxOpenMsg.iMsgInd;
                    /// get the ACK received from ptu for s-adc ack
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ADCPrxOpenMsg, "Recived 1st Authetication request S-ADC[Request=4] at " + StaticHelpers.FormatTime(ADCPrxOpenMsg.dStartTime));
                    // The response is looked up relative to the request message itself, using both
                    // the request and the expected ACK element sets.
                    var ADCPtxackMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, ADCPrxOpenMsg, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, Constants_MPP_TPT.SDSRAuthACKExpMsgEle);
                    if (ADCPtxackMsg != null)
                    {
                        StInd = ADCPtxackMsg.iMsgInd;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ADCPtxackMsg, "PTx responds to 1st Authetication request with S-ADC Ack[Type=0] at " + StaticHelpers.FormatTime(ADCPtxackMsg.dStartTime));
                        // ERR_CRC checking and the resend check continue from the ACK's index.
                        StInd = VerifyERRCRC_DSRPktRecv(QiPktData, itest2, itest3,  StInd, SpInd);
                 
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        itest2.UpdateTestDesc("[INC]:PTx failed to respond to 1st Authetication request with SADC Ack[Stream Number=0]");
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("[INC]:PRx failed to send 1st Authetication request SADC open");
                }
                
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FILELOGGER, testCase.TestId + " --> VerifyERRCHandling_Sp5To6()" + e);
            }
            return StInd;
        }


        /// <summary>
        /// The second step looks for the PRx S-ADC close request and then expects the PTx to answer
        /// it with ERR_CRC instead of an ACK. Finding ERR_CRC is the only place where the ERR_CRC
        /// sub-result is set to PASS.
        /// </summary>
        private int VerifyERRCRC_DSRPktRecv(QIvalidationhelper QiPktData, QITestResult itest2, QITestResult itest3,
                                                       int StInd, int SpInd)
        {
            try
            {
                var ADCPrxCloseCompMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.AuthenticationPRxRequestHeader, Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, StInd, SpInd);
                
                if (ADCPrxCloseCompMsg != null)
                {
                    StInd = ADCPrxCloseCompMsg.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ADCPrxCloseCompMsg, "Received S-ADC close packet with [Request=3] at " + StaticHelpers.FormatTime(ADCPrxCloseCompMsg.dStartTime));
                    // The expected response elements are the ERR_CRC set, so an ordinary ACK to
                    // the close request does not satisfy this lookup.
                    var ADPtxackMsg_ErrCRC = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, ADCPrxCloseCompMsg, Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, Constants_MPP_TPT.SDSRAuthERR_CRCExpMsgEle);
                    if (ADPtxackMsg_ErrCRC != null)
                    {
                        StInd = ADPtxackMsg_ErrCRC.iMsgInd;
                        itest2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ADPtxackMsg_ErrCRC, "PTx responds S-DSR with ERR_CRC S-DSR[Type=3] at " + StaticHelpers.FormatTime(ADPtxackMsg_ErrCRC.dStartTime));
                        /// request PRx retake permission to send the packet again
                        StInd = VerifyRxResendsPayload(QiPktData, itest3, StInd, SpInd);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        itest2.UpdateTestDesc("[INC]:PTx failed to respond S-DSR with ERR_CRC S-DSR[Type=3]");
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("[INC]:PRx failed to send SADC close packet with [Request=3]");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FILELOGGER, testCase.TestId + " --> VerifyERRCRC_DSRPktRecv()" + e);
            }
            return StInd;
        }
        /// <summary>
        /// The last step expects a second S-ADC open request, the PTx ACK to it, and then a data
        /// packet carrying the resent payload. A missing open request or ACK gives INCOMPLETE,
        /// while a missing payload after a received ACK gives FAIL.
        /// </summary>
        private int VerifyRxResendsPayload(QIvalidationhelper QiPktData, QITestResult itest3, int StInd, int SpInd)
        {
            try
            {
                
                var ADCPrxOpenSecMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.AuthenticationPRxRequestHeader, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd);
                if (ADCPrxOpenSecMsg != null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, ADCPrxOpenSecMsg, "Received S-ADC open request to resend the payload at " + StaticHelpers.FormatTime(ADCPrxOpenSecMsg.dStartTime));
                    StInd = ADCPrxOpenSecMsg.iMsgInd;
                    var ADCPtxackSecMsg=ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, ADCPrxOpenSecMsg, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, Constants_MPP_TPT.SDSRAuthACKExpMsgEle);
                    if(ADCPtxackSecMsg != null)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, ADCPtxackSecMsg, "Received S-DSR[ACK] response forS-ADC open request to resend the payload at " + StaticHelpers.FormatTime(ADCPtxackSecMsg.dStartTime));
                        StInd = ADCPtxackSecMsg.iMsgInd;
                        // Searches qIMsgs instead of allmgs and keeps the first match in list
                        // order. The index must lie strictly between StInd and SpInd; for example,
                        // with StInd=40 and SpInd=90, messages 41 to 89 qualify. The type must be
                        // in SADTMessagesList and Stream_Number must decode to 1. A message
                        // without a Stream_Number element yields null from the ?. chain, which
                        // never equals 1, so it is skipped.
                        var ADCPrxReSendPayloadMsg =QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Stream_Number)?.DecodedVal == 1);
                        if (ADCPrxReSendPayloadMsg != null)
                        {
                            itest3.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, ADCPrxReSendPayloadMsg, "PRx resends payload at " + StaticHelpers.FormatTime(ADCPrxReSendPayloadMsg.dStartTime));
                        }
                        else
                        {
                            // FAIL rather than INCOMPLETE, because the exchange reached the point
                            // where the PRx was given permission to resend and it did not.
                            itest3.UpdateTestResult(TestResult.FAIL);
                            itest3.UpdateTestDesc("[FAIL]:PRx failed to resend the payload");
                        }
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.INCOMPLETE);
                        itest3.UpdateTestDesc("[INC]:PTx failed to respond with S-DSR ACK to S-ADC open request to resend payload");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                    itest3.UpdateTestDesc("[INC]:PRx failed to send S-ADC open request to resend payload");
                }
            }
            catch(Exception e)
            {
                // On an exception, the returned StInd is the last index assigned before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FILELOGGER, testCase.TestId + " --> VerifyRxResendsPayload()" + e);
            }
            return StInd;
        }

    }
}
