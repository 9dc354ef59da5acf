/*
 * Runs a Qi negotiation-phase test in which the tester sends both WPID/hi and WPID/lo packets
 * after CFG, and grades the capture into up to four subtests. When the test is selected,
 * ExecuteTestcase configures the run with a byte list and a forced app profile configuration, then
 * drives the coil interactions. It waits until the three packets listed by AddStatusMsgs are
 * reported and stores the capture as one validation helper. ValidateTest passes the first helper
 * to ValidateSubTest. That method locates the power transfer, negotiation and identification
 * phases, checks that CFG, WPID/hi and WPID/lo occur in that order with the expected values, and
 * checks the response to each WPID packet.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
namespace QiDataModelTPR
{
    namespace TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
    {
        class TEST_PTX_CPX_NEG_S07_WID_003 : TCExecutionAbstract
        {
            public override bool ExecuteTestcase()
            {
                bool isexecuted = false;
                // Stop_Service at the end runs even when the test is not selected, so every
                // Start_Service call here is paired with a stop.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> qipp_S07 = new List<byte>();
                    // Here the list starts from what EnumDecodeV_1_3 returns for WPID_S07_14_4,
                    // and thirteen bytes are appended to it before it is passed on as
                    // appProfleBytessent.
                    qipp_S07 = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPID_S07_14_4);
                    qipp_S07.Add(0x05);
                    qipp_S07.Add(0x5E);
                    qipp_S07.Add(0xF8);
                    qipp_S07.Add(0x3A);
                    qipp_S07.Add(0x59);
                    qipp_S07.Add(0xB2);
                    qipp_S07.Add(0x55);
                    qipp_S07.Add(0x05);
                    qipp_S07.Add(0x18);
                    qipp_S07.Add(0xE2);
                    qipp_S07.Add(0xBA);
                    qipp_S07.Add(0x8B);
                    qipp_S07.Add(0x8F);

                    // Unlike the single-WPID test, this call uses named arguments to force the app
                    // profile configuration, override its section id with 2 and request the HID
                    // report.
                    ObjComm.StartTestCase_V_1_3(14, CoilType.SECONDARY_COIL, SectionID.Read_Only_and_write_Allowed, false, appProfleBytessent: qipp_S07,ForceAppProfileConfig:true, AppProfileSectionIDOverride:2, HIDreport:true);
                    ObjComm.Pol_UserInteractions(TestAction.START, CoilType.PRIMARY_COIL, true);
                    ObjComm.Pol_UserInteractions(TestAction.STOP, CoilType.SECONDARY_COIL, true);
                    // waitforvalidMsgs watches for the three packets from AddStatusMsgs: WPID_HI,
                    // WPID_LO and Power_Loss_Accounting.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Only qIvalidationhelpers[0] is read by ValidateTest, so one capture per run
                    // is what gets graded.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.SECONDARY_COIL));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
                return isexecuted;
            }
            public override bool ValidateTest()
            {
                bool IsValidated = false;
                // Without a stored helper there is nothing to check. The test case is marked
                // IN_VALID with a setup hint and ValidateSubTest is skipped.
                if (qIvalidationhelpers.Count > 0)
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
                    // Subtests 1 to 4 are created up front. Only the path where CFG, WPID/hi and
                    // WPID/lo are all found adds all four; each early failure adds subtest 1 and
                    // at most one other.
                    QITestResult QITest_Q7_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Second Control error packet", 1);
                    QITestResult QITest_Q7_2_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/hi packet", 2);
                    QITestResult QITest_Q7_2_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/lo packet", 3);
                    QITestResult QITest_Q7_2_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of WPID packets", 4);

                    // Subtest 1 is VALID when a power transfer phase is found. Missing it gives
                    // INCONCLUSIVE, not IN_VALID, and nothing else is checked.
                    QIPhaseControl PowerTranf = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 2);
                    if (PowerTranf != null)
                    {
                        QITest_Q7_2.UpdateTestResult(TestResult.VALID);
                        qITest.AddTest(QITest_Q7_2);

                        // Negotiation is searched backward from PowerTranf.index, and IDEN is then
                        // searched backward from Negotiation.index.
                        QIPhaseControl Negotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PowerTranf.index);
                        if (Negotiation != null)
                        {
                            QIPhaseControl IDEN = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Negotiation.index);
                            QIMsg CFGPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(IDEN, MsgType.Configuration, 1);
                            // Both WPID packets are taken from the negotiation phase, while CFG
                            // comes from the identification phase. All three must be present
                            // before the order check runs.
                            QIMsg WPID_hi = ObjComm.objhelper.GetExpectedPacketfromPhase(Negotiation, MsgType.WPID_HI, 1);
                            QIMsg WPID_lo = ObjComm.objhelper.GetExpectedPacketfromPhase(Negotiation, MsgType.WPID_LO, 1);

                            if (CFGPacket != null)
                            {
                                if (WPID_hi != null)
                                {
                                    if (WPID_lo != null)
                                    {
                                        List<MsgType> unmatcheditems = new List<MsgType>();
                                        // The order check runs over the whole capture from index
                                        // 0, with the types in the order Configuration, WPID_HI,
                                        // WPID_LO. An empty unmatcheditems is taken as the
                                        // sequence being found, and the returned item list is not
                                        // read.
                                        List<QIMsg> item = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, new List<MsgType>() { MsgType.Configuration, MsgType.WPID_HI, MsgType.WPID_LO }, out unmatcheditems, 0, true);
                                        if (unmatcheditems.Count == 0)
                                        {
                                            QITest_Q7_2_0.UpdateTestResult(TestResult.VALID);
                                            QITest_Q7_2_1.UpdateTestResult(TestResult.VALID);
                                            // Each packet is checked against its own pair of
                                            // expected numbers. This happens only when the order
                                            // matched.
                                            ObjComm.objhelper.VerifyWPIDPacket(QITest_Q7_2_0, WPID_hi, 6223930, 22962);
                                            ObjComm.objhelper.VerifyWPIDPacket(QITest_Q7_2_1, WPID_lo, 1630906, 35727);
                                        }
                                        else
                                        {
                                            QITest_Q7_2_0.UpdateTestResult(TestResult.IN_VALID);
                                            QITest_Q7_2_1.UpdateTestResult(TestResult.IN_VALID);
                                            QITest_Q7_2_0.UpdateTestDesc("Tester unable to send the seqence of QImessages i.e, CFG WPID/hi WPID/lo");
                                            QITest_Q7_2_1.UpdateTestDesc("Tester unable to send the seqence of QImessages i.e, CFG WPID/hi WPID/lo");
                                        }
                                        // Subtests 2 and 3 are added whether or not the order
                                        // matched, so an order failure still reports both packets
                                        // as IN_VALID.
                                        qITest.AddTest(QITest_Q7_2_0);
                                        qITest.AddTest(QITest_Q7_2_1);

                                        // The WPID/hi response is searched in the whole capture
                                        // rather than only in the negotiation phase, and its index
                                        // and timing are mapped onto subtest 4.
                                        QIMsg WPIDResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, WPID_hi, MsgDecodedEnum.CHRGS_BITS);
                                        if (WPIDResponse != null)
                                        {
                                            // A Control_Error or CEPLUS answer counts as VALID,
                                            // any other type gives INCONCLUSIVE, and no response
                                            // at all gives IN_VALID.
                                            if (WPIDResponse.msgType == MsgType.Control_Error || WPIDResponse.msgType == MsgType.CEPLUS)
                                                QITest_Q7_2_2.UpdateTestResult(TestResult.VALID);
                                            else
                                                QITest_Q7_2_2.UpdateTestResult(TestResult.INCONCLUSIVE);

                                            QITest_Q7_2_2.UpdateTestDesc("Response for WPID/hi packet is " + WPIDResponse.msgType.ToString());
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_Q7_2_2, WPIDResponse.GlobalPktIndex, WPIDResponse.dStartTime, WPIDResponse.dStopTime);
                                        }
                                        else
                                        {
                                            QITest_Q7_2_2.UpdateTestResult(TestResult.IN_VALID);
                                            QITest_Q7_2_2.UpdateTestDesc("No response is generated for WPID/hi packet");
                                        }
                                        // Subtest 4 is shared by both packets, so the WPID/lo
                                        // outcome is recorded only when the WPID/hi result is valid;
                                        // only the WPID/hi response has its index and timing mapped.
                                        if (QITest_Q7_2_2.TestResult == TestResult.VALID)
                                        {
                                        // As for WPID/hi, the WPID/lo response is searched in the
                                        // whole capture.
                                        QIMsg WPIDloResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, WPID_lo, MsgDecodedEnum.CHRGS_BITS);
                                        if (WPIDloResponse != null)
                                        {
                                            if (WPIDloResponse.msgType == MsgType.Control_Error || WPIDloResponse.msgType == MsgType.CEPLUS)
                                                QITest_Q7_2_2.UpdateTestResult(TestResult.VALID);
                                            else
                                                QITest_Q7_2_2.UpdateTestResult(TestResult.INCONCLUSIVE);

                                            QITest_Q7_2_2.UpdateTestDesc("Response for WPID/lo packet is " + WPIDloResponse.msgType.ToString());
                                        }
                                        else
                                        {
                                            QITest_Q7_2_2.UpdateTestResult(TestResult.IN_VALID);
                                            QITest_Q7_2_2.UpdateTestDesc("No response is generated for WPID/lo packet");
                                        }
                                        }
                                        // Subtest 4 is added once, after the response checks above
                                        // have updated it.
                                        qITest.AddTest(QITest_Q7_2_2);
                                    }
                                    else
                                    {
                                        // When WPID/lo is missing, only subtest 3 is added here.
                                        // Subtest 2 is not added even though WPID/hi was found.
                                        QITest_Q7_2_1.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                                        QITest_Q7_2_1.UpdateTestResult(TestResult.IN_VALID);
                                        qITest.AddTest(QITest_Q7_2_1);
                                    }
                                }
                                else
                                {
                                    // When WPID/hi is missing, only subtest 2 is added, and
                                    // WPID/lo is not examined even if it was found.
                                    QITest_Q7_2_0.UpdateTestDesc("Tester unable to send WPID/hi packet ,Verify the setup and rerun");
                                    QITest_Q7_2_0.UpdateTestResult(TestResult.IN_VALID);
                                    qITest.AddTest(QITest_Q7_2_0);
                                }
                            }
                            else
                            {
                                // A missing CFG packet is recorded on subtest 2 and ends the
                                // checks, because neither WPID packet is examined without it.
                                QITest_Q7_2_0.UpdateTestDesc("Tester unable to send CFG packet,Verify the setup and rerun");
                                QITest_Q7_2_0.UpdateTestResult(TestResult.IN_VALID);
                                qITest.AddTest(QITest_Q7_2_0);

                            }                            
                        }
                        else
                        {
                            // Subtest 1 was already added as VALID above. This path sets that same
                            // object to IN_VALID and passes it to AddTest again.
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
                    // Exceptions are only logged with the test case enum and the label
                    // ValidateTest(). Subtests already added stay in qITest.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comp_debug, testCase.TestCaseEnum.ToString() + " --> " + "ValidateTest()" + ex?.ToString());
                }
                return ret;
            }

            /// <summary>
            /// Order numbers 1 and 2 put WPID_HI before WPID_LO, the same order the sequence check
            /// in ValidateSubTest uses, and Power_Loss_Accounting comes third.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> EleStsMsg = new List<StatusMessageElement>();
                StatusMessageElement StsInfo_WPID_hi = new StatusMessageElement(MsgType.WPID_HI, false, 1, MsgDecodedEnum.CHRGS_BITS, null);
                StsInfo_WPID_hi.strReceivedExpData = "Tester sent WPID_HI data packet.";
                StsInfo_WPID_hi.strNotreceivedExpData = "Tester yet to send WPID_HI data packet, please adjust the coil!";
                EleStsMsg.Add(StsInfo_WPID_hi);
                StatusMessageElement StsInfo_WPID_lo = new StatusMessageElement(MsgType.WPID_LO, false, 2, MsgDecodedEnum.CHRGS_BITS, null);
                StsInfo_WPID_lo.strReceivedExpData = "Tester sent WPID_LO data packet.";
                StsInfo_WPID_lo.strNotreceivedExpData = "Tester yet to send WPID_LO data packet, please adjust the coil!";
                EleStsMsg.Add(StsInfo_WPID_lo);
                StatusMessageElement StsInfo_SMel = new StatusMessageElement(MsgType.Power_Loss_Accounting, false, 3, MsgDecodedEnum.CHRGS_BITS, null);
                StsInfo_SMel.strReceivedExpData = "Tester established communication with BSUT.";
                StsInfo_SMel.strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!";
                EleStsMsg.Add(StsInfo_SMel);
                // The count 3 equals the number of elements in the list.
                return new StatusMessage(EleStsMsg, 3);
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
