/*
 * Runs one Qi tester scenario and then checks that a WPID/lo packet comes directly after the
 * configuration packet, that it carries the expected value, and that it gets a response.
 * ExecuteTestcase starts the tester service and starts the run with an expected byte list. It then
 * waits on the status messages from AddStatusMsgs and stores the capture as one
 * QIvalidationhelper. ValidateTest uses the first helper to find the power transfer, negotiation
 * and identification phases in turn, then checks the packet after CFG and its response, adding
 * numbered sub-results. ExecuteTestcase must run before ValidateTest, because an empty helper list
 * is reported as Fail_Tester_Action.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_002 : iTestCase
    {
        /// <summary>
        /// The caller must set this before ExecuteTestcase, because TestId and TestResultObject are
        /// read from it without any check.
        /// </summary>
        public TestCaseDetails testCase
        { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds one helper per captured run, and ValidateTest uses only the first.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Creates the helper list up front, so ValidateTest can test Count even when
        /// ExecuteTestcase captured nothing.
        /// </summary>
        public TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
           

        }


        /// <summary>
        /// Returns false on every path. Stop_Service runs whether or not the test is selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool Val = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected test captures nothing, which leaves the helper list empty for
            // ValidateTest.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                #region TD_8_3_13_TEST_PTX_CPX_NEG_S04_MN_005


                List<Byte> ExpRespExtPwrMsg = new List<byte>();
                // The decoded enum bytes replace the empty list made above, and five more bytes
                // are appended to form the expected response handed to StartTestCase_V_1_3.
                ExpRespExtPwrMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_002);
                ExpRespExtPwrMsg.Add(52);
                ExpRespExtPwrMsg.Add(230);
                ExpRespExtPwrMsg.Add(49);
                ExpRespExtPwrMsg.Add(148);
                ExpRespExtPwrMsg.Add(15);

                // The TPP_Low coil set here matches the coil type stored with the captured
                // messages below.
                ObjComm.StartTestCase_V_1_3(13, CoilType.Ctype_TPP_Low, SectionID.AF_QI_2_flash_section_MN, false, true, ExpRespExtPwrMsg, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.WaitForstart, CoilType.Ctype_TEST_COIL, true, true);
                // The board is reset on TPP_Low after the wait-for-start on the test coil; both
                // steps finish before messages are awaited.
                ObjComm.Pol_UserInteractions(TestAction.ResetBoard, CoilType.Ctype_TPP_Low, true, true);

                // Blocks on the status messages from AddStatusMsgs using 10, 180 and
                // ObjComm.iFWmsupdateCount. The captured messages are taken only after this wait
                // returns.
                ObjComm.waitforvalidMsgs(10, Convert.ToInt32(180), ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest_1, CoilType.Ctype_TPP_Low));
                #endregion

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return Val;
        }


        /// <summary>
        /// If a run was captured, validates only the first helper and then applies the result
        /// object's own TestResult again once the sub-results are added. Otherwise the whole test
        /// is set to Fail_Tester_Action with a rerun message.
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
        /// Adds up to three numbered sub-results to qITest: 1 for the CE packets, 2 for WPID/lo and
        /// 3 for the response to it.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Val = false;

            try
            {

                QITestResult _CEpackets = new QITestResult("TD_8_3_13 : Verify Power Transfer Phase", 1);
                QITestResult _VerifyWPID = new QITestResult("TD_8_3_13 : Verify WPID/lo packet", 2);
                QITestResult _TestWPIDResp = new QITestResult("TD_8_3_13 : Response of WPID/lo packet", 3);

                // Looks for a power transfer phase, called with 0 and 2. A null result leads to
                // the FAIL branch at the end.
                QIPhaseControl PTStart_CE_2Pkts = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 2);

                if (PTStart_CE_2Pkts != null)
                {

                    _CEpackets.UpdateTestResult(TestResult.PASS);
                    _CEpackets.UpdateTestDesc("Tester sent 2 CE packets");
                    qITest.AddTest(_CEpackets, true);
                    // The negotiation phase must come before the power transfer phase, and the
                    // identification phase before the negotiation phase, because each search runs
                    // backwards from the later phase's index.
                    QIPhaseControl NPStart = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.NP, PTStart_CE_2Pkts.index);
                    if (NPStart != null)
                    {
                        QIPhaseControl IDStart = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, NPStart.index);

                        // CFG is taken only from the identification phase.
                        QIMsg CFGPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IDStart, MsgType.Configuration);
                        QIMsg WPID_Msg = null;
                        if (CFGPkt != null)
                        {
                            // The message right after CFG is taken from the full message list, so
                            // a different packet between them sends control to the else branch
                            // below.
                            QIMsg WPID_LO_Pkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFGPkt, true, MsgDecodedEnum.NONE);
                            if (WPID_LO_Pkt != null && WPID_LO_Pkt.msgType == MsgType.WPID_LO)
                            {
                                // This reads the WbyWPID_hi element even on the WPID/lo packet. If
                                // that element is missing, the exception is caught below and a
                                // failure result is added.
                                QIMsgElement wpidElement = ObjComm.objhelper.GetQIdecodedElement(WPID_LO_Pkt.iMsgElements, MsgDecodedEnum.WbyWPID_hi);
                                // Only an exact match with 3466801 sets WPID_Msg, and a set
                                // WPID_Msg is what lets the response check below run.
                                if (wpidElement.DecodedVal == 3466801)
                                {
                                    WPID_Msg = WPID_LO_Pkt;
                                    _VerifyWPID.UpdateTestDesc("Tester sent WPID/lo data packet at " + StaticHelpers.FormatTime(WPID_Msg.dStartTime, Units.MilliSecond));
                                    // VerifyWPIDPacket gets 3466801 and 37903 and records its
                                    // checks into sub-result 2. Unlike the response result, this
                                    // sub-result gets no index or timing mapping here.
                                    ObjComm.objhelper.VerifyWPIDPacket(_VerifyWPID, WPID_Msg, 3466801, 37903);
                                    _VerifyWPID.UpdateTestDesc("WPID/lo is sent next immediate to CFG/ep packet");
                                }
                                else
                                {
                                    _VerifyWPID.UpdateTestResult(TestResult.Fail_Tester_Action);
                                    // In this case WPID_Msg stays null, so the else branch below
                                    // also runs and sets its own description and result on the
                                    // same sub-result.
                                    _VerifyWPID.UpdateTestDesc("WPID is not sent next immediate to FOD packet");
                                }

                                if (WPID_Msg != null)
                                {
                                    // The response is searched only among the negotiation phase
                                    // messages.
                                    QIMsg  WPID_Resp_Pkt = ObjComm.objhelper.GetQImessageResponse(NPStart.qIMsgs, WPID_Msg);
                                    if (WPID_Resp_Pkt != null)
                                    {
                                        // ACK or NAK passes. Any other type is FAIL, and a missing
                                        // response is Fail_Tester_Action.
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
                                // Sub-results 2 and 3 are both added whenever the packet after CFG
                                // is WPID/lo. If the value check failed, result 3 is added without
                                // any update of its own.
                                qITest.AddTest(_VerifyWPID, true);
                                qITest.AddTest(_TestWPIDResp, true);
                            }
                            else
                            {
                                _VerifyWPID.UpdateTestResult(TestResult.Fail_Tester_Action);
                                // A null WPID_LO_Pkt reaches this branch too, and is reported as
                                // no packet sent.
                                if (WPID_LO_Pkt != null)
                                    _VerifyWPID.UpdateTestDesc("Tester sent " + WPID_LO_Pkt.msgType.ToString() + " as next immediate to FOD packet");
                                else
                                    _VerifyWPID.UpdateTestDesc("Tester did not send any packet next immediate to CFG packet");
                                qITest.AddTest(_VerifyWPID, true);
                            }

                        }
                        else
                        {
                            // With no CFG packet, sub-result 2 is the only one added after the CE
                            // result.
                            _VerifyWPID.UpdateTestDesc("Tester unable to send CFG packet,Verify the setup and rerun");
                            _VerifyWPID.UpdateTestResult(TestResult.Fail_Tester_Action);
                            qITest.AddTest(_VerifyWPID, true);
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
                    // A missing power transfer phase is a plain FAIL, while the other setup
                    // failures in this method use Fail_Tester_Action.
                    _CEpackets.UpdateTestDesc("Tester failed to send atleast 2 CE packets,Verify the setup and rerun");
                    _CEpackets.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(_CEpackets, true);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test case enum. The overall result is not changed
                // here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                // Adds a new FAIL sub-result numbered 2 with the WPID/lo check's name, alongside
                // any sub-results added before the exception.
                QITestResult _ValidationError = new QITestResult("TD_8_3_13 : Verify WPID/lo packet", 2);
                _ValidationError.UpdateTestResult(TestResult.FAIL);
                _ValidationError.UpdateTestDesc("Validation could not be completed, Verify the setup and rerun");
                qITest.AddTest(_ValidationError, true);
            }
            return Val;
        }

        /// <summary>
        /// Builds the status list for the wait in ExecuteTestcase: a WPID_LO element numbered 1 and
        /// a Renegotiate element numbered 2, each with a received text and a not-yet-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listSM_Elements = new List<StatusMessageElement>();

            StatusMessageElement WPID_LO = new StatusMessageElement(MsgType.WPID_LO, false, 1, MsgDecodedEnum.NONE);
            WPID_LO.strReceivedExpData = "Tester sent WPID_LO data packet.";
            WPID_LO.strNotreceivedExpData = "Tester yet to send WPID_LO data packet, please adjust the coil!";
            listSM_Elements.Add(WPID_LO);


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
