/*
 * Drives a transmitter FSK frequency-modulation test case on coil COIL_4_3b and then judges the
 * captured result. ExecuteTestcase starts the tester service, arms the packet trigger, sends the
 * start-test-case command with extra SRQ bytes, and waits for the configuration response. It then
 * stores the captured messages in qIvalidationhelpers and the path of a signal file in
 * outloaction. ValidateTest reads both, so ExecuteTestcase must run first on the same instance.
 * ValidateTest checks the SRQ/fsk exchange in the Negotiation phase, then computes the
 * cycle-length difference and two standard deviations, either from the DMA3 log
 * (onlyTestCaseModeOffline) or from a .wfm waveform (any other mode).
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System.Windows.Forms;
using System.IO;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests

{
    /// <summary>
    /// One compliance test case plugged into the TCExecutionAbstract framework; the framework calls
    /// ExecuteTestcase to capture data and ValidateTest to turn that data into pass, fail or error
    /// results.
    /// </summary>
    public class MP_TX_COM_MOD_TC3b_frequency_modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Path of the signal source that ValidateTest reads: the DMA3 log in
        /// onlyTestCaseModeOffline, otherwise a .wfm file. It stays empty if ExecuteTestcase never
        /// reaches a branch that sets it, and then the File.Exists check in ValidateTest fails.
        /// </summary>
        string outloaction = "";

        /// <summary>
        /// Short test name used as the base file name for the waveform, so a manually copied file
        /// must be named exactly this plus ".wfm" to be found later.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC3b_frequency_modulation);
        /// <summary>
        /// Runs the capture sequence in one of three ways, chosen by ModuleHelperTPR.scopeModeOfRun
        /// and the scope connection state. status is never changed, so this returns false on every
        /// path, and results are recorded only by ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // Nothing is driven for a test case the user has not selected; the method returns
            // false straight away.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Both offline modes share the same tester sequence and differ only in where the
                // signal file comes from.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.offlineMode || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.onlyTestCaseModeOffline)
                {// Tek scope is not connected

                    // The same coil type is used for coil selection, the start command and the
                    // validation helper, so all three must change together.
                    CoilType coilTypetoSend = CoilType.COIL_4_3b;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilTypetoSend, true, true);


                    //Starting testcase service 
                    ObjComm.Start_Service(testCase.TestId, null, false, 223);
                    //Only for TX

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._16_bit_Received_Power, false, GeneralRequest.None, SpecificRequest.None, 0, 0);

                    //Sending Start TestCase
                    List<byte> extratestcaseids = new List<byte>();
                    // The extra test case id list starts with the bytes EnumDecodeV_1_3 returns
                    // for SRQ; the two bytes added next go after them in that order.
                    extratestcaseids = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
                    extratestcaseids.Add(03);//MSB
                    extratestcaseids.Add(23);//LSB
                    // Starts the test case in the COM_Mod section against spec version v2_3_0 with
                    // the extra ids built above; the remaining flags and -1 values are passed as
                    // is.
                    ObjComm.StartTestCase_V_1_3(0x01, coilTypetoSend, SectionID.COM_Mod, true, true, extratestcaseids, false, -1, true, 0, false, false, -1, QISpecVersion.v2_3_0);


                    // The operator is first asked to place the coil on the test installation, then
                    // given the coil-specific prompt; the order matches how the tester expects the
                    // setup.
                    ObjComm.Pol_UserInteractions(TestAction.PositionCoil, CoilType.TestInstallation, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Other, coilTypetoSend, true, false, false);

                    // Blocks until the message set from AddStatusMsgs is seen or the five-minute
                    // delay runs out, so the message list read next holds the configuration
                    // response when one arrived.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    //Fetching Messages from MessageMap List
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilTypetoSend));

                    // In onlyTestCaseModeOffline the measurement comes from the DMA3 log, whose
                    // path is built from DirSignalPath and the DMA3 file name; in plain
                    // offlineMode the operator must copy the waveform by hand.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.onlyTestCaseModeOffline)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3" + ".log";
                    else
                    {
                        // The dialog is modal, so outloaction is set only after the operator
                        // confirms the copy; the file is not checked here, only later by
                        // File.Exists in ValidateTest.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    //Finished
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.None, SpecificRequest.None, 0, 0);
                    // The trigger is reset to MsgType.NONE before the service is stopped,
                    // mirroring the start order in reverse.
                    ObjComm.Stop_Service(testCase.TestId, null, false);
                }
                else // tek scope connected Mode
                {
                    // Scope mode needs a live connection; without one only an error dialog is
                    // shown, and outloaction keeps its old value.
                    if (ScopeControl.ScopeConnectionStatus == true)
                    {
                        CoilType coilTypetoSend = CoilType.COIL_4_3b;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilTypetoSend, true, true);


                        //Starting testcase service 
                        ObjComm.Start_Service(testCase.TestId, null, false, 223);

                        // Start scope measurement
                        ObjComm.ScopeObj.RunSingle();
                        // The scope is armed for a single acquisition before the packet trigger is
                        // set, so the capture is ready when the tester starts sending.
                        ObjComm.ScopeObj.Wait();

                        // Same trigger setting as the offline path, on 16-bit received power
                        // packets.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._16_bit_Received_Power, false, GeneralRequest.None, SpecificRequest.None, 0, 0);

                        //Sending Start TestCase
                        List<byte> extratestcaseids = new List<byte>();
                        extratestcaseids = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
                        extratestcaseids.Add(03);//MSB
                        extratestcaseids.Add(23);//LSB
                        ObjComm.StartTestCase_V_1_3(0x01, coilTypetoSend, SectionID.COM_Mod, true, true, extratestcaseids, false, -1, true, 0, false, false, -1, QISpecVersion.v2_3_0);


                        ObjComm.Pol_UserInteractions(TestAction.PositionCoil, CoilType.TestInstallation, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Other, coilTypetoSend, true, false, false);

                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        //Fetching Messages from MessageMap List
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilTypetoSend));

                        // The operator confirms the scope actually captured the signal before the
                        // waveform is saved; if it did not, re-placing the coil is meant to
                        // produce a new acquisition.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                      
                        // SaveSignal tries to fetch channel "1" into outloaction automatically;
                        // when it returns false the operator copies the file by hand and the path
                        // is rebuilt to the expected .wfm name.
                        if (ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction) == false) //this step is efficient, but doesnt work in all scope models, so we will give compatibility to try this and if failed ask user to do manually
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        // Waits for the scope again after saving and before the trigger is cleared
                        // and the service stopped.
                        ObjComm.ScopeObj.Wait();

                        //Finished
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.None, SpecificRequest.None, 0, 0);
                        ObjComm.Stop_Service(testCase.TestId, null, false);
                    }
                    else // tek scope is not connected
                    {
                        // Only a message is shown here; no service is started and no helper is
                        // added, so a later ValidateTest finds no captured data for this run.
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                    }
                    
                }
            }

            // Always false, as status is never assigned after its declaration.
            return status;
        }

        /// <summary>
        /// Turns the captured messages and signal file into results. IsValid is never set to true,
        /// so the return value is false on every path; the outcome lives in
        /// testCase.TestResultObject and testCase.m_MeasurementObj.
        /// </summary>
        public override bool ValidateTest()
        {
            bool IsValid = false;
            try
            {
                // A skipped case is reset to NOT_RUN so it is not reported as skipped, and nothing
                // is validated.
                if (testCase.TestResultObject.TestResult == TestResult.SKIPPED)
                {
                    testCase.TestResultObject.TestResult = TestResult.NOT_RUN;
                    return false;
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    //RunMode = 5W
                    #region Validate_TestResults
                    //Declaring empty new results for each method
                    QITestResult Res_DiffBTWInputOutput = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    // The four sub-results are numbered 1 to 4, and the error results created
                    // further down use 0.
                    QITestResult Res_fop_standardDeviation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult Res_fmod_standardDeviation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);
                    QITestResult Res_VerifySRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);
                    // Set only when the SRQ/fsk request got an ACK; the measurements are computed
                    // only in that case.
                    bool isPktSent = false;
                    //captured data msg
                    QIPhaseControl PhaseFrmToProcess = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType._16_bit_Received_Power, -1, MsgDecodedEnum.Data_Capture_Configuration, false);
                    // The calibration phase must hold a 16-bit received power packet decoded as
                    // Data_Capture_Configuration; its index is also used to locate the Negotiation
                    // phase that comes before it.
                    if (PhaseFrmToProcess != null)
                    {
                        // If the signal file from ExecuteTestcase is missing, nothing below runs
                        // and the case is marked Error.
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData qiData = new FSKEyeData();
                            //Verifying SRQ and FSK data packets in Negotiation Phase 
                            QIPhaseControl PhaseFromNegotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, PhaseFrmToProcess.index);
                            // The SRQ packets are looked up in the Negotiation phase before the
                            // calibration phase found above, not in the calibration phase itself.
                            if (PhaseFromNegotiation != null)
                            {
                                // Both lookups ask for Specific_Request_for_Reported_Power GUI
                                // requests with the last argument 2 and then 3; only the second
                                // one is checked and answered, while the first only has to exist.
                                QIMsg responseMsg100_24 = ObjComm.objhelper.GetExpectedQIMessage(PhaseFromNegotiation.qIMsgs, MsgType.SPECIFIC_REQUEST_GUI, MsgDecodedEnum.Specific_Request_for_Reported_Power, 2);
                                if (responseMsg100_24 != null)
                                {
                                    QIMsg responseMsg100_19 = ObjComm.objhelper.GetExpectedQIMessage(PhaseFromNegotiation.qIMsgs, MsgType.SPECIFIC_REQUEST_GUI, MsgDecodedEnum.Specific_Request_for_Reported_Power, 3);
                                    if (responseMsg100_19 != null)
                                    {
                                        // Fills Res_VerifySRQ with the field checks of the
                                        // request; the result is then set to pass or fail by the
                                        // response check below.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(Res_VerifySRQ, responseMsg100_19, 3, -1, 2, 1, 3);
                                        // The response searched for is the
                                        // SpecificResponse_ModulatedSignalData reply to this
                                        // request, the same message AddStatusMsgs waits for during
                                        // capture.
                                        QIMsg responseResp_2298 = ObjComm.objhelper.GetQImessageResponse(PhaseFromNegotiation.qIMsgs, responseMsg100_19, MsgDecodedEnum.SpecificResponse_ModulatedSignalData);
                                        if (responseResp_2298 != null)
                                        {
                                            // Only an ACK counts as accepted; any other response
                                            // type fails the check and its type is written into
                                            // the description.
                                            if (responseResp_2298.msgType == MsgType.ACK)
                                            {
                                                isPktSent = true;
                                                Res_VerifySRQ.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                isPktSent = false;
                                                Res_VerifySRQ.UpdateTestResult(TestResult.FAIL);
                                            }
                                            Res_VerifySRQ.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", responseResp_2298.msgType, StaticHelpers.FormatTime(responseResp_2298.dStartTime, AppFrameWork.Units.SECONDS)), -1);
                                        }
                                        else
                                        {
                                            isPktSent = false;
                                            Res_VerifySRQ.UpdateTestResult(TestResult.FAIL);
                                            Res_VerifySRQ.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun", -1);
                                        }
                                        // Res_VerifySRQ is added whether it passed or failed, so
                                        // the report shows the SRQ outcome even when no
                                        // measurement follows.
                                        testCase.TestResultObject.AddTest(Res_VerifySRQ, true);
                                        
                                        // Without an accepted SRQ/fsk packet no measurement is
                                        // attempted, and the case is marked FAIL with the
                                        // unsupported-parameter text.
                                        if (isPktSent)
                                        {
                                            QIMsg responseMsg, responseToMsg;
                                            responseMsg = ObjComm.objhelper.GetExpectedQIMessage(PhaseFrmToProcess.qIMsgs, MsgType._16_bit_Received_Power, MsgDecodedEnum.Data_Capture_Configuration, 1);
                                            // Returns the RP/1 packet and, through responseToMsg,
                                            // the message that answered it; the stop time of that
                                            // answer starts the DMA3 window.
                                            QIMsg responseRPM1_61RP = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(PhaseFrmToProcess.qIMsgs, out responseToMsg);
                                            // The only gate for both measurement paths; a missing
                                            // answer marks the case as Error.
                                            if (responseToMsg != null)
                                            {

                                                // Logs the window start so a wrong DMA3 slice can be
                                                // traced later.
                                                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Critical, string.Format(" STart time Considered for DMA3 data is {0}", responseToMsg.dStopTime));

                                                List<FSKEyeData> fskEyeData = new List<FSKEyeData>();
                                                QISignalLane Lane1 = new QISignalLane();
                                                double dataDiff = 0; double m_StdDev_fop = 0; double m_StdDev_fmod = 0;
                                                // Only onlyTestCaseModeOffline works from tester
                                                // messages; every other mode reads the .wfm file
                                                // stored in outloaction.
                                                if (ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.onlyTestCaseModeOffline)
                                                {
                                                    if (responseRPM1_61RP != null)
                                                    {
                                                        //Validating registers and parameters
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(responseRPM1_61RP, testCase))
                                                        {
                                                            //Reading captured messages from file
                                                            DataStreamService dsObj = DataStreamService.getDatastreamerServiceObj(false);
                                                            // Extracts FSK eye data between the stop time of the
                                                            // answer and the start time of the RP/1 packet, so
                                                            // only the signal between the two packets is
                                                            // measured.
                                                            dsObj.FormatFSKEyeData(responseToMsg.dStopTime, responseRPM1_61RP.dStartTime, out qiData);
                                                            // An empty eye-data set is treated as a capture
                                                            // failure, not as a failed measurement.
                                                            if (qiData != null && qiData.Timeperiods.Count > 0)
                                                            {
                                                                // The three values come back through out parameters;
                                                                // 125 is passed unchanged in both paths.
                                                                Lane1.GetFrequencyModulationDepth(125, out dataDiff, out m_StdDev_fop, out m_StdDev_fmod, ModuleHelperTPR.scopeModeOfRun, qiData);
                                                                //Validating testResults
                                                                if (dataDiff >= 249 && dataDiff <= 282) { Res_DiffBTWInputOutput.UpdateTestResult(TestResult.PASS); }
                                                                else { Res_DiffBTWInputOutput.UpdateTestResult(TestResult.FAIL); }
                                                                // "#0.0#" shows one or two decimals, e.g. 265.3
                                                                // becomes "265.3" and 12.345 becomes "12.35".
                                                                Res_DiffBTWInputOutput.UpdateTestDesc("Difference of the average cycle lengths is :" + dataDiff.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]", -1);
                                                                // The measurement is stamped with the answer's stop
                                                                // time, which is non-null here because of the
                                                                // earlier check.
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FrequencyDeviation, (responseToMsg == null ? null : responseToMsg.dStopTime.ToString()), dataDiff, Measurement_Unit.Hz_Hertz, Measurement_Unit_Prefix.None));

                                                                // Inclusive limit: a deviation of exactly 20 passes
                                                                // and 20.01 fails; f_mod below uses the same limit.
                                                                if (m_StdDev_fop <= 20) { Res_fop_standardDeviation.UpdateTestResult(TestResult.PASS); }
                                                                else { Res_fop_standardDeviation.UpdateTestResult(TestResult.FAIL); }
                                                                Res_fop_standardDeviation.UpdateTestDesc("standard deviation of f_op is :" + m_StdDev_fop.ToString("#0.0#") + "ns Limit :[<=20ns]", -1);
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.standard_deviation, (responseToMsg == null ? null : responseToMsg.dStopTime.ToString()), m_StdDev_fop, Measurement_Unit.Hz_Hertz, Measurement_Unit_Prefix.None));

                                                                if (m_StdDev_fmod <= 20) { Res_fmod_standardDeviation.UpdateTestResult(TestResult.PASS); }
                                                                else { Res_fmod_standardDeviation.UpdateTestResult(TestResult.FAIL); }
                                                                Res_fmod_standardDeviation.UpdateTestDesc("standard deviation of f_mod is :" + m_StdDev_fmod.ToString("#0.0#") + "ns Limit :[<=20ns]", -1);
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.standard_deviation, (responseToMsg == null ? null : responseToMsg.dStopTime.ToString()), m_StdDev_fmod, Measurement_Unit.Hz_Hertz, Measurement_Unit_Prefix.None));
                                                                // The three results are added only after all three
                                                                // are set, so a partial set never reaches the
                                                                // report.
                                                                testCase.TestResultObject.AddTest(Res_DiffBTWInputOutput, true);
                                                                testCase.TestResultObject.AddTest(Res_fop_standardDeviation, true);
                                                                testCase.TestResultObject.AddTest(Res_fmod_standardDeviation, true);
                                                            }
                                                            else // failed to capture or evaluate DMA3 data
                                                            {
                                                                // Index 0 marks this as an error entry outside the
                                                                // numbered sub-results, and the early return skips
                                                                // the measurements.
                                                                QITestResult Res_InputOutputDelay_Tin = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                                                Res_InputOutputDelay_Tin.UpdateTestResult(TestResult.Error);
                                                                testCase.TestResultObject.AddTest(Res_InputOutputDelay_Tin, true);
                                                                return IsValid;
                                                            }
                                                        }
                                                    }
                                                    else // no measurement data packet
                                                    {
                                                        // Reached when the answer to RP/1 exists but the
                                                        // RP/1 packet itself was not returned.
                                                        QITestResult Res_MeasurementData = new QITestResult("Measurement data not found, verify setup and rerun", 0);
                                                        Res_MeasurementData.UpdateTestResult(TestResult.Error);
                                                        testCase.TestResultObject.AddTest(Res_MeasurementData, true);
                                                        return IsValid;
                                                    }
                                                }
                                                else
                                                {
                                                    // Loads the saved waveform from outloaction, so in
                                                    // plain offlineMode the file the operator copied is
                                                    // read here; 45 is passed as is.
                                                    Lane1.ReadSignal(outloaction, 45);
                                                    // Edge crossings are computed over the whole buffer,
                                                    // from index 0 to its length, between the signal's
                                                    // high and low values, before the modulation depth
                                                    // is taken from them.
                                                    Lane1.UpdateEdgeCrossings(Lane1.m_Signal.HighValue, Lane1.m_Signal.LowValue, 0, Lane1.m_Signal.DataChunkBuffer.Length);
                                                    // In scope mode the values are computed from the saved
                                                    // waveform and judged against the same limits as above.
                                                    Lane1.GetFrequencyModulationDepth(125, out dataDiff, out m_StdDev_fop, out m_StdDev_fmod, ModuleHelperTPR.scopeModeOfRun);
                                                    if (dataDiff >= 249 && dataDiff <= 282) { Res_DiffBTWInputOutput.UpdateTestResult(TestResult.PASS); }
                                                    else { Res_DiffBTWInputOutput.UpdateTestResult(TestResult.FAIL); }
                                                    Res_DiffBTWInputOutput.UpdateTestDesc("Difference of the average cycle lengths is :" + dataDiff.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]", -1);
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FrequencyDeviation, (responseToMsg == null ? null : responseToMsg.dStopTime.ToString()), dataDiff, Measurement_Unit.Hz_Hertz, Measurement_Unit_Prefix.None));

                                                    if (m_StdDev_fop <= 20) { Res_fop_standardDeviation.UpdateTestResult(TestResult.PASS); }
                                                    else { Res_fop_standardDeviation.UpdateTestResult(TestResult.FAIL); }
                                                    Res_fop_standardDeviation.UpdateTestDesc("standard deviation of f_op is :" + m_StdDev_fop.ToString("#0.0#") + "ns Limit :[<=20ns]", -1);
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.standard_deviation, (responseToMsg == null ? null : responseToMsg.dStopTime.ToString()), m_StdDev_fop, Measurement_Unit.Hz_Hertz, Measurement_Unit_Prefix.None));

                                                    if (m_StdDev_fmod <= 20) { Res_fmod_standardDeviation.UpdateTestResult(TestResult.PASS); }
                                                    else { Res_fmod_standardDeviation.UpdateTestResult(TestResult.FAIL); }
                                                    Res_fmod_standardDeviation.UpdateTestDesc("standard deviation of f_mod is :" + m_StdDev_fmod.ToString("#0.0#") + "ns Limit :[<=20ns]", -1);
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.standard_deviation, (responseToMsg == null ? null : responseToMsg.dStopTime.ToString()), m_StdDev_fmod, Measurement_Unit.Hz_Hertz, Measurement_Unit_Prefix.None));
                                                    testCase.TestResultObject.AddTest(Res_DiffBTWInputOutput, true);
                                                    testCase.TestResultObject.AddTest(Res_fop_standardDeviation, true);
                                                    testCase.TestResultObject.AddTest(Res_fmod_standardDeviation, true);
                                                }
                                            }
                                            else // no RP/1 data packet found
                                            {
                                                // These errors go straight on the overall test
                                                // result instead of adding a sub-result entry.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.", -1);
                                            }
                                        }
                                        else//SRQ/fsk invalid responses
                                        {
                                            // A non-ACK reply or no reply to SRQ/fsk sets the
                                            // whole case to FAIL, not Error, because the device
                                            // answered the request.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet", -1);
                                        }
                                    }
                                    else
                                    {
                                        // Missing request packets mean the exchange never
                                        // happened, so the case is Error rather than FAIL.
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet", -1);
                                    }
                                }
                                else
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet", -1);

                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.", -1);
                            }
                        }
                        else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            // This condition is always true inside this branch, so a missing
                            // signal file always ends as Error.
                            testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.", -1);
                        }
                    
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.", -1);
                    }
                    #endregion
                }
            }
            catch (Exception msg)
            {
                // Any exception in validation is logged with the test id and becomes an Error
                // result, so a bad capture never stops the run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, testCase.TestId + " -> ValidateTest()" + msg);
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements", -1);
            }
            return IsValid;
        }
        /// <summary>
        /// Builds the message set that waitforvalidMsgs waits for during capture: a single
        /// SpecificResponse_ModulatedSignalData message.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messages = new List<StatusMessageElement>();


            // The element is flagged not valid and expects 1 message, per its own inline notes;
            // the two strings below are the texts shown when the message has or has not yet
            // arrived.
            StatusMessageElement StatusContrst = new StatusMessageElement(MsgType.UNKNOWN_STATE_MESSAGE/*it means Message*/, false/*valid*/, 1, MsgDecodedEnum.SpecificResponse_ModulatedSignalData, null);          //--> wait for message -> check for message data -> wait for 1 other messages.
            StatusContrst.strReceivedExpData = "Tester Sent Configuration Message";
            StatusContrst.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            messages.Add(StatusContrst);
            // The list and the count of 1 agree: one element to wait for.
            StatusMessage statusmsg = new StatusMessage(messages, 1);
            return statusmsg;
        }
        /// <summary>
        /// No checks run before execution for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

        /// <summary>
        /// Sub-tests are not validated separately here; all checks run in ValidateTest, and this
        /// returns false.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
