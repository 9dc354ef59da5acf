/*
 * Runs one negotiation test in which the tester sends a proprietary packet with header 0xE2 after
 * a CFG/ep packet, and then grades the device's reply. When the test is selected, ExecuteTestcase
 * builds the packet, starts the session, prompts the operator and stores the captured messages
 * between starting and stopping the service. ValidateTest passes the first stored capture to
 * ValidateSubTest, which reports whether the packet followed CFG/ep and how the device answered.
 * AddStatusMsgs supplies the wait condition used during capture.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Keeps no state of its own; the capture reaches ValidateTest only through the inherited
    /// qIvalidationhelpers list.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_SQX_042 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bExec = false;
            // Started unconditionally and stopped unconditionally at the end, so the service calls
            // stay paired even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The packet is the 0xE2 header followed by the bytes from UpdatePayload; 226 is
                // the decimal form of that same header value.
                var CFGcmd = new List<byte>() { 0xE2 };
                CFGcmd.AddRange(ObjComm.objhelper.UpdatePayload(226));
                ObjComm.StartTestCase_V_1_3(9, CoilType.B, SectionID.PTx1, false, true, CFGcmd, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // Operator prompts run in a fixed order: the current on coil A first, then the
                // coil B position.
                ObjComm.Pol_UserInteractions(TestAction.AdjustCurrent, CoilType.A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.B, true, true, false);
                // Waits on the condition from AddStatusMsgs, bounded by the one-minute timing
                // parameter, before the messages are collected.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Without this entry ValidateTest has nothing to check and reports pending.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestForCompliance, CoilType.B));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bExec;
        }
        public override bool ValidateTest()
        {
            bool Result = false;
            // Only the first stored capture is used.
            if (qIvalidationhelpers.Count > 0)
            {
                Result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sets the overall result again once ValidateSubTest has added its sections.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture means no verdict, so the test is left pending with a setup hint.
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
                SectionResult = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify Proprietary/20 packet", 1);
                SectionResult1 = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify the Response of Proprietary/20 packet", 2);
                TPtxCmdmsg = null;
                // Collects every message whose raw type value is 0xE2, in capture order.
                TPtxCfgCmds = qIvalidationhelper.qIMsgs.FindAll(x => (int)x.msgType == 0xE2);
                foreach (var msg in TPtxCfgCmds)
                {
                    // Searches backward from this packet for a received CFG/ep message; the first
                    // 0xE2 packet with one is chosen.
                    prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFGep, MsgCategory.Rx, 0, msg.iMsgInd);
                    // A null result is treated as no match rather than dereferenced.
                    if (prevMsg != null ? prevMsg.msgType == MsgType.CFGep : false)
                    {
                        TPtxCmdmsg = msg;
                        break;
                    }
                }
                // When nothing qualified, section 1 alone is recorded as pending and no response
                // section is added.
                if (TPtxCmdmsg != null)
                {
                    SectionResult.UpdateTestResult(TestResult.PASS);
                    // The packet's start time is shown in microseconds.
                    SectionResult.UpdateTestDesc($"Tester sent Proprietary/20 data packet at { StaticHelpers.FormatTime(TPtxCmdmsg.dStartTime, Units.MICRO) }", -1);
                    // Uses the same backward CFG/ep lookup as the loop, and its type decides the
                    // adjacency wording.
                    nextMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFGep, MsgCategory.Rx, 0, TPtxCmdmsg.iMsgInd);
                    if (nextMsg.msgType == MsgType.CFGep)
                        SectionResult.UpdateTestDesc("Proprietary/20 data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        SectionResult.UpdateTestDesc("Proprietary/20 data packet is not sent next immediate to CFG/ep packet", -1);
                    // Ties section 1 to the packet's global index and timing in the capture.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(SectionResult, TPtxCmdmsg.GlobalPktIndex, TPtxCmdmsg.dStartTime, TPtxCmdmsg.dStopTime);
                    qITest.AddTest(SectionResult, true);
                    if (TPtxCmdmsg != null)
                    {
                        // Looks up the device message that the chosen packet caused, using the
                        // causing-response decoded element.
                        firstResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, TPtxCmdmsg, MsgDecodedEnum.QI_COMMON_IS_CAUSING_RESPONSE);
                        if (firstResponse != null)
                        {
                            // For example, 0xAB21 yields PASS, 0xAB20 yields FAIL, and an unlisted
                            // type yields pending.
                            if ((int)firstResponse.msgType == 0xAB21) //0xAb21 -Operation_confirmed
                                SectionResult1.UpdateTestResult(TestResult.PASS);
                            else if ((int)firstResponse.msgType == 0xAbC1 || (int)firstResponse.msgType == 0xAB27 || (int)firstResponse.msgType == 0xAB20)
                                SectionResult1.UpdateTestResult(TestResult.FAIL);
                            else
                                SectionResult1.UpdateTestResult(TestResult.TestVerificationPending);
                            // The response type name is recorded whatever grade it received.
                            SectionResult1.UpdateTestDesc($"Response for Proprietary/20 packet is { firstResponse.msgType.ToString() }", -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SectionResult1, firstResponse.GlobalPktIndex, firstResponse.dStartTime, firstResponse.dStopTime);
                        }
                        else
                        {
                            SectionResult1.UpdateTestResult(TestResult.TestVerificationPending);
                            SectionResult1.UpdateTestDesc("No response was generated for Proprietary/20 packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        SectionResult1.UpdateTestDesc("Tester unable to send Proprietary/20 packet ,Verify the setup and rerun", -1);
                        SectionResult1.UpdateTestResult(TestResult.TestVerificationPending);
                    }
                    qITest.AddTest(SectionResult1, true);
                }
                else
                {
                    SectionResult.UpdateTestDesc($"Tester unable to send Proprietary/20 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    SectionResult.UpdateTestResult(TestResult.TestVerificationPending);
                    qITest.AddTest(SectionResult, true);
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are logged and not rethrown; sections already added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId + " --> ValidateTest()" + e);
            }
            return Result;
        }
        /// <summary>
        /// Returns a single wait condition for a PTXCMD7 message, using the causing-response
        /// decoded element and no expected value, together with the operator messages for seen and
        /// not-yet-seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Elements = new List<StatusMessageElement>();
            //Add msgs to wait for
            StatusMessageElement maxpoweroffer1 = new StatusMessageElement(MsgType.PTXCMD7, false, 1, MsgDecodedEnum.QI_COMMON_IS_CAUSING_RESPONSE, null);
            maxpoweroffer1.strReceivedExpData = $"Tester sent Proprietary 0xE2 data packet.";
            maxpoweroffer1.strNotreceivedExpData = "Tester yet to send Proprietary 0xE2 data packet, please adjust the coil!";

            Elements.Add(maxpoweroffer1);

            return new StatusMessage(Elements, 1);
        }
    }
}
