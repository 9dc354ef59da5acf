/*
 * Runs and then grades one Qi compliance test that measures FSK frequency modulation on the power
 * transmitter's coil signal. ExecuteTestcase drives the tester through the shared QI_TesterCommCfg
 * object: it selects a coil, arms a packet trigger, starts the test sequence and waits for
 * messages. It then stores the decoded message phases in qIvalidationhelpers and records in
 * outloaction where the captured waveform or log file lives. ValidateTest must run afterwards on
 * the same instance, because it reads both. It walks the calibration and negotiation phases to
 * find the SRQ/fsk exchange, then measures three timing values from a waveform file or streamed
 * samples and grades each against fixed limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTra;
using System.Windows.Forms;
using QiDataResultsModel;
using System.IO;
using TelroTraTPR;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// testCase must be assigned before either run method is called, because both read and write
    /// testObj.TestResultObject, and a null value there throws as soon as the applicability gate
    /// passes.
    /// </summary>
    public class TD_7_2_6_MP_TX_COM_MOD_TC4c_frequency_modulation : iTestCase
    {
        /// <summary>
        /// Filled in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject(). Every tester,
        /// scope and message call in both run methods goes through this one object, so its state
        /// carries over from ExecuteTestcase to ValidateTest.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase. Methods here use testObj and testCase interchangeably, and
        /// both refer to this same object.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Written only by ExecuteTestcase and read by ValidateTest. It holds a DMA3 log path in
        /// offline data-alert mode and a .wfm waveform path otherwise. If it stays empty,
        /// File.Exists fails and validation reports that the log files are missing.
        /// </summary>
        private string outloaction = String.Empty;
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
        /// ExecuteTestcase appends one captured message set per run, and ValidateTest reads only
        /// the entry at index 0. If the list is empty, that index throws, and the catch in
        /// ValidateTest reports the case as Error.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Computed once per instance from the enum value. It names the waveform file, so with a
        /// signal folder D the expected file is D + shortTestID + ".wfm".
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_6_MP_TX_COM_MOD_TC4c);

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

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Creates an empty validation list so ExecuteTestcase can append to it without a null
        /// check.
        /// </summary>
        public TD_7_2_6_MP_TX_COM_MOD_TC4c_frequency_modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region execulte
        /// <summary>
        /// Produces no measurement itself. It sets NA when the DUT does not qualify, and otherwise
        /// captures messages and a signal location for ValidateTest. It returns false on every
        /// path, so callers read the outcome from TestResultObject.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRet = false;

            // Applies only to the Capripower profile with potential power of at least 15. For
            // example, 15 runs the test, while 14.9 marks the case NA with the explanatory
            // description.
            if (QIHelper._dutProfile == DutProfile.Capripower  && CommonHelper.PotentialPowerValue >= 15)
            {
                // When the case is not selected, nothing is captured and no result is written, so
                // ValidateTest later finds an empty validation list.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Both offline modes skip the live scope entirely. Only the online branch
                    // below checks the scope connection and acquires through ScopeObj.
                    if (ModeOfRunningScope.OofflineDataAlert == ModuleHelperTPR.scopeModeOfRun || ModeOfRunningScope.Offline == ModuleHelperTPR.scopeModeOfRun)
                    {
                        // The test runs on CoilA14. The same value is passed to
                        // StartTestCase_V_1_3, the long-packet interaction and the stored
                        // validation helper, so they all refer to the same coil.
                        CoilType coil = CoilType.CoilA14;
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil);
                        // Starts the tester service for this test ID. Stop_Service with the same
                        // ID closes it once the messages and the file location have been
                        // collected.
                        this.m_ObjComm.Start_Service(testObj.TestId, null, false, 223);
                        // Arms the packet trigger on RP_1 with the FSK transmit-window request
                        // type. This is the same response type that ValidateTest later requires
                        // for its first pass criterion.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.RP_1, false, GeneralRequest.CommunicationsAndControl, SpecificRequest.Data_Packet_FSKTransmit_Window_In_Send, 0, Convert.ToByte(0));

                        List<byte> additionalByte = new List<byte>();
                        // The parameter bytes start with the decoded bytes for PTx_MP_TC4c, and
                        // the two literal values 3 and 31 are appended after them in that order
                        // before the list is handed to StartTestCase_V_1_3.
                        additionalByte = m_ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTx_MP_TC4c);
                        additionalByte.Add(3);
                        additionalByte.Add(31);
                        // Starts the physical-layer test sequence with the built parameter bytes.
                        // It must come after the trigger is armed, so the packets it provokes can
                        // be caught.
                        this.m_ObjComm.StartTestCase_V_1_3(1, coil, SectionID.Physical_Layer, true, true, additionalByte,false);
                        this.m_ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.CoilA11);
                        this.m_ObjComm.Pol_UserInteractions(TestAction.Send_FSK_Long_Packets, coil);
                        // Blocks until the status messages from AddStatusMsgs are seen or the
                        // five-minute delay from QITimingParameters runs out. The captured
                        // messages are read only after this returns.
                        this.m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        // Snapshots the updated messages into a new validation helper.
                        // ValidateTest searches the QIPhaseControl of this entry for the
                        // calibration and negotiation phases.
                        qIvalidationhelpers.Add(new QIvalidationhelper(this.m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coil));
                        // Data-alert mode points validation at the DMA3 log in the signal folder.
                        // Plain offline mode asks the operator to copy the scope waveform by hand
                        // and expects it under shortTestID.wfm.
                        if (ModeOfRunningScope.OofflineDataAlert == ModuleHelperTPR.scopeModeOfRun)
                        {
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        }
                        else
                        {
                            // The dialog blocks until OK is clicked, so the path set on the next
                            // line should exist before validation checks it with File.Exists.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // Re-arms the trigger with MsgEmpty, which replaces the RP_1 trigger set
                        // before the capture, and then the service is stopped.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.MsgEmpty, false, GeneralRequest.CommunicationsAndControl, SpecificRequest.Data_Packet_FSKTransmit_Window_In_Send, 0, Convert.ToByte(0));
                        this.m_ObjComm.Stop_Service(testObj.TestId);
                    }
                    else
                    {
                        // Online mode needs a live scope connection. Without one, only a setup
                        // message is shown; no result is written and no messages are captured.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType coil = CoilType.CoilA14;
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil);
                            this.m_ObjComm.Start_Service(testObj.TestId, null, false, 223);
                            // Starts a single scope acquisition and waits on the scope before the
                            // trigger is armed, so the capture is in place when the tester starts
                            // sending packets.
                            this.m_ObjComm.ScopeObj.RunSingle();
                            this.m_ObjComm.ScopeObj.Wait();
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.RP_1, false, GeneralRequest.CommunicationsAndControl, SpecificRequest.Data_Packet_FSKTransmit_Window_In_Send, 0, Convert.ToByte(0));

                            List<byte> additionalByte = new List<byte>();
                            additionalByte = m_ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTx_MP_TC4c);
                            additionalByte.Add(3);
                            additionalByte.Add(31);
                            this.m_ObjComm.StartTestCase_V_1_3(1, coil, SectionID.Physical_Layer, true, true, additionalByte,false);
                            this.m_ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.CoilA11);
                            this.m_ObjComm.Pol_UserInteractions(TestAction.Send_FSK_Long_Packets, coil);
                            this.m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                            qIvalidationhelpers.Add(new QIvalidationhelper(this.m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coil));
                            // Lets the operator confirm the scope actually captured a signal, and
                            // reposition the coil if it did not, before the waveform is saved.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                            // SaveSignal for channel "1" fills outloaction through its out
                            // parameter. When it returns false, the operator copies the file
                            // manually and the path falls back to the folder plus shortTestID.wfm.
                            if (!this.m_ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            // Waits on the scope again after saving and before the trigger is
                            // reset and the service is stopped.
                            this.m_ObjComm.ScopeObj.Wait();
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.MsgEmpty, false, GeneralRequest.CommunicationsAndControl, SpecificRequest.Data_Packet_FSKTransmit_Window_In_Send, 0, Convert.ToByte(0));
                            this.m_ObjComm.Stop_Service(testObj.TestId);
                        }
                        else
                        {
                            // No result is updated here, so the case keeps whatever result it had
                            // before this run.
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                        }
                    }
                }
            }
            else
            {
                // Sets NA with the reason text. ValidateTest sees NA and returns at once without
                // measuring.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.");
            }
            return bRet;
        }
        #endregion

        #region validate
        /// <summary>
        /// Grades the data captured by ExecuteTestcase. It exits early for NA, does nothing for an
        /// existing PASS, and otherwise walks from the calibration phase to the SRQ/fsk response
        /// and then to the three timing measurements. Each missing step sets a case-level Error or
        /// FAIL with its own description. Any exception becomes Error. The return value is false on
        /// every path.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRet = false;

            try
            {
                // NA from ExecuteTestcase is kept as is and ends validation. A result that is
                // already PASS falls into the empty branch and is left untouched.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = TestResult.NA;
                    return bRet;
                }
                else if (testCase.TestResultObject.TestResult == TestResult.PASS)
                {
                }
                else
                {
                    // Four sub-results: the average cycle-length difference, the two standard
                    // deviations, and the SRQ/fsk response check. Each is added to the case only
                    // after it has been graded.
                    QITestResult BSUTSRQDataPacket = new QITestResult("TD_7_2_6 : Difference of the average cycle lengths", 1);
                    QITestResult TrueFWDelayDataPACKET = new QITestResult("TD_7_2_6 : standard deviation of f_op", 2);
                    QITestResult FWDelayDataPACKET = new QITestResult("TD_7_2_6 : standard deviation of f_mod", 3);
                    QITestResult DelayValidation = new QITestResult("TD_7_2_6 : Validate SRQ/fsk data packet fields", 4);

                    bool bRetVal = false;
                    // Finds the calibration phase that carries an RP_1 message. Its index bounds
                    // the negotiation-phase search below, and its messages supply the RP_1 packet
                    // that starts the measurement window.
                    QIPhaseControl qiphNeg = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.RP_1, -1, MsgDecodedEnum.RP_1);
                    if (qiphNeg != null)
                    {
                        // A missing file is reported as Error only when the case is not already
                        // PASS.
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData data = new FSKEyeData();
                            // Looks for the negotiation phase before the calibration phase found
                            // above, because the SRQ requests and their response are expected
                            // there.
                            QIPhaseControl qiph = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qiphNeg.index);
                            if (qiph != null)
                            {
                                // The message looked up with argument 2 must exist before the one
                                // looked up with 3 is searched for. If it is missing, the case is
                                // Error with the SRQ/rpr text.
                                QIMsg exWirlessCharging = m_ObjComm.objhelper.GetExpectedQIMessage(qiph.qIMsgs, MsgType.Rqst, MsgDecodedEnum.SRQ_fsk, 2);
                                if (exWirlessCharging != null)
                                {
                                    QIMsg SRQ4c = m_ObjComm.objhelper.GetExpectedQIMessage(qiph.qIMsgs, MsgType.Rqst, MsgDecodedEnum.SRQ_fsk, 3);
                                    if (SRQ4c != null)
                                    {
                                        // Field checks on the found SRQ/fsk message go through the
                                        // helper with the same DelayValidation result that the
                                        // response check below then updates.
                                        m_ObjComm.objhelper.VerifySpecificRequest_V2_0(DelayValidation, SRQ4c, 3);
                                        QIMsg resp = m_ObjComm.objhelper.GetQImessageResponse(qiph.qIMsgs, SRQ4c, MsgDecodedEnum.SpecificRequest);
                                        // Criterion 1 passes only when the reply to SRQ/fsk has
                                        // the FSK transmit-window message type. The description
                                        // then records that type and its start time formatted in
                                        // microseconds. A missing reply counts as FAIL.
                                        if (resp != null)
                                        {
                                            //Pass criteria (criteria 1)
                                            if (resp.msgType == MsgType.Data_Packet_FSKTransmit_Window_In_Send)
                                            {
                                                bRetVal = true;
                                                DelayValidation.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                bRetVal = false;
                                                DelayValidation.UpdateTestResult(TestResult.FAIL);
                                            }
                                            DelayValidation.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", resp.msgType, StaticHelpers.FormatTime(resp.dStartTime, Units.MicroSeconds)));
                                        }
                                        else
                                        {
                                            bRetVal = false;
                                            DelayValidation.UpdateTestResult(TestResult.FAIL);
                                            DelayValidation.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        testObj.TestResultObject.AddTest(DelayValidation);
                                        // Timing is measured only after criterion 1 passes.
                                        // Otherwise the whole case is set to FAIL with the
                                        // unsupported-FSK text, with DelayValidation already
                                        // added.
                                        if (bRetVal)
                                        {
                                            // The first RP_1 in the calibration phase marks where
                                            // the measured FSK window starts.
                                            QIMsg BSUTSRQw4c = m_ObjComm.objhelper.GetExpectedQIMessage(qiphNeg.qIMsgs, MsgType.RP_1, MsgDecodedEnum.RP_1, 1);
                                            // This runs before the null check below. If no RP_1
                                            // was found, the lifted comparison with null is false
                                            // for every message, so nextMsg is null. Otherwise it
                                            // is the first Figure message starting after that
                                            // RP_1.
                                            QIMsg nextMsg = qiphNeg.qIMsgs.Find(x => x.msgCategory == MsgCategory.Figure && x.dStartTime > BSUTSRQw4c?.dStartTime);
                                            if (BSUTSRQw4c != null)
                                            {
                                                List<FSKEyeData> CoilFullSamples = new List<FSKEyeData>();
                                                QISignalLane SignalA = new QISignalLane();
                                                double difavcyclelen = 0, stddefop = 0, stddefmod = 0;
                                                // Data-alert mode measures streamed samples between
                                                // the RP_1 stop time and the next Figure message
                                                // start. Other modes read the saved waveform file
                                                // instead.
                                                if (ModeOfRunningScope.OofflineDataAlert == ModuleHelperTPR.scopeModeOfRun)
                                                {
                                                    if (nextMsg != null)
                                                    {
                                                        TelroTra.DataStreamService dataStream = TelroTra.DataStreamService.getDatastreamerServiceObj();
                                                        // Replaces the FSKEyeData created earlier through
                                                        // the out parameter. That same data object supplies
                                                        // CoilVoltage later if the retry below runs.
                                                        dataStream.FormatFSKEyeData(BSUTSRQw4c.dStopTime, nextMsg.dStartTime, out data);
                                                        // Null data or no time periods means nothing can be
                                                        // measured, so an Error sub-result is added and
                                                        // validation stops.
                                                        if (data == null || data.Timeperiods.Count <= 0)
                                                        {
                                                            QITestResult DataError = new QITestResult("Tester failed to calculate measurements");
                                                            DataError.UpdateTestResult(TestResult.Error);
                                                            testObj.TestResultObject.AddTest(DataError);
                                                            return false;
                                                        }
                                                        // The three outputs come back in ns, as the limit
                                                        // texts below show. The 125 and the run mode are
                                                        // passed through unchanged, and data supplies the
                                                        // samples.
                                                        SignalA.GetFrequencyModulationDepth(125, out difavcyclelen, out stddefop, out stddefmod, ModuleHelperTPR.scopeModeOfRun, data);

                                                    }
                                                    else
                                                    {
                                                        QITestResult DataError = new QITestResult("Tester failed to calculate measurements");
                                                        DataError.UpdateTestResult(TestResult.Error);
                                                        testObj.TestResultObject.AddTest(DataError);
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    // Loads the waveform file and computes edge
                                                    // crossings between the signal's high and low values
                                                    // over the whole buffer, from index 0 to its length,
                                                    // before the measurement. The measurement is then
                                                    // passed null data, so it works from the loaded
                                                    // signal.
                                                    SignalA.ReadSignal(outloaction, 45);
                                                    SignalA.UpdateEdgeCrossings(SignalA.m_Signal.HighValue, SignalA.m_Signal.LowValue, 0, SignalA.m_Signal.DataChunkBuffer.Length);

                                                    SignalA.GetFrequencyModulationDepth(125, out difavcyclelen, out stddefop, out stddefmod, ModuleHelperTPR.scopeModeOfRun, null);
                                                }
                                                // The limit is inclusive, 249 to 282 ns. For
                                                // example, 265 passes, while 248.9 and 283 fail.
                                                if (difavcyclelen >= 249 && difavcyclelen <= 282)
                                                    BSUTSRQDataPacket.UpdateTestResult(TestResult.PASS);
                                                else
                                                    BSUTSRQDataPacket.UpdateTestResult(TestResult.FAIL);
                                                // The "#0.0#" format gives one or two decimals, so
                                                // 265.456 prints as 265.46 and 265 prints as 265.0.
                                                BSUTSRQDataPacket.UpdateTestDesc("Difference of the average cycle lengths is :" + difavcyclelen.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");

                                                // Both standard deviations pass at 20 ns or less.
                                                // For example, 20 passes and 20.01 fails.
                                                if (stddefop <= 20)
                                                    TrueFWDelayDataPACKET.UpdateTestResult(TestResult.PASS);
                                                else
                                                    TrueFWDelayDataPACKET.UpdateTestResult(TestResult.FAIL);
                                                TrueFWDelayDataPACKET.UpdateTestDesc("standard deviation of f_op is :" + stddefop.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                if (stddefmod <= 20)
                                                    FWDelayDataPACKET.UpdateTestResult(TestResult.PASS);
                                                else
                                                    FWDelayDataPACKET.UpdateTestResult(TestResult.FAIL);
                                                FWDelayDataPACKET.UpdateTestDesc("standard deviation of f_mod is :" + stddefmod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                testObj.TestResultObject.AddTest(BSUTSRQDataPacket);
                                                testObj.TestResultObject.AddTest(TrueFWDelayDataPACKET);
                                                testObj.TestResultObject.AddTest(FWDelayDataPACKET);

                                                // Only in data-alert mode, and only when the case is
                                                // not PASS at this point, is the measurement redone
                                                // from the raw coil-voltage samples treated as an
                                                // online signal.
                                                if (ModeOfRunningScope.OofflineDataAlert == ModuleHelperTPR.scopeModeOfRun)
                                                    if (!(testCase.TestResultObject.TestResult == TestResult.PASS))
                                                    {
                                                        // After resetting results, the same three
                                                        // QITestResult objects are graded again and added
                                                        // once more below.
                                                        testObj.TestResultObject.ResetTestResults();
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                                        //To verify the Data packets received in validationkelper or not
                                                        if (qIvalidationhelpers.Count > 0)
                                                        {
                                                            // An empty CoilVoltage list, or an empty decoded
                                                            // list, adds an Error sub-result and stops
                                                            // validation.
                                                            if (data.CoilVoltage.Count > 0)
                                                            {
                                                                // Each coil-voltage sample is cast to ushort and
                                                                // decoded by Decode12BitADCValue with 0 as the first
                                                                // argument, giving the values that fill the signal
                                                                // buffer.
                                                                List<double> StPassUnitValues = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, data.CoilVoltage.ConvertAll(x => (ushort)x));
                                                                SignalA.ReadSignal();
                                                                if (StPassUnitValues.Count > 0)
                                                                {

                                                                    // The decoded list becomes the whole signal. Its
                                                                    // maximum and minimum serve both as the value range
                                                                    // and as the high and low edge thresholds, and
                                                                    // RecordLength and the chunk end both equal the
                                                                    // sample count.
                                                                    SignalA.m_Signal.DataChunkBuffer = StPassUnitValues.ToArray();
                                                                    SignalA.m_Signal.MaxValue = StPassUnitValues.Max();
                                                                    SignalA.m_Signal.MinValue = StPassUnitValues.Min();
                                                                    SignalA.m_Signal.HighValue = StPassUnitValues.Max();
                                                                    SignalA.m_Signal.LowValue = StPassUnitValues.Min();
                                                                    SignalA.m_Signal.RecordLength = StPassUnitValues.Count();
                                                                    // Sets the sample spacing to 240e-9, on which the
                                                                    // timing measurement depends.
                                                                    SignalA.m_Signal.SampleRate = 240e-9;
                                                                    // Edge crossings are computed over the explicit
                                                                    // range from 0 to the buffer length, so they cover
                                                                    // all decoded samples.
                                                                    SignalA.UpdateEdgeCrossings(SignalA.m_Signal.HighValue, SignalA.m_Signal.LowValue, 0, SignalA.m_Signal.DataChunkBuffer.Length);
                                                                    SignalA.m_Signal.ChunkStartIndex = 0;
                                                                    SignalA.m_Signal.ChunkEndIndex = StPassUnitValues.Count;

                                                                }
                                                                else
                                                                {
                                                                    QITestResult DataError = new QITestResult("Tester failed to calculate measurements");
                                                                    DataError.UpdateTestResult(TestResult.Error);
                                                                    testObj.TestResultObject.AddTest(DataError);
                                                                    return false;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                QITestResult DataError = new QITestResult("Tester failed to calculate measurements");
                                                                DataError.UpdateTestResult(TestResult.Error);
                                                                testObj.TestResultObject.AddTest(DataError);
                                                                return false;
                                                            }
                                                            // Passing Online with null data makes the
                                                            // measurement work from the signal loaded above, not
                                                            // from FSKEyeData. It is graded with the same limits
                                                            // as the first pass.
                                                            SignalA.GetFrequencyModulationDepth(125, out difavcyclelen, out stddefop, out stddefmod, ModeOfRunningScope.Online, null);
                                                            if (difavcyclelen >= 249 && difavcyclelen <= 282)
                                                                BSUTSRQDataPacket.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                BSUTSRQDataPacket.UpdateTestResult(TestResult.FAIL);
                                                            BSUTSRQDataPacket.UpdateTestDesc("Difference of the average cycle lengths is :" + difavcyclelen.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");

                                                            if (stddefop <= 20)
                                                                TrueFWDelayDataPACKET.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                TrueFWDelayDataPACKET.UpdateTestResult(TestResult.FAIL);
                                                            TrueFWDelayDataPACKET.UpdateTestDesc("standard deviation of f_op is :" + stddefop.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                            if (stddefmod <= 20)
                                                                FWDelayDataPACKET.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                FWDelayDataPACKET.UpdateTestResult(TestResult.FAIL);
                                                            FWDelayDataPACKET.UpdateTestDesc("standard deviation of f_mod is :" + stddefmod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                            testObj.TestResultObject.AddTest(BSUTSRQDataPacket);
                                                            testObj.TestResultObject.AddTest(TrueFWDelayDataPACKET);
                                                            testObj.TestResultObject.AddTest(FWDelayDataPACKET);
                                                        }
                                                        else
                                                        {
                                                            QITestResult DataError = new QITestResult("Tester failed to calculate measurements");
                                                            DataError.UpdateTestResult(TestResult.Error);
                                                            testObj.TestResultObject.AddTest(DataError);
                                                            return false;
                                                        }
                                                    }
                                            }
                                            else
                                            {

                                                // No RP_1 in the calibration phase means there is no
                                                // measurement window, so the whole case becomes
                                                // Error.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                                testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the SRQ/fsk reply failed criterion 1.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }
                        }
                        else if (!(testCase.TestResultObject.TestResult == TestResult.PASS))
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                            testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Logs the exception with the test ID and marks the case Error, so any failed
                // lookup or measurement ends the same way.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex);
                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return bRet;
        }
        #endregion
        /// <summary>
        /// Builds the status list passed to waitforvalidMsgs. It holds a single element for a
        /// Configuration message, with the text shown when it arrives and the prompt to adjust the
        /// coil while it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusElements = new List<StatusMessageElement>();
            StatusMessageElement StatusSRQ_rpr = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.SpecificRequest);
            StatusSRQ_rpr.strReceivedExpData = "Tester Sent Configuration Message";
            StatusSRQ_rpr.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            lstStatusElements.Add(StatusSRQ_rpr);

            // Wraps the single element together with the count 1 for waitforvalidMsgs in
            // ExecuteTestcase.
            StatusMessage objStatusMsgs = new StatusMessage(lstStatusElements, 1);
            return objStatusMsgs;
        }
    }
}
