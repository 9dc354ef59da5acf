/*
 * Runs a frequency-shift-keying modulation test in two stages that share the outloaction field and
 * the qIvalidationhelpers list, so ValidateTest is only meaningful after ExecuteTestcase has run.
 * ExecuteTestcase selects the mobile coil, starts the tester service, arms a packet trigger,
 * starts the test case, has the operator remove and re-place the device, and waits for the message
 * set built by AddStatusMsgs. It then stores the captured messages and records where the waveform
 * data lives: a DMA3 log in CVP file mode, or a .wfm file that is either copied by hand or saved
 * from a live scope. ValidateTest locates the negotiation and calibration phases in those
 * messages, checks the SRQ/fsk exchange, and only if it was acknowledged measures cycle-length
 * difference and the two standard deviations against fixed limits.
 */
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    public class MP_TX_COM_MOD_TC1d_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Waveform or log path filled in by ExecuteTestcase and read by ValidateTest; it keeps its
        /// initial value when the test is not selected or the scope is not connected, and
        /// ValidateTest only measures when File.Exists finds a file at this path.
        /// </summary>
        private String outloaction = "";
        /// <summary>
        /// Short test name derived once from the compliance enum; it names the .wfm file the
        /// operator is asked to copy and the file SaveSignal writes, so both paths end up
        /// identical.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC1d_Frequency_Modulation);
        /// <summary>
        /// Drives the capture only; grading happens later in ValidateTest. The return value is
        /// false on every path, so results travel through qIvalidationhelpers and outloaction
        /// rather than through this boolean.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bflag = false;
            // Unselected test cases do nothing and leave all shared state untouched.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // Both file-based modes skip the live scope connection check because the waveform
                // comes from a log or a manually copied file rather than from a scope acquisition.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TTF_Scope_Signal_File || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TTF_CVP_File)
                {
                    CoilType Coil = CoilType.Mobile_PTU_Coil;
                    // The coil must be selected before Start_Service so the service runs on the
                    // mobile PTU coil that is later passed to StartTestCase_V_1_3 and the
                    // placement prompt.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(Coil, true);
                    ObjComm.Start_Service(testCase.TestId, null, false, 0x000000DF);
                    // Arms the trigger on Received Power packets for the exchange; the matching
                    // call with MsgType.NA below disarms it before the service stops.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Received_Power_Packet, false, GeneralRequest.N_A, SpecificRequest.N_A, 0);
                    List<byte> AdditionalTestFuctions = new List<byte>();
                    // The decoded enum bytes come first and the two extra bytes are appended after
                    // them, so their position in the list depends on this order.
                    AdditionalTestFuctions = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.MP_TX_COM_MOD_TC1d_Frequency_Modulation);
                    AdditionalTestFuctions.Add(3);
                    AdditionalTestFuctions.Add(0x10);
                    ObjComm.StartTestCase_V_1_3(1, Coil, SectionID.Additional_beyond_WPC_v_1_3_Requirements, true, true, AdditionalTestFuctions);
                    // The device is removed and placed again so the captured session starts from a
                    // fresh placement; ValidateTest relies on this session containing a
                    // negotiation phase followed by a calibration phase.
                    ObjComm.Pol_UserInteractions(TestAction.Remove_Device, CoilType.Profile_1, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place_Device, Coil, true, false, false);
                    // Blocks until the Configuration message described in AddStatusMsgs is seen or
                    // the five-minute timing parameter runs out.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // ValidateTest reads qIvalidationhelpers[0], so this snapshot of messages must
                    // be the first helper added for the test.
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTU_NEG_Phase, Coil));
                    // In CVP file mode the DMA3 log named by the controller is the data source;
                    // ValidateTest later reads the eye data through DataStreamService rather than
                    // from this file, but still requires the file to exist.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TTF_CVP_File)
                    {
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    }
                    else
                    {
                        // The modal prompt blocks until the operator confirms, so the path built
                        // on the next line is only used once the copy has been done.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    // Disarm the trigger before stopping the service; the live-scope branch uses
                    // the same order.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NA, false, GeneralRequest.N_A, SpecificRequest.N_A, 0);
                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    // Without a scope connection nothing is captured and no helper is stored,
                    // leaving ValidateTest without messages or a waveform path.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType Coil = CoilType.Mobile_PTU_Coil;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(Coil, true);
                        ObjComm.Start_Service(testCase.TestId, null, false, 0x000000DF);
                        // The single acquisition is armed after the service starts but before the
                        // test case starts, so the capture covers the device removal and placement
                        // that follow.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Received_Power_Packet, false, GeneralRequest.N_A, SpecificRequest.N_A, 0);
                        List<byte> AdditionalTestFuctions = new List<byte>();
                        AdditionalTestFuctions = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.MP_TX_COM_MOD_TC1d_Frequency_Modulation);
                        AdditionalTestFuctions.Add(3);
                        AdditionalTestFuctions.Add(0x10);
                        ObjComm.StartTestCase_V_1_3(1, Coil, SectionID.Additional_beyond_WPC_v_1_3_Requirements, true, true, AdditionalTestFuctions);
                        ObjComm.Pol_UserInteractions(TestAction.Remove_Device, CoilType.Profile_1, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Place_Device, Coil, true, false, false);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTU_NEG_Phase, Coil));

                        // The operator checks the scope screen and repeats the placement if needed
                        // before the waveform is saved, because SaveSignal only saves what the
                        // scope holds at that moment.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Saves channel "1" under shortTestID and returns the saved path through
                        // outloaction; a false status triggers the manual fallback.
                        bool status = ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction);
                        if (status == false)
                        {
                            // The fallback points outloaction at the same name the operator was
                            // asked to use, so File.Exists in ValidateTest succeeds only if the
                            // copy was actually made.
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", null, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NA, false, GeneralRequest.N_A, SpecificRequest.N_A, 0);
                        ObjComm.Stop_Service(testCase.TestId);
                    }
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                }
            }
            return bflag;
        }
        /// <summary>
        /// Grades the captured session into testCase.TestResultObject. Each missing prerequisite
        /// (calibration phase, waveform file, negotiation phase, SRQ/rpr, SRQ/fsk, RP/1 response)
        /// sets Tester_Fail with its own description, while a non-ACK reply to SRQ/fsk is a
        /// ComplianceFail. The boolean return is false on every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool returnvalue = false;

            try
            {
                // A timing failure already reported elsewhere is converted to INCOMPLETE and no
                // sub-results are produced.
                if (testCase.TestResultObject.TestResult == TestResult.EM_Timing_Unsatisfied)
                {
                    testCase.TestResultObject.TestResult = TestResult.INCOMPLETE;
                    return false;
                }
                // A result already at CompliancePass is left as is; grading only runs for any
                // other state.
                if (testCase.TestResultObject.TestResult != TestResult.CompliancePass)
                {
                    // Four sub-results numbered 1 to 4; Pt4 is always added once SRQ/fsk is found,
                    // while Pt1 to Pt3 are added only after an ACK and successful measurement.
                    QITestResult Pt1Obj = new QITestResult(string.Format("{0} : Difference of the average cycle lengths",this.testCase.TestDetailsfromSpecVersion._testID), 1);
                    QITestResult Pt2Obj = new QITestResult(string.Format("{0} : standard deviation of f_op", this.testCase.TestDetailsfromSpecVersion._testID), 2);
                    QITestResult Pt3Obj = new QITestResult(string.Format("{0} : standard deviation of f_mod", this.testCase.TestDetailsfromSpecVersion._testID), 3);
                    QITestResult Pt4Obj = new QITestResult(string.Format("{0} : Validate SRQ/fsk data packet fields", this.testCase.TestDetailsfromSpecVersion._testID), 4);
                    bool Testresult = false;
                    // The calibration phase is found by its Received Power packet; its index then
                    // bounds the search for the negotiation phase before it.
                    QIPhaseControl calPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.Received_Power_Packet, -1, MsgDecodedEnum.Received_Power_Value);
                    if (calPhase != null)
                    {
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData fSKEyeData = new FSKEyeData();
                            // Searches backwards from the calibration phase index, so only a
                            // negotiation phase that precedes calibration is used.
                            QIPhaseControl negoPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, calPhase.index);
                            if (negoPhase != null)
                            {
                                // The SRQ/rpr request is only checked for presence; its contents
                                // are not graded.
                                QIMsg SrqRprPkt = ObjComm.objhelper.GetExpectedQIMessage(negoPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Specific_Request, 2);
                                if (SrqRprPkt != null)
                                {
                                    QIMsg SrqFskPkt = ObjComm.objhelper.GetExpectedQIMessage(negoPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Specific_Request, 3);
                                    if (SrqFskPkt != null)
                                    {
                                        // Field checks on the SRQ/fsk packet are written into Pt4
                                        // before its pass or fail is decided by the response
                                        // below.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(Pt4Obj, SrqFskPkt, 3, -1, 2, 0, 0);
                                        QIMsg RecSrqFkPkt = ObjComm.objhelper.GetQImessageResponse(negoPhase.qIMsgs, SrqFskPkt, MsgDecodedEnum.N_A);
                                        if (RecSrqFkPkt != null)
                                        {
                                            // Only an ACK passes; any other response type fails
                                            // Pt4 and also stops the modulation measurements.
                                            if (RecSrqFkPkt.msgType == MsgType.ACK)
                                            {
                                                Testresult = true;
                                                Pt4Obj.UpdateTestResult(TestResult.CompliancePass);
                                            }
                                            else
                                            {
                                                Testresult = false;
                                                Pt4Obj.UpdateTestResult(TestResult.ComplianceFail);
                                            }
                                            Pt4Obj.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", RecSrqFkPkt.msgType, StaticHelpers.FormatTime(RecSrqFkPkt.dStartTime, Units.SECONDS)), -1);
                                        }
                                        else
                                        {
                                            Testresult = false;
                                            Pt4Obj.UpdateTestResult(TestResult.ComplianceFail);
                                            Pt4Obj.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun", -1);
                                        }
                                        // Pt4 is recorded whether it passed or failed, before the
                                        // measurement branch runs.
                                        testCase.TestResultObject.AddTest(Pt4Obj, true);

                                        // When the request was not acknowledged the whole test
                                        // becomes ComplianceFail, not Tester_Fail, because the
                                        // device under test answered but refused the requested FSK
                                        // parameters.
                                        if (Testresult)
                                        {
                                            QIMsg RecPwrProPkt1 = ObjComm.objhelper.GetExpectedQIMessage(calPhase.qIMsgs, MsgType.Received_Power_Packet, MsgDecodedEnum.Received_Power_Value, 1);
                                            QIMsg RPPkt1WithResponse = null;
                                            // Returns the first Received Power packet and, through
                                            // the out parameter, its response; the response's stop
                                            // time marks where the DMA3 eye-data window begins.
                                            QIMsg recPwrPkt1 = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(calPhase.qIMsgs, out RPPkt1WithResponse);
                                            if(RPPkt1WithResponse != null)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format(" STart time Considered for DMA3 data is {0}", RPPkt1WithResponse.dStopTime));
                                                List<FSKEyeData> fSKEyeDatalist = new List<FSKEyeData>();
                                                QISignalLane objsignal = new QISignalLane();
                                                // All three outputs start at zero and are
                                                // overwritten by GetFrequencyModulationDepth.
                                                double dDifferenceOfCycleLengths = 0, d_fop = 0, d_fmod = 0;
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TTF_CVP_File)
                                                {
                                                    if (recPwrPkt1 != null)
                                                    {
                                                        // When CheckForErrorResponse reports an error, this
                                                        // method adds no sub-results and falls through to
                                                        // return false.
                                                        if (!(ObjComm.objhelper.CheckForErrorResponse(recPwrPkt1, testCase)))
                                                        {
                                                            DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                                                            // The eye-data window runs from the end of the RP/1
                                                            // response to the start of the Received Power
                                                            // packet; the out parameter replaces the FSKEyeData
                                                            // created earlier.
                                                            dataStreamService.FormatFSKEyeData(RPPkt1WithResponse.dStopTime, recPwrPkt1.dStartTime, out fSKEyeData);
                                                            // Without any time periods there is nothing to
                                                            // measure, so a single Tester_Fail sub-result is
                                                            // added and the method returns early.
                                                            if (fSKEyeData != null && fSKEyeData.Timeperiods.Count > 0)
                                                            {
                                                                // CVP mode passes the decoded eye data; the scope
                                                                // branch below passes null and relies on edge
                                                                // crossings read from the waveform file instead.
                                                                objsignal.GetFrequencyModulationDepth(-15, out dDifferenceOfCycleLengths, out d_fop, out d_fmod, ModuleHelperTPR.scopeModeOfRun, fSKEyeData, null);
                                                                // The returned difference is negated before the
                                                                // range check; for example a returned 45.5 becomes
                                                                // -45.5, which lies in [-63.25, -30.25] and passes,
                                                                // while 25 becomes -25, above -30.25, and fails.
                                                                dDifferenceOfCycleLengths = -(dDifferenceOfCycleLengths);
                                                                if (dDifferenceOfCycleLengths >= -63.25 && dDifferenceOfCycleLengths <= -30.25) Pt1Obj.UpdateTestResult(TestResult.CompliancePass);
                                                                else Pt1Obj.UpdateTestResult(TestResult.ComplianceFail);
                                                                Pt1Obj.UpdateTestDesc("Difference of the average cycle lengths is :" + dDifferenceOfCycleLengths.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]", -1);
                                                                // RPPkt1WithResponse is non-null inside this branch,
                                                                // so the timestamp is always its stop time.
                                                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FSK_Difference_Of_Cycle_Length, RPPkt1WithResponse != null ? RPPkt1WithResponse.dStopTime.ToString() : null, dDifferenceOfCycleLengths, Measurement_Unit.Second, Measurement_Unit_Prefix.nanoseconds));

                                                                // The limit is inclusive: 8.0 ns passes and 8.01 ns
                                                                // fails; the same rule applies to f_mod below.
                                                                if (d_fop <= 8) Pt2Obj.UpdateTestResult(TestResult.CompliancePass);
                                                                else Pt2Obj.UpdateTestResult(TestResult.ComplianceFail);
                                                                Pt2Obj.UpdateTestDesc("standard deviation of f_op is :" + d_fop.ToString("#0.0#") + "ns Limit :[<=8ns]", -1);
                                                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FSK_Standard_Deviation, RPPkt1WithResponse != null ? RPPkt1WithResponse.dStopTime.ToString() : null, d_fop, Measurement_Unit.Second, Measurement_Unit_Prefix.nanoseconds));

                                                                if (d_fmod <= 8) Pt3Obj.UpdateTestResult(TestResult.CompliancePass);
                                                                else Pt3Obj.UpdateTestResult(TestResult.ComplianceFail);
                                                                Pt3Obj.UpdateTestDesc("standard deviation of f_mod is :" + d_fmod.ToString("#0.0#") + "ns Limit :[<=8ns]", -1);
                                                                // f_mod is stored under the same
                                                                // FSK_Standard_Deviation type as f_op, so the two
                                                                // measurements are distinguished only by their
                                                                // order, with f_op added first.
                                                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FSK_Standard_Deviation, RPPkt1WithResponse != null ? RPPkt1WithResponse.dStopTime.ToString() : null, d_fmod, Measurement_Unit.Second, Measurement_Unit_Prefix.nanoseconds));


                                                                // Sub-results 1 to 3 are added together after Pt4,
                                                                // so the report lists them in the order 4, 1, 2, 3.
                                                                testCase.TestResultObject.AddTest(Pt1Obj, true);
                                                                testCase.TestResultObject.AddTest(Pt2Obj, true);
                                                                testCase.TestResultObject.AddTest(Pt3Obj, true);
                                                            }
                                                            else
                                                            {
                                                                QITestResult Pt = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                                                Pt.UpdateTestResult(TestResult.Tester_Fail);
                                                                testCase.TestResultObject.AddTest(Pt, true);
                                                                return returnvalue;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // In CVP mode a missing first Received Power packet
                                                        // leaves no window end for the eye data, so the test
                                                        // reports Tester_Fail and returns.
                                                        QITestResult Pt = new QITestResult("Measurement data not found, verify setup and rerun", 0);
                                                        Pt.UpdateTestResult(TestResult.Tester_Fail);
                                                        testCase.TestResultObject.AddTest(Pt, true);
                                                        return returnvalue;
                                                    }
                                                }
                                                else
                                                {
                                                    // In scope and manual-file mode the waveform is read
                                                    // from outloaction, and edge crossings are found
                                                    // between the signal's high and low values across
                                                    // the whole data buffer before the depth
                                                    // calculation.
                                                    objsignal.ReadSignal(outloaction, (int)WaveForms.APBI.Frequencymodulation);
                                                    objsignal.UpdateEdgeCrossings(objsignal.m_Signal.HighValue, objsignal.m_Signal.LowValue, 0, objsignal.m_Signal.DataChunkBuffer.Length);
                                                    objsignal.GetFrequencyModulationDepth(-15, out dDifferenceOfCycleLengths, out d_fop, out d_fmod, ModuleHelperTPR.scopeModeOfRun, null, null);
                                                    dDifferenceOfCycleLengths = -(dDifferenceOfCycleLengths);
                                                    if (dDifferenceOfCycleLengths >= -63.25 && dDifferenceOfCycleLengths <= -30.25) Pt1Obj.UpdateTestResult(TestResult.CompliancePass);
                                                    else Pt1Obj.UpdateTestResult(TestResult.ComplianceFail);
                                                    Pt1Obj.UpdateTestDesc("Difference of the average cycle lengths is :" + dDifferenceOfCycleLengths.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]", -1);
                                                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FSK_Difference_Of_Cycle_Length, RPPkt1WithResponse != null ? RPPkt1WithResponse.dStopTime.ToString() : null, dDifferenceOfCycleLengths, Measurement_Unit.Second, Measurement_Unit_Prefix.nanoseconds));

                                                    if (d_fop <= 8) Pt2Obj.UpdateTestResult(TestResult.CompliancePass);
                                                    else Pt2Obj.UpdateTestResult(TestResult.ComplianceFail);
                                                    Pt2Obj.UpdateTestDesc("standard deviation of f_op is :" + d_fop.ToString("#0.0#") + "ns Limit :[<=8ns]", -1);
                                                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FSK_Standard_Deviation, RPPkt1WithResponse != null ? RPPkt1WithResponse.dStopTime.ToString() : null, d_fop, Measurement_Unit.Second, Measurement_Unit_Prefix.nanoseconds));

                                                    if (d_fmod <= 8) Pt3Obj.UpdateTestResult(TestResult.CompliancePass);
                                                    else Pt3Obj.UpdateTestResult(TestResult.ComplianceFail);
                                                    Pt3Obj.UpdateTestDesc("standard deviation of f_mod is :" + d_fmod.ToString("#0.0#") + "ns Limit :[<=8ns]", -1);
                                                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FSK_Standard_Deviation, RPPkt1WithResponse != null ? RPPkt1WithResponse.dStopTime.ToString() : null, d_fmod, Measurement_Unit.Second, Measurement_Unit_Prefix.nanoseconds));

                                                    testCase.TestResultObject.AddTest(Pt1Obj, true);
                                                    testCase.TestResultObject.AddTest(Pt2Obj, true);
                                                    testCase.TestResultObject.AddTest(Pt3Obj, true);

                                                }
                                            }
                                            else
                                            {
                                                // Without a response to RP/1 no start time for the
                                                // measurement window exists, so no modulation
                                                // measurement is attempted.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.", -1);
                                            }
                                        }
                                        else
                                        {
                                            testCase.TestResultObject.UpdateTestResult(TestResult.ComplianceFail);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet", -1);
                                        }
                                    }
                                    else
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet", -1);
                                    }
                                }
                                else
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet", -1);
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.", -1);
                            }
                        }
                        else if (!(testCase.TestResultObject.TestResult == TestResult.CompliancePass))
                        {
                            // Calibration was found but no waveform or log exists at outloaction,
                            // which covers both a missed manual copy and a capture that never ran.
                            testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once", -1);
                        }
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.", -1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during grading, such as missing captured messages, is logged with
                // the test id and turned into a Tester_Fail instead of propagating.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " -> ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements", -1);
            }
            return returnvalue;
        }


        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: a single expected Configuration message,
        /// with one text shown once it has arrived and another prompting the operator to adjust the
        /// coil while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgsList = new List<StatusMessageElement>();
            StatusMessageElement PTR1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.N_A);
            PTR1.strReceivedExpData = "Tester Sent Configuration Message";
            PTR1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            StatusMsgsList.Add(PTR1);
            return new StatusMessage(StatusMsgsList, 1);

        }
    }
}
