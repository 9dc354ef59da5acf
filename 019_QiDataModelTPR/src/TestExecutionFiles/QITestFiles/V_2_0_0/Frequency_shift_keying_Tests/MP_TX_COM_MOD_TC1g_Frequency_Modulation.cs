/*
 * Runs one frequency-shift-keying compliance test case and then grades the capture it produced.
 * ExecuteTestcase selects the A10_BPP coil, arms the packet trigger on the proprietary SRQ/fsk
 * exchange and starts the test with extra request bytes. It walks the operator through the coil
 * steps, waits for the expected status message and stores the captured messages in
 * qIvalidationhelpers. It also records where the evidence file lives in outloaction: a batch log,
 * an operator-copied waveform, or a waveform saved by the scope. ValidateTest must run afterwards,
 * because it reads qIvalidationhelpers[0] and outloaction to find the request and its
 * acknowledgement. It then computes three modulation values from either the data stream or the
 * waveform and checks each against fixed limits.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    using System;
    using AppFrameWork;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using QiDataResultsModel;
    using System.IO;
    using TelroTra;
    using WelriNo;

    /// <summary>
    /// Compliance test case built on TCExecutionAbstract; testCase, ObjComm and qIvalidationhelpers
    /// come from that base and carry state from execution into validation.
    /// </summary>
    public class MP_TX_COM_MOD_TC1g_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Evidence path shared between the two phases: ExecuteTestcase assigns it and ValidateTest
        /// checks it with File.Exists and, in non-batch modes, reads it with ReadSignal.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short test name used both as the waveform file name (shortTestID + ".wfm") and in the
        /// operator prompts, so prompt and expected path always match.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC1g);

        /// <summary>
        /// Does nothing unless the case is selected. Manual and batch runs leave the scope to the
        /// operator or to the batch log. Every other mode drives the scope from code and first
        /// needs a live scope connection.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Not assigned again in this method, so the returned value is false; the run's
            // progress is passed on through qIvalidationhelpers and outloaction instead.
            bool retVal = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // In these two modes no scope acquisition is started here; the evidence is the
                // batch log file or a waveform the operator copies by hand.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Manual_Run || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Batch_Run)
                {
                    CoilType _coilType = CoilType.A10_BPP;
                    // The coil is chosen before the service starts, and the same _coilType is
                    // passed to StartTestCase_V_1_3, the reposition prompt and the validation
                    // helper so all refer to one coil.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(_coilType, true, true);

                    ObjComm.Start_Service(testCase.TestId);

                    // The trigger is armed on the proprietary message with SRQ/fsk before the test
                    // case starts, so the capture covers the request exchange; it is re-armed with
                    // MsgType.All once the run is over.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.ProprietaryMessage, false, GeneralRequest.SRQ, SpecificRequest.fsk);

                    List<byte> additionalbyte = new List<byte>();
                    // The empty list created above is replaced by the list this call returns, and
                    // the two Add calls below extend that returned list.
                    additionalbyte = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Frequency_Shift_Keying);
                    // The rpr and FODConfig bytes are appended after the decoded bytes, so their
                    // order in the outgoing request follows these two Add calls.
                    additionalbyte.Add((byte)SpecificRequest.rpr);
                    additionalbyte.Add((byte)MsgDecodedEnum.FODConfig);

                    ObjComm.StartTestCase_V_1_3(1, _coilType, SectionID.RAC, true, true, additionalbyte);

                    // Operator interaction runs first with a user-selected coil and then asks for
                    // the fixed coil to be repositioned; both prompts come before the wait for
                    // messages.
                    ObjComm.Pol_UserInteractions(TestAction.QIPItest, CoilType.UserSelected, true, true, false);

                    ObjComm.Pol_UserInteractions(TestAction.RepositionCoil, _coilType, true, false, false);

                    // Blocks, bounded by the five-minute timing parameter, until the status
                    // element built by AddStatusMsgs is seen, so the snapshot taken next includes
                    // the fskData request.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // The captured messages are stored as the InitialMessage entry; ValidateTest
                    // reads element 0 of this collection, so this must be the first entry added
                    // for the run.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.InitialMessage, _coilType));

                    // Batch runs point at the log path built as DirSignalPath + DMA3Filename +
                    // "_DMA3.log" with no separator inserted; for example "C:\\Sig\\" and "run7"
                    // give "C:\\Sig\\run7_DMA3.log", so DirSignalPath must end with a separator.
                    if(ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Batch_Run)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        // Manual runs block on this prompt until the operator has copied the
                        // waveform; the path set below is only correct if the file was saved under
                        // exactly that name.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }

                    // The trigger is reset to MsgType.All before the service stops, so later cases
                    // do not inherit the FSK-only trigger.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.All, false, GeneralRequest.SRQ, SpecificRequest.fsk);

                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    // Automatic scope control is attempted only with a connected scope; otherwise
                    // the operator gets a setup message and neither qIvalidationhelpers nor
                    // outloaction is set for this run.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType _coilType = CoilType.A10_BPP;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(_coilType, true, true);

                        ObjComm.Start_Service(testCase.TestId);

                        // A single acquisition is started and waited on before the trigger is
                        // armed and the test begins, so the scope is ready when the exchange
                        // happens.
                        ObjComm.ScopeObj.RunSingle();

                        ObjComm.ScopeObj.Wait();

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.ProprietaryMessage, false, GeneralRequest.SRQ, SpecificRequest.fsk);

                        // Builds the same request bytes as the manual and batch branch, with rpr
                        // and FODConfig appended in the same order.
                        List<byte> additionalbyte = new List<byte>();
                        additionalbyte = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Frequency_Shift_Keying);
                        additionalbyte.Add((byte)SpecificRequest.rpr);
                        additionalbyte.Add((byte)MsgDecodedEnum.FODConfig);

                        ObjComm.StartTestCase_V_1_3(1, _coilType, SectionID.RAC, true, true, additionalbyte);

                        ObjComm.Pol_UserInteractions(TestAction.QIPItest, CoilType.UserSelected, true, true, false);

                        ObjComm.Pol_UserInteractions(TestAction.RepositionCoil, _coilType, true, false, false);

                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.InitialMessage, _coilType));

                        // The operator confirms the acquisition before the save below, and may
                        // re-place the coil to get a capture.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                        // SaveSignal writes the saved path for channel "1" into outloaction; when
                        // it returns false, the operator copies the file by hand and the path is
                        // rebuilt in the same DirSignalPath + shortTestID + ".wfm" form as the
                        // manual branch.
                        if(!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        // The scope is waited on again before the trigger is reset and the service
                        // stops.
                        ObjComm.ScopeObj.Wait();

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.All, false, GeneralRequest.SRQ, SpecificRequest.fsk);

                        ObjComm.Stop_Service(testCase.TestId);
                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Grades the run in nested stages. It first finds the negotiation phase holding the
        /// FODConfig message, then checks that the evidence file exists. Next it finds the
        /// preceding calibration phase, the request messages in it and the response to the fskData
        /// request. Measurement happens only after an ACK. Any stage that finds nothing sets the
        /// overall result to Error or FAIL with a description and stops going deeper.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // A result left for manual decision is turned into INCOMPLETE and validation ends
                // here, without computing any measurement.
                if(testCase.TestResultObject.TestResult == TestResult.ToBeManuallyDecided)
                {
                    testCase.TestResultObject.TestResult = TestResult.INCOMPLETE;
                    return false;
                }

                // All grading is skipped when the overall result is already PASS.
                if(!(testCase.TestResultObject.TestResult == TestResult.PASS))
                {
                    // The four sub-results carry fixed numbers 1 to 4. Number 4 (the request and
                    // response check) is added once the request is found, while 1 to 3 are added
                    // only when the modulation values are computed.
                    QITestResult differencefcycle = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "Difference of the average cycle lengths"), 1);

                    QITestResult avgofstdDevfrequency = new QITestResult((testCase.TestDetailsfromSpecVersion._testID+" : "+ "standard deviation of f_op"), 2);

                    QITestResult avgofstdDev2frequency = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : " + "standard deviation of f_mod"), 3);

                    QITestResult Validateresponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Validate SRQ/fsk data packet fields and its response", 4);

                    // Set to true only by an ACK response; it is the sole gate between the request
                    // check and the measurement stage.
                    bool canWeProceed = false;

                    //Get the Expected QI power
                    QIPhaseControl expectedPower = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.ProprietaryMessage, -1, MsgDecodedEnum.FODConfig);

                    // When no negotiation phase with FODConfig is found, the whole test becomes
                    // Error at the outermost else.
                    if (expectedPower != null)
                    {
                        // Both modes require the evidence file to exist, although only the
                        // waveform branch reads it; the batch branch takes its data from the data
                        // stream service.
                        if (File.Exists(outloaction))
                        {
                            // Starts as an empty object; in batch mode FormatFSKEyeData replaces
                            // it through its out parameter.
                            FSKEyeData fskdata = new FSKEyeData();
                            //Get the previous phase to see if FOD configuration has even been requested
                            QIPhaseControl prevToExpectedPower = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, expectedPower.index);

                            if (prevToExpectedPower != null)
                            {
                                // Both lookups search the same calibration phase messages for
                                // FOD_Status general requests, differing only in the last argument
                                // (2 here, 3 below).
                                QIMsg FODConfigmsg = ObjComm.objhelper.GetExpectedQIMessage(prevToExpectedPower.qIMsgs, MsgType.General_Request, MsgDecodedEnum.FOD_Status, 2);

                                if (FODConfigmsg != null)
                                {
                                    QIMsg SpecRequest = ObjComm.objhelper.GetExpectedQIMessage(prevToExpectedPower.qIMsgs, MsgType.General_Request, MsgDecodedEnum.FOD_Status, 3);

                                    if (SpecRequest != null)
                                    {
                                        // Fills Validateresponse from the request's fields; the
                                        // response check that follows updates the same sub-result
                                        // again.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(Validateresponse, SpecRequest, 3, -1, 3, 0);

                                        //Now check if the response to the Specific Req was an ACK or an NAK
                                        QIMsg responsetofskdata = ObjComm.objhelper.GetQImessageResponse(prevToExpectedPower.qIMsgs, SpecRequest, MsgDecodedEnum.fskData);

                                        if (responsetofskdata != null)
                                        {
                                            // Only an ACK lets measurement proceed; any other
                                            // message type fails the sub-result and leads to the
                                            // "does not support FSK parameter" outcome below.
                                            if (responsetofskdata.msgType == MsgType.ACK)
                                            {
                                                canWeProceed = true;
                                                Validateresponse.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                canWeProceed = false;
                                                Validateresponse.UpdateTestResult(TestResult.FAIL);
                                            }
                                            // The description names the response type and its
                                            // formatted start time, whichever way the check went.
                                            Validateresponse.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", responsetofskdata.msgType, StaticHelpers.FormatTime(responsetofskdata.dStartTime)));
                                        }
                                        else
                                        {
                                            canWeProceed = false;
                                            Validateresponse.UpdateTestResult(TestResult.FAIL);
                                            Validateresponse.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }

                                        // Validateresponse is recorded whether or not a response
                                        // arrived, so a failed exchange still shows in the
                                        // sub-results.
                                        testCase.TestResultObject.AddTest(Validateresponse);

                                        if (canWeProceed)
                                        {
                                            QIMsg fskReceived = ObjComm.objhelper.GetExpectedQIMessage(expectedPower.qIMsgs, MsgType.ProprietaryMessage, MsgDecodedEnum.FODConfig, 1);

                                            QIMsg receivedPower = null;

                                            //prefer the power packet received than the one sent.
                                            QIMsg receivedRP1 = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(expectedPower.qIMsgs, out receivedPower);

                                            if (receivedPower != null)
                                            {
                                                // Logs receivedPower.dStopTime, which the batch
                                                // branch uses as the start of the data window.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format(" STart time Considered for DMA3 data is {0}", receivedPower.dStopTime));

                                                List<FSKEyeData> fSKEyeDatas = new List<FSKEyeData>();
                                                QISignalLane qISignalLane = new QISignalLane();

                                                // The three outputs start at zero and are
                                                // overwritten by GetFrequencyModulationDepth in
                                                // either branch.
                                                double difference_f_cycle = 0;

                                                double avgOfstdDevfrequency = 0;

                                                double avgOfstdDev2frequency = 0;

                                                // Batch runs compute from streamed data between two
                                                // packet times; every other mode computes from the
                                                // waveform file at outloaction.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Batch_Run)
                                                {
                                                    if (receivedRP1 != null)
                                                    {
                                                        // When an error response is reported, nothing is
                                                        // added here and the method falls through to the
                                                        // final return.
                                                        if(!ObjComm.objhelper.CheckForErrorResponse(receivedRP1, testCase))
                                                        {
                                                            DataStreamService datastreamerserviceobj = DataStreamService.getDatastreamerServiceObj();
                                                            // The eye data covers the interval from
                                                            // receivedPower.dStopTime to receivedRP1.dStartTime.
                                                            datastreamerserviceobj.FormatFSKEyeData(receivedPower.dStopTime, receivedRP1.dStartTime, out fskdata);

                                                            // At least one time period is required; a null or
                                                            // empty result becomes an Error sub-result and
                                                            // validation returns early.
                                                            if (fskdata != null && fskdata.Timeperiods.Count > 0)
                                                            {
                                                                // Same -15 argument as the waveform branch, but here
                                                                // the precomputed eye data is passed in instead of
                                                                // the lane's own edge crossings.
                                                                qISignalLane.GetFrequencyModulationDepth(-15, out difference_f_cycle, out avgOfstdDevfrequency, out avgOfstdDev2frequency, ModuleHelperTPR.scopeModeOfRun, fskdata);

                                                                // The sign is flipped before the limit check; for
                                                                // example a computed 45.0 becomes -45.0, which lies
                                                                // inside [-63.25, -30.25] and passes, while 70.0
                                                                // becomes -70.0 and fails.
                                                                difference_f_cycle = -difference_f_cycle;

                                                                // Both bounds are inclusive, so exactly -63.25 or
                                                                // -30.25 passes.
                                                                if (difference_f_cycle >= -63.25 && difference_f_cycle <= -30.25)
                                                                    differencefcycle.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    differencefcycle.UpdateTestResult(TestResult.FAIL);

                                                                // The "#0.0#" format shows one or two decimals, so
                                                                // -45 is printed as "-45.0" and -45.678 as "-45.68".
                                                                differencefcycle.UpdateTestDesc("Difference of the average cycle lengths is :" + difference_f_cycle.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                                                // Each measurement record is stamped with
                                                                // receivedPower.dStopTime as text.
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Difference_f_cycle, (receivedPower != null ? receivedPower.dStopTime.ToString() : null), difference_f_cycle, Measurement_Unit.dBm));

                                                                // The limit is inclusive: 8.0 passes and 8.01 fails;
                                                                // the f_mod value below uses the same limit.
                                                                if (avgOfstdDevfrequency <= 8)
                                                                    avgofstdDevfrequency.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    avgofstdDevfrequency.UpdateTestResult(TestResult.FAIL);

                                                                avgofstdDevfrequency.UpdateTestDesc("standard deviation of f_op is :" + avgOfstdDevfrequency.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Avg_of_stdev_f_op, (receivedPower != null ? receivedPower.dStopTime.ToString() : null), avgOfstdDevfrequency, Measurement_Unit.dBm));

                                                                if (avgOfstdDev2frequency <= 8)
                                                                    avgofstdDev2frequency.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    avgofstdDev2frequency.UpdateTestResult(TestResult.FAIL);

                                                                avgofstdDev2frequency.UpdateTestDesc("standard deviation of f_mod is :" + avgOfstdDev2frequency.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Avg_of_stdev_f_op, (receivedPower != null ? receivedPower.dStopTime.ToString() : null), avgOfstdDev2frequency, Measurement_Unit.dBm));

                                                                // The three measurement sub-results are added in the
                                                                // order 1, 2, 3, after Validateresponse.
                                                                testCase.TestResultObject.AddTest(differencefcycle);
                                                                testCase.TestResultObject.AddTest(avgofstdDevfrequency);
                                                                testCase.TestResultObject.AddTest(avgofstdDev2frequency);
                                                            }
                                                            else
                                                            {
                                                                // Returns early with an Error sub-result and without
                                                                // the three measurement sub-results.
                                                                QITestResult retestmsg = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                                                retestmsg.UpdateTestResult(TestResult.Error);
                                                                testCase.TestResultObject.AddTest(retestmsg);
                                                                return retVal;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // In batch mode a missing RP/1 packet ends
                                                        // validation with an Error sub-result, because the
                                                        // data window has no end time.
                                                        QITestResult retestmsg = new QITestResult("Measurement data not found, verify setup and rerun", 0);
                                                        retestmsg.UpdateTestResult(TestResult.Error);
                                                        testCase.TestResultObject.AddTest(retestmsg);
                                                        return retVal;
                                                    }
                                                }
                                                else
                                                {
                                                    // The waveform path computes the three values and
                                                    // checks them against the same limits.
                                                    qISignalLane.ReadSignal(outloaction, 45);
                                                    // Must follow ReadSignal, since it uses the high
                                                    // value, low value and buffer length of the signal
                                                    // just read; the crossings span the whole buffer
                                                    // from index 0.
                                                    qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                                    // No eye data is passed here, so the values come
                                                    // from the crossings computed on the line above.
                                                    qISignalLane.GetFrequencyModulationDepth(-15, out difference_f_cycle, out avgOfstdDevfrequency, out avgOfstdDev2frequency, ModuleHelperTPR.scopeModeOfRun);

                                                    // Same sign flip, inclusive limits, formatting and
                                                    // recording as the batch branch, so both modes grade
                                                    // identically.
                                                    difference_f_cycle = -difference_f_cycle;

                                                    if (difference_f_cycle >= -63.25 && difference_f_cycle <= -30.25)
                                                        differencefcycle.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        differencefcycle.UpdateTestResult(TestResult.FAIL);

                                                    differencefcycle.UpdateTestDesc("Difference of the average cycle lengths is :" + difference_f_cycle.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Difference_f_cycle, (receivedPower != null ? receivedPower.dStopTime.ToString() : null), difference_f_cycle, Measurement_Unit.dBm));

                                                    if (avgOfstdDevfrequency <= 8)
                                                        avgofstdDevfrequency.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        avgofstdDevfrequency.UpdateTestResult(TestResult.FAIL);

                                                    avgofstdDevfrequency.UpdateTestDesc("standard deviation of f_op is :" + avgOfstdDevfrequency.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Avg_of_stdev_f_op, (receivedPower != null ? receivedPower.dStopTime.ToString() : null), avgOfstdDevfrequency, Measurement_Unit.dBm));

                                                    if (avgOfstdDev2frequency <= 8)
                                                        avgofstdDev2frequency.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        avgofstdDev2frequency.UpdateTestResult(TestResult.FAIL);

                                                    avgofstdDev2frequency.UpdateTestDesc("standard deviation of f_mod is :" + avgOfstdDev2frequency.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Avg_of_stdev_f_op, (receivedPower != null ? receivedPower.dStopTime.ToString() : null), avgOfstdDev2frequency, Measurement_Unit.dBm));

                                                    // Added in the same order as in the batch branch.
                                                    testCase.TestResultObject.AddTest(differencefcycle);
                                                    testCase.TestResultObject.AddTest(avgofstdDevfrequency);
                                                    testCase.TestResultObject.AddTest(avgofstdDev2frequency);
                                                }
                                            }
                                            else
                                            {
                                                // Without a received power packet neither mode can
                                                // time its data, so the overall result becomes
                                                // Error.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet");
                                            }
                                        }
                                        else
                                        {
                                            // Reached for a NAK or other non-ACK response and also
                                            // when no response was found; Validateresponse has
                                            // already been added with its FAIL result.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        // The request with argument 3 is missing, so there is
                                        // nothing to check for a response.
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    // Leaves a PASS result untouched and marks any other result
                                    // Error.
                                    if(!(testCase.TestResultObject.TestResult == TestResult.PASS))
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet."); 
                                    }
                                }
                            }
                            else
                            {
                                // No calibration phase precedes the found negotiation phase, so
                                // the requests cannot be located.
                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                            }
                        }
                        else
                        {
                            // A missing evidence file marks the test Error unless it has already
                            // passed.
                            if(!(testCase.TestResultObject.TestResult == TestResult.PASS))
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            }
                        }
                    }
                    else
                    {
                        // The outermost failure: no phase holding the FODConfig proprietary
                        // message was found.
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration Phase");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while grading is logged with the test id and then reported
                // as an Error with a generic description rather than being passed to the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            // The outcome is carried in testCase.TestResultObject; this return value stays false
            // on every path.
            return retVal;
        }

        /// <summary>
        /// Builds a fresh one-element status description each time it is called. The wait in
        /// ExecuteTestcase watches for a Specific_Request carrying fskData and shows the operator
        /// the received or not-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.fskData);
            statusMessageElement1.strReceivedExpData = "Tester Sent Configuration Message";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMessageElements.Add(statusMessageElement1);
            StatusMessage stsmsgTemp = new StatusMessage(statusMessageElements, 1);
            return stsmsgTemp;
        }

        /// <summary>
        /// No pre-execution step is needed for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Reports false; this case has no pre-validation step.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

        /// <summary>
        /// Not used by this case, since ValidateTest builds and adds its own sub-results; it
        /// returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
