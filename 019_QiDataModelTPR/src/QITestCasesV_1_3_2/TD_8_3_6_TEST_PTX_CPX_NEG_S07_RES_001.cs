/*
 * Runs and grades one tester scenario in two calls. ExecuteTestcase starts the shared tester
 * service. When the case is selected, it sends a payload built from an enum decode plus two
 * appended bytes, prompts the operator to place the coils, waits for the packet named in
 * AddStatusMsgs and stores the captured messages as a QIvalidationhelper. ValidateTest must come
 * after it: it grades the first stored capture through its overload, which walks the negotiation
 * phase, the FOD/qf packet and that packet's response, adding one sub-result per stage. The grade
 * lives in the test result object, and the boolean returns stay false on every path.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Security.Policy;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_3_6_TEST_PTX_CPX_NEG_S07_RES_001 : iTestCase
    {
        /// <summary>
        /// Tester communication object, fetched from GetTesterCommCfgObject in the constructor;
        /// every service, stimulus, wait and helper lookup below goes through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Case details assigned from outside; both ExecuteTestcase and ValidateTest dereference
        /// it, so it must be set before either is called.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Captures appended by ExecuteTestcase, one per selected run; ValidateTest grades only the
        /// first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_3_6_TEST_PTX_CPX_NEG_S07_RES_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty rather than null, so ValidateTest can test Count directly when
            // the case was never run selected.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool success = false;
            // The service is started even when the case is not selected, and it is stopped after
            // the selected block, so an unselected case opens and closes the service without
            // storing a capture.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {   //TD_8_3_6
                List<byte> data = new List<byte>();
                // The enum decode gives the base payload, and the two bytes appended after it
                // complete the data passed to StartTestCase_V_1_3.
                data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.payload_FOD_6, -1);
                data.Add(0xfc);
                data.Add(0x9c);
                ObjComm.StartTestCase_V_1_3(6, CoilType.Primary, SectionID.STD_Power_Transfer__Active, false, true, data);
                ObjComm.Pol_UserInteractions(TestAction.PlacePrimConfiguredForStdPwrTxForSecConfiguredForRefCoil, CoilType.Secondary); ObjComm.Pol_UserInteractions(TestAction.PlaceSecConfiguredForStdPwrRxForPrimConfiguredForTestCoil, CoilType.Primary);
                // The wait's return value is not checked, so the capture on the next line is
                // stored however the wait ended and an incomplete trace is left for ValidateTest
                // to grade.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Primary));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return success;
        }

        public bool ValidateTest()
        {
            bool iValidate = false;
            // An empty list means ExecuteTestcase never ran with the case selected, so there is
            // nothing to grade and the case is marked Error with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded; entries added by repeated runs on the same
                // instance are ignored.
                iValidate = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return iValidate;
        }

        /// <summary>
        /// Grades three sub-tests in order (negotiation, FOD packet, response), and each later step
        /// runs only when the earlier one found its packet. Exceptions are logged and graded Error;
        /// a failure part way leaves only the sub-tests added so far.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool iValidate = false;
            try
            {
                // The three sub-results are created up front with order numbers 1 to 3, but each
                // is added to qITest only when grading reaches its stage.
                QITestResult qINego = new QITestResult("TD_8_3_6 : Verify Negotiation Phase", 1);
                QITestResult qITestedTest = new QITestResult("TD_8_3_6 : Verify FOD packet", 2);
                QITestResult qIResponse = new QITestResult("TD_8_3_6 : Verify the Response of FOD packet", 3);
                // Finds the negotiation phase in the capture that holds the expected request
                // packet, matched on its INDEX element. A null result ends grading with only the
                // negotiation sub-result, marked Error.
                QIPhaseControl iNegoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.iNegotiationPhase,
                                                                                                  MsgType.QI_VAL_SPECIFIC_REQUEST_P, 156, MsgDecodedEnum.INDEX);
                if (iNegoPhase != null)
                {
                    qINego.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qINego, true);
                    // The SRQ/gp packet inside that phase anchors the search, because the FOD/qf
                    // packet must be the message right after it.
                    QIMsg iSRQgp = ObjComm.objhelper.GetExpectedQIMessage(iNegoPhase.qIMsgs, MsgType.QI_VAL_SPECIFIC_REQUEST_GP, MsgDecodedEnum.DECODED_DATA_REQUEST);
                    QIMsg iFODqf = null;
                    if (iSRQgp != null)
                    {
                        QIMsg iFODqfTmp = ObjComm.objhelper.GetImmediateQImsg(iNegoPhase.qIMsgs, iSRQgp, true, MsgDecodedEnum.DECODED_DATA_REQUEST);
                        // The null-conditional compare is false when no next message exists, so
                        // that case reaches the same Error as a next message of the wrong type.
                        if ((iFODqfTmp?.msgType == MsgType.QI_VAL_SPECIFIC_REQUEST_P))
                        {
                            QIMsgElement qIelem = ObjComm.objhelper.GetQIdecodedElement(iFODqfTmp.iMsgElements, MsgDecodedEnum.DECODED_RESPONSE_REQUEST);
                            QIMsgElement qqIelem = ObjComm.objhelper.GetQIdecodedElement(iFODqfTmp.iMsgElements, MsgDecodedEnum.Data);
                            // Both decoded elements are read without null checks, so a missing
                            // element throws and the catch grades the whole test Error. A packet
                            // with response-request 0 and Data 63 (0x3F, the value passed to
                            // VerifyFODPacket below) is accepted; any other values leave iFODqf
                            // null.
                            if (qIelem.DecodedVal == 0 && qqIelem.DecodedVal == 63)
                            {
                                iFODqf = iFODqfTmp;
                                qITestedTest.UpdateTestDesc($"Tester sent FOD/qf data packet is with payload as 0x{qqIelem.ParamValue.ToString("X")} observed at {StaticHelpers.FormatTime(iFODqfTmp.dStartTime, Units.MILLI)}", -1);
                                qITestedTest.UpdateTestDesc("FOD/qf is sent next immediate to SRQ/rpr packet", -1);
                                // On a match no result is set at this point; the sub-test only
                                // gets its descriptions and the packet's index and timing for the
                                // report.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestedTest, iFODqf.GlobalPktIndex, iFODqf.dStartTime, iFODqf.dStopTime);
                            }
                            else
                            {
                                qITestedTest.UpdateTestResult(TestResult.Error);
                                qITestedTest.UpdateTestDesc("FOD/qf is not sent next immediate to SRQ/rpr packet", -1);
                            }
                        }
                        else
                        {
                            qITestedTest.UpdateTestResult(TestResult.Error);
                            qITestedTest.UpdateTestDesc("FOD/qf is not sent next immediate to SRQ/rpr packet", -1);
                        }
                        // This sub-result is added on every path that found the SRQ/gp packet, so
                        // it appears even when it is Error.
                        qITest.AddTest(qITestedTest, true);
                        //response for FOD
                        if (iFODqf != null)
                        {
                            // VerifyFODPacket receives the same 0x3F data value and the 156 index
                            // used in the phase search, so those constants must change together.
                            ObjComm.objhelper.VerifyFODPacket(qITestedTest, iFODqf, 0x3F, 0, 156);
                            // The response is looked up over the whole capture rather than only
                            // the negotiation phase's messages.
                            QIMsg iifodResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, iFODqf, MsgDecodedEnum.RESPONSE_TIMEOUT);
                            if (iifodResponse != null)
                            {
                                // Terminate or no-service responses pass, and NCS ack or terminate
                                // responses only warn. Any other type gets no result here, though
                                // its description and timing are still written.
                                if(iifodResponse.msgType == MsgType.QI_VAL_SRQ_RESP_ACK_ACTION_TERMINATE ||
                                    iifodResponse.msgType == MsgType.QI_VAL_SRQ_RESP_RESPONSE_TERM_NO_SERVICE)
                                    qIResponse.UpdateTestResult(TestResult.PASS);
                                else if (iifodResponse.msgType == MsgType.QI_VAL_ACK_RESPONSE_NCS || 
                                    iifodResponse.msgType == MsgType.QI_VAL_RESPONSE_TERMINATE_NCS)
                                    qIResponse.UpdateTestResult(TestResult.Warning);
                                qIResponse.UpdateTestDesc($"Response for FOD packet is {iifodResponse.msgType.ToString()}",-1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIResponse, iifodResponse.GlobalPktIndex, iifodResponse.dStartTime, iifodResponse.dStopTime);
                            }
                            else
                            {
                                qIResponse.UpdateTestResult(TestResult.Error);
                                qIResponse.UpdateTestDesc("No response was generated for FOD packet, verify the setup and rerun",-1);
                            }
                        }
                        else
                        {
                            qIResponse.UpdateTestDesc("Tester unable to send FOD/qf packet ,Verify the setup and rerun",-1);
                            qIResponse.UpdateTestResult(TestResult.Error);
                        }
                        qITest.AddTest(qIResponse, true);
                    }
                    else
                    {
                        qITestedTest.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun", -1);
                        qITestedTest.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(qITestedTest, true);
                    }
                }
                else
                {
                    qINego.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet,Verify the setup and rerun", -1);
                    qINego.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(qINego, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.Error);
                qITest.UpdateTestDesc("Could not validate captured messages, verify setup and re-run", -1);
            }
            return iValidate;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> res = new List<StatusMessageElement>();
            // One expected element: the wait watches for the request packet by its
            // RESPONSE_TIMEOUT element, and the two strings are the operator texts for a packet
            // that has arrived and for one still missing.
            StatusMessageElement iState1 = new StatusMessageElement(MsgType.QI_VAL_SPECIFIC_REQUEST_P, false, 1, MsgDecodedEnum.RESPONSE_TIMEOUT,null);
            iState1.strReceivedExpData = "Tester sent FOD data packet.";
            iState1.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil!";
            res.Add(iState1);
            return new StatusMessage(res, 1);
        }
    }
}
