/*
 * Drives one negative-section tester run and then grades the packets it captured. ExecuteTestcase
 * starts the tester service. Only for a selected test does it build a parameter payload, start
 * test 14 on coil L06, guide the operator through placing and adjusting the device, wait for the
 * messages listed by AddStatusMsgs, and store the capture as one QIvalidationhelper. ValidateTest
 * must run afterwards. It reads the first stored helper and runs a chain of phase and packet
 * lookups, adding up to four sub-results (control error, WPID/hi, WPID/lo, responses) to the
 * test's result object. A lookup that finds nothing ends the chain and records why.
 */
using System.Collections.Generic;
using System;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase. The three properties expose the test details, the tester link and the
    /// capture list, and both ExecuteTestcase and ValidateTest reach that shared state through
    /// them.
    /// </summary>
    class TD_8_3_14_TEST_PTX_CPX_NEG_S07_WID_004 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase, which adds one helper per selected run. ValidateTest only
        /// reads element 0, and an empty list is what makes it report Unable_To_Test.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_14_TEST_PTX_CPX_NEG_S07_WID_004()
        {
            // The tester link comes from the factory call instead of a new instance.
            // ExecuteTestcase and the objhelper lookups in ValidateTest use this same object
            // unless the ObjComm property is reassigned.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnTestResult = false;

            // The service is started here and stopped at the end whether or not the test is
            // selected. An unselected test leaves the helper list empty.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalTestParameters = new List<byte>();
                // EnumDecodeV_1_3 returns the leading bytes for the WPID_TxParameters entry, and
                // that list replaces the empty one created above. The bytes below are appended
                // after them in this exact order, so inserting or reordering one shifts every
                // later field.
                AdditionalTestParameters = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.WPID_TxParameters);

                //1165 Dev-Vrect
                AdditionalTestParameters.Add(0x05);
                AdditionalTestParameters.Add(0x34);

                //Tx-Vrect 6.2 V
                AdditionalTestParameters.Add(0xE6);

                //Iin 498 mA
                AdditionalTestParameters.Add(0x31);
                AdditionalTestParameters.Add(0x94);

                //Frequency 99.9 kHz
                AdditionalTestParameters.Add(0x0F);
                AdditionalTestParameters.Add(0x54);

                //Tx-Temp 71.3 deg C
                AdditionalTestParameters.Add(0x05);
                AdditionalTestParameters.Add(0x7E);

                //Typeof Tx coil
                AdditionalTestParameters.Add(0xB2);
                AdditionalTestParameters.Add(0x91);
                AdditionalTestParameters.Add(0x39);

                //Rx-Temp 60.2 deg C
                AdditionalTestParameters.Add(0xF2);

                // Starts test 14 in the NEGATIVE section on coil L06 with the assembled payload.
                // The trailing flag and count arguments are passed through as given.
                ObjComm.StartTestCase_V_1_3(14, CoilType.L06, SectionID.NEGATIVE, false, true, AdditionalTestParameters, true, 2);
                // The operator is asked first to place the device on L01 and then to adjust it on
                // L06. Both prompts come after the test has been started.
                ObjComm.Pol_UserInteractions(TestAction.PlacedOnCoil, CoilType.L01, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.L06, true, true, false);
                // Waits for the status messages built by AddStatusMsgs, using the limits given
                // here and the framework update count. The messages read on the next line are what
                // ValidateTest will grade.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are wrapped into a single helper tagged with the Default
                // subtest and coil L06. This is the entry ValidateTest reads as index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.L06));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // This method never sets the return value. The outcome is decided later by
            // ValidateTest from the stored helper.
            return blnTestResult;
        }

        public bool ValidateTest()
        {
            bool blnTestResult = false;
            // Only the first helper is validated; any further entries are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                blnTestResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results have been added, the overall result is passed back through
                // UpdateTestResult with its own current value.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when no helper was stored, for example when the test was not selected at
                // execution time.
                testCase.TestResultObject.UpdateTestResult(TestResult.Unable_To_Test);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
           
            return blnTestResult;
        }

        /// <summary>
        /// The checks run as a nested chain. First it finds the control-error phase, then the
        /// negotiation phase before it, then CFG in the ping phase before that. Next come WPID/hi
        /// and WPID/lo in the negotiation phase, their order in the full message list, and finally
        /// the responses to both WPID packets. The first missing item ends the chain with one
        /// explanatory sub-result, and later sub-results are never added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnTestResult = false;
            try
            {
                //implementation of code for the current Testcase starts here

                QITestResult QiPhaseResult = new QITestResult("TD_8_3_14 : Verify Second Control error packet", 1);
                QITestResult verifyCFGpacketWPIDhi = new QITestResult("TD_8_3_14 : Verify WPID/hi packet", 2);
                QITestResult verifyCFGpacketWPIDlo = new QITestResult("TD_8_3_14 : Verify WPID/lo packet", 3);
                QITestResult verifyResponseMessages = new QITestResult("TD_8_3_14 : Verify Response of WPID packets", 4);

                //to verify whether the BUT sent atleast 2 Control Error packets
                QIPhaseControl ControlErrorPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Control, 0, 2, MsgType.mNONE);
                // A missing control-error phase is recorded as FAIL. Every later missing item is
                // recorded as Unable_To_Test instead.
                if (ControlErrorPhase != null)
                {
                    QiPhaseResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QiPhaseResult, true);

                    // The negotiation phase is searched backwards from the control-error phase's
                    // index, so only a negotiation phase that comes before it counts.
                    QIPhaseControl NegotiationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, ControlErrorPhase.index);
                    if (NegotiationPhase != null)
                    {

                        /* Verify full 4-packet sequence mandated at the beginning of the Negotiation Phase (prior to the Calibration Phase) */

                        /* expected sequence CFG,WPID_hi,WPID_lo */

                        QIPhaseControl PingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, NegotiationPhase.index);

                        /*1. CFG */
                        QIMsg CFG_Msg = ObjComm.objhelper.GetExpectedPacketfromPhase(PingPhase, MsgType.mCFG);

                        /*2. WPID/hi  ---- (1) */
                        QIMsg WPID_hi_Msg = ObjComm.objhelper.GetExpectedPacketfromPhase(NegotiationPhase, MsgType.mEXTENDED_Y1);

                        /*3. WPID/lo  ---- (2) */
                        QIMsg WPID_lo_Msg = ObjComm.objhelper.GetExpectedPacketfromPhase(NegotiationPhase, MsgType.mEXTENDED_Y2);

                        // CFG is taken from the ping phase that precedes the negotiation phase,
                        // while both WPID packets come from the negotiation phase itself. The null
                        // checks run in the order CFG, hi, lo.
                        if (CFG_Msg != null)
                        {
                            if (WPID_hi_Msg != null)
                            {
                                if (WPID_lo_Msg != null)
                                {
                                    List<MsgType> verificationmssgs = new List<MsgType>();

                                    // Searches the complete captured message list, starting at
                                    // position 0, for mCFG, mEXTENDED_Y2 and mEXTENDED_Y1 in that
                                    // order. The out list filled here decides the branch below.
                                    List<QIMsg> QImsg = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, new List<MsgType>() { MsgType.mCFG, MsgType.mEXTENDED_Y2, MsgType.mEXTENDED_Y1 }, out verificationmssgs, 0, true);

                                    // When the out list is empty, both WPID results are first
                                    // marked PASS. VerifyWPIDPacket then checks each packet
                                    // against its own pair of expected values, writing into that
                                    // same result object.
                                    if (verificationmssgs.Count == 0)
                                    {
                                        verifyCFGpacketWPIDhi.UpdateTestResult(TestResult.PASS);
                                        verifyCFGpacketWPIDlo.UpdateTestResult(TestResult.PASS);

                                        ObjComm.objhelper.VerifyWPIDPacket(verifyCFGpacketWPIDhi, WPID_hi_Msg, 8303249, 0x39F2);

                                        ObjComm.objhelper.VerifyWPIDPacket(verifyCFGpacketWPIDlo, WPID_lo_Msg, 3466801, 0x940F);
                                        
                                    }
                                    else
                                    {
                                        // If any entry is left in the out list, both WPID results
                                        // become Unable_To_Test with the same description. The
                                        // response checks below still run.
                                        verifyCFGpacketWPIDhi.UpdateTestResult(TestResult.Unable_To_Test);
                                        verifyCFGpacketWPIDlo.UpdateTestResult(TestResult.Unable_To_Test);
                                        verifyCFGpacketWPIDhi.UpdateTestDesc("Tester unable to send the seqence of QImessages i.e, CFG WPID/lo WPID/hi");
                                        verifyCFGpacketWPIDlo.UpdateTestDesc("Tester unable to send the seqence of QImessages i.e, CFG WPID/lo WPID/hi");
                                    }
                                    // Both WPID results are added whichever branch was taken
                                    // above.
                                    qITest.AddTest(verifyCFGpacketWPIDhi, true);
                                    qITest.AddTest(verifyCFGpacketWPIDlo, true);

                                    //Response for WPID_HI packet  (let the BUT respond to all 3 packets(CFG packet)

                                    QIMsg responseMsgOfWPID_hi = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, WPID_hi_Msg, MsgDecodedEnum.PacketType_MsgID);

                                    // The response is searched for in the complete message list,
                                    // not only the negotiation phase, and is matched on packet
                                    // type and message ID.
                                    if (responseMsgOfWPID_hi != null)
                                    {
                                        // Both sCMD_RPR and sNACK_RPR are accepted; any other
                                        // response type is FAIL.
                                        if (responseMsgOfWPID_hi.msgType== MsgType.sCMD_RPR || responseMsgOfWPID_hi.msgType == MsgType.sNACK_RPR)
                                            verifyResponseMessages.UpdateTestResult(TestResult.PASS);
                                        else
                                            verifyResponseMessages.UpdateTestResult(TestResult.FAIL);

                                        verifyResponseMessages.UpdateTestDesc("Response for WPID/hi packet is " + responseMsgOfWPID_hi.msgType.ToString());
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyResponseMessages, responseMsgOfWPID_hi.GlobalPktIndex , responseMsgOfWPID_hi.dStartTime, responseMsgOfWPID_hi.dStopTime);
                                    }
                                    else
                                    {
                                        verifyResponseMessages.UpdateTestResult(TestResult.Unable_To_Test);
                                        verifyResponseMessages.UpdateTestDesc("No response is generated for WPID/hi packet");
                                    }

                                    //let us verify response of WPID/lo packet
                                    QIMsg responseMsgOfWPID_lo = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs,WPID_lo_Msg, MsgDecodedEnum.PacketType_MsgID);

                                    // The WPID/lo response writes into the same
                                    // verifyResponseMessages object as the WPID/hi response, so
                                    // its result and description are applied after the hi ones.
                                    // That object is added to qITest only once, after both checks.
                                    if (responseMsgOfWPID_lo != null)
                                    {
                                        if (responseMsgOfWPID_lo.msgType == MsgType.sCMD_RPR || responseMsgOfWPID_lo.msgType == MsgType.sNACK_RPR)
                                            verifyResponseMessages.UpdateTestResult(TestResult.PASS);
                                        else
                                            verifyResponseMessages.UpdateTestResult(TestResult.FAIL);

                                        verifyResponseMessages.UpdateTestDesc("Response for WPID/lo packet is " + responseMsgOfWPID_lo.msgType.ToString());
                                    }
                                    else
                                    {
                                        verifyResponseMessages.UpdateTestResult(TestResult.Unable_To_Test);
                                        verifyResponseMessages.UpdateTestDesc("No response is generated for WPID/lo packet");
                                    }

                                    qITest.AddTest(verifyResponseMessages, true);
                                }
                                else
                                {
                                    // When WPID/lo is missing, only the lo result is added and
                                    // both response checks are skipped.
                                    verifyCFGpacketWPIDlo.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                                    verifyCFGpacketWPIDlo.UpdateTestResult(TestResult.Unable_To_Test);
                                    qITest.AddTest(verifyCFGpacketWPIDlo, true);
                                }
                            }
                            else
                            {
                                // When WPID/hi is missing, the failure is reported on the hi
                                // result only, and neither WPID/lo nor the responses are examined.
                                verifyCFGpacketWPIDhi.UpdateTestDesc("Tester unable to send WPID/hi packet ,Verify the setup and rerun");
                                verifyCFGpacketWPIDhi.UpdateTestResult(TestResult.Unable_To_Test);
                                qITest.AddTest(verifyCFGpacketWPIDhi, true);
                            }
                        }
                        else
                        {
                            // A missing CFG is reported under the WPID/hi result, as there is no
                            // separate CFG result object.
                            verifyCFGpacketWPIDhi.UpdateTestDesc("Tester unable to send CFG packet,Verify the setup and rerun");
                            verifyCFGpacketWPIDhi.UpdateTestResult(TestResult.Unable_To_Test);
                            qITest.AddTest(verifyCFGpacketWPIDhi, true);
                        }
                    }
                    else
                    {
                        QiPhaseResult.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packets, Verify the setup and rerun");
                        QiPhaseResult.UpdateTestResult(TestResult.Unable_To_Test);
                        qITest.AddTest(QiPhaseResult, true);
                    }
                }
                else
                {
                    QiPhaseResult.UpdateTestDesc("Tester failed to send atleast 2 CE packets,Verify the setup and rerun");
                    QiPhaseResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(QiPhaseResult, true);
                }
                //implementation of code for the current Testcase ends here
            }
            catch (Exception ex)
            {
                // Any exception inside the chain is logged with the test case name and not
                // rethrown. Sub-results added before it stay in qITest, and the method returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return blnTestResult;
        }
        /// <summary>
        /// Builds the watch list for waitforvalidMsgs: mEXTENDED_Y2 (WPID_LO) as entry 1,
        /// mEXTENDED_Y1 (WPID_HI) as entry 2 and mCTL as entry 3. Each entry uses PacketType_MsgID
        /// as its decode field and carries the operator text for while it is missing and for once
        /// it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsglist = new List<StatusMessageElement>();

            StatusMessageElement StaMsg = new StatusMessageElement(MsgType.mEXTENDED_Y2, false, 1, MsgDecodedEnum.PacketType_MsgID, null);
            StaMsg.strReceivedExpData = "Tester sent WPID_LO data packet.";
            StaMsg.strNotreceivedExpData = "Tester yet to send WPID_LO data packet, please adjust the coil!";
            statusMsglist.Add(StaMsg);
            StatusMessageElement StaMsg2 = new StatusMessageElement(MsgType.mEXTENDED_Y1, false, 2, MsgDecodedEnum.PacketType_MsgID, null);
            StaMsg2.strReceivedExpData = "Tester sent WPID_HI data packet.";
            StaMsg2.strNotreceivedExpData = "Tester yet to send WPID_HI data packet, please adjust the coil!";
            statusMsglist.Add(StaMsg2);
            StatusMessageElement StaMsg3 = new StatusMessageElement(MsgType.mCTL, false, 3, MsgDecodedEnum.PacketType_MsgID, null);
            StaMsg3.strReceivedExpData = "Tester established communication with BSUT.";
            StaMsg3.strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!";
            statusMsglist.Add(StaMsg3);

            StatusMessage program = new StatusMessage(statusMsglist, 3); //3 = required unique msgs
            return program;
        }
    }
   
}
