/*
 * Runs and judges a test in which a poll packet carrying 0x33 is handed to the tester's packet
 * loop during a CL17 session. It then checks the power transfer phase, when the first poll
 * appears, and the BSUT's response time to the first five polls. ExecuteTestcase sets up the
 * packet loop before starting the test case, waits for messages and stores the capture as the
 * first entry of qIvalidationhelpers. ValidateTest passes that entry to ValidateSubTest, which
 * adds child results to the test case's result object and records each measured response time in
 * testCase.m_MeasurementObj.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Uses testCase, ObjComm and qIvalidationhelpers from TCExecutionAbstract; ExecuteTestcase
    /// must fill qIvalidationhelpers before ValidateTest runs.
    /// </summary>
    class TEST_PTX_CPX_POW_S15_TIM_001: TCExecutionAbstract
    {
        /// <summary>
        /// Only captures data and always returns false; the verdict comes from ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When unselected, nothing is added to qIvalidationhelpers, and ValidateTest then
            // marks the test FAIL.
            if(testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> poll = new List<QiPacket>();
                // The payload byte 0x33 matches the Header value that ValidateSubTest later uses
                // to find this poll in the capture.
                QiPacket pollPacket = new QiPacket(3, 0, QHeader.Poll, 0, false, false);
                pollPacket.payload = new List<byte>();
                pollPacket.payload.Add(0x33);
                pollPacket.PreambleCount = 0;
                poll.Add(pollPacket);
                // Clearing happens first, and the poll list is handed to LoopPacketwithTimer in
                // whenPacketDone mode, both before StartTestCase_V_1_3 starts the test case.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.whenPacketDone, poll);
                CoilType ct = CoilType.CL17;
                ObjComm.StartTestCase_V_1_3(42, ct, SectionID.POW_S15, true, false, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.Pol_UserInteractions_Instructions, CoilType.PRU0, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Pol_UserInteractions_CoilPlaced, ct, true, true);
                // Waits using the two expectations from AddStatusMsgs, a StartupMessage and a
                // Poll, then the next line stores what was captured.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.undefined, ct));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // Only the first captured entry is judged.
            if(qIvalidationhelpers.Count>0)
            {
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Unlike an NA-aware check, this marks FAIL whenever nothing was captured,
                // whatever the current result.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
                return bResult;
        }

        /// <summary>
        /// Adds a phase result, a poll-timing result and one response-time result per measured poll
        /// to qITest; returns false in every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            QITestResult Verify_header55 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
            QITestResult Verify_DSRPollpckt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify DSR/Poll packet", 2);
            QITestResult VerifyTresptoDsrPollPckt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_Response of DSR/Poll packet", 3);
            try
            {
                // A null phase adds only the failed Verify_header55 and skips all timing checks.
                QIPhaseControl pheaseCntrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
                if (pheaseCntrl != null)
                {
                    Verify_header55.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Verify_header55, true);
                    // header51 is the tester's poll marker message and pollPacket the first Poll
                    // whose Header element is 0x33; either may be null.
                    QIMsg header51 = ObjComm.objhelper.GetExpectedQIMessage(pheaseCntrl.qIMsgs, MsgType.Tester_QMessages, MsgDecodedEnum.poll, 0);
                    QIMsg pollPacket = ObjComm.objhelper.GetExpectedQIMessage(pheaseCntrl.qIMsgs, MsgType.Poll, MsgDecodedEnum.Header, 0x33);
                    if (header51 != null)
                    {
                        if (pollPacket != null)
                        {
                            // Both limits are exclusive: with header51 starting at 10.0, a poll
                            // passes only if it starts after 11.0 and before 15.0.
                            if (pollPacket.dStartTime<(header51.dStartTime+5) && pollPacket.dStartTime > (header51.dStartTime + 1))
                                Verify_DSRPollpckt.UpdateTestResult(TestResult.PASS);
                            else
                                Verify_DSRPollpckt.UpdateTestResult(TestResult.FAIL);
                            Verify_DSRPollpckt.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(pollPacket.dStartTime) +
                                 " Limits[ " + StaticHelpers.FormatTime(header51.dStartTime + 1) + "~" + StaticHelpers.FormatTime(header51.dStartTime + 5) + " ]", -1);
                            // Links this result to the poll packet's global index and times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_DSRPollpckt, pollPacket.GlobalPktIndex, pollPacket.dStartTime, pollPacket.dStopTime);
                        }
                        else
                        {
                            Verify_DSRPollpckt.UpdateTestResult(TestResult.FAIL);
                            Verify_DSRPollpckt.UpdateTestDesc("Tester unable to send DSR/Poll data packet .", -1);
                        }
                    }
                    else
                    {
                        Verify_DSRPollpckt.UpdateTestResult(TestResult.FAIL);
                        Verify_DSRPollpckt.UpdateTestDesc("Tester unable to send RP/0 data packet .", -1);
                    }
                    List<QIMsg> messageType = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(pheaseCntrl.qIMsgs, MsgType.Poll);
                    // Consecutive-poll timing is checked across every Poll in the phase and
                    // recorded on Verify_DSRPollpckt before it is added on the next line.
                    ObjComm.objhelper.ValidateConsecutivePacketTiming(Verify_DSRPollpckt, messageType, 3000, 2000);
                    qITest.AddTest(Verify_DSRPollpckt, true);
                    QIProtocolTimeParams timeparams = new QIProtocolTimeParams();
                    // At least five polls are required, and only the first five are measured even
                    // when more exist.
                    if (messageType.Count >= 5)
                    {
                        double TRespValid = 0.0;
                        for (int i = 0; i < 5; i++)
                        {
                            // A new result object is created per poll, so each of the five
                            // measurements is added as its own entry.
                            VerifyTresptoDsrPollPckt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_Response of DSR/Poll packet", 3);
                            QIMsg validTRes = ObjComm.objhelper.GetQImessageResponse(pheaseCntrl.qIMsgs, messageType[i], MsgDecodedEnum.ReceivedAllData);
                            if(validTRes!=null)
                            {
                                // T_response runs from the end of the poll to the start of its
                                // response, for example 2.0105 - 2.0100 = 0.0005.
                                TRespValid = validTRes.dStartTime - messageType[i].dStopTime;
                                // Both bounds come from a default QIProtocolTimeParams and are
                                // inclusive.
                                if (TRespValid <= timeparams.t_Response_max && TRespValid >= timeparams.t_Response_min)
                                    VerifyTresptoDsrPollPckt.UpdateTestResult(TestResult.PASS);
                                else
                                    VerifyTresptoDsrPollPckt.UpdateTestResult(TestResult.FAIL);
                                VerifyTresptoDsrPollPckt.UpdateTestDesc("Measured T_response for DSR/poll packet is " + StaticHelpers.FormatTime(TRespValid) + " at " +
                                    StaticHelpers.FormatTime(messageType[i].dStartTime), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyTresptoDsrPollPckt, validTRes.GlobalPktIndex,
                                    validTRes.dStartTime, validTRes.dStopTime);
                                // The measured value is multiplied by 1000 to match the Milli
                                // prefix, so 0.0005 is stored as 0.5.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Mod_Depth_Change, messageType[i].dStopTime.ToString(),
                                    TRespValid*1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                            }
                            else
                            {
                                // A poll with no matching response is reported as FAIL at that
                                // poll's start time, and the loop continues with the next poll.
                                VerifyTresptoDsrPollPckt.UpdateTestResult(TestResult.FAIL);
                                VerifyTresptoDsrPollPckt.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(messageType[i].dStartTime), -1);
                            }   
                            qITest.AddTest(VerifyTresptoDsrPollPckt, true);
                        }
                    }
                    else
                    {
                        // With fewer than five polls, a single FAIL entry is added in place of the
                        // per-poll results.
                        VerifyTresptoDsrPollPckt.UpdateTestResult(TestResult.FAIL);
                        VerifyTresptoDsrPollPckt.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets", -1);
                        qITest.AddTest(VerifyTresptoDsrPollPckt, true);
                    }
                }
                else
                {
                    Verify_header55.UpdateTestResult(TestResult.FAIL);
                    Verify_header55.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.", -1);
                    qITest.AddTest(Verify_header55, true);
                }
            }
            catch (Exception e)
            {
                // Any exception is only logged, so results added before it stay on qITest and the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e);
            }
            return bResult;
        }

        /// <summary>
        /// Builds two expectations for waitforvalidMsgs, a StartupMessage and a Poll, each with
        /// received and not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement statusMsgElement = new StatusMessageElement(MsgType.StartupMessage, false, 1);
            statusMsgElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMsgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgElements.Add(statusMsgElement);
            StatusMessageElement statusMsgElement2 = new StatusMessageElement(MsgType.Poll, false, 2);
            statusMsgElement2.strReceivedExpData = "Tester sent DSR/poll data packet.";
            statusMsgElement2.strNotreceivedExpData = "Tester yet to send DSR/poll data packet, please adjust the coil!";
            statusMsgElements.Add(statusMsgElement2);
            return new StatusMessage(statusMsgElements,2);
        }
    }
}
