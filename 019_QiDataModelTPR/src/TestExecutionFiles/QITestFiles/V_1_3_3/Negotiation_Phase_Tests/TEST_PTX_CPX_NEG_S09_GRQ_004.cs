/*
 * Runs one capture of a tester session and then grades it. ExecuteTestcase sends GRQ message data
 * whose last byte is 1, prompts coil changes, waits for traffic and stores the captured messages
 * as a single validation helper. ValidateTest passes that helper to ValidateSubTest, which picks a
 * General_Request carrying test-case value 1 preceded by a Specific_Request carrying value 2, and
 * records two numbered sub-results: the packet and its ARQ-type response. ExecuteTestcase must run
 * first, because validation reads only what it stored.
 */
using AppFrameWork;
using TelroTraTPR;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using LordeLix;
using PelvoTec;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_GRQ_004 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool rVal = false;

            // The service is started and stopped around the whole run even when the test is not
            // selected; an unselected run stores no helper, which ValidateTest then reports as
            // needing operator input.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> qMsgs = new List<byte>();
                qMsgs = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.GRQMessageData, -1);
                // The appended 1 is the value ValidateSubTest later requires in the GRQ packet's
                // decoded TestCase element, so both places must change together.
                qMsgs.Add(1);
                ObjComm.StartTestCase_V_1_3(30, CoilType.QiPower, SectionID.GRQPktMsgData, false, true, qMsgs);
                // The operator attaches the NullMode coil and then detaches the QiPower coil
                // before the wait for messages starts.
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.NullMode);
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.QiPower);
                // Waits using the two-minute delay parameter and the status texts from
                // AddStatusMsgs, which tell the operator whether the GRQ packet has been seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.QiPower));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return rVal;
        }
        public override bool ValidateTest()
        {
            bool rVal = false;

            // Only the first stored helper is checked; with none, the test is marked as needing
            // operator input rather than failed.
            if (qIvalidationhelpers.Count > 0)
            {
                rVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubTest has already attached its sub-results through AddTest; the
                // object's current result is then passed back to UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.OperatorInputReq);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return rVal;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rVal = false;
            try
            {
                // Sub-results are ordered 1 and 2; the second is attached only when a qualifying
                // GRQ packet is found.
                QITestResult qITest_GRQ_Pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ packet", 1);
                QITestResult qITest_GRQ_Resp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ packet", 2);

                QIMsg qIMsg_GRQ_Pkt = null;

                // Candidates keep capture order, and the loop stops at the first one that
                // qualifies.
                List<QIMsg> qIRxmsgs = qIvalidationhelper.qIMsgs.FindAll(x => (x.msgType == MsgType.General_Request));
                foreach (QIMsg qIMsg in qIRxmsgs)
                {
                    QIMsgElement msgelement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.TestCase);
                    // A candidate qualifies when its TestCase value is 1 and the Specific_Request
                    // returned by GetPrevQImessage for its index has TestCase value 2; a GRQ with
                    // value 1 after an SRQ with value 2 is chosen, one after an SRQ with value 3
                    // is skipped.
                    if (msgelement.DecodedVal == 1)
                    {
                        // Check for Negotiation Group and SRQ packet (Rep)
                        QIMsg qIRxmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Specific_Request, MsgCategory.Rx, 0, qIMsg.iMsgInd);
                        // The lookup may return null or another type, so both are checked before
                        // the element is decoded.
                        if (qIRxmsg != null && qIRxmsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement decodedElement = ObjComm.objhelper.GetQIdecodedElement(qIRxmsg.iMsgElements, MsgDecodedEnum.TestCase);
                            if (decodedElement != null && decodedElement.DecodedVal == 2)
                            {
                                qIMsg_GRQ_Pkt = qIMsg;
                                break;
                            }
                        }
                    }
                }
                // Without a qualifying packet, only sub-result 1 is attached, marked as needing
                // operator input.
                if (qIMsg_GRQ_Pkt != null)
                {
                    qITest_GRQ_Pkt.UpdateTestResult(TestResult.PASS);
                    qITest_GRQ_Pkt.UpdateTestDesc("Tester sent GRQ data packet at " + StaticHelpers.FormatTime(qIMsg_GRQ_Pkt.dStartTime, Units.MILLI));

                    /* get previous message of GRQ packet */
                    QIMsg qIMsg_SRQ = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Specific_Request, MsgCategory.Rx, 0, qIMsg_GRQ_Pkt.iMsgInd);
                    // Repeats the loop's Specific_Request lookup to note whether the GRQ packet
                    // follows it directly.
                    if (qIMsg_SRQ.msgType == MsgType.Specific_Request)
                        qITest_GRQ_Pkt.UpdateTestDesc("GRQ data packet is sent next immediate to SRQ/rpr packet");
                    else
                        qITest_GRQ_Pkt.UpdateTestDesc("GRQ data packet is not sent next immediate to SRQ/rpr packet");

                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_Pkt, qIMsg_GRQ_Pkt.GlobalPktIndex, qIMsg_GRQ_Pkt.dStartTime, qIMsg_GRQ_Pkt.dStopTime);
                    qITest.AddTest(qITest_GRQ_Pkt);

                    if (qIMsg_GRQ_Pkt != null)
                    {
                        // The response is searched for relative to the chosen GRQ packet.
                        QIMsg qIMsg_GRQ_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg_GRQ_Pkt, MsgDecodedEnum.ARQ);

                        if (qIMsg_GRQ_Response != null)
                        {
                            // Only an ARQ response passes; any other type fails, and the type
                            // found is named in the description.
                            if (qIMsg_GRQ_Response.msgType == MsgType.ARQ)
                                qITest_GRQ_Resp.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_GRQ_Resp.UpdateTestResult(TestResult.FAIL);
                            qITest_GRQ_Resp.UpdateTestDesc("Response for GRQ packet is " + qIMsg_GRQ_Response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_Resp, qIMsg_GRQ_Response.GlobalPktIndex, qIMsg_GRQ_Response.dStartTime, qIMsg_GRQ_Response.dStopTime);
                        }
                        else
                        {
                            // A missing response counts as a setup problem, not a failure.
                            qITest_GRQ_Resp.UpdateTestResult(TestResult.OperatorInputReq);
                            qITest_GRQ_Resp.UpdateTestDesc("No response was generated for GRQ packet.");
                        }
                    }
                    else
                    {
                        qITest_GRQ_Resp.UpdateTestDesc("Tester unable to send GRQ packet ,Verify the setup and rerun");
                        qITest_GRQ_Resp.UpdateTestResult(TestResult.OperatorInputReq);
                    }
                    qITest.AddTest(qITest_GRQ_Resp);
                }
                else
                {
                    qITest_GRQ_Pkt.UpdateTestDesc("Tester unable to send GRQ data packet next immediate to SRQ/rpr packet, Verfy the setup and rerun.");
                    qITest_GRQ_Pkt.UpdateTestResult(TestResult.OperatorInputReq);
                    qITest.AddTest(qITest_GRQ_Pkt);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + e);
                rVal = false;
            }
            return rVal;
        }
        /* Status Messages */
        public StatusMessage AddStatusMsgs()
        {
            // One status element watches for General_Request packets during the wait in
            // ExecuteTestcase.
            List<StatusMessageElement> l_statusmsgs = new List<StatusMessageElement>();

            StatusMessageElement s_msg1 = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.ARQ);
            s_msg1.strReceivedExpData = "Tester sent GRQ/null data packet.";
            s_msg1.strNotreceivedExpData = "Tester yet to send GRQ/null data packet, please adjust the coil!";
            l_statusmsgs.Add(s_msg1);

            return new StatusMessage(l_statusmsgs, 1);
        }
        #region
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
        #endregion

    }
}
