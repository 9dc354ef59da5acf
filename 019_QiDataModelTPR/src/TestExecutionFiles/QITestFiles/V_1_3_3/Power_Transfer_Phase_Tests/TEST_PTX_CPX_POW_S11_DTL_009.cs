/*
 * Runs one test case for an ADT/1e authentication data packet in the power transfer phase, then
 * grades the captured messages. ExecuteTestcase starts the service and builds the packet data from
 * UpdatePayload(22). It runs the operator coil steps and waits for the messages listed by
 * AddStatusMsgs. It then stores the capture as one QIvalidationhelper. ValidateTest hands that
 * helper to ValidateSubTest, which adds graded rows to the test result: phase, packet, and for
 * each of four occurrences one row for the RP/CE/ADT sequence and one for the response.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case whose Execute, Validate and status-message steps all target the ADT/1e packet
    /// type.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_009 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the bytes returned by UpdatePayload; each run of ExecuteTestcase overwrites it.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            // Stop_Service at the end of this method runs whether or not the case is selected, so
            // this start is always paired with a stop.
            ObjComm.Start_Service(base.testCase.TestId, null, false, 223);
            if (base.testCase.TestResultObject.m_IsSelected)
            {
                // The same value passed to UpdatePayload is also put first in Values, ahead of the
                // returned payload bytes; StartTestCase_V_1_3 receives that combined list for the
                // ADT authentication section.
                payload = ObjComm.objhelper.UpdatePayload(22);
                List<byte> Values = new List<byte> { 22 };
                Values.AddRange(payload);
                CoilType coilName1 = CoilType.LoadedCoil;
                ObjComm.StartTestCase_V_1_3(3, coilName1, SectionID._3_ADT__Authentication_Msg, true, true, Values, false, -1, true, 0, false, false);
                // The unloaded coil is brought into proximity before the load is inserted on the
                // loaded coil.
                ObjComm.Pol_UserInteractions(TestAction.BringCoilInProximity, CoilType.UnLoadedCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.InsertLoadForBsut, coilName1, true, true, false);
                // Waits, bounded by the two-minute timing parameter, for the message types that
                // AddStatusMsgs lists.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only reached for a selected case; ValidateTest reads element 0 of this list and
                // grades the case UI when the list is empty.
                base.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, coilName1));
            }
            ObjComm.Stop_Service(base.testCase.TestId);
            return flag;
        }
        public override bool ValidateTest()
        {
            bool flag = false;
            if (base.qIvalidationhelpers.Count > 0)
            {
                // The case's own result object is passed in, so the sub-rows are added directly to
                // it.
                flag = ValidateSubTest(base.testCase.TestResultObject, base.qIvalidationhelpers[0]);
                // Re-applies the result value the object already holds once the sub-rows have been
                // added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                base.testCase.TestResultObject.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                base.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return flag;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                QITestResult Test1_Phase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult Test2_Packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/1e Packet", 2);
                QITestResult Test3_sequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult Test4_response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/1e Packet", 4);

                // Looks for a power transfer phase that carries an ADT/1e message decoded as EPP.
                // If none is found, only Test1 is added, graded UI.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.GROUP_ADT_1e, -1, MsgDecodedEnum.EPP_MSG);

                if (qIPhase != null)
                {
                    // Every later lookup in this method uses the phase returned here, not the one
                    // found above.
                    qIPhase= ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.GROUP_ADT_1e);   /*** Filtering the msgs from multiple PTP ***/
                    Test1_Phase.UpdateTestResult(TestResult.QCOMP_TPASS1);
                    qITest.AddTest(Test1_Phase);

                    QIMsg qIMsg_Exp_1e = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.GROUP_ADT_1e);
                    if (qIMsg_Exp_1e != null)
                    {
                        Test2_Packet.UpdateTestResult(TestResult.QCOMP_TPASS1);
                        Test2_Packet.UpdateTestDesc("Tester sent ADT/1e packet at " + StaticHelpers.FormatTime(qIMsg_Exp_1e.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test2_Packet, qIMsg_Exp_1e.GlobalPktIndex, qIMsg_Exp_1e.dStartTime, qIMsg_Exp_1e.dStopTime);
                        qITest.AddTest(Test2_Packet);

                        // This order is the sequence each occurrence must match; its count of 3 is
                        // compared with the returned list below.
                        List<MsgType> expMsgs_toBeInserted = new List<MsgType> { MsgType.PT_RP, MsgType.GROUP_CE_01, MsgType.GROUP_ADT_1e };
                        List<MsgType> receivedmsgs = null;

                        // Always runs four times. i is passed as the occurrence index, and each
                        // pass adds two rows, so a capture that has the packet gives 2 + 4×2 = 10
                        // rows.
                        for (int i = 0; i < 4; i++)  /******* To get to ADT/1e packet sequence for a maximum of 4 times *******/
                        {
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIPhase.qIMsgs, expMsgs_toBeInserted, out receivedmsgs, i, true);

                            // Fresh rows for each pass, labelled by the ordinal of i+1; for
                            // example i=0 labels them as the first sequence.
                            Test3_sequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + (i + 1).nthDescription() + " Inserted Packet sequence", 3);
                            Test4_response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + (i + 1).nthDescription() + " ADT/1e Packet", 4);

                            // With ?. a null list gives a null count, which is not equal to 3, so
                            // a null list falls to the else branch as a failed sequence.
                            if (qIMsgs?.Count == expMsgs_toBeInserted.Count)
                            {
                                // The RP value is graded only when the first matched message is
                                // PT_RP. Test3 is also timed to that message here.
                                if (qIMsgs[0].msgType == MsgType.PT_RP)
                                {
                                    QIMsgElement qIMsg_RP = ObjComm.objhelper.GetQIdecodedElement(qIMsgs[0].iMsgElements, MsgDecodedEnum.RPP_MSG);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test3_sequence, qIMsgs[0].GlobalPktIndex, qIMsgs[0].dStartTime, qIMsgs[0].dStopTime);
                                    // The RP grade set here is overwritten by the receivedmsgs
                                    // check below only when the run is broken or RP was 0.
                                    if (qIMsg_RP.ParamValue == 0)
                                    {
                                        // RP ParamValue 0 passes. Any other value, for example 2,
                                        // grades UI with the decoded value in the description.
                                        Test3_sequence.UpdateTestResult(TestResult.QCOMP_TPASS1);
                                        Test3_sequence.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime));
                                    }
                                    else
                                    {
                                        Test3_sequence.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                                        Test3_sequence.UpdateTestDesc("Tester sent RP/" + qIMsg_RP.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime));
                                    }
                                }
                                // More than one entry in receivedmsgs is treated as a broken
                                // sequence and grades UI whatever the RP grade was. Otherwise the
                                // row passes unless RP already graded it UI.
                                if (receivedmsgs.Count > 1)
                                {
                                    Test3_sequence.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                                    Test3_sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1e");
                                }
                                else if (Test3_sequence.TestResult != TestResult.QC_TSTATUS_UI)
                                {
                                    // Also reached when the first message is not PT_RP, since
                                    // Test3 then still holds its constructed result.
                                    Test3_sequence.UpdateTestResult(TestResult.QCOMP_TPASS1);
                                    Test3_sequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/1e at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime));
                                }

                                // The response is searched in the whole phase message list,
                                // starting from the ADT/1e found in this sequence. If none is
                                // found in the sequence, Test4 keeps its constructed result.
                                QIMsg _adt1e = qIMsgs.Find(x => x.msgType == MsgType.GROUP_ADT_1e);
                                if (_adt1e != null)
                                {
                                    QIMsg qIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, _adt1e);
                                    if (qIMsgResponse != null)
                                    {
                                        // PACK or FOD_01 passes and FOD_05 or FOD_04 fails. Any
                                        // other response type keeps Test4's constructed result but
                                        // still gets the description and timing.
                                        if (qIMsgResponse.msgType == MsgType.GROUP_PACK || qIMsgResponse.msgType == MsgType.GROUP_FOD_01)
                                            Test4_response.UpdateTestResult(TestResult.QCOMP_TPASS1);
                                        else if (qIMsgResponse.msgType == MsgType.GROUP_FOD_05 || qIMsgResponse.msgType == MsgType.GROUP_FOD_04)
                                            Test4_response.UpdateTestResult(TestResult.FAIL);
                                        Test4_response.UpdateTestDesc("BSUT generated " + qIMsgResponse.msgType.ToString() + " response for ADT/1e packet at" + StaticHelpers.FormatTime(qIMsgs.Last().dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test4_response, qIMsgResponse.GlobalPktIndex, qIMsgResponse.dStartTime, qIMsgResponse.dStopTime);
                                    }
                                    else
                                    {
                                        // No response found for the packet grades Test4 UI.
                                        Test4_response.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                                        Test4_response.UpdateTestDesc("No Response is observed for ADT/1e packet at " + StaticHelpers.FormatTime(_adt1e.dStartTime));
                                    }
                                }
                            }
                            else
                            {
                                // A sequence that was not fully matched grades both rows UI; Test4
                                // gets no description.
                                Test3_sequence.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                                Test3_sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1e for " + (i + 1).nthDescription() + " time.");
                                Test4_response.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                            }
                            // Both rows are added on every pass, including passes where the
                            // sequence was not matched.
                            qITest.AddTest(Test3_sequence);
                            qITest.AddTest(Test4_response);
                        }
                    }
                    else
                    {
                        // Without the ADT/1e packet, no sequence or response rows are added.
                        Test2_Packet.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                        Test2_Packet.UpdateTestDesc("Tester unable to send ADT/1e data packet.");
                        qITest.AddTest(Test2_Packet);
                    }
                }
                else
                {
                    Test1_Phase.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                    Test1_Phase.UpdateTestDesc("Tester unable to send ADT/1e data packet.");
                    qITest.AddTest(Test1_Phase);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID; rows already added to qITest stay, and
                // the method returns the flag as it stands.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return flag;
        }

        /// <summary>
        /// Builds the list of message types that ExecuteTestcase waits for: the allowed-power-level
        /// response first, then the ADT/1e packet. Each type carries one text for when it has been
        /// received and one for when it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement comm = new StatusMessageElement(MsgType.RES_AllowedPowerLevel_1p2To6p5W, false, 1, MsgDecodedEnum.EPP_MSG);
            comm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            comm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(comm);

            StatusMessageElement _adtEnce = new StatusMessageElement(MsgType.GROUP_ADT_1e, false, 2, MsgDecodedEnum.EPP_MSG);
            _adtEnce.strReceivedExpData = "Tester sent ADT/1e data packet.";
            _adtEnce.strNotreceivedExpData = "Tester yet to send ADT/1e, please adjust the coil!";
            statusMessageElements.Add(_adtEnce);

            // The list and the value 2 are passed to the StatusMessage constructor together.
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
