/*
 * Runs a negotiation test in which the tester sends a packet with header 0x20 carrying a randomly
 * chosen reserved header byte after a CFG/ep packet, and then grades the device's reply.
 * ExecuteTestcase fills ReservedHeader, builds and sends the packet, prompts the operator and
 * stores the capture. AddStatusMsgs and ValidateSubTest both read ReservedHeader[0], so they rely
 * on ExecuteTestcase having run first with the test selected. ValidateTest calls ValidateSubTest
 * only when a capture exists, which keeps that order.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Unlike the proprietary-packet tests, this one must remember the random header it chose so
    /// that later steps can recognise the packet.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_SQX_043 : TCExecutionAbstract
    {
        /// <summary>
        /// Empty until ExecuteTestcase adds the random bytes; afterwards only its first byte is
        /// read, by both the wait condition and the validation.
        /// </summary>
        List<byte> ReservedHeader = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool bExec = false;
            // Started unconditionally and stopped unconditionally at the end, so the service calls
            // stay paired.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var CFGcmd = new List<byte>() { 0x20 };
                // getRandomSrqRequest supplies the reserved header bytes, which are kept in the
                // field so that capture and validation look for the same value.
                ReservedHeader.AddRange(ObjComm.objhelper.getRandomSrqRequest(1, true));
                CFGcmd.AddRange(ReservedHeader);
                // One byte from the seeded random generator is appended after the header bytes to
                // finish the packet.
                CFGcmd.Add((byte)AppFrameWork.FWAppObj.FWHost.randomWithSeed.Next(0, 255));
                ObjComm.StartTestCase_V_1_3(9, CoilType.B, SectionID.PTx1, false, true, CFGcmd, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // The operator adjusts the current on coil A and then coil B before the wait
                // starts.
                ObjComm.Pol_UserInteractions(TestAction.AdjustCurrent, CoilType.A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.B, true, true, false);
                // AddStatusMsgs is called only here, after ReservedHeader has been filled, so its
                // read of index 0 has a value.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This entry is what later makes ValidateSubTest, and its ReservedHeader reads,
                // run at all.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestForCompliance, CoilType.B));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bExec;
        }
        public override bool ValidateTest()
        {
            bool Result = false;
            // Only the first capture is checked; with none, the result is left pending.
            if (qIvalidationhelpers.Count > 0)
            {
                Result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sets the overall result again once the sections from ValidateSubTest are in
                // place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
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
                SectionResult = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify Reserved packet", 1);
                SectionResult1 = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Verify the Response of Reserved packet", 2);
                TPtxCmdmsg = null;
                // Type alone cannot identify the packet here, so every PTXCMD0 message is
                // collected and then filtered by its decoded header.
                TPtxCfgCmds = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.PTXCMD0);
                foreach (var msg in TPtxCfgCmds)
                {
                    // Compares the decoded QI_PTX_CMD value with ReservedHeader[0]. For example,
                    // if the random byte was 0x35, a PTXCMD0 message decoding to 0x36 is skipped
                    // even when it follows CFG/ep.
                    if (ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.QI_PTX_CMD).DecodedVal == ReservedHeader[0])
                    {
                        // Only a header match goes on to the backward search for a received CFG/ep
                        // message; the first match that has one is chosen.
                        prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFGep, MsgCategory.Rx, 0, msg.iMsgInd);
                        // A null lookup counts as no match.
                        if (prevMsg != null ? prevMsg.msgType == MsgType.CFGep : false)
                        {
                            TPtxCmdmsg = msg;
                            break;
                        }
                    }
                }
                // If nothing qualified, only section 1 is added, as pending.
                if (TPtxCmdmsg != null)
                {
                    SectionResult.UpdateTestResult(TestResult.PASS);
                    SectionResult.UpdateTestDesc($"Tester sent Reserved data packet at { StaticHelpers.FormatTime(TPtxCmdmsg.dStartTime, Units.MICRO) }", -1);
                    // Repeats the backward CFG/ep lookup from the loop, and its type selects the
                    // adjacency wording.
                    nextMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFGep, MsgCategory.Rx, 0, TPtxCmdmsg.iMsgInd);
                    if (nextMsg.msgType == MsgType.CFGep)
                        SectionResult.UpdateTestDesc("Reserved data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        SectionResult.UpdateTestDesc("Reserved data packet is not sent next immediate to CFG/ep packet", -1);
                    // Links section 1 to the packet's global index and start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(SectionResult, TPtxCmdmsg.GlobalPktIndex, TPtxCmdmsg.dStartTime, TPtxCmdmsg.dStopTime);
                    qITest.AddTest(SectionResult, true);
                    if (TPtxCmdmsg != null)
                    {
                        // Finds the device message caused by the chosen packet through the
                        // causing-response decoded element.
                        firstResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, TPtxCmdmsg, MsgDecodedEnum.QI_COMMON_IS_CAUSING_RESPONSE);
                        if (firstResponse != null)
                        {
                            // For example, 0xAB21 gives PASS, 0xAB27 gives FAIL, and a type
                            // outside the four listed gives pending.
                            if ((int)firstResponse.msgType == 0xAB21) //0xAb21 -Operation_confirmed
                                SectionResult1.UpdateTestResult(TestResult.PASS);
                            else if ((int)firstResponse.msgType == 0xAbC1 || (int)firstResponse.msgType == 0xAB27 || (int)firstResponse.msgType == 0xAB20)
                                SectionResult1.UpdateTestResult(TestResult.FAIL);
                            else
                                SectionResult1.UpdateTestResult(TestResult.TestVerificationPending);
                            SectionResult1.UpdateTestDesc($"Response for Reserved packet is { firstResponse.msgType.ToString() }", -1);
                            // Links section 2 to the response packet's position and timing.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SectionResult1, firstResponse.GlobalPktIndex, firstResponse.dStartTime, firstResponse.dStopTime);
                        }
                        else
                        {
                            SectionResult1.UpdateTestResult(TestResult.TestVerificationPending);
                            SectionResult1.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        SectionResult1.UpdateTestDesc("Tester unable to send Reserved packet ,Verify the setup and rerun", -1);
                        SectionResult1.UpdateTestResult(TestResult.TestVerificationPending);
                    }
                    // The response section is added after section 1 whenever a packet was found.
                    qITest.AddTest(SectionResult1, true);
                }
                else
                {
                    SectionResult.UpdateTestDesc($"Tester unable to send Reserved data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    SectionResult.UpdateTestResult(TestResult.TestVerificationPending);
                    qITest.AddTest(SectionResult, true);
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are only logged; sections already added stay in the result and Result
                // is returned as it stood.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId + " --> ValidateTest()" + e);
            }
            return Result;
        }
        /// <summary>
        /// Needs ReservedHeader to be non-empty, which holds only when it is called after the
        /// header bytes are added in ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Elements = new List<StatusMessageElement>();
            //Add msgs to wait for
            StatusMessageElement maxpoweroffer1 = new StatusMessageElement(MsgType.PTXCMD0, false, 1, MsgDecodedEnum.QI_PTX_CMD, ReservedHeader[0]);
            maxpoweroffer1.strReceivedExpData = $"Tester sent Reserved data packet.";
            maxpoweroffer1.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";

            Elements.Add(maxpoweroffer1);

            return new StatusMessage(Elements, 1);
        }
    }
}
