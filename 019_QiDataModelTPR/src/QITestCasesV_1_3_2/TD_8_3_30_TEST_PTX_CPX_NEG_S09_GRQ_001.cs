/*
 * Runs and judges a tester-side Qi compliance case. ExecuteTestcase drives the tester through
 * QI_TesterCommCfg, waits for traffic and stores the captured messages in qIvalidationhelpers.
 * ValidateTest later reads the first stored capture and builds two sub-results. The first passes
 * when a General_Request whose ProtocolExtensions element decodes to 0 directly follows a
 * Specific_Request that decodes to 2. The second passes only when the reply to that request is a
 * CSRP. AddStatusMsgs supplies the operator prompt used while waiting, testCase must be assigned
 * before either method runs, and ExecuteTestcase must run before ValidateTest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_001 : iTestCase
    {
        #region variables and Objects
        private QI_TesterCommCfg m_ObjComm = null;
        #endregion

        #region Test Case interface properties

        /// <summary>
        /// Must be assigned by the caller before ExecuteTestcase or ValidateTest, because both read
        /// TestId, TestResultObject or TestCaseEnum from it directly.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one capture per selected run, and ValidateTest only ever reads the
        /// element at index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Takes the comm object from the static factory on QI_TesterCommCfg and starts with an
        /// empty capture list, so ValidateTest can test Count even when nothing was captured.
        /// </summary>
        public TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Start_Service and Stop_Service are keyed on the same test id and wrap the whole run, so
        /// the service is stopped even when the case is not selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool res = false;
            //Instructions
            // Place QI-FIXTURE over Section 9.00 of the flow test bench centered at 27.2 cm from 
            //the QI-FIXTURE edge. No other tester components should be in close proximity to the 
            //test bench when the test is executed. 
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case captures nothing, which later makes ValidateTest mark the whole
            // case TestNotSupported.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AddTests = new List<byte>();
                // The list decoded for the chosen AdditionalTestcasesEnum_V_1_3 value gets one
                // extra byte, 0, appended before it is handed to StartTestCase_V_1_3.
                AddTests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.AddTestcase_Decode_GRQnull_TPX_PTX);
                AddTests.Add(0);

                ObjComm.StartTestCase_V_1_3(30, CoilType.PTA, SectionID.Section9, false, true, AddTests, false, -1, true, 0, false, false, -1);
                //The mfg shall set the tester for driving frequency per the DUT configuration.
                ObjComm.Pol_UserInteractions(TestAction.ConfigureUserMsg, CoilType.NONE, true, true, false);

                //Section 9.00 of flow test bench with the activation coil active 
                ObjComm.Pol_UserInteractions(TestAction.ActivateCoilnStartDUT, CoilType.PTA, true, true, false);

                // after two messages, Tester sends a GRQ Request for a TPR specific request (GRQ/null)
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshot of the messages gathered during the wait, tagged with the default
                // subtest value and the PTA coil; this is the capture that ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PTA)); 
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return res;
        }
        /// <summary>
        /// Guards the detailed check. With no capture, it marks the whole case TestNotSupported and
        /// adds a rerun hint instead of calling the overload.
        /// </summary>
        public bool ValidateTest()
        {
            bool res = false;
            if (qIvalidationhelpers.Count > 0)
            {
                res = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload has added its sub-results, the result object's current
                // TestResult is passed back into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);  
            }
            else { testCase.TestResultObject.UpdateTestResult(TestResult.TestNotSupported); testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1); }
            return res;       
        }
        /// <summary>
        /// Adds sub-results to qITest in order. Any exception is logged through FWHost with the
        /// case name and then swallowed, so sub-results already added stay in qITest.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool res = false;
            try
            {
                QiDataResultsModel.QITestResult Test1 = (new QiDataResultsModel.QITestResult("TD_8_3_30 : Verify GRQ/null packet", 1));
                QiDataResultsModel.QITestResult Test2 = (new QiDataResultsModel.QITestResult("TD_8_3_30 : Verify Response of GRQ/null packet", 2));

                //Testers sent GRQ/Null data packet next immediate to SRQ/rpr packet
                QIMsg strtQImsg = null;
                // Every General_Request in the capture is a candidate. The loop breaks at the
                // first one that meets both conditions, so later matches are ignored.
                List<QIMsg> grqList = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request);
                foreach (QIMsg qimsg in grqList)
                {
                    QIMsgElement qiMsgElement = ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.ProtocolExtensions);
                    if (qiMsgElement.DecodedVal == 0)
                    {
                        // For a candidate decoding to 0, looks up the Specific_Request before it
                        // by message index, and a null or other-type result moves on to the next
                        // candidate. For example, a GRQ decoding to 0 after an SRQ decoding to 2
                        // is chosen, while the same GRQ after an SRQ decoding to 4 is skipped.
                        QIMsg prev_qimessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Specific_Request, MsgCategory.Specific, 0, qimsg.iMsgInd);
                        if (prev_qimessage?.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement qiMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(prev_qimessage.iMsgElements, MsgDecodedEnum.ProtocolExtensions);
                            if (qiMsgElement1?.DecodedVal == 2)
                            {
                                strtQImsg = qimsg; break;
                            }
                        }
                    }
                }



                if (strtQImsg != null) //Pass
                {
                    Test1.UpdateTestResult(TestResult.PASS);
                    Test1.UpdateTestDesc($"Tester sent GRQ/null data packet at {StaticHelpers.FormatTime(strtQImsg.dStartTime)}", -1);
                    
                    // Uses the same arguments as the lookup in the loop, so for the chosen request
                    // it finds the same Specific_Request again, and only the wording of the
                    // description depends on it.
                    QIMsg prev = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Specific_Request, MsgCategory.Specific, 0, strtQImsg.iMsgInd);

                    if (prev.msgType == MsgType.Specific_Request)
                        Test1.UpdateTestDesc("GRQ/null data packet is sent next immediate to SRQ/rpr packet", -1);
                    else
                        Test1.UpdateTestDesc("GRQ/null data packet is not sent next immediate to SRQ/rpr packet", -1);

                    // Attaches the chosen request's global packet index and its start and stop
                    // times to Test1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test1, strtQImsg.GlobalPktIndex, strtQImsg.dStartTime, strtQImsg.dStopTime);
                    qITest.AddTest(Test1);
                    // Test2
                    if (strtQImsg != null)
                    {
                        // Finds the reply to the chosen request by matching on
                        // DirectMessageIdentifier across the whole capture.
                        QIMsg responseQIMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, strtQImsg, MsgDecodedEnum.DirectMessageIdentifier);
                        //GRQ/null Response is CSRP packet
                        if (responseQIMsg != null)
                        {
                            // Only a CSRP reply passes. For example, an SRP reply gives FAIL,
                            // while no reply at all gives TestNotSupported.
                            if (responseQIMsg.msgType == MsgType.CSRP)
                                Test2.UpdateTestResult( TestResult.PASS);
                            else
                                Test2.UpdateTestResult( TestResult.FAIL);
                            Test2.UpdateTestDesc($"Response for GRQ/null packet is {responseQIMsg.msgType.ToString()}", -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Test2, responseQIMsg.GlobalPktIndex, responseQIMsg.dStartTime, responseQIMsg.dStopTime);
                        }
                        else { Test2.UpdateTestResult( TestResult.TestNotSupported); Test2.UpdateTestDesc("No response was generated for GRQ/null packet", -1); }
                    }
                    else
                    {
                        Test2.UpdateTestDesc("Tester unable to send GRQ/null packet ,Verify the setup and rerun",-1);
                        Test2.UpdateTestResult( TestResult.TestNotSupported); 
                    }
                    qITest.AddTest(Test2);
                }
                else //Fail
                {
                    // When no matching request was found, only Test1 is added, and Test2 is not
                    // reported at all.
                    Test1.UpdateTestDesc("Tester unable to send GRQ/null data packet next immediate to SRQ/rpr packet, Verfy the setup and rerun.", -1); 
                    Test1.UpdateTestResult(TestResult.TestNotSupported); qITest.AddTest(Test1);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.User, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex); }

            return res;
        }
        #endregion StatusMessageObject

        /// <summary>
        /// Builds the single prompt shown while waitforvalidMsgs runs. It watches for a
        /// General_Request keyed on DirectMessageIdentifier, shows one text once it arrives and,
        /// until then, shows another asking the operator to adjust the coil.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Elements = new List<StatusMessageElement>();
            StatusMessageElement StatusMessage1 = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.DirectMessageIdentifier);
            StatusMessage1.strReceivedExpData = "Tester sent GRQ/null data packet.";
            StatusMessage1.strNotreceivedExpData = "Tester yet to send GRQ/null data packet, please adjust the coil!";
            Elements.Add(StatusMessage1);
            return new StatusMessage(Elements);
        }
    }
}
