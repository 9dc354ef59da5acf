/*
 * Runs a negotiation-phase test started with case number 18 and no profile list. It checks that
 * the transmitter under test replies to the tester's General Request with a PTC packet, and that
 * it ends power transfer after a following Start_Rx whose requested load is exactly 0.5 above the
 * load value in that PTC. ExecuteTestcase captures traffic into one QIvalidationhelper, which
 * ValidateTest later hands to ValidateSubTest. ValidateSubTest adds up to four sub-results: phase
 * 1 found, inserted Start_Rx accepted, reply type, and the load comparison.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_GPX_004 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRetResult = false;
            // Started before the selection check so that Stop_Service at the end always runs as
            // its pair.
            this.ObjComm.Start_Service(base.testCase.TestId, null, false, 223);

            if (base.testCase.TestResultObject.m_IsSelected)
            {
                // Same configuration as the GPX_002 case apart from the case number 18 and a null
                // profile list.
                this.ObjComm.StartTestCase_V_1_3(18, CoilType.TX_BSUT, SectionID.SECTION_4, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.RunTest, AppFrameWork.CoilType.TPR, true, true, false);
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.MoveCoil, AppFrameWork.CoilType.TX_BSUT, true, true, false);

                // Waits on a two-entry checklist (Ptc, then Start_Rx) before the captured messages
                // are read and stored as the Start subtest.
                this.ObjComm.waitforvalidMsgs(10, 180, base.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Start, AppFrameWork.CoilType.TX_BSUT));
            }
            this.ObjComm.Stop_Service(base.testCase.TestId, null, false);
            return bRetResult;
        }
        public override bool ValidateTest()
        {
            bool bRetResult = false;
            // Without a captured helper, validation is skipped and the case is marked Error.
            if (this.qIvalidationhelpers.Count > 0)
            {
                bRetResult = this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRetResult;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetResult = false;
            try
            {
                // Sub-results 1 to 4 are created up front, and each is added only when its branch
                // is reached.
                QITestResult TestModel1 = new QITestResult(base.testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult TestModel2 = new QITestResult(base.testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/GP packet", 2);
                QITestResult TestModel3 = new QITestResult(base.testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/GP packet", 3);
                QITestResult TestModel4 = new QITestResult(base.testCase.TestDetailsfromSpecVersion._testID + " : Verify the Negotiable Load power value", 4);
                // Phase 1 must hold a Start_Rx matched with the criteria 1 and Requested_Packet.
                // Otherwise only sub-result 1 is reported, as Error.
                QIPhaseControl qiphase1 = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Phase_1, MsgType.Start_Rx, 1, MsgDecodedEnum.Requested_Packet);
                if (qiphase1 != null)
                {
                    TestModel1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TestModel1);

                    QIMsg messages = null;
                    // The General Request whose Requested_Packet decodes to 49 anchors both the
                    // PTC reply and the inserted Start_Rx.
                    QIMsg mGeneralRequest = this.ObjComm.objhelper.GetExpectedQIMessage(qiphase1.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Requested_Packet, 49);
                    if (mGeneralRequest != null)
                    {
                        // The reply to the anchor must be a Ptc packet. RespMsg is read again at
                        // the load comparison, where its Rx_Requested_Load_Power element serves as
                        // the negotiable value.
                        QIMsg RespMsg = this.ObjComm.objhelper.GetQImessageResponse(qiphase1.qIMsgs, mGeneralRequest, MsgDecodedEnum.Type);
                        if (RespMsg?.msgType == MsgType.Ptc)
                        {
                            // Takes the packet sent immediately after the General Request, not
                            // after the PTC reply.
                            QIMsg InsertedMsg = this.ObjComm.objhelper.GetImmediateQImsg(qiphase1.qIMsgs, mGeneralRequest, true, MsgDecodedEnum.Requested_Packet);
                            if (InsertedMsg?.msgType == MsgType.Start_Rx)
                            {
                                QIMsgElement el = this.ObjComm.objhelper.GetQIdecodedElement(InsertedMsg.iMsgElements, MsgDecodedEnum.Requested_Packet);
                                // Only a Start_Rx whose Requested_Packet decodes to 1 is accepted.
                                // It is stored in messages, which gates sub-results 3 and 4.
                                if (el.DecodedVal == 1)
                                {
                                    messages = InsertedMsg;
                                    QIMsgElement reqLoad = this.ObjComm.objhelper.GetQIdecodedElement(messages.iMsgElements, MsgDecodedEnum.Rx_Requested_Load_Power);

                                    TestModel2.UpdateTestResult(TestResult.PASS);
                                    TestModel2.UpdateTestDesc("Tester sent SRQ/gp data packet with Received power value is " + reqLoad.ParamValue + " at " + StaticHelpers.FormatTime(messages.dStartTime, Units.MILLI));
                                    TestModel2.UpdateTestDesc("SRQ/gp is sent next immediate to GRQ/cap packet");
                                    // Index and timing come from the accepted Start_Rx packet.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestModel2, messages.GlobalPktIndex, messages.dStartTime, messages.dStopTime);
                                }
                                else
                                {
                                    TestModel2.UpdateTestResult(TestResult.Error);
                                    TestModel2.UpdateTestDesc("SRQ/gp is not sent next immediate to GRQ/cap packet");
                                }

                            }
                            else
                            {
                                TestModel2.UpdateTestResult(TestResult.Error);
                                TestModel2.UpdateTestDesc("Tester sent " + (InsertedMsg != null ? InsertedMsg.msgType.ToString() : "no packet") + " as next immediate to GRQ/cap packet");
                            }

                            qITest.AddTest(TestModel2);

                            // messages is non-null only when sub-result 2 passed.
                            if (messages != null)
                            {
                                // The reply to the Start_Rx is looked up in the whole capture, not
                                // only in phase 1.
                                QIMsg response = this.ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, messages, MsgDecodedEnum.Type);
                                if (response != null)
                                {
                                    // End_Power_Transfer is the passing reply here, and ACK counts
                                    // as a failure along with Stop and QDef_Error, the reverse of
                                    // the GPX_002 case. Any other type leaves the result as
                                    // constructed.
                                    if (response.msgType == MsgType.End_Power_Transfer)
                                        TestModel3.UpdateTestResult(TestResult.PASS);
                                    else if ((response.msgType == MsgType.Stop) || (response.msgType == MsgType.QDef_Error) || (response.msgType == MsgType.ACK))
                                        TestModel3.UpdateTestResult(TestResult.FAIL);

                                    TestModel3.UpdateTestDesc("Response for SRQ/GP packet is " + response.msgType.ToString());
                                }
                                else
                                {                          
                                    TestModel3.UpdateTestResult(TestResult.Error);
                                    TestModel3.UpdateTestDesc("No response was generated for SRQ/GP packet, verify the setup and rerun");
                                }

                                // Sub-result 3 is added before the load check, so it is reported
                                // even if the comparison below throws.
                                qITest.AddTest(TestModel3);

                                // Example: a PTC value of 5.0 and a requested 5.5 satisfy 5.5 ==
                                // 5.0 + 0.5 and pass, while a requested 5.0 or 6.0 gives Error.
                                // The test is exact equality on the decoded doubles.
                                QIMsgElement ReqLoad = this.ObjComm.objhelper.GetQIdecodedElement(messages.iMsgElements, MsgDecodedEnum.Rx_Requested_Load_Power);
                                QIMsgElement NegLoad = this.ObjComm.objhelper.GetQIdecodedElement(RespMsg.iMsgElements, MsgDecodedEnum.Rx_Requested_Load_Power);
                                if (ReqLoad.DecodedVal == NegLoad.DecodedVal + 0.5)
                                    TestModel4.UpdateTestResult(TestResult.PASS);
                                else
                                    TestModel4.UpdateTestResult(TestResult.Error);

                                TestModel4.UpdateTestDesc("SRQ/gp Requested load power set to " + ReqLoad.DecodedVal + ", PTC Negotiable load power value is " + NegLoad.DecodedVal);
                                // Sub-result 4 is mapped to the Start_Rx packet's index and times,
                                // not to the PTC's.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestModel4, messages.GlobalPktIndex, messages.dStartTime, messages.dStopTime);
                                qITest.AddTest(TestModel4);
                            }
                            else
                            {                             
                                // No accepted Start_Rx exists, so sub-result 2 carries this
                                // description and Error, and sub-results 3 and 4 are not added.
                                TestModel2.UpdateTestDesc("Tester unable to send SRQ/GP packet ,Verify the setup and rerun");
                                TestModel2.UpdateTestResult(TestResult.Error);
                                qITest.AddTest(TestModel2);
                            }                            
                        }
                        else
                        {
                            // The General Request got no Ptc reply, so only sub-results 1 and 2
                            // are reported.
                            TestModel2.UpdateTestDesc("BSUT failed to send Power transmitter capability packet,Verify the set up and rerun");
                            TestModel2.UpdateTestResult(TestResult.Error);
                            qITest.AddTest(TestModel2);
                        }
                    }
                    else
                    {
                        TestModel2.UpdateTestDesc("Tester unable to send General request packet,Verify the set up and rerun");
                        TestModel2.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(TestModel2);
                    }
                }
                else
                {
                    TestModel1.UpdateTestDesc("Could not find SRQ/gp packet");
                    TestModel1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(TestModel1);
                }
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so sub-results already added remain in qITest.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, base.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetResult;
        }
        /// <summary>
        /// Checklist for waitforvalidMsgs: a Ptc from the transmitter under test, then the tester's
        /// Start_Rx. The count 2 matches the two entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();

            StatusMessageElement mElementEntry = new StatusMessageElement(MsgType.Ptc, false, 1, MsgDecodedEnum.Type);
            mElementEntry.strReceivedExpData = "BSUT sent PTC data packet.";
            mElementEntry.strNotreceivedExpData = "BSUT yet to send PTC data packet, please adjust the coil!";
            statusMsgElements.Add(mElementEntry);

            mElementEntry = new StatusMessageElement(MsgType.Start_Rx, false, 2, MsgDecodedEnum.Type);
            mElementEntry.strReceivedExpData = "Tester sent packet SRQ/gp data packet.";
            mElementEntry.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";
            statusMsgElements.Add(mElementEntry);

            return new StatusMessage(statusMsgElements, 2);

        }
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
