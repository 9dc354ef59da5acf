/*
 * Runs and judges a frequency-modulation (FSK) compliance case in two stages that share state on
 * this instance. ExecuteTestcase selects the coil, starts the service, sends an FSK configuration
 * payload through StartTestCase_V_1_3, waits for the tester's messages and appends the captured
 * message log to qIvalidationhelpers. It also records in outloaction where this run's waveform or
 * DMA log lives. ValidateTest reads qIvalidationhelpers[0] and outloaction, so it must run after
 * ExecuteTestcase. It walks from the calibration phase back to the negotiation phase to check the
 * SRQ/fsk exchange, and only when an RPR_3 reply came back does it measure the cycle-length
 * difference and two standard deviations, from data-streamer eye data or from a saved scope
 * waveform.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Verdicts reach the framework through testCase.TestResultObject and
    /// testCase.m_MeasurementObj, not through return values: every bool method in this class
    /// returns false on every path.
    /// </summary>
    public class MP_TX_COM_MOD_TC1a_Frequency_Modulation : TCExecutionAbstract
    {
        /// <summary>
        /// Short test name used as the base file name of the saved scope waveform (shortTestID +
        /// ".wfm") and as the name handed to SaveSignal.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.QI_MP_TX_COM_MOD_TC_1a_1775);
        /// <summary>
        /// Location of this run's captured data, assigned only inside ExecuteTestcase's capture
        /// paths and checked with File.Exists in ValidateTest; in Chamber1Mode2 it names a DMA3
        /// log, otherwise a .wfm file under DirSignalPath.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Does nothing unless the case is selected. Chamber1Mode1 and Chamber1Mode2 run without
        /// the Tek scope and rely on the PicoScope packet trigger; every other mode needs
        /// ScopeConnectionStatus and otherwise only shows a setup message, leaving outloaction and
        /// qIvalidationhelpers untouched.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                if(ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Chamber1Mode1 || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Chamber1Mode2)
                {
                    // The coil is selected before Start_Service so the service starts on the CV+
                    // coil that the later prompts and validation helper also name.
                    CoilType coilType_2_0 = CoilType.CVPlus_HK;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType_2_0, true, true);
                    ObjComm.Start_Service(testCase.TestId, null, false, 223);
                    // Recording is armed on the power packet before the test traffic; the same
                    // call is repeated with MsgType.NO_MSG only after the capture location is
                    // known, so the two calls bracket the whole exchange.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.QI_BPP_POWER_PACKET_0, false, GeneralRequest.DATA_STREAMER_OPERATION_X0, SpecificRequest.DSM_START_STOP_RECORDING, 0, 0);
                    List<byte> FSK = new List<byte>();
                    // The payload is whatever EnumDecodeV_1_3 returns for the FSK entry, with two
                    // fixed bytes appended at its end; a change in the encoder's output length
                    // moves where those bytes land.
                    FSK = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK, -1);
                    FSK.Add(0x03);
                    FSK.Add(0x00);
                    ObjComm.StartTestCase_V_1_3(1, coilType_2_0, SectionID.Frequency_Modulation_2_0_0, true, true, FSK, false, -1, true, 0, false, false, -1, QISpecVersion.v_2_0_0);
                    // Operator prompts run in this order: start on TPR_1A, then stop with the CV+
                    // coil chosen above.
                    ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.TPR_1A, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Stop, coilType_2_0, true);
                    // Waits, bounded by the five-minute timing parameter, for the tester messages;
                    // AddStatusMsgs supplies the status text shown while the configuration reply
                    // is expected.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // ValidateTest reads only the first entry of qIvalidationhelpers, so a second
                    // run on the same instance appends a log that validation does not look at.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType_2_0));

                    // In Chamber1Mode2 the path is built from DMA3Filename with a "_DMA3.log"
                    // suffix and no operator step; Chamber1Mode1 asks the operator to copy the
                    // waveform by hand and then assumes the fixed name shortTestID + ".wfm".
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Chamber1Mode2)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1); outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    // Disarms the packet trigger after the file location is settled and before the
                    // service is stopped.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NO_MSG, false, GeneralRequest.DATA_STREAMER_OPERATION_X0, SpecificRequest.DSM_START_STOP_RECORDING, 0, 0);
                    ObjComm.Stop_Service(testCase.TestId, null, false);
                }
                else
                {
                    // Scope path: the same sequence as the chamber modes, with a single-shot scope
                    // acquisition wrapped around it and an automatic save attempt.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType coilType_2_0 = CoilType.CVPlus_HK;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType_2_0, true, true);
                        ObjComm.Start_Service(testCase.TestId, null, false, 223);
                        // The single acquisition is armed, and Wait is called, before the power
                        // packet trigger and test start, so the capture window opens ahead of the
                        // FSK traffic.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.QI_BPP_POWER_PACKET_0, false, GeneralRequest.DATA_STREAMER_OPERATION_X0, SpecificRequest.DSM_START_STOP_RECORDING, 0, 0);
                        List<byte> FSK = new List<byte>();
                        FSK = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK, -1);
                        FSK.Add(0x03);
                        FSK.Add(0x00);
                        ObjComm.StartTestCase_V_1_3(1, coilType_2_0, SectionID.Frequency_Modulation_2_0_0, true, true, FSK, false, -1, true, 0, false, false, -1, QISpecVersion.v_2_0_0);//new testid
                        ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.TPR_1A, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.Stop, coilType_2_0, true);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay,ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType_2_0));

                        // The operator confirms the scope caught the signal before SaveSignal
                        // runs; re-placing the coil is the only retry offered.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                        // SaveSignal saves channel "1" under shortTestID and returns the saved
                        // path through outloaction; when it returns false the operator copies the
                        // file and the path falls back to DirSignalPath + shortTestID + ".wfm".
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID,out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok"); outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NO_MSG, false, GeneralRequest.DATA_STREAMER_OPERATION_X0, SpecificRequest.DSM_START_STOP_RECORDING, 0, 0);
                        ObjComm.Stop_Service(testCase.TestId, null, false);
                    }

                    else FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                }

            }
            return bRet;
        }

        /// <summary>
        /// SKIPPED becomes INVALID_DATA and a result already at PASS is left as it is. Otherwise
        /// each lookup acts as a gate: a missing phase, packet, file or reply sets the whole case
        /// to FAIL_INCONCLUSIVE with a reason, except a non-RPR_3 answer to SRQ/fsk, which sets
        /// FAIL. Any exception, including an empty qIvalidationhelpers list at index 0, is logged
        /// and turned into FAIL_INCONCLUSIVE.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRet = false;
            try
            {
                if (testCase.TestResultObject.TestResult == TestResult.SKIPPED)
                {
                    testCase.TestResultObject.TestResult = TestResult.INVALID_DATA; return false;
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Four sub-results numbered 1 to 4; sub-test 4 (the SRQ/fsk check) is added
                    // first, and 1 to 3 are added only after all three measurements are computed.
                    QITestResult txclockFrequencytestobj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult deviationoftxclktestobj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult deviationofsonictestobj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);
                    QITestResult SRQ_Data_packettestobj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate SRQ/fsk data packet fields", 4);

                    bool bTestRes = false;
                    // The calibration phase is found through the first helper's phase list by a
                    // power packet decoded as RP0_Active00; its index later anchors the search for
                    // the negotiation phase.
                    QIPhaseControl qICalibrationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.QI_BPP_POWER_PACKET_0, -1, MsgDecodedEnum.RP0_Active00, false);
                    if (qICalibrationPhase != null)
                    {
                        // In Chamber1Mode2 the log file is only checked for existence here; the
                        // measurement data itself comes from DataStreamService further down.
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData objfrequencydata = new FSKEyeData();
                            // Searches for the negotiation phase that precedes the calibration
                            // phase, using the calibration phase's index as the starting point.
                            QIPhaseControl qINgtiationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qICalibrationPhase.index);
                            if (qINgtiationPhase != null)
                            {
                                // Both SRQ lookups use the same message type and decoded value and
                                // differ only in the final argument (2 here, 3 below); the second
                                // one is the request validated as SRQ/fsk.
                                QIMsg neg_SrqRPR = ObjComm.objhelper.GetExpectedQIMessage(qINgtiationPhase.qIMsgs, MsgType.NAV_COM_SRQ_1, MsgDecodedEnum.SRQ_1_RPR_2c000000, 2);
                                if (neg_SrqRPR != null)
                                {
                                    QIMsg neg_SrqFSK = ObjComm.objhelper.GetExpectedQIMessage(qINgtiationPhase.qIMsgs, MsgType.NAV_COM_SRQ_1, MsgDecodedEnum.SRQ_1_RPR_2c000000, 3);
                                    if(neg_SrqFSK != null)
                                    {
                                        
                                        // Field checks of the SRQ/fsk packet write into sub-test 4
                                        // before its reply is examined, and the reply result below
                                        // then sets that sub-test's verdict.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(SRQ_Data_packettestobj, neg_SrqFSK, 3, -1);
                                        // The reply is matched to the SRQ/fsk request and decoded
                                        // as SRQ_3_FSK; null means no reply was logged in the
                                        // negotiation phase.
                                        QIMsg neg_RprFSK = ObjComm.objhelper.GetQImessageResponse(qINgtiationPhase.qIMsgs, neg_SrqFSK, MsgDecodedEnum.SRQ_3_FSK);

                                        if (neg_RprFSK != null)
                                        {
                                            // Only an RPR_3 reply counts as support for the
                                            // requested FSK parameters; any other reply type fails
                                            // sub-test 4 and, through bTestRes, sets the whole
                                            // case to FAIL below.
                                            if (neg_RprFSK.msgType == MsgType.RPR_3)
                                            {
                                                bTestRes = true;
                                                SRQ_Data_packettestobj.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                bTestRes = false;
                                                SRQ_Data_packettestobj.UpdateTestResult(TestResult.FAIL);
                                            }
                                            SRQ_Data_packettestobj.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", neg_RprFSK.msgType, StaticHelpers.FormatTime(neg_RprFSK.dStartTime, Units.BASE_UNIT)));
                                        }
                                        else
                                        {
                                            bTestRes = false;
                                            SRQ_Data_packettestobj.UpdateTestResult(TestResult.FAIL);
                                            SRQ_Data_packettestobj.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        // Sub-test 4 is recorded whether it passed or failed,
                                        // before any measurement is attempted.
                                        testCase.TestResultObject.AddTest(SRQ_Data_packettestobj, true);

                                        if (bTestRes)
                                        {
                                            QIMsg negSRQ_RPR = ObjComm.objhelper.GetExpectedQIMessage(qICalibrationPhase.qIMsgs, MsgType.QI_BPP_POWER_PACKET_0,MsgDecodedEnum.RP0_Active00, 1);
                                            QIMsg RP_1_PKT = null;
                                            // Returns the reply to RP/1 and passes the RP/1 packet
                                            // out; in Chamber1Mode2 the measured window runs from
                                            // the RP/1 stop time to the reply's start time.
                                            QIMsg res = ObjComm.objhelper.GetReceivedPowerPacket1_WithResponse(qICalibrationPhase.qIMsgs, out RP_1_PKT);
                                            if (RP_1_PKT != null)
                                            {
                                                // Logs the RP/1 stop time used as the start of the
                                                // DMA3 window, which helps match the log entry to
                                                // the captured data.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format(" STart time Considered for DMA3 data is {0}", RP_1_PKT.dStopTime));
                                                List<FSKEyeData> time = new List<FSKEyeData>(); QISignalLane qiSignalLane = new QISignalLane();
                                                double m_traverage = 0; double dTrdeviation = 0; double dFdeviation = 0;
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Chamber1Mode2)
                                                {
                                                    if (res != null)
                                                    {
                                                        // When the reply is flagged as an error response, no
                                                        // measurement sub-results are added here and the
                                                        // method carries on to its final return.
                                                        if (!ObjComm.objhelper.CheckForErrorResponse(res, testCase))
                                                        {
                                                            DataStreamService objdatastream = DataStreamService.getDatastreamerServiceObj();
                                                            // Builds eye data only for the window between RP/1
                                                            // and its reply; an empty Timeperiods list means
                                                            // nothing was captured and leads to the inconclusive
                                                            // result below.
                                                            objdatastream.FormatFSKEyeData(RP_1_PKT.dStopTime, res.dStartTime, out objfrequencydata);
                                                            if (objfrequencydata != null && objfrequencydata.Timeperiods.Count > 0)
                                                            {
                                                                // The first argument is passed as -15. The
                                                                // difference comes back with the opposite sign to
                                                                // the limit, so it is negated: a returned 40.5
                                                                // becomes -40.5.
                                                                qiSignalLane.GetFrequencyModulationDepth(-15, out m_traverage, out dTrdeviation, out dFdeviation, ModuleHelperTPR.scopeModeOfRun, objfrequencydata, null);
                                                                m_traverage = -m_traverage;
                                                                // Both bounds are inclusive: -40.5 lies in [-63.25,
                                                                // -30.25] and passes, while a raw 25 becomes -25,
                                                                // which is above -30.25 and fails.
                                                                if ((m_traverage >= -63.25) && (m_traverage <= -30.25))
                                                                {
                                                                    txclockFrequencytestobj.UpdateTestResult(TestResult.PASS);
                                                                }
                                                                else
                                                                {
                                                                    txclockFrequencytestobj.UpdateTestResult(TestResult.FAIL);
                                                                }
                                                                // The "#0.0#" format keeps one to two decimals, so
                                                                // -40.5 prints as "-40.5", 8 as "8.0" and 7.126 as
                                                                // "7.13".
                                                                txclockFrequencytestobj.UpdateTestDesc("Difference of the average cycle lengths is :" + m_traverage.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                                                // Each measurement is stamped with the RP/1 stop
                                                                // time as a string and stored in nanoseconds.
                                                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Ttransmitmodulationcycle, ((RP_1_PKT != null) ? RP_1_PKT.dStopTime.ToString() : null), m_traverage, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));


                                                                // The limit is inclusive: exactly 8 ns passes and
                                                                // 8.01 ns fails.
                                                                if ((dTrdeviation <= 8))
                                                                {
                                                                    deviationoftxclktestobj.UpdateTestResult(TestResult.PASS);
                                                                }
                                                                else
                                                                {
                                                                    deviationoftxclktestobj.UpdateTestResult(TestResult.FAIL);
                                                                }
                                                                deviationoftxclktestobj.UpdateTestDesc("standard deviation of f_op is :" + dTrdeviation.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Deviationoftxclocks, ((RP_1_PKT != null) ? RP_1_PKT.dStopTime.ToString() : null), dTrdeviation, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                                // The f_mod deviation uses the same inclusive 8 ns
                                                                // limit as f_op.
                                                                if ((dFdeviation <= 8))
                                                                {
                                                                    deviationofsonictestobj.UpdateTestResult(TestResult.PASS);
                                                                }
                                                                else
                                                                {
                                                                    deviationofsonictestobj.UpdateTestResult(TestResult.FAIL);
                                                                }
                                                                deviationofsonictestobj.UpdateTestDesc("standard deviation of f_mod is :" + dFdeviation.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Deviationoftxclocks, ((RP_1_PKT != null) ? RP_1_PKT.dStopTime.ToString() : null), dFdeviation, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));

                                                                testCase.TestResultObject.AddTest(txclockFrequencytestobj, true);
                                                                testCase.TestResultObject.AddTest(deviationoftxclktestobj, true);
                                                                testCase.TestResultObject.AddTest(deviationofsonictestobj, true);
                                                            }
                                                            else
                                                            {
                                                                // A sub-result numbered 0 marks missing DMA data,
                                                                // and the method returns at once, so sub-tests 1 to
                                                                // 3 are never added.
                                                                QITestResult err = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                                                err.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                                                testCase.TestResultObject.AddTest(err, true);
                                                                return bRet;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No reply to RP/1 means the end of the DMA window
                                                        // is unknown, so the case stops with an inconclusive
                                                        // sub-result.
                                                        QITestResult err = new QITestResult("Measurement data not found, verify setup and rerun", 0);
                                                        err.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                                        testCase.TestResultObject.AddTest(err, true);
                                                        return bRet;
                                                    }
                                                }
                                                else
                                                {
                                                    // ReadSignal loads the saved waveform into m_Signal
                                                    // before UpdateEdgeCrossings reads its HighValue,
                                                    // LowValue and the whole DataChunkBuffer, from index
                                                    // 0 to its full length.
                                                    qiSignalLane.ReadSignal(outloaction, 45);
                                                    qiSignalLane.UpdateEdgeCrossings(qiSignalLane.m_Signal.HighValue, qiSignalLane.m_Signal.LowValue, 0, qiSignalLane.m_Signal.DataChunkBuffer.Length);
                                                    // The scope branch calls the same analysis without
                                                    // eye data, so its results come from the waveform
                                                    // loaded above.
                                                    qiSignalLane.GetFrequencyModulationDepth(-15, out m_traverage, out dTrdeviation, out dFdeviation, ModuleHelperTPR.scopeModeOfRun);
                                                    m_traverage = -m_traverage;
                                                    // The same inclusive limits as the DMA branch apply,
                                                    // written as conditional expressions.
                                                    txclockFrequencytestobj.UpdateTestResult(((m_traverage >= -63.25) && (m_traverage <= -30.25)) ? TestResult.PASS : TestResult.FAIL);
                                                    txclockFrequencytestobj.UpdateTestDesc("Difference of the average cycle lengths is :" + m_traverage.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Ttransmitmodulationcycle, RP_1_PKT.dStopTime.ToString(), m_traverage, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));
                                                    deviationoftxclktestobj.UpdateTestResult((dTrdeviation <= 8) ? TestResult.PASS : TestResult.FAIL);
                                                    deviationoftxclktestobj.UpdateTestDesc("standard deviation of f_op is :" + dTrdeviation.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Deviationoftxclocks, RP_1_PKT.dStopTime.ToString(), dTrdeviation, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));
                                                    deviationofsonictestobj.UpdateTestResult((dFdeviation <= 8) ? TestResult.PASS : TestResult.FAIL);
                                                    deviationofsonictestobj.UpdateTestDesc("standard deviation of f_mod is :" + dFdeviation.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Deviationoftxclocks, RP_1_PKT.dStopTime.ToString(), dFdeviation, Measurement_Unit.Second, Measurement_Unit_Prefix.nano));
                                                    testCase.TestResultObject.AddTest(txclockFrequencytestobj, true);
                                                    testCase.TestResultObject.AddTest(deviationoftxclktestobj, true);
                                                    testCase.TestResultObject.AddTest(deviationofsonictestobj, true);
                                                }
                                            }
                                            else
                                            {
                                                // No RP/1 packet in the calibration phase leaves no
                                                // time reference for the measurement, so the whole
                                                // case becomes FAIL_INCONCLUSIVE.
                                                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                                testCase.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet");
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the SRQ/fsk reply was missing or was
                                            // not RPR_3; sub-test 4 already holds the detailed
                                            // reason.
                                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testCase.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }

                                    }
                                    else
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                        testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                    
                                }
                                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                {
                                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                    testCase.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet.");
                                }
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                            }
                        }
                        else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                        }
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                        testCase.TestResultObject.UpdateTestDesc("Unable to enter Calibration Phase");
                    }
                }
                // bRet is never set to true, so the method returns false here; the verdict lives
                // in TestResultObject.
                return bRet;
            }
            catch (Exception u)
            {
                // The exception text is logged together with the test ID before the case is marked
                // FAIL_INCONCLUSIVE.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + u);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
                return bRet;
            }
        }
        /// <summary>
        /// Builds the status passed to waitforvalidMsgs: one element that watches for a
        /// NAV_COM_RPR_1 decoded as SRQ_3_FSK and carries the text shown when that message has or
        /// has not yet arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();

            StatusMessageElement st55 = new StatusMessageElement(MsgType.NAV_COM_RPR_1, false, 1, MsgDecodedEnum.SRQ_3_FSK);
            st55.strReceivedExpData = "Tester Sent Configuration Message";
            st55.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMessageElement.Add(st55);

            return new StatusMessage(statusMessageElement, 1);
        }
        /// <summary>
        /// No pre-execution check is done for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false unconditionally; no pre-validation check is done here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns false unconditionally; this class does its sub-test checks inside ValidateTest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
