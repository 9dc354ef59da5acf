/*
 * Runs one WPID/hi negotiation test against a power transmitter, then grades the captured traffic.
 * ExecuteTestcase reads a configuration flag and opens the service. It builds a request from the
 * WPID_HI_PKT_TEST_NEG encoding plus five appended bytes, runs the capture while prompting the
 * operator to swap coils, and stores the messages as a single helper in qIvalidationhelpers.
 * ValidateTest later hands that helper to ValidateSubTest, which adds up to three numbered
 * sub-results: the phase holding the packet was found, the packet right after the SRQ request
 * carried the expected values, and the transmitter answered with ACK. When the flag is false
 * nothing is sent and the test is marked NA, which ValidateTest keeps.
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
    /// The only state shared between ExecuteTestcase and ValidateTest is qIvalidationhelpers and
    /// testCase.TestResultObject, so validation depends on the execute step having stored a
    /// capture.
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_WID_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Set from the configuration on every ExecuteTestcase call and read only there.
        /// </summary>
        private bool isWPIDsupp = false;

        public override bool ExecuteTestcase()
        {            
            // The ESDF WPID flag for extended power class decides whether anything is sent at all;
            // false goes straight to the NA branch.
            isWPIDsupp = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.EXTENDED_PWR_CLASS_0_2_WPID);

            bool wasTestExecutionSuccessful = false;

            if (isWPIDsupp)
            {

                // The service is opened before the selection check, so the Stop_Service call below
                // pairs with it even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId, null, false, (int)ExtensionCommandsEnum.SET_SPEC_VERSION);

                // When the test is not selected no helper is stored, and ValidateTest then marks
                // the case FAIL because its result is not NA.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> encoded_ReqPackets = new List<byte>();

                    encoded_ReqPackets = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPID_HI_PKT_TEST_NEG, -1);//WPID hi
                    // The five added bytes complete the request: 0x4F 0x72 0x5C read together as
                    // 0x4F725C = 5206620, the WPID value ValidateSubTest expects, and 0xD5 0xD2
                    // form the expected CRC 0xD5D2.
                    encoded_ReqPackets.Add((byte)0x4F);
                    encoded_ReqPackets.Add((byte)0x72);
                    encoded_ReqPackets.Add((byte)0x5C);
                    encoded_ReqPackets.Add((byte)0xD5);
                    encoded_ReqPackets.Add((byte)0xD2);
                   
                    // Starts the run as an EPP5 transmitter in section S08_WPID under spec 1.3.3,
                    // with the assembled bytes as the packets to insert.
                    ObjComm.StartTestCase_V_1_3((int)TxType.EPP5_TX, CoilType.AutoSelect, SectionID.S08_WPID, false, true, encoded_ReqPackets, false, -1, true, 0, false, false, -1, QISpecVersion.SpecEppV_1_3_3);
                    // The two prompts run in this order: first remove the active HPP coil, then
                    // insert the auto-selected coil.
                    ObjComm.Pol_UserInteractions(TestAction.RemoveActiveCoil, CoilType.HPP_Coil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.InsertCoil, CoilType.AutoSelect, true, true, false);
                    // While waiting for messages, the operator is shown the texts from
                    // AddStatusMsgs, so they can see whether the WPID/hi packet has arrived yet.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                    // Exactly one helper is stored per selected run; ValidateTest reads index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Message_Validation, CoilType.AutoSelect));
                }
                // Runs whether or not the test was selected.
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // Setting NA here is what stops ValidateTest from overwriting the result with
                // FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting WPID functionality");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            return wasTestExecutionSuccessful;

        }



        /// <summary>
        /// With a stored capture, delegates to ValidateSubTest and returns its value. Without one,
        /// it sets FAIL and a setup hint unless the case is already NA, and returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            // Empty when the WPID flag was false or the test was not selected.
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
        /// Sub-results are added in stages. If the phase is missing, only testresult1 (FAIL) is
        /// added. If the SRQ request is missing, testresult1 (PASS) and testresult2 (FAIL) are
        /// added. Otherwise all three are added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult testresult1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Negotiation Phase", 1);
                QITestResult testresult2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify inserted WPID/hi packet", 2);
                QITestResult testresult3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify the Response of WPID/hi packet", 3);

                
                // Looks in the captured phases for a VerificationImmediate phase holding a
                // Data_WPID_Hi message whose WPID_DATA is 5206620; null means no such phase was
                // captured.
                QIPhaseControl qIPhaseControlVerificationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.VerificationImmediate, MsgType.Data_WPID_Hi,5206620, MsgDecodedEnum.WPID_DATA, false);
                if (qIPhaseControlVerificationPhase != null)
                {
                    testresult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testresult1);

                    QIMsg qIMsgSrqREq = null;
                    // The SRQ request with code 2 anchors the search, because the WPID/hi packet
                    // must be the message directly after it.
                    QIMsg RpoForWPIDreq = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControlVerificationPhase.qIMsgs, MsgType.SRQ_RT_REQ, MsgDecodedEnum.SRQ_rpt_REQ_Code, 2);
                    if (RpoForWPIDreq != null)
                    {
                        QIMsg qIMsg = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControlVerificationPhase.qIMsgs, RpoForWPIDreq, true, MsgDecodedEnum.SRQ_rpt_REQ_Code);
                        // The null-conditional makes a missing following message compare unequal,
                        // so it lands in the FAIL branch with "no packet" text.
                        if (qIMsg?.msgType == MsgType.Data_WPID_Hi)
                        {
                            // This is the only assignment, so a non-null qIMsgSrqREq later means
                            // the packet was in the right place, even if its values did not match.
                            qIMsgSrqREq = qIMsg;
                            QIMsgElement qIMsgElement1_WPID = ObjComm.objhelper.GetQIdecodedElement(qIMsgSrqREq.iMsgElements, MsgDecodedEnum.WPID_DATA);
                            QIMsgElement qIMsgElement2_CRC = ObjComm.objhelper.GetQIdecodedElement(qIMsgSrqREq.iMsgElements, MsgDecodedEnum.CRC);
                            // Both comparisons are evaluated with the non-short-circuit &. Both
                            // must hold, so a WPID of 5206620 with CRC 0xD5D3 fails on the CRC
                            // alone.
                            if ((qIMsgElement1_WPID.ParamValue == 5206620) & (qIMsgElement2_CRC.ParamValue == 0xD5D2))
                            {
                                testresult2.UpdateTestResult(TestResult.PASS);
                                testresult2.UpdateTestDesc($"Tester sent WPID/hi data packet is {"0x" + qIMsgElement1_WPID.ParamValue.ToString("X")} observed at {StaticHelpers.FormatTime(qIMsgSrqREq.dStartTime)}");
                                testresult2.UpdateTestDesc($"Tester sent WPID/hi packet With CRC value {"0x" + qIMsgElement2_CRC.ParamValue.ToString("X")}");



                            }
                            else
                            {
                                // A mismatch still records the observed WPID and CRC in hex, so
                                // the report shows what was actually sent.
                                testresult2.UpdateTestResult(TestResult.FAIL);
                                testresult2.UpdateTestDesc($"Tester sent WPID/hi data packet is {"0x" + qIMsgElement1_WPID.ParamValue.ToString("X")} observed at {StaticHelpers.FormatTime(qIMsgSrqREq.dStartTime)}");
                                testresult2.UpdateTestDesc($"Tester sent WPID/hi packet With CRC value {"0x" + qIMsgElement2_CRC.ParamValue.ToString("X")}");

                            }
                            testresult2.UpdateTestDesc("WPID/hi is sent next immediate to SRQ/rpr packet");
                         
                            // Ties the sub-result to the packet's global index and start and stop
                            // times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult2, qIMsgSrqREq.GlobalPktIndex, qIMsgSrqREq.dStartTime, qIMsgSrqREq.dStopTime);

                        }
                        else
                        {
                            testresult2.UpdateTestResult(TestResult.FAIL);
                            testresult2.UpdateTestDesc("WPID/hi is not sent next immediate to SRQ/rpr packet");
                            testresult2.UpdateTestDesc($"Tester sent {(qIMsg != null ? qIMsg.msgType.ToString() : "no packet")} as next immediate to SRQ/rpr packet");

                        }
                        qITest.AddTest(testresult2);
                        // If the placement check failed there is no packet to find a response for,
                        // so testresult3 fails without searching.
                        if (qIMsgSrqREq != null)
                        {

                            // The response is looked up in the whole capture rather than only the
                            // phase messages, starting from the WPID/hi packet.
                            QIMsg responseForWPIDpkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsgSrqREq, MsgDecodedEnum.PTx_ACK);

                            if (responseForWPIDpkt != null)
                            {
                                // ACK passes; Specific_Application_Data, RPx_Config_Data or NAK
                                // give Indeterminate. Any other type leaves the result as
                                // constructed, while the description still names the type.
                                if (responseForWPIDpkt.msgType == MsgType.ACK)
                                    testresult3.UpdateTestResult(TestResult.PASS);
                                else if ((responseForWPIDpkt.msgType == MsgType.Specific_Application_Data) | (responseForWPIDpkt.msgType == MsgType.RPx_Config_Data))
                                    testresult3.UpdateTestResult(TestResult.Indeterminate);
                                else if (responseForWPIDpkt.msgType == MsgType.NAK)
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
                        // Without the SRQ request, testresult3 is never created in the report.
                        testresult2.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        testresult2.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(testresult2);
                    }
                }
                else
                {
                    // testresult1 is the only sub-result added on this path.
                    testresult1.UpdateTestDesc("Could not find expected WPID/hi packet");
                    testresult1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(testresult1);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id to the debug log file. The method still
                // returns false, and sub-results added before the throw stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFile, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Builds the status shown by waitforvalidMsgs: one Data_WPID_Hi element with a text for
        /// when it is received and one asking the operator to adjust the coil while it is missing.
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
