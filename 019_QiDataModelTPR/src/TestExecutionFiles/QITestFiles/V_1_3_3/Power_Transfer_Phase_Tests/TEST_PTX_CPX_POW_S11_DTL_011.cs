/*
 * Runs one power transfer test in two stages. ExecuteTestcase has the tester send an ADT/2e packet
 * during power transfer and stores the captured messages in qIvalidationhelpers; ValidateTest
 * later grades the first stored capture. Grading checks, in order, for a power transfer phase
 * holding ADT/2e, for the packet itself, and then for four occurrences of the RP, CE, ADT/2e
 * sequence and the BSUT reply to each ADT/2e. Each check becomes a numbered child row on the
 * test's result object. ExecuteTestcase must run before ValidateTest, since the shared helper list
 * is the only link between them.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Overrides the execute, validate and sub-validate hooks of TCExecutionAbstract for the ADT/2e
    /// case.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_011 : TCExecutionAbstract
{
    /// <summary>
    /// Holds the bytes returned by UpdatePayload; it is overwritten on each run and only read to
    /// build the ADT payload.
    /// </summary>
    List<byte> payload = new List<byte>();
    public override bool ExecuteTestcase()
    {
        bool retVal = false;
        // Start_Service runs before the selection check and Stop_Service after it, so the service
        // is started and stopped even when the test is not selected.
        ObjComm.Start_Service(testCase.TestId);
        if (testCase.TestResultObject.m_IsSelected)
        {
            // The sent payload is 38 followed by the bytes UpdatePayload(38) returns; for example,
            // if it returns {1, 2}, ADTpayload becomes {38, 1, 2}.
            payload = ObjComm.objhelper.UpdatePayload(38);
            List<byte> ADTpayload = new List<byte>(){38};
            ADTpayload.AddRange(payload);

            CoilType coilTypeA11 = QiCoils.LoadcellCoilTest;
            ObjComm.StartTestCase_V_1_3(3, coilTypeA11, SectionID.S11_test_mode_control, true, true, ADTpayload, false, -1, true, 0, false, false, -1);
            // The coil steps follow StartTestCase_V_1_3: the BSUT coil is first moved away from
            // the proximity board, then the test coil is placed at 9 mm.
            ObjComm.Pol_UserInteractions(TestAction.Move_coil_Away_from_proxbrd, QiCoils.BsutCoil);
            ObjComm.Pol_UserInteractions(TestAction.Move_test_coil_to_9mm_Proximity_bd, coilTypeA11);

            // Waits using the status list from AddStatusMsgs and the two-minute timing parameter,
            // then stores the messages from Getupdatedmsgs with the coil type; without this stored
            // entry ValidateTest reports NA.
            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, coilTypeA11));
        }
        ObjComm.Stop_Service(testCase.TestId);
        return retVal;
    }

    public override bool ValidateTest()
    {
        bool retVal = false;
        // Only the first stored helper is graded; if none exists (test not selected or nothing
        // stored) the whole test is NA with a re-run hint.
        if (qIvalidationhelpers.Count > 0)
        {
            retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // Re-applies the result that ValidateSubTest left on the parent result object.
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
            // The numbers 1 to 4 are passed to each child row; rows 3 and 4 are rebuilt inside the
            // loop, so these first instances of them are never added.
            QITestResult qITest_Phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
            QITestResult qITest_ADT2e = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ADT/2e Packet", 2);
            QITestResult qITest_Sequence = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Inserted Packet sequence", 3);
            QITestResult qITest_ResponseADT2e = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of ADT/2e Packet", 4);
            // This lookup only decides whether a power transfer phase with ADT/2e exists; PTX is
            // then replaced by what GetMaxPhaseMsgs returns for the same phase and type, and every
            // later search reads that object.
            var PTX = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_2_Even);
            if (PTX is not null)
            {
                PTX = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_2_Even);
                qITest_Phase.UpdateTestResult(TestResult.PASS);
                qITest.AddTest(qITest_Phase);
                var ADT2e = ObjComm.objhelper.GetExpectedPacketfromPhase(PTX, MsgType.Auxiliary_Data_Transport_2_Even);
                if (ADT2e is not null)
                {
                    qITest_ADT2e.UpdateTestResult(TestResult.PASS);
                    qITest_ADT2e.UpdateTestDesc($"Tester sent ADT/2e packet at {ADT2e.dStartTime.FormatTime(Units.SECONDS)}");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_ADT2e, ADT2e.GlobalPktIndex, ADT2e.dStartTime, ADT2e.dStopTime);
                    qITest.AddTest(qITest_ADT2e);
                    List<MsgType> msgtypes = new List<MsgType>()
                    { MsgType._16_bit_Received_Power, MsgType.Control_Error, MsgType.Auxiliary_Data_Transport_2_Even };
                    List<MsgType> subResult;
                    // Runs four passes, i from 0 to 3, passing i to GetQImsgSequencefromList and
                    // labelling the rows with i + 1 as an ordinal; each pass adds a sequence row
                    // and a response row, so a full run adds ten rows.
                    for (int i = 0; i < 4; i++)
                    {
                        var src = ObjComm.objhelper.GetQImsgSequencefromList(PTX.qIMsgs, msgtypes, out subResult, i, true);
                        qITest_Sequence = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify  {(i + 1).nthDescription()} Inserted Packet sequence", 3);
                        qITest_ResponseADT2e = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of {(i + 1).nthDescription()} ADT/2e Packet", 4);
                        // Needs exactly three matched messages; a null src compares unequal here
                        // and goes to the else branch, which marks both rows NA.
                        if (src?.Count == msgtypes.Count)
                        {
                            if (src[0].msgType == MsgType._16_bit_Received_Power)
                            {
                                // Requested power is decoded from the RP packet; only 0 passes,
                                // and any other value makes the row NA with that value in its
                                // text. If src[0] is not RP this block is skipped and the row
                                // keeps its initial result.
                                var dio = ObjComm.objhelper.GetQIdecodedElement(src[0].iMsgElements, MsgDecodedEnum.Req_Power_mW);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Sequence, src[0].GlobalPktIndex, src[0].dStartTime, src[0].dStopTime);
                                if (dio.ParamValue == 0)
                                    { qITest_Sequence.UpdateTestResult(TestResult.PASS); qITest_Sequence.UpdateTestDesc($"Tester sent RP/0 in the sequence, at {src.First().dStartTime.FormatTime(Units.SECONDS)}"); }
                                else
                                    { qITest_Sequence.UpdateTestResult(TestResult.NA); qITest_Sequence.UpdateTestDesc($"Tester sent RP/{dio.DecodedVal} in the sequence, at {src.First().dStartTime.FormatTime(Units.SECONDS)}"); }
                            }

                            // This check runs after the RP check; a pass does not replace the
                            // not-applicable result of an RP value other than 0.
                            if (subResult.Count > 1)
                                { qITest_Sequence.UpdateTestResult(TestResult.NA); qITest_Sequence.UpdateTestDesc($"Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2e"); }
                            else if (qITest_Sequence.TestResult != TestResult.NA)
                            {
                                // A pass here replaces the RP/0 text with the whole-sequence text
                                // and maps index and timing from the first packet of the sequence
                                // again.
                                qITest_Sequence.UpdateTestResult(TestResult.PASS);
                                qITest_Sequence.UpdateTestDesc($"Tester sent the sequence of packets i.e, RP/0 CE ADT/2e at {src.First().dStartTime.FormatTime(Units.SECONDS)}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Sequence, src.First().GlobalPktIndex, src.First().dStartTime, src.First().dStopTime);
                            }

                            // Uses the ADT/2e inside this sequence; GetQImessageResponse then
                            // searches the whole PTX message list for its reply.
                            var exADT2e = src.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_2_Even);
                            if (exADT2e is not null)
                            {
                                var sol = ObjComm.objhelper.GetQImessageResponse(PTX.qIMsgs, exADT2e);
                                if (sol is not null)
                                {
                                    // ADT_2p or ADT_2ch pass and ADD_2oa or ADT_2chw give
                                    // NOT_EXECUTED; any other reply type leaves the result as it
                                    // was but still gets the text and timing below.
                                    if (sol.msgType == MsgType.ADT_2p || sol.msgType == MsgType.ADT_2ch)
                                        qITest_ResponseADT2e.UpdateTestResult(TestResult.PASS);
                                    else if (sol.msgType == MsgType.ADD_2oa || sol.msgType == MsgType.ADT_2chw)
                                        qITest_ResponseADT2e.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    qITest_ResponseADT2e.UpdateTestDesc($"BSUT generated {sol.msgType} response for ADT/2e packet at{sol.dStartTime.FormatTime(Units.SECONDS)}");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_ResponseADT2e, sol.GlobalPktIndex, sol.dStartTime, sol.dStopTime);
                                }
                                else
                                { qITest_ResponseADT2e.UpdateTestResult(TestResult.NA); qITest_ResponseADT2e.UpdateTestDesc($"No Response is observed for ADT/2e packet at {exADT2e.dStartTime.FormatTime(Units.SECONDS)}"); }
                            }
                        }
                        else
                        {
                            // The response row gets NA here but no description.
                            qITest_Sequence.UpdateTestResult(TestResult.NA);
                            qITest_Sequence.UpdateTestDesc($"Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2e for {(i + 1).nthDescription()} time.");
                            qITest_ResponseADT2e.UpdateTestResult(TestResult.NA);


                        }
                       
                        // Both rows are added on every pass, whichever branch ran.
                        qITest.AddTest(qITest_Sequence);
                        qITest.AddTest(qITest_ResponseADT2e);
                    }
                }
                else
                {
                    // Without the packet, no sequence or response rows are added; only the packet
                    // row is added, as NA.
                    qITest_ADT2e.UpdateTestResult(TestResult.NA);
                    qITest_ADT2e.UpdateTestDesc("Tester unable to send ADT/2e data packet.");
                    qITest.AddTest(qITest_ADT2e);
                }
            }
            else
            {
                // A missing phase adds only row 1, marked NA.
                qITest_Phase.UpdateTestResult(TestResult.NA);
                qITest_Phase.UpdateTestDesc("Tester unable to send ADT/2e data packet.");
                qITest.AddTest(qITest_Phase);
            }
        }
        catch (Exception ex)
        {
            // Any exception ends grading; rows already added stay on qITest, and the error is
            // written to the debug log with the test id.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId}" + "--> ValidateTest()" + ex);
        }
        return retVal;
    }

    /// <summary>
    /// Builds the status list that waitforvalidMsgs is given: a CE element, then an ADT/2e element,
    /// each with text for when its message has and has not been received; they are built with 1 and
    /// 2 as their third argument, and the StatusMessage with 2.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
        List<StatusMessageElement> _StatusMessageElements = new List<StatusMessageElement>();
        var t1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Sys_Role_srcString);
        
        t1.strReceivedExpData = @"Tester establishes Communication with BSUT.";
        t1.strNotreceivedExpData = @"Tester yet to establish Communication with BSUT, please adjust the coil!";
        _StatusMessageElements.Add(t1);
        var p1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_2_Even, false, 2, MsgDecodedEnum.Sys_Role_srcString);
        
        p1.strReceivedExpData = @"Tester sent ADT/2e data packet.";
        p1.strNotreceivedExpData = @"Tester yet to send ADT/2e, please adjust the coil!";
        _StatusMessageElements.Add(p1);

        return new StatusMessage(_StatusMessageElements, 2);


    }
}
}
