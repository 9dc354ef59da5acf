/*
 * Runs one frequency-modulation compliance test case in two stages. ExecuteTestcase drives the
 * tester and a scope or data-stream capture through service start, an FSK measurement
 * configuration, the EPT and calibration phases and a wait for a configuration status message. It
 * then stores the collected messages and the path of the captured waveform or log. ValidateTest
 * must run afterwards: it reads the first stored message set and the path held in outloaction,
 * checks the negotiation-phase SRQ exchange, finds the RP/1 packet and grades three measurements
 * against fixed limits. All outcomes go into testObj.TestResultObject as subtests, and both
 * methods return false on every path.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest is called, because both
    /// dereference it with no null check.
    /// </summary>
    public class TD_7_2_2_MP_TX_COM_MOD_TC1e_Frequency_Modulation : iTestCase
    {
        //Declaration of objects
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// testCase and testObj refer to the same object, and the methods below use both names
        /// interchangeably.
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        /// <summary>
        /// Exposes the communication object the constructor fetched; replacing it changes which
        /// tester every later call in this class drives.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Each ExecuteTestcase run that reaches capture appends one entry, but ValidateTest reads
        /// only index 0. An empty list makes that read throw, and the catch in ValidateTest turns
        /// this into a review result.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers 
        { 
            get 
            {
                return _qivalidation;
            } 
            set 
            { 
                _qivalidation = value; 
            } 
        }

        /// <summary>
        /// Path of the captured waveform or DMA3 log. ExecuteTestcase writes it and ValidateTest
        /// reads it, so it stays empty and the File.Exists check fails if validation runs without a
        /// capture.
        /// </summary>
        private string outloaction = "";
        /// <summary>
        /// Short name of this test case, used in operator prompts and as the waveform file name, as
        /// in shortTestID + ".wfm" under DirSignalPath.
        /// </summary>
        private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_2_MP_TX_COM_MOD_TC1e_Frequency_Modulation);
        public TD_7_2_2_MP_TX_COM_MOD_TC1e_Frequency_Modulation()
        {
            // Fetches the shared tester communication object, passing false as is, and starts with
            // an empty helper list.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Runs the capture sequence for an applicable, selected case. The start and stop order of
        /// service and data stream is the same in both capture branches.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;

            // Only the EPP_TX profile with potentialPower, truncated to int, of at least 7 runs
            // the sequence. Anything else is marked NA in the else branch, and ValidateTest later
            // turns NA into NotTest.
            if (LordeLix.QIHelper._dutProfile == DutProfile.EPP_TX && (int)CommonHelper.potentialPower >= 7)
            {
                // A deselected case does nothing here and leaves its result untouched.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // mode3 and mode1 do not drive the scope from here: mode3 takes the DMA3
                    // data-stream log and mode1 relies on the operator saving the waveform. Every
                    // other mode runs the scope itself in the else branch.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.mode3 || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.mode1)
                    {
                        CoilType chargeCoilType = CoilType.TPPMainCoilFSK;
                        // The FSK main coil is selected before the service starts. The same coil
                        // type is passed to the test configuration and to the validation helper,
                        // so they agree.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(chargeCoilType, true);
                        // Start the service mode
                        ObjComm.Start_Service(testObj.TestId, null, false, (Int32)(0xDF));

                        //StartdatastreamConfig
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType_Str._0xFC31, false, GeneralRequest._0x90, SpecificRequest._0x100, 0, 0x00);
                        // Configuration bytes are the decoded FSK measurement configuration
                        // followed by 0x03 and 0x10. The list returned by EnumDecodeV_1_3 replaces
                        // the empty one, so the appends go onto the decoded bytes.
                        List<byte> extendedtestCaseconfigValues = new List<byte > ();
                        extendedtestCaseconfigValues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Measurement_Configuration, -1);
                        extendedtestCaseconfigValues.Add(0x03);
                        extendedtestCaseconfigValues.Add(0x10);
                        // Issued after the data-stream trigger is armed with 0xFC31. The same
                        // trigger call with 0x0000 later ends streaming.
                        ObjComm.StartTestCase_V_1_3(1, chargeCoilType, SectionID.Section03, true, true, extendedtestCaseconfigValues, false, -1, true, 0, false, false, -1);
                        // The EPT phase is started with no coil (NaN), then the calibration phase
                        // with the FSK coil. ValidateTest searches for this calibration phase and
                        // the negotiation phase relative to it.
                        ObjComm.Pol_UserInteractions(TestAction.StartEPTPhase, CoilType.NaN, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.StartCalibrationPhase, chargeCoilType, true, false, false);

                        //wait till error packet coeleation
                        ObjComm.waitforvalidMsgs(10, (int)ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The wait gets a count of 10, the five-minute delay, the firmware update
                        // count and the status list from AddStatusMsgs. The messages gathered are
                        // then stored with the frequency-modulation subtest and coil type for
                        // ValidateTest.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._9_2_2_MP_TX_COM_MOD_TC1e_Freq_Mod, chargeCoilType));

                        //Stop Datastreamming
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.mode3)
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        else
                        {
                            // In mode1 there is no automatic transfer: the operator saves the
                            // channel as shortTestID.wfm in DirSignalPath. The path is then set to
                            // match without checking the file, and ValidateTest checks it later.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // The 0x0000 trigger ends the data stream before the service is stopped,
                        // in reverse order of the start sequence.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType_Str._0x0000, false, GeneralRequest._0x90, SpecificRequest._0x100, 0, 0x00);
                        ObjComm.Stop_Service(testObj.TestId, null, false);
                    }
                    else
                    {
                        // Scope-driven modes need a live scope connection. Without one, only a
                        // message is shown, and outloaction and the helper list stay as they were.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType chargeCoilType = CoilType.TPPMainCoilFSK;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(chargeCoilType, true);
                            // Start the service mode
                            ObjComm.Start_Service(testObj.TestId, null, false, (Int32)(0xDF));

                            // Arms a single acquisition and waits before streaming and the test
                            // start. Apart from this, the sequence matches the mode1/mode3 branch
                            // up to the stored messages.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            //StartdatastreamConfig
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType_Str._0xFC31, false, GeneralRequest._0x90, SpecificRequest._0x100, 0, 0x00);
                            List<byte> extendedtestCaseconfigValues = new List<byte>();
                            extendedtestCaseconfigValues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FSK_Measurement_Configuration, -1);
                            extendedtestCaseconfigValues.Add(0x03);
                            extendedtestCaseconfigValues.Add(0x10);
                            ObjComm.StartTestCase_V_1_3(1, chargeCoilType, SectionID.Section03, true, true, extendedtestCaseconfigValues, false, -1, true, 0, false, false, -1);
                            ObjComm.Pol_UserInteractions(TestAction.StartEPTPhase, CoilType.NaN, true, true, false);
                            ObjComm.Pol_UserInteractions(TestAction.StartCalibrationPhase, chargeCoilType, true, false, false);

                            //wait till error packet coeleation
                            ObjComm.waitforvalidMsgs(10, (int)ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._9_2_2_MP_TX_COM_MOD_TC1e_Freq_Mod, chargeCoilType));

                            //ask the user to save file and confirm 
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                            // SaveSignal on channel "1" fills outloaction when it succeeds. When
                            // it fails, the operator copies the file by hand and the path falls
                            // back to DirSignalPath + shortTestID + ".wfm".
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            // Waits on the scope again before the data stream and the service are
                            // stopped.
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType_Str._0x0000, false, GeneralRequest._0x90, SpecificRequest._0x100, 0, 0x00);
                            ObjComm.Stop_Service(testObj.TestId, null, false);

                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                    }
                }
            }
            else
            {
                // Non-applicable devices get NA plus this description. ValidateTest converts NA to
                // NotTest without adding subtests.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.");
            }
            // result is never assigned, so callers always get false; the outcome lives only in
            // TestResultObject.
            return result;
        }


        /// <summary>
        /// Grades the capture stored by ExecuteTestcase. It runs these checks in order: calibration
        /// phase, file presence, negotiation phase, the two SRQ lookups and the response type, then
        /// the RP/1 packet, and each missing step sets a review or fail result instead of
        /// measuring.
        /// </summary>
        public bool ValidateTest()
        {
            bool finalResult = false;

            try
            {
                // NA from ExecuteTestcase becomes NotTest, and validation stops with no subtests.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = TestResult.NotTest;
                    return finalResult;
                }
                // A result already at PASS is left as it is: nothing is reread or added, and false
                // is returned.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    //Creation of new test result and subtests
                    QITestResult Result1 = new QITestResult("TD_7_2_2 : Difference of the average cycle lengths", 1);
                    // Subtests 1 to 3 hold the measurements and 4 holds the SRQ check. Result4 is
                    // added once a response lookup has run; Results 1 to 3 are added only after
                    // all three measurements are computed.
                    QITestResult Result2 = new QITestResult("TD_7_2_2 : standard deviation of f_op", 2);
                    QITestResult Result3 = new QITestResult("TD_7_2_2 : standard deviation of f_mod", 3);
                    QITestResult Result4 = new QITestResult("TD_7_2_2 : Validate SRQ/fsk data packet fields", 4);

                    // Set true only when the SRQ response has type 0xAB07, and it gates the
                    // measurement stage.
                    bool nerrocount = false;
                    //get Epp calibration phase 

                    int onlineinitialization = 1;

                    // onlineinitialization 1 selects entry 0 of the helper list. The calibration
                    // phase is found by its expected 0xFC31 RP_1 message.
                    QIPhaseControl CaliPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[onlineinitialization - 1].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType_Str._0xFC31, -1, MsgDecodedEnum.RP_1);
                    if (CaliPhase != null)
                    {
                        // The waveform or log must exist at the path ExecuteTestcase recorded.
                        // This check comes before any message parsing, so a missing file also
                        // skips the SRQ subtest.
                        if (File.Exists(outloaction))
                        {
                            // Default eye data. In mode3 it is replaced through the out argument
                            // of FormatFSKEyeData, and the mode3 coil-voltage retry reads it.
                            FSKEyeData fskdata = new FSKEyeData();
                            //get Epp Negotiation phase 
                            QIPhaseControl NegoPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[onlineinitialization - 1].QIPhaseControl, Phase_Type.Negotiation_phase, CaliPhase.index);
                            // The negotiation phase is looked up relative to the calibration
                            // phase's index.
                            if (NegoPhase != null)
                            {
                                // Two 0x8021 Start_Extended_Configuration_Reception lookups are
                                // made, with 2 and 3 as the last argument. The second is tried
                                // only after the first is found, and only the second is verified
                                // and answered.
                                QIMsg SRQfsk = ObjComm.objhelper.GetExpectedQIMessage(NegoPhase.qIMsgs, MsgType_Str._0x8021, MsgDecodedEnum.Start_Extended_Configuration_Reception, 2);
                                if (SRQfsk != null)
                                {
                                    QIMsg SRQrpr = ObjComm.objhelper.GetExpectedQIMessage(NegoPhase.qIMsgs, MsgType_Str._0x8021, MsgDecodedEnum.Start_Extended_Configuration_Reception, 3);
                                    if (SRQrpr != null)
                                    {
                                        //Verify SrQ
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(Result4, SRQrpr, 3, -1);
                                        // Looks up the Success response to the second SRQ message.
                                        // Its type decides Result4: 0xAB07 passes and enables the
                                        // measurements, and any other type fails.
                                        QIMsg Response = ObjComm.objhelper.GetQImessageResponse(NegoPhase.qIMsgs, SRQrpr, MsgDecodedEnum.Success);
                                        if (Response != null)
                                        {
                                            if (Response.msgType == MsgType._0xAB07)
                                            {
                                                nerrocount = true;
                                                Result4.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                nerrocount = false;
                                                Result4.UpdateTestResult(TestResult.FAIL);
                                            }
                                            // The description records the response type and its
                                            // start time formatted in nanosecond units.
                                            Result4.UpdateTestDesc($"Received {Response.msgType} response for SRQ/fsk packet at {StaticHelpers.FormatTime(Response.dStartTime, Units.NANO)}");
                                        }
                                        else
                                        {
                                            // No response fails the SRQ subtest and leaves
                                            // nerrocount false, so the measurement stage is
                                            // skipped.
                                            nerrocount = false;
                                            Result4.UpdateTestResult(TestResult.FAIL);
                                            Result4.UpdateTestDesc($"No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }

                                        // Result4 is added before the measurement stage, which can
                                        // return early.
                                        testObj.TestResultObject.AddTest(Result4);

                                        // DMsg is the first 0xFC31 RP_1 packet in the calibration
                                        // phase, and Resp2 is the first TX-to-RX packet starting
                                        // after it. If DMsg is null, the lifted comparison with
                                        // null is false for every message, so Resp2 is null too.
                                        if (nerrocount)
                                        {
                                            //Get rp packet with specific rp configuration
                                            QIMsg DMsg = ObjComm.objhelper.GetExpectedQIMessage(CaliPhase.qIMsgs, MsgType_Str._0xFC31, MsgDecodedEnum.RP_1, 1);
                                            //Get Response packet 
                                            QIMsg Resp2 = CaliPhase.qIMsgs.Find(x => (x.msgCategory == MsgCategory.TXtoRX_Packets) && (x.dStartTime > DMsg?.dStartTime));
                                            //Validation
                                            if (DMsg != null)
                                            {
                                                // Outputs of GetFrequencyModulationDepth:
                                                // cycle-length difference, standard deviation of
                                                // f_op and of f_mod, all reported in ns. They stay
                                                // zero until computed.
                                                List<FSKEyeData> Datas = new List<FSKEyeData>();
                                                QISignalLane _objSignalLane = new QISignalLane();
                                                double _frequencyMod = 0;
                                                double _cycleLengthDiff = 0;
                                                double _stddev_fop = 0;
                                                // mode3 measures streamed FSK eye data from the end
                                                // of RP/1 to the start of the following TX packet.
                                                // Other modes read the saved waveform file.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.mode3)
                                                {
                                                    // Without a following TX packet the eye-data window
                                                    // has no end, so a review subtest is added and
                                                    // validation stops.
                                                    if (Resp2 != null)
                                                    {
                                                        DataStreamService ObjHepler = DataStreamService.getDatastreamerServiceObj();
                                                        ObjHepler.FormatFSKEyeData(DMsg.dStopTime, Resp2.dStartTime, out fskdata);
                                                        // At least one time period is needed before the
                                                        // modulation depth is computed. -15 is passed as is,
                                                        // together with the eye data.
                                                        if ((fskdata != null) && fskdata.Timeperiods.Count > 0)
                                                        {
                                                            _objSignalLane.GetFrequencyModulationDepth(-15, out _cycleLengthDiff, out _stddev_fop, out _frequencyMod, ModuleHelperTPR.scopeModeOfRun, fskdata);
                                                        }
                                                        else
                                                        {
                                                            // The review subtest uses index 0, and Results 1 to
                                                            // 3 are never added on this path.
                                                            QITestResult Result21 = new QITestResult("Tester failed to calculate measurements", 0);
                                                            Result21.UpdateTestResult(TestResult.TestEngieerReview);
                                                            testObj.TestResultObject.AddTest(Result21);
                                                            return finalResult;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        QITestResult Result20 = new QITestResult("Tester failed to calculate measurements", 0);
                                                        Result20.UpdateTestResult(TestResult.TestEngieerReview);
                                                        testObj.TestResultObject.AddTest(Result20);
                                                        return finalResult;
                                                    }
                                                }
                                                else
                                                {
                                                    // Process Signal
                                                    _objSignalLane.ReadSignal(outloaction);
                                                    // Edge crossings are computed over the whole buffer,
                                                    // from 0 to its length, between the signal's high
                                                    // and low values. This happens before the modulation
                                                    // depth is taken from the same signal.
                                                    _objSignalLane.UpdateEdgeCrossings(_objSignalLane.m_Signal.HighValue, _objSignalLane.m_Signal.LowValue, 0, _objSignalLane.m_Signal.DataChunkBuffer.Length);
                                                    _objSignalLane.GetFrequencyModulationDepth(-15, out _cycleLengthDiff, out _stddev_fop, out _frequencyMod, ModuleHelperTPR.scopeModeOfRun);
                                                }
                                                // The computed difference is negated before the
                                                // limit check. A computed 45.5 ns becomes -45.5 ns
                                                // and passes, while a computed -45.5 ns becomes 45.5
                                                // ns and fails.
                                                _cycleLengthDiff = -_cycleLengthDiff;


                                                // Inclusive window: -63.25 and -30.25 both pass,
                                                // -30.0 fails.
                                                if (_cycleLengthDiff >= -63.25 && _cycleLengthDiff <= -30.25)
                                                    Result1.UpdateTestResult(TestResult.PASS);
                                                else
                                                    Result1.UpdateTestResult(TestResult.FAIL);
                                                // "#0.0#" shows one or two decimals, so -45 prints
                                                // as -45.0 and -45.567 as -45.57.
                                                Result1.UpdateTestDesc("Difference of the average cycle lengths is :" + _cycleLengthDiff.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                                // Both standard deviations pass at or below 8: 8.0
                                                // passes and 8.01 fails.
                                                if (_stddev_fop <= 8)
                                                    Result2.UpdateTestResult(TestResult.PASS);
                                                else
                                                    Result2.UpdateTestResult(TestResult.FAIL);
                                                Result2.UpdateTestDesc("standard deviation of f_op is :" + _stddev_fop.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                if (_frequencyMod <= 8)
                                                    Result3.UpdateTestResult(TestResult.PASS);
                                                else
                                                    Result3.UpdateTestResult(TestResult.FAIL);
                                                Result3.UpdateTestDesc($"standard deviation of f_mod is :" + _frequencyMod.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                // Subtests 1 to 3 are added together once all three
                                                // have been graded.
                                                testObj.TestResultObject.AddTest(Result1);
                                                testObj.TestResultObject.AddTest(Result2);
                                                testObj.TestResultObject.AddTest(Result3);

                                                // mode3 only: if the overall result after adding the
                                                // subtests is not PASS, the measurements are redone
                                                // from the raw coil-voltage samples in the same eye
                                                // data.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.mode3)
                                                {
                                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                    {
                                                        // ResetTestResults is called and the retry is
                                                        // logged. The same three subtest objects are then
                                                        // regraded and added again.
                                                        testObj.TestResultObject.ResetTestResults();
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestCaseEnum} using CoilFullSample Data");
                                                        // Count is above zero here because entry 0 was read
                                                        // earlier. An empty list would instead add a review
                                                        // subtest and return.
                                                        if (qIvalidationhelpers.Count > 0)
                                                        {

                                                            if (fskdata.CoilVoltage.Count > 0)
                                                            {
                                                                // Coil samples are cast to ushort and decoded as
                                                                // 12-bit ADC values into a list of doubles.
                                                                List<double> CoilAdc_volatage = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(DecodedDataPack.Coilvoltage, fskdata.CoilVoltage.ConvertAll(x => (ushort)x));
                                                                // ReadSignal without a path is called before the
                                                                // m_Signal fields are overwritten with the decoded
                                                                // samples.
                                                                _objSignalLane.ReadSignal();
                                                                if (CoilAdc_volatage.Count > 0)
                                                                {
                                                                    _objSignalLane.m_Signal.DataChunkBuffer = CoilAdc_volatage.ToArray();
                                                                    _objSignalLane.m_Signal.MaxValue = CoilAdc_volatage.Max();
                                                                    _objSignalLane.m_Signal.MinValue = CoilAdc_volatage.Min();
                                                                    // High and low are set to the sample maximum and
                                                                    // minimum, so the edge crossings use the full sample
                                                                    // range.
                                                                    _objSignalLane.m_Signal.HighValue = CoilAdc_volatage.Max();
                                                                    _objSignalLane.m_Signal.LowValue = CoilAdc_volatage.Min();
                                                                    // The record length equals the decoded sample count,
                                                                    // which the chunk bounds below also use.
                                                                    _objSignalLane.m_Signal.RecordLength = CoilAdc_volatage.Count();
                                                                    // 0.00240 * 0.0001 evaluates to 2.4e-7 and is stored
                                                                    // as the sample rate.
                                                                    _objSignalLane.m_Signal.SampleRate = 0.00240 * 0.0001;
                                                                    _objSignalLane.UpdateEdgeCrossings(_objSignalLane.m_Signal.HighValue, _objSignalLane.m_Signal.LowValue, 0, _objSignalLane.m_Signal.DataChunkBuffer.Length);
                                                                    // The chunk spans the whole buffer, from 0 to Count,
                                                                    // and is set after the edge crossings are updated.
                                                                    _objSignalLane.m_Signal.ChunkStartIndex = 0;
                                                                    _objSignalLane.m_Signal.ChunkEndIndex = CoilAdc_volatage.Count;
                                                                }
                                                                else
                                                                {
                                                                    // Decoding produced no samples, so a review subtest
                                                                    // is added and validation stops.
                                                                    QITestResult Result22 = new QITestResult("Tester failed to calculate measurements", 0);
                                                                    Result22.UpdateTestResult(TestResult.TestEngieerReview);
                                                                    testObj.TestResultObject.AddTest(Result22);
                                                                    return finalResult;
                                                                }

                                                            }
                                                            else
                                                            {
                                                                // No coil-voltage samples in the eye data, so a
                                                                // review subtest is added and validation stops.
                                                                QITestResult Result23 = new QITestResult("Tester failed to calculate measurements", 0);
                                                                Result23.UpdateTestResult(TestResult.TestEngieerReview);
                                                                testObj.TestResultObject.AddTest(Result23);
                                                                return finalResult;
                                                            }
                                                            // mode2 is passed instead of the running mode, and
                                                            // no eye data is given, matching the call in the
                                                            // file-based branch after m_Signal was filled above.
                                                            // The results then go through the same negation and
                                                            // limits.
                                                            _objSignalLane.GetFrequencyModulationDepth(-15, out _cycleLengthDiff, out _stddev_fop, out _frequencyMod, ModeOfRunningScope.mode2);
                                                            _cycleLengthDiff = -_cycleLengthDiff;


                                                            if (_cycleLengthDiff >= -63.25 && _cycleLengthDiff <= -30.25)
                                                                Result1.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                Result1.UpdateTestResult(TestResult.FAIL);
                                                            Result1.UpdateTestDesc("Difference of the average cycle lengths is :" + _cycleLengthDiff.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                                            if (_stddev_fop <= 8)
                                                                Result2.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                Result2.UpdateTestResult(TestResult.FAIL);
                                                            Result2.UpdateTestDesc("standard deviation of f_op is :" + _stddev_fop.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                            if (_frequencyMod <= 8)
                                                                Result3.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                Result3.UpdateTestResult(TestResult.FAIL);
                                                            Result3.UpdateTestDesc($"standard deviation of f_mod is :" + _frequencyMod.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                            testObj.TestResultObject.AddTest(Result1);
                                                            testObj.TestResultObject.AddTest(Result2);
                                                            testObj.TestResultObject.AddTest(Result3);
                                                        }
                                                        else
                                                        {
                                                            // Reached only with an empty helper list, which adds
                                                            // a review subtest and stops.
                                                            QITestResult Result24 = new QITestResult("Tester failed to calculate measurements", 0);
                                                            Result24.UpdateTestResult(TestResult.TestEngieerReview);
                                                            testObj.TestResultObject.AddTest(Result24);
                                                            return finalResult;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // No RP/1 packet, so the whole case goes to review
                                                // with no measurement subtests.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.TestEngieerReview);
                                                testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet");
                                                return finalResult;
                                            }
                                        }
                                        else
                                        {
                                            // Without an accepted response the whole case is set
                                            // to FAIL, and no measurement subtest is added.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");

                                        }
                                    }
                                    else
                                    {
                                        // Second SRQ lookup found nothing, so the case goes to
                                        // review; Result4 is never added.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.TestEngieerReview);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }

                                }
                                else
                                {
                                    // Guarded by the same not-PASS check as at the top. The
                                    // description names SRQ/rpr when the first lookup fails.
                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.TestEngieerReview);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet.");
                                    }
                                }
                            }
                            else
                            {
                                // No negotiation phase relative to the calibration phase, so the
                                // case goes to review.
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestEngieerReview);
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                            }
                        }

                        else
                        {
                            // Missing capture file: the case goes to review unless it already
                            // passed.
                            if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestEngieerReview);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            }
                        }

                    }
                    else
                    {
                        // No calibration phase with an RP_1 message, so the case goes to review.
                        testObj.TestResultObject.UpdateTestResult(TestResult.TestEngieerReview);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration Phase");
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from reading entry 0 of an empty helper list, is
                // logged with the test id and turns the case to review.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                testObj.TestResultObject.UpdateTestResult(TestResult.TestEngieerReview);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            // Every path ends here or at an earlier return with false, so callers read the outcome
            // from TestResultObject.
            return finalResult;
        }
        /// <summary>
        /// Builds the wait condition used by ExecuteTestcase: one expected 0x00C0 message with
        /// Success decoding, with texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            // false, 1 and null are passed as is, and the expected type and decoding define what
            // the wait looks for.
            StatusMessageElement smg1 = new StatusMessageElement(MsgType_Str._0x00C0, false, 1, MsgDecodedEnum.Success, null);
            smg1.strReceivedExpData = "Tester Sent Configuration Message";
            smg1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMsgs.Add(smg1);
            // The single-element list is wrapped in the StatusMessage that waitforvalidMsgs
            // receives.
            return new StatusMessage(statusMsgs);
        }

    }
}
