/*
 * Runs and then grades a transmitter frequency-modulation compliance test for a medium-power
 * device with an FSK-capable link, driven through a shared tester communication object.
 * ExecuteTestcase selects the high-power coil, starts the tester service, prompts the operator
 * through coil removal and placement, and snapshots the captured messages into
 * qIvalidationhelpers. It also leaves a waveform or log file path in outloaction. ValidateTest
 * must run afterwards: it reads that snapshot and that file, checks the SRQ/fsk exchange, measures
 * cycle-length difference and two deviations, and records every outcome in
 * testObj.TestResultObject.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_2_0_1;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// One test-case implementation behind iTestCase; the instance carries state from
    /// ExecuteTestcase to ValidateTest, so both must be called on the same object.
    /// </summary>
    public class TD_7_2_2_MP_TX_COM_MOD_TC1c_Frequency_Modulation : iTestCase
    {
        #region Parameters.........

        /// <summary>
        /// Tester communication object used for every coil, service, scope and message-decoding
        /// call; it can be replaced through ObjComm before execution.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        
        /// <summary>
        /// Holds the test ID passed to Start_Service and Stop_Service, and the result object that
        /// both methods update.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase appends one helper per run, and ValidateTest reads only index 0, so a
        /// second run on the same instance is never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Path of the captured waveform (.wfm) or DMA3 log; written by ExecuteTestcase and checked
        /// with File.Exists in ValidateTest, so it stays empty if no capture branch ran.
        /// </summary>
        private string outloaction = "";

        /// <summary>
        /// Short test name used as the base file name of the saved waveform, giving paths of the
        /// form DirSignalPath + shortTestID + ".wfm".
        /// </summary>
        private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_2_MP_TX_COM_MOD_TC1c_Frequency_Modulation);

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion Parameters.........
        /// <summary>
        /// Constructor
        /// </summary>
        public TD_7_2_2_MP_TX_COM_MOD_TC1c_Frequency_Modulation()
        {
            // The communication object is fetched once at construction and kept for both execution
            // and validation.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty; ValidateTest indexes element 0, so calling it without a prior capture
            // throws, and the catch block turns that into NotVerified.
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// This method will perform the selected test case.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blnRetValue = false;
            // Runs only for a Medium_Power DUT whose potential power value reaches 7; otherwise
            // the else branch marks the result NA, which ValidateTest later turns into SKIPPED. A
            // qualifying device whose test is not selected gets no result update at all.
            if (QIHelper._dutProfile == DutProfile.Medium_Power && (int)CommonHelper.potentialPower >= 7)
            {
                // Skipped test cases leave outloaction and the helper list untouched.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // In these two modes, capture comes from the tester itself, so no ScopeControl
                    // connection check or RunSingle/Wait calls are made.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Tester || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TesterwithTekScope)
                    {
                        //Configuring coil to higher power mode
                        CoilType coilType = CoilType.MPP_HighPower;
                        // The coil must be selected before Start_Service so the service runs with
                        // the high-power coil configuration.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType);
                        ObjComm.Start_Service(testObj.TestId, null);
                        // Enables the packet trigger on digital RPP status messages before the
                        // test starts; the same call with MsgType.Unknown near the end of the
                        // branch switches it away from RPP again.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Digital, false, GeneralRequest.SSTAT, SpecificRequest.RPP, 0);
                        //Selecting User Interactions
                        List<byte> lstUserInteractions = new List<byte>();
                        // The interaction list starts with the bytes decoded from the enum value,
                        // and the two extra codes are appended after them, so their order in the
                        // list is fixed.
                        lstUserInteractions = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._Output20msFLastContractViolationDetected, -1);
                        lstUserInteractions.Add(3);
                        lstUserInteractions.Add(8);
                        //Starting Test case
                        ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.TX_ANALOG_MODULATION_INFORMATION, true, true, lstUserInteractions, false, -1, true, 0, false, false, -1);
                        // The operator is first asked to remove any coil and then to add the
                        // selected one, so the coil comes back in after the test has started and
                        // the capture sees that placement.
                        ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.NoCoil, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.ADD, coilType, true, false, false);
                        //Logging data for Actual execution
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshot of the decoded messages for this run, with no subtest and the
                        // coil used; ValidateTest searches phases and packets in this snapshot.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubTest, coilType));
                        // With the Tek scope attached to the tester, the measurement source is the
                        // DMA3 log named by AppController; otherwise the operator must copy the
                        // waveform by hand.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TesterwithTekScope)
                        {
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        }
                        else
                        {
                            // The dialog blocks until the operator confirms the file was copied,
                            // so outloaction is set only after that point.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "",
                "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            // Built path assumes the operator used the exact name shown in the
                            // prompt; ValidateTest fails the File.Exists check otherwise.
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // Trigger is switched back before the service stops, mirroring the order
                        // of setup.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest.SSTAT, SpecificRequest.RPP, 0);
                        // Stop_Service uses the same test ID as Start_Service to end this run.
                        ObjComm.Stop_Service(testObj.TestId);
                    }
                    else
                    {
                        // Standalone scope modes need a live scope connection; without it nothing
                        // is captured and only a message is shown.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            //Configuring coil to higher power mode
                            CoilType coilType = CoilType.MPP_HighPower;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType);
                            ObjComm.Start_Service(testObj.TestId, null);
                            // The scope is armed for a single acquisition and waited on before the
                            // tester trigger and test start, so the capture window is open when
                            // traffic begins.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Digital, false, GeneralRequest.SSTAT, SpecificRequest.RPP, 0);
                            //Selecting User Interactions
                            List<byte> lstUserInteractions = new List<byte>();
                            // Same interaction list as the tester-mode branch: decoded enum bytes
                            // followed by the two appended codes.
                            lstUserInteractions = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._Output20msFLastContractViolationDetected, -1);
                            lstUserInteractions.Add(3);
                            lstUserInteractions.Add(8);
                            //Starting Test case
                            ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.TX_ANALOG_MODULATION_INFORMATION, true, true, lstUserInteractions, false, -1, true, 0, false, false, -1);
                            ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.NoCoil, true, true, false);
                            ObjComm.Pol_UserInteractions(TestAction.ADD, coilType, true, false, false);
                            //Logging data for Actual execution
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubTest, coilType));
                            // The operator confirms the scope captured the signal, re-placing the
                            // coil if needed, before the waveform is saved.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);

                            // SaveSignal is asked to save channel "1" under shortTestID and
                            // returns the saved path through outloaction; on failure the operator
                            // saves manually and the path is rebuilt.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            // Waits on the scope after saving and before the trigger is switched
                            // and the service stopped.
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest.SSTAT, SpecificRequest.RPP, 0);
                            ObjComm.Stop_Service(testObj.TestId);
                        }

                        else
                        {
                            // No capture happens here, so the helper list stays empty and
                            // outloaction stays unset; a following ValidateTest ends in its catch
                            // block with NotVerified.
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                        }

                    }
                }
            }
                else
                {
                    //Updating test result and test description
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    // Marks the test NA with an explanation; ValidateTest converts NA to SKIPPED
                    // without evaluating anything.
                    testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.");
                }
            return blnRetValue;
        }

        /// <summary>
        /// This method will validate the test results.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blnRetValue = false;
            try
            {
                // NA from execution is reported as SKIPPED and validation stops here.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = TestResult.SKIPPED;
                    blnRetValue = false;
                    return blnRetValue;
                }
                // A result already at PASS is left as is and no measurements are redone.
                if (testObj.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Four sub-results: three waveform measurements and the SRQ/fsk packet check.
                    // TR_4 is always added once the SRQ/fsk packet is found; TR_1 to TR_3 are
                    // added only if the measurements run.
                    QITestResult TR_1 = new QITestResult("TD_7_2_2 : Difference of the average cycle lengths", 1);
                    QITestResult TR_2 = new QITestResult("TD_7_2_2 : standard deviation of f_op", 2);
                    QITestResult TR_3 = new QITestResult("TD_7_2_2 : standard deviation of f_mod", 3);
                    QITestResult TR_4 = new QITestResult("TD_7_2_2 : Validate SRQ/fsk data packet fields", 4);
                    bool isparameterssupported = false;
                    //Getting Calibration Phase
                    QIPhaseControl CalPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.Digital, -1, MsgDecodedEnum.RPP);
                    if (CalPhase != null)
                    {
                        // The waveform or log saved during execution must exist before any
                        // measurement is attempted.
                        if (File.Exists(outloaction))
                        {
                            // Default eye data, replaced only in TesterwithTekScope mode; the
                            // fallback block later reads its CoilVoltage list.
                            FSKEyeData eyedata = new FSKEyeData();
                            //Getting Negotiation Phase and Verifying SRQ/fsk packet response.
                            QIPhaseControl SrqPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, CalPhase.index);
                            if (SrqPhase != null)
                            {
                                // The SRQ packet found with argument 2 only has to exist; it is
                                // not verified further.
                                QIMsg _SRQrpr = ObjComm.objhelper.GetExpectedQIMessage(SrqPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ, 2);
                                if (_SRQrpr != null)
                                {
                                    // The SRQ/fsk packet is looked up in the same negotiation
                                    // phase and its fields are verified into TR_4.
                                    QIMsg _SRQ_fsk = ObjComm.objhelper.GetExpectedQIMessage(SrqPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ, 3);
                                    if (_SRQ_fsk != null)
                                    {
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(TR_4, _SRQ_fsk, 3, -1, 1, 0, 0);
                                        //Getting Response of SRQ/fsk packet
                                        QIMsg resp = ObjComm.objhelper.GetQImessageResponse(SrqPhase.qIMsgs, _SRQ_fsk, MsgDecodedEnum.FSK);
                                        if (resp != null)
                                        {
                                            // A response of type Renegotiate counts as acceptance
                                            // of the requested FSK parameters; any other type
                                            // fails TR_4 and skips the measurements.
                                            if (resp.msgType == MsgType.Renegotiate)
                                            {
                                                isparameterssupported = true;
                                                TR_4.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                isparameterssupported = false;
                                                TR_4.UpdateTestResult(TestResult.FAIL);
                                            }

                                            // Records the response type and its start time,
                                            // formatted in milliseconds, for the report.
                                            TR_4.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", resp.msgType, StaticHelpers.FormatTime(resp.dStartTime, AppFrameWork.Units.MILLI)));
                                        }
                                        else
                                        {
                                            isparameterssupported = false;
                                            TR_4.UpdateTestResult(TestResult.FAIL);
                                            TR_4.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");

                                        }
                                        // TR_4 is added whether it passed or failed, before the
                                        // acceptance flag decides if measurements follow.
                                        testObj.TestResultObject.AddTest(TR_4);
                                        if (isparameterssupported)
                                        {
                                            //Calculating Measurements
                                            QIMsg RP_1 = ObjComm.objhelper.GetExpectedQIMessage(CalPhase.qIMsgs, MsgType.Digital, MsgDecodedEnum.RPP, 1);
                                            // When RP_1 is null, the lifted comparison with a null
                                            // start time is false, so Find returns null instead of
                                            // throwing.
                                            QIMsg ID = CalPhase.qIMsgs.Find(x => x.msgCategory == MsgCategory.PRU_RESPONSE && x.dStartTime > RP_1?.dStartTime);
                                            if (RP_1 != null)
                                            {
                                                List<FSKEyeData> FSKData = new List<FSKEyeData>();
                                                QISignalLane LaneChannel = new QISignalLane();
                                                // Outputs start at zero and are overwritten by
                                                // GetFrequencyModulationDepth in whichever branch
                                                // runs.
                                                double average = 0, FminDeviation = 0, FmaxDeviation = 0;

                                                // With the Tek scope attached to the tester, the eye
                                                // data is formatted from the data stream between
                                                // RP_1's stop time and the PRU response's start
                                                // time, so both packets are required.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TesterwithTekScope)
                                                {
                                                    if (ID != null)
                                                    {
                                                        DataStreamService datastreamerobj = DataStreamService.getDatastreamerServiceObj(false);
                                                        datastreamerobj.FormatFSKEyeData(RP_1.dStopTime, ID.dStartTime, out eyedata);
                                                        // Measurement needs at least one time period in the
                                                        // eye data; otherwise the test ends NotVerified with
                                                        // an extra zero-numbered result.
                                                        if (eyedata != null && eyedata.Timeperiods.Count > 0)
                                                        {
                                                            // The eye data is passed in directly, so no signal
                                                            // file is read in this mode.
                                                            LaneChannel.GetFrequencyModulationDepth(-15, out average, out FminDeviation, out FmaxDeviation, ModuleHelperTPR.scopeModeOfRun, eyedata);
                                                        }
                                                        else
                                                        {
                                                            QITestResult TR_1_3 = new QITestResult("Tester failed to calculate measurements", 0);
                                                            TR_1_3.UpdateTestResult(TestResult.NotVerified);
                                                            testObj.TestResultObject.AddTest(TR_1_3);
                                                            return blnRetValue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without the PRU response there is no end time for
                                                        // the data-stream window, so the measurement is
                                                        // reported as NotVerified.
                                                        QITestResult TR_1_4 = new QITestResult("Tester failed to calculate measurements", 0);
                                                        TR_1_4.UpdateTestResult(TestResult.NotVerified);
                                                        testObj.TestResultObject.AddTest(TR_1_4);
                                                        return blnRetValue;

                                                    }
                                                }
                                                else
                                                {
                                                    // Other modes read the coil-current channel from the
                                                    // saved waveform file, find edge crossings over the
                                                    // whole buffer between its high and low levels, and
                                                    // then measure.
                                                    LaneChannel.ReadSignal(outloaction, (int)Channels.CoilCurrent);
                                                    LaneChannel.UpdateEdgeCrossings(LaneChannel.m_Signal.HighValue, LaneChannel.m_Signal.LowValue, 0, LaneChannel.m_Signal.DataChunkBuffer.Length);
                                                    LaneChannel.GetFrequencyModulationDepth(-15, out average, out FminDeviation, out FmaxDeviation, ModuleHelperTPR.scopeModeOfRun);
                                                }
                                                // The measured average is negated before checking it
                                                // against [-63.25, -30.25], both ends inclusive. For
                                                // example, 45 becomes -45 and passes, while 20
                                                // becomes -20 and fails because it is above -30.25.
                                                average = -average;
                                                if (average >= -63.25 && average <= -30.25) TR_1.UpdateTestResult(TestResult.PASS);
                                                else TR_1.UpdateTestResult(TestResult.FAIL);
                                                // Format "#0.0#" keeps one to two decimals, so -45
                                                // prints as "-45.0" and -45.678 as "-45.68".
                                                TR_1.UpdateTestDesc("Difference of the average cycle lengths is :" + average.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                                // Both deviation limits are inclusive: 8.0 passes
                                                // and 8.01 fails.
                                                if (FminDeviation <= 8) TR_2.UpdateTestResult(TestResult.PASS);
                                                else TR_2.UpdateTestResult(TestResult.FAIL);
                                                TR_2.UpdateTestDesc("standard deviation of f_op is :" + FminDeviation.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                if (FmaxDeviation <= 8) TR_3.UpdateTestResult(TestResult.PASS);
                                                else TR_3.UpdateTestResult(TestResult.FAIL);
                                                TR_3.UpdateTestDesc("standard deviation of f_mod is :" + FmaxDeviation.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                // The three measurement results are added after
                                                // TR_4, in this order.
                                                testObj.TestResultObject.AddTest(TR_1);
                                                testObj.TestResultObject.AddTest(TR_2);
                                                testObj.TestResultObject.AddTest(TR_3);

                                                // In TesterwithTekScope mode a non-PASS overall
                                                // result triggers a second attempt on the raw
                                                // coil-voltage samples carried in the same eye data.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TesterwithTekScope)
                                                {
                                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                    {
                                                        // Results gathered so far are reset before the
                                                        // retry, and the same TR_1 to TR_3 objects are
                                                        // re-evaluated and added again below.
                                                        testObj.TestResultObject.ResetTestResults();
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                                        if (qIvalidationhelpers.Count > 0)
                                                        {
                                                            if (eyedata.CoilVoltage.Count > 0)
                                                            {
                                                                // Raw coil-voltage samples are cast to ushort and
                                                                // decoded as 12-bit ADC values for the coil-voltage
                                                                // channel before being loaded into the lane.
                                                                List<double> coilvoltage = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue((int)Channels.CoilVoltage, eyedata.CoilVoltage.ConvertAll(x => (ushort)x));
                                                                // The signal is read without a file here; its buffer
                                                                // and levels are then overwritten with the decoded
                                                                // samples.
                                                                LaneChannel.ReadSignal();
                                                                if (coilvoltage.Count > 0)
                                                                {
                                                                    // The decoded samples become the buffer, and their
                                                                    // maximum and minimum serve as both the max/min and
                                                                    // the high/low levels used for edge crossing.
                                                                    LaneChannel.m_Signal.DataChunkBuffer = coilvoltage.ToArray();
                                                                    LaneChannel.m_Signal.MaxValue = coilvoltage.Max();
                                                                    LaneChannel.m_Signal.MinValue = coilvoltage.Min();
                                                                    LaneChannel.m_Signal.HighValue = coilvoltage.Max();
                                                                    LaneChannel.m_Signal.LowValue = coilvoltage.Min();
                                                                    LaneChannel.m_Signal.RecordLength = coilvoltage.Count();
                                                                    // Sample rate is a fixed constant, not derived from
                                                                    // the data.
                                                                    LaneChannel.m_Signal.SampleRate = 0.00000024;
                                                                    // Edge crossings span the whole buffer through
                                                                    // explicit bounds of 0 and the buffer length.
                                                                    LaneChannel.UpdateEdgeCrossings(LaneChannel.m_Signal.HighValue, LaneChannel.m_Signal.LowValue, 0, LaneChannel.m_Signal.DataChunkBuffer.Length);
                                                                    LaneChannel.m_Signal.ChunkStartIndex = 0;
                                                                    LaneChannel.m_Signal.ChunkEndIndex = coilvoltage.Count;

                                                                }
                                                                else
                                                                {
                                                                    // An empty decode result leaves nothing to measure,
                                                                    // so the retry ends NotVerified.
                                                                    QITestResult TR_1_3 = new QITestResult("Tester failed to calculate measurements", 0);
                                                                    TR_1_3.UpdateTestResult(TestResult.NotVerified);
                                                                    testObj.TestResultObject.AddTest(TR_1_3);
                                                                    return blnRetValue;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                QITestResult TR_1_3 = new QITestResult("Tester failed to calculate measurements", 0);
                                                                TR_1_3.UpdateTestResult(TestResult.NotVerified);
                                                                testObj.TestResultObject.AddTest(TR_1_3);
                                                                return blnRetValue;
                                                            }
                                                            // The retry measures in Playback mode and passes no
                                                            // eye data, so it works from the lane buffer filled
                                                            // above.
                                                            LaneChannel.GetFrequencyModulationDepth(-15, out average, out FminDeviation, out FmaxDeviation, ModeOfRunningScope.Playback);
                                                            // Same negation and limits as the first pass: for
                                                            // example, 50 becomes -50 and passes.
                                                            average = -average;
                                                            if (average >= -63.25 && average <= -30.25) TR_1.UpdateTestResult(TestResult.PASS);
                                                            else TR_1.UpdateTestResult(TestResult.FAIL);
                                                            TR_1.UpdateTestDesc("Difference of the average cycle lengths is :" + average.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                                            if (FminDeviation <= 8) TR_2.UpdateTestResult(TestResult.PASS);
                                                            else TR_2.UpdateTestResult(TestResult.FAIL);
                                                            TR_2.UpdateTestDesc("standard deviation of f_op is :" + FminDeviation.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                            if (FmaxDeviation <= 8) TR_3.UpdateTestResult(TestResult.PASS);
                                                            else TR_3.UpdateTestResult(TestResult.FAIL);
                                                            TR_3.UpdateTestDesc("standard deviation of f_mod is :" + FmaxDeviation.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                            // The re-evaluated results are added again after the
                                                            // reset.
                                                            testObj.TestResultObject.AddTest(TR_1);
                                                            testObj.TestResultObject.AddTest(TR_2);
                                                            testObj.TestResultObject.AddTest(TR_3);
                                                        }
                                                        else
                                                        {
                                                            QITestResult TR_1_3 = new QITestResult("Tester failed to calculate measurements", 0);
                                                            TR_1_3.UpdateTestResult(TestResult.NotVerified);
                                                            testObj.TestResultObject.AddTest(TR_1_3);
                                                            return blnRetValue;
                                                        }
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // Without the RP/1 packet there is no time anchor
                                                // for the measurement window, so nothing is
                                                // measured.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                                                testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet");
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the SRQ/fsk response is missing or is
                                            // not Renegotiate; TR_4 has already been added with
                                            // its FAIL detail.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    // A missing SRQ/rpr packet is reported only if the overall
                                    // result is not already PASS.
                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet.");
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                            }
                        }
                        else
                        {
                            // A missing capture file is reported as NotVerified, with a prompt to
                            // check the setup.
                            if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration Phase");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including indexing an empty helper list or a null lane signal, is
                // logged with the test ID and recorded as NotVerified instead of escaping
                // ValidateTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                testObj.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return blnRetValue;
        }
        /// <summary>
        /// Builds the status description that waitforvalidMsgs uses while ExecuteTestcase waits: a
        /// single element expecting a Configuration message decoded as FSK.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // The false flag and the 1 are passed to the element constructor as given; the braces
            // that follow form a plain block that sets the two prompt texts by assignment.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.FSK);
            {
                // Texts shown to the operator once the configuration message is seen and while it
                // is still missing.
                statusMessageElement.strReceivedExpData = "Tester Sent Configuration Message";
                statusMessageElement.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            };
            statusMessageElements.Add(statusMessageElement);
            // Wraps the single element together with the value 1 as the status message passed to
            // the wait call.
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
