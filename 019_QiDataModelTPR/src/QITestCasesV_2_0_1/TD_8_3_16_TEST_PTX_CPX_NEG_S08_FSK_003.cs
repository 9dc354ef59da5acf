/*
 * Holds two kinds of test case. The first sends, during the Negotiation phase, a Specific Request
 * whose appended bytes are commented SRQ ID and SRQ/AC. ExecuteTestcase captures the message log
 * into a QIvalidationhelper, and ValidateTest grades the first capture into three sub-results:
 * Negotiation reached, the inserted packet directly following the anchor Specific Request, and the
 * reply to it. The PARENT CLASSES region adds three wrappers. Each forwards both calls to the
 * class of the same name in QITestCasesV_1_3_2 and adopts that object's capture list. All bool
 * returns stay false, and outcomes are written into the TestCaseDetails result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR.QITestCases;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_003 : iTestCase
    {
        /// <summary>
        /// Tester connection from GetTesterCommCfgObject. It carries the session, packet injection,
        /// waiting and decoding for this case.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run. ValidateTest grades only the
        /// first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_003()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }

        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }

        /// <summary>
        /// Function to execute the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Paired with Stop_Service at the end of the method, which runs on both the selected
            // and unselected paths.
            this.ObjComm.Start_Service(testCase.TestId, null);
            // When not selected, nothing is captured and ValidateTest takes its empty-list
            // INCONCLUSIVE branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> TestSpecificPktbytes = new List<byte>();
                // The prefix list from EnumDecodeV_1_3 replaces the empty list above. The ID byte
                // and the SRQ/AC byte are then appended.
                TestSpecificPktbytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SPECIFIC_REQUEST, -1);
                TestSpecificPktbytes.Add(0x03);//SRQ ID
                TestSpecificPktbytes.Add(0x11);//SRQ/AC

                //Enter to Negotiation
                this.ObjComm.StartTestCase_V_1_3(16, CoilType.COIL2NTX, SectionID.SECTION_3, false, true, TestSpecificPktbytes, false, -1, true, 0, false, false, -1);
                // Restores every coil type before adjusting COIL2NTX, the coil also handed to
                // StartTestCase_V_1_3 and recorded in the helper.
                this.ObjComm.Pol_UserInteractions(TestAction.Restore, CoilType.ALLCOILTYPES);
                this.ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.COIL2NTX);
                // Waits for the two messages described by AddStatusMsgs before the log is
                // snapshotted.
                this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The snapshot is taken after the wait, so it contains the messages received up to
                // that moment.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.S08, CoilType.COIL2NTX));

            }
            this.ObjComm.Stop_Service(testCase.TestId, null);
            // retval is never reassigned, so false is returned; selection and capture state are
            // seen through qIvalidationhelpers.
            return retval;
        }
        /// <summary>
        /// Function to validate the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // No capture means there is nothing to grade, so the whole case is marked INCONCLUSIVE
            // with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Later entries from repeated runs are ignored; only index 0 is graded.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's current TestResult is passed back through UpdateTestResult
                // once the overload has added sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;
        }

        /// <summary>
        /// Function to validate the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never assigned, so the caller receives false; verdicts travel in the QITestResult
            // objects added to qITest.
            bool retval = false;
            try
            {
                // Sub-results 1 to 3. Result 1 is added as soon as its check finishes, and results
                // 2 and 3 only after the anchor request is found.
                QITestResult TestResult = new QITestResult("TD_8_3_16 : Verify Negotiation Phase", 1);
                QITestResult TestPkt = new QITestResult("TD_8_3_16 : Verify inserted SRQ/FSK packet", 2);
                QITestResult SRQFSKResp = new QITestResult("TD_8_3_16 : Verify the Response of SRQ/FSK packet", 3);

                // Null here means no Negotiation phase containing a Specific Request was captured.
                QIPhaseControl qiphcontrol = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 1, MsgDecodedEnum.SPECIFIC_REQUEST_ID, false);
                if (qiphcontrol != null)
                {
                    TestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    qITest.AddTest(TestResult);
                    // Anchor Specific Request, selected with index 2 within the phase's messages.
                    QIMsg sresqMsg = this.ObjComm.objhelper.GetExpectedQIMessage(qiphcontrol.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SPECIFIC_REQUEST_ID, 2);
                    if (sresqMsg != null)
                    {
                        // Next message after the anchor. It must be a Specific Request whose ID
                        // decodes to 3 for the detailed check to run.
                        QIMsg specreqmsg = this.ObjComm.objhelper.GetImmediateQImsg(qiphcontrol.qIMsgs, sresqMsg, true, MsgDecodedEnum.SPECIFIC_REQUEST_ID);
                        if (specreqmsg != null && specreqmsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement srqidele = this.ObjComm.objhelper.GetQIdecodedElement(specreqmsg.iMsgElements, MsgDecodedEnum.SPECIFIC_REQUEST_ID);
                            // 3 is the first appended byte in ExecuteTestcase. A null element
                            // would make this read throw, and the catch below would log it with
                            // TestPkt not added.
                            if (srqidele.DecodedVal == 3)
                            {
                                // The numeric arguments go unchanged to
                                // VerifySpecificRequest_V2_0, which sets TestPkt's verdict. The
                                // packet's index and timing are attached next.
                                this.ObjComm.objhelper.VerifySpecificRequest_V2_0(TestPkt, specreqmsg, 3, -1, 2, 8, 0);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestPkt, specreqmsg.GlobalPktIndex, specreqmsg.dStartTime, specreqmsg.dStopTime);
                            }
                            else
                            {
                                TestPkt.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                TestPkt.UpdateTestDesc("SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            TestPkt.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            TestPkt.UpdateTestDesc("Tester sent " + ((specreqmsg != null) ? specreqmsg.msgType.ToString() : null) + " as next immediate packet to SRQ/rpr packet");
                        }

                        // The reply lookup needs only some packet after the anchor, even one that
                        // failed the type or ID test.
                        if (specreqmsg != null)
                        {
                            // The reply is searched across the full capture in qIvalidationhelper,
                            // not limited to the Negotiation phase.
                            QIMsg respmsg = this.ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specreqmsg, MsgDecodedEnum.ERROR_EVENT_CODE);
                            if (respmsg != null)
                            {
                                // PASS for ACK, ERROR_RSP, DISCOVERY_RSP and CONFIG_RSP, FAIL for
                                // NAK, and INCONCLUSIVE for every other type.
                                switch (respmsg.msgType)
                                {
                                    // BSUT ACP module( ACKNAK)
                                    case MsgType.ACK:
                                        {

                                            SRQFSKResp.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        }
                                        break;

                                    //BSUT ACP module when it doest not support SRQ_FSK
                                    case MsgType.NAK:
                                        {
                                            SRQFSKResp.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                        }
                                        break;
                                    //BSUT PRU/ACP/APT/RPT module when Tester sends a invalid packet
                                    case MsgType.ERROR_RSP:
                                        {
                                            SRQFSKResp.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        }
                                        break;
                                    case MsgType.DISCOVERY_RSP:
                                    case MsgType.CONFIG_RSP:
                                        {
                                            SRQFSKResp.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        }
                                        break;
                                    default:
                                        {
                                            SRQFSKResp.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
                                        }
                                        break;
                                }

                                // Runs for every reply type, so the description always names it,
                                // e.g. "Response for SRQ/FSK packet is ACK" with PASS.
                                SRQFSKResp.UpdateTestDesc("Response for SRQ/FSK packet is " + respmsg.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(SRQFSKResp, respmsg.GlobalPktIndex, respmsg.dStartTime, respmsg.dStopTime);

                            }
                            else
                            {
                                // No reply found leaves the response check INCONCLUSIVE instead of
                                // FAIL.
                                SRQFSKResp.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
                                SRQFSKResp.UpdateTestDesc("No response was generated for SRQ/FSK packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            TestPkt.UpdateTestDesc("Tester unable to send SRQ/FSK packet ,Verify the setup and rerun");
                            TestPkt.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
                        }
                        // The only point where TestPkt and SRQFSKResp are added together. If the
                        // anchor is missing, only TestPkt is added, on the branch below.
                        qITest.AddTest(TestPkt);
                        qITest.AddTest(SRQFSKResp);
                    }
                    else
                    {
                        TestPkt.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        TestPkt.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
                        qITest.AddTest(TestPkt);
                    }

                }
                else
                {
                    // Without a Negotiation phase, only sub-result 1 is reported, as INCONCLUSIVE.
                    TestResult.UpdateTestDesc("Tester unable to send SRQ/FSK data packet, Verify the setup and rerun");
                    TestResult.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
                    qITest.AddTest(TestResult);
                }

            }
            catch (Exception ex)
            {
                // Logs the test ID with the exception text. Sub-results added before the throw
                // remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_MODE, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retval;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststsmsg = new List<StatusMessageElement>();
            // PHY_CONFIG with index 1 is the first awaited message, with texts for the received
            // and not-received states.
            StatusMessageElement stsele = new StatusMessageElement(MsgType.PHY_CONFIG, false, 1, MsgDecodedEnum.ERROR_EVENT_CODE);
            stsele.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            stsele.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            lststsmsg.Add(stsele);

            // Specific_Request with index 2 is the second awaited message, matching the index
            // ValidateTest uses for the anchor.
            StatusMessageElement stsele1 = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.ERROR_EVENT_CODE);
            stsele1.strReceivedExpData = "Tester sent SRQ data packet.";
            stsele1.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            lststsmsg.Add(stsele1);
            return new StatusMessage(lststsmsg, 2);
        }
    }
    #region PARENT CLASSES
    /// <summary>
    /// Parent Class to invoke all 1.3.2 reflection testcases
    /// </summary>
    public class TD_8_3_10_TEST_PTX_CPX_NEG_S07_TIM_001 : iTestCase
    {
        /// <summary>
        /// Inner test case that receives every call. It is created once in the constructor, so
        /// repeated runs reuse the same object.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_3_10_TEST_PTX_CPX_NEG_S07_TIM_001 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_10_TEST_PTX_CPX_NEG_S07_TIM_001()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_3_10_TEST_PTX_CPX_NEG_S07_TIM_001();
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }

        /// <summary>
        /// Function to execute the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Hands this wrapper's TestCaseDetails to the inner object before it runs, so both
            // refer to the same details instance.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Takes the inner object's list reference itself, not a copy, replacing the empty list
            // made in the constructor.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return retval;
        }
        /// <summary>
        /// Function to validate the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Grading is left entirely to the inner object, and its return value is discarded. The
            // inner testCase is set only in ExecuteTestcase, so that must run first.
            this.reflectionTestObj.ValidateTest();
            return retval;
        }
    }
    /// <summary>
    /// Parent Class to invoke all 1.3.2 reflection testcases
    /// </summary>
    public class TD_8_3_11_TEST_PTX_CPX_NEG_S07_TIM_002 : iTestCase
    {
        /// <summary>
        /// Inner QITestCasesV_1_3_2 object that this wrapper forwards to, built in the constructor.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_3_11_TEST_PTX_CPX_NEG_S07_TIM_002 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_11_TEST_PTX_CPX_NEG_S07_TIM_002()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_3_11_TEST_PTX_CPX_NEG_S07_TIM_002();
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }

        /// <summary>
        /// Function to execute the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // After execution this wrapper's qIvalidationhelpers and the inner object's are the
            // same list.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return retval;
        }
        /// <summary>
        /// Function to validate the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Relies on ExecuteTestcase having already given the inner object its TestCaseDetails.
            this.reflectionTestObj.ValidateTest();
            return retval;
        }
    }
    /// <summary>
    /// Parent Class to invoke all 1.3.2 reflection testcases
    /// </summary>
    public class TD_8_3_12_TEST_PTX_CPX_NEG_S07_TIM_003 : iTestCase
    {
        /// <summary>
        /// Inner object from QITestCasesV_1_3_2 that both ExecuteTestcase and ValidateTest delegate
        /// to.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_3_12_TEST_PTX_CPX_NEG_S07_TIM_003 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_12_TEST_PTX_CPX_NEG_S07_TIM_003()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_3_12_TEST_PTX_CPX_NEG_S07_TIM_003();
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }

        /// <summary>
        /// Function to execute the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Adopts the inner capture list so callers reading qIvalidationhelpers see what the
            // inner run recorded.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return retval;
        }
        /// <summary>
        /// Function to validate the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // The inner verdict is not inspected here, and false is returned regardless.
            this.reflectionTestObj.ValidateTest();
            return retval;
        }
    }
    #endregion
}
