/*
 * Runs the frequency-shift-keying timing test as two separate passes. ExecuteTestcase drives the
 * tester through the session, collects the decoded messages into qIvalidationhelpers and records
 * in outloaction where the captured signal lives: a DMA3 log, a manually copied waveform or a file
 * saved from the scope. ValidateTest must run after it: it locates the negotiation packets in that
 * message list, checks the SRQ/fsk exchange and, when it was answered with Renegotiate, measures
 * the cycle-length difference and two standard deviations against fixed limits. AddStatusMsgs
 * supplies the status prompts shown while ExecuteTestcase waits for messages.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Both overrides return false in every path, so the outcome is carried only by
    /// testCase.TestResultObject and the measurement list.
    /// </summary>
    public class MP_TX_COM_MOD_TC4c_frequency_modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the captured signal, written by ExecuteTestcase and read by ValidateTest; it
        /// stays empty if execution never reached the capture step, and File.Exists then sends
        /// validation to the missing-log-files result.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Used as the base file name of the waveform, both for the manual-copy prompt and for the
        /// scope's SaveSignal call, so the prompted name and the name validation looks for always
        /// match.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.Frequency_Shift_Keying_Timing_Characteristics);
        /// <summary>
        /// Performs only the acquisition; no pass or fail is decided here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isExtTestinitiated = false;
            // Unselected test cases do nothing and return false.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Offline and online runs rely on the packet trigger alone; any other mode drives
                // a connected scope directly in the else branch below.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.offline || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.online)
                {
                    // The tester starts on the OPA coil; the same cType is later passed to the
                    // validation helper.
                    CoilType cType = CoilType.OPA;
                    // Activate the BSUT Coil
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(cType, true, true);
                    // Start the service and register the start time
                    ObjComm.Start_Service(testCase.TestId, null, false, 223);
                    // Set scope to trigger on control message
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.ControlMsg, false, GeneralRequest._FSK_Request, SpecificRequest._Service_FSK_TimingCharacterstics, 0, 0x00);
                    List<byte> dataArray = new List<byte>();
                    // The decoded test-case bytes are extended with two fixed bytes, and the
                    // resulting list is the payload handed to StartTestCase_V_1_3.
                    dataArray = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Timing_Characteristics);
                    dataArray.Add(0x03);
                    dataArray.Add(0x1F);
                    // Initiate the TC4c testcase
                    ObjComm.StartTestCase_V_1_3(1, cType, SectionID.Specification_2_0, true, true, dataArray);
                    // Change the CoilType to send response on PICC Coil
                    ObjComm.Pol_UserInteractions(TestAction.CoilObjectRestyle, CoilType.PICC, true, true, false);

                    // Update user input to stop the Communication
                    ObjComm.Pol_UserInteractions(TestAction.waitForValidMessage, cType, true, false, false);
                    // Blocks until the expected messages arrive or the five-minute delay expires,
                    // showing the prompts from AddStatusMsgs meanwhile.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Only index 0 of qIvalidationhelpers is read by ValidateTest, so this must be
                    // the first entry added for the test case.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), cType));
                    // In online mode the signal comes from the DMA3 log named after the current
                    // DMA3 file, so no user step is needed.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.online)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        // Offline mode has no automated transfer: the user must copy the waveform
                        // into DirSignalPath under the short test ID before clicking OK, otherwise
                        // validation finds no file.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    //Stop Scope trigger
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.AllMsg, false, GeneralRequest._FSK_Request, SpecificRequest._Service_FSK_TimingCharacterstics, 0, 0x00);
                    // Stop the service and register the stop time
                    ObjComm.Stop_Service(testCase.TestId, null, false);
                }
                else
                {
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType cType = CoilType.OPA;
                        // Activate the BSUT Coil
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(cType, true, true);
                        // Start the service and register the start time
                        ObjComm.Start_Service(testCase.TestId, null, false, 223);
                        // Set scope to trigger on control message
                        ObjComm.ScopeObj.RunSingle();
                        // The single acquisition is armed and waited on before the packet trigger
                        // is set, so the scope is ready when the control message fires.
                        ObjComm.ScopeObj.Wait();

                        // From here to the message wait the sequence matches the offline/online
                        // branch.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.ControlMsg, false, GeneralRequest._FSK_Request, SpecificRequest._Service_FSK_TimingCharacterstics, 0, 0x00);
                        List<byte> dataArray = new List<byte>();
                        dataArray = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Timing_Characteristics);
                        dataArray.Add(0x03);
                        dataArray.Add(0x1F);
                        // Initiate the TC4c testcase
                        ObjComm.StartTestCase_V_1_3(1, cType, SectionID.Specification_2_0, true, true, dataArray);
                        // Change the CoilType to send response on PICC Coil
                        ObjComm.Pol_UserInteractions(TestAction.CoilObjectRestyle, CoilType.PICC, true, true, false);

                        // Update user input to stop the Communication
                        ObjComm.Pol_UserInteractions(TestAction.waitForValidMessage, cType, true, false, false);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), cType));

                        // Gives the user a chance to reposition the coil before the waveform is
                        // saved from channel 1.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                        // On success SaveSignal fills outloaction with the saved file's path.
                        bool isSaved = ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction);
                        // When the automatic save fails the user is asked to copy the file
                        // manually, and outloaction is rebuilt to the same DirSignalPath plus
                        // shortTestID plus ".wfm" form as in offline mode.
                        if (!isSaved)
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        // The scope is waited on again before the trigger is switched back to all
                        // messages and the service stopped.
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.AllMsg, false, GeneralRequest._FSK_Request, SpecificRequest._Service_FSK_TimingCharacterstics, 0, 0x00);
                        // Stop the service and register the stop time
                        ObjComm.Stop_Service(testCase.TestId, null, false);
                    }
                    else
                    {
                        // Without a scope connection nothing is started, outloaction keeps its
                        // previous value and validation later reports a missing phase or file.
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                    }
                }
            }
            return isExtTestinitiated;
        }

        /// <summary>
        /// Walks the message list from ExecuteTestcase in a fixed order (calibration phase, capture
        /// file, negotiation phase, SRQ/rpr, SRQ/fsk, response, RP/1) and stops at the first item
        /// missing, recording NotDone or FAIL on the overall result. Any exception, including an
        /// empty qIvalidationhelpers, is caught and reported as NotDone.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isPassed = false;
            try
            {
                // A USP result is turned into NA and skips all measurement.
                if (testCase.TestResultObject.TestResult == TestResult.USP)
                {
                    testCase.TestResultObject.TestResult = TestResult.NA;
                    return false;
                }
                // A result already at PASS is left untouched and nothing is recomputed.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // The numbers 1 to 4 passed with each name are kept in the order in which the
                    // subtests are meant to appear.
                    QITestResult test4canew = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Difference of the average cycle lengths", 1);
                    QITestResult test4fopnew = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : standard deviation of f_op", 2);
                    QITestResult test4fmodnew = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : standard deviation of f_mod", 3);
                    QITestResult test4srqfsk = new QITestResult($"{ testCase.TestDetailsfromSpecVersion._testID} : Validate SRQ/fsk data packet fields", 4);
                    bool isValidSRQ = false; // Valid Phase control for given test case = _4_TX_COM_MOD_TC4C being retrieved from 6th index -> which returns expected results only
                    // Finds the control-message phase of type _4_TX_COM_MOD_TC4C in the first
                    // captured message set; a null result means that phase was never reached.
                    QIPhaseControl expectedPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type._4_TX_COM_MOD_TC4C, MsgType.ControlMsg,-1, MsgDecodedEnum._Control_Msg);
                    if (expectedPhaseControl != null)
                    {
                        // Even in online mode, where the data comes from DataStreamService, the
                        // DMA3 log file must exist for measurement to proceed.
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData FSKobj = new FSKEyeData();
                            // Looks for the request-power phase that comes before the expected
                            // phase's index, which holds the SRQ packets checked next.
                            QIPhaseControl prevphasecontrol = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type._3_2_REQUEST_POWER, expectedPhaseControl.index);
                            if (prevphasecontrol != null)
                            {
                                // The last argument selects which Specific_Request_1 message to
                                // take; 2 is the SRQ/rpr packet whose presence is only confirmed
                                // here.
                                QIMsg Qiobjfsk1 = ObjComm.objhelper.GetExpectedQIMessage(prevphasecontrol.qIMsgs, MsgType.RequestMsg, MsgDecodedEnum._Specific_Request_1, 2);
                                if (Qiobjfsk1 != null)
                                {
                                    // The same lookup with 3 returns the SRQ/fsk packet whose
                                    // fields are verified into the fourth subtest.
                                    QIMsg Qiobjfsk_srqfsk = ObjComm.objhelper.GetExpectedQIMessage(prevphasecontrol.qIMsgs, MsgType.RequestMsg, MsgDecodedEnum._Specific_Request_1, 3);
                                    if (Qiobjfsk_srqfsk != null)
                                    {
                                        // Verify the fields inside SRQ/fsk packet
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(test4srqfsk, Qiobjfsk_srqfsk, 3, -1, 3, 1, 3);
                                        // The packet sent in reply to SRQ/fsk decides whether the
                                        // FSK parameters were accepted.
                                        QIMsg Qiobjfsk_srqfska = ObjComm.objhelper.GetQImessageResponse(prevphasecontrol.qIMsgs, Qiobjfsk_srqfsk, MsgDecodedEnum._Service_FSK_TimingCharacterstics);
                                        if (Qiobjfsk_srqfska != null)
                                        {
                                            // Only a Renegotiate reply counts as acceptance; any
                                            // other message type fails this subtest and later sets
                                            // the overall result to FAIL.
                                            if (Qiobjfsk_srqfska.msgType == MsgType.Renegotiate)
                                            {
                                                isValidSRQ = true;
                                                test4srqfsk.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                isValidSRQ = false;
                                                test4srqfsk.UpdateTestResult(TestResult.FAIL);
                                            }
                                            // The description names the reply type and its start
                                            // time, so a failing run shows what came back instead
                                            // of Renegotiate.
                                            test4srqfsk.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", Qiobjfsk_srqfska.msgType, StaticHelpers.FormatTime(Qiobjfsk_srqfska.dStartTime)));
                                        }
                                        else
                                        {
                                            isValidSRQ = false;
                                            test4srqfsk.UpdateTestResult(TestResult.FAIL);
                                            test4srqfsk.UpdateTestDesc($"No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        // The SRQ/fsk subtest is recorded whatever its outcome,
                                        // before the measurement subtests are added.
                                        testCase.TestResultObject.AddTest(test4srqfsk, true);
                                        if (isValidSRQ)
                                        {

                                            QIMsg Qiobjmessage = ObjComm.objhelper.GetExpectedQIMessage(expectedPhaseControl.qIMsgs, MsgType.ControlMsg, MsgDecodedEnum._Control_Msg, 1);
                                            QIMsg startpacket = null;
                                            // Returns the stop packet for the measurement window
                                            // and, through startpacket, the packet whose stop time
                                            // opens the window.
                                            QIMsg FSKstop = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(expectedPhaseControl.qIMsgs, out startpacket);
                                            // Without a start packet the window cannot be placed,
                                            // so the overall result becomes NotDone with the RP/1
                                            // message.
                                            if (startpacket != null)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $" STart time Considered for DMA3 data is {startpacket.dStopTime}");
                                                List<FSKEyeData> FSKfullObjlist = new List<FSKEyeData>();
                                                QISignalLane Qiobj = new QISignalLane();
                                                // Online runs measure from the streamed eye data
                                                // between the two packets; all other modes read the
                                                // waveform file.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.online)
                                                {
                                                    if (FSKstop != null)
                                                    {
                                                        // When an error response is found, no measurement
                                                        // subtests are added here and the method falls
                                                        // through to return false.
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(FSKstop, testCase))
                                                        {
                                                            DataStreamService dtsdobj = DataStreamService.getDatastreamerServiceObj();
                                                            // The window runs from the start packet's stop time
                                                            // to the stop packet's start time.
                                                            dtsdobj.FormatFSKEyeData(startpacket.dStopTime, FSKstop.dStartTime, out FSKobj);
                                                            // An empty window means no DMA data was captured;
                                                            // the result is NotDone and the method returns at
                                                            // once.
                                                            if (FSKobj != null && FSKobj.Timeperiods.Count > 0)
                                                            {
                                                                // The 125 passed here is also passed in the file
                                                                // branch, so both sources are measured the same way;
                                                                // the three outputs are in nanoseconds, as the
                                                                // descriptions state.
                                                                Qiobj.GetFrequencyModulationDepth(125, out double DiffofTm1Tm2, out double sigMaxmod, out double sigMaxfopUnMod, ModuleHelperTPR.scopeModeOfRun, FSKobj);
                                                                // Inclusive range: 249 or 282 passes, 248.9 or 282.1
                                                                // fails.
                                                                if (DiffofTm1Tm2 >= 249 && DiffofTm1Tm2 <= 282)
                                                                    test4canew.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    test4canew.UpdateTestResult(TestResult.FAIL);
                                                                // The "#0.0#" format keeps one to two decimals, so
                                                                // 265 prints as "265.0" and 265.456 as "265.46".
                                                                test4canew.UpdateTestDesc($"Difference of the average cycle lengths is :{DiffofTm1Tm2.ToString("#0.0#")}ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Difference_of_the_average_cycle_lengths,startpacket != null ? startpacket.dStopTime.ToString() : null, DiffofTm1Tm2, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                // The limit is inclusive: 20.0 passes, 20.01 fails.
                                                                if (sigMaxmod <= 20)
                                                                    test4fopnew.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    test4fopnew.UpdateTestResult(TestResult.FAIL);
                                                                test4fopnew.UpdateTestDesc($"standard deviation of f_op is :{sigMaxmod.ToString("#0.0#")}ns Limit :[<=20ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Standard_deviation_of_fop, startpacket != null ? startpacket.dStopTime.ToString() : null, sigMaxmod, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                // Same inclusive 20 ns limit for the second
                                                                // deviation.
                                                                if (sigMaxfopUnMod <= 20)
                                                                    test4fmodnew.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    test4fmodnew.UpdateTestResult(TestResult.FAIL);
                                                                test4fmodnew.UpdateTestDesc($"standard deviation of f_mod is :{sigMaxfopUnMod.ToString("#0.0#")}ns Limit :[<=20ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Standard_deviation_of_fop, startpacket != null ? startpacket.dStopTime.ToString() : null, sigMaxfopUnMod, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                // The three measurement subtests are added only
                                                                // after all of them have their results and
                                                                // descriptions.
                                                                testCase.TestResultObject.AddTest(test4canew, true);
                                                                testCase.TestResultObject.AddTest(test4fopnew, true);
                                                                testCase.TestResultObject.AddTest(test4fmodnew, true);
                                                            }
                                                            else
                                                            {
                                                                // Recorded as NotDone, so a missing capture is not
                                                                // reported as a device failure.
                                                                QITestResult test4DMA = new QITestResult("Unable to capture DMA data, verify setup and rerun");
                                                                test4DMA.UpdateTestResult(TestResult.NotDone);
                                                                testCase.TestResultObject.AddTest(test4DMA, true);
                                                                return isPassed;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached when no stop packet was found in online
                                                        // mode; the method returns immediately with no
                                                        // measurement subtests.
                                                        QITestResult test4measureloadmod = new QITestResult("Measurement data not found, verify setup and rerun");
                                                        test4measureloadmod.UpdateTestResult(TestResult.NotDone);
                                                        testCase.TestResultObject.AddTest(test4measureloadmod, true);
                                                        return isPassed;
                                                    }
                                                }
                                                else
                                                {
                                                    // Loads the waveform named by outloaction, either
                                                    // the manually copied file or the one saved by the
                                                    // scope.
                                                    Qiobj.ReadSignal(outloaction, 45);
                                                    // Edge crossings are computed over the whole buffer
                                                    // from index 0, between the signal's high and low
                                                    // values, before the measurement can use them.
                                                    Qiobj.UpdateEdgeCrossings(Qiobj.m_Signal.HighValue, Qiobj.m_Signal.LowValue, 0, Qiobj.m_Signal.DataChunkBuffer.Length);
                                                    // Without an FSKEyeData argument the measurement
                                                    // works from the edge crossings just computed.
                                                    Qiobj.GetFrequencyModulationDepth(125, out double DiffofTm1Tm2, out double sigMaxmod, out double sigMaxfopUnMod, ModuleHelperTPR.scopeModeOfRun);
                                                    if (DiffofTm1Tm2 >= 249 && DiffofTm1Tm2 <= 282)
                                                        test4canew.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        test4canew.UpdateTestResult(TestResult.FAIL);
                                                    test4canew.UpdateTestDesc($"Difference of the average cycle lengths is :{DiffofTm1Tm2.ToString("#0.0#")}ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                    // startpacket is non-null here, so every measurement
                                                    // is stamped with its stop time.
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Difference_of_the_average_cycle_lengths, startpacket != null ? startpacket.dStopTime.ToString() : null, DiffofTm1Tm2, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                    if (sigMaxmod <= 20)
                                                        test4fopnew.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        test4fopnew.UpdateTestResult(TestResult.FAIL);
                                                    test4fopnew.UpdateTestDesc($"standard deviation of f_op is :{sigMaxmod.ToString("#0.0#")}ns Limit :[<=20ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Standard_deviation_of_fop, startpacket != null ? startpacket.dStopTime.ToString() : null, sigMaxmod, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                    if (sigMaxfopUnMod <= 20)
                                                        test4fmodnew.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        test4fmodnew.UpdateTestResult(TestResult.FAIL);
                                                    test4fmodnew.UpdateTestDesc($"standard deviation of f_mod is :{sigMaxfopUnMod.ToString("#0.0#")}ns Limit :[<=20ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Standard_deviation_of_fop, startpacket != null ? startpacket.dStopTime.ToString() : null, sigMaxfopUnMod, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                    testCase.TestResultObject.AddTest(test4canew, true);
                                                    testCase.TestResultObject.AddTest(test4fopnew, true);
                                                    testCase.TestResultObject.AddTest(test4fmodnew, true);
                                                }


                                            }
                                            else
                                            {
                                                // Only the RP/1 lookup failed, so the SRQ/fsk
                                                // subtest already added stays in the result.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            // Reached both for a non-Renegotiate reply and for no
                                            // reply at all, since both leave isValidSRQ false.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }
                        }
                        else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            // The log file or waveform named by outloaction is missing, so the
                            // outcome is NotDone rather than FAIL.
                            testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            
                        }

                    }
                    else
                    {
                        // The expected phase was not found in the captured messages.
                        testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }

                }
            }
            catch (Exception ex)
            {
                // The exception is written to the debug log with the test ID, and the result
                // becomes NotDone.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            // isPassed is never set to true, so the return value carries no verdict.
            return isPassed;
        }

        /// <summary>
        /// Builds the status prompt used while ExecuteTestcase waits for messages: a single element
        /// tracking one Configuration message for the FSK timing service, with the text shown once
        /// it has been sent and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum._Service_FSK_TimingCharacterstics);
            statusMessageElement1.strReceivedExpData = "Tester Sent Configuration Message";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMessageElements.Add(statusMessageElement1);
         
            // The element list and the count of 1 are passed together to StatusMessage.
            StatusMessage objStatus = new StatusMessage(statusMessageElements, 1);
            return objStatus;
        }
    }
}
