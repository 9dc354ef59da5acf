/*
 * Runs a negotiation-phase test in which the tester issues a set-section command with a random
 * reserved section ID, and then judges the device's answer. ExecuteTestcase starts the service,
 * builds and sends the request, prompts the operator, waits for the packet and stores the captured
 * messages. ValidateTest passes the first capture to ValidateSubTest, which locates the packet and
 * its reply and records up to two subtests. The ReservedHeader field links these steps, so
 * ExecuteTestcase must fill it before AddStatusMsgs or ValidateSubTest read it.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_045 : TCExecutionAbstract
    {
        /// <summary>
        /// Only index 0 is read anywhere. Because AddRange appends on each run, repeated runs on
        /// the same instance keep matching the first chosen ID.
        /// </summary>
        List<Byte> ReservedHeader = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // This start is paired with the Stop_Service call at the end, and both run even when
            // the case is unselected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> strrequest = new List<byte>() { 0x20 };
                // The chosen bytes are saved so the status condition and the later search agree on
                // the section ID.
                ReservedHeader.AddRange(ObjComm.objhelper.getRandomSrqRequest(1, true));
                strrequest.AddRange(ReservedHeader);
                // The upper bound of Random.Next is exclusive, so this byte never exceeds 254.
                strrequest.Add((byte)FWAppObj.FWHost.randomWithSeed.Next(0, 0xff));
                ObjComm.StartTestCase_V_1_3(9, CoilType.UnMagnet, SectionID.Sec1Rsrvd1, false, true, strrequest, false);
                ObjComm.Pol_UserInteractions(TestAction.StartClbrtn_Alt_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceBSUT_Wth_ActiveAlt, CoilType.UnMagnet);
                // AddStatusMsgs is evaluated here, after ReservedHeader has been filled just
                // above.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, CoilType.UnMagnet));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return (blRetVal);
        }

        public override bool ValidateTest()
        {
            bool blRetVal = false;

            // No capture means either the case was unselected or collection failed, and both end
            // as Error.
            if (qIvalidationhelpers.Count > 0)
            {
                // The return value is always false. The real outcome is in the subtests added to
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

                // Matches are kept in capture order. The first one whose SectionID is
                // ReservedHeader[0] and that has a preceding BlId command is chosen. For example,
                // a repeat of the same reserved ID later in the trace is ignored.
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

                    // This repeats the search-loop lookup, and only decides which placement note
                    // goes into subtest1's description.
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
                            // A ReplyPosAck with ReplyStatus ACK1 is a PASS. CmdPosAck,
                            // ReplyPosAck2 and CmdPosAck2 are Info. Every other reply is a FAIL,
                            // such as a ReplyPosAck with a status other than ACK1. A ReplyPosAck
                            // without a ReplyStatus element throws into the catch, and subtest2 is
                            // not recorded.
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
                            // No reply after the packet is reported as Error, not FAIL.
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
                    // When no packet qualifies, subtest2 is never created in the result; only
                    // subtest1 is added, marked Error.
                    subtest1.UpdateTestDesc("Tester unable to send Reserved data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    subtest1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(subtest1, true);
                }
            }
            catch (Exception ex)
            {
                // The log entry includes the test ID and the exception. Subtests not yet added at
                // that point are discarded.
                ObjComm.objhelper.iFWProc.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return (blRetVal);
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatMsgEle = new List<StatusMessageElement>();
            // The watched packet is a QiCmdToSetSection with SectionID equal to ReservedHeader[0].
            // An empty list here throws ArgumentOutOfRangeException.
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
