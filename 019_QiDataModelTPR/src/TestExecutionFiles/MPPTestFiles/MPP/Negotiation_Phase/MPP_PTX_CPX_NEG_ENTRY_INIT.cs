/*
 * Runs and scores a negotiation-entry test. The PTx negotiates, its coil is removed and a KPT coil
 * is placed, and it must negotiate again with the same SRQ/en count. ExecuteTestcase warns the
 * operator, drives the tester through test start, coil removal and coil placement, and stores the
 * captured messages as one QIvalidationhelper in the shared qIvalidationhelpers list. ValidateTest
 * then passes only the first stored helper to ValidateSubTest. That method walks the recorded
 * phases and firmware assertion messages in order and adds one sub-result per check to the test
 * result object. When a phase or packet is missing, the current sub-result is marked INCOMPLETE
 * and the checks that depend on it are not run.
 */
using System;
using AppFrameWork;
using TelroTra;
using LordeLix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QiDataModelTPR;
using QiDataResultsModel;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;



namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest, because it is the only method here that adds
    /// to qIvalidationhelpers, and ValidateTest reports INCOMPLETE when that list is empty.
    /// </summary>
    public class MPP_PTX_CPX_NEG_ENTRY_INIT : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// No precondition is checked, so validation always proceeds.
        /// </summary>
        public override bool PreValidationCheck()
        {
               return true;
        }
        /// <summary>
        /// Drives the live exchange in a fixed order: alert, service start, test case start, coil
        /// removal, coil placement, message wait, capture, service stop.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool IsFatalerror = false;

            // The alert is shown before the service starts and before the selection check, so the
            // operator sees it even when the test is not selected.
            FWAppObj.FWHost.ShowMessage("Alert: This test case requires the removal and placement of coils within 5~10 seconds. Please exercise caution while executing this test case.");


            // The service is started unconditionally and stopped below regardless of m_IsSelected,
            // so an unselected test still opens and closes the service but captures nothing.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The KPT coil is the one placed back and the one recorded with the captured
                // messages. The coil removed first is the P0_TX coil.
                CoilType coilType = CoilType.KPT;

                ObjComm.startTestCase_MPP((int)MPPTestCases.TC_NEG_ENTRY_INIT, coilType);

                // Removal must come before placement. Validation looks for the Coil_Remove and
                // Coil_Place assertions after the first negotiation phase and times the gap
                // between their confirmations.
                ObjComm.Pol_UserInteractions(TestAction.Coil_Remove, CoilType.P0_TX);

                ObjComm.Pol_UserInteractions(TestAction.Coil_Place, coilType, true);

                // Waits for one valid message, counted from the current iFWmsupdateCount and
                // bounded by Wait_TimeOut, before taking the captured messages.
                ObjComm.waitforvalidMsgs(1, Wait_TimeOut, ObjComm.iFWmsupdateCount);//1.8.3.1

                // One helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.table_736_STEP_1, coilType));
            }

            // Pairs with the unconditional start above, so the service is stopped whether or not
            // the test ran.
            ObjComm.Stop_Service(testCase.TestId);

            // Cleared after every run, selected or not, so this flag does not carry its value out
            // of this test.
            QIHelper.stopTestCase_CoilDetectionMismatch = false;
            return IsFatalerror;
        }
        /// <summary>
        /// Validates only the first captured helper. Any later helpers in the list are ignored.
        /// </summary>
        public override bool ValidateTest()
        {
            bool IsFatalerror = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase captured nothing, for example when the test was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return IsFatalerror;
        }
        /// <summary>
        /// Checks, in order: SRQ/en in the first negotiation phase, removal-to-placement timing,
        /// SRQ/en in a second negotiation phase, and equality of the two SROCount values.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool Status = false;
            try
            {
                // All sub-results are created up front but are added to testobj only on the branch
                // that reaches them. ResVerifyCommunication is added only when no negotiation
                // phase is found.
                QITestResult ResVerifyCommunication = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish communication with PTx", (int)QiCommLib.SubTest.Sub_Test_1);
                QITestResult ResVerifyNegPingTime = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/en packet in 1st sequence of negotiation phase  at 128kHz operating frequency", (int)QiCommLib.SubTest.Sub_Test_2);

                QITestResult ResVerifyNegPingTime1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/en packet in 2nd sequence of negotiation phase at 128kHz operating frequency", (int)QiCommLib.SubTest.Sub_Test_3);
                QITestResult ResVerifyNeg_SRQCount = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ Count 1 equals to SRQ Count 2", (int)QiCommLib.SubTest.Sub_Test_4);
                QITestResult ResVerifyRemoveNcoil_Time = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify timing between 1 & 2 Sequence", (int)QiCommLib.SubTest.Sub_Test_4);
                // The first negotiation phase in the capture is treated as the first sequence. Its
                // last message and its index anchor every later search.
                QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (qIPhase_Neg != null)
                {
                    int EndNegotaition = 0;
                    // Takes the last SRQ/en in the phase, so when several are present the final
                    // one supplies SRQ Count 1.
                    QIMsg qIMsg_Neg_Epm01 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.SRQ_MPP, MsgDecodedEnum.CmdCode, (double)SRQ_EN_MPP_CmdCode.SRQ_EN);
                    if (qIMsg_Neg_Epm01 != null)
                    {
                        var SRQCount1 = qIMsg_Neg_Epm01.iMsgElements.GetMsgElement(MsgDecodedEnum.SROCount);
                        if (SRQCount1 != null)
                        {
                            // When the count element is missing, EndNegotaition stays 0, and that
                            // 0 is the value the later count comparison would use.
                            EndNegotaition = SRQCount1.ParamValue;//Get  the end negotiation count from SRQ/en packet in negotiation phase
                            ResVerifyNegPingTime.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyNegPingTime, qIMsg_Neg_Epm01, $"{qIMsg_Neg_Epm01.msgType} End negotiation at {StaticHelpers.FormatTime(qIMsg_Neg_Epm01.dStartTime)}.");
                        }
                        else
                        {
                            ResVerifyNegPingTime.UpdateTestResult(TestResult.INCOMPLETE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyNegPingTime, qIMsg_Neg_Epm01, $"End negotiation count was not found in SRQ/en packet negotiation phase. Verify setup and rerun");
                        }

                    }
                    else
                    {
                        ResVerifyNegPingTime.UpdateTestResult(TestResult.INCOMPLETE);
                        ResVerifyNegPingTime.UpdateTestDesc($"SRQ/en was not found in negotiation phase. Verify setup and rerun.");
                    }
                    // Added on every path that found the first negotiation phase, before the coil
                    // timing is examined.
                    testobj.AddTest(ResVerifyNegPingTime, true);


                    // Only assertions logged after the last message of the first negotiation phase
                    // count. The second-sequence checks need both this removal assertion and the
                    // first SRQ/en packet.
                    AssersionMsg msgCoilRemove_assertion = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.Last().iMsgInd && x.testAction == TestAction.Coil_Remove);
                    if (msgCoilRemove_assertion != null && qIMsg_Neg_Epm01 != null)
                    {
                        // The placement is searched from the same point, not from the removal.
                        // List.Find therefore returns the first Coil_Place after the phase,
                        // wherever it falls relative to the removal.
                        AssersionMsg msgCoilPlace = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.Last().iMsgInd && x.testAction == TestAction.Coil_Place);
                        if (msgCoilPlace != null)
                        {
                            //Last EPT packet before coil placement
                            QIMsg srqEN_78_COIL_Remove = QIPktData.qIMsgs.FindLast(x => x.msgType == MsgType.End_Power_Transfer && x.iMsgInd < msgCoilPlace.iMsgInd);

                            //UserPlacedPtx_confirmation Coil Place
                            AssersionMsg msg_UserPlacedPtxconfirmation = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgCoilPlace.iMsgInd && x.msgType == MsgType.UserPlacedPtxconfirmation);

                            //UserRemovedPtxconfirmation Coil Remove
                            AssersionMsg msg_UserRemovedPtxconfirmation = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgCoilRemove_assertion.iMsgInd && x.msgType == MsgType.PTX_Confirm_Removal && x.iMsgInd < msgCoilPlace.iMsgInd);

                            // The -1 values mark missing times. A missing removal confirmation
                            // is recorded as incomplete below, whatever the difference.
                            double dTimeDif = -1, dEndTime = -1, dStartTime = -1;

                            // The gap runs from the stop time of the removal confirmation to the
                            // start time of the placement confirmation.
                            if (msg_UserPlacedPtxconfirmation != null) dStartTime = msg_UserPlacedPtxconfirmation.dStartTime;
                            if (msg_UserRemovedPtxconfirmation != null) dEndTime = msg_UserRemovedPtxconfirmation.dStopTime;

                            // Example: the removal confirmation stops at 12.0 s and the placement
                            // confirmation starts at 20.5 s, giving 8.5, which is inside the
                            // window and passes. A gap of 3.2 or 16.0 is recorded as INCOMPLETE
                            // rather than FAIL.
                            dTimeDif = dStartTime - dEndTime;
                            // The accepted window is 5 to 15 inclusive. Out-of-window timing and a
                            // missing removal confirmation take this branch only when a placement
                            // confirmation exists.
                            if (((dTimeDif < 5) || (dTimeDif > 15) || msg_UserRemovedPtxconfirmation == null) && msg_UserPlacedPtxconfirmation != null) //Min=> 5s; Max=>10s; margin=>5s
                            {
                                ResVerifyRemoveNcoil_Time.UpdateTestResult(TestResult.INCOMPLETE);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyRemoveNcoil_Time, (msg_UserPlacedPtxconfirmation ?? msgCoilPlace).GlobalPktIndex, dEndTime, dStartTime, $"Remove and place coil measured timing is not between 5 to 10 seconds");
                            }
                            else if (((dTimeDif >= 5) || (dTimeDif <= 15)) && msg_UserPlacedPtxconfirmation != null) //Min=> 5s; Max=>10s; margin=>5s
                            {
                                ResVerifyRemoveNcoil_Time.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyRemoveNcoil_Time, (msg_UserPlacedPtxconfirmation ?? msgCoilPlace).GlobalPktIndex, dEndTime, dStartTime, $"Remove and place coil measured timing is within the limit");
                            }
                            else if (msg_UserPlacedPtxconfirmation == null)
                            {
                                ResVerifyRemoveNcoil_Time.UpdateTestResult(TestResult.INCOMPLETE);
                                ResVerifyRemoveNcoil_Time.UpdateTestDesc($"User Placed PTx confirmation not received, please rerun the setup and verify ");

                            }
                            // The timing result is added before the second sequence is searched,
                            // so it is reported even when that search fails.
                            testobj.AddTest(ResVerifyRemoveNcoil_Time, true);

                            // Without a removal confirmation, the second negotiation phase is not
                            // searched and ResVerifyNegPingTime1 is recorded as INCOMPLETE.
                            if (msg_UserRemovedPtxconfirmation != null)
                            {

                                //Get NegPhase
                                QIPhaseControl qIPhase_Neg_End = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase_Neg.index);

                                if (qIPhase_Neg_End != null)
                                {
                                    // Uses the same last-SRQ/en rule as the first sequence, so
                                    // both counts come from comparable packets.
                                    QIMsg qIMsg_Neg_Epm01_End = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg_End.qIMsgs, MsgType.SRQ_MPP, MsgDecodedEnum.CmdCode, (double)SRQ_EN_MPP_CmdCode.SRQ_EN);
                                    if (qIMsg_Neg_Epm01_End != null)
                                    {
                                        var SRQCount2 = qIMsg_Neg_Epm01_End.iMsgElements.GetMsgElement(MsgDecodedEnum.SROCount);

                                        int EndNegotaition_end = 0;
                                        if (SRQCount2 != null)
                                        {
                                            EndNegotaition_end = SRQCount2.ParamValue; //Get  the end negotiation count from SRQ/en packet in negotiation phase
                                            ResVerifyNegPingTime1.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyNegPingTime1, qIMsg_Neg_Epm01_End, $"{qIMsg_Neg_Epm01.msgType} End negotiation at {StaticHelpers.FormatTime(qIMsg_Neg_Epm01_End.dStartTime)}.");
                                            testobj.AddTest(ResVerifyNegPingTime1, true);

                                            // Equal counts pass, so 3 and 3 pass while 3 and 4
                                            // fail. This is the only check in the file that
                                            // records FAIL rather than INCOMPLETE.
                                            ResVerifyNeg_SRQCount.UpdateTestResult(EndNegotaition == EndNegotaition_end ? TestResult.PASS : TestResult.FAIL);
                                            ResVerifyNeg_SRQCount.UpdateTestDesc(ResVerifyNeg_SRQCount.TestResult == TestResult.PASS ? "SRQ Count 1 matches with SRQ Count 2" : "SRQ Count 1 not matches with SRQ Count 2");
                                            // Mapped to the first SRQ/en packet's index, spanning
                                            // from the first SRQ/en start time to the second's.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyNeg_SRQCount, qIMsg_Neg_Epm01.GlobalPktIndex, qIMsg_Neg_Epm01.dStartTime, qIMsg_Neg_Epm01_End.dStartTime, $"");
                                            testobj.AddTest(ResVerifyNeg_SRQCount, true);
                                        }
                                        else
                                        {
                                            ResVerifyNegPingTime1.UpdateTestResult(TestResult.INCOMPLETE);
                                            ResVerifyNegPingTime1.UpdateTestDesc($"End negotiation count was not found in negotiation phase. Verify setup and rerun.");
                                            testobj.AddTest(ResVerifyNegPingTime1, true);
                                        }
                                    }
                                    else
                                    {
                                        ResVerifyNegPingTime1.UpdateTestResult(TestResult.INCOMPLETE);
                                        ResVerifyNegPingTime1.UpdateTestDesc($"SRQ/en packet was not found in 2nd sequence of negotiation phase. Verify setup and rerun.");
                                        testobj.AddTest(ResVerifyNegPingTime1, true);
                                    }
                                }
                                else
                                {
                                    ResVerifyNegPingTime1.UpdateTestResult(TestResult.INCOMPLETE);
                                    ResVerifyNegPingTime1.UpdateTestDesc($"128kHZ Negotiation phase was not found after first EPT packet, verify setup and rerun");
                                    testobj.AddTest(ResVerifyNegPingTime1, true);
                                }
                            }
                            else
                            {
                                ResVerifyNegPingTime1.UpdateTestResult(TestResult.INCOMPLETE);
                                ResVerifyNegPingTime1.UpdateTestDesc($"Expected SRQ Count2 sequence was not found. After removing the coil popup, double-check that the coil is properly removed.");
                                testobj.AddTest(ResVerifyNegPingTime1, true);
                            }
                        }
                        else
                        {
                            ResVerifyNegPingTime1.UpdateTestResult(TestResult.INCOMPLETE);
                            ResVerifyNegPingTime1.UpdateTestDesc($"Expected 2 sequence was not found. After removing the coil popup, double-check that the coil is properly removed.");
                            testobj.AddTest(ResVerifyNegPingTime1, true);
                        }
                    }
                    else
                    {
                        ResVerifyNegPingTime1.UpdateTestResult(TestResult.INCOMPLETE);
                        ResVerifyNegPingTime1.UpdateTestDesc($"Detach was not found after 128kHz Negotiation phase, verify setup and rerun");
                        testobj.AddTest(ResVerifyNegPingTime1, true);
                    }
                }
                else
                {
                    ResVerifyCommunication.UpdateTestResult(TestResult.INCOMPLETE);
                    ResVerifyCommunication.UpdateTestDesc($"PTx failed to enter Negotiation Phase, verify setup and rerun");
                    testobj.AddTest(ResVerifyCommunication, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Sub-results added before the exception stay on
                // testobj, and later ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return Status;
        }
    }
}
