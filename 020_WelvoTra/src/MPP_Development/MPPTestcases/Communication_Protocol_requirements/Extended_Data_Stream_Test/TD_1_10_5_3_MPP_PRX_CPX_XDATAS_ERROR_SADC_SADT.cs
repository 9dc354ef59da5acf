/*
 * Runs a captured MPP extended-data-stream session and grades how the receiver handles a
 * transmitter error or NAK during an authentication data exchange. ExecuteTestcase starts the
 * tester service, stores the message log in a validation helper and stops the service.
 * ValidateTest passes that helper to ValidateSubtest, which walks the log with a moving start
 * index through assertions, negotiation, EDS, power transfer and the S-ADC open exchange. The test
 * case enum decides whether an S-ADC retry or an S-ADT NAK and retry is checked next. Outcomes
 * collect in three QITestResult fields that are merged into the case result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_1_10_5_3_MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT : iTestCase
    {
        #region Variables

        /// <summary>
        /// Tester connection shared by every step; the constructor sets it, and all capture and
        /// decoding calls go through it or its obj_MPPhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }

        /// <summary>
        /// Holds one validation helper per capture run; ValidateTest reads only the first entry, so
        /// ExecuteTestcase must have added it beforehand.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Set once in the constructor from the receiver's declared support; when false, both
        /// ExecuteTestcase and ValidateTest skip all work and leave the case result untouched.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        /// <summary>
        /// Records the assertion, negotiation and power transfer stages; its description is
        /// overwritten as each stage is reached.
        /// </summary>
        QITestResult itest1 = new QITestResult("TD_1_10_5_3 : Verify system proceeds power transfer phase", 1);
        /// <summary>
        /// Records the transmitter reply to S-ADC or S-ADT; its name is filled in by
        /// GetExpectedParamsForCurrTC and stays empty for any enum value not matched there.
        /// </summary>
        QITestResult itest2 = new QITestResult("", 1);
        /// <summary>
        /// Records the receiver retry stage; it is set only by VerifySADCRetry or VerifySADTRetry,
        /// so it keeps its initial state when neither is reached.
        /// </summary>
        QITestResult itest3 = new QITestResult("", 2);
        /// <summary>
        /// Copied from the capture parameters at the start of each ValidateSubtest call rather than
        /// set here.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;


        #endregion
        public TD_1_10_5_3_MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Writes a static flag on MPP_Helper, so the setting is seen by every later user of
            // that helper, not only this test case.
            MPP_Helper.isMultipleCondition = true;
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.Supported);
        }
        public bool ExecuteTestcase()
        {
            bool bRes = false;

            if (IS_AUTH_SUPPORTED)
            {
                // Service start, test start, wait, capture and stop must run in this order; the
                // capture read by Getupdatedmsgs holds only what arrived before Stop_Service.
                ObjComm.Start_Service(this.testCase.TestId, isubsample: 223);
                // The idle timeout grows with the number of selected test cases, so selecting two
                // cases doubles the wait allowed.
                int idletimeoutsecs = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.XDS_PRX, true, positionInfo: 0);
                ObjComm.waitforvalidMsgs(10, idletimeoutsecs, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The capture is tagged as Subtest1 with the coil type of the current result, and
                // ValidateSubtest later reads its message lists and stop index.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(this.testCase.TestId);
            }
            return bRes;
        }

        public bool ValidateTest()
        {
            bool retRes = false;
            if (IS_AUTH_SUPPORTED)
            {
                // An empty helper list means no capture was stored, which is reported as
                // inconclusive instead of being validated.
                if (_qivalidation.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies whatever result ValidateSubtest left on the result object so it
                    // is committed through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.CasseInconclusive);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return retRes;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            try
            {
                // stInd starts at the first message and only moves forward; each stage searches
                // from where the previous stage matched, which enforces the protocol order, while
                // spInd bounds every search from above.
                int stInd = 0;
                int spInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool retBoolRes = false;
                //Verify AC Assertion for Default Frequency
                retBoolRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref stInd, "128kHz", true);
                // Returning early here still runs the finally block, so itest1 to itest3 are
                // merged into the case result even when an assertion is missing.
                if (!retBoolRes)
                    return res;
                //Verify AC Assertion for Second Frequency
                retBoolRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref stInd, "360kHz", true);
                if (!retBoolRes)
                    return res;

                // RetVal reports whether an extended identification packet with the digital ping
                // field was found between stInd and spInd; retmsg is only read when it is true.
                QIMsg retmsg = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.Extended_Identification, MsgDecodedEnum.XID_DIGITALPING, 0, itest1, stInd, spInd, out bool RetVal);
                if (RetVal)
                {
                    stInd = retmsg.iMsgInd;
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("System enterted negotiation phase");

                    //Verify EDS
                    ObjComm.obj_MPPhelper.ValidateEDS(itest1, QiPktData, ref stInd, spInd);

                    // A received XPC packet after EDS is taken as evidence of the power transfer
                    // phase.
                    QIMsg retValPPM = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.XPC, stInd, spInd, false, MsgCategory.RX_MSG);
                    if (retValPPM != null)
                    {
                        itest1.UpdateTestDesc("System enterted power transfer phase");
                        stInd = retValPPM.iMsgInd;
                        (List<QIMsgElement> SADCopenMsgEle, bool IsNakExpected, string failExpMsg, string PassDescMsg) expectedvalues = GetExpectedParamsForCurrTC();
                        List<QIMsgElement> currSADCopenMsgEle = expectedvalues.SADCopenMsgEle;
                        bool currIsNakExpected = expectedvalues.IsNakExpected;
                        string currfailExpMsg = expectedvalues.failExpMsg;
                        string currPassDescMsg = expectedvalues.PassDescMsg;
                        //validate SADC open
                        QIMsg sadcRetVal = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.XDS, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, stInd, spInd, false, MsgCategory.TX_MSG);
                        if (sadcRetVal != null)
                        {
                            stInd = sadcRetVal.iMsgInd;
                            itest2.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, sadcRetVal, "Recived PRx S-ADC at " + StaticHelpers.FormatTime(sadcRetVal.dStartTime, Units.SECONDS));

                            // Looks for the transmitter response to that S-ADC open that matches
                            // the expected elements chosen by GetExpectedParamsForCurrTC, such as
                            // S-DSR:ERR_BUSY for the busy cases.
                            QIMsg retVaSADC = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, sadcRetVal, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, currSADCopenMsgEle, default(MsgType), true);
                            if (retVaSADC != null)
                            {
                                stInd = retVaSADC.iMsgInd;
                                itest2.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, retVaSADC, currPassDescMsg + " at " + StaticHelpers.FormatTime(retVaSADC.dStartTime, Units.SECONDS));

                                // An error reply is followed by a check for an S-ADC retry, while
                                // an ACK leads to the S-ADT NAK path, which uses its own index
                                // window.
                                if (!currIsNakExpected)
                                //validate retry of S-ADC open
                                {
                                    stInd = VerifySADCRetry(QiPktData, stInd, spInd);
                                }
                                else
                                //verify NAK response for S-ADT packet with valid checksum value
                                {
                                    spInd = VerifyNAKRecForSADTAndSADTRetry(QiPktData, stInd, spInd);
                                }
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.CasseInconclusive);
                                itest2.UpdateTestDesc(currfailExpMsg);
                            }
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.CasseInconclusive);
                            itest2.UpdateTestDesc("[INC]:PRx failed to send S-ADC open");
                        }//S-ADC validation after XPC ends
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.CasseInconclusive);
                        itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                    }//Power transfer validations end
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.CasseInconclusive);
                    itest1.UpdateTestDesc("[INC]:System failed to enter negitiation phase");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APP_LOG, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3 });
            }

            return res;
        }
        /// <summary>
        /// Maps the current test case enum to the expected S-ADC response, whether a NAK path
        /// follows, and the messages to report. The UNEXPECTED error values are the defaults, so
        /// the AIDERR cases only set test names, and an unmatched enum keeps these defaults with
        /// unnamed subtests.
        /// </summary>
        private (List<QIMsgElement> SADCopenMsgEle, bool IsNakExpected, string failExpMsg, string PassDescMsg) GetExpectedParamsForCurrTC()
        {
            List<QIMsgElement> SADCopenMsgEle = Constants_MPP_TPT.SDSRAuthUnexpectedExpMsgEle;
            bool IsNakExpected = false;
            string failExpMsg = "PTx failed to respond error S-DSR:UNEXPECTED";
            string PassDescMsg = "PTx responds error S-DSR:UNEXPECTED";
            if (testCase.TestCaseEnum == enumTestcase.TD_1_10_5_3_MPP_PRX_CPX_CheckAIDERR_SADC || testCase.TestCaseEnum == enumTestcase.TD_1_10_5_3_MPP_PRX_CPX_CheckAIDERR_SADC_Phone_Cloak)
            {
                itest2.TestName = "Verify PTx send error S-DSR:UNEXPECTED response for PRx S-ADC";
                itest3.TestName = "Verify PRx retries for S-ADC";
            }
            else if (testCase.TestCaseEnum == enumTestcase.TD_1_10_5_3_MPP_PRX_CPX_CheckErrBusy_SADC || testCase.TestCaseEnum == enumTestcase.TD_1_10_5_3_MPP_PRX_CPX_CheckErrBusy_SADC_Phone_Cloak)
            {
                itest2.TestName = "Verify PTx send error S-DSR:ERR_BUSY response for PRx S-ADC";
                itest3.TestName = "Verify PRx retries for S-ADC";
                SADCopenMsgEle = Constants_MPP_TPT.SDSRAuthErroBusyExpMsgEle;
                failExpMsg = "PTx failed to respond error S-DSR:ERR_BUSY";
                PassDescMsg = "PTx responds error S-DSR:ERR_BUSY";
            }
            else if (testCase.TestCaseEnum == enumTestcase.TD_1_10_5_3_MPP_PRX_CPX_CheckNAK_SADT || testCase.TestCaseEnum == enumTestcase.TD_1_10_5_3_MPP_PRX_CPX_CheckNAK_SADT_Phone_Cloak)
            {
                itest2.TestName = "Verify PTx send NAK response for PRx S-ADT";
                itest3.TestName = "Verify PRx retries for S-ADT";
                // In the NAK cases the transmitter is expected to accept the S-ADC open with an
                // ACK, and the NAK is looked for on a later S-ADT packet.
                SADCopenMsgEle = Constants_MPP_TPT.SDSRAuthACKExpMsgEle;
                failExpMsg = "PTx failed to respond error S-DSR:ACK";
                PassDescMsg = "PTx responds S-DSR:ACK";
                IsNakExpected = true;
            }
            return (SADCopenMsgEle, IsNakExpected, failExpMsg, PassDescMsg);
        }

        /// <summary>
        /// Returns the index of the retry S-ADC packet when found, or the incoming start index
        /// otherwise; the index of the ACK response is not returned.
        /// </summary>
        private int VerifySADCRetry(QIvalidationhelper QiPktData, int StInd, int SpInd)
        {
            int stIndexCur = StInd;
            // verify retry of S-ADC open
            QIMsg retRetryVal = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.XDS, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, stIndexCur, SpInd, false, MsgCategory.TX_MSG);
            if (retRetryVal != null)
            {
                StInd = retRetryVal.iMsgInd;
                itest3.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, retRetryVal, "Recived PRx retry S-ADC at " + StaticHelpers.FormatTime(retRetryVal.dStartTime, Units.SECONDS));

                QIMsg retRetryRes = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, retRetryVal, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, Constants_MPP_TPT.SDSRAuthACKExpMsgEle, default(MsgType), true);
                if (retRetryRes != null)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, retRetryRes, "PTx responds S-DSR ack at " + StaticHelpers.FormatTime(retRetryRes.dStartTime, Units.SECONDS));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.CasseInconclusive);
                    itest3.UpdateTestDesc("[INC]:PTx failed to respond S-DSR ACK");
                }
            }
            else
            {
                // A missing retry is graded FAIL, unlike a missing transmitter reply, which is
                // graded inconclusive.
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PRx failed to retry S-ADC open");
            }

            return StInd;
        }

        /// <summary>
        /// Narrows the stop index to the S-ADC close packet when one exists and returns it. For
        /// example, with a start index of 40 and a close packet at 75, only transmitted S-ADT
        /// packets at indexes 41 to 74 whose data sequence number decodes to 1 are examined.
        /// </summary>
        private int VerifyNAKRecForSADTAndSADTRetry(QIvalidationhelper QiPktData, int StInd, int SpInd)
        {
            int stIndexCur = StInd;
            QIMsg sadtRetEnd = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.XDS, Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, stIndexCur, SpInd, false, MsgCategory.TX_MSG);
            if (sadtRetEnd != null)
                SpInd = sadtRetEnd.iMsgInd;
            //validate NAK for SADT packets
            List<QIMsg> sadtFirstPackets = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.TX_MSG
                    && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.DataConSeqNum)?.DecodedVal == 1)
                    && (Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType)));
            int sadtCnt = 0;
            if (sadtFirstPackets != null && sadtFirstPackets.Count > 0)
            {
                bool isNakReceived = false;
                foreach (QIMsg packet in sadtFirstPackets)
                {
                    // A non-null response found for the packet is treated as the transmitter NAK.
                    QIMsg retNack = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, packet, MsgDecodedEnum.XID_DIGITALPING, MsgDecodedEnum.XID_DIGITALPING, -1, MsgType.Renegotiate);
                    if (retNack != null)
                    {
                        isNakReceived = true;
                        itest2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, packet, "Received S-ADT packet with FSK NAK ressponse at " + StaticHelpers.FormatTime(packet.dStartTime, Units.SECONDS));
                        // retry after ADT nak send - retry is also a first packet ?
                        if (sadtCnt + 1 < sadtFirstPackets.Count)
                        {
                            QIMsg retrySADT = sadtFirstPackets[sadtCnt + 1];
                            VerifySADTRetry(QiPktData, packet, retrySADT);
                            break;
                        }
                    }
                    sadtCnt = sadtCnt + 1;
                }
                // isNakReceived stays false only when no packet in the window drew a response.
                if (!isNakReceived)
                {
                    itest2.UpdateTestResult(TestResult.CasseInconclusive);
                    itest2.UpdateTestDesc("[INC]:PTx failed to send NAK to S-ADT packet");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("[FAIL]:PRx failed to send S-ADT packet");
            }
            return SpInd;
        }

        /// <summary>
        /// Grades the retry candidate and, when it is a retry, looks for the transmitter S-DSR:ACK
        /// that follows it in the full message list.
        /// </summary>
        private void VerifySADTRetry(QIvalidationhelper QiPktData, QIMsg currnSADTPkt, QIMsg nextQIMsg)
        {
            bool isRetry = CheckIfRetry(currnSADTPkt, nextQIMsg);

            if (isRetry)
            {
                itest3.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, nextQIMsg, "Received PRX S-ADT retry packet at " + StaticHelpers.FormatTime(nextQIMsg.dStartTime, Units.SECONDS));
                // Passing null as the request elements lets any response to the retry packet be
                // compared against the ACK elements.
                QIMsg retSDSRack = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, nextQIMsg, null, Constants_MPP_TPT.SDSRAuthACKExpMsgEle, default(MsgType), true);
                if (retSDSRack != null)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, retSDSRack, "Received PTx S-DSR:ACK response for PRx retry SADT at " + StaticHelpers.FormatTime(retSDSRack.dStartTime, Units.SECONDS));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.CasseInconclusive);
                    itest3.UpdateTestDesc("[INC]:PTx failed to send S-DSR:ACK for PRx SADT retry packet");
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PRx failed to send S-ADT retry packet");
            }
        }

        /// <summary>
        /// Verifies if cur and next are relared to retry
        /// </summary>
        /// <param name="currnSADTPkt"></param>
        /// <param name="nextQIMsg"></param>
        /// <returns></returns>
        private bool CheckIfRetry(QIMsg currnSADTPkt, QIMsg nextQIMsg)
        {
            bool isRetry = false;
            //Assuming teh source bits gets appended to message type before creating the retry message and comparing message type between 2 packets is sufficient to decide on retry packet
            if (currnSADTPkt.msgType == nextQIMsg.msgType && currnSADTPkt.msgCategory == nextQIMsg.msgCategory)
            {
                isRetry = true;
            }
            return isRetry;
        }
    }
}
