/*
 * Runs one negotiation test in which the tester sends a proprietary packet with header 0xC4 after
 * a CFG/ep packet, and then grades the device's reply. ExecuteTestcase starts the service. When
 * the test is selected, it builds the packet, starts the session, prompts the operator, waits for
 * the packet and stores the captured messages. ValidateTest later takes the first stored capture
 * and passes it to ValidateSubTest, which adds up to two numbered sections to the test result.
 * AddStatusMsgs supplies the condition that ExecuteTestcase waits on while capturing.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Keeps no state of its own; the capture moves from ExecuteTestcase to ValidateTest through
    /// the inherited qIvalidationhelpers list.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_SQX_041 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bExec = false;
            // The service is started whether or not the test is selected, and it is stopped at the
            // end in both cases, so the two calls stay paired.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The packet is the 0xC4 header byte followed by the bytes from UpdatePayload; 196
                // is the decimal form of that same header value.
                var CFGcmd = new List<byte>() { 0xC4 };
                CFGcmd.AddRange(ObjComm.objhelper.UpdatePayload(196));
                ObjComm.StartTestCase_V_1_3(9, CoilType.B, SectionID.PTx1, false, true, CFGcmd, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // The operator is first asked to adjust the current on coil A and then to adjust
                // coil B, and both prompts happen before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.AdjustCurrent, CoilType.A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.B, true, true, false);
                // Waits on the condition built by AddStatusMsgs, bounded by the one-minute timing
                // parameter; whatever was gathered by then is stored on the next line.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Storing the capture is what lets ValidateTest run the checks; an unselected test
                // leaves the list empty, so validation reports pending.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestForCompliance, CoilType.B));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bExec;
        }
        public override bool ValidateTest()
        {
            bool Result = false;
            // Only the first stored capture is checked.
            if (qIvalidationhelpers.Count > 0)
            {
                Result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sets the overall result again after ValidateSubTest has added its sections.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture there is nothing to judge, so the result is marked pending
                // rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.TestVerificationPending);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return Result;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Result = false;
            QITestResult SectionResult, SectionResult1;
            QIMsg TPtxCmdmsg;
            List<QIMsg> TPtxCfgCmds;
            QIMsg prevMsg, nextMsg, firstResponse;
            try
            {
                SectionResult = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify Proprietary/16 packet", 1);
                SectionResult1 = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify the Response of Proprietary/16 packet", 2);
                TPtxCmdmsg = null;
                // Matches on the raw message type value 0xC4 and keeps every such packet in
                // capture order.
                TPtxCfgCmds = qIvalidationhelper.qIMsgs.FindAll(x => (int)x.msgType == 0xC4);
                foreach (var msg in TPtxCfgCmds)
                {
                    // Looks back from this packet's index for a received CFG/ep message; the first
                    // 0xC4 packet that has one is chosen and any later ones are ignored.
                    prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFGep, MsgCategory.Rx, 0, msg.iMsgInd);
                    // A null lookup counts as no match, so the loop moves on instead of reading a
                    // missing message.
                    if (prevMsg != null ? prevMsg.msgType == MsgType.CFGep : false)
                    {
                        TPtxCmdmsg = msg;
                        break;
                    }
                }
                // If no packet qualified, only section 1 is added, marked pending, and section 2
                // is never recorded.
                if (TPtxCmdmsg != null)
                {
                    SectionResult.UpdateTestResult(TestResult.PASS);
                    SectionResult.UpdateTestDesc($"Tester sent Proprietary/16 data packet at { StaticHelpers.FormatTime(TPtxCmdmsg.dStartTime, Units.MICRO) }", -1);
                    // Repeats the backward CFG/ep lookup used in the loop and picks the adjacency
                    // wording from the type it returns.
                    nextMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFGep, MsgCategory.Rx, 0, TPtxCmdmsg.iMsgInd);
                    if (nextMsg.msgType == MsgType.CFGep)
                        SectionResult.UpdateTestDesc("Proprietary/16 data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        SectionResult.UpdateTestDesc("Proprietary/16 data packet is not sent next immediate to CFG/ep packet", -1);
                    // Links the section to the packet's global index and start and stop times so
                    // the report can point at it in the capture.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(SectionResult, TPtxCmdmsg.GlobalPktIndex, TPtxCmdmsg.dStartTime, TPtxCmdmsg.dStopTime);
                    qITest.AddTest(SectionResult, true);
                    if (TPtxCmdmsg != null)
                    {
                        // Finds the device message that answers the chosen packet, matched through
                        // the causing-response decoded element.
                        firstResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, TPtxCmdmsg, MsgDecodedEnum.QI_COMMON_IS_CAUSING_RESPONSE);
                        if (firstResponse != null)
                        {
                            // For example, a reply of type 0xAB21 gives PASS, 0xAB27 gives FAIL,
                            // and any type outside the four listed codes gives pending.
                            if ((int)firstResponse.msgType == 0xAB21) //0xAb21 -Operation_confirmed
                                SectionResult1.UpdateTestResult(TestResult.PASS);
                            else if ((int)firstResponse.msgType == 0xAbC1 || (int)firstResponse.msgType == 0xAB27 || (int)firstResponse.msgType == 0xAB20)
                                SectionResult1.UpdateTestResult(TestResult.FAIL);
                            else
                                SectionResult1.UpdateTestResult(TestResult.TestVerificationPending);
                            SectionResult1.UpdateTestDesc($"Response for Proprietary/16 packet is { firstResponse.msgType.ToString() }", -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SectionResult1, firstResponse.GlobalPktIndex, firstResponse.dStartTime, firstResponse.dStopTime);
                        }
                        else
                        {
                            SectionResult1.UpdateTestResult(TestResult.TestVerificationPending);
                            SectionResult1.UpdateTestDesc("No response was generated for Proprietary/16 packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        SectionResult1.UpdateTestDesc("Tester unable to send Proprietary/16 packet ,Verify the setup and rerun", -1);
                        SectionResult1.UpdateTestResult(TestResult.TestVerificationPending);
                    }
                    qITest.AddTest(SectionResult1, true);
                }
                else
                {
                    SectionResult.UpdateTestDesc($"Tester unable to send Proprietary/16 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    SectionResult.UpdateTestResult(TestResult.TestVerificationPending);
                    qITest.AddTest(SectionResult, true);
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are only logged; sections added before the failure stay in the
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId + " --> ValidateTest()" + e);
            }
            return Result;
        }
        /// <summary>
        /// Builds the one wait condition: a PTXCMD3 element with the causing-response decoded
        /// element and a null expected value. The two strings tell the operator whether the packet
        /// has been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Elements = new List<StatusMessageElement>();
            //Add msgs to wait for
            StatusMessageElement maxpoweroffer1 = new StatusMessageElement(MsgType.PTXCMD3, false, 1, MsgDecodedEnum.QI_COMMON_IS_CAUSING_RESPONSE, null);
            maxpoweroffer1.strReceivedExpData = $"Tester sent Proprietary 0xC4 data packet.";
            maxpoweroffer1.strNotreceivedExpData = "Tester yet to send Proprietary 0xC4 data packet, please adjust the coil!";

            Elements.Add(maxpoweroffer1);

            return new StatusMessage(Elements, 1);
        }
    }
}
