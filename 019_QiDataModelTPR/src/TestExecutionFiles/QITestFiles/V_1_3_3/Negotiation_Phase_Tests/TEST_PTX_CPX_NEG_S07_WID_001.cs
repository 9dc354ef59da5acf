/*
 * Runs and checks a negotiation test. Right after its configuration packet, the tester sends a
 * WPID/hi packet carrying a fixed payload, and the BSUT must answer it with a negotiation response
 * or a CE packet. ExecuteTestcase builds the send sequence from an enum-decoded opcode list plus
 * five appended bytes, passes it to the tester, and then captures the message log. ValidateSubTest
 * works backwards from the power transfer calibration phase to the negotiation phase and then to
 * the init phase. It finds the configuration packet there and checks that the very next message is
 * the expected WPID/hi. The response is then looked up among the negotiation phase's messages.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_WID_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // Started before and stopped after the selection check, so the service session always
            // brackets the method.
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 223);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                //Command to start the test case
                List<byte> sendFrmOpCode = new List<byte>();
                // The decoded opcode list replaces the empty list created above; the five bytes
                // below are appended after it in this order.
                sendFrmOpCode = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CX_NEG_WPID_HI_bi_illegal_reserved);
                sendFrmOpCode.Add(0x5E);
                sendFrmOpCode.Add(0xF8);
                sendFrmOpCode.Add(0x3A);
                sendFrmOpCode.Add(0x59);
                sendFrmOpCode.Add(0xB2);
                // The custom byte sequence and the two extra flags are passed along when the case
                // is started.
                ObjComm.StartTestCase_V_1_3(
                    (int)QITestcases_V_1_3_3.TPTX_CPX_NEG_S07_WID_001, CoilType.GOLD_RECTANGULAR,
                        SectionID.WPT_1_3_3_Base_Negotiation, false, true, sendFrmOpCode);
                ObjComm.Pol_UserInteractions(TestAction.ONLY_START_TEST, CoilType.GOLD_CIRCLE);
                ObjComm.Pol_UserInteractions(TestAction.ONLY_WAIT_TO_DETECT, CoilType.GOLD_RECTANGULAR);
                // Waits for the WPID_HI and SIG_DC status elements or the end of the wait, then
                // stores the captured log.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.GOLD_RECTANGULAR));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return status;
        }

        public override bool ValidateTest()
        {
            bool isValidated = false;

            if (this.qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated; its accumulated result is re-applied
                // afterwards.
                isValidated = ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture at all makes the whole case NotTested.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return isValidated;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool subTestValidated = false;

            try
            {
                QITestResult qITestResult1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITestResult2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/hi packet", 2);
                QITestResult qITestResult3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Response of WPID/hi packet", 3);
                //Verify expected phase is available
                QIPhaseControl qIPhaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_TPT_POWERTRANS_PHASE_CALIBRATION_WPID, 0, 2);
                if (qIPhaseControl1 != null)//Power transfer phase of Power transfer phase
                {
                    qITestResult1.UpdateTestResult(TestResult.PASS);
                    qITestResult1.UpdateTestDesc("Tester sent 2 CE packets");
                    qITest.AddTest(qITestResult1, true);
                    // Each GetPreviousQIPhase call searches back from the index of the phase found
                    // before it, first for the negotiation phase and then for the init phase.
                    QIPhaseControl qIPhaseControl2 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_TPT_NEG_PHASE_QUAL_INIT_PING, qIPhaseControl1.index);//Negotiation phase
                    if (qIPhaseControl2 != null)
                    {
                        QIPhaseControl qIPhaseControl3 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_TPT_NEG_PHASE_QUAL_INIT_NO, qIPhaseControl2.index);//Init phase
                        // The CFG packet is looked up in the init phase; the WPID/hi must follow
                        // it directly.
                        QIMsg qImsgCFG = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl3, MsgType.Configuration, 1);
                        QIMsg qimsgWPID_HI = null;
                        if (qImsgCFG != null)
                        {
                            // Takes the message right after CFG in the whole captured log, not
                            // just within one phase, so any packet in between makes this check
                            // fail.
                            QIMsg qImsgNiPkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, qImsgCFG, true,MsgDecodedEnum.WPID_HI_VALUE);//Next immediate packet
                            if (qImsgNiPkt?.msgType == MsgType.MSG_WPID_HI)//Check if id:WPID_HI
                            {
                                // The claimed-max-power element must decode to 6223930. If the
                                // element is missing, the dereference throws and the catch only
                                // logs it, leaving sub-results 2 and 3 unadded.
                                QIMsgElement qIMsgeleVout = ObjComm.objhelper.GetQIdecodedElement(qImsgNiPkt.iMsgElements, MsgDecodedEnum.MSG_WPID_HI_ELE_CLAIMED_MAX_POW);
                                if (qIMsgeleVout.DecodedVal == 6223930)
                                {
                                    qimsgWPID_HI = qImsgNiPkt;
                                    qITestResult2.UpdateTestDesc("Tester sent WPID/hi data packet at " + qimsgWPID_HI.dStartTime.FormatTime());
                                    // VerifyWPIDPacket checks the packet against 6223930 and 22962
                                    // and writes into sub-result 2; descriptions are set on that
                                    // sub-result both before and after the call.
                                    ObjComm.objhelper.VerifyWPIDPacket(qITestResult2, qimsgWPID_HI, 6223930, 22962);
                                    qITestResult2.UpdateTestDesc("WPID/hi is sent next immediate to CFG/ep data packet");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, qimsgWPID_HI.GlobalPktIndex, qimsgWPID_HI.dStartTime, qimsgWPID_HI.dStopTime);
                                    if (qimsgWPID_HI != null)
                                    {
                                        // The response is searched only among the negotiation
                                        // phase's messages, with the matched WPID/hi as the
                                        // request.
                                        QIMsg qImsgWpidResp = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl2.qIMsgs, qimsgWPID_HI,MsgDecodedEnum.WPID_HI_VALUE);
                                        if (qImsgWpidResp != null)
                                        {
                                            // Either a negotiation response or a CE packet counts
                                            // as accepting; any other type is FAIL and is named in
                                            // the description.
                                            if (qImsgWpidResp.msgType == MsgType.MSG_NEGRES || qImsgWpidResp.msgType == MsgType.MSG_CEP)
                                                qITestResult3.UpdateTestResult(TestResult.PASS);
                                            else
                                                qITestResult3.UpdateTestResult(TestResult.FAIL);
                                            qITestResult3.UpdateTestDesc("Response for WPID packet is " + qImsgWpidResp.msgType.ToString());
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, qImsgWpidResp.GlobalPktIndex, qImsgWpidResp.dStartTime, qImsgWpidResp.dStopTime);
                                        }
                                        else
                                        {
                                            // No response at all is NotTested rather than FAIL.
                                            qITestResult3.UpdateTestResult(TestResult.NotTested);
                                            qITestResult3.UpdateTestDesc("No response is generated for WPID packet");
                                        }

                                    }
                                    else
                                    {
                                        qITestResult2.UpdateTestDesc("Tester unable to send WPID packet ,Verify the setup and rerun");
                                        qITestResult2.UpdateTestResult(TestResult.NotTested);
                                    }
                                    // Sub-results 2 and 3 are added together, only after both have
                                    // been decided.
                                    qITest.AddTest(qITestResult2, true);
                                    qITest.AddTest(qITestResult3, true);
                                }
                                else
                                {
                                    // A WPID/hi whose claimed-max-power value is different counts
                                    // as the wrong payload, so the result is NotTested.
                                    qITestResult2.UpdateTestResult(TestResult.NotTested);
                                    qITestResult2.UpdateTestDesc("WPID is sent with illegal data ");
                                    qITest.AddTest(qITestResult2, true);
                                }
                            }
                            else
                            {
                                qITestResult2.UpdateTestResult(TestResult.NotTested);
                                // The description calls the preceding packet FOD, although the one
                                // checked is CFG. If no next packet exists, qImsgNiPkt is null
                                // here and no packet type is reported.
                                qITestResult2.UpdateTestDesc("Tester sent " + (qImsgNiPkt != null ? qImsgNiPkt.msgType.ToString() : "no packet") + " as next immediate to FOD packet");
                                qITest.AddTest(qITestResult2, true);
                            }
                        }
                        else
                        {
                            qITestResult2.UpdateTestDesc("Tester unable to send CFG packet,Verify the setup and rerun");
                            qITestResult2.UpdateTestResult(TestResult.NotTested);
                            qITest.AddTest(qITestResult2, true);
                        }
                    }
                    else
                    {
                        // No negotiation phase before the calibration phase gives NotTested.
                        qITestResult1.UpdateTestDesc("BSUT unable to enter into negotiation Phase with expected packets, Verify the setup and rerun");
                        qITestResult1.UpdateTestResult(TestResult.NotTested);
                        qITest.AddTest(qITestResult1, true);
                    }
                }
                else
                {
                    // A missing calibration phase is reported as FAIL, unlike the missing-packet
                    // cases under it, which are NotTested.
                    qITestResult1.UpdateTestDesc("Tester failed to send atleast 2 CE packets,Verify the setup and rerun");
                    qITestResult1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestResult1, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged, tagged with the test case enum; any sub-results
                // already added stay.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TC, testCase.TestCaseEnum + " --> ValidateTest()" + e);
            }

            return subTestValidated;

        }

        //User Defined definitions
        public StatusMessage AddStatusMsgs()
        {
            // Expected status sequence: first the WPID_HI packet, then SIG_DC, whose prompt
            // reports communication with the BSUT. The 2 passed to StatusMessage matches the two
            // elements.
            System.Collections.Generic.List<StatusMessageElement> list = new System.Collections.Generic.List<StatusMessageElement>();

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.MSG_WPID_HI, false, 1, MsgDecodedEnum.WPID_HI_VALUE);
            statusMessageElement1.strReceivedExpData = "Tester sent WPID_HI data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send WPID_HI data packet, please adjust the coil!";
            list.Add(statusMessageElement1);

            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.SIG_DC, false, 2, MsgDecodedEnum.WPID_HI_VALUE);
            statusMessageElement2.strReceivedExpData = "Tester established communication with BSUT.";
            statusMessageElement2.strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!";
            list.Add(statusMessageElement2);

            return new StatusMessage(list, 2);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
