/*
 * Runs one negotiation-phase check in which the tester sends a request built from the
 * Specific_Request___Prop encoding plus the byte 0xF8 and one byte from getrandomData, then judges
 * the device's reply. ExecuteTestcase sends the request, prompts for coil placement, waits for
 * traffic and stores the captured messages in qIvalidationhelpers. ValidateTest hands the first
 * stored helper to ValidateSubTest, which picks the earliest MSG_TX_REQ decoded as 0xF8 that has
 * an earlier FOD response packet. It records Subtest1 for that packet and Subtest2 for the type of
 * its response. ExecuteTestcase must run before ValidateTest, because validation reads only the
 * list that execution fills.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_017 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service wrap the run with the test id. If the case is not
        /// selected, only these two calls happen and no helper is added, so ValidateTest later
        /// reports NotTested.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool rslt = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enumdata = new List<byte>();
                // The empty list created above is replaced by the list EnumDecodeV_1_3 returns.
                // The payload is that encoding followed by 0xF8 and the first byte of
                // getrandomData(1).
                enumdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Specific_Request___Prop, -1);
                // ValidateSubTest compares against this same value twice, so all three places must
                // change together.
                enumdata.Add(0xF8);//Wrong Request
                enumdata.Add(ObjComm.objhelper.getrandomData(1)[0]);
                ObjComm.StartTestCase_V_1_3(9, CoilType.RXTest, SectionID.SingleDevSingleCoil, false, true, enumdata);
                // The user is prompted to place the transmitter first and then the test coil,
                // before message collection starts.
                ObjComm.Pol_UserInteractions(TestAction.MovePTxToActiveArea, CoilType.PowerTx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.MoveToPPXActiveArea, CoilType.RXTest, true, true);
                // Waits using the _1_MinutesDelay timing parameter and the status prompt from
                // AddStatusMsgs before the captured messages are read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.RXTest));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return rslt;
        }

        /// <summary>
        /// With at least one helper, delegates to ValidateSubTest on the first one and then
        /// re-applies the result object's own TestResult. With none, marks the case NotTested and
        /// adds a setup hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool rslt = false;
            if (qIvalidationhelpers.Count > 0)
            {
                rslt = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return rslt;
        }

        /// <summary>
        /// Both subtests are attached to qITest through AddTest. Any exception is caught and logged
        /// with the test id, so subtests added before the exception remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rslt = false;
            try
            {
                QITestResult Subtest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + @" : Verify Specific Request/Prop packet", 1);
                QITestResult Subtest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + @" : Verify the Response of Specific Request/Prop packet", 2);
                QIMsg prop2Rqst = null;
                // FindAll keeps log order, so the loop below selects the earliest qualifying
                // request.
                List<QIMsg> rxReq = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_TX_REQ);
                foreach (QIMsg qI in rxReq)
                {
                    var msg = ObjComm.objhelper.GetQIdecodedElement(qI.iMsgElements, MsgDecodedEnum.Msg_Type_RW_Value);
                    if (msg.DecodedVal == 0xF8)
                    {
                        // Looks back from the candidate's iMsgInd for an MSG_FOD_RESPONSE_PACKET.
                        // The null-conditional check makes a candidate with no such earlier
                        // message simply get skipped.
                        QIMsg prvmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MSG_FOD_RESPONSE_PACKET, MsgCategory.FOD_Req_Resp_Messages, 0, qI.iMsgInd);
                        if (prvmsg?.msgType == MsgType.MSG_FOD_RESPONSE_PACKET)
                        {
                            prop2Rqst = qI;
                            break;
                        }
                    }
                }

                //CFG/ep received immediately before msg type 0x20 (SRQ/prop) in the log file
                if (prop2Rqst != null)
                {
                    // The loop selects only packets decoded as 0xF8, so on this path Subtest1
                    // takes the PASS branch.
                    var req = ObjComm.objhelper.GetQIdecodedElement(prop2Rqst.iMsgElements, MsgDecodedEnum.Msg_Type_RW_Value);
                    if (req.DecodedVal == 0xF8)
                    {
                        Subtest1.UpdateTestResult(TestResult.PASS);
                        // ToString("X") gives uppercase hex without leading zeros, so a ParamValue
                        // of 10 prints as 0xA.
                        Subtest1.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + req.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(prop2Rqst.dStartTime));
                    }
                    else
                    {
                        Subtest1.UpdateTestResult(TestResult.NotTested);
                        Subtest1.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    // Ties Subtest1 to the packet's global index and its start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest1, prop2Rqst.GlobalPktIndex, prop2Rqst.dStartTime, prop2Rqst.dStopTime);
                    // Repeats the loop's look-back and adds an adjacency note to Subtest1's
                    // description.
                    var prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MSG_FOD_RESPONSE_PACKET, MsgCategory.FOD_Req_Resp_Messages, 0, prop2Rqst.iMsgInd);
                    if (prevmsg.msgType == MsgType.MSG_FOD_RESPONSE_PACKET)
                        Subtest1.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        Subtest1.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    qITest.AddTest(Subtest1, true);

                    if (prop2Rqst != null)
                    {
                        // Finds the reply to the selected request in the same message list, using
                        // the Generic_Msg_Resp element.
                        QIMsg respmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, prop2Rqst, MsgDecodedEnum.Generic_Msg_Resp);
                        if (respmsg != null)
                        {
                            // An SRQ identification reply gives PASS. Any of the three COMMON 911,
                            // 912 or 921 types gives FAIL, and any other type gives NotTested. The
                            // description names the reply type in every case.
                            if (respmsg.msgType == MsgType.MSG_RESP_SRQ_CMD_IDENTIFICATION)
                                Subtest2.UpdateTestResult(TestResult.PASS);
                            else if (respmsg.msgType == MsgType.MSG_RESP_COMMON_911_REQUEST || respmsg.msgType == MsgType.MSG_RESP_COMMON_912_RESPONSE || respmsg.msgType == MsgType.MSG_RESP_COMMON_921_RESPONSE)
                                Subtest2.UpdateTestResult(TestResult.FAIL);
                            else
                                Subtest2.UpdateTestResult(TestResult.NotTested);
                            Subtest2.UpdateTestDesc("Response for SRQ/prop packet is " + respmsg.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest2, respmsg.GlobalPktIndex, respmsg.dStartTime, respmsg.dStopTime);
                        }
                        else
                        {
                            // With no reply, Subtest2 is NotTested and is still added below.
                            Subtest2.UpdateTestResult(TestResult.NotTested);
                            Subtest2.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        Subtest2.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        Subtest2.UpdateTestResult(TestResult.NotTested);
                    }
                    qITest.AddTest(Subtest2, true);
                }
                else
                {
                    // If no request qualified, only Subtest1 is reported, as NotTested, and
                    // Subtest2 is never added.
                    Subtest1.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    Subtest1.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(Subtest1, true);
                }
            }
            catch (Exception Ex)
            {
                // Only logs the exception. No subtest result is set here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLogging, testCase.TestId + "  --> ValidateTest()" + Ex);
            }
            return rslt;
        }

        /// <summary>
        /// Builds a one-element status: it watches for MSG_TX_REQ decoded by Msg_Type_Value and
        /// carries texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();
            StatusMessageElement MsgElemt = new StatusMessageElement(MsgType.MSG_TX_REQ, false, 1, MsgDecodedEnum.Msg_Type_Value);
            MsgElemt.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            MsgElemt.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            msgElements.Add(MsgElemt);
            StatusMessage StatusMsg = new StatusMessage(msgElements, 1);
            return StatusMsg;
        }

        /// <summary>
        /// Performs no checks before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns false without inspecting anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
