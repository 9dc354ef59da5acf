/*
 * Checks that the tester sends a set-section command carrying a randomly chosen reserved section
 * ID, and grades the reply it gets. ExecuteTestcase builds the request, runs the session with
 * operator prompts and captures the trace into qIvalidationhelpers. ValidateTest then hands the
 * first capture to ValidateSubTest, which finds the packet and its response and adds up to two
 * subtests. ReservedHeader is shared by these steps: ExecuteTestcase fills it, and AddStatusMsgs
 * and ValidateSubTest read it, so ExecuteTestcase has to run first.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_044 : TCExecutionAbstract
    {
        /// <summary>
        /// AddRange appends to this list on every run, but only element 0 is ever read, so later
        /// runs on the same instance still match the first ID.
        /// </summary>
        List<Byte> ReservedHeader = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // The service is started whether or not the case is selected, and it is stopped at the
            // end on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> strrequest = new List<byte>() {0x20 };
                // These bytes are kept in the field so that the wait condition and the validation
                // match on the same value.
                ReservedHeader.AddRange(ObjComm.objhelper.getRandomSrqRequest(1, true));
                strrequest.AddRange(ReservedHeader);
                // Random.Next excludes its upper bound, so this trailing byte is in the range 0 to
                // 254.
                strrequest.Add((byte)FWAppObj.FWHost.randomWithSeed.Next(0, 0xff));
                ObjComm.StartTestCase_V_1_3(9, CoilType.UnMagnet, SectionID.Sec1Rsrvd1, false, true, strrequest, false);
                ObjComm.Pol_UserInteractions(TestAction.StartClbrtn_Alt_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceBSUT_Wth_ActiveAlt, CoilType.UnMagnet);
                // The wait is given the condition built by AddStatusMsgs, which reads
                // ReservedHeader[0], so the field must already be filled at this point.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, CoilType.UnMagnet));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return (blRetVal);
        }

        public override bool ValidateTest()
        {
            bool blRetVal = false;

            // An unselected case leaves this list empty and is marked Error below.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest always returns false. What matters is the subtests it adds to
                // TestResultObject.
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
                
                // Candidates stay in capture order. The loop below takes the first one whose
                // SectionID equals ReservedHeader[0] and that has an earlier BlId command. For
                // example, if the reserved ID appears twice, the earlier qualifying packet is the
                // one graded.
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

                    // This is the same lookup as in the search loop. Here its result only chooses
                    // which placement note is added to subtest1.
                    var pkt1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.BlId, MsgCategory.BlCommand, 0, message.iMsgInd);
                    if (pkt1.msgType == MsgType.BlId) subtest1.UpdateTestDesc("Reserved data packet is sent next immediate to CFG/ep packet", -1);
                    else subtest1.UpdateTestDesc("Reserved data packet is not sent next immediate to CFG/ep packet", -1);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtest1, message.GlobalPktIndex, message.dStartTime, message.dStopTime);
                    qITest.AddTest(subtest1, true);

                    if (message != null)
                    {
                        QIMsg pkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, message, MsgDecodedEnum.ReplyStatus);
                        if (pkt != null)
                        {
                            // ReplyPosAck with ReplyStatus ACK1 passes. CmdPosAck, ReplyPosAck2
                            // and CmdPosAck2 give Info. Anything else fails, including a
                            // ReplyPosAck whose status is not ACK1. If a ReplyPosAck has no
                            // ReplyStatus element, Find returns null, the catch is reached and
                            // subtest2 is never added.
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
                            // A missing reply is recorded as Error rather than FAIL.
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
                    // With no qualifying packet, only subtest1 is recorded, as Error.
                    subtest1.UpdateTestDesc("Tester unable to send Reserved data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    subtest1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(subtest1, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test ID, and any subtest not yet added is lost.
                ObjComm.objhelper.iFWProc.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return (blRetVal);
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatMsgEle = new List<StatusMessageElement>();
            // Expects a QiCmdToSetSection whose SectionID equals ReservedHeader[0]. Calling this
            // before ExecuteTestcase has filled the list throws ArgumentOutOfRangeException.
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
