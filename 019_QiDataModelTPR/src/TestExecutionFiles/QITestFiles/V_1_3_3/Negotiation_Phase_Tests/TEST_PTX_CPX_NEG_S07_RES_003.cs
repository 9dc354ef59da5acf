/*
 * Runs and grades a negotiation-phase FOD test on the reference coil with 0xFE and 0x39 appended
 * to its payload. ExecuteTestcase starts the tester, cycles Qi charging, waits for an FOD status
 * packet and stores the capture for ValidateTest. ValidateSubTest looks for a negotiation phase
 * holding an FOD status with value 0x39 and requires the packet right after the power-class-2
 * specific request to have reserved field 2 and subsequent type 0x3F. Its grading is the reverse
 * of the sibling tests: an e_19 reply passes, while SRP, e_e or e_1B only warn.
 */
using System;
using System.Collections.Generic;
using QiDataModelTPR.TestExecutionFiles;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_RES_003 : TCExecutionAbstract
    {
        #region Execution
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Stop_Service at the end balances this on both the selected and unselected paths.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // If the test is unselected, validation later finds no helper and marks the test FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The appended bytes 0xFE and 0x39 follow the decoded list; 0x39 is reused below
                // in the phase search and in VerifyFODPacket.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_NEG_S07_RES_001);
                payload.Add(0xFE);
                payload.Add(0x39);
                ObjComm.StartTestCase_V_1_3(6, CoilType.Reference_Coil, SectionID.S17, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
                ObjComm.Pol_UserInteractions(TestAction.StopQiCharging);
                ObjComm.Pol_UserInteractions(TestAction.StartQiCharging, CoilType.Reference_Coil);
                // Waits for the FOD_Status described by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(2 * 5, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The first and only helper, which ValidateTest reads at index 0.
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
                // Passes the object's current result back through UpdateTestResult after the
                // subtests are in place.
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
                // Null unless a negotiation phase has an FOD_Status with value 0x39.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.FOD_Status, 0x39);
                if (qIPhaseControl != null)
                {
                    ParentTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ParentTest, true);
                    // Looks inside the found phase only, for a Specific_Request with Power_Class
                    // 2.
                    QIMsg sRQMsg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Power_Class, 2);// SRQ /PC:2 is expected next FOD/qf msg.
                    QIMsg FODqfMsg = null;
                    if (sRQMsg != null)
                    {
                        // The FOD packet must be the very next message after the request.
                        QIMsg immediateSRQresponse = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControl.qIMsgs, sRQMsg);
                        // With no following message the null-conditional gives null, so FOD0
                        // fails.
                        if (immediateSRQresponse?.msgType == MsgType.FOD_Status)
                        {
                            QIMsgElement FODSubMsgReserved = ObjComm.objhelper.GetQIdecodedElement(immediateSRQresponse.iMsgElements, MsgDecodedEnum.FOD_Sub_Msg_Reserved);
                            QIMsgElement FODSubMsgType = ObjComm.objhelper.GetQIdecodedElement(immediateSRQresponse.iMsgElements, MsgDecodedEnum.FOD_Subsequent_Message_Type);
                            // Reserved field 2 and subsequent type 0x3F are the arguments later
                            // given to VerifyFODPacket; a null element lookup would throw into the
                            // catch.
                            if (FODSubMsgReserved.DecodedVal == 2 && FODSubMsgType.DecodedVal == 0x3F)
                            {
                                FODqfMsg = immediateSRQresponse;
                                // Unlike the sibling tests, this description prints the reserved
                                // element's ParamValue in hex.
                                FOD0.UpdateTestDesc("Tester sent FOD/2 data packet with payload as 0x" + FODSubMsgReserved.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(immediateSRQresponse.dStartTime, Units.SECONDS));
                                FOD0.UpdateTestDesc("FOD/2 is sent next immediate to SRQ/rpr packet");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(FOD0, FODqfMsg.GlobalPktIndex, FODqfMsg.dStartTime, FODqfMsg.dStopTime);
                            }
                            else
                            {
                                FOD0.UpdateTestResult(TestResult.FAIL);
                                FOD0.UpdateTestDesc("FOD/2 is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            FOD0.UpdateTestResult(TestResult.FAIL);
                            FOD0.UpdateTestDesc("FOD/2 is not sent next immediate to SRQ/rpr packet");
                        }
                        // FOD0 is added on both the pass and fail paths.
                        qITest.AddTest(FOD0, true);
                        if (FODqfMsg != null)
                        {
                            ObjComm.objhelper.VerifyFODPacket(FOD0, FODqfMsg, 0x3F, 2, 0x39);
                            // Looks through every captured message, not only the phase, for the
                            // reply to the FOD packet.
                            QIMsg responseOfFOD = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, FODqfMsg, MsgDecodedEnum.count_TimestampStart);
                            if (responseOfFOD != null)
                            {
                                // Here e_19 is the passing reply, while SRP, e_e and e_1B give a
                                // Warning; any other type gets only the description and timing.
                                if (responseOfFOD.msgType == MsgType.e_19)
                                {
                                    ResponseToFOD3.UpdateTestResult(TestResult.PASS);
                                }
                                else if (responseOfFOD.msgType == MsgType.SRP || responseOfFOD.msgType == MsgType.e_e || responseOfFOD.msgType == MsgType.e_1B)
                                {
                                    ResponseToFOD3.UpdateTestResult(TestResult.Warning);
                                }
                                ResponseToFOD3.UpdateTestDesc("Response for FOD packet is " + responseOfFOD.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ResponseToFOD3, responseOfFOD.GlobalPktIndex, responseOfFOD.dStartTime, responseOfFOD.dStopTime);
                            }
                            else
                            {
                                // FAIL when no reply follows the FOD packet.
                                ResponseToFOD3.UpdateTestResult(TestResult.FAIL);
                                ResponseToFOD3.UpdateTestDesc("No response was generated for FOD packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // The FOD packet was missing or did not match, so the reply subtest
                            // fails without any search.
                            ResponseToFOD3.UpdateTestDesc("Tester unable to send FOD/2 packet ,Verify the setup and rerun");
                            ResponseToFOD3.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(ResponseToFOD3, true);

                    }
                    else
                    {
                        // Without the power-class-2 request, the reply subtest is never added.
                        FOD0.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        FOD0.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(FOD0, true);
                    }
                }
                else
                {
                    // Only ParentTest is recorded, as FAIL, when the expected phase is absent.
                    ParentTest.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet,Verify the setup and rerun");
                    ParentTest.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(ParentTest, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with TestCaseEnum; subtests added before the throw stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestCaseEnum.ToString() + " --> " + "ValidateTest()" + ex?.ToString());
            }
            return verifyresult;
        }

        /// <summary>
        /// Creates one FOD_Status prompt pair for the wait loop, in the same form as the sibling
        /// tests.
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
