/*
 * Runs one Qi test case. ExecuteTestcase injects a Specific Request packet whose appended bytes
 * are commented SRQ ID and SRQ/H, waits for the messages named by AddStatusMsgs, and saves the
 * message log as a QIvalidationhelper. ValidateTest then grades the first saved capture: whether a
 * Negotiation phase was captured, whether the packet after the anchor Specific Request is a
 * Specific Request with ID 3, and what type of reply the unit sent. The verdicts go into
 * testCase.TestResultObject and the bool returns stay false. ValidateTest only has data to grade
 * once a selected ExecuteTestcase run has filled the helper list.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR.QITestCases;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_004 : iTestCase
    {
        /// <summary>
        /// Tester connection from GetTesterCommCfgObject, used for the session, injection, waiting
        /// and message decoding.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Capture list that starts empty and grows by one per selected run. Validation reads index
        /// 0 only.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_004()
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
            // The matching Stop_Service runs after the if block, on both the selected and
            // unselected paths.
            this.ObjComm.Start_Service(testCase.TestId, null);
            // Unselected runs add no helper, so validation later reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> TestSpecificPktbytes = new List<byte>();
                // This result replaces the empty list above, and the next two lines append to it.
                TestSpecificPktbytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SPECIFIC_REQUEST, -1);
                TestSpecificPktbytes.Add(0x03);//SRQ ID
                TestSpecificPktbytes.Add(0x19);//SRQ/H

                //Enter to Negotiation
                this.ObjComm.StartTestCase_V_1_3(16, CoilType.COIL2NTX, SectionID.SECTION_3, false, true, TestSpecificPktbytes, false, -1, true, 0, false, false, -1);
                // All coil types are restored, then COIL2NTX alone is adjusted, the coil given to
                // StartTestCase_V_1_3 and to the helper.
                this.ObjComm.Pol_UserInteractions(TestAction.Restore, CoilType.ALLCOILTYPES);
                this.ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.COIL2NTX);
                // Waits on the PHY_CONFIG and Specific_Request elements built by AddStatusMsgs
                // before reading messages.
                this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Messages gathered up to the end of the wait are wrapped with subtest S08 and
                // COIL2NTX.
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
            // With no capture the case is INCONCLUSIVE; otherwise only the first capture is
            // graded.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's present TestResult is fed back through UpdateTestResult
                // after the sub-results were added.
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
                // Sub-results numbered 1 to 3, added to qITest only on the branches below that
                // reach them.
                QITestResult TestResult = new QITestResult("TD_8_3_16 : Verify Negotiation Phase", 1);
                QITestResult TestPkt = new QITestResult("TD_8_3_16 : Verify inserted SRQ/FSK packet", 2);
                QITestResult SRQFSKResp = new QITestResult("TD_8_3_16 : Verify the Response of SRQ/FSK packet", 3);

                // Null when no Negotiation phase with a Specific Request is in the capture.
                QIPhaseControl qiphcontrol = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 1, MsgDecodedEnum.SPECIFIC_REQUEST_ID, false);
                if (qiphcontrol != null)
                {
                    TestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    qITest.AddTest(TestResult);
                    // The index-2 Specific Request in that phase serves as the anchor for the
                    // next-packet check.
                    QIMsg sresqMsg = this.ObjComm.objhelper.GetExpectedQIMessage(qiphcontrol.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SPECIFIC_REQUEST_ID, 2);
                    if (sresqMsg != null)
                    {
                        QIMsg specreqmsg = this.ObjComm.objhelper.GetImmediateQImsg(qiphcontrol.qIMsgs, sresqMsg, true, MsgDecodedEnum.SPECIFIC_REQUEST_ID);
                        if (specreqmsg != null && specreqmsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement srqidele = this.ObjComm.objhelper.GetQIdecodedElement(specreqmsg.iMsgElements, MsgDecodedEnum.SPECIFIC_REQUEST_ID);
                            // 3 is the ID byte appended in ExecuteTestcase. If the element lookup
                            // yields null, this read throws and the catch logs it.
                            if (srqidele.DecodedVal == 3)
                            {
                                // Numeric arguments are passed through unchanged. The helper sets
                                // TestPkt's verdict, and index and timing are mapped afterwards.
                                this.ObjComm.objhelper.VerifySpecificRequest_V2_0(TestPkt, specreqmsg, 3, -1, 3, 8, 0);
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

                        if (specreqmsg != null)
                        {
                            // Looks up the reply in the full capture whenever any packet followed
                            // the anchor.
                            QIMsg respmsg = this.ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specreqmsg, MsgDecodedEnum.ERROR_EVENT_CODE);
                            if (respmsg != null)
                            {
                                // ACK, ERROR_RSP, DISCOVERY_RSP and CONFIG_RSP give PASS, NAK
                                // gives FAIL, and other types give INCONCLUSIVE.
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

                                // Always records the reply type in the description, whichever
                                // branch set the verdict.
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
                        // SRQFSKResp reaches qITest only here, so it is absent when the anchor
                        // request was not found.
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
                // Grading stops on any exception. Earlier sub-results stay in qITest and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_MODE, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retval;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststsmsg = new List<StatusMessageElement>();
            // First awaited message: PHY_CONFIG, index 1.
            StatusMessageElement stsele = new StatusMessageElement(MsgType.PHY_CONFIG, false, 1, MsgDecodedEnum.ERROR_EVENT_CODE);
            stsele.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            stsele.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            lststsmsg.Add(stsele);

            // Second awaited message: Specific_Request with index 2, the index ValidateTest also
            // uses for the anchor.
            StatusMessageElement stsele1 = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.ERROR_EVENT_CODE);
            stsele1.strReceivedExpData = "Tester sent SRQ data packet.";
            stsele1.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            lststsmsg.Add(stsele1);
            return new StatusMessage(lststsmsg, 2);
        }
    }
}
