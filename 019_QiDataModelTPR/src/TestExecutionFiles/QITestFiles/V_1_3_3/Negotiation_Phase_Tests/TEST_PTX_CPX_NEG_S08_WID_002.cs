/*
 * Runs a WPID/hi negotiation test that matches TEST_PTX_CPX_NEG_S08_WID_001 except for the final
 * appended byte and the response it accepts. ExecuteTestcase checks the configuration flag, opens
 * the service, builds the request from the WPID_HI_PKT_TEST_NEG encoding plus five bytes ending in
 * 0xD3, runs the capture with coil-swap prompts, and stores one helper. ValidateTest passes that
 * helper to ValidateSubTest. There the phase and placement checks are unchanged, the expected CRC
 * is 0xD5D3, and the transmitter passes only by answering NAK. A false flag marks the case NA and
 * nothing is sent.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// ValidateTest relies on ExecuteTestcase having stored a capture in qIvalidationhelpers; the
    /// test result object is the only other shared state.
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_WID_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Refreshed from the configuration on every ExecuteTestcase call.
        /// </summary>
        private bool isWPIDsupp = false;

        public override bool ExecuteTestcase()
        {
            bool wasTestExecutionSuccessful = false;
            // A false ESDF WPID flag skips the service and capture entirely and marks the case NA.
            isWPIDsupp = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.EXTENDED_PWR_CLASS_0_2_WPID);
            if (isWPIDsupp)
            {

                // Opened before the selection check, so the Stop_Service call below always pairs
                // with it.
                ObjComm.Start_Service(testCase.TestId, null, false, (int)ExtensionCommandsEnum.SET_SPEC_VERSION);

                // An unselected test stores no helper, so ValidateTest later marks it FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> encoded_ReqPackets = new List<byte>();

                    encoded_ReqPackets = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPID_HI_PKT_TEST_NEG, -1);//WPID hi
                    // The added bytes 0x4F 0x72 0x5C give 0x4F725C = 5206620, the WPID value
                    // checked later. The last two, 0xD5 0xD3, give the CRC 0xD5D3 that
                    // ValidateSubTest expects.
                    encoded_ReqPackets.Add((byte)0x4F);
                    encoded_ReqPackets.Add((byte)0x72);
                    encoded_ReqPackets.Add((byte)0x5C);
                    encoded_ReqPackets.Add((byte)0xD5);
                    encoded_ReqPackets.Add((byte)0xD3);
                    
                    // Same run parameters as the hi test that ends in 0xD2: EPP5 transmitter,
                    // section S08_WPID, spec 1.3.3, with the assembled bytes to insert.
                    ObjComm.StartTestCase_V_1_3((int)TxType.EPP5_TX, CoilType.AutoSelect, SectionID.S08_WPID, false, true, encoded_ReqPackets, false, -1, true, 0, false, false, -1, QISpecVersion.SpecEppV_1_3_3);
                    // The operator is first asked to remove the active HPP coil, then to insert
                    // the auto-selected coil.
                    ObjComm.Pol_UserInteractions(TestAction.RemoveActiveCoil, CoilType.HPP_Coil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.InsertCoil, CoilType.AutoSelect, true, true, false);
                    // Shows the AddStatusMsgs texts while waiting, so the operator knows whether
                    // the WPID/hi packet has been seen.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                    // One helper per selected run; ValidateTest uses only index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Message_Validation, CoilType.AutoSelect));
                }
                // Runs for selected and unselected tests alike.
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // The NA result set here is what stops ValidateTest from turning the case into
                // FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting WPID functionality");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            return wasTestExecutionSuccessful;

        }



        /// <summary>
        /// Delegates to ValidateSubTest when a capture exists. Otherwise it sets FAIL with a setup
        /// hint, unless the result is NA, and returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            // Empty after an NA or unselected run.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
               
            }
            return result;
        }

        /// <summary>
        /// testresult1 is always added. testresult2 is added once the phase is found. testresult3
        /// is added only when the SRQ request anchor exists.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult testresult1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Negotiation Phase", 1);
                QITestResult testresult2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify inserted WPID/hi packet", 2);
                QITestResult testresult3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify the Response of WPID/hi packet", 3);

                
                // Finds a VerificationImmediate phase with a Data_WPID_Hi message whose WPID_DATA
                // is 5206620; without it, the other two checks are skipped.
                QIPhaseControl qIPhaseControlVerificationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.VerificationImmediate, MsgType.Data_WPID_Hi,5206620, MsgDecodedEnum.WPID_DATA, false);
                if (qIPhaseControlVerificationPhase != null)
                {
                    testresult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testresult1);

                    QIMsg qIMsgSrqREq = null;
                    // The SRQ request with code 2 is the anchor; the WPID/hi packet must follow it
                    // directly.
                    QIMsg RpoForWPIDreq = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControlVerificationPhase.qIMsgs, MsgType.SRQ_RT_REQ, MsgDecodedEnum.SRQ_rpt_REQ_Code, 2);
                    if (RpoForWPIDreq != null)
                    {
                        QIMsg qIMsg = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControlVerificationPhase.qIMsgs, RpoForWPIDreq, true, MsgDecodedEnum.SRQ_rpt_REQ_Code);
                        // A null next message makes this false, giving FAIL with "no packet" in
                        // the text.
                        if (qIMsg?.msgType == MsgType.Data_WPID_Hi)
                        {
                            // Assigned only on this path, so it stays null whenever placement
                            // fails and gates the response check.
                            qIMsgSrqREq = qIMsg;
                            QIMsgElement qIMsgElement1_WPID = ObjComm.objhelper.GetQIdecodedElement(qIMsgSrqREq.iMsgElements, MsgDecodedEnum.WPID_DATA);
                            QIMsgElement qIMsgElement2_CRC = ObjComm.objhelper.GetQIdecodedElement(qIMsgSrqREq.iMsgElements, MsgDecodedEnum.CRC);
                            // Both comparisons run with the non-short-circuit & and both must
                            // hold. A captured CRC of 0xD5D2 fails here even with the right WPID.
                            if ((qIMsgElement1_WPID.ParamValue == 5206620) & (qIMsgElement2_CRC.ParamValue == 0xD5D3))
                            {
                                testresult2.UpdateTestResult(TestResult.PASS);
                                testresult2.UpdateTestDesc($"Tester sent WPID/hi data packet is {"0x" + qIMsgElement1_WPID.ParamValue.ToString("X")} observed at {StaticHelpers.FormatTime(qIMsgSrqREq.dStartTime)}");
                                testresult2.UpdateTestDesc($"Tester sent WPID/hi packet With CRC value {"0x" + qIMsgElement2_CRC.ParamValue.ToString("X")}");



                            }
                            else
                            {
                                // The observed WPID and CRC are written in hex even on mismatch.
                                testresult2.UpdateTestResult(TestResult.FAIL);
                                testresult2.UpdateTestDesc($"Tester sent WPID/hi data packet is {"0x" + qIMsgElement1_WPID.ParamValue.ToString("X")} observed at {StaticHelpers.FormatTime(qIMsgSrqREq.dStartTime)}");
                                testresult2.UpdateTestDesc($"Tester sent WPID/hi packet With CRC value {"0x" + qIMsgElement2_CRC.ParamValue.ToString("X")}");

                            }
                            // Records the packet's global index and timing on the sub-result.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult2, qIMsgSrqREq.GlobalPktIndex, qIMsgSrqREq.dStartTime, qIMsgSrqREq.dStopTime);
                            testresult2.UpdateTestDesc("WPID_hi is sent next immediate to SRQ/rpr packet");
                        }
                        else
                        {
                            testresult2.UpdateTestResult(TestResult.FAIL);
                            testresult2.UpdateTestDesc("WPID/hi is not sent next immediate to SRQ/rpr packet");
                            testresult2.UpdateTestDesc($"Tester sent {(qIMsg != null ? qIMsg.msgType.ToString() : "no packet")} as next immediate to SRQ/rpr packet");

                        }
                        qITest.AddTest(testresult2);
                        // If the placement check failed, testresult3 fails without a response
                        // lookup.
                        if (qIMsgSrqREq != null)
                        {

                            // Searches the full capture, not just the phase, for the response
                            // following the WPID/hi packet.
                            QIMsg responseForWPIDpkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsgSrqREq, MsgDecodedEnum.PTx_ACK);

                            if (responseForWPIDpkt != null)
                            {
                            // The reverse of the 0xD2 test: NAK passes, and
                            // Specific_Application_Data, RPx_Config_Data or ACK give
                            // Indeterminate. Any other type keeps the constructed result but is
                            // still named in the description.
                            if (responseForWPIDpkt.msgType == MsgType.NAK)
                                testresult3.UpdateTestResult(TestResult.PASS);
                            else if ((responseForWPIDpkt.msgType == MsgType.Specific_Application_Data) | (responseForWPIDpkt.msgType == MsgType.RPx_Config_Data))
                                testresult3.UpdateTestResult(TestResult.Indeterminate);
                            else if (responseForWPIDpkt.msgType == MsgType.ACK)
                                testresult3.UpdateTestResult(TestResult.Indeterminate);
                            testresult3.UpdateTestDesc($"Response for WPID/hi packet is {responseForWPIDpkt.msgType.ToString()}");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult3, responseForWPIDpkt.GlobalPktIndex, responseForWPIDpkt.dStartTime, responseForWPIDpkt.dStopTime);

                            }
                            else
                            {
                                testresult3.UpdateTestResult(TestResult.FAIL);
                                testresult3.UpdateTestDesc("No response was generated for WPID/hi packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            testresult3.UpdateTestDesc("Tester unable to send WPID/hi packet ,Verify the setup and rerun");
                            testresult3.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(testresult3);

                    }
                    else
                    {
                        // testresult3 is not added on this path.
                        testresult2.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        testresult2.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(testresult2);
                    }
                }
                else
                {
                    // Only testresult1 is added here.
                    testresult1.UpdateTestDesc("Could not find expected WPID/hi packet");
                    testresult1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(testresult1);
                }

            }
            catch (Exception ex)
            {
                // The exception and test id go to the debug log file; sub-results added before it
                // stay and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFile, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// One Data_WPID_Hi status element with a received text and a prompt to adjust the coil
        /// while the packet is missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Data_WPID_Hi);
            statusMessageElement.strReceivedExpData = "Tester sent WPID/hi data packet.";
            statusMessageElement.strNotreceivedExpData = $"Tester yet to send WPID/hi data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);

            return new StatusMessage(statusMessageElements);

        }

    }
}
