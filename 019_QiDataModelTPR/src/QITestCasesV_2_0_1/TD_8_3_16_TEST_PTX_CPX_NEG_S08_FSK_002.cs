/*
 * Runs one Qi test case in two steps, and ExecuteTestcase must run before ValidateTest.
 * ExecuteTestcase opens a tester session with Start_Service and closes it with Stop_Service. In
 * between it queues a Specific Request packet (the EnumDecodeV_1_3 prefix plus two bytes), waits
 * for the messages listed by AddStatusMsgs, and stores the captured log in a QIvalidationhelper.
 * ValidateTest grades the first stored capture in three sub-results: Negotiation phase reached,
 * the inserted packet following the anchor Specific Request, and the reply to that packet.
 * Verdicts go into testCase.TestResultObject, and both bool results stay false.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR.QITestCases;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_002 : iTestCase
    {
        /// <summary>
        /// Tester connection taken from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor;
        /// every send, wait and decode call below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures made by ExecuteTestcase. The list starts empty and gains one entry per selected
        /// run, but ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_002()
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
            // Stop_Service at the end runs whether or not the test is selected, so a started
            // session is closed on both paths.
            this.ObjComm.Start_Service(testCase.TestId, null);
            // An unselected test sends and captures nothing, which leaves the helper list empty
            // and makes ValidateTest report INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> TestSpecificPktbytes = new List<byte>();
                // The returned list replaces the empty one created above, and the two bytes below
                // are appended to its end.
                TestSpecificPktbytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SPECIFIC_REQUEST, -1);
                TestSpecificPktbytes.Add(0x03);//SRQ ID
                TestSpecificPktbytes.Add(0x09);//SRQ/tpr_rpr

                //Enter to Negotiation
                this.ObjComm.StartTestCase_V_1_3(16, CoilType.COIL2NTX, SectionID.SECTION_3, false, true, TestSpecificPktbytes, false, -1, true, 0, false, false, -1);
                // All coil types are restored first, then only COIL2NTX is adjusted, the same coil
                // passed to StartTestCase_V_1_3 and to the helper below.
                this.ObjComm.Pol_UserInteractions(TestAction.Restore, CoilType.ALLCOILTYPES);
                this.ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.COIL2NTX);
                // Blocks on the two awaited messages from AddStatusMsgs (PHY_CONFIG, then
                // Specific_Request) before the log is read.
                this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The snapshot is taken after the wait, so it holds whatever arrived until then,
                // tagged with subtest S08 and COIL2NTX.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.S08, CoilType.COIL2NTX));

            }
            this.ObjComm.Stop_Service(testCase.TestId, null);
            return retval;
        }
        /// <summary>
        /// Function to validate the testcase
        /// </summary>
        /// <returns>Test case status</returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // An empty list means nothing was captured, for example because the test was not
            // selected, so it is reported as INCONCLUSIVE instead of being graded.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload has added its sub-results, the result object's own TestResult
                // is passed back through UpdateTestResult.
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
            bool retval = false;
            try
            {
                // Three sub-results with indexes 1 to 3. Which of them reach qITest depends on how
                // far the checks below get.
                QITestResult TestResult = new QITestResult("TD_8_3_16 : Verify Negotiation Phase", 1);
                QITestResult TestPkt = new QITestResult("TD_8_3_16 : Verify inserted SRQ/FSK packet", 2);
                QITestResult SRQFSKResp = new QITestResult("TD_8_3_16 : Verify the Response of SRQ/FSK packet", 3);

                // Looks for a Negotiation phase holding a Specific Request. Null means the phase
                // or that message was not found.
                QIPhaseControl qiphcontrol = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 1, MsgDecodedEnum.SPECIFIC_REQUEST_ID, false);
                if (qiphcontrol != null)
                {
                    TestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    qITest.AddTest(TestResult);
                    // Picks the Specific Request matched with index 2 in that phase, the anchor
                    // after which the inserted packet is expected.
                    QIMsg sresqMsg = this.ObjComm.objhelper.GetExpectedQIMessage(qiphcontrol.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SPECIFIC_REQUEST_ID, 2);
                    if (sresqMsg != null)
                    {
                        QIMsg specreqmsg = this.ObjComm.objhelper.GetImmediateQImsg(qiphcontrol.qIMsgs, sresqMsg, true, MsgDecodedEnum.SPECIFIC_REQUEST_ID);
                        if (specreqmsg != null && specreqmsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement srqidele = this.ObjComm.objhelper.GetQIdecodedElement(specreqmsg.iMsgElements, MsgDecodedEnum.SPECIFIC_REQUEST_ID);
                            // Only a decoded ID of 3, the first byte appended in ExecuteTestcase,
                            // goes on to detailed checks. If the element lookup returns null,
                            // reading DecodedVal throws and the catch logs it before TestPkt is
                            // added.
                            if (srqidele.DecodedVal == 3)
                            {
                                this.ObjComm.objhelper.VerifySpecificRequest_V2_0(TestPkt, specreqmsg, 3, -1, 1, 8, 0);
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
                            // With a null specreqmsg the text reads "Tester sent  as next...", but
                            // the INCONCLUSIVE branch further down overwrites both this FAIL and
                            // the text.
                            TestPkt.UpdateTestDesc("Tester sent " + ((specreqmsg != null) ? specreqmsg.msgType.ToString() : null) + " as next immediate packet to SRQ/rpr packet");
                        }

                        if (specreqmsg != null)
                        {
                            // Searches the whole capture, not just the Negotiation phase, for the
                            // reply. It does this even if the following packet failed the type or
                            // ID check.
                            QIMsg respmsg = this.ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specreqmsg, MsgDecodedEnum.ERROR_EVENT_CODE);
                            if (respmsg != null)
                            {
                                // ACK, ERROR_RSP, DISCOVERY_RSP and CONFIG_RSP grade PASS, NAK
                                // grades FAIL, and any other reply type grades INCONCLUSIVE.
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

                                // The reply type is named in every case; for example, a NAK gives
                                // FAIL with "Response for SRQ/FSK packet is NAK".
                                SRQFSKResp.UpdateTestDesc("Response for SRQ/FSK packet is " + respmsg.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(SRQFSKResp, respmsg.GlobalPktIndex, respmsg.dStartTime, respmsg.dStopTime);

                            }
                            else
                            {
                                SRQFSKResp.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
                                SRQFSKResp.UpdateTestDesc("No response was generated for SRQ/FSK packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            TestPkt.UpdateTestDesc("Tester unable to send SRQ/FSK packet ,Verify the setup and rerun");
                            TestPkt.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
                        }
                        // Both sub-results are added only here, so a missing anchor request leaves
                        // SRQFSKResp out of qITest.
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
                    TestResult.UpdateTestDesc("Tester unable to send SRQ/FSK data packet, Verify the setup and rerun");
                    TestResult.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
                    qITest.AddTest(TestResult);
                }

            }
            catch (Exception ex)
            {
                // An exception ends grading. Sub-results already added stay in qITest, later ones
                // are dropped, and the return stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_MODE, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retval;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststsmsg = new List<StatusMessageElement>();
            // First awaited message is PHY_CONFIG with index 1. Its two texts cover the cases
            // where it has and has not been received.
            StatusMessageElement stsele = new StatusMessageElement(MsgType.PHY_CONFIG, false, 1, MsgDecodedEnum.ERROR_EVENT_CODE);
            stsele.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            stsele.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            lststsmsg.Add(stsele);

            // Second awaited message is the Specific Request with index 2, the same value
            // ValidateTest passes to GetExpectedQIMessage.
            StatusMessageElement stsele1 = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.ERROR_EVENT_CODE);
            stsele1.strReceivedExpData = "Tester sent SRQ data packet.";
            stsele1.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            lststsmsg.Add(stsele1);
            return new StatusMessage(lststsmsg, 2);
        }
    }
}
