/*
 * Verifies that the tester sends a set-section command with a randomly chosen reserved section ID,
 * and rates the reply. ExecuteTestcase builds the request, drives the session and operator
 * prompts, and stores the captured trace in qIvalidationhelpers. ValidateTest feeds the first
 * capture to ValidateSubTest, which looks for the packet and its reply and adds up to two
 * subtests. ReservedHeader is filled in ExecuteTestcase and read by AddStatusMsgs and
 * ValidateSubTest, so that call order is required.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_046 : TCExecutionAbstract
    {
        /// <summary>
        /// Each run appends to this list, but only element 0 is consulted, so the first ID chosen
        /// on an instance stays the one matched.
        /// </summary>
        List<Byte> ReservedHeader = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // The service runs for selected and unselected cases alike, and Stop_Service closes it
            // at the end.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> strrequest = new List<byte>() { 0x20 };
                // The random ID is held in the field so the wait condition and the trace search
                // use the same value.
                ReservedHeader.AddRange(ObjComm.objhelper.getRandomSrqRequest(1, true));
                strrequest.AddRange(ReservedHeader);
                // Random.Next(0, 0xff) yields 0 to 254, because its upper limit is exclusive.
                strrequest.Add((byte)FWAppObj.FWHost.randomWithSeed.Next(0, 0xff));
                ObjComm.StartTestCase_V_1_3(9, CoilType.UnMagnet, SectionID.Sec1Rsrvd1, false, true, strrequest, false);
                ObjComm.Pol_UserInteractions(TestAction.StartClbrtn_Alt_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceBSUT_Wth_ActiveAlt, CoilType.UnMagnet);
                // The condition from AddStatusMsgs reads ReservedHeader[0], which is already set
                // by this point.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, CoilType.UnMagnet));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return (blRetVal);
        }

        public override bool ValidateTest()
        {
            bool blRetVal = false;

            // An empty list, for example from an unselected case, leads to the Error branch.
            if (qIvalidationhelpers.Count > 0)
            {
                // The return value is always false. Results reach the report through the subtests
                // added to TestResultObject.
                blRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return (blRetVal);
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blRetVal = false;
            try
            {
                QITestResult subtest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved packet", 1);
                QITestResult subtest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Reserved packet", 2);
                
                // Candidates keep capture order, and the first one with SectionID equal to
                // ReservedHeader[0] and an earlier BlId command is taken. For example, with two
                // such packets, only the earlier one is graded.
                var packet = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.QiCmdToSetSection);
                QIMsg message = null;
                foreach (var item in packet)
                {
                    if (ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.SectionID).DecodedVal == ReservedHeader[0])
                    {
                        var prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.BlId, MsgCategory.BlCommand, 0, item.iMsgInd);
                        if (prevMsg != null && prevMsg.msgType == MsgType.BlId)
                        {
                            message = item; break;
                        }
                        
                    }
                }


                if (message != null)
                {
                    subtest1.UpdateTestResult(TestResult.PASS);
                    subtest1.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(message.dStartTime), -1);

                    var pkt1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.BlId, MsgCategory.BlCommand, 0, message.iMsgInd);
                    // The null check means that finding no earlier BlId message selects the "not
                    // sent next" note instead of throwing.
                    if (pkt1 != null && pkt1.msgType == MsgType.BlId) subtest1.UpdateTestDesc("Reserved data packet is sent next immediate to CFG/ep packet", -1);
                    else subtest1.UpdateTestDesc("Reserved data packet is not sent next immediate to CFG/ep packet", -1);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtest1, message.GlobalPktIndex, message.dStartTime, message.dStopTime);
                    qITest.AddTest(subtest1, true);

                    if (message != null)
                    {
                        QIMsg pkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, message, MsgDecodedEnum.ReplyStatus);
                        if (pkt != null)
                        {
                            // ACK1 in a ReplyPosAck passes. CmdPosAck, ReplyPosAck2 and CmdPosAck2
                            // give Info. Anything else fails, including a ReplyPosAck with another
                            // status. A ReplyPosAck missing its ReplyStatus element throws to the
                            // catch, and subtest2 is not added.
                            if (pkt.msgType == MsgType.ReplyPosAck && (uint)pkt.iMsgElements.Find(x => x.DecodedEnum == MsgDecodedEnum.ReplyStatus).DecodedVal == (int)ReplyStatus.ACK1)
                                subtest2.UpdateTestResult(TestResult.PASS);
                            else if (pkt.msgType == MsgType.CmdPosAck || pkt.msgType == MsgType.ReplyPosAck2 || pkt.msgType == MsgType.CmdPosAck2)
                                subtest2.UpdateTestResult(TestResult.Info);
                            else subtest2.UpdateTestResult(TestResult.FAIL);
                            subtest2.UpdateTestDesc("Response for Reserved packet is " + pkt.msgType.ToString(), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(subtest2, pkt.GlobalPktIndex, pkt.dStartTime, pkt.dStopTime);
                        }
                        else
                        {
                            // A missing reply is marked Error, not FAIL.
                            subtest2.UpdateTestResult(TestResult.Error);
                            subtest2.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        subtest2.UpdateTestDesc("Tester unable to send Reserved packet ,Verify the setup and rerun", -1);
                        subtest2.UpdateTestResult(TestResult.Error);
                    }
                    qITest.AddTest(subtest2, true);
                }
                else
                {
                    // Without a qualifying packet, only subtest1 is added, marked Error.
                    subtest1.UpdateTestDesc("Tester unable to send Reserved data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    subtest1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(subtest1, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged under the test ID, and subtests not yet added are
                // dropped.
                ObjComm.objhelper.iFWProc.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return (blRetVal);
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatMsgEle = new List<StatusMessageElement>();
            // This requires ReservedHeader to be non-empty. Otherwise ArgumentOutOfRangeException
            // is thrown.
            StatusMessageElement statusMsgEle1 = new StatusMessageElement(MsgType.QiCmdToSetSection, false, 1, MsgDecodedEnum.SectionID, ReservedHeader[0]);
            statusMsgEle1.strReceivedExpData = "Tester sent Reserved data packet.";
            statusMsgEle1.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            lstStatMsgEle.Add(statusMsgEle1);
            return (new StatusMessage(lstStatMsgEle, 1));
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
    }
}
