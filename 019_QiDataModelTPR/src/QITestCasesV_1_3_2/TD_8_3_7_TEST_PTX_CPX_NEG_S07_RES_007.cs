/*
 * Runs and judges a tester case built around the Negotiation phase. ExecuteTestcase starts the
 * tester with a decoded additional-test list plus the bytes 4 and 202, steps through the operator
 * prompts, waits for traffic and stores the capture in qIvalidationhelpers. ValidateTest reads the
 * first capture and adds up to three sub-results in order. First it checks that a Negotiation
 * phase with the expected Specific_Request exists. Next it checks that a Specific_Request whose
 * ProtocolExtensions decodes to 4 sits next to one matching 2.0. Last it checks that the reply to
 * that request is SRP. testCase must be assigned first, and ExecuteTestcase must precede
 * ValidateTest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_3_7_TEST_PTX_CPX_NEG_S07_RES_007 : iTestCase
    {
        #region variables and Objects
        private QI_TesterCommCfg m_ObjComm = null;
        #endregion


        #region Test Case interface properties

        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, because both read TestId,
        /// TestResultObject or TestCaseEnum from it without a null check.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one capture per selected run, and validation only uses the element at index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Gets the comm object from the QI_TesterCommCfg factory and an empty capture list, so the
        /// Count check in ValidateTest works before any run.
        /// </summary>
        public TD_8_3_7_TEST_PTX_CPX_NEG_S07_RES_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion
        #region Public Methods
        public bool ExecuteTestcase()
        {
            bool res = false;
            //Instructions
            // Place QI-FIXTURE over Section 9.00 of the flow test bench centered at 27.2 cm from 
            //the QI-FIXTURE edge. No other tester components should be in close proximity to the 
            //test bench when the test is executed. 
            ObjComm.Start_Service(testCase.TestId.ToString());
            // If the case is not selected, no capture is stored, and ValidateTest then reports
            // TestNotSupported for the whole case.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AddTests = new List<byte>();
                AddTests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Add_Decode_SRQ_Reping_use);
                // Two extra bytes, 4 and then 202, follow the decoded entries in the list passed
                // to StartTestCase_V_1_3.
                AddTests.Add(4); AddTests.Add(202);
                ObjComm.StartTestCase_V_1_3(7, CoilType.PTA, SectionID.Section9, false, true, AddTests, false, -1, true, 0, false, false, -1);

                //The mfg shall set the tester for driving frequency per the DUT configuration.
                ObjComm.Pol_UserInteractions(TestAction.ConfigureUserMsg, CoilType.NONE, true, true, false);

                //Section 9.00 of flow test bench with the activation coil active 
                ObjComm.Pol_UserInteractions(TestAction.ActivateCoilnStartDUT, CoilType.PTA, true, true, false);

                // after two messages, pause the tester and wait for the BSUT to process messages
                // try to capture 10 messages or 3 Minutes.

                ObjComm.waitforvalidMsgs(10, 3 * 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores the messages gathered during the wait with the default subtest value and
                // the PTA coil, as the capture that validation reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PTA));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return res;
        }
        /// <summary>
        /// Without a capture, the overload is not called, and the whole case is marked
        /// TestNotSupported with a rerun hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool res = false;
            if (qIvalidationhelpers.Count >0)
            {
                res = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results are added, the result object's current TestResult is fed
                // back into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else 
            { 
                testCase.TestResultObject.UpdateTestResult(TestResult.TestNotSupported);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return res;
        }
        /// <summary>
        /// Exceptions inside the checks are logged with the case name and swallowed, so any
        /// sub-results already added to qITest remain.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool res = false;
            try
            {
                QiDataResultsModel.QITestResult Test1 = (new QiDataResultsModel.QITestResult("TD_8_3_7 : Verify Negotiation Phase", 1));
                QiDataResultsModel.QITestResult Test2 = (new QiDataResultsModel.QITestResult("TD_8_3_7 : Verify SRQ packet", 2)); 
                QiDataResultsModel.QITestResult Test3 = (new QiDataResultsModel.QITestResult("TD_8_3_7 : Verify the Response of SRQ packet", 3));
                // Looks for a Negotiation phase in the capture whose messages include the expected
                // Specific_Request, checked on TestStatus2. A null result ends validation with
                // only Test1, marked TestNotSupported.
                QIPhaseControl negPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request,5, MsgDecodedEnum.TestStatus2);
                
                if (negPhase != null)
                {
                    //Test1
                    Test1.UpdateTestResult( TestResult.PASS); qITest.AddTest(Test1);

                    // Test2
                    QIMsg lstQImsg = null;
                    QIMsg strtQIMsg = null;

                    // Picks a Specific_Request within the phase whose ProtocolExtensions matches
                    // 2.0. If there is none, only Test2 is reported, as TestNotSupported, and
                    // Test3 is skipped.
                    lstQImsg = ObjComm.objhelper.GetExpectedLastQIMessage(negPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.ProtocolExtensions, 2.0f); 
                    if (lstQImsg != null)
                    {
                        // The neighbouring message returned here must itself be a Specific_Request
                        // whose ProtocolExtensions decodes to 4. For example, a neighbour decoding
                        // to 5 leaves strtQIMsg null, so Test2 becomes TestNotSupported and Test3
                        // reports that no request was sent.
                        QIMsg strtQImsg = ObjComm.objhelper.GetImmediateQImsg(negPhase.qIMsgs, lstQImsg, true, MsgDecodedEnum.ProtocolExtensions);
                        if (strtQImsg?.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement qIMsgExtP = ObjComm.objhelper.GetQIdecodedElement(strtQImsg.iMsgElements, MsgDecodedEnum.ProtocolExtensions);
                            if (qIMsgExtP.DecodedVal == 4)
                            {
                                strtQIMsg = strtQImsg;
                                ObjComm.objhelper.VerifySpecificRequest(Test2, strtQIMsg, 4, 3, 10);
                                Test2.UpdateTestResult(TestResult.PASS);
                                Test2.UpdateTestDesc($"Tester sent SRQ/rp data packet at {StaticHelpers.FormatTime(strtQIMsg.dStartTime)}", -1);
                                Test2.UpdateTestDesc("SRQ/rp is sent next immediate to SRQ/rpr packet", -1); 
                                // The chosen request's start time is passed for both timing
                                // arguments.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test2, strtQIMsg.GlobalPktIndex, strtQIMsg.dStartTime, strtQIMsg.dStartTime);
                            }
                            else { Test2.UpdateTestResult( TestResult.TestNotSupported); Test2.UpdateTestDesc($"SRQ/rp is not sent next immediate to SRQ/rpr packet", -1); }
                        }
                        else { Test2.UpdateTestResult( TestResult.TestNotSupported); Test2.UpdateTestDesc($"SRQ/rp is not sent next immediate to SRQ/rpr packet", -1); }
                        // Test2 is added in every branch that reaches here, always before Test3 is
                        // decided.
                        qITest.AddTest(Test2);
                        //Test3
                        if (strtQIMsg != null)
                        {
                            // The reply is searched in the whole capture, not only in the
                            // Negotiation phase, and is matched on DirectMessageIdentifier.
                            QIMsg responseQIMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, strtQIMsg, MsgDecodedEnum.DirectMessageIdentifier);
                            if (responseQIMsg != null)
                            {
                                // SRP passes and the three error or unsupported SRP variants fail.
                                // Any other reply type sets no result and only has its type
                                // written into the description.
                                if (responseQIMsg.msgType == MsgType.SRP)
                                    Test3.UpdateTestResult(TestResult.PASS);
                                else if (responseQIMsg.msgType == MsgType.SRPvERR || responseQIMsg.msgType == MsgType.SRPxERR || responseQIMsg.msgType == MsgType.SRPunsupported)
                                    Test3.UpdateTestResult( TestResult.FAIL);
                                Test3.UpdateTestDesc($"Response for SRQ/rp packet is {responseQIMsg.msgType.ToString()}", -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test3, responseQIMsg.GlobalPktIndex, responseQIMsg.dStartTime, responseQIMsg.dStartTime);
                            }
                            else { Test3.UpdateTestResult( TestResult.TestNotSupported); Test3.UpdateTestDesc("No response was generated for SRQ/rp packet, verify the setup and rerun", -1); }
                        }
                        else { Test3.UpdateTestDesc("Tester unable to send SRQ/rp packet ,Verify the setup and rerun", -1); Test3.UpdateTestResult( TestResult.TestNotSupported); }
                        qITest.AddTest(Test3);
                    }
                    else { Test2.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun", -1); Test2.UpdateTestResult( TestResult.TestNotSupported); qITest.AddTest(Test2); }
                }
                else { Test1.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet,Verify the setup and rerun",-1); Test1.UpdateTestResult( TestResult.TestNotSupported); qITest.AddTest(Test1); }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.User, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex); }

            return res;
        }
        #endregion StatusMessageObject

        /// <summary>
        /// Builds the single prompt for waitforvalidMsgs. It watches for a Specific_Request keyed
        /// on TestStatus2, the same field ValidateTest uses to find the Negotiation phase, and asks
        /// the operator to adjust the coil until it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Elements = new List<StatusMessageElement>();
            StatusMessageElement StatusMessage1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.TestStatus2);
            StatusMessage1.strReceivedExpData = "Tester sent SRQ/RP data packet.";
            StatusMessage1.strNotreceivedExpData = "Tester yet to send SRQ/RP data packet, please adjust the coil!";
            Elements.Add(StatusMessage1);
            return new StatusMessage(Elements);
        }
    }
}
