/*
 * Runs and grades one test case. The tester is made to send a request packet with request value 2
 * and data value 0x31, and the reply to that packet is graded. ExecuteTestcase calls Start_Service
 * and Stop_Service around the run. When the case is selected, it starts the run on the inductive
 * coil, prompts the user to swap from the test adapter to the coil, waits on the condition built
 * by AddStatusMsgs, and stores the capture as one validation helper. ValidateTest reads that first
 * helper, so it must run after ExecuteTestcase. It records two step results on the case's result
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using PacketModuleLib;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_003 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase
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
        QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run; ValidateTest only reads the
        /// entry at index 0.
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

        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_003()
        {
            // The comm object comes from GetTesterCommCfgObject, and the constructor creates an
            // empty capture list so ValidateTest can check Count without a null test.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The same test id is passed to Start_Service and Stop_Service, and both run even when
            // the case is not selected. An unselected case therefore leaves the capture list
            // empty, and ValidateTest then reports BLOCKED_NORESPONSE.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalBytes_4 = new List<byte>() ;
                // The list from EnumDecodeV_1_3 replaces the empty one created above. The two
                // bytes appended next, 2 and 0x31, are the request and data values that
                // ValidateTest searches for, so changing one here needs the same change in both
                // checks there.
                AdditionalBytes_4 = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EI_TDebug_Srq_rpr);
                AdditionalBytes_4.Add(2);
                AdditionalBytes_4.Add(0x31);
                ObjComm.StartTestCase_V_1_3(9, CoilType.INDUCTIVE_COIL, SectionID.PRI_CPX_COMMANDS, false, AdditionalBytes:AdditionalBytes_4);
                // The prompts ask for the test adapter to be removed and then the inductive coil
                // placed, which matches the coil type passed to StartTestCase_V_1_3 and stored in
                // the helper.
                ObjComm.Pol_UserInteractions(TestAction.MANUAL_EXTRACTION, CoilType.TEST_ADAPTER);
                ObjComm.Pol_UserInteractions(TestAction.MANUAL_PLACEMENT, CoilType.INDUCTIVE_COIL);

                // The wait uses the one-minute timing parameter. Its return value is not checked,
                // so the messages from Getupdatedmsgs are stored even when the awaited packet
                // never appeared, and ValidateTest has to handle a capture without it.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.INDUCTIVE_COIL));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            // The overload's result is copied into retVal. The result object's own TestResult is
            // then passed back to UpdateTestResult, so the case keeps whatever result the step
            // updates produced.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.BLOCKED_NORESPONSE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Grades the capture in two steps. Step 1 needs a qualifying transmitted packet, and step
        /// 2 grades the reply to that packet. An exception is logged with the test id and not
        /// rethrown, so any step not yet added is simply missing from qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            try
            {
                QITestResult test_step_1 = new QITestResult("TD_8_3_9 : Verify SRQ/rpr packet is sent", (int)QITest_TestIDs_8_3_9.PTX_CPX_NEG_S07_SQX_003.TEST_TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_003_1);
                QITestResult test_step_2 = new QITestResult(@"TD_8_3_9 : Verify Response to SRQ/rpr packet [If VER_CL_LEVEL == ""Core"" : No Response,If VER_CL_LEVEL == ""Base"" : SRQ/rpr with rpl _success = 1 will be sent]", (int)QITest_TestIDs_8_3_9.PTX_CPX_NEG_S07_SQX_003.TEST_TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_003_2);
                // Only transmitted assembled messages are candidates. FindAll keeps capture order,
                // so the loop below selects the earliest qualifying one.
                var SRQ_rpr_packet_sent = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.ASSEMBLED_FWM && x.msgCategory == MsgCategory.TX_MSG).ToList();
                
                QIMsg qIMsg = null;
                foreach(QIMsg elem in SRQ_rpr_packet_sent)
                {
                    var SRQ_data = ObjComm.objhelper.GetQIdecodedElement(elem.iMsgElements, MsgDecodedEnum.CPX_RC_REQUEST);
                    var SRQ_data_val = ObjComm.objhelper.GetQIdecodedElement(elem.iMsgElements, MsgDecodedEnum.CPX_RC_DATA_VALUE);
                    // A candidate qualifies only if both elements decode and match the bytes sent.
                    // For example, request 2 with data 0x31 qualifies, while request 2 with any
                    // other data value is skipped.
                    if ( SRQ_data != null && SRQ_data.DecodedVal == 2 && SRQ_data_val != null && SRQ_data_val.DecodedVal == 0x31)
                    {
                        // The previous-message lookup is given only the capture before elem, so a
                        // packet is taken only when a configuration packet was transmitted before
                        // it.
                        var prevQImessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs.GetRange(0, qIvalidationhelper.qIMsgs.IndexOf(elem)), false, MsgType.AT_CX_BYTE_COLLECTION, MsgCategory.TX_MSG);
                        if(prevQImessage != null && prevQImessage.msgType == MsgType.AT_CX_BYTE_COLLECTION)
                        {
                            qIMsg = elem;
                            break;
                        }                        
                    }
                }

                // When no candidate qualified, only step 1 is added, as a failure, and step 2 is
                // never recorded.
                if (qIMsg != null)
                {
                    var CPX_REQUEST = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.CPX_RC_REQUEST);
                    var CPX_REQUEST_DATA_VALUE = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.CPX_RC_DATA_VALUE);//29
                    // The chosen packet is decoded again. The loop already required these exact
                    // values, so for any selected packet this branch gives PASS.
                    if (CPX_REQUEST != null && CPX_REQUEST.DecodedVal == 2 && CPX_REQUEST_DATA_VALUE != null && CPX_REQUEST_DATA_VALUE.DecodedVal == 0x31)
                    {
                        test_step_1.UpdateTestResult(TestResult.PASS);
                        test_step_1.UpdateTestDesc("Tester sent SRQ/rpr data packet with payload as 0x" + CPX_REQUEST_DATA_VALUE.ParamValue.ToString("X") + " observed at "+ StaticHelpers.FormatTime(qIMsg.dStartTime,Units.MILLI));
                    }
                    else
                    {
                        test_step_1.UpdateTestResult(TestResult.FAILED_NORESPONSEAFTERMAXRETRY);
                        test_step_1.UpdateTestDesc("Tester unable to send SRQ/rpr data packet.");
                    }
                    // Ties step 1 to the chosen packet's global index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test_step_1, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                    
                    // This lookup is given the whole capture, unlike the one in the loop, which
                    // only sees the part before the candidate. The note it appends does not change
                    // step 1's result.
                    var prev_qimessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AT_CX_BYTE_COLLECTION, MsgCategory.TX_MSG);
                    if (prev_qimessage.msgType == MsgType.AT_CX_BYTE_COLLECTION)
                        test_step_1.UpdateTestDesc("SRQ/rpr data packet is sent next immediate to CFG/ep packet");
                    else
                        test_step_1.UpdateTestDesc("SRQ/rpr data packet is not sent next immediate to CFG/ep packet");
                    qITest.AddTest(test_step_1);
                    if (qIMsg != null)
                    {
                        // Grading: ODSP_TO_CPP_NOTIFICATION gives PASS. Because && binds tighter
                        // than ||, a DTC counts as Warning only when transmitted, while
                        // AT_CX_BYTE_COLLECTION gives Warning in any category. Any other type
                        // gives FAIL.
                        var qImessage = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.ODSP_TO_CPP_RESPONSE);
                        if (qImessage != null)
                        {
                            if (qImessage.msgType == MsgType.ODSP_TO_CPP_NOTIFICATION)
                                test_step_2.UpdateTestResult(TestResult.PASS);
                            else if (qImessage.msgType == MsgType.DTC && qImessage.msgCategory == MsgCategory.TX_MSG || qImessage.msgType == MsgType.AT_CX_BYTE_COLLECTION)
                                test_step_2.UpdateTestResult(TestResult.Warning);
                            else
                                test_step_2.UpdateTestResult(TestResult.FAIL);

                            test_step_2.UpdateTestDesc("Response for SRQ/rpr packet is " + qImessage.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_step_2, qImessage.GlobalPktIndex, qImessage.dStartTime, qImessage.dStopTime);
                        }
                        else
                        {
                            test_step_2.UpdateTestResult(TestResult.FAILED_NORESPONSEAFTERMAXRETRY);
                            test_step_2.UpdateTestDesc("No response was generated for SRQ/rpr packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        test_step_2.UpdateTestDesc("Tester unable to send SRQ/rpr packet ,Verify the setup and rerun");
                        test_step_2.UpdateTestResult(TestResult.FAILED_NORESPONSEAFTERMAXRETRY);
                    }
                    qITest.AddTest(test_step_2);
                }
                else
                {
                    test_step_1.UpdateTestDesc("Tester unable to send SRQ/rpr data packet next immediate to CFG/ep packet, Verify the setup and rerun.");
                    test_step_1.UpdateTestResult(TestResult.FAILED_NORESPONSEAFTERMAXRETRY);
                    qITest.AddTest(test_step_1);
                }
            }
            catch (Exception ex)
            {
                // Only the test id and the exception text are logged; retVal stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Builds the single condition the wait in ExecuteTestcase watches for: an assembled
        /// message with a decoded data-value element. It also sets the texts for the received and
        /// not-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> eleList = new List<StatusMessageElement>();
            StatusMessageElement SRQ_CFGep_operational_mode = new StatusMessageElement(MsgType.ASSEMBLED_FWM, false, 1, MsgDecodedEnum.CPX_RC_DATA_VALUE);
            SRQ_CFGep_operational_mode.strReceivedExpData = "Tester sent SRQ/RPR data packet.";
            SRQ_CFGep_operational_mode.strNotreceivedExpData = "Tester yet to send SRQ/RPR data packet, please adjust the coil!";
            eleList.Add(SRQ_CFGep_operational_mode);
            return new StatusMessage(eleList, 1);
        }
    }
}
