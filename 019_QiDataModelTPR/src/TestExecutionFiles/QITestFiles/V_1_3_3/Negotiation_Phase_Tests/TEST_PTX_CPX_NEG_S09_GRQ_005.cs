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
    class TEST_PTX_CPX_NEG_S09_GRQ_005 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool rVal = false;

            // Start_Service and Stop_Service bracket the run whether or not the test is selected;
            // when it is not selected no helper is stored and ValidateTest reports operator input
            // required.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> qMsgs = new List<byte>();
                qMsgs = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.GRQMessageData, -1);
                // The appended 2 is the TestCase value ValidateSubTest looks for in the GRQ
                // packet; changing one without the other means no packet will qualify.
                qMsgs.Add(2);
                ObjComm.StartTestCase_V_1_3(30, CoilType.QiPower, SectionID.GRQPktMsgData, false, true, qMsgs);
                // Attach the NullMode coil, then detach the QiPower coil, before waiting for
                // messages.
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.NullMode);
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.QiPower);
                // The wait uses the two-minute delay parameter and the status texts from
                // AddStatusMsgs to show the operator whether the GRQ packet has arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.QiPower));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return rVal;
        }
        public override bool ValidateTest()
        {
            bool rVal = false;

            // Only helper 0 is validated; an empty list marks the test as needing operator input,
            // not as failed.
            if (qIvalidationhelpers.Count > 0)
            {
                rVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sub-results were attached in ValidateSubTest via AddTest; the current result is
                // then passed back to UpdateTestResult.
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
                // Sub-result 1 covers the packet and sub-result 2 its response; the second is
                // attached only if a packet qualifies.
                QITestResult qITest_GRQ_Pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ packet", 1);
                QITestResult qITest_GRQ_Resp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ packet", 2);

                QIMsg qIMsg_GRQ_Pkt = null;

                // Candidates are kept in capture order and the first qualifying one is taken.
                List<QIMsg> qIRxmsgs = qIvalidationhelper.qIMsgs.FindAll(x => (x.msgType == MsgType.General_Request));
                foreach (QIMsg qIMsg in qIRxmsgs)
                {
                    QIMsgElement msgelement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.TestCase);
                    // Here both the GRQ and its preceding Specific_Request must decode to TestCase
                    // value 2; for example a GRQ with value 2 after an SRQ with value 2 is chosen,
                    // while a GRQ with value 1 is skipped outright.
                    if (msgelement.DecodedVal == 2)
                    {
                        // Check for Negotiation Group and SRQ packet (Rep)
                        QIMsg qIRxmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Specific_Request, MsgCategory.Rx, 0, qIMsg.iMsgInd);
                        // The returned message may be null or of another type, so both are checked
                        // before its element is read.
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
                // With no qualifying packet, only sub-result 1 is attached, as operator input
                // required.
                if (qIMsg_GRQ_Pkt != null)
                {
                    qITest_GRQ_Pkt.UpdateTestResult(TestResult.PASS);
                    qITest_GRQ_Pkt.UpdateTestDesc("Tester sent GRQ data packet at " + StaticHelpers.FormatTime(qIMsg_GRQ_Pkt.dStartTime, Units.MILLI));

                    /* get previous message of GRQ packet */
                    QIMsg qIMsg_SRQ = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Specific_Request, MsgCategory.Rx, 0, qIMsg_GRQ_Pkt.iMsgInd);
                    // The loop's Specific_Request lookup is repeated here to note whether the GRQ
                    // packet directly follows it.
                    if (qIMsg_SRQ.msgType == MsgType.Specific_Request)
                        qITest_GRQ_Pkt.UpdateTestDesc("GRQ data packet is sent next immediate to SRQ/rpr packet");
                    else
                        qITest_GRQ_Pkt.UpdateTestDesc("GRQ data packet is not sent next immediate to SRQ/rpr packet");

                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_Pkt, qIMsg_GRQ_Pkt.GlobalPktIndex, qIMsg_GRQ_Pkt.dStartTime, qIMsg_GRQ_Pkt.dStopTime);
                    qITest.AddTest(qITest_GRQ_Pkt);

                    if (qIMsg_GRQ_Pkt != null)
                    {
                        // Looks up the response to the chosen GRQ packet in the same capture.
                        QIMsg qIMsg_GRQ_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg_GRQ_Pkt, MsgDecodedEnum.ARQ);

                        if (qIMsg_GRQ_Response != null)
                        {
                            // An ARQ response passes and any other type fails; either way the type
                            // found goes into the description.
                            if (qIMsg_GRQ_Response.msgType == MsgType.ARQ)
                                qITest_GRQ_Resp.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_GRQ_Resp.UpdateTestResult(TestResult.FAIL);
                            qITest_GRQ_Resp.UpdateTestDesc("Response for GRQ packet is " + qIMsg_GRQ_Response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_Resp, qIMsg_GRQ_Response.GlobalPktIndex, qIMsg_GRQ_Response.dStartTime, qIMsg_GRQ_Response.dStopTime);
                        }
                        else
                        {
                            // No response is treated as a setup problem rather than a failure.
                            qITest_GRQ_Resp.UpdateTestResult(TestResult.OperatorInputReq);
                            qITest_GRQ_Resp.UpdateTestDesc("No response was generated for GRQ packet");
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
            // A single status element tracks General_Request packets for the wait in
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
