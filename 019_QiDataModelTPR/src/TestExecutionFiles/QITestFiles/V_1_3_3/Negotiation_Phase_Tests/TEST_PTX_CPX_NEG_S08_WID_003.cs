/*
 * Runs one WPID/lo negotiation test against a power transmitter and grades the capture.
 * ExecuteTestcase reads the WPID configuration flag, opens the service, builds the request from
 * the WPID_LO_PKT_TEST_NEG encoding plus five appended bytes, prompts a coil swap, waits for
 * traffic and stores one helper. ValidateTest gives that helper to ValidateSubTest. It reports
 * whether a VerificationImmediate phase holds the WPID/lo packet, whether that packet follows the
 * SRQ request with the expected WPID and CRC, and whether the transmitter answers ACK. A false
 * flag marks the case NA without sending anything.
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
    /// ValidateTest works only from the helper that ExecuteTestcase stored and from the shared test
    /// result object.
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_WID_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Reassigned from the configuration on each ExecuteTestcase call.
        /// </summary>
        private bool isWPIDsupp = false;

        public override bool ExecuteTestcase()
        {
            bool wasTestExecutionSuccessful = false;
            // Gates the whole run; false leads to the NA branch with no service started.
            isWPIDsupp = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.EXTENDED_PWR_CLASS_0_2_WPID);
            if (isWPIDsupp)
            {

                // Started before the selection check, so the Stop_Service call below always runs
                // after it.
                ObjComm.Start_Service(testCase.TestId, null, false, (int)ExtensionCommandsEnum.SET_SPEC_VERSION);

                // Unselected runs store no helper, and ValidateTest then records FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> encoded_ReqPackets = new List<byte>();

                    encoded_ReqPackets = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPID_LO_PKT_TEST_NEG, -1);//WPID lo
                    // The added bytes 0xEC 0xA7 0x32 give 0xECA732 = 15509298, the WPID value
                    // ValidateSubTest expects. The last two, 0x56 0xA4, form the expected CRC
                    // 0x56A4.
                    encoded_ReqPackets.Add((byte)0xEC);
                    encoded_ReqPackets.Add((byte)0xA7);
                    encoded_ReqPackets.Add((byte)0x32);
                    encoded_ReqPackets.Add((byte)0x56);
                    encoded_ReqPackets.Add((byte)0xA4);
                    
                    // Starts the run as an EPP5 transmitter in section S08_WPID under spec 1.3.3,
                    // with the WPID/lo bytes to insert.
                    ObjComm.StartTestCase_V_1_3((int)TxType.EPP5_TX, CoilType.AutoSelect, SectionID.S08_WPID, false, true, encoded_ReqPackets, false, -1, true, 0, false, false, -1, QISpecVersion.SpecEppV_1_3_3);
                    // Coil prompts in order: remove the active HPP coil, then insert the
                    // auto-selected coil.
                    ObjComm.Pol_UserInteractions(TestAction.RemoveActiveCoil, CoilType.HPP_Coil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.InsertCoil, CoilType.AutoSelect, true, true, false);
                    // The AddStatusMsgs texts tell the operator whether the WPID/lo packet has
                    // arrived while this waits.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                    // A single helper per selected run; ValidateTest reads index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Message_Validation, CoilType.AutoSelect));
                }
                // Runs regardless of selection.
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // This NA result is preserved by ValidateTest instead of being replaced with FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting WPID functionality");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            return wasTestExecutionSuccessful;

        }



        /// <summary>
        /// Returns ValidateSubTest's value when a capture exists. Otherwise it returns false and
        /// sets FAIL with a setup hint, unless the case is NA.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            // Zero after an NA or unselected run.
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
        /// If the phase is missing, only testresult1 is added. If the SRQ request is missing,
        /// testresult1 and testresult2 are added. Otherwise all three are added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult testresult1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Negotiation Phase", 1);
                QITestResult testresult2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify inserted WPID/lo packet", 2);
                QITestResult testresult3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify the Response of WPID/lo packet", 3);

                
                // Needs a VerificationImmediate phase with a Data_WPID_Lo message whose WPID_DATA
                // equals 15509298; null fails testresult1 and skips the rest.
                QIPhaseControl qIPhaseControlVerificationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.VerificationImmediate, MsgType.Data_WPID_Lo,15509298, MsgDecodedEnum.WPID_DATA, false);
                if (qIPhaseControlVerificationPhase != null)
                {
                    testresult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testresult1);

                    QIMsg qIMsgSrqREq = null;
                    // The SRQ request with code 2 anchors the placement check for the WPID/lo
                    // packet.
                    QIMsg RpoForWPIDreq = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControlVerificationPhase.qIMsgs, MsgType.SRQ_RT_REQ, MsgDecodedEnum.SRQ_rpt_REQ_Code, 2);
                    if (RpoForWPIDreq != null)
                    {
                        QIMsg qIMsg = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControlVerificationPhase.qIMsgs, RpoForWPIDreq, true, MsgDecodedEnum.SRQ_rpt_REQ_Code);
                        // A null following message compares unequal here, so it fails with "no
                        // packet" in the text.
                        if (qIMsg?.msgType == MsgType.Data_WPID_Lo)
                        {
                            // Only set on this path; it stays null when placement fails and then
                            // blocks the response lookup.
                            qIMsgSrqREq = qIMsg;
                            QIMsgElement qIMsgElement1_WPID = ObjComm.objhelper.GetQIdecodedElement(qIMsgSrqREq.iMsgElements, MsgDecodedEnum.WPID_DATA);
                            QIMsgElement qIMsgElement2_CRC = ObjComm.objhelper.GetQIdecodedElement(qIMsgSrqREq.iMsgElements, MsgDecodedEnum.CRC);
                            // Both checks are evaluated with the non-short-circuit & and both must
                            // hold. For example, WPID 15509298 with any CRC other than 0x56A4
                            // fails.
                            if ((qIMsgElement1_WPID.ParamValue == 15509298) & (qIMsgElement2_CRC.ParamValue == 0x56A4))
                            {
                                testresult2.UpdateTestResult(TestResult.PASS);
                                testresult2.UpdateTestDesc($"Tester sent WPID/lo data packet is {"0x" + qIMsgElement1_WPID.ParamValue.ToString("X")} observed at {StaticHelpers.FormatTime(qIMsgSrqREq.dStartTime)}");
                                testresult2.UpdateTestDesc($"Tester sent WPID/lo packet With CRC value {"0x" + qIMsgElement2_CRC.ParamValue.ToString("X")}");



                            }
                            else
                            {
                                // The observed hex values are still written, so the report shows
                                // what was sent.
                                testresult2.UpdateTestResult(TestResult.FAIL);
                                testresult2.UpdateTestDesc($"Tester sent WPID/lo data packet is {"0x" + qIMsgElement1_WPID.ParamValue.ToString("X")} observed at {StaticHelpers.FormatTime(qIMsgSrqREq.dStartTime)}");
                                testresult2.UpdateTestDesc($"Tester sent WPID/lo packet With CRC value {"0x" + qIMsgElement2_CRC.ParamValue.ToString("X")}");

                            }
                            // Stores the packet's global index and timing on testresult2.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult2, qIMsgSrqREq.GlobalPktIndex, qIMsgSrqREq.dStartTime, qIMsgSrqREq.dStopTime);
                            testresult2.UpdateTestDesc("WPID/lo is sent next immediate to SRQ/rpr packet");
                        }
                        else
                        {
                            testresult2.UpdateTestResult(TestResult.FAIL);
                            testresult2.UpdateTestDesc("WPID/lo is not sent next immediate to SRQ/rpr packet");
                            testresult2.UpdateTestDesc($"Tester sent {(qIMsg != null ? qIMsg.msgType.ToString() : "no packet")} as next immediate to SRQ/rpr packet");

                        }
                        qITest.AddTest(testresult2);
                        // Without a correctly placed packet, testresult3 fails without looking for
                        // a response.
                        if (qIMsgSrqREq != null)
                        {

                            // The response is searched for across the whole capture, following the
                            // WPID/lo packet.
                            QIMsg responseForWPIDpkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsgSrqREq, MsgDecodedEnum.PTx_ACK);

                            if (responseForWPIDpkt != null)
                            {
                                // ACK passes; Specific_Application_Data, RPx_Config_Data or NAK
                                // give Indeterminate. Any other type keeps the constructed result,
                                // but its name still goes into the description.
                                if (responseForWPIDpkt.msgType == MsgType.ACK)
                                    testresult3.UpdateTestResult(TestResult.PASS);
                                else if ((responseForWPIDpkt.msgType == MsgType.Specific_Application_Data) | (responseForWPIDpkt.msgType == MsgType.RPx_Config_Data))
                                    testresult3.UpdateTestResult(TestResult.Indeterminate);
                                else if (responseForWPIDpkt.msgType == MsgType.NAK)
                                    testresult3.UpdateTestResult(TestResult.Indeterminate);
                                testresult3.UpdateTestDesc($"Response for WPID/lo packet is {responseForWPIDpkt.msgType.ToString()}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testresult3, responseForWPIDpkt.GlobalPktIndex, responseForWPIDpkt.dStartTime, responseForWPIDpkt.dStopTime);

                            }
                            else
                            {
                                testresult3.UpdateTestResult(TestResult.FAIL);
                                testresult3.UpdateTestDesc("No response was generated for WPID/lo packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            testresult3.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                            testresult3.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(testresult3);

                    }
                    else
                    {
                        // testresult3 is never added when the SRQ request is absent.
                        testresult2.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        testresult2.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(testresult2);
                    }
                }
                else
                {
                    // testresult1 is the only sub-result added on this path.
                    testresult1.UpdateTestDesc("Could not find expected WPID/lo packet");
                    testresult1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(testresult1);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id to the debug log file; earlier sub-results
                // stay and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFile, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Builds one Data_WPID_Lo status element for waitforvalidMsgs: a received text, and a
        /// prompt to adjust the coil while the packet is missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Data_WPID_Lo);
            statusMessageElement.strReceivedExpData = "Tester sent WPID/lo data packet.";
            statusMessageElement.strNotreceivedExpData = $"Tester yet to send WPID/lo data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);

            return new StatusMessage(statusMessageElements);

        }

    }
}
