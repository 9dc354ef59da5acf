/*
 * Runs a frequency-shift-keying modulation test in two steps: ExecuteTestcase drives the tester
 * and capture hardware, and ValidateTest judges what was captured. ExecuteTestcase selects the
 * coil, starts the service, arms a packet trigger, starts the test case with the FSK packet bytes,
 * waits for the status message built by AddStatusMsgs, and stores the captured messages in
 * qIvalidationhelpers. It also sets outloaction to the signal file: a DMA3 log in Production mode,
 * or a waveform file otherwise. ValidateTest reads qIvalidationhelpers[0] and outloaction, so it
 * only gives meaningful results after ExecuteTestcase has run. It walks the message log from the
 * SRQ configuration phase back to the negotiation phase and checks that the FSK request was
 * accepted. Only then does it measure three signal values against fixed limits and record them as
 * sub-results and measurements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    public class MP_TX_COM_MOD_TC3c_frequency_modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Set by ExecuteTestcase and read by ValidateTest through File.Exists and ReadSignal. It
        /// stays empty when the test is not selected or the scope is not connected, and
        /// File.Exists("") is false, so validation then reports missing log files.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Base name for the waveform file and the name passed to SaveSignal. For a short name S,
        /// the manual-copy path becomes DirSignalPath + S + ".wfm".
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.FSK_Drift);
        /// <summary>
        /// Produces no verdict of its own; the returned flag is false on every path. Its real
        /// output is the helper entry added to qIvalidationhelpers and the file path left in
        /// outloaction, which ValidateTest consumes.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool pCheckResult = false;

            // An unselected test skips all hardware work and leaves outloaction empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Production and Verification share a trigger-based capture. Every other mode
                // drives the scope directly and needs a live scope connection.
                if ((ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Production) || (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Verification))
                {
                    // The same coiltype is passed to coil selection, StartTestCase_V_1_3,
                    // StopTesting and the validation helper, so any change here has to reach all
                    // of them.
                    CoilType coiltype = CoilType.Coil_1;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true, true);
                    // Starts the service before the trigger is armed and the test begins.
                    // Stop_Service at the end of this branch closes it after capture.
                    ObjComm.Start_Service(testCase.TestId, null, false, 223);
                    // Arms the packet trigger on message type 836D before the test starts, so
                    // capture begins with that message. The same call is repeated with type 0x0000
                    // once the capture is finished.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.MP_TX_COM_MsgType_836D, false, GeneralRequest.General_4x90, SpecificRequest.DMA3_4x90, 0, 0);
                    List<Byte> pExTestCase = new List<Byte>();
                    // The list starts with the bytes decoded from the FSK_Packets entry, and two
                    // bytes are appended after it. The order of the bytes is kept because the list
                    // is passed as a whole to StartTestCase_V_1_3.
                    pExTestCase = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Packets, -1);
                    pExTestCase.Add(3); // 3 - Send RPR.	
                    pExTestCase.Add(31);
                    // Starts the test in the FrequencyDetune_0x06 section for spec v2_0_0 on the
                    // chosen coil, using the extra bytes built above.
                    ObjComm.StartTestCase_V_1_3(1, coiltype, SectionID.FrequencyDetune_0x06, true, true, pExTestCase, false, -1, true, 0, false, false, -1, QISpecVersion.v2_0_0);
                    // The start and stop user interactions run back to back before the wait, so
                    // the exchange happens while the service is running.
                    ObjComm.Pol_UserInteractions(TestAction.StartTesting, CoilType.Coil_0, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.StopTesting, coiltype, true, false, false);
                    // Blocks until the status message from AddStatusMsgs is satisfied or the
                    // five-minute delay runs out. ObjComm.iFWmsupdateCount is passed as the
                    // current update count.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // ValidateTest reads index 0, so this must be the first helper added for this
                    // test run.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BSUT_Send_Valid_Configuration_Message, coiltype));
                    // In Production the signal comes from the DMA3 log named after
                    // AppController.DMA3Filename, so no operator step is needed.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Production)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        // Verification has no automatic save. The operator must copy the waveform
                        // to exactly the path built on the next line, or File.Exists fails during
                        // validation.
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    // Re-issues the trigger call with type 0x0000 after capture, then stops the
                    // service.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0x0000, false, GeneralRequest.General_4x90, SpecificRequest.DMA3_4x90, 0, 0);
                    ObjComm.Stop_Service(testCase.TestId, null, false);
                }
                else
                {
                    // Without a scope connection only an error message is shown. No messages are
                    // captured and outloaction stays empty.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType coiltype = CoilType.Coil_1;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true, true);
                        ObjComm.Start_Service(testCase.TestId, null, false, 223);
                        // The single acquisition is armed before the packet trigger and the test
                        // start, so the scope is waiting when the FSK burst arrives.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.MP_TX_COM_MsgType_836D, false, GeneralRequest.General_4x90, SpecificRequest.DMA3_4x90, 0, 0);
                        List<Byte> pExTestCase = new List<Byte>();
                        pExTestCase = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Packets, -1);
                        pExTestCase.Add(3); // 3 - Send RPR.	
                        pExTestCase.Add(31);
                        ObjComm.StartTestCase_V_1_3(1, coiltype, SectionID.FrequencyDetune_0x06, true, true, pExTestCase, false, -1, true, 0, false, false, -1, QISpecVersion.v2_0_0);
                        ObjComm.Pol_UserInteractions(TestAction.StartTesting, CoilType.Coil_0, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.StopTesting, coiltype, true, false, false);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BSUT_Send_Valid_Configuration_Message, coiltype));
                        // The operator confirms the scope captured the signal before saving is
                        // attempted. Re-placing the coil at this point repeats the exchange.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                        // On success SaveSignal writes the saved file path into outloaction. On
                        // failure the operator copies the waveform by hand, and the path falls
                        // back to DirSignalPath + shortTestID + ".wfm".
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // Waits on the scope again before the trigger is released and the service
                        // is stopped.
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0x0000, false, GeneralRequest.General_4x90, SpecificRequest.DMA3_4x90, 0, 0);
                        ObjComm.Stop_Service(testCase.TestId, null, false);
                    }
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                    }
                }
            }
            return pCheckResult;
        }
        /// <summary>
        /// Writes its verdict into testCase.TestResultObject, and the returned flag is false on
        /// every path. Checks run in a fixed chain: configuration phase, signal file, negotiation
        /// phase, SRQ/RPR, SRQ/fsk, then the response type, then RP/1 data, and only then the three
        /// measurements. Any missing link sets a single Error or FAIL with its own description.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            try
            {
                // A manual failure is turned into Aborted and returns before any analysis.
                if (testCase.TestResultObject.TestResult == TestResult.FailedManual)
                {
                    testCase.TestResultObject.TestResult = TestResult.Aborted;
                    return false;
                }
                // A result that is already PASS skips all validation. Everything below runs only
                // for non-PASS results.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Sub-results are numbered 1 to 3 for the measurements and 4 for the packet
                    // check. The three measurement results are added only when measurements are
                    // actually taken.
                    QITestResult qtr_1000Ch2_s = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult qtr_1000Ch2_t = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult qtr_1000Ch2_r = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);

                    QITestResult qtr_1000Cg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);
                    bool pResult = false;

                    // Searches the first helper's phases for a Communication phase containing an
                    // 836D message decoded as SRQ_Configuration. A null result ends in the "Unable
                    // to enter Calibration phase" error.
                    QIPhaseControl pCalPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Communication, MsgType.MP_TX_COM_MsgType_836D, -1, MsgDecodedEnum.SRQ_Configuration, false);
                    if (pCalPhase != null)
                    {
                        // The file check comes before any message analysis, even in Production
                        // where the measurement itself reads DMA data.
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData pData = new FSKEyeData();
                            // Looks for the Negotiation phase that comes before the configuration
                            // phase's index. The SRQ messages are searched only inside that phase.
                            QIPhaseControl pNegotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, pCalPhase.index);

                            if (pNegotiation != null)
                            {
                                // This SRQ/RPR lookup only gates the next one. The message
                                // validated and answered is the one found on the next line.
                                QIMsg qi_Srq_RprMsg = ObjComm.objhelper.GetExpectedQIMessage(pNegotiation.qIMsgs, MsgType.SRQ_RPR, MsgDecodedEnum.SRQ_RPR, 2);
                                if (qi_Srq_RprMsg != null)
                                {
                                    QIMsg _QIMsg_SRQ_FSK = ObjComm.objhelper.GetExpectedQIMessage(pNegotiation.qIMsgs, MsgType.SRQ_RPR, MsgDecodedEnum.SRQ_RPR, 3);
                                    if (_QIMsg_SRQ_FSK != null)
                                    {
                                        //// Validate SRQ/RPR_FSK ////////
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(qtr_1000Cg, _QIMsg_SRQ_FSK, 3);
                                        ///////// SRQ_RPR response validation ends////////////////////
                                        QIMsg _FSK_ErrRes = ObjComm.objhelper.GetQImessageResponse(pNegotiation.qIMsgs, _QIMsg_SRQ_FSK, MsgDecodedEnum.NONE);

                                        // A missing response fails the packet check, so no
                                        // measurement is taken.
                                        if (_FSK_ErrRes != null)
                                        {
                                            // Only an ABDB response counts as accepting the FSK
                                            // request. For any other type, the description still
                                            // records the received type and its time.
                                            if (_FSK_ErrRes.msgType == MsgType.MP_TX_COM_MsgType_ABDB)
                                            {
                                                pResult = true;
                                                qtr_1000Cg.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                pResult = false;
                                                qtr_1000Cg.UpdateTestResult(TestResult.FAIL);
                                            }
                                            qtr_1000Cg.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", _FSK_ErrRes.msgType, StaticHelpers.FormatTime(_FSK_ErrRes.dStartTime)));
                                        }
                                        else
                                        {
                                            pResult = false;
                                            qtr_1000Cg.UpdateTestResult(TestResult.FAIL);
                                            qtr_1000Cg.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }

                                        // The packet sub-result is added whatever its outcome. The
                                        // measurements continue only if the response was ABDB.
                                        testCase.TestResultObject.AddTest(qtr_1000Cg, true);
                                        if (pResult)
                                        {

                                            QIMsg qi_Transmit = ObjComm.objhelper.GetExpectedQIMessage(pCalPhase.qIMsgs, MsgType.MP_TX_COM_MsgType_836D, MsgDecodedEnum.SRQ_Configuration, 1);
                                            QIMsg qi_repsone = null;
                                            // Returns RP/1 and, through the out parameter, its
                                            // response. In Production the response's stop time and
                                            // RP/1's start time bound the DMA window. The waveform
                                            // path needs only the response.
                                            QIMsg qi_RP1 = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(pCalPhase.qIMsgs, out qi_repsone);
                                            // Both branches below stamp each measurement with
                                            // qi_repsone.dStopTime, so a missing response stops
                                            // the test with an error before any measurement.
                                            if (qi_repsone != null)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $" STart time Considered for DMA3 data is {qi_repsone.dStopTime}");
                                                List<FSKEyeData> pData_FSK = new List<FSKEyeData>();

                                                QISignalLane QISignalHelper = new QISignalLane();
                                                double freq_dev = 0;
                                                double fop_deviation = 0;
                                                double fmod_deviation = 0;
                                                // Production reads the DMA data; the waveform path
                                                // below reads the saved file. Both judge and record
                                                // the three measurements.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Production)
                                                {
                                                    // Production needs RP/1 itself, because its start
                                                    // time closes the DMA data window.
                                                    if (qi_RP1 != null)
                                                    {
                                                        // If CheckForErrorResponse reports an error, this
                                                        // branch adds no measurement sub-results.
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(qi_RP1, testCase))
                                                        {
                                                            DataStreamService objdss = DataStreamService.getDatastreamerServiceObj();
                                                            // Extracts eye data from the window that runs from
                                                            // the response's stop time to RP/1's start time. A
                                                            // wrong order of these times would give a bad
                                                            // window.
                                                            objdss.FormatFSKEyeData(qi_repsone.dStopTime, qi_RP1.dStartTime, out pData);
                                                            // No time periods means nothing was captured, so an
                                                            // Error sub-result is added and the method returns
                                                            // before any limit check.
                                                            if (pData != null && pData.Timeperiods.Count > 0)
                                                            {
                                                                // Fills the three out values from the eye data. The
                                                                // descriptions below report them in nanoseconds.
                                                                QISignalHelper.GetFrequencyModulationDepth(125, out freq_dev, out fop_deviation, out fmod_deviation, ModuleHelperTPR.scopeModeOfRun, pData);

                                                                #region average cycle lengths data


                                                                // Bounds are inclusive. For example, 249 and 265.3
                                                                // PASS, while 248.9 or 282.1 FAIL. With format
                                                                // "#0.0#", 265.3 prints as "265.3" and 265 as
                                                                // "265.0".
                                                                if (freq_dev >= 249 && freq_dev <= 282) qtr_1000Ch2_s.UpdateTestResult(TestResult.PASS);
                                                                else qtr_1000Ch2_s.UpdateTestResult(TestResult.FAIL);

                                                                qtr_1000Ch2_s.UpdateTestDesc("Difference of the average cycle lengths is :" + freq_dev.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                                // Each measurement is tagged with the response stop
                                                                // time as text and stored in nanoseconds.
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TC3a_avg_cycle_Diff, qi_repsone != null ? qi_repsone.dStopTime.ToString() : null, freq_dev, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                #endregion


                                                                #region Standard deviation fop


                                                                // The limit is inclusive, so 20.0 passes and 20.01
                                                                // fails. Format "#0.0#" shows 7.456 as "7.46".
                                                                if (fop_deviation <= 20) qtr_1000Ch2_t.UpdateTestResult(TestResult.PASS);
                                                                else qtr_1000Ch2_t.UpdateTestResult(TestResult.FAIL);

                                                                qtr_1000Ch2_t.UpdateTestDesc("standard deviation of f_op is :" + fop_deviation.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TC3a_Std_Dev_of_fop, qi_repsone != null ? qi_repsone.dStopTime.ToString() : null, fop_deviation, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                #endregion


                                                                #region Standard deviation fmod


                                                                // Uses the same inclusive 20 ns limit as the f_op
                                                                // check.
                                                                if (fmod_deviation <= 20) qtr_1000Ch2_r.UpdateTestResult(TestResult.PASS);
                                                                else qtr_1000Ch2_r.UpdateTestResult(TestResult.FAIL);

                                                                qtr_1000Ch2_r.UpdateTestDesc("standard deviation of f_mod is :" + fmod_deviation.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TC3a_Std_Dev_of_fop, qi_repsone != null ? qi_repsone.dStopTime.ToString() : null, fmod_deviation, Measurement_Unit.Second, Measurement_Unit_Prefix.n));
                                                                #endregion



                                                                // The three sub-results are added together after all
                                                                // three are judged. The early returns below add only
                                                                // their single Error entry.
                                                                testCase.TestResultObject.AddTest(qtr_1000Ch2_s, true);
                                                                testCase.TestResultObject.AddTest(qtr_1000Ch2_t, true);
                                                                testCase.TestResultObject.AddTest(qtr_1000Ch2_r, true);
                                                            }
                                                            else
                                                            {
                                                                // Eye data was empty or null, so the whole
                                                                // measurement is reported as a setup error.
                                                                QITestResult qtrCh1_v = new QITestResult("Unable to capture DMA data, verify setup and rerun");
                                                                qtrCh1_v.UpdateTestResult(TestResult.Error);
                                                                testCase.TestResultObject.AddTest(qtrCh1_v, true);
                                                                return result;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // RP/1 was not found in Production mode, so there is
                                                        // no end time for the DMA window.
                                                        QITestResult qtrCh1_w = new QITestResult("Measurement data not found, verify setup and rerun");
                                                        qtrCh1_w.UpdateTestResult(TestResult.Error);
                                                        testCase.TestResultObject.AddTest(qtrCh1_w, true);
                                                        return result;
                                                    }
                                                }
                                                else
                                                {

                                                    // ReadSignal fills m_Signal from the saved file. Its
                                                    // high value, low value and buffer length feed
                                                    // UpdateEdgeCrossings on the next line.
                                                    QISignalHelper.ReadSignal(outloaction, 45);
                                                    // Edge crossings are computed across the whole
                                                    // buffer, from index 0 to its length, using the
                                                    // signal's own high and low values.
                                                    QISignalHelper.UpdateEdgeCrossings(QISignalHelper.m_Signal.HighValue, QISignalHelper.m_Signal.LowValue, 0, QISignalHelper.m_Signal.DataChunkBuffer.Length);
                                                    // Unlike the Production call, no eye data is passed.
                                                    // The measurement comes from the signal just loaded
                                                    // into this same QISignalHelper.
                                                    QISignalHelper.GetFrequencyModulationDepth(125, out freq_dev, out fop_deviation, out fmod_deviation, ModuleHelperTPR.scopeModeOfRun);

                                                    // Applies the same limits, descriptions and
                                                    // measurement records as the Production branch, so
                                                    // both modes report results the same way.
                                                    if (freq_dev >= 249 && freq_dev <= 282) qtr_1000Ch2_s.UpdateTestResult(TestResult.PASS);
                                                    else qtr_1000Ch2_s.UpdateTestResult(TestResult.FAIL);
                                                    qtr_1000Ch2_s.UpdateTestDesc("Difference of the average cycle lengths is :" + freq_dev.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TC3a_avg_cycle_Diff, qi_repsone != null ? qi_repsone.dStopTime.ToString() : null, freq_dev, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                    if (fop_deviation <= 20) qtr_1000Ch2_t.UpdateTestResult(TestResult.PASS);
                                                    else qtr_1000Ch2_t.UpdateTestResult(TestResult.FAIL);
                                                    qtr_1000Ch2_t.UpdateTestDesc("standard deviation of f_op is :" + fop_deviation.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TC3a_Std_Dev_of_fop, qi_repsone != null ? qi_repsone.dStopTime.ToString() : null, fop_deviation, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                    if (fmod_deviation <= 20) qtr_1000Ch2_r.UpdateTestResult(TestResult.PASS);
                                                    else qtr_1000Ch2_r.UpdateTestResult(TestResult.FAIL);
                                                    qtr_1000Ch2_r.UpdateTestDesc("standard deviation of f_mod is :" + fmod_deviation.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TC3a_Std_Dev_of_fop, qi_repsone != null ? qi_repsone.dStopTime.ToString() : null, fmod_deviation, Measurement_Unit.Second, Measurement_Unit_Prefix.n));

                                                    testCase.TestResultObject.AddTest(qtr_1000Ch2_s, true);
                                                    testCase.TestResultObject.AddTest(qtr_1000Ch2_t, true);
                                                    testCase.TestResultObject.AddTest(qtr_1000Ch2_r, true);

                                                }
                                            }
                                            else
                                            {
                                                // There is no response to RP/1, so no time is
                                                // available for the measurements. The whole test is
                                                // marked Error, not FAIL.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            // The request was answered but not with ABDB, so the
                                            // device under test is failed for not supporting the
                                            // requested FSK parameters.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }

                                    }
                                    else
                                    {
                                        // The SRQ/fsk request is missing from the negotiation
                                        // phase.
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    // No SRQ/RPR was found, so the FSK request is not searched
                                    // for.
                                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                }
                            }
                            else
                            {
                                // There is no negotiation phase before the configuration phase.
                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }
                        }
                        else
                        {
                            // A missing signal file is reported only when the result is not
                            // already PASS.
                            if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            }
                        }
                    }
                    else
                    {
                        // The configuration message lookup at the start failed.
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID and turned into an Error result, so one
                // bad packet or file cannot stop the test run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestId + " -> " + "ValidateTest()" + ex);
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return result;
        }

        /// <summary>
        /// Builds the status that waitforvalidMsgs waits for in both capture paths. It has one
        /// element, which expects a Configuration message and carries the text shown when that
        /// message has and has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> pStatusElements = new List<StatusMessageElement>();
            StatusMessageElement pTesterToBSUT_CfgMsg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.NONE);
            pTesterToBSUT_CfgMsg.strReceivedExpData = "Tester Sent Configuration Message";
            pTesterToBSUT_CfgMsg.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            pStatusElements.Add(pTesterToBSUT_CfgMsg);
            StatusMessage pStatusPktMsg = new StatusMessage(pStatusElements, 1);
            return pStatusPktMsg;
        }
    }
}
