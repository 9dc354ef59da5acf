/*
 * Runs and grades one test case. The tester is made to send a request packet whose request byte is
 * 0xFD followed by one random byte, and the reply is graded. ExecuteTestcase calls Start_Service
 * and Stop_Service around the run. When the case is selected, it starts the run on the inductive
 * coil, prompts for the coil swap, waits on the condition from AddStatusMsgs, and stores the
 * capture as one validation helper. ValidateTest reads that first helper, so it must follow
 * ExecuteTestcase. It picks the earliest assembled message with request value 253 that has a CX
 * byte collection before it, and records two step results.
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
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_022 : iTestCase
    {
        #region Global Declarations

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
        #endregion

        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_022()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start and stop run with the same test id even when the case is not selected. The
            // capture list then stays empty, and ValidateTest reports BLOCKED_NORESPONSE.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalBytes_48 = new List<byte>();
                // 0xFD equals 253, the request value ValidateTest searches for. The following byte
                // is random on each run, so only the request value is checked.
                AdditionalBytes_48 = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EI_TDebug_Srq_rpr);
                AdditionalBytes_48.Add(0xFD);
                AdditionalBytes_48.Add(ObjComm.objhelper.getrandomData(1)[0]);
                ObjComm.StartTestCase_V_1_3(9, CoilType.INDUCTIVE_COIL, SectionID.PRI_CPX_COMMANDS, false, AdditionalBytes: AdditionalBytes_48);
                // The user removes the test adapter and then places the inductive coil, matching
                // the coil type used to start the run and to tag the helper.
                ObjComm.Pol_UserInteractions(TestAction.MANUAL_EXTRACTION, CoilType.TEST_ADAPTER);
                ObjComm.Pol_UserInteractions(TestAction.MANUAL_PLACEMENT, CoilType.INDUCTIVE_COIL);

                // The wait's return value is not checked, so the capture is stored even if no
                // matching packet arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.INDUCTIVE_COIL));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The result object's own TestResult is passed back to UpdateTestResult once the
                // steps have been added.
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
        /// Step 1 needs a qualifying packet, and step 2 grades the reply to it. An exception is
        /// logged and not rethrown, so steps not yet added are absent from qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            try
            {
                QITestResult test_step_1 = new QITestResult("TD_8_3_9 : Verify SRQ/prop packet is sent", (int)QITest_TestIDs_8_3_9.PTX_CPX_NEG_S07_SQX_022.TEST_TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_022_1);
                QITestResult test_step_2 = new QITestResult(@"TD_8_3_9 : Verify response for SRQ/prop packet [If VER_CL_LEVEL == ""Core"" : Invalid alarm will be sent ,If VER_CL_LEVEL == ""Base"" : Nack with rpl_error ]", (int)QITest_TestIDs_8_3_9.PTX_CPX_NEG_S07_SQX_022.TEST_TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_022_2);
                // All assembled messages are candidates regardless of category. Capture order is
                // kept, so the earliest qualifying one is chosen.
                var SRQ_rpr_packet_sent = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.ASSEMBLED_FWM).ToList();

                QIMsg qIMsg = null;
                foreach (QIMsg elem in SRQ_rpr_packet_sent)
                {
                    var SRQ_data = ObjComm.objhelper.GetQIdecodedElement(elem.iMsgElements, MsgDecodedEnum.CPX_RC_REQUEST);
                    // For example, a packet decoding to request 253 qualifies with any data byte,
                    // while one decoding to 252 is skipped.
                    if (SRQ_data != null && SRQ_data.DecodedVal == 253)
                    {
                        // Uses only the capture before elem, so the check applies to this
                        // candidate.
                        var prev_qimessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs.GetRange(0, qIvalidationhelper.qIMsgs.IndexOf(elem)), false, MsgType.AT_CX_BYTE_COLLECTION, MsgCategory.TX_MSG);
                        if (prev_qimessage != null && prev_qimessage.msgType == MsgType.AT_CX_BYTE_COLLECTION)
                        {
                            qIMsg = elem;
                            break;
                        }
                    }
                }

                // If nothing qualified, only step 1 is added, as a failure, and step 2 is not
                // recorded.
                if (qIMsg != null)
                {

                    // The loop only selects packets whose request element decoded to 253, so this
                    // value is non-null and the PASS branch is taken.
                    var SRQ_data = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.CPX_RC_REQUEST);
                    if (SRQ_data.DecodedVal == 253)
                    {
                        test_step_1.UpdateTestResult(TestResult.PASS);
                        test_step_1.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + SRQ_data.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        test_step_1.UpdateTestResult(TestResult.FAILED_NORESPONSEAFTERMAXRETRY);
                        test_step_1.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test_step_1, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                    // This lookup is given the whole capture, not the part before qIMsg. Its note
                    // only extends step 1's description.
                    var prev_qimessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AT_CX_BYTE_COLLECTION, MsgCategory.TX_MSG);
                    if (prev_qimessage.msgType == MsgType.AT_CX_BYTE_COLLECTION)
                        test_step_1.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        test_step_1.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    qITest.AddTest(test_step_1);
                    if (qIMsg != null)
                    {
                        // Grading: ODSP_TO_CPP_NOTIFICATION gives PASS, DTC in any category or
                        // AT_CX_BYTE_COLLECTION gives Warning, and any other type gives FAIL. The
                        // DTC and notification outcomes are the reverse of the 0xFC variant.
                        var qImessage = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.ODSP_TO_CPP_RESPONSE);
                        if (qImessage != null)
                        {
                            if (qImessage.msgType == MsgType.ODSP_TO_CPP_NOTIFICATION)
                                test_step_2.UpdateTestResult(TestResult.PASS);
                            else if(qImessage.msgType == MsgType.DTC|| qImessage.msgType == MsgType.AT_CX_BYTE_COLLECTION)
                                test_step_2.UpdateTestResult(TestResult.Warning);
                            else
                                test_step_2.UpdateTestResult(TestResult.FAIL);
                            test_step_2.UpdateTestDesc("Response for SRQ/prop packet is " + qImessage.msgType.ToString());
                            // Ties step 2 to the reply's global index and timing.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_step_2, qImessage.GlobalPktIndex, qImessage.dStartTime, qImessage.dStopTime);
                        }
                        else
                        {
                            // No reply found for the chosen packet, so step 2 fails with the
                            // no-response result.
                            test_step_2.UpdateTestResult(TestResult.FAILED_NORESPONSEAFTERMAXRETRY);
                            test_step_2.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        test_step_2.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        test_step_2.UpdateTestResult(TestResult.FAILED_NORESPONSEAFTERMAXRETRY);
                    }
                    qITest.AddTest(test_step_2);
                }
                else
                {
                    test_step_1.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    test_step_1.UpdateTestResult(TestResult.FAILED_NORESPONSEAFTERMAXRETRY);
                    qITest.AddTest(test_step_1);
                }

            }
            catch (Exception ex)
            {
                // Only the test id and the exception text are logged; retVal stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "  --> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Builds the one condition the wait watches for: an assembled message with a decoded
        /// Rpr_Prop_Request element, plus the received and not-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> eleList = new List<StatusMessageElement>();
            StatusMessageElement SRQ_CFGep_operational_mode = new StatusMessageElement(MsgType.ASSEMBLED_FWM, false, 1, MsgDecodedEnum.Rpr_Prop_Request);
            SRQ_CFGep_operational_mode.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            SRQ_CFGep_operational_mode.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            eleList.Add(SRQ_CFGep_operational_mode);
            return new StatusMessage(eleList, 1);
        }
    }
}
