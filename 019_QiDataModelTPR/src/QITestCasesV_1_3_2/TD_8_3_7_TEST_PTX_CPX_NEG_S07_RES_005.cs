/*
 * Runs test 7 in the negative section on coil L06 with a device VRect payload, then checks the
 * specific request the tester sent during negotiation. ExecuteTestcase starts the service. Only
 * for a selected test does it send the payload, prompt placement and adjustment, wait for the Y5
 * status entry from AddStatusMsgs, and store the capture. ValidateTest, called afterwards, uses
 * the first stored capture. It finds the negotiation phase, locates the SRQ/rpr packet, takes the
 * next packet as SRQ/fsk when its submode decodes to 3, and grades the response to it.
 */
using System.Collections.Generic;
using System;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_7_TEST_PTX_CPX_NEG_S07_RES_005 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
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

        public TD_8_3_7_TEST_PTX_CPX_NEG_S07_RES_005()
        {
            // The tester link comes from the factory call, and ValidateTest's objhelper lookups
            // use this same object unless ObjComm is reassigned.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnTestResult = false;

            // The service start here and the stop at the end run whether or not the test is
            // selected. An unselected test leaves the helper list empty.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalTestParameters = new List<byte>();
                // 1006 mV
                AdditionalTestParameters = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DeviceVRect_mv);
                AdditionalTestParameters.Add(0x03);
                AdditionalTestParameters.Add(0xF8);
                // Starts test 7 in the NEGATIVE section on coil L06, carrying the payload built
                // above.
                ObjComm.StartTestCase_V_1_3(7, CoilType.L06, SectionID.NEGATIVE, false, true, AdditionalTestParameters);
                ObjComm.Pol_UserInteractions(TestAction.PlacedOnCoil, CoilType.L01, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.L06, true, true, false);
                // Waits, using these limits and the framework update count, for the single status
                // entry from AddStatusMsgs. The messages read afterwards are what gets validated.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper per selected run, tagged Default and L06; ValidateTest reads it as
                // index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.L06));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return blnTestResult;
        }

        public bool ValidateTest()
        {
            bool blnTestResult = false;
            // Only the first helper is validated; any further entries are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                blnTestResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when nothing was stored, for example when the test was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.Unable_To_Test);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnTestResult;
        }

        /// <summary>
        /// The checks run as a nested chain: negotiation phase, then the SRQ/rpr anchor packet,
        /// then the packet right after it, then its submode, then the response. A missing step
        /// records Unable_To_Test on the current sub-result and stops the chain. The response
        /// sub-result is added whenever the anchor was found.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnTestResult = false;
            try
            {
                //implementation of code for the current Testcase starts here

                QITestResult QiPhaseResult = new QITestResult("TD_8_3_7 : Verify Negotiation Phase", 1);
                QITestResult verifyMessages = new QITestResult("TD_8_3_7 : Verify SRQ packet", 2);
                QITestResult verifyResponseMessage = new QITestResult("TD_8_3_7 : Verify the Response of SRQ packet", 3);

                //to verify whether the BUT could enter into negotiation phase
                QIPhaseControl NegotiationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.mEXTENDED_Y5, 0, MsgDecodedEnum.Request_Byte, false);
                // The negotiation phase is looked up by mEXTENDED_Y5 with arguments 0 and
                // Request_Byte. If none is found, only the phase result is recorded and nothing
                // else is checked.
                if (NegotiationPhase != null)
                {   //critical test point 

                    QiPhaseResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QiPhaseResult, true);

                    //2. Critical/Mandatory test point
                    QIMsg LastQImsg = null;

                    QIMsg SRQ_fsk = null;

                    //to determine whether BUT sent expected packet
                    LastQImsg = ObjComm.objhelper.GetExpectedLastQIMessage(NegotiationPhase.qIMsgs, MsgType.mEXTENDED_Y5, MsgDecodedEnum.SubModeByte_3_2_1, 2);

                    // LastQImsg is the last mEXTENDED_Y5 in the negotiation phase, selected by
                    // SubModeByte_3_2_1 with argument 2. It serves as the anchor that the
                    // descriptions call SRQ/rpr.
                    if (LastQImsg != null)
                    {
                        // Takes the packet immediately after the anchor within the negotiation
                        // phase. It only qualifies if it is also an mEXTENDED_Y5.
                        QIMsg SpecificRequestMsg = ObjComm.objhelper.GetImmediateQImsg(NegotiationPhase.qIMsgs, LastQImsg, true, MsgDecodedEnum.SubModeByte_3_2_1);

                        if (SpecificRequestMsg != null && SpecificRequestMsg.msgType == MsgType.mEXTENDED_Y5)
                        {

                            //1. to verify submode byte = 3

                            QIMsgElement submode = ObjComm.objhelper.GetQIdecodedElement(SpecificRequestMsg.iMsgElements, MsgDecodedEnum.SubModeByte_3_2_1);

                            // Only submode 3 is taken as SRQ/fsk. For example, a following Y5 with
                            // submode 1 leaves SRQ_fsk null, which later makes the response result
                            // Unable_To_Test.
                            if (submode.DecodedVal == 3)
                            {
                                SRQ_fsk = SpecificRequestMsg;

                                // VerifySpecificRequest checks the packet with the values 3 and 31
                                // on verifyMessages, before PASS and the descriptions are written.
                                ObjComm.objhelper.VerifySpecificRequest(verifyMessages, SRQ_fsk, 3, 31);
                                
                                verifyMessages.UpdateTestResult(TestResult.PASS);
                                verifyMessages.UpdateTestDesc("Tester sent SRQ/fsk data packet at " + StaticHelpers.FormatTime(SRQ_fsk.dStartTime, Units.mS));
                                verifyMessages.UpdateTestDesc("SRQ/fsk is sent next immediate to SRQ/rpr packet");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(verifyMessages, SRQ_fsk.GlobalPktIndex, SRQ_fsk.dStartTime, SRQ_fsk.dStartTime);
                            }
                            else
                            {
                                verifyMessages.UpdateTestResult(TestResult.Unable_To_Test);
                                verifyMessages.UpdateTestDesc("SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            verifyMessages.UpdateTestResult(TestResult.Unable_To_Test);
                            verifyMessages.UpdateTestDesc("SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                        }
                        // verifyMessages is added once here, covering the success branch and both
                        // not-found branches.
                        qITest.AddTest(verifyMessages, true);

                        // The response check runs only when a qualifying SRQ/fsk was found.
                        if (SRQ_fsk != null)
                        {
                            //to verify the response msg for SRQ/fsk packet
                            QIMsg responseGP = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQ_fsk, MsgDecodedEnum.PacketType_MsgID);

                            if (responseGP != null)
                            {
                                // sNACK_RPR is PASS; sEOT, sCMD_RPR and sACK_RPR are FAIL. For any
                                // other response type no result is set here, though the
                                // description and packet timing are still recorded.
                                if (responseGP.msgType == MsgType.sNACK_RPR) verifyResponseMessage.UpdateTestResult(TestResult.PASS);
                                else if (responseGP.msgType == MsgType.sEOT || responseGP.msgType == MsgType.sCMD_RPR || responseGP.msgType == MsgType.sACK_RPR)
                                    verifyResponseMessage.UpdateTestResult(TestResult.FAIL);

                                verifyResponseMessage.UpdateTestDesc("Response for SRQ/fsk packet is " + responseGP.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(verifyResponseMessage, responseGP.GlobalPktIndex, responseGP.dStartTime, responseGP.dStartTime);
                            }
                            else
                            {
                                verifyResponseMessage.UpdateTestResult(TestResult.Unable_To_Test);
                                verifyResponseMessage.UpdateTestDesc("No response was generated for SRQ/fsk packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            verifyResponseMessage.UpdateTestDesc("Tester unable to send SRQ/fsk packet ,Verify the setup and rerun");
                            verifyResponseMessage.UpdateTestResult(TestResult.Unable_To_Test);
                        }
                        qITest.AddTest(verifyResponseMessage, true);
                    }
                    else
                    {
                        // Without an anchor, only verifyMessages is added, and the response result
                        // never reaches qITest.
                        verifyMessages.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        verifyMessages.UpdateTestResult(TestResult.Unable_To_Test);
                        qITest.AddTest(verifyMessages, true);
                    }
                }
                else
                {
                    QiPhaseResult.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet,Verify the setup and rerun");
                    QiPhaseResult.UpdateTestResult(TestResult.Unable_To_Test);
                    qITest.AddTest(QiPhaseResult, true);
                }
                //implementation of code for the current Testcase ends here
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test case name and not rethrown. Sub-results
                // added before it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return blnTestResult;
        }
        /// <summary>
        /// Watches for a single entry, mEXTENDED_Y5 decoded on Request_Type, and the wait needs
        /// only that one message.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsglist = new List<StatusMessageElement>();

            StatusMessageElement StaMsg = new StatusMessageElement(MsgType.mEXTENDED_Y5, false, 1, MsgDecodedEnum.Request_Type, null);
            StaMsg.strReceivedExpData = "Tester sent SRQ/FSK data packet.";
            StaMsg.strNotreceivedExpData = "Tester yet to send SRQ/FSK data packet, please adjust the coil!";
            statusMsglist.Add(StaMsg);

            StatusMessage program = new StatusMessage(statusMsglist, 1); //1 = required unique msgs
            return program;
        }
    }
}
