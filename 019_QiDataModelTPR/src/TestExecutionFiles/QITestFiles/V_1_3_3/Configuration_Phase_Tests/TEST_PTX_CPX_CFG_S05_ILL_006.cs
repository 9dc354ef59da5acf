/*
 * Runs and judges one compliance case on the secondary coil in which the tester is expected to
 * send a configuration packet followed by a WPID/hi packet, and the receiver under test is
 * expected to stop power transfer afterwards. ExecuteTestcase opens the service, configures the
 * tester, has the operator lift the receiver and put it back, waits for both packets and stores
 * the capture as a validation helper. ValidateTest hands the first stored helper to
 * ValidateSubTest. ValidateSubTest finds the authentication phase, the WPID/hi packet in it and
 * the configuration phase linked to it, then fills up to three numbered sub-results: packet
 * contents and order, T_terminate, and the configuration packet. ExecuteTestcase must run before
 * ValidateTest on the same instance, because the capture reaches validation only through
 * qIvalidationhelpers.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_ILL_006 : TCExecutionAbstract
    {

        /// <summary>
        /// PreExecutionCheck does nothing and PreValidationCheck always returns true, so neither
        /// hook can stop this case from running or being validated.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Start_Service runs before the selection check and Stop_Service runs after it. A
            // deselected case therefore still opens and closes the service but stores no capture,
            // and ValidateTest then reports MANUAL.
            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);
            {

                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> parameter_bytes = new List<byte>();
                    // The parameter bytes come from the WPID/hi message-timing enum entry alone,
                    // and nothing is appended to them before they go to StartTestCase_V_1_3.
                    parameter_bytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPID_HI_Message_Timing_V_1_3_3);

                    ObjComm.StartTestCase_V_1_3(17, CoilType.Secondary_Coil, SectionID.Auth_Resp_Illegal, false, true, parameter_bytes);

                    // The operator removes the receiver from the transmitter base and then
                    // replaces it, so the capture that follows covers a new placement.
                    ObjComm.Pol_UserInteractions(TestAction.BSUT_Out_of_PTx_base, CoilType.Secondary_Coil);
                    ObjComm.Pol_UserInteractions(TestAction.BSUT_IN_PTx_base, CoilType.Secondary_Coil);

                    // Waits for the two packets listed by AddStatusMsgs, with a one-minute limit
                    // passed in. Getupdatedmsgs then supplies the captured messages and phases for
                    // the single helper stored for validation.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Secondary_Coil));
                }
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public override bool ValidateTest()
        {
            bool ret = false;
            // An empty list means no capture was stored, either because the case was not selected
            // or because ExecuteTestcase did not run, and the whole case becomes MANUAL with a
            // setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated, and ExecuteTestcase adds at most one per
                // run.
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's current result after ValidateSubTest has added its
                // sub-results to the parent.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ret;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                // All three sub-results are created first, with indices 1 to 3, but each is added
                // to qITest only on a branch that reaches it. A missing phase or packet therefore
                // reports just the one sub-result that names what is absent.
                QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/hi packet", 1);
                QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                double ConfigStarttime = 0;
                // A null phase sends control to the termination check at the end instead of the
                // packet checks.
                QIPhaseControl WPIDConfigphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Authentication_Phase); // Reading Authentication phase
                if (WPIDConfigphase != null)
                {

                    // If the authentication phase holds no WPID_HI_IEC packet, only sub-result 1
                    // is reported, as MANUAL.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(WPIDConfigphase, MsgType.WPID_HI_IEC, 1);
                    if (Illegal_pkt != null)
                    {
                        // The authentication phase's index is passed so that the configuration
                        // phase found belongs with this authentication phase rather than being any
                        // configuration phase in the capture.
                        QIPhaseControl CFGPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, WPIDConfigphase.index);
                        if (CFGPhase != null)
                        {
                            QIMsg msgCFGAck = ObjComm.objhelper.GetExpectedPacketfromPhase(CFGPhase, MsgType.CFG_IEC, 1);
                            if (msgCFGAck != null)
                            {
                                #region 1
                                // The Byte_0 and Byte_1 elements are compared with fixed expected
                                // values. PASS needs both elements present and equal to those
                                // values; any other case sets MANUAL.
                                QIMsgElement WPIDPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Byte_0); // Reading payload
                                QIMsgElement WPIDcrcBytes = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Byte_1); // Reading the actual crc bytes of WPID data packet
                                if (WPIDPayload != null && WPIDPayload.ParamValue == 2330273 && WPIDcrcBytes != null && WPIDcrcBytes.ParamValue == 21446) // Payload and CRC Bytes checking
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("Tester sent WPID data packet is " + WPIDPayload.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                                    qITestResult.UpdateTestDesc("Tester sent WPID packet With CRC value " + WPIDcrcBytes.ParamValue.ToString());
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.MANUAL);
                                    // When an element is missing, ?. yields null and string
                                    // concatenation treats null as empty, so the description still
                                    // records the packet time with the value left blank.
                                    qITestResult.UpdateTestDesc("Tester sent WPID data packet is " + WPIDPayload?.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                                    qITestResult.UpdateTestDesc("Tester sent WPID packet With CRC value " + WPIDcrcBytes?.ParamValue.ToString());
                                }
                                #endregion
                                // GetImmediateQImsg is anchored on the configuration packet and
                                // searches the full message list, and region 2 compares the type
                                // of the message it returns with the WPID/hi packet's type.
                                QIMsg msgWPIDIFmsgs = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, msgCFGAck, true, MsgDecodedEnum.PTmr); // Reading BSUT response


                                #region 2
                                // The same sub-result is updated here; a pass of the ordering check
                                // keeps a MANUAL of the payload check above. It is added to the
                                // parent only in this region.
                                if (msgWPIDIFmsgs?.msgType == Illegal_pkt.msgType) // WPID packet Immediate after CFG packet
                                {
                                    if (qITestResult.TestResult == TestResult.PASS)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("WPID packet is sent next immediate to CFG packet");
                                    }
                                    qITest.AddTest(qITestResult);
                                    // Links the sub-result to the index and start and stop times
                                    // of the message found after the configuration packet, which
                                    // on this branch is of the WPID/hi type.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, msgWPIDIFmsgs.GlobalPktIndex, msgWPIDIFmsgs.dStartTime, msgWPIDIFmsgs.dStopTime);
                                }
                                else
                                {
                                    // Set directly, as UpdateTestResult would keep the PASS of the payload check.
                                    if (qITestResult.TestResult != TestResult.FAIL)
                                        qITestResult.TestResult = TestResult.MANUAL;
                                    qITestResult.UpdateTestDesc("WPID packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITestResult);
                                }
                                #endregion

                                // List.Find returns the first match in list order, or null.
                                // T_terminate is measured from the WPID/hi packet to the first
                                // coil-voltage assertion that starts after it.
                                AssersionMsg abs2 = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Coil_Voltage_Response && x.dStartTime > Illegal_pkt.dStartTime);
                                if (abs2 != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult2, abs2, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    // With no coil-voltage assertion, the first InTx_BASE message
                                    // after the WPID/hi packet becomes the end point instead.
                                    QIMsg InTx_base = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.InTx_BASE && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (InTx_base != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qITestResult2, InTx_base, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // No end point was captured after the WPID/hi packet, so
                                        // sub-result 2 fails.
                                        qITestResult2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        qITestResult2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                // On this full path, the parent receives the sub-results in the
                                // order 1, 2, 3.
                                qITest.AddTest(qITestResult2);
                                // Sub-result 3 is judged from the same configuration packet that
                                // anchors the ordering check.
                                ObjComm.objhelper.VerifyConfigurationPacket(qITestResult3, msgCFGAck);
                                qITest.AddTest(qITestResult3);
                            }
                            else
                            {
                                // The tester's configuration packet is missing, so only sub-result
                                // 3 is reported, and sub-results 1 and 2 are left off the parent.
                                qITestResult3.UpdateTestResult(TestResult.MANUAL);
                                qITestResult3.UpdateTestDesc("Tester unable to send CFG packet , verify the set up and rerun.");
                                qITest.AddTest(qITestResult3);
                            }
                        }
                        else
                        {
                            qITestResult3.UpdateTestResult(TestResult.MANUAL);
                            qITestResult3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(qITestResult3);
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.MANUAL);
                        qITestResult.UpdateTestDesc("Tester unable to send WPID/hi data packet");
                        qITest.AddTest(qITestResult);
                    }
                }
                else
                {
                    // With no authentication phase, ValidateIllegalPacketsTermination judges the
                    // capture using the message length of the WPID_HI_IEC type and writes its
                    // verdict into sub-result 1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.WPID_HI_IEC));
                    qITest.AddTest(qITestResult);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged. Sub-results already added stay on qITest, and the
                // method still returns ret.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }
            return ret;
        }

        /// <summary>
        /// Builds the list that the wait in ExecuteTestcase checks against: the configuration
        /// packet numbered 1 and the WPID/hi packet numbered 2. Each entry carries an operator
        /// message for the received case and one for the not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessage_List = new List<StatusMessageElement>();
            StatusMessageElement Element1 = new StatusMessageElement(MsgType.CFG_IEC, false, 1, MsgDecodedEnum.PTmr);
            Element1.strReceivedExpData = "Tester sent Configuration packet.";
            Element1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMessage_List.Add(Element1);
            StatusMessageElement Element2 = new StatusMessageElement(MsgType.WPID_HI_IEC, false, 2, MsgDecodedEnum.PTmr);
            Element2.strReceivedExpData = "Tester sent WPID/hi data packet.";
            Element2.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            statusMessage_List.Add(Element2);
            // The 2 passed here equals the number of elements in the list.
            StatusMessage StatusMessage = new StatusMessage(statusMessage_List, 2);
            return StatusMessage;
        }
    }
}
