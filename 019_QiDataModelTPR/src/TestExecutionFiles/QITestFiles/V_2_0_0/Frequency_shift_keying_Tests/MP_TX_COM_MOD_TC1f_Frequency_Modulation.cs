/*
 * Runs and judges one frequency-modulation compliance case for a transmitter under test.
 * ExecuteTestcase drives the tester through coil selection, service start, a custom
 * specific-request sequence and operator coil prompts. It stores the collected message log in
 * qIvalidationhelpers and records in outloaction where the modulated data ends up: a DMA3 log, a
 * scope-saved file or a manually copied .wfm. ValidateTest must run afterwards on the same
 * instance, because it reads the first helper entry and that path. It walks from the calibration
 * phase back to the negotiation phase to check the FSK request and its reply, and only then
 * measures against fixed limits.
 */
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Test-case class driven through TCExecutionAbstract. The outloaction field and the inherited
    /// qIvalidationhelpers are filled by ExecuteTestcase and read by ValidateTest, so both calls
    /// must happen on one instance in that order.
    /// </summary>
    public class MP_TX_COM_MOD_TC1f_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the captured waveform or DMA3 log, written only by ExecuteTestcase and tested
        /// with File.Exists in ValidateTest. While it is still empty that check is false, and
        /// validation reports missing log files.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name of this case. It is the base name of the manually copied waveform
        /// (shortTestID + ".wfm") and the name handed to the scope's SaveSignal.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC1f_Frequency_Modulation);

        /// <summary>
        /// Captures data only for a selected case and picks one of two routes by scope mode. Both
        /// DMA detector modes record through the tester's packet trigger without driving the scope;
        /// every other mode needs a connected scope and arms a single acquisition first.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bExecuted = false;
            // Unselected cases skip all hardware steps; ValidateTest later turns their NotSelected
            // result into NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Both DMA detector modes share this sequence and differ only in the path stored
                // for the captured data, chosen below.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA_Detector || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA_Detector_MP_OOK)
                {
                    // The same coil value is passed to CoilSelection, StartTestCase_V_1_3, the
                    // remove prompt and the validation helper within this branch.
                    CoilType ct = CoilType.Large_coil_Mobile_Ref_1_757_Ohm;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(ct, true, true);
                    // Opened with the test id and closed by Stop_Service at the end of this
                    // branch, so every trigger, request and prompt in between runs inside that
                    // service session.
                    ObjComm.Start_Service(testCase.TestId, null, false, 223);
                    // Arms the packet trigger for TestStart_GA9x51 before StartTestCase_V_1_3
                    // sends the request sequence. The same call is repeated with default(MsgType)
                    // once the data has been taken.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.TestStart_GA9x51, false, GeneralRequest.Message_Received, SpecificRequest.QiSendsNext_DebugInfoRequest, 0, 0);

                    // Request payload: the bytes EnumDecodeV_1_3 returns for the SpecificRequest
                    // entry, with two fixed bytes appended in this order. The list created here is
                    // replaced by the returned list before anything is added.
                    List<byte> lst = new List<byte>();
                    lst = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SpecificRequest, -1);
                    lst.Add(0x03);
                    lst.Add(0x18);
                    // Starts the open-loop modulation section with that payload under spec version
                    // 2.0.0. ValidateTest later looks for the resulting specific-request messages
                    // in the negotiation phase.
                    ObjComm.StartTestCase_V_1_3(1, ct, SectionID.OpenLoop_Mod, true, true, lst, false, -1, true, 0, false, false, -1, QISpecVersion.Ver_2_0_0);
                    // The operator is asked to place the reference coil and then to remove the
                    // selected coil. Both prompts finish before the message wait starts.
                    ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Mobile_Ref_1_757_Ohm_, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, ct, true, false, false);
                    // Waits for the expected messages, bounded by the five-minute timing
                    // parameter. While waiting it shows the Configuration prompt built by
                    // AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Stores the collected messages with the coil. ValidateTest reads only index
                    // 0, so this must be the first helper entry for the case.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), ct));
                    // In MP OOK mode the data is later streamed, and only the DMA3 log named by
                    // AppController.DMA3Filename must exist. In plain DMA mode the operator copies
                    // the scope waveform by hand to DirSignalPath as shortTestID.wfm, and that
                    // path is stored.
                    if(ModuleHelperTPR.scopeModeOfRun==ModeOfRunningScope.DMA_Detector_MP_OOK)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename+ "_DMA3.log";
                    else
                    {                            
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    // Re-issues the trigger call with default(MsgType) after capture, matching the
                    // arming call above, before the service is stopped.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, default(MsgType), false, GeneralRequest.Message_Received, SpecificRequest.QiSendsNext_DebugInfoRequest, 0, 0);
                    ObjComm.Stop_Service(testCase.TestId, null, false);
                }
                else
                {
                    // Without a scope connection nothing is captured and outloaction keeps its
                    // earlier value; the operator only sees the setup message.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType ct = CoilType.Large_coil_Mobile_Ref_1_757_Ohm;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(ct, true, true);
                        ObjComm.Start_Service(testCase.TestId, null, false, 223);
                        // Arms and waits for a single scope acquisition before the packet trigger
                        // and the request sequence are issued.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.TestStart_GA9x51, false, GeneralRequest.Message_Received, SpecificRequest.QiSendsNext_DebugInfoRequest, 0, 0);

                        List<byte> lst = new List<byte>();
                        lst = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SpecificRequest, -1);
                        lst.Add(0x03);
                        lst.Add(0x18);
                        ObjComm.StartTestCase_V_1_3(1, ct, SectionID.OpenLoop_Mod, true, true, lst, false, -1, true, 0, false, false, -1, QISpecVersion.Ver_2_0_0);
                        ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Mobile_Ref_1_757_Ohm_, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, ct, true, false, false);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), ct));
                        // The operator confirms the scope holds a capture and re-seats the coil if
                        // it does not, before the waveform is saved.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                        // SaveSignal on channel "1" reports the saved path through outloaction. On
                        // a false return the operator copies the file by hand, and the path is
                        // rebuilt as DirSignalPath + shortTestID + ".wfm"; for example, short name
                        // X gives DirSignalPath + "X.wfm".
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))                            
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n"+ FWAppObj.FWHost.DirSignalPath+" as "+ shortTestID+".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, default(MsgType), false, GeneralRequest.Message_Received, SpecificRequest.QiSendsNext_DebugInfoRequest, 0, 0);
                        ObjComm.Stop_Service(testCase.TestId, null, false);
                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                }
            }
            return bExecuted;
        }

        /// <summary>
        /// Judges the captured data through a chain of lookups: the calibration phase with a
        /// Debug_Info TestStart message, the file on disk, the preceding negotiation phase, both
        /// specific requests and an FSK_Parameters reply. The first missing link sets Error or FAIL
        /// on the whole case and ends the checks. The three measurements are computed only after
        /// every link is found.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bValidated = false;
            try
            {
                // A case that ExecuteTestcase skipped is reported as not executed instead of being
                // validated.
                if (testCase.TestResultObject.TestResult == TestResult.NotSelected)
                {
                    testCase.TestResultObject.TestResult = TestResult.NOT_EXECUTED;
                    return false;
                }

                // A result already at PASS is left untouched, and nothing below runs.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // All four sub-results are created up front but are added only where a branch
                    // reaches them. testObj10 is added once the FSK reply is checked; the other
                    // three are added only after measurements exist.
                    QITestResult testObj1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult testObj2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult testObj3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);
                    QITestResult testObj10 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);

                    bool NRresponseReceived = false;
                    // Finds the calibration phase whose messages include TestStart_GA9x51 decoded
                    // as Debug_Info. Its index anchors the negotiation-phase search, and its
                    // messages supply the RP/1 packet for the measurement window.
                    QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.TestStart_GA9x51, -1, MsgDecodedEnum.Debug_Info, false);
                    if (qIPhase != null)
                    {
                        // Required even in the DMA3 stream route, where the measurements come from
                        // the data streamer rather than from this file.
                        if (File.Exists(outloaction))
                        {
                            // Takes the negotiation phase that comes before the calibration phase
                            // at qIPhase.index; both specific requests are searched for in its
                            // messages.
                            QIPhaseControl qiPhase1 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase.index);
                            if (qiPhase1 != null)
                            {
                                // This request must be present; when it is missing the case is
                                // reported as lacking the SRQ/rpr packet.
                                QIMsg RPRMsg = ObjComm.objhelper.GetExpectedQIMessage(qiPhase1.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Specific_Request, 2);
                                if (RPRMsg != null)
                                {
                                    // Request reported as SRQ/fsk. VerifySpecificRequest_V2_0
                                    // checks its fields into testObj10, and the reply check below
                                    // then overwrites that result.
                                    QIMsg SRQfskMsg = ObjComm.objhelper.GetExpectedQIMessage(qiPhase1.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Specific_Request, 3);
                                    if (SRQfskMsg != null)
                                    {
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(testObj10, SRQfskMsg, 3);

                                        //search and update Packet character test results with new TestResult class
                                        QIMsg tempusg = ObjComm.objhelper.GetQImessageResponse(qiPhase1.qIMsgs, SRQfskMsg, MsgDecodedEnum.CEP_PTx_In);
                                        if (tempusg != null)
                                        {
                                            // Only an FSK_Parameters reply passes and unlocks the
                                            // measurements. Any other reply type fails testObj10,
                                            // and a missing reply fails it with a setup hint; in
                                            // every case testObj10 is added before the gate below.
                                            if (tempusg.msgType == MsgType.FSK_Parameters)
                                            {
                                                NRresponseReceived = true;
                                                testObj10.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                NRresponseReceived = false;
                                                testObj10.UpdateTestResult(TestResult.FAIL);
                                            }
                                            // The description records the reply type and its start
                                            // time, formatted in milliseconds.
                                            testObj10.UpdateTestDesc(String.Format("Received {0} response for SRQ/fsk packet at {1}", tempusg.msgType, StaticHelpers.FormatTime(tempusg.dStartTime, Units.Time_millisec)));
                                        }
                                        else
                                        {
                                            NRresponseReceived = false;
                                            testObj10.UpdateTestResult(TestResult.FAIL);
                                            testObj10.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        testCase.TestResultObject.AddTest(testObj10);

                                        // Without an FSK_Parameters reply the whole case fails as
                                        // not supporting the requested FSK parameters, and no
                                        // measurement is made.
                                        if (NRresponseReceived)
                                        {
                                            QIMsg measurementMsg = ObjComm.objhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.TestStart_GA9x51, MsgDecodedEnum.Debug_Info);
                                            QIMsg powerPacket;
                                            // Returns the RP/1 message and, through powerPacket,
                                            // the power packet found with it.
                                            // powerPacket.dStopTime starts the measurement window
                                            // and is also the timestamp attached to each recorded
                                            // measurement.
                                            QIMsg RP1msg = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(qIPhase.qIMsgs, out powerPacket);
                                            if (powerPacket != null)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, String.Format(" STart time Considered for DMA3 data is {0}", powerPacket.dStopTime));
                                                FSKEyeData fskData = new FSKEyeData();
                                                QISignalLane _QISignalLane = new QISignalLane();
                                                // The measurement outputs start at zero and are
                                                // written by GetFrequencyModulationDepth.
                                                double absd_op = 0.0;
                                                double std_op = 0.0;
                                                double std_mod = 0.0;
                                                // Only MP OOK mode measures from streamed eye data;
                                                // every other mode, including plain DMA detector
                                                // mode, reads the saved waveform file.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA_Detector_MP_OOK)
                                                {
                                                    if (RP1msg != null)
                                                    {
                                                        // When CheckForErrorResponse (which is given
                                                        // testCase) reports an error reply, the measurement
                                                        // is skipped and no sub-result is added here.
                                                        bool isErrorResponse = ObjComm.objhelper.CheckForErrorResponse(RP1msg, testCase);
                                                        if (!isErrorResponse)
                                                        {
                                                            DataStreamService objDatastremer = DataStreamService.getDatastreamerServiceObj(false);
                                                            // Eye data is cut from the stream between the power
                                                            // packet's stop time and the RP/1 start time. For
                                                            // example, a stop of 1.20 and a start of 1.45 give a
                                                            // window 0.25 long in the same time unit.
                                                            objDatastremer.FormatFSKEyeData(powerPacket.dStopTime, RP1msg.dStartTime, out fskData);
                                                            // A null result or an empty time-period list means
                                                            // no cycles were captured. An Error sub-result is
                                                            // added, and validation returns without the three
                                                            // measurement results.
                                                            if (fskData != null && fskData.Timeperiods.Count > 0)
                                                            {
                                                                // Computes the cycle-length difference and both
                                                                // standard deviations from the eye data, with the
                                                                // final argument null.
                                                                _QISignalLane.GetFrequencyModulationDepth(-15, out absd_op, out std_op, out std_mod, ModuleHelperTPR.scopeModeOfRun, fskData, null);
                                                                // The returned difference is negated before the
                                                                // range check. A returned 40 ns becomes -40 and
                                                                // passes the [-63.25, -30.25] ns window, while a
                                                                // returned -40 becomes 40 and fails. The negated
                                                                // value is also the one described and recorded.
                                                                absd_op = -absd_op;
                                                                if (absd_op >= -63.25 && absd_op <= -30.25)
                                                                    testObj1.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    testObj1.UpdateTestResult(TestResult.FAIL);
                                                                testObj1.UpdateTestDesc("Difference of the average cycle lengths is :" + absd_op.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.fskabsolutedifferenceofcyclelength, powerPacket != null ? powerPacket.dStopTime.ToString() : null, absd_op, Measurement_Unit.Time, Measurement_Unit_Prefix.nano));

                                                                // Both deviation limits are inclusive: 8.0 ns passes
                                                                // and 8.01 ns fails. The #0.0# format prints one or
                                                                // two decimals, so 7.456 shows as 7.46 and 3 shows
                                                                // as 3.0.
                                                                if (std_op <= 8) testObj2.UpdateTestResult(TestResult.PASS); else testObj2.UpdateTestResult(TestResult.FAIL);
                                                                testObj2.UpdateTestDesc("standard deviation of f_op is :" + std_op.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Modulationfrequencytolernace, powerPacket != null ? powerPacket.dStopTime.ToString() : null, std_op, Measurement_Unit.Time, Measurement_Unit_Prefix.nano));

                                                                if (std_mod <= 8) testObj3.UpdateTestResult(TestResult.PASS); else testObj3.UpdateTestResult(TestResult.FAIL);
                                                                testObj3.UpdateTestDesc("standard deviation of f_mod is :" + std_mod.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Modulationfrequencytolernace, powerPacket != null? powerPacket.dStopTime.ToString() : null, std_mod, Measurement_Unit.Time, Measurement_Unit_Prefix.nano));
                                                                // The three results are added in fixed order, after
                                                                // all three measurements are recorded.
                                                                testCase.TestResultObject.AddTest(testObj1);
                                                                testCase.TestResultObject.AddTest(testObj2);
                                                                testCase.TestResultObject.AddTest(testObj3);
                                                            }
                                                            else
                                                            {
                                                                QITestResult et = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                                                et.UpdateTestResult(TestResult.Error);
                                                                testCase.TestResultObject.AddTest(et);
                                                                return bValidated;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached when the power packet was found but no
                                                        // RP/1 message came with it; an Error sub-result is
                                                        // added and validation returns.
                                                        QITestResult et = new QITestResult("Measurement data not found, verify setup and rerun", 0);
                                                        et.UpdateTestResult(TestResult.Error);
                                                        testCase.TestResultObject.AddTest(et);
                                                        return bValidated;
                                                    }
                                                }
                                                else
                                                {
                                                    // In the scope path the three measurements are
                                                    // computed from the saved file and judged and
                                                    // recorded as in the stream path above.
                                                    _QISignalLane.ReadSignal(outloaction, 45);
                                                    // Uses the high and low levels and the data buffer
                                                    // loaded by ReadSignal, scanning the whole buffer
                                                    // from index 0 to its length.
                                                    _QISignalLane.UpdateEdgeCrossings(_QISignalLane.m_Signal.HighValue, _QISignalLane.m_Signal.LowValue, 0L, _QISignalLane.m_Signal.DataChunkBuffer.Length);
                                                    // Same computation as the stream route, but the
                                                    // eye-data argument is null, so the values come from
                                                    // the loaded signal lane.
                                                    _QISignalLane.GetFrequencyModulationDepth(-15, out absd_op, out std_op, out std_mod, ModuleHelperTPR.scopeModeOfRun, null, null);
                                                    // Negated and judged exactly as in the stream route;
                                                    // for example, a returned 50 ns becomes -50 and
                                                    // passes.
                                                    absd_op = -absd_op;
                                                    if (absd_op >= -63.25 && absd_op <= -30.25)
                                                        testObj1.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        testObj1.UpdateTestResult(TestResult.FAIL);
                                                    testObj1.UpdateTestDesc("Difference of the average cycle lengths is :" + absd_op.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.fskabsolutedifferenceofcyclelength, powerPacket != null ? powerPacket.dStopTime.ToString() : null, absd_op, Measurement_Unit.Time, Measurement_Unit_Prefix.nano));

                                                    if (std_op <= 8) testObj2.UpdateTestResult(TestResult.PASS); else testObj2.UpdateTestResult(TestResult.FAIL);
                                                    testObj2.UpdateTestDesc("standard deviation of f_op is :" + std_op.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Modulationfrequencytolernace, powerPacket != null ? powerPacket.dStopTime.ToString() : null, std_op, Measurement_Unit.Time, Measurement_Unit_Prefix.nano));

                                                    if (std_mod <= 8) testObj3.UpdateTestResult(TestResult.PASS); else testObj3.UpdateTestResult(TestResult.FAIL);
                                                    testObj3.UpdateTestDesc("standard deviation of f_mod is :" + std_mod.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Modulationfrequencytolernace, powerPacket != null ? powerPacket.dStopTime.ToString() : null, std_mod, Measurement_Unit.Time, Measurement_Unit_Prefix.nano));
                                                    testCase.TestResultObject.AddTest(testObj1);
                                                    testCase.TestResultObject.AddTest(testObj2);
                                                    testCase.TestResultObject.AddTest(testObj3);
                                                }
                                            }
                                            else
                                            {
                                                // A missing power packet marks the whole case as
                                                // Error, and none of the three measurement results
                                                // is added.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }
                        }
                        else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            // A missing file marks the whole case as Error before any packet
                            // lookup.
                            testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                        }
                    }
                    else
                    {
                        // Without the calibration phase there is no anchor for the later searches,
                        // so the case is set to Error straight away.
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the lookups or measurements is logged with the test id
                // and turns the whole case into an Error with a generic description.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return bValidated;
        }

        /// <summary>
        /// Builds the status prompt that waitforvalidMsgs shows while waiting. It holds one element
        /// for a Configuration message decoded as CEP_PTx_In, with separate texts for when the
        /// tester has sent it and when it has not yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            StatusMessage res;
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            lst.Add(new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.CEP_PTx_In) { strReceivedExpData = "Tester Sent Configuration Message", strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !" });
            res = new StatusMessage(lst, 1);
            return res;
        }

        /// <summary>
        /// Does no setup; the fields get their values from their initializers.
        /// </summary>
        public MP_TX_COM_MOD_TC1f_Frequency_Modulation()
        {
        }
    }
}
