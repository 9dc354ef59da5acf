/*
 * Runs one Qi tester scenario that needs both a WPID/hi and a WPID/lo packet after the
 * configuration packet, and checks those packets and the responses to them. ExecuteTestcase starts
 * the service, starts the run with a thirteen-byte extension to the decoded expected bytes, waits
 * on three status messages, and stores the capture as one QIvalidationhelper. ValidateTest finds
 * the power transfer, negotiation and identification phases from the first helper. It then
 * requires CFG and both WPID packets, confirms their order in the full message list, and checks
 * each WPID's values and response. Up to four numbered sub-results are added to the test case
 * result.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_14_TEST_PTX_CPX_NEG_S07_WID_003 : iTestCase
    {
        /// <summary>
        /// The caller must set this before ExecuteTestcase, because both test methods read TestId
        /// and TestResultObject from it directly.
        /// </summary>
        public TestCaseDetails testCase
        { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// One helper is added per captured run, and only index 0 is validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Creates the helper list so the Count check in ValidateTest works even when no run was
        /// captured.
        /// </summary>
        public TD_8_3_14_TEST_PTX_CPX_NEG_S07_WID_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
           

        }


        /// <summary>
        /// Returns false on every path. The service is stopped whether or not the test is selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool Val = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // When the test is not selected, no helper is added and ValidateTest reports
            // Fail_Tester_Action.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                #region TD_8_3_14_TEST_PTX_CPX_NEG_S04_MN_006


                List<Byte> ExpRespExtPwrMsg = new List<byte>();
                // Decodes the enum entry named TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001, and the
                // thirteen bytes below are appended after its decoded bytes to make the expected
                // response.
                ExpRespExtPwrMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001);
                ExpRespExtPwrMsg.Add(5);
                ExpRespExtPwrMsg.Add(94);
                ExpRespExtPwrMsg.Add(248);
                ExpRespExtPwrMsg.Add(58);
                ExpRespExtPwrMsg.Add(89);
                ExpRespExtPwrMsg.Add(178);
                ExpRespExtPwrMsg.Add(85);
                ExpRespExtPwrMsg.Add(5);
                ExpRespExtPwrMsg.Add(24);
                ExpRespExtPwrMsg.Add(226);
                ExpRespExtPwrMsg.Add(186);
                ExpRespExtPwrMsg.Add(139);
                ExpRespExtPwrMsg.Add(143);

                // Called with 14 and with true and 2 in the seventh and eighth arguments, where
                // the single-WPID cases pass 13, false and -1. The rest of the arguments match
                // theirs.
                ObjComm.StartTestCase_V_1_3(14, CoilType.Ctype_TPP_Low, SectionID.AF_QI_2_flash_section_MN, false, true, ExpRespExtPwrMsg, true, 2, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.WaitForstart, CoilType.Ctype_TEST_COIL, true, true);
                // The board reset on TPP_Low follows the wait-for-start on the test coil, and both
                // finish before the message wait.
                ObjComm.Pol_UserInteractions(TestAction.ResetBoard, CoilType.Ctype_TPP_Low, true, true);

                // Waits using the three status messages from AddStatusMsgs, with 10, 180 and
                // ObjComm.iFWmsupdateCount. The capture is read only after the wait returns.
                ObjComm.waitforvalidMsgs(10, Convert.ToInt32(180), ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored as SubTest_1 with coil TPP_Low, and ValidateTest reads its
                // phases and messages.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest_1, CoilType.Ctype_TPP_Low));
                #endregion

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return Val;
        }


        /// <summary>
        /// If a run was captured, validates only the first helper and then applies the result
        /// object's TestResult again after the sub-results are added. Otherwise the whole test is
        /// set to Fail_Tester_Action.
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
        /// Adds up to four numbered sub-results: 1 for the CE packets, 2 for WPID/hi, 3 for WPID/lo
        /// and 4 for the responses.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Val = false;

            try
            {

                QITestResult _CEpackets = new QITestResult("TD_8_3_14 : Verify Second Control error packet", 1);
                QITestResult _VerifyWPIDHi = new QITestResult("TD_8_3_14 : Verify WPID/hi packet", 2);
                QITestResult _VerifyWPIDLo = new QITestResult("TD_8_3_14 : Verify WPID/lo packet", 3);
                 QITestResult _TestWPIDResp = new QITestResult("TD_8_3_14 : Verify Response of WPID packets",4);
             

                // Looks for a power transfer phase, called with 0 and 2. If none is found, only
                // the CE result is added, as FAIL.
                QIPhaseControl PTStart_CE_2Pkts = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 2);

                if (PTStart_CE_2Pkts != null)
                {

                    // The CE result is set to PASS without a description, unlike the single-WPID
                    // cases.
                    _CEpackets.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_CEpackets, true);
                    QIPhaseControl NPStart = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.NP, PTStart_CE_2Pkts.index);
                    if (NPStart != null)
                    {
                        // The identification phase is searched backwards from the negotiation
                        // index, and the negotiation phase backwards from the power transfer
                        // index.
                        QIPhaseControl IDStart = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, NPStart.index);

                        // CFG comes from the identification phase, while both WPID packets are
                        // looked up inside the negotiation phase. The null checks run in the order
                        // CFG, WPID/hi, WPID/lo, so the first missing packet decides which single
                        // sub-result is added.
                        QIMsg CFGPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IDStart, MsgType.Configuration);
                        QIMsg WPID_HI_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NPStart, MsgType.WPID_HI);
                        QIMsg WPID_LO_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NPStart, MsgType.WPID_LO);

                        if (CFGPkt != null)
                        {
                            if (WPID_HI_Pkt != null)
                            {
                                if (WPID_LO_Pkt != null)
                                {
                                    List<AppFrameWork.MsgType> listseqMsgsFoud = new List<AppFrameWork.MsgType>();
                                    // Searches the full message list for CFG, WPID/hi and WPID/lo
                                    // in that order. An empty out list is treated as the sequence
                                    // being present.
                                    List<QIMsg> WPIDSeq = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, new List<MsgType> { MsgType.Configuration, MsgType.WPID_HI, MsgType.WPID_LO }, out listseqMsgsFoud);
                                    if (listseqMsgsFoud.Count == 0)
                                    {
                                        // Both results are set to PASS before VerifyWPIDPacket
                                        // runs on them, with 6223930 and 22962 for WPID/hi and
                                        // 1630906 and 35727 for WPID/lo.
                                        _VerifyWPIDHi.UpdateTestResult(TestResult.PASS);
                                        _VerifyWPIDLo.UpdateTestResult(TestResult.PASS);
                                        ObjComm.objhelper.VerifyWPIDPacket(_VerifyWPIDHi, WPID_HI_Pkt, 6223930, 22962);
                                        ObjComm.objhelper.VerifyWPIDPacket(_VerifyWPIDLo, WPID_LO_Pkt, 1630906, 35727);
                                    }
                                    else
                                    {
                                        // When the sequence is not found, both results become
                                        // Fail_Tester_Action, but both are still added and the
                                        // response checks below still run.
                                        _VerifyWPIDHi.UpdateTestResult(TestResult.Fail_Tester_Action);
                                        _VerifyWPIDLo.UpdateTestResult(TestResult.Fail_Tester_Action);
                                        _VerifyWPIDHi.UpdateTestDesc("Tester unable to send the seqence of QImessages i.e, CFG WPID/hi WPID/lo");
                                        _VerifyWPIDLo.UpdateTestDesc("Tester unable to send the seqence of QImessages i.e, CFG WPID/hi WPID/lo");
                                    }

                                    qITest.AddTest(_VerifyWPIDHi, true);
                                    qITest.AddTest(_VerifyWPIDLo, true);

                                    //ADQ - 1157 - Verifying Received Response
                                    QIMsg  WPID_Hi_Resp_Pkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, WPID_HI_Pkt);
                                    // The same result object is used for both responses, so the
                                    // WPID/lo outcome below is recorded only when the WPID/hi
                                    // outcome passed. Timing is mapped only for the WPID/hi response.
                                    if (WPID_Hi_Resp_Pkt != null)
                                    {
                                        // Both responses are searched in the full message list
                                        // rather than only the negotiation phase messages. A
                                        // response of ACK or NAK passes.
                                        if (WPID_Hi_Resp_Pkt.msgType == MsgType.ACK || WPID_Hi_Resp_Pkt.msgType == MsgType.NAK)
                                            _TestWPIDResp.UpdateTestResult(TestResult.PASS);
                                        else
                                            _TestWPIDResp.UpdateTestResult(TestResult.FAIL);
                                        _TestWPIDResp.UpdateTestDesc("Response for WPID/hi packet is " + WPID_Hi_Resp_Pkt.msgType.ToString());
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(_TestWPIDResp, WPID_Hi_Resp_Pkt.GlobalPktIndex, WPID_Hi_Resp_Pkt.dStartTime, WPID_Hi_Resp_Pkt.dStopTime);

                                    }
                                    else
                                    {
                                        _TestWPIDResp.UpdateTestResult(TestResult.Fail_Tester_Action);
                                        _TestWPIDResp.UpdateTestDesc("No response is generated for WPID/hi packet");
                                    }
                                    // For example, an ACK to WPID/hi and a NAK to WPID/lo leave
                                    // PASS with the WPID/lo description. An ACK to WPID/hi with no
                                    // WPID/lo response gives Fail_Tester_Action. A FAIL on WPID/hi
                                    // skips the WPID/lo lookup and keeps the WPID/hi description.
                                    if (_TestWPIDResp.TestResult == TestResult.PASS)
                                    {
                                    QIMsg WPID_Lo_Resp_Pkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, WPID_LO_Pkt);
                                    if (WPID_Lo_Resp_Pkt != null)
                                    {
                                        if (WPID_Lo_Resp_Pkt.msgType == MsgType.ACK || WPID_Lo_Resp_Pkt.msgType == MsgType.NAK)
                                        {
                                            _TestWPIDResp.UpdateTestResult(TestResult.PASS);
                                            _TestWPIDResp.UpdateTestDesc("Response for WPID/lo packet is " + WPID_Lo_Resp_Pkt.msgType.ToString());
                                        }
                                        else
                                        {
                                            _TestWPIDResp.UpdateTestResult(TestResult.FAIL);
                                            _TestWPIDResp.UpdateTestDesc("Response for WPID/lo packet is " + WPID_Lo_Resp_Pkt.msgType.ToString());
                                        }

                                    }
                                    else
                                    {
                                        _TestWPIDResp.UpdateTestResult(TestResult.Fail_Tester_Action);
                                        _TestWPIDResp.UpdateTestDesc("No response is generated for WPID/lo packet");
                                    }
                                    }
                                    // Sub-result 4 is added only on the path where CFG and both
                                    // WPID packets were found.
                                    qITest.AddTest(_TestWPIDResp, true);
                                }
                                else
                                {
                                    // A missing WPID/lo adds only sub-result 3. Sub-result 2 is
                                    // not added here, even though WPID/hi was found.
                                    _VerifyWPIDLo.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                                    _VerifyWPIDLo.UpdateTestResult(TestResult.Fail_Tester_Action);
                                    qITest.AddTest(_VerifyWPIDLo, true);
                                }
                            }
                            else
                            {
                                // A missing WPID/hi adds only sub-result 2, and the WPID/lo lookup
                                // result is not used.
                                _VerifyWPIDHi.UpdateTestDesc("Tester unable to send WPID/hi packet ,Verify the setup and rerun");
                                _VerifyWPIDHi.UpdateTestResult(TestResult.Fail_Tester_Action);
                                qITest.AddTest(_VerifyWPIDHi, true);
                            }
                        }

                        else
                        {
                            // With no CFG packet, the failure is recorded on sub-result 2,
                            // whatever the WPID packets are.
                            _VerifyWPIDHi.UpdateTestDesc("Tester unable to send CFG packet,Verify the setup and rerun");
                            _VerifyWPIDHi.UpdateTestResult(TestResult.Fail_Tester_Action);
                            qITest.AddTest(_VerifyWPIDHi, true);
                        }
                    }
                    else
                    {
                        // The CE result, already added as PASS, is changed to Fail_Tester_Action
                        // when no negotiation phase comes before the power transfer phase.
                        _CEpackets.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packets, Verify the setup and rerun");
                        _CEpackets.UpdateTestResult(TestResult.Fail_Tester_Action);
                        qITest.AddTest(_CEpackets, true);
                    }

                }

                else
                {
                    // A missing power transfer phase gives a plain FAIL, while the other setup
                    // failures in this method use Fail_Tester_Action.
                    _CEpackets.UpdateTestDesc("Tester failed to send atleast 2 CE packets,Verify the setup and rerun");
                    _CEpackets.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(_CEpackets, true);
                }

            }
            catch (Exception ex)
            {
                // Only logs the exception. No result is changed or added, so the outcome is
                // whatever sub-results were added before it was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return Val;
        }

        /// <summary>
        /// Builds the status list for the wait in ExecuteTestcase: WPID_HI numbered 1, WPID_LO
        /// numbered 2 and Renegotiate numbered 3, each with a received text and a not-yet-received
        /// text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listSM_Elements = new List<StatusMessageElement>();
            StatusMessageElement WPID_HI = new StatusMessageElement(MsgType.WPID_HI, false, 1, MsgDecodedEnum.NONE);
            WPID_HI.strReceivedExpData = "Tester sent WPID_HI data packet.";
            WPID_HI.strNotreceivedExpData = "Tester yet to send WPID_HI data packet, please adjust the coil!";
            listSM_Elements.Add(WPID_HI);

            StatusMessageElement WPID_LO = new StatusMessageElement(MsgType.WPID_LO, false, 2, MsgDecodedEnum.NONE);
            WPID_LO.strReceivedExpData = "Tester sent WPID_LO data packet.";
            WPID_LO.strNotreceivedExpData = "Tester yet to send WPID_LO data packet, please adjust the coil!";
            listSM_Elements.Add(WPID_LO);

            StatusMessageElement commstatus = new StatusMessageElement(MsgType.Renegotiate, false, 3, MsgDecodedEnum.NONE);
            commstatus.strReceivedExpData = "Tester established communication with BSUT.";
            commstatus.strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!";
            listSM_Elements.Add(commstatus);

            // The 3 passed here equals the number of elements in the list.
            StatusMessage StatusMsg = new StatusMessage(listSM_Elements, 3);
            return StatusMsg;
        }

    }
}
