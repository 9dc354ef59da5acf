/*
 * Runs one power transfer test that differs from its ADT/2e counterpart only in using ADT/2o and a
 * leading payload byte of 39. ExecuteTestcase drives the tester, captures the messages and stores
 * them in qIvalidationhelpers. ValidateTest then grades the first stored capture through
 * ValidateSubTest. That method checks for a power transfer phase with ADT/2o, for the packet, for
 * four RP, CE, ADT/2o sequences, and for the BSUT reply to each one, adding a numbered child row
 * per check. The stored helper list is the only state passed between the two stages, so execution
 * has to come first.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Overrides the execute, validate and sub-validate hooks of TCExecutionAbstract for the ADT/2o
    /// case.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_012 : TCExecutionAbstract
{
    /// <summary>
    /// Overwritten on every run with the UpdatePayload bytes; it is read only to build ADTpayload.
    /// </summary>
    List<byte> payload = new List<byte>();
    public override bool ExecuteTestcase()
    {
        bool retVal = false;
        // The service is started and stopped around the selection check, so an unselected test
        // still starts and stops it.
        ObjComm.Start_Service(testCase.TestId);
        if (testCase.TestResultObject.m_IsSelected)
        {
            // The payload is 39 followed by the bytes from UpdatePayload(39); for example, {5}
            // from UpdatePayload gives {39, 5}.
            payload = ObjComm.objhelper.UpdatePayload(39);
            List<byte> ADTpayload = new List<byte>(){39};
            ADTpayload.AddRange(payload);

            CoilType coilTypeA11 = QiCoils.LoadcellCoilTest;
            ObjComm.StartTestCase_V_1_3(3, coilTypeA11, SectionID.S11_test_mode_control, true, true, ADTpayload, false, -1, true,0,false,false,-1);
            // After StartTestCase_V_1_3, the BSUT coil is moved away from the proximity board
            // before the test coil is placed at 9 mm.
            ObjComm.Pol_UserInteractions(TestAction.Move_coil_Away_from_proxbrd, QiCoils.BsutCoil);
            ObjComm.Pol_UserInteractions(TestAction.Move_test_coil_to_9mm_Proximity_bd, coilTypeA11);

            // Waits using the AddStatusMsgs list and the two-minute timing parameter; the captured
            // messages are then stored with the coil type for ValidateTest.
            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, coilTypeA11));
        }
        ObjComm.Stop_Service(testCase.TestId);
        return retVal;
    }

    public override bool ValidateTest()
    {
        bool retVal = false;
        // Only index 0 is graded; an empty list makes the whole test NA with a re-run hint.
        if (qIvalidationhelpers.Count > 0)
        {
            retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // Re-applies whatever result ValidateSubTest left on the parent object.
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
        }
        else
        {
            testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
        }
        return retVal;
    }

    public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
        bool retVal = false;
        try
        {
            // Rows are numbered 1 to 4; the loop replaces rows 3 and 4, so these first instances
            // of them are never added.
            QITestResult qITest_Phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
            QITestResult qITest_ADT2e = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ADT/2o Packet", 2);
            QITestResult qITest_Sequence = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Inserted Packet sequence", 3);
            QITestResult qITest_ResponseADT2e = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of ADT/2o Packet", 4);
            // A phase containing ADT/2o must exist; PTX is then swapped for what GetMaxPhaseMsgs
            // returns for the same phase and type, and all later searches read that object.
            var PTX = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_2_Odd);
            if (PTX is not null)
            {
                PTX = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_2_Odd);
                qITest_Phase.UpdateTestResult(TestResult.PASS);
                qITest.AddTest(qITest_Phase);
                var ADT2e = ObjComm.objhelper.GetExpectedPacketfromPhase(PTX, MsgType.Auxiliary_Data_Transport_2_Odd);
                if (ADT2e is not null)
                {
                    qITest_ADT2e.UpdateTestResult(TestResult.PASS);
                    qITest_ADT2e.UpdateTestDesc($"Tester sent ADT/2o packet at {ADT2e.dStartTime.FormatTime(Units.SECONDS)}");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_ADT2e, ADT2e.GlobalPktIndex, ADT2e.dStartTime, ADT2e.dStopTime);
                    qITest.AddTest(qITest_ADT2e);
                    List<MsgType> msgtypes = new List<MsgType>()
                    { MsgType._16_bit_Received_Power, MsgType.Control_Error, MsgType.Auxiliary_Data_Transport_2_Odd };
                    List<MsgType> subResult;
                    // Four passes, i from 0 to 3; i goes to GetQImsgSequencefromList and i + 1
                    // names the rows. Each pass adds a sequence row and a response row, ten rows
                    // in a full run.
                    for (int i = 0; i < 4; i++)
                    {
                        var src = ObjComm.objhelper.GetQImsgSequencefromList(PTX.qIMsgs, msgtypes, out subResult, i, true);
                        qITest_Sequence = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {(i + 1).nthDescription()} Inserted Packet sequence", 3);
                        qITest_ResponseADT2e = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of {(i + 1).nthDescription()} ADT/2o Packet", 4);

                        // Exactly three matched messages are required; a null src fails this test
                        // and both rows become NA in the else branch.
                        if (src?.Count == msgtypes.Count)
                        {
                            if (src[0].msgType == MsgType._16_bit_Received_Power)
                            {
                                // Only a decoded requested power of 0 passes; other values give NA
                                // and put the value in the text. If src[0] is not RP, this block
                                // is skipped and the row keeps its initial result.
                                var dio = ObjComm.objhelper.GetQIdecodedElement(src[0].iMsgElements, MsgDecodedEnum.Req_Power_mW);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Sequence, src[0].GlobalPktIndex, src[0].dStartTime, src[0].dStopTime);
                                if (dio.ParamValue == 0)
                                    { qITest_Sequence.UpdateTestResult(TestResult.PASS); qITest_Sequence.UpdateTestDesc($"Tester sent RP/0 in the sequence, at {src.First().dStartTime.FormatTime(Units.SECONDS)}"); }
                                else
                                    { qITest_Sequence.UpdateTestResult(TestResult.NA); qITest_Sequence.UpdateTestDesc($"Tester sent RP/{dio.DecodedVal} in the sequence, at {src.First().dStartTime.FormatTime(Units.SECONDS)}"); }
                            }

                            // Runs after the RP check; a pass does not replace the
                            // not-applicable result of an RP value other than 0.
                            if (subResult.Count > 1)
                                { qITest_Sequence.UpdateTestResult(TestResult.NA); qITest_Sequence.UpdateTestDesc($"Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2o"); }
                            else if (qITest_Sequence.TestResult != TestResult.NA)
                            {
                                // This pass replaces the RP/0 text with the sequence text and maps
                                // timing from the first packet again.
                                qITest_Sequence.UpdateTestResult(TestResult.PASS);
                                qITest_Sequence.UpdateTestDesc($"Tester sent the sequence of packets i.e, RP/0 CE ADT/2o at {src.First().dStartTime.FormatTime(Units.SECONDS)}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Sequence, src.First().GlobalPktIndex, src.First().dStartTime, src.First().dStopTime);
                            }

                            // Uses the ADT/2o inside this sequence; its reply is searched for in
                            // the whole PTX message list.
                            var exADT2e = src.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_2_Odd);
                            if( exADT2e is not null)
                            {
                            var sol = ObjComm.objhelper.GetQImessageResponse(PTX.qIMsgs, exADT2e);
                                if (sol is not null)
                                {
                                    // ADT_2p or ADT_2ch pass and ADD_2oa or ADT_2chw give
                                    // NOT_EXECUTED; other reply types keep the current result but
                                    // still get text and timing.
                                    if (sol.msgType == MsgType.ADT_2p || sol.msgType == MsgType.ADT_2ch)
                                        qITest_ResponseADT2e.UpdateTestResult(TestResult.PASS);
                                    else if (sol.msgType == MsgType.ADD_2oa || sol.msgType == MsgType.ADT_2chw)
                                        qITest_ResponseADT2e.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    qITest_ResponseADT2e.UpdateTestDesc($"BSUT generated {sol.msgType} response for ADT/2o packet at{sol.dStartTime.FormatTime(Units.SECONDS)}");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_ResponseADT2e, sol.GlobalPktIndex, sol.dStartTime, sol.dStopTime);
                                }
                                else
                                { qITest_ResponseADT2e.UpdateTestResult(TestResult.NA); qITest_ResponseADT2e.UpdateTestDesc($"No Response is observed for ADT/2o packet at {exADT2e.dStartTime.FormatTime(Units.SECONDS)}"); }
                            }
                        }
                        else
                        {
                            // The response row is marked NA but given no description.
                            qITest_Sequence.UpdateTestResult(TestResult.NA);
                            qITest_Sequence.UpdateTestDesc($"Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2o for {(i + 1).nthDescription()} time.");
                            qITest_ResponseADT2e.UpdateTestResult(TestResult.NA);


                        }
                        // Both rows are added on every pass, whichever branch ran.
                        qITest.AddTest(qITest_Sequence);
                        qITest.AddTest(qITest_ResponseADT2e);
                    }
                }
                else
                {
                    // With no ADT/2o packet, only this packet row is added, as NA, and the loop
                    // does not run.
                    qITest_ADT2e.UpdateTestResult(TestResult.NA);
                    qITest_ADT2e.UpdateTestDesc("Tester unable to send ADT/2o data packet.");
                    qITest.AddTest(qITest_ADT2e);
                }
            }
            else
            {
                // With no matching phase, only row 1 is added, as NA.
                qITest_Phase.UpdateTestResult(TestResult.NA);
                qITest_Phase.UpdateTestDesc("Tester unable to send ADT/2o data packet.");
                qITest.AddTest(qITest_Phase);
            }
        }
        catch (Exception ex)
        {
            // An exception stops grading; rows added so far remain, and the error is logged with
            // the test id.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId}" + "--> ValidateTest()" + ex);
        }
        return retVal;
    }

    /// <summary>
    /// Builds the status list that waitforvalidMsgs is given: a CE element, then an ADT/2o element,
    /// each with received and not-received texts; they are built with 1 and 2 as their third
    /// argument, and the StatusMessage with 2.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
        List<StatusMessageElement> _StatusMessageElements = new List<StatusMessageElement>();
        var t1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Sys_Role_srcString);
        t1.strReceivedExpData = @"Tester establishes Communication with BSUT.";
        t1.strNotreceivedExpData = @"Tester yet to establish Communication with BSUT, please adjust the coil!";
        _StatusMessageElements.Add(t1);
        var p1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_2_Odd, false, 2, MsgDecodedEnum.Sys_Role_srcString);
        p1.strReceivedExpData = @"Tester sent ADT/2o data packet.";
        p1.strNotreceivedExpData = @"Tester yet to send ADT/2o, please adjust the coil!";
        _StatusMessageElements.Add(p1);
        return new StatusMessage(_StatusMessageElements, 2);
    }
}

}
