/*
 * Runs one Qi tester scenario and then checks that a WPID/hi packet comes directly after the
 * configuration packet, that it carries the expected values, and that it gets a response.
 * ExecuteTestcase starts the tester service and starts the run with an expected byte list. It then
 * waits on the status messages that AddStatusMsgs builds and stores the captured messages as one
 * QIvalidationhelper. ValidateTest takes the first stored helper and walks backwards from a power
 * transfer phase to the negotiation and identification phases, adding numbered sub-results to the
 * test case result. ExecuteTestcase has to run first, because an empty helper list is reported as
 * a tester-action failure.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001 : iTestCase
    {

        /// <summary>
        /// The caller must set this before ExecuteTestcase, because ExecuteTestcase and
        /// ValidateTest read testCase.TestId and testCase.TestResultObject directly.
        /// </summary>
        public TestCaseDetails testCase
        { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Every tester call goes through this object, and so do the objhelper phase and packet
        /// lookups in ValidateTest.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds one entry per captured run, and ValidateTest reads only index 0, so
        /// entries added by later runs are never validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Gets the comm config from GetTesterCommCfgObject and creates an empty helper list, so
        /// the Count check in ValidateTest works even if nothing was captured.
        /// </summary>
        public TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// Returns false on every path, so callers learn the outcome from the result objects and
        /// not from this value. The service is stopped on both the selected and the unselected
        /// path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool Val = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // When the test is not selected nothing is captured, the helper list stays empty, and
            // ValidateTest later reports Fail_Tester_Action.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                #region TD_8_3_13_TEST_PTX_CPX_NEG_S04_MN_005


                List<Byte> ExpRespExtPwrMsg = new List<byte>();
                // The list returned by the enum decode replaces the empty list made above. The
                // five bytes below go after its decoded bytes, and the whole list is passed to
                // StartTestCase_V_1_3 as the expected response.
                ExpRespExtPwrMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001);
                ExpRespExtPwrMsg.Add(94);
                ExpRespExtPwrMsg.Add(248);
                ExpRespExtPwrMsg.Add(58);
                ExpRespExtPwrMsg.Add(89);
                ExpRespExtPwrMsg.Add(178);

                // Uses coil TPP_Low, which is the same coil type stored with the captured messages
                // below.
                ObjComm.StartTestCase_V_1_3(13, CoilType.Ctype_TPP_Low, SectionID.AF_QI_2_flash_section_MN, false, true, ExpRespExtPwrMsg, false, -1, true, 0, false, false, -1);
                // Waits for start on the test coil and then resets the board on the TPP_Low coil;
                // both steps finish before the message wait.
                ObjComm.Pol_UserInteractions(TestAction.WaitForstart, CoilType.Ctype_TEST_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ResetBoard, CoilType.Ctype_TPP_Low, true, true);

                // Waits using the status messages from AddStatusMsgs, with 10, 180 and
                // ObjComm.iFWmsupdateCount. Getupdatedmsgs is read only after this wait returns.
                ObjComm.waitforvalidMsgs(10, Convert.ToInt32(180), ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are tagged SubTest_1 with coil TPP_Low. ValidateTest reads
                // their QIPhaseControl and qIMsgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest_1,CoilType.Ctype_TPP_Low));
                #endregion

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return Val;
        }


        /// <summary>
        /// If a run was captured, only the first helper is validated against the test case's own
        /// result object, and that object's TestResult is then applied again after the sub-results
        /// are added. If nothing was captured, the whole test is marked Fail_Tester_Action.
        /// </summary>
        public bool ValidateTest()
        {
            bool Val = false;


            if (qIvalidationhelpers.Count > 0)
            {
                Val = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {

                testCase.TestResultObject.UpdateTestResult(TestResult.Fail_Tester_Action);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return Val;
        }

        /// <summary>
        /// Builds up to three numbered sub-results: 1 for the CE packets, 2 for WPID/hi and 3 for
        /// its response. Each one the checks reach is added to qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Val = false;

            try
            {

                QITestResult _CEpackets = new QITestResult("TD_8_3_13 : Verify Power Transfer Phase", 1);
                QITestResult _VerifyWPID = new QITestResult("TD_8_3_13 : Verify WPID/hi packet", 2);
                 QITestResult _TestWPIDResp = new QITestResult("TD_8_3_13 : Response of WPID/hi packet",3);

                // Looks for a power transfer phase, called with 0 and 2. If none is found, the
                // branch at the end fails with the "at least 2 CE packets" message.
                QIPhaseControl PTStart_CE_2Pkts = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 2);

                if (PTStart_CE_2Pkts != null)
                {

                    _CEpackets.UpdateTestResult(TestResult.PASS);
                    _CEpackets.UpdateTestDesc("Tester sent 2 CE packets");
                    qITest.AddTest(_CEpackets, true);
                    // The negotiation phase is searched backwards from the power transfer phase
                    // index, and the identification phase backwards from the negotiation index, so
                    // both must come before the power transfer phase.
                    QIPhaseControl NPStart = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.NP, PTStart_CE_2Pkts.index);
                    if (NPStart != null)
                    {
                        QIPhaseControl IDStart = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, NPStart.index);

                        // CFG is looked up only in the identification phase.
                        QIMsg CFGPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IDStart, MsgType.Configuration);
                        QIMsg WPID_Msg = null;
                        if (CFGPkt != null)
                        {
                            // Takes the message right after CFG from the full message list, not
                            // from a single phase. Only a WPID/hi at that position leads on to the
                            // value check.
                            QIMsg WPID_HI_Pkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFGPkt, true, MsgDecodedEnum.NONE);
                            if (WPID_HI_Pkt != null && WPID_HI_Pkt.msgType == MsgType.WPID_HI)
                            {
                                QIMsgElement wpidElement = ObjComm.objhelper.GetQIdecodedElement(WPID_HI_Pkt.iMsgElements, MsgDecodedEnum.WbyWPID_hi);
                                // The decoded WbyWPID_hi value must equal 6223930 exactly. Any
                                // other value is reported as illegal data, and no response check
                                // is made.
                                if (wpidElement.DecodedVal == 6223930)
                                {
                                    WPID_Msg = WPID_HI_Pkt;
                                    _VerifyWPID.UpdateTestDesc("Tester sent WPID/hi data packet at " + StaticHelpers.FormatTime(WPID_Msg.dStartTime, Units.MilliSecond));
                                    // VerifyWPIDPacket receives the same 6223930 together with
                                    // 22962 and records its checks into sub-result 2.
                                    ObjComm.objhelper.VerifyWPIDPacket(_VerifyWPID, WPID_Msg, 6223930, 22962);
                                    _VerifyWPID.UpdateTestDesc("WPID/hi is sent next immediate to CFG/ep data packet");
                                    // Links sub-result 2 to the packet's global index and to its
                                    // start and stop times.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_VerifyWPID, WPID_Msg.GlobalPktIndex, WPID_Msg.dStartTime, WPID_Msg.dStopTime);

                                    if (WPID_Msg != null)
                                    {
                                        // The response is searched only among the negotiation
                                        // phase messages.
                                        QIMsg  WPID_Resp_Pkt = ObjComm.objhelper.GetQImessageResponse(NPStart.qIMsgs, WPID_Msg);
                                        if (WPID_Resp_Pkt != null)
                                        {
                                            // A response of ACK or NAK passes; any other type is
                                            // FAIL, and no response at all is Fail_Tester_Action.
                                            if (WPID_Resp_Pkt.msgType == MsgType.ACK || WPID_Resp_Pkt.msgType == MsgType.NAK)
                                                _TestWPIDResp.UpdateTestResult(TestResult.PASS);
                                            else
                                                _TestWPIDResp.UpdateTestResult(TestResult.FAIL);
                                            _TestWPIDResp.UpdateTestDesc("Response for WPID packet is " + WPID_Resp_Pkt.msgType.ToString());
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(_TestWPIDResp, WPID_Resp_Pkt.GlobalPktIndex, WPID_Resp_Pkt.dStartTime, WPID_Resp_Pkt.dStopTime);
                                        }
                                        else
                                        {
                                            _TestWPIDResp.UpdateTestResult(TestResult.Fail_Tester_Action);
                                            _TestWPIDResp.UpdateTestDesc("No response is generated for WPID packet");
                                        }
                                    }
                                    else
                                    {
                                        _VerifyWPID.UpdateTestDesc("Tester unable to send WPID packet ,Verify the setup and rerun");
                                        _VerifyWPID.UpdateTestResult(TestResult.Fail_Tester_Action);
                                    }
                                    // Sub-results 2 and 3 are added together here, so result 3
                                    // appears only after the value check has passed.
                                    qITest.AddTest(_VerifyWPID, true);
                                    qITest.AddTest(_TestWPIDResp, true);

                                }
                                else
                                {
                                    _VerifyWPID.UpdateTestResult(TestResult.Fail_Tester_Action);
                                    _VerifyWPID.UpdateTestDesc("WPID is sent with illegal data ");
                                    qITest.AddTest(_VerifyWPID, true);
                                }
                            }
                            else
                            {
                                _VerifyWPID.UpdateTestResult(TestResult.Fail_Tester_Action);
                                // When no message follows CFG, WPID_HI_Pkt is null and no packet
                                // type is reported.
                                _VerifyWPID.UpdateTestDesc("Tester sent " + (WPID_HI_Pkt != null ? WPID_HI_Pkt.msgType.ToString() : "no packet") + " as next immediate to FOD packet");
                                qITest.AddTest(_VerifyWPID, true);
                            }
                        }

                        else
                        {
                            // With no CFG packet in the identification phase, sub-result 2 is the
                            // only one added after the CE result.
                            _VerifyWPID.UpdateTestDesc("Tester unable to send CFG packet,Verify the setup and rerun");
                            _VerifyWPID.UpdateTestResult(TestResult.Fail_Tester_Action);
                            qITest.AddTest(_VerifyWPID, true);
                        }
                    }
                    else
                    {
                        // The CE result, which was already added as PASS, is set to
                        // Fail_Tester_Action when no negotiation phase comes before the power
                        // transfer phase.
                        _CEpackets.UpdateTestDesc("BSUT unable to enter into negotiation Phase with expected packets, Verify the setup and rerun");
                        _CEpackets.UpdateTestResult(TestResult.Fail_Tester_Action);
                        qITest.AddTest(_CEpackets, true);
                    }

                }

                else
                {
                    // A missing power transfer phase is a plain FAIL, while the other setup
                    // failures in this method use Fail_Tester_Action.
                    _CEpackets.UpdateTestDesc("Tester failed to send atleast 2 CE packets,Verify the setup and rerun");
                    _CEpackets.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(_CEpackets, true);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test case enum and marks the whole result
                // Fail_Tester_Action. Sub-results added before the exception stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.Fail_Tester_Action);
                qITest.UpdateTestDesc("Could not validate captured messages, Verify the setup and rerun");
            }
            return Val;
        }

        /// <summary>
        /// Builds the status list used by the wait in ExecuteTestcase: a WPID_HI element numbered 1
        /// and a Renegotiate element numbered 2, each with a received text and a not-yet-received
        /// text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listSM_Elements = new List<StatusMessageElement>();

            StatusMessageElement WPID_HI = new StatusMessageElement(MsgType.WPID_HI, false, 1, MsgDecodedEnum.NONE);
            WPID_HI.strReceivedExpData = "Tester sent WPID_HI data packet.";
            WPID_HI.strNotreceivedExpData = "Tester yet to send WPID_HI data packet, please adjust the coil!";
            listSM_Elements.Add(WPID_HI);


            StatusMessageElement commstatus = new StatusMessageElement(MsgType.Renegotiate, false, 2, MsgDecodedEnum.NONE);
            commstatus.strReceivedExpData = "Tester established communication with BSUT.";
            commstatus.strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!";
            listSM_Elements.Add(commstatus);

            // The 2 passed here equals the number of elements in the list.
            StatusMessage StatusMsg = new StatusMessage(listSM_Elements, 2);
            return StatusMsg;
        }

    }
}
