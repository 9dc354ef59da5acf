/*
 * Runs and grades one negotiation-phase FOD test on the reference coil. ExecuteTestcase builds a
 * payload, starts the tester with it, cycles Qi charging, waits for an FOD status packet and
 * stores the captured messages in qIvalidationhelpers. ValidateTest must run afterwards, because
 * it reads the first stored helper. ValidateSubTest looks for a negotiation phase holding an FOD
 * status with value 0x9C. It checks that this packet comes straight after the specific request for
 * power class 2, then grades the reply to it as PASS, Warning or FAIL.
 */
using System;
using System.Collections.Generic;
using QiDataModelTPR.TestExecutionFiles;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_RES_001 : TCExecutionAbstract
    {
        #region Execution
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service runs whether or not the test is selected, and Stop_Service below pairs
            // with it on every path.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // For an unselected test nothing is captured, so qIvalidationhelpers stays empty and
            // ValidateTest takes its FAIL branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The list returned here replaces the empty one just created; the two bytes
                // appended next extend it, so the last byte (0x9C) ends the payload.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_NEG_S07_RES_001);
                payload.Add(0xFC);
                // 0x9C is the same value ValidateSubTest passes to the phase search and to
                // VerifyFODPacket, so changing it here means changing both of those too.
                payload.Add(0x9C);
                ObjComm.StartTestCase_V_1_3(6, CoilType.Reference_Coil, SectionID.S17, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
                ObjComm.Pol_UserInteractions(TestAction.StopQiCharging);
                ObjComm.Pol_UserInteractions(TestAction.StartQiCharging, CoilType.Reference_Coil);
                // The StatusMessage from AddStatusMsgs supplies the on-screen prompts while
                // waiting for the FOD status packet.
                ObjComm.waitforvalidMsgs(2 * 5, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is added per run, and ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.Reference_Coil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }

        public override bool ValidateTest()
        {
            Boolean verdict = false;
            // A helper exists only if ExecuteTestcase ran with the test selected.
            if (qIvalidationhelpers.Count > 0)
            {
                verdict = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's current TestResult is passed back through UpdateTestResult
                // once the subtests have been added under it.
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
                QITestResult ResponseToFOD1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify the Response of FOD packet", 3);
                // Returns null unless the capture has a negotiation phase containing an FOD_Status
                // whose value matches the payload's final byte 0x9C.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.FOD_Status, 0x9C);
                if (qIPhaseControl != null)
                {
                    ParentTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ParentTest, true);
                    // Only the phase's own messages are searched for a Specific_Request whose
                    // Power_Class decodes to 2.
                    QIMsg sRQMsg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Power_Class, 2);// SRQ /PC:2 is expected next FOD/qf msg.
                    QIMsg FODqfMsg = null;
                    if (sRQMsg != null)
                    {
                        // The message directly after the request must be the FOD packet; a later
                        // one does not count.
                        QIMsg immediateSRQresponse = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControl.qIMsgs, sRQMsg);
                        // The null-conditional covers a request with no following message: null
                        // never equals FOD_Status, so it falls to the FAIL branch.
                        if (immediateSRQresponse?.msgType == MsgType.FOD_Status)
                        {
                            // If either element lookup returns null, reading DecodedVal throws,
                            // and the catch below logs the exception with the subtests added so
                            // far kept.
                            QIMsgElement FODSubMsgReserved = ObjComm.objhelper.GetQIdecodedElement(immediateSRQresponse.iMsgElements, MsgDecodedEnum.FOD_Sub_Msg_Reserved);
                            QIMsgElement FODSubMsgType = ObjComm.objhelper.GetQIdecodedElement(immediateSRQresponse.iMsgElements, MsgDecodedEnum.FOD_Subsequent_Message_Type);
                            // This test expects the reserved field to be 0 and the subsequent type
                            // to be 0x3F; the same pair is passed to VerifyFODPacket below.
                            if (FODSubMsgReserved.DecodedVal == 0 && FODSubMsgType.DecodedVal == 0x3F)
                            {
                                FODqfMsg = immediateSRQresponse;
                                FOD0.UpdateTestDesc("Tester sent FOD/qf data packet is with payload as 0x" + FODSubMsgType.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(immediateSRQresponse.dStartTime, Units.SECONDS));
                                FOD0.UpdateTestDesc("FOD/qf is sent next immediate to SRQ/rpr packet");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(FOD0, FODqfMsg.GlobalPktIndex, FODqfMsg.dStartTime, FODqfMsg.dStopTime);
                            }
                            else
                            {
                                FOD0.UpdateTestResult(TestResult.FAIL);
                                FOD0.UpdateTestDesc("FOD/qf is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            FOD0.UpdateTestResult(TestResult.FAIL);
                            FOD0.UpdateTestDesc("FOD/qf is not sent next immediate to SRQ/rpr packet");
                        }
                        // FOD0 is added whether it passed or failed, so the report always shows it
                        // once a request was found.
                        qITest.AddTest(FOD0, true);
                        if (FODqfMsg != null)
                        {
                            ObjComm.objhelper.VerifyFODPacket(FOD0, FODqfMsg, 0x3F, 0, 0x9C);
                            // The reply is searched for in the whole capture, not just the
                            // negotiation phase, starting from the FOD packet's timing.
                            QIMsg responseOfFOD = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, FODqfMsg, MsgDecodedEnum.count_TimestampStart);
                            if (responseOfFOD != null)
                            {
                                //SSQ/fod
                                if (responseOfFOD.msgType == MsgType.e_e || responseOfFOD.msgType == MsgType.e_1B)
                                {
                                    // e_e or e_1B counts as PASS; SRP or e_19 counts as Warning.
                                    ResponseToFOD1.UpdateTestResult(TestResult.PASS);
                                }
                                //SQ/e-s
                                else if (responseOfFOD.msgType == MsgType.SRP || responseOfFOD.msgType == MsgType.e_19)
                                {
                                    ResponseToFOD1.UpdateTestResult(TestResult.Warning);
                                }
                                // Any other reply type gets no result set here, only this
                                // description and its timing.
                                ResponseToFOD1.UpdateTestDesc("Response for FOD packet is " + responseOfFOD.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ResponseToFOD1, responseOfFOD.GlobalPktIndex, responseOfFOD.dStartTime, responseOfFOD.dStopTime);
                            }
                            else
                            {
                                ResponseToFOD1.UpdateTestResult(TestResult.FAIL);
                                ResponseToFOD1.UpdateTestDesc("No response was generated for FOD packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // When the FOD packet check failed, the reply subtest is marked FAIL
                            // without looking for a reply.
                            ResponseToFOD1.UpdateTestDesc("Tester unable to send FOD/qf packet ,Verify the setup and rerun");
                            ResponseToFOD1.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(ResponseToFOD1, true);

                    }
                    else
                    {
                        // Without the request, only FOD0 is reported and the reply subtest is
                        // never added.
                        FOD0.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        FOD0.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(FOD0, true);
                    }
                }
                else
                {
                    // Only ParentTest is reported when no matching phase exists.
                    ParentTest.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet,Verify the setup and rerun");
                    ParentTest.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(ParentTest, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation; subtests already added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> " + "ValidateTest()" + ex?.ToString());
            }
            return verifyresult;
        }

        /// <summary>
        /// Builds a single FOD_Status element with received and not-received prompt texts for
        /// waitforvalidMsgs.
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
