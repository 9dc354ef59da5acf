/*
 * Runs and grades a frequency-shift-keying compliance test case with an HPP coil. ExecuteTestcase
 * drives the tester through one session, keeps the collected messages in qIvalidationhelpers, and
 * stores in outloaction the path of the captured signal, either a data-stream log or a .wfm scope
 * waveform depending on scopeModeOfRun. ValidateTest reads that shared state later, so
 * ExecuteTestcase must run first on the same object. Validation finds the calibration and
 * negotiation phases, checks that the SRQ/fsk request got an _FF93 response, and then measures the
 * cycle-length difference and two standard deviations against fixed limits, adding each outcome as
 * a sub-result and a measurement.
 */
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using static QiDataModelTPR.ModuleHelperTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Test case driven through the TCExecutionAbstract overrides: ExecuteTestcase captures and
    /// ValidateTest judges; AddStatusMsgs supplies the message ExecuteTestcase waits for.
    /// </summary>
    public class MP_TX_COM_MOD_TC4b_frequency_modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the captured signal, set by ExecuteTestcase and checked with File.Exists in
        /// ValidateTest; it stays empty if no capture branch ran.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short test name used as the waveform file name (shortTestID + ".wfm") and as the name
        /// handed to the scope save, so manual and automatic saves agree.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC4b_frequency_modulation);

        /// <summary>
        /// Only selected test cases do anything; the mode decides whether the packet-trigger
        /// data-stream path or the oscilloscope path is used.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isSuccess = false;

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Atlas_Validation and DMM_Item234_setup share the same tester sequence and differ
                // only in where the signal file comes from.
                if (scopeModeOfRun == ModeOfRunningScope.Atlas_Validation || scopeModeOfRun == ModeOfRunningScope.DMM_Item234_setup)
                {
                    CoilType type = CoilType.HPP;
                    // Coil selection happens before Start_Service so the session starts with the
                    // HPP coil in place.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(type, true, true);

                    // Paired with Stop_Service at the end of this branch; both use the same
                    // TestId.
                    ObjComm.Start_Service(testCase.TestId);

                    // Armed on _FF71 before the test starts; ValidateTest later looks for a
                    // calibration phase holding an _FF71 PICOSCOPEPKTTRIGGER message, so that
                    // lookup depends on this trigger.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._FF71);
                    List<byte> bytes = new List<byte>();
                    // The decoded enum bytes come first, and the two values appended next follow
                    // them in this order; the whole list is the last argument to
                    // StartTestCase_V_1_3.
                    bytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.AVPtoBSU_420Khz);
                    bytes.Add(3);
                    bytes.Add(23);
                    // Unlike the scope branch, this start call carries the byte list built above.
                    ObjComm.StartTestCase_V_1_3(1, type, SectionID.QiCompliance_v_2_0, true, true, bytes);

                    // The first interaction uses CoilType.MP_A1 with its own flags, and only then
                    // is the HPP coil placed by the next call.
                    ObjComm.Pol_UserInteractions(TestAction.NoUserIntervention_ExitLPEMode, CoilType.MP_A1, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place, type);
                    // Blocks until the messages described by AddStatusMsgs arrive or the
                    // five-minute timing parameter runs out.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The snapshot stored here is read as qIvalidationhelpers[0] by ValidateTest,
                    // so it has to be the first helper added.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, type));
                    if (scopeModeOfRun == ModeOfRunningScope.DMM_Item234_setup)
                    {
                        // The path is joined by plain string concatenation, so DirSignalPath must
                        // already end with a separator for the log to be found later.
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    }
                    else
                    {
                        // The user is told to save the waveform as shortTestID + ".wfm" in
                        // DirSignalPath; the path set next must match that name, because
                        // ValidateTest only checks that the file exists.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "");
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }

                    // Called without a message type once the messages are collected, then the
                    // service is stopped.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false);
                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    // Without a scope connection only a message is shown, outloaction is not set
                    // here, and ValidateTest later reports the missing capture.
                    if (ScopeControl.ScopeConnectionStatus == true)
                    {
                        CoilType type = CoilType.HPP;

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(type, true, true);

                        ObjComm.Start_Service(testCase.TestId);
                        // A single acquisition is armed and waited on before the test starts, so
                        // the scope is ready when the coil signal appears.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();

                        // Same _FF71 trigger as the other branch, which keeps the
                        // calibration-phase lookup in ValidateTest valid for both modes.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._FF71);
                        // The scope branch starts the test without the extra byte list.
                        ObjComm.StartTestCase_V_1_3(1, type, SectionID.QiCompliance_v_2_0, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.NoUserIntervention_ExitLPEMode, CoilType.MP_A1, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Place, type);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, type));
                        // The user confirms the scope caught the signal and can re-place the coil
                        // until it does, before the waveform is saved.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                        // SaveSignal writes the saved path for channel "1" into outloaction; if it
                        // returns false the manual copy prompt runs and the path is rebuilt from
                        // DirSignalPath and shortTestID.
                        if (ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction) == false)
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // Waits for the scope again before the trigger is released and the service
                        // stopped.
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false);
                        ObjComm.Stop_Service(testCase.TestId);
                    }
                    else
                    {
                        // Only a message is shown here; no test result is changed by
                        // ExecuteTestcase.
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                }

            }
            return isSuccess;
        }

        /// <summary>
        /// Grades the results captured by ExecuteTestcase; each missing step in the chain sets
        /// _Error_from_BSUT or FAIL with a description instead of throwing.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isSuccess = false;
            try
            {
                // NA means the test never ran; it is marked _Error_Not_Executed and validation
                // stops.
                if (testCase.TestResultObject.TestResult == TestResult.NA)
                {
                    testCase.TestResultObject.TestResult = TestResult._Error_Not_Executed;
                    return false;
                }
                // A result that is already PASS is left as it is and none of the checks below run.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // The second constructor argument numbers the sub-results 1 to 4; their names
                    // are prefixed with the spec test ID.
                    QITestResult differenceofthecycleLengths = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult fopstndvtn = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult fmodstndvtn = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);

                    QITestResult SRQfskPacketField = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);
                    bool isValidSRQfsk = false;

                    // Finds the calibration phase that holds the _FF71 PICOSCOPEPKTTRIGGER message
                    // armed during execution; all later lookups start from this phase.
                    QIPhaseControl calibartionalstphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType._FF71, -1, MsgDecodedEnum.PICOSCOPEPKTTRIGGER);
                    if (calibartionalstphase != null)
                    {
                        // When the capture file is missing, the else-if below records a log-file
                        // error instead.
                        if (File.Exists(outloaction))
                        {

                            FSKEyeData fSKEyeData = new FSKEyeData();
                            // The negotiation phase searched is the one before the calibration
                            // phase's index, where the SRQ requests are expected.
                            QIPhaseControl negotiationalstphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, calibartionalstphase.index);
                            if (negotiationalstphase != null)
                            {
                                // The SRQ message selected with 2 only has to exist; the one
                                // selected with 3 is the SRQ/fsk request that gets checked.
                                QIMsg srqrpr = ObjComm.objhelper.GetExpectedQIMessage(negotiationalstphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SPECIFIC_REQUEST_PACKET, 2);
                                if (srqrpr != null)
                                {
                                    QIMsg srqfskmsg = ObjComm.objhelper.GetExpectedQIMessage(negotiationalstphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SPECIFIC_REQUEST_PACKET, 3);
                                    if (srqfskmsg != null)
                                    {

                                        // Field checks on the SRQ/fsk request are written into
                                        // SRQfskPacketField; its pass or fail is then set from the
                                        // response type below.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(SRQfskPacketField, srqfskmsg, 3);
                                        QIMsg srqFSKdatapkt = ObjComm.objhelper.GetQImessageResponse(negotiationalstphase.qIMsgs, srqfskmsg, MsgDecodedEnum.TESTER_SENT_FSK_CONFIGURATION_PACKET);

                                        if (srqFSKdatapkt != null)
                                        {
                                            // Only an _FF93 response counts as acceptance; any
                                            // other message type fails the sub-result and skips
                                            // the measurements.
                                            if (srqFSKdatapkt.msgType == MsgType._FF93)
                                            {
                                                isValidSRQfsk = true;
                                                SRQfskPacketField.UpdateTestResult(TestResult.PASS);

                                            }
                                            else
                                            {
                                                isValidSRQfsk = false;
                                                SRQfskPacketField.UpdateTestResult(TestResult.FAIL);

                                            }
                                            // The description names the response type and its
                                            // start time formatted in seconds.
                                            SRQfskPacketField.UpdateTestDesc("Received " + srqFSKdatapkt.msgType + " response for SRQ/fsk packet at " + StaticHelpers.FormatTime(srqFSKdatapkt.dStartTime, Units.SECONDS));
                                        }
                                        else
                                        {
                                            isValidSRQfsk = false;
                                            SRQfskPacketField.UpdateTestResult(TestResult.FAIL);
                                            SRQfskPacketField.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        // Added whether it passed or failed, so the report shows
                                        // the SRQ/fsk outcome even when measurements are skipped.
                                        testCase.TestResultObject.AddTest(SRQfskPacketField);
                                        // A rejected SRQ/fsk request leads to the whole test being
                                        // set to FAIL below, with no measurements.
                                        if (isValidSRQfsk == true)
                                        {

                                            QIMsg PingMsg = ObjComm.objhelper.GetExpectedQIMessage(calibartionalstphase.qIMsgs, MsgType._FF71, MsgDecodedEnum.PICOSCOPEPKTTRIGGER, 1);
                                            // Filled by the out parameter of the next call; it
                                            // marks the end of the power message and starts the
                                            // measurement window.
                                            QIMsg outPowermsg = null;

                                            ///check whether received parameter is proper power value or Pv_error
                                            QIMsg RPpkt_1 = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(calibartionalstphase.qIMsgs, out outPowermsg);

                                            // Without this message there is no window start, so
                                            // the test is marked with an RP/1 packet error.
                                            if (outPowermsg != null)
                                            {
                                                // Logs the stop time used as the start of the
                                                // data-stream window.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Always, string.Format(" STart time Considered for DMA3 data is {0}", outPowermsg.dStopTime));

                                                QISignalLane QISignalLane = new QISignalLane();
                                                double averageCyclelengthsdiff = default;
                                                double fopstndvtnvalue = default;
                                                double fmodstndvtnvalue = default;

                                                // The data-stream mode measures from a time window
                                                // of streamed data instead of reading a scope file.
                                                if (scopeModeOfRun == ModeOfRunningScope.DMM_Item234_setup)
                                                {

                                                    if (RPpkt_1 != null)
                                                    {
                                                        // When CheckForErrorResponse reports an error
                                                        // response, this branch adds no measurement
                                                        // sub-results.
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(RPpkt_1, testCase))
                                                        {
                                                            DataStreamService DMA3Load = DataStreamService.getDatastreamerServiceObj(false);
                                                            // The window runs from the power message's stop time
                                                            // to the RP/1 packet's start time, and the timing
                                                            // data is returned in fSKEyeData.
                                                            DMA3Load.FormatFSKEyeData(outPowermsg.dStopTime, RPpkt_1.dStartTime, out fSKEyeData);
                                                            // At least one time period is needed; otherwise a
                                                            // single error sub-result is added and validation
                                                            // returns early.
                                                            if (fSKEyeData != null && fSKEyeData.Timeperiods.Count > 0)
                                                            {
                                                                QISignalLane.GetFrequencyModulationDepth(125, out averageCyclelengthsdiff, out fopstndvtnvalue, out fmodstndvtnvalue, scopeModeOfRun, fSKEyeData);
                                                                // The limits are inclusive: 249 and 282 pass, while
                                                                // 248.9 or 282.1 fail.
                                                                if (averageCyclelengthsdiff >= 249 && averageCyclelengthsdiff <= 282)
                                                                    differenceofthecycleLengths.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    differenceofthecycleLengths.UpdateTestResult(TestResult.FAIL);
                                                                // The "#0.0#" format keeps one to two decimals, so
                                                                // 265 shows as "265.0" and 265.456 as "265.46".
                                                                differenceofthecycleLengths.UpdateTestDesc("Difference of the average cycle lengths is :" + averageCyclelengthsdiff.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");

                                                                // The measurement is keyed by the power message's
                                                                // stop time as a string and stored in seconds with a
                                                                // nano prefix.
                                                                testCase.m_MeasurementObj.Add(UpdateMeasurementObj(MeasurementType_C3_TPR.FSK_CyclePeriodDeviation,
                                                                    outPowermsg != null ? outPowermsg.dStopTime.ToString() : null
                                                                    , averageCyclelengthsdiff, Measurement_Unit.Second, prefix: Measurement_Unit_Prefix.Nano));

                                                                // Inclusive limit: 20 passes and 20.1 fails.
                                                                if (fopstndvtnvalue <= 20)
                                                                    fopstndvtn.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    fopstndvtn.UpdateTestResult(TestResult.FAIL);
                                                                fopstndvtn.UpdateTestDesc("standard deviation of f_op is :" + fopstndvtnvalue.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                                testCase.m_MeasurementObj.Add(UpdateMeasurementObj(MeasurementType_C3_TPR.fop_StnDeviation
                                                                   , outPowermsg != null ? outPowermsg.dStopTime.ToString() : null
                                                                    , fopstndvtnvalue, Measurement_Unit.Second, prefix: Measurement_Unit_Prefix.Nano));


                                                                // Same inclusive limit of 20 as for f_op.
                                                                if (fmodstndvtnvalue <= 20)
                                                                    fmodstndvtn.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    fmodstndvtn.UpdateTestResult(TestResult.FAIL);
                                                                fmodstndvtn.UpdateTestDesc("standard deviation of f_mod is :" + fmodstndvtnvalue.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                                testCase.m_MeasurementObj.Add(UpdateMeasurementObj(MeasurementType_C3_TPR.fop_StnDeviation,
                                                                   outPowermsg != null ? outPowermsg.dStopTime.ToString() : null
                                                                    , fmodstndvtnvalue, Measurement_Unit.Second, prefix: Measurement_Unit_Prefix.Nano));


                                                                // The three measurement sub-results are added only
                                                                // after all three are judged, in the order of their
                                                                // numbers.
                                                                testCase.TestResultObject.AddTest(differenceofthecycleLengths);
                                                                testCase.TestResultObject.AddTest(fopstndvtn);
                                                                testCase.TestResultObject.AddTest(fmodstndvtn);

                                                            }
                                                            else
                                                            {
                                                                // Reached when the data-stream window produced no
                                                                // time periods; validation stops here.
                                                                QITestResult data = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                                                data.UpdateTestResult(TestResult._Error_from_BSUT);
                                                                testCase.TestResultObject.AddTest(data);
                                                                return isSuccess;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached when no RP/1 packet was returned alongside
                                                        // the power message.
                                                        QITestResult data = new QITestResult("Measurement data not found, verify setup and rerun", 0);
                                                        data.UpdateTestResult(TestResult._Error_from_BSUT);
                                                        testCase.TestResultObject.AddTest(data);
                                                        return isSuccess;
                                                    }
                                                }
                                                else
                                                {
                                                    // In the scope branch the waveform is read and the
                                                    // three values are judged, described, measured and
                                                    // added to the test case as in the data-stream branch.
                                                    QISignalLane.ReadSignal(outloaction);
                                                    // Edge crossings are found between the signal's high
                                                    // and low values over the whole buffer, from 0 to
                                                    // its length; this has to follow ReadSignal and come
                                                    // before the measurement call.
                                                    QISignalLane.UpdateEdgeCrossings(QISignalLane.m_Signal.HighValue, QISignalLane.m_Signal.LowValue
                                                        , 0, QISignalLane.m_Signal.DataChunkBuffer.Length);
                                                    // With no eye data passed, the measurement relies on
                                                    // the signal and crossings loaded into this lane.
                                                    QISignalLane.GetFrequencyModulationDepth(125, out averageCyclelengthsdiff, out fopstndvtnvalue, out fmodstndvtnvalue, scopeModeOfRun);
                                                    // Same inclusive limits as in the data-stream
                                                    // branch.
                                                    if (averageCyclelengthsdiff >= 249 && averageCyclelengthsdiff <= 282)
                                                        differenceofthecycleLengths.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        differenceofthecycleLengths.UpdateTestResult(TestResult.FAIL);
                                                    differenceofthecycleLengths.UpdateTestDesc("Difference of the average cycle lengths is :" + averageCyclelengthsdiff.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                    // The check on outPowermsg above guarantees it is
                                                    // non-null here, so its stop time can be used
                                                    // directly.
                                                    testCase.m_MeasurementObj.Add(UpdateMeasurementObj(MeasurementType_C3_TPR.FSK_CyclePeriodDeviation,
                                                        outPowermsg.dStopTime.ToString(), averageCyclelengthsdiff, Measurement_Unit.Second, prefix: Measurement_Unit_Prefix.Nano));

                                                    // Same inclusive limit of 20 as in the data-stream
                                                    // branch.
                                                    if (fopstndvtnvalue <= 20)
                                                        fopstndvtn.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        fopstndvtn.UpdateTestResult(TestResult.FAIL);
                                                    fopstndvtn.UpdateTestDesc("standard deviation of f_op is :" + fopstndvtnvalue.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    testCase.m_MeasurementObj.Add(UpdateMeasurementObj(MeasurementType_C3_TPR.fop_StnDeviation,
                                                        outPowermsg.dStopTime.ToString(), fopstndvtnvalue, Measurement_Unit.Second, prefix: Measurement_Unit_Prefix.Nano));

                                                    if (fmodstndvtnvalue <= 20)
                                                        fmodstndvtn.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        fmodstndvtn.UpdateTestResult(TestResult.FAIL);
                                                    fmodstndvtn.UpdateTestDesc("standard deviation of f_mod is :" + fmodstndvtnvalue.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    testCase.m_MeasurementObj.Add(UpdateMeasurementObj(MeasurementType_C3_TPR.fop_StnDeviation,
                                                        outPowermsg.dStopTime.ToString(), fmodstndvtnvalue, Measurement_Unit.Second, prefix: Measurement_Unit_Prefix.Nano));

                                                    // Added in the same order as in the data-stream
                                                    // branch, so both modes give the same report layout.
                                                    testCase.TestResultObject.AddTest(differenceofthecycleLengths);
                                                    testCase.TestResultObject.AddTest(fopstndvtn);
                                                    testCase.TestResultObject.AddTest(fmodstndvtn);
                                                }
                                            }
                                            else
                                            {
                                                // The power message was not returned with RP/1, so
                                                // no window or measurement is possible.
                                                testCase.TestResultObject.UpdateTestResult(TestResult._Error_from_BSUT);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the SRQ/fsk response was missing or not
                                            // _FF93; the sub-result added earlier holds the
                                            // details.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        // The SRQ/rpr message was found but the SRQ/fsk request
                                        // was not.
                                        testCase.TestResultObject.UpdateTestResult(TestResult._Error_from_BSUT);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult._Error_from_BSUT);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");

                                }
                            }
                            else
                            {
                                // No negotiation phase comes before the calibration phase.
                                testCase.TestResultObject.UpdateTestResult(TestResult._Error_from_BSUT);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }

                        }
                        else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            // A missing capture file is reported only while the result is still
                            // not PASS.
                            testCase.TestResultObject.UpdateTestResult(TestResult._Error_from_BSUT);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                        }
                    }
                    else
                    {
                        // No calibration phase carries the _FF71 trigger message.
                        testCase.TestResultObject.UpdateTestResult(TestResult._Error_from_BSUT);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }


                }
            }
            catch(Exception e)
            {
                // Any exception in the lookups or signal processing is logged with the test ID and
                // turned into an _Error_from_BSUT result, not passed on.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Always, testCase.TestId + " -> ValidateTest()" + e);
                testCase.TestResultObject.UpdateTestResult(TestResult._Error_from_BSUT);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return isSuccess;
        }

        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one element expecting the tester's FSK
        /// configuration message, with the texts shown when it has or has not arrived yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement VoltageMsg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.TESTER_SENT_FSK_CONFIGURATION_PACKET)
            {
                strReceivedExpData = "Tester Sent Configuration Message",
                strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !"

            };
            statusMessageElements.Add(VoltageMsg);
            // The list holds exactly one element, and the 1 passed here goes with it.
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 1);
            return statusMessage;
        }
    }
}
