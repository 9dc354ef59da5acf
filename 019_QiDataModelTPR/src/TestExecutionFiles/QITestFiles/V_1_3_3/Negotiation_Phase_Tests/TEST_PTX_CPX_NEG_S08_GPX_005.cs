/*
 * Runs a negotiation-phase test with case number 19 and validates how the transmitter under test
 * answers a sweep of Start_Rx load-power requests, compared with the Guaranteed_Capacity_PTU value
 * it reported in reply to the tester's General Request. ExecuteTestcase captures traffic into one
 * QIvalidationhelper, and ValidateTest passes it to ValidateSubTest. ValidateSubTest records the
 * phase check and the reported value, then one sub-result for each request step from 63 down to 1.
 * Each step expects ACK when the requested power is within the reported value and
 * End_Power_Transfer when it exceeds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_GPX_005 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRetResult = false;
            this.ObjComm.Start_Service(base.testCase.TestId, null, false, 223);

            if (base.testCase.TestResultObject.m_IsSelected)
            {
                // Same setup as the other negotiation cases, with case number 19 and no profile
                // list.
                this.ObjComm.StartTestCase_V_1_3(19, CoilType.TX_BSUT, SectionID.SECTION_4, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.RunTest, AppFrameWork.CoilType.TPR, true, true, false);
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.MoveCoil, AppFrameWork.CoilType.TX_BSUT, true, true, false);

                // Waits on a single-entry checklist (Start_Rx) before the captured messages are
                // stored.
                this.ObjComm.waitforvalidMsgs(10, 180, base.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Start, AppFrameWork.CoilType.TX_BSUT));
            }
            this.ObjComm.Stop_Service(base.testCase.TestId, null, false);
            return bRetResult;
        }
        public override bool ValidateTest()
        {
            bool bRetResult = false;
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
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetResult = false;
            try
            {
                // Sub-results are created with indexes 2 to 4.
                QITestResult TestModel1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 2);
                QITestResult TestModel2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult TestModel3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Inserted data packet Sequence", 4);

                // Phase 1 must hold a Start_Rx matched with the criteria 2 and
                // Rx_Requested_Load_Power. Otherwise only sub-result 1 is reported, as Error.
                QIPhaseControl qiphase1 = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Phase_1, MsgType.Start_Rx, 2, MsgDecodedEnum.Rx_Requested_Load_Power);
                if (qiphase1 != null)
                {
                    TestModel1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TestModel1);

                    // Collects every Start_Rx and every General_Request found in phase 1.
                    List<QIMsg> MsgSPecificRequestPackets = this.ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiphase1.qIMsgs, MsgType.Start_Rx);
                    List<QIMsg> MsgGeneralRequestPackets = this.ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiphase1.qIMsgs, MsgType.General_Request);

                    QIMsg GRQ_CAP = null;
                    // potentialpower stays 0 if no General Request with Requested_Packet 49 gets a
                    // reply. Every sweep step then exceeds it and expects End_Power_Transfer.
                    double potentialpower = 0;
                    // Each General Request with Requested_Packet 49 is processed. potentialpower
                    // keeps the value from the last one that got a reply, and TestModel2 receives
                    // the updates of all of them.
                    foreach (QIMsg q in MsgGeneralRequestPackets)
                    {
                        QIMsgElement del = this.ObjComm.objhelper.GetQIdecodedElement(q.iMsgElements, MsgDecodedEnum.Requested_Packet);
                        if (del.DecodedVal == 49)
                        {
                            GRQ_CAP = q;
                            QIMsg RespMsg = this.ObjComm.objhelper.GetQImessageResponse(qiphase1.qIMsgs, GRQ_CAP, MsgDecodedEnum.Type);
                            if (RespMsg != null)
                            {
                                // The Guaranteed_Capacity_PTU element of the reply becomes the
                                // threshold for the sweep.
                                del = this.ObjComm.objhelper.GetQIdecodedElement(RespMsg.iMsgElements, MsgDecodedEnum.Guaranteed_Capacity_PTU);
                                potentialpower = del.DecodedVal;
                                TestModel2.UpdateTestResult(TestResult.PASS);
                                TestModel2.UpdateTestDesc("Potential power obtained from PT_CAP data packet is " + potentialpower.ToString("0.##"));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestModel2, RespMsg.GlobalPktIndex, RespMsg.dStartTime, RespMsg.dStopTime);
                            }
                            else
                            {
                                TestModel2.UpdateTestResult(TestResult.Error);
                                TestModel2.UpdateTestDesc("No response is generated by GRQ_CAP, observed at" + StaticHelpers.FormatTime(GRQ_CAP.dStartTime, Units.MILLI));

                            }
                        }
                    }

                    qITest.AddTest(TestModel2);

                    List<QIMsg> MsgGeneralRequestPackets1 = new List<QIMsg>();
                    foreach (QIMsg receivedromPackets in MsgSPecificRequestPackets)
                    {
                        QIMsgElement dEl = this.ObjComm.objhelper.GetQIdecodedElement(receivedromPackets.iMsgElements, MsgDecodedEnum.Requested_Packet);
                        if (dEl.DecodedVal == 1)
                            MsgGeneralRequestPackets1.Add(receivedromPackets);
                    }

                    MsgType TxEndedReason = 0;
                    // reqPower = i / 2.0 covers 31.5 W down to 0.5 W in steps of 0.5 W. For
                    // example, with potentialpower 15, i = 31 gives 15.5 > 15 and expects
                    // End_Power_Transfer, while i = 30 gives 15.0, which is not greater, and
                    // expects ACK.
                    for (int i = 63; i > 0; i--)
                    {
                        TxEndedReason = MsgType.ACK;
                        double reqPower = i / 2.0;
                        if (reqPower > potentialpower)
                            TxEndedReason = MsgType.End_Power_Transfer;

                        QITestResult TestModel4 = new QITestResult("Specific Request with Guaranteed Power " + reqPower.ToString("#0.##") + "W");
                        // ValidateSpecificRequest receives phase 1, the step's own sub-result, the
                        // single expected reply type, Rx_Requested_Load_Power and the raw step
                        // value i, and fills in TestModel4.
                        this.ObjComm.objhelper.ValidateSpecificRequest(qiphase1, TestModel4, new List<MsgType>() { TxEndedReason }, MsgDecodedEnum.Rx_Requested_Load_Power, i);
                        qITest.AddTest(TestModel4);

                    }
                }
                else
                {
                    // No matching phase 1 was found, so only sub-result 1 is reported and no sweep
                    // runs.
                    TestModel1.UpdateTestResult(TestResult.Error);
                    TestModel1.UpdateTestDesc("BSUT could not enter into Negotiation phase with expected data packets, Verify the setup and rerun.");
                    qITest.AddTest(TestModel1);
                }
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so sweep steps added before the exception remain in
                // qITest.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, base.testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bRetResult;
        }
        /// <summary>
        /// One checklist entry: the tester's Start_Rx packets, with count 1 passed to
        /// StatusMessage.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();

            StatusMessageElement mElementEntry = new StatusMessageElement(MsgType.Start_Rx, false, 1, MsgDecodedEnum.Type); ;
            mElementEntry.strReceivedExpData = "Tester sent SRQ data packets.";
            mElementEntry.strNotreceivedExpData = "Tester yet to send SRQ data packets, please adjust the coil!";
            statusMsgElements.Add(mElementEntry);

            return new StatusMessage(statusMsgElements, 1);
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
