/*
 * Runs one Qi negotiation-phase test and grades the captured messages into subtests.
 * ExecuteTestcase starts the service. When the test is selected, it configures the run with a byte
 * list, drives the coil interactions and waits for the packets listed by AddStatusMsgs. It then
 * stores the capture as one validation helper. ValidateTest passes the first stored helper to
 * ValidateSubTest, which walks back from the power transfer phase to the negotiation and
 * identification phases and checks that a WPID/lo packet with the expected value comes right after
 * the CFG packet and gets a control error response. Each check adds a QITestResult to the test
 * case's result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
namespace QiDataModelTPR
{
    namespace TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
    {
        class TEST_PTX_CPX_NEG_S07_WID_002: TCExecutionAbstract
        {
            public override bool ExecuteTestcase()
            {
                bool isexecuted = false;
                // Start_Service here and Stop_Service at the end bracket the whole method with the
                // test id, so the service is stopped whether or not the test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> qipp_S07 = new List<byte>();
                    // The five bytes below are appended to the list EnumDecodeV_1_3 returns for
                    // NONE, and the whole list is passed to StartTestCase_V_1_3 as its last
                    // argument.
                    qipp_S07 = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.NONE);
                    qipp_S07.Add(0x34);
                    qipp_S07.Add(0xE6);
                    qipp_S07.Add(0x31);
                    qipp_S07.Add(0x94);
                    qipp_S07.Add(0x0F);
                    ObjComm.StartTestCase_V_1_3(13, CoilType.SECONDARY_COIL, SectionID.Read_Only_and_write_Allowed, false, true, qipp_S07);
                    ObjComm.Pol_UserInteractions(TestAction.START, CoilType.PRIMARY_COIL, true);
                    ObjComm.Pol_UserInteractions(TestAction.STOP, CoilType.SECONDARY_COIL, true);
                    // waitforvalidMsgs is given the status messages from AddStatusMsgs, which name
                    // the WPID_LO packet and the Power_Loss_Accounting packet it reports on while
                    // waiting.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The captured messages are wrapped in a single helper, and ValidateTest reads
                    // only index 0 of qIvalidationhelpers.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.SECONDARY_COIL));                  
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
                return isexecuted;
            }

            public override bool ValidateTest()
            {
                bool IsValidated = false;
                // An empty list means ExecuteTestcase stored no capture, for example when the test
                // was not selected. In that case the whole test is marked IN_VALID with a setup
                // hint and ValidateSubTest is not called.
                if (qIvalidationhelpers.Count>0)
                {
                    IsValidated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.IN_VALID);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }                
                return IsValidated;
            }

            public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                bool ret = false;
                try
                {
                    // Three subtests are created up front, numbered 1 to 3 in the order declared.
                    // Which of them reach qITest depends on how far the checks below get.
                    QITestResult QITest_Q7_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify Power Transfer Phase", 1);
                    QITestResult QITest_Q7_2_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/lo packet", 2);
                    QITestResult QITest_Q7_2_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Response of WPID/lo packet", 3);

                    // The power transfer phase is looked up first because the other phases are
                    // found by searching back from its index. When it is missing, subtest 1 is
                    // marked INCONCLUSIVE rather than IN_VALID.
                    QIPhaseControl PowerTranf = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 2);
                    if (PowerTranf != null)
                    {
                        QITest_Q7_2.UpdateTestResult(TestResult.VALID);
                        QITest_Q7_2.UpdateTestDesc("Tester sent 2 CE packets");
                        qITest.AddTest(QITest_Q7_2);

                        // Negotiation is searched backward from PowerTranf.index, and IDEN is then
                        // searched backward from Negotiation.index.
                        QIPhaseControl Negotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PowerTranf.index);
                        if (Negotiation!=null)
                        {
                            QIPhaseControl IDEN = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Negotiation.index);
                            // The CFG packet found in the identification phase is the anchor for
                            // the next check, because the WPID/lo packet must be the message
                            // immediately after it.
                            QIMsg CFGPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(IDEN, MsgType.Configuration, 1);
                            QIMsg WPID_LO = null;                         

                            if (CFGPacket!=null)
                            {
                                // The message after CFG is taken from the whole capture in qIMsgs,
                                // not from the negotiation phase alone.
                                QIMsg WPID_LO_DATAPACKET = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFGPacket, true, MsgDecodedEnum.CHRGS_BITS); //Get Immediate WPID_lo data packet

                                if (WPID_LO_DATAPACKET != null && WPID_LO_DATAPACKET.msgType == MsgType.WPID_LO)
                                {
                                    QIMsgElement decodevalue = ObjComm.objhelper.GetQIdecodedElement(WPID_LO_DATAPACKET.iMsgElements, MsgDecodedEnum.WPID_value);

                                    // The decoded WPID value must equal 3466801 exactly, the same
                                    // figure later passed to VerifyWPIDPacket with 37903. Any
                                    // other value leaves WPID_LO null.
                                    if (decodevalue.DecodedVal == 3466801.0)
                                    {
                                        WPID_LO = WPID_LO_DATAPACKET;
                                        QITest_Q7_2_0.UpdateTestDesc("Tester sent WPID/lo data packet at "+StaticHelpers.FormatTime(WPID_LO.dStartTime, Units.MSec));
                                        ObjComm.objhelper.VerifyWPIDPacket(QITest_Q7_2_0, WPID_LO, 3466801,37903);
                                        QITest_Q7_2_0.UpdateTestDesc("WPID/lo is sent next immediate to CFG/ep packet");
                                    }
                                    else
                                    {
                                        QITest_Q7_2_0.UpdateTestResult(TestResult.IN_VALID);
                                        QITest_Q7_2_0.UpdateTestDesc("WPID is not sent next immediate to FOD packet");
                                    }
                                    // WPID_LO is set only when the decoded value matched. A
                                    // mismatch therefore also falls into the else below, and
                                    // subtest 2 then gets the "unable to send" text and IN_VALID
                                    // as well.
                                    if (WPID_LO != null)
                                    {
                                        // Unlike the packet search above, the response is looked
                                        // up only within the negotiation phase's messages.
                                        QIMsg WPIDResponse = ObjComm.objhelper.GetQImessageResponse(Negotiation.qIMsgs, WPID_LO, MsgDecodedEnum.CHRGS_BITS);
                                        if (WPIDResponse != null)
                                        {
                                            // A Control_Error or CEPLUS response makes subtest 3
                                            // VALID, and any other packet type gives INCONCLUSIVE.
                                            // In both cases the response type, packet index and
                                            // timing are recorded on subtest 3.
                                            if (WPIDResponse.msgType == MsgType.Control_Error || WPIDResponse.msgType == MsgType.CEPLUS)
                                                QITest_Q7_2_1.UpdateTestResult(TestResult.VALID);
                                            else
                                                QITest_Q7_2_1.UpdateTestResult(TestResult.INCONCLUSIVE);

                                            QITest_Q7_2_1.UpdateTestDesc("Response for WPID packet is " + WPIDResponse.msgType.ToString());
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_Q7_2_1, WPIDResponse.GlobalPktIndex, WPIDResponse.dStartTime, WPIDResponse.dStopTime);
                                        }
                                        else
                                        {
                                            QITest_Q7_2_1.UpdateTestResult(TestResult.IN_VALID);
                                            QITest_Q7_2_1.UpdateTestDesc("No response is generated for WPID packet");
                                        }
                                    }
                                    else
                                    {
                                        QITest_Q7_2_0.UpdateTestDesc("Tester unable to send WPID packet ,Verify the setup and rerun");
                                        QITest_Q7_2_0.UpdateTestResult(TestResult.IN_VALID);
                                    }
                                    // Subtests 2 and 3 are both appended on this path whatever
                                    // happened above, so subtest 3 is added even when no WPID/lo
                                    // packet was accepted.
                                    qITest.AddTest(QITest_Q7_2_0);
                                    qITest.AddTest(QITest_Q7_2_1);
                                }
                                else
                                {
                                    QITest_Q7_2_0.UpdateTestResult(TestResult.IN_VALID);
                                    // This branch is also reached when no message follows CFG, and
                                    // then WPID_LO_DATAPACKET is null and no packet type is reported.
                                    QITest_Q7_2_0.UpdateTestDesc("Tester sent "+(WPID_LO_DATAPACKET != null ? WPID_LO_DATAPACKET.msgType.ToString() : "no packet") +" as next immediate to FOD packet");                                   
                                    qITest.AddTest(QITest_Q7_2_0);
                                }

                            }
                            else
                            {
                                QITest_Q7_2_0.UpdateTestDesc("Tester unable to send CFG packet,Verify the setup and rerun");
                                QITest_Q7_2_0.UpdateTestResult(TestResult.IN_VALID);
                                qITest.AddTest(QITest_Q7_2_0);                               
                            }

                        }
                        else
                        {
                            // QITest_Q7_2 was already added as VALID above. This path updates that
                            // same object to IN_VALID with the negotiation failure text and passes
                            // it to AddTest again.
                            QITest_Q7_2.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packets, Verify the setup and rerun");
                            QITest_Q7_2.UpdateTestResult(TestResult.IN_VALID);
                            qITest.AddTest(QITest_Q7_2);

                        }                        
                    }
                    else
                    {
                        QITest_Q7_2.UpdateTestDesc("Tester failed to send atleast 2 CE packets,Verify the setup and rerun");
                        QITest_Q7_2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest.AddTest(QITest_Q7_2);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the checks is only logged, together with the test case enum
                    // and the label ValidateTest(). Subtests added before the exception stay in
                    // qITest, and ret is returned as it stands.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comp_debug, testCase.TestCaseEnum.ToString() + " --> " + "ValidateTest()" + ex?.ToString());
                }
                return ret;
            }

            /// <summary>
            /// Builds what waitforvalidMsgs reports on while the tester runs. Each element names a
            /// packet type and an order number, plus the texts shown when the packet has or has not
            /// yet been received.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> EleStsMsg = new List<StatusMessageElement>();
                StatusMessageElement StsInfo_SMel0 = new StatusMessageElement(MsgType.WPID_LO, false, 1,MsgDecodedEnum.CHRGS_BITS, null);
                StsInfo_SMel0.strReceivedExpData = "Tester sent WPID_LO data packet.";
                StsInfo_SMel0.strNotreceivedExpData = "Tester yet to send WPID_LO data packet, please adjust the coil!";
                EleStsMsg.Add(StsInfo_SMel0);
                StatusMessageElement StsInfo_SMel1 = new StatusMessageElement(MsgType.Power_Loss_Accounting, false, 2, MsgDecodedEnum.CHRGS_BITS, null);
                StsInfo_SMel1.strReceivedExpData = "Tester established communication with BSUT.";
                StsInfo_SMel1.strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!";
                EleStsMsg.Add(StsInfo_SMel1);
                // The count 2 given with the list equals its number of elements, which are
                // numbered 1 and 2.
                return new StatusMessage(EleStsMsg, 2);
            }           

            public override void PreExecutionCheck()
            {
                throw new NotImplementedException();
            }

            public override bool PreValidationCheck()
            {
                throw new NotImplementedException();
            }
        }
    }
}
