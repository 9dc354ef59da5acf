/*
 * Runs and grades a negotiation-phase FOD test on the reference coil, built the same way as its
 * neighbours but using the bytes 0xFD and 0x6F. ExecuteTestcase starts the tester with that
 * payload, cycles Qi charging, waits for an FOD status packet and stores the capture. ValidateTest
 * reads that capture. ValidateSubTest looks for a negotiation phase holding an FOD status with
 * value 0x6F and requires the packet right after the power-class-2 specific request to have
 * reserved field 1 and subsequent type 0x3F. The reply to it is graded PASS for e_e or e_1B, and
 * Warning for SRP or e_19.
 */
using System;
using System.Collections.Generic;
using QiDataModelTPR.TestExecutionFiles;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_RES_002 : TCExecutionAbstract
    {
        #region Execution
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Paired with Stop_Service below, which runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // If the test is not selected, no helper is stored and validation reports "Could not
            // capture complete messages".
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The two bytes appended next follow the decoded enum bytes; the final one, 0x6F,
                // is the value ValidateSubTest searches for.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_NEG_S07_RES_001);
                payload.Add(0xFD);
                payload.Add(0x6F);
                ObjComm.StartTestCase_V_1_3(6, CoilType.Reference_Coil, SectionID.S17, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
                ObjComm.Pol_UserInteractions(TestAction.StopQiCharging);
                ObjComm.Pol_UserInteractions(TestAction.StartQiCharging, CoilType.Reference_Coil);
                // Waits using the FOD_Status prompts from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(2 * 5, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A single helper per run; ValidateTest uses only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.Reference_Coil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }

        public override bool ValidateTest()
        {
            Boolean verdict = false;
            if (qIvalidationhelpers.Count > 0)
            {
                verdict = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's existing TestResult back through UpdateTestResult
                // after its subtests were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return verdict;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean verifyresult = false;
            try
            {
                QITestResult ParentTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Negotiation Phase", 1);
                QITestResult FOD0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify FOD packet", 2);
                QITestResult ResponseToFOD3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify the Response of FOD packet", 3);
                // Null unless a negotiation phase contains an FOD_Status with value 0x6F, matching
                // the payload's last byte.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.FOD_Status, 0x6F);
                if (qIPhaseControl != null)
                {
                    ParentTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ParentTest, true);
                    // The search is limited to the phase's messages and needs Power_Class decoded
                    // as 2.
                    QIMsg sRQMsg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Power_Class, 2);// SRQ /PC:2 is expected next FOD/qf msg.
                    QIMsg FODqfMsg = null;
                    if (sRQMsg != null)
                    {
                        // Only the message immediately following the request is considered.
                        QIMsg immediateSRQresponse = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControl.qIMsgs, sRQMsg);
                        // A missing next message yields null, which fails the comparison and
                        // reports FAIL.
                        if (immediateSRQresponse?.msgType == MsgType.FOD_Status)
                        {
                            QIMsgElement FODSubMsgReserved = ObjComm.objhelper.GetQIdecodedElement(immediateSRQresponse.iMsgElements, MsgDecodedEnum.FOD_Sub_Msg_Reserved);
                            QIMsgElement FODSubMsgType = ObjComm.objhelper.GetQIdecodedElement(immediateSRQresponse.iMsgElements, MsgDecodedEnum.FOD_Subsequent_Message_Type);
                            // Reserved must be 1 here (the sibling tests use 0 and 2), with
                            // subsequent type 0x3F; VerifyFODPacket receives the same 0x3F, 1 and
                            // 0x6F.
                            if (FODSubMsgReserved.DecodedVal == 1 && FODSubMsgType.DecodedVal == 0x3F)
                            {
                                FODqfMsg = immediateSRQresponse;
                                FOD0.UpdateTestDesc("Tester sent FOD/rf data packet with payload as 0x" + FODSubMsgType.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(immediateSRQresponse.dStartTime, Units.SECONDS));
                                FOD0.UpdateTestDesc("FOD/rf is sent next immediate to SRQ/rpr packet");
                                // Links FOD0 to the packet's global index and start and stop
                                // times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(FOD0, FODqfMsg.GlobalPktIndex, FODqfMsg.dStartTime, FODqfMsg.dStopTime);
                            }
                            else
                            {
                                FOD0.UpdateTestResult(TestResult.FAIL);
                                FOD0.UpdateTestDesc("FOD/rf is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            FOD0.UpdateTestResult(TestResult.FAIL);
                            FOD0.UpdateTestDesc("FOD/rf is not sent next immediate to SRQ/rpr packet");
                        }
                        // Added on both the pass and fail paths once the request exists.
                        qITest.AddTest(FOD0, true);
                        if (FODqfMsg != null)
                        {
                            // Runs only when the packet matched, so FOD0 gets the detailed check
                            // after it has already been added to qITest.
                            ObjComm.objhelper.VerifyFODPacket(FOD0, FODqfMsg, 0x3F, 1, 0x6F);
                            // Searches the full capture, not only the phase, for the message
                            // answering the FOD packet.
                            QIMsg responseOfFOD = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, FODqfMsg, MsgDecodedEnum.count_TimestampStart);
                            if (responseOfFOD != null)
                            {
                                //SSQ/fod
                                if (responseOfFOD.msgType == MsgType.e_e || responseOfFOD.msgType == MsgType.e_1B)
                                {
                                    // PASS for e_e or e_1B, Warning for SRP or e_19; any other
                                    // type leaves the result unset and only adds the description
                                    // below.
                                    ResponseToFOD3.UpdateTestResult(TestResult.PASS);
                                }
                                //SQ/e-s
                                else if (responseOfFOD.msgType == MsgType.SRP || responseOfFOD.msgType == MsgType.e_19)
                                {
                                    ResponseToFOD3.UpdateTestResult(TestResult.Warning);
                                }
                                ResponseToFOD3.UpdateTestDesc("Response for FOD packet is " + responseOfFOD.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ResponseToFOD3, responseOfFOD.GlobalPktIndex, responseOfFOD.dStartTime, responseOfFOD.dStopTime);
                            }
                            else
                            {
                                ResponseToFOD3.UpdateTestResult(TestResult.FAIL);
                                // FAIL when the packet was sent but nothing answered it.
                                ResponseToFOD3.UpdateTestDesc("No response was generated for FOD packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // Reached when the request existed but the next message was not the
                            // expected FOD packet.
                            ResponseToFOD3.UpdateTestDesc("Tester unable to send FOD/rf packet ,Verify the setup and rerun");
                            ResponseToFOD3.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(ResponseToFOD3, true);

                    }
                    else
                    {
                        // With no power-class-2 request, FOD0 is the only subtest added and the
                        // reply subtest is skipped.
                        FOD0.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        FOD0.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(FOD0, true);
                    }
                }
                else
                {
                    // No negotiation phase with the 0x6F FOD packet was found, so only ParentTest
                    // is added, as FAIL.
                    ParentTest.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet, Verify the setup and rerun");
                    ParentTest.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(ParentTest, true);
                }
            }
            catch (Exception ex)
            {
                // Logs using TestCaseEnum; the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestCaseEnum.ToString() + " --> " + "ValidateTest()" + ex?.ToString());
            }
            return verifyresult;
        }

        /// <summary>
        /// A single FOD_Status entry with prompts shown while waitforvalidMsgs is pending.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.FOD_Status);
            statusMessageElement1.strReceivedExpData = "Tester sent FOD data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 1);
            return statusMessage;
        }

        #endregion
    }
}
