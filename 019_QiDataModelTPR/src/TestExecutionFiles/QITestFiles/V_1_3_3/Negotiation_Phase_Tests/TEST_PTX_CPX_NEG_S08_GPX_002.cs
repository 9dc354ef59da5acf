/*
 * Runs a negotiation-phase test in which the tester is started with an extended profile list, then
 * checks the captured traffic. ExecuteTestcase starts the service, configures and runs the tester,
 * waits on the checklist from AddStatusMsgs, and stores the captured messages in one
 * QIvalidationhelper. ValidateTest must run afterward, because it reads that helper and passes it
 * to ValidateSubTest. ValidateSubTest adds up to three sub-results: whether phase 1 holds the
 * expected Start_Rx, whether a Start_Rx with Requested_Packet 1 directly follows the General
 * Request whose Requested_Packet is 49, and how the transmitter under test answered that Start_Rx.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Execution and validation share state only through the inherited qIvalidationhelpers list,
    /// which ExecuteTestcase fills and ValidateTest reads.
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_GPX_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRetResult = false;
            // Start_Service and Stop_Service both sit outside the selection check, so they run as
            // a pair whether or not the test is selected.
            this.ObjComm.Start_Service(base.testCase.TestId, null, false, 223);
            // An unselected test adds nothing to qIvalidationhelpers, which leads ValidateTest to
            // its Error branch.
            if (base.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enumProfilelist = new List<byte>();
                // The list returned for PT_ENERGY_MSG_PRIORITY replaces the empty one created
                // above, and the bytes 1 and 6 are appended to it. The combined list becomes the
                // profile argument of StartTestCase_V_1_3, where the other two tests pass null.
                enumProfilelist = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PT_ENERGY_MSG_PRIORITY, -1);
                enumProfilelist.Add(1);
                enumProfilelist.Add(6);
                this.ObjComm.StartTestCase_V_1_3(17, CoilType.TX_BSUT, SectionID.SECTION_4, false, true, enumProfilelist, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);

                // The RunTest interaction for the TPR coil is issued before the MoveCoil
                // interaction for TX_BSUT.
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.RunTest, AppFrameWork.CoilType.TPR, true, true, false);
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.MoveCoil, AppFrameWork.CoilType.TX_BSUT, true, true, false);
                // Waits using the three checklist entries from AddStatusMsgs. The captured
                // messages are read with Getupdatedmsgs only after this call returns.
                this.ObjComm.waitforvalidMsgs(10, 180, base.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is wrapped as a Start subtest for TX_BSUT and becomes element 0,
                // which ValidateTest reads.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Start, AppFrameWork.CoilType.TX_BSUT));
            }
            this.ObjComm.Stop_Service(base.testCase.TestId, null, false);
            return bRetResult;
        }
        public override bool ValidateTest()
        {
            bool bRetResult = false;
            // An empty helper list means nothing was captured, so the case is marked Error without
            // looking at any message.
            if (this.qIvalidationhelpers.Count > 0)
            {
                bRetResult = this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back through UpdateTestResult
                // after ValidateSubTest has added its sub-results.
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
                // All three sub-results are created up front with indexes 1 to 3, but only those
                // reached on the path taken are added to qITest.
                QITestResult TestModel1 = new QITestResult(base.testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult TestModel2 = new QITestResult(base.testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/GP packet", 2);
                QITestResult TestModel3 = new QITestResult(base.testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/GP packet", 3);
                // Searches phase 1 for a Start_Rx, passing 6 and Rx_Requested_Load_Power as the
                // match criteria. A null result ends validation, with only sub-result 1 reported,
                // as Error.
                QIPhaseControl qiphase1 = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Phase_1, MsgType.Start_Rx, 6, MsgDecodedEnum.Rx_Requested_Load_Power);
                if (qiphase1 != null)
                {
                    TestModel1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TestModel1);
                    QIMsg messages = null;
                    // The General Request whose Requested_Packet decodes to 49 is the anchor, and
                    // sub-result 2 checks the packet sent right after it.
                    QIMsg mGeneralRequest = this.ObjComm.objhelper.GetExpectedQIMessage(qiphase1.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Requested_Packet, 49);
                    if (mGeneralRequest != null)
                    {
                        // Takes the message immediately after the anchor. The null-conditional
                        // check below also covers the case where nothing follows it.
                        QIMsg InsertedMsg = this.ObjComm.objhelper.GetImmediateQImsg(qiphase1.qIMsgs, mGeneralRequest, true, MsgDecodedEnum.Requested_Packet);
                        if (InsertedMsg?.msgType == MsgType.Start_Rx)
                        {
                            QIMsgElement el = this.ObjComm.objhelper.GetQIdecodedElement(InsertedMsg.iMsgElements, MsgDecodedEnum.Requested_Packet);
                            // A Start_Rx counts only if its Requested_Packet decodes to 1. It is
                            // then stored in messages, which controls the response check below.
                            if (el.DecodedVal == 1)
                            {
                                messages = InsertedMsg;
                                QIMsgElement reqLoad = this.ObjComm.objhelper.GetQIdecodedElement(messages.iMsgElements, MsgDecodedEnum.Rx_Requested_Load_Power);

                                TestModel2.UpdateTestDesc("Tester sent SRQ/gp data packet with Received power value is " + reqLoad.ParamValue + " observed at " + StaticHelpers.FormatTime(messages.dStartTime, Units.MILLI));
                                TestModel2.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(messages.dStartTime, Units.MILLI));
                                // Attaches the inserted packet's global index and start and stop
                                // times to sub-result 2.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestModel2, InsertedMsg.GlobalPktIndex, InsertedMsg.dStartTime, InsertedMsg.dStopTime);
                                TestModel2.UpdateTestResult(TestResult.PASS);
                                TestModel2.UpdateTestDesc("SRQ/gp is sent next immediate to GRQ/cap packet");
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

                        // messages is set only on the PASS branch above, so every Error outcome
                        // for sub-result 2 also gives sub-result 3 an Error.
                        if (messages != null)
                        {
                            // The reply is looked up in the whole capture
                            // (qIvalidationhelper.qIMsgs), not in qiphase1.qIMsgs as the earlier
                            // lookups are.
                            QIMsg response = this.ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, messages, MsgDecodedEnum.Type);
                            if (response != null)
                            {
                                // ACK passes, and Stop, End_Power_Transfer or QDef_Error fail. Any
                                // other reply type leaves sub-result 3's result as constructed and
                                // only records the type in its description.
                                if (response.msgType == MsgType.ACK)
                                    TestModel3.UpdateTestResult(TestResult.PASS);
                                else if ((response.msgType == MsgType.Stop) || (response.msgType == MsgType.End_Power_Transfer) || (response.msgType == MsgType.QDef_Error))
                                    TestModel3.UpdateTestResult(TestResult.FAIL);

                                TestModel3.UpdateTestDesc("Response for SRQ/GP packet is " + response.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestModel3, response.GlobalPktIndex, response.dStartTime, response.dStopTime);
                            }
                            else
                            {
                                TestModel3.UpdateTestResult(TestResult.Error);
                                TestModel3.UpdateTestDesc("No response was generated for SRQ/GP packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            TestModel3.UpdateTestDesc("Tester unable to send SRQ/GP packet ,Verify the setup and rerun");
                            TestModel3.UpdateTestResult(TestResult.Error);
                        }

                        qITest.AddTest(TestModel3);
                    }
                    else
                    {
                        // With no anchor General Request, only sub-results 1 and 2 are reported,
                        // and sub-result 3 is never added.
                        TestModel2.UpdateTestDesc("Tester unable to send General request packet,Verify the set up and rerun");
                        TestModel2.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(TestModel2);
                    }
                }
                else
                {
                    TestModel1.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packets,Verify the setup and rerun");
                    TestModel1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(TestModel1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. Sub-results added before it stay in
                // qITest.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, base.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetResult;
        }
        /// <summary>
        /// Builds the checklist for waitforvalidMsgs: FOD_Status, General_Request and Start_Rx in
        /// order 1 to 3, each with a received and a not-received text. The count 3 passed to
        /// StatusMessage equals the number of entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();

            StatusMessageElement mElementEntry = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.Type);
            mElementEntry.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            mElementEntry.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statusMsgElements.Add(mElementEntry);

            mElementEntry = new StatusMessageElement(MsgType.General_Request, false, 2, MsgDecodedEnum.Type);
            mElementEntry.strReceivedExpData = "Tester sent GRQ data packet.";
            mElementEntry.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!";
            statusMsgElements.Add(mElementEntry);

            mElementEntry = new StatusMessageElement(MsgType.Start_Rx, false, 3, MsgDecodedEnum.Type);
            mElementEntry.strReceivedExpData = "Tester sent SRQ data packet.";
            mElementEntry.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            statusMsgElements.Add(mElementEntry);


            return new StatusMessage(statusMsgElements, 3);
        }
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// No pre-validation condition is checked, and the method returns false.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
