/*
 * Runs and judges a frequency-modulation compliance test on a device under test (DUT) in the EPP
 * profile. ExecuteTestcase drives the tester through one session and captures the exchanged
 * messages into qIvalidationhelpers[0]. It also records where the signal capture lives in
 * outloaction. ValidateTest then walks the captured phases and checks the SRQ packets and their
 * ACK. It measures cycle-length difference and jitter over the FSK window that follows RP1, either
 * from data-stream samples (Semi_Auto) or from a saved scope waveform (other modes).
 * ExecuteTestcase must run before ValidateTest on the same instance, because both share the
 * captured messages and the capture path.
 */
using AppFrameWork;
using TelroTraTPR;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Implements iTestCase. The framework sets testCase and calls ExecuteTestcase, then
    /// ValidateTest, and results are written into testCase.TestResultObject.
    /// </summary>
    public class TD_7_2_6_MP_TX_COM_MOD_TC4a_frequency_modulation : iTestCase
    {
        /// <summary>
        /// Tester communication object shared with the ObjComm property. The code uses the field
        /// and the property interchangeably.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field of testCase. The code reads testObj and testCase interchangeably, and both
        /// point to the same TestCaseDetails.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Message captures per coil. ExecuteTestcase appends one entry, and ValidateTest reads
        /// only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs, since both dereference its
        /// TestResultObject without a null check.
        /// </summary>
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
        /// Filled by ExecuteTestcase; ValidateTest reads [0], so an empty list makes validation
        /// throw. The catch block turns that into FailedDataNotValid.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Path of the signal capture, written by ExecuteTestcase and checked with File.Exists in
        /// ValidateTest. It is a DMA3 log in Semi_Auto mode and a .wfm waveform in other modes.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short test name used as the waveform file name (shortTestID + ".wfm") and passed to
        /// SaveSignal.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.FrequencyModulation);
        /// <summary>
        /// Obtains the tester communication configuration from GetTesterCommCfgObject and starts
        /// with an empty capture list.
        /// </summary>
        public TD_7_2_6_MP_TX_COM_MOD_TC4a_frequency_modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Runs the test only for an EPP profile with potential power of at least 15. For example,
        /// 15 runs and 14.9 is marked NA. An unselected test does nothing, and the method returns
        /// false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            if (QIHelper._dutProfile == DutProfile.EPP && CommonHelper.PotentialPowerValue >= 15)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Semi_Auto and Manual collect the waveform without remote scope control.
                    // Every other mode drives the scope directly and needs a live scope
                    // connection.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Semi_Auto || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Manual)
                    {
                        // The full coil is selected before the service starts, and the same coil
                        // is recorded with the captured messages.
                        CoilType coil = CoilType.CoilFull;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil);
                        m_ObjComm.Start_Service(testObj.TestId);
                        // Configures the packet trigger with COMM_DECODED before the test starts.
                        // After capture it is reconfigured with QDef_Error.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.COMM_DECODED, enabled: false, GeneralRequest.CounterReport, SpecificRequest.End_Power_Transfer);
                        List<byte> additionaldata = new List<byte>();
                        // Extra bytes for StartTestCase_V_1_3: the encoded calibration message
                        // category followed by the values 3 and 15. Only this branch sends them.
                        additionaldata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CalibMessageCategory);
                        additionaldata.Add(3);
                        additionaldata.Add(15);
                        ObjComm.StartTestCase_V_1_3(1, coil, SectionID.ID_Specific_2_0, true, true, additionaldata);
                        // Prompts the operator to apply the mobile-controlled coil and then remove
                        // the full coil. The session produces the negotiation and renegotiation
                        // phases that ValidateTest searches.
                        ObjComm.Pol_UserInteractions(TestAction.Applied, CoilType.CoilMobileControlled, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Removed, coil);
                        // Blocks until the status list from AddStatusMsgs (one CCOM message) is
                        // satisfied, or until the five-minute delay runs out.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Stores the updated message capture at index 0 with the coil used.
                        // ValidateTest relies on exactly this position.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, coil));
                        // In Semi_Auto mode, measurement later comes from the data stream. The
                        // DMA3 log path is stored only so that ValidateTest's File.Exists check
                        // can find a capture.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Semi_Auto)
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        else
                        {
                            // Manual mode: the operator saves the waveform from the scope under
                            // the signal directory as shortTestID.wfm. The path is then built to
                            // match, so the name given in the prompt and the path must stay in
                            // sync.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.QDef_Error, enabled: false, GeneralRequest.CounterReport, SpecificRequest.End_Power_Transfer);

                        // Stops the service started with the same TestId, after the trigger is
                        // reconfigured.
                        ObjComm.Stop_Service(testObj.TestId);

                    }
                    else
                    {
                        // Without a scope connection, only a message is shown. No capture is
                        // stored, so ValidateTest later fails when it indexes
                        // qIvalidationhelpers[0].
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType coil = CoilType.CoilFull;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil);
                            m_ObjComm.Start_Service(testObj.TestId);
                            // Arms a single scope acquisition and waits before the test starts, so
                            // the capture can include the modulation window that follows.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.COMM_DECODED, enabled: false, GeneralRequest.CounterReport, SpecificRequest.End_Power_Transfer);
                            // Unlike the Semi_Auto/Manual branch, the test starts without the
                            // extra calibration bytes.
                            ObjComm.StartTestCase_V_1_3(1, coil, SectionID.ID_Specific_2_0, true, true);
                            ObjComm.Pol_UserInteractions(TestAction.Applied, CoilType.CoilMobileControlled, true, true, false);
                            ObjComm.Pol_UserInteractions(TestAction.Removed, coil);
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, coil));
                            // Lets the operator confirm the scope captured the signal, and repeat
                            // coil placement if it did not, before saving.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                            // Tries to save channel "1" under shortTestID and returns the saved
                            // path through outloaction. On failure the operator copies the file
                            // manually, and the path is rebuilt the same way as in Manual mode.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            // Waits on the scope again before the trigger is reconfigured and the
                            // service stops.
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.QDef_Error, enabled: false, GeneralRequest.CounterReport, SpecificRequest.End_Power_Transfer);

                            ObjComm.Stop_Service(testObj.TestId);
                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");

                    }
                }
            }
            else
            {
                // Not applicable to this profile or power level: NA is recorded with the reason.
                // ValidateTest later turns NA into Commented.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.");
            }
            return ret;
        }
        /// <summary>
        /// Returns false on every path and reports through TestResultObject. It checks, in order:
        /// renegotiation phase with RP1, capture file, previous negotiation phase, the two SRQ
        /// packets, the ACK to SRQ/fsk, RP1 timing, and then the three measurements. The first
        /// missing step records FailedDataNotValid with its reason.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                // NA from ExecuteTestcase becomes Commented, and no validation runs. A result that
                // is already PASS is also left unchanged.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = TestResult.Commented;
                    return false;
                }
                else if (testObj.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Sub-results 1–3 hold the measurements. Sub-result 4 holds the SRQ/fsk packet
                    // check and its response, and is added to the overall result first.
                    QITestResult qiTest1 = new QITestResult("TD_7_2_6 : Difference of the average cycle lengths", 1);
                    QITestResult qiTest2 = new QITestResult("TD_7_2_6 : standard deviation of f_op", 2);
                    QITestResult qiTest3 = new QITestResult("TD_7_2_6 : standard deviation of f_mod", 3);
                    QITestResult qiTest4 = new QITestResult("TD_7_2_6 : Validate SRQ/fsk data packet fields", 4);
                    bool isValid = false;
                    // Finds the renegotiation phase that contains an RP1 decoded message,
                    // searching the capture from ExecuteTestcase. If none is found, the else
                    // branch below records FailedDataNotValid.
                    QIPhaseControl renegotiationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.ReNegotiation, MsgType.COMM_DECODED, -1, MsgDecodedEnum.RP1);

                    if (renegotiationphase != null)
                    {
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData fsKEyeData = new FSKEyeData();
                            // Takes the negotiation phase that comes before the renegotiation
                            // phase's index. The SRQ packets are expected there.
                            QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, renegotiationphase.index);
                            if (qIPhaseControl != null)
                            {
                                // The SRQ selected by 2 (reported as SRQ/rpr when missing) must
                                // exist before the SRQ selected by 3 (SRQ/fsk) is checked.
                                QIMsg srq_ReguestPwr = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.EXT_IDENT, MsgDecodedEnum.SRQ, 2);
                                if (srq_ReguestPwr != null)
                                {
                                    QIMsg srq_FSK = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.EXT_IDENT, MsgDecodedEnum.SRQ, 3);
                                    if (srq_FSK != null)
                                    {
                                        // Records the SRQ/fsk field checks in qiTest4. The
                                        // response below then sets qiTest4's result by a later
                                        // UpdateTestResult call.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(qiTest4, srq_FSK, 3, -1, 1, 1, 3);
                                        // Finds the device response to SRQ/fsk. Only ACK counts as
                                        // valid; any other type fails qiTest4, and so does no
                                        // response at all.
                                        QIMsg RQUEST_RESPONSE_P = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, srq_FSK, MsgDecodedEnum.UnknownMsg);
                                        if (RQUEST_RESPONSE_P != null)
                                        {
                                            if (RQUEST_RESPONSE_P.msgType == MsgType.ACK)
                                            {
                                                isValid = true;
                                                qiTest4.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                isValid = false;
                                                qiTest4.UpdateTestResult(TestResult.FAIL);
                                            }
                                            qiTest4.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", RQUEST_RESPONSE_P.msgType, StaticHelpers.FormatTime(RQUEST_RESPONSE_P.dStartTime)));
                                        }
                                        else
                                        {
                                            isValid = false;
                                            qiTest4.UpdateTestResult(TestResult.FAIL);
                                            qiTest4.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        testObj.TestResultObject.AddTest(qiTest4);

                                        if (isValid)
                                        {
                                            // The FSK window runs from the end of RP1 to the start
                                            // of the next QIDevice message. When RP_1 is null, the
                                            // lifted comparison with a null time is false, so Find
                                            // also returns null.
                                            QIMsg RP_1 = ObjComm.objhelper.GetExpectedQIMessage(renegotiationphase.qIMsgs, MsgType.COMM_DECODED, MsgDecodedEnum.RP1);
                                            QIMsg afterRP1Msg = renegotiationphase.qIMsgs.Find(x => x.msgCategory == MsgCategory.QIDevice && x.dStartTime > RP_1?.dStartTime);
                                            if (RP_1 != null)
                                            {
                                                List<FSKEyeData> FSKData = new List<FSKEyeData>();
                                                QISignalLane qISignalLane = new QISignalLane();
                                                double fopav = 0.0;
                                                double foptsd = 0.0;
                                                double fmtsd = 0.0;
                                                // Semi_Auto measures from data-stream FSK eye data.
                                                // Other modes read the saved waveform file.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Semi_Auto)
                                                {
                                                    if (afterRP1Msg != null)
                                                    {
                                                        DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                                                        // Builds eye data for the window between RP1's stop
                                                        // time and the next device message's start time.
                                                        // This replaces the empty FSKEyeData created above.
                                                        dataStreamService.FormatFSKEyeData(RP_1.dStopTime, afterRP1Msg.dStartTime, out fsKEyeData);
                                                        // At least one time period is required. Otherwise
                                                        // the measurement result is FailedDataNotValid and
                                                        // validation ends early.
                                                        if (fsKEyeData != null && fsKEyeData.Timeperiods.Count > 0)
                                                        {
                                                            qISignalLane.GetFrequencyModulationDepth(125, out fopav, out foptsd, out fmtsd, ModuleHelperTPR.scopeModeOfRun, fsKEyeData);
                                                        }
                                                        else
                                                        {
                                                            QITestResult qiTest5 = new QITestResult("Tester failed to calculate measurements");
                                                            qiTest5.UpdateTestResult(TestResult.FailedDataNotValid);
                                                            testObj.TestResultObject.AddTest(qiTest5);
                                                            return ret;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        QITestResult qiTest6 = new QITestResult("Tester failed to calculate measurements");
                                                        qiTest6.UpdateTestResult(TestResult.FailedDataNotValid);
                                                        testObj.TestResultObject.AddTest(qiTest6);
                                                        return ret;
                                                    }
                                                }
                                                else
                                                {
                                                    // Loads the waveform file (argument 45). It then
                                                    // finds edge crossings between the signal's own high
                                                    // and low values across the whole buffer, from index
                                                    // 0 to its length.
                                                    qISignalLane.ReadSignal(outloaction, 45);
                                                    qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0L, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                                    qISignalLane.GetFrequencyModulationDepth(125, out fopav, out foptsd, out fmtsd, ModuleHelperTPR.scopeModeOfRun);
                                                }
                                                // Inclusive limits. For example, 249.0 or 282.0
                                                // passes and 282.01 fails. The format "#0.0#" prints
                                                // 265.456 as "265.46" and 265 as "265.0".
                                                if (fopav >= 249 && fopav <= 282)
                                                    qiTest1.UpdateTestResult(TestResult.PASS);
                                                else
                                                    qiTest1.UpdateTestResult(TestResult.FAIL);
                                                qiTest1.UpdateTestDesc("Difference of the average cycle lengths is :" + fopav.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                // Jitter limit is inclusive: 20.0 passes and 20.01
                                                // fails. The same rule applies to f_mod below.
                                                if (foptsd <= 20)
                                                    qiTest2.UpdateTestResult(TestResult.PASS);
                                                else
                                                    qiTest2.UpdateTestResult(TestResult.FAIL);
                                                qiTest2.UpdateTestDesc("standard deviation of f_op is :" + foptsd.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                if (fmtsd <= 20)
                                                    qiTest3.UpdateTestResult(TestResult.PASS);
                                                else
                                                    qiTest3.UpdateTestResult(TestResult.FAIL);
                                                qiTest3.UpdateTestDesc("standard deviation of f_mod is :" + fmtsd.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                testObj.TestResultObject.AddTest(qiTest1);
                                                testObj.TestResultObject.AddTest(qiTest2);
                                                testObj.TestResultObject.AddTest(qiTest3);
                                                // Only in Semi_Auto mode: if the overall result is
                                                // not PASS after the three results are added, the
                                                // results are reset. The measurement is then
                                                // repeated from the eye data's coil-voltage samples,
                                                // and only qiTest1–3 are added back.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Semi_Auto)
                                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                    {
                                                        testObj.TestResultObject.ResetTestResults();
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                                        if (qIvalidationhelpers.Count > 0)
                                                        {
                                                            if (fsKEyeData.CoilVoltage.Count > 0)
                                                            {
                                                                // Converts each coil-voltage sample to ushort and
                                                                // decodes it as a 12-bit ADC value. An empty result
                                                                // ends validation with FailedDataNotValid.
                                                                List<double> data = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fsKEyeData.CoilVoltage.ConvertAll(x => (ushort)x));
                                                                // ReadSignal() runs first. The fields of m_Signal
                                                                // are then overwritten with the decoded samples, so
                                                                // those samples drive the edge search.
                                                                qISignalLane.ReadSignal();
                                                                if (data.Count > 0)
                                                                {
                                                                    qISignalLane.m_Signal.DataChunkBuffer = data.ToArray();
                                                                    qISignalLane.m_Signal.MaxValue = data.Max();
                                                                    qISignalLane.m_Signal.MinValue = data.Min();
                                                                    // High and low thresholds are the extremes of the
                                                                    // decoded data. For samples [0.1, 2.0, 1.0], High is
                                                                    // 2.0 and Low is 0.1. These feed UpdateEdgeCrossings
                                                                    // below.
                                                                    qISignalLane.m_Signal.HighValue = data.Max();
                                                                    qISignalLane.m_Signal.LowValue = data.Min();
                                                                    qISignalLane.m_Signal.RecordLength = data.Count();
                                                                    qISignalLane.m_Signal.SampleRate = 2.4e-7;
                                                                    qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0L, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                                                    // The chunk covers the whole decoded buffer, from 0
                                                                    // to the count of samples.
                                                                    qISignalLane.m_Signal.ChunkStartIndex = 0;
                                                                    qISignalLane.m_Signal.ChunkEndIndex = data.Count;
                                                                }
                                                                else
                                                                {
                                                                    QITestResult fx = new QITestResult("Tester failed to calculate measurements");
                                                                    fx.UpdateTestResult(TestResult.FailedDataNotValid);
                                                                    testObj.TestResultObject.AddTest(fx);
                                                                    return ret;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                QITestResult fx = new QITestResult("Tester failed to calculate measurements");
                                                                fx.UpdateTestResult(TestResult.FailedDataNotValid);
                                                                testObj.TestResultObject.AddTest(fx);
                                                                return ret;
                                                            }
                                                            // Uses the Auto mode and no eye data, so the
                                                            // calculation works from m_Signal's edge crossings,
                                                            // as in the waveform-file path. The same limits are
                                                            // then applied again.
                                                            qISignalLane.GetFrequencyModulationDepth(125, out fopav, out foptsd, out fmtsd, ModeOfRunningScope.Auto);
                                                            if (fopav >= 249 && fopav <= 282)
                                                                qiTest1.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                qiTest1.UpdateTestResult(TestResult.FAIL);
                                                            qiTest1.UpdateTestDesc("Difference of the average cycle lengths is :" + fopav.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                            if (foptsd <= 20)
                                                                qiTest2.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                qiTest2.UpdateTestResult(TestResult.FAIL);
                                                            qiTest2.UpdateTestDesc("standard deviation of f_op is :" + foptsd.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                            if (fmtsd <= 20)
                                                                qiTest3.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                qiTest3.UpdateTestResult(TestResult.FAIL);
                                                            qiTest3.UpdateTestDesc("standard deviation of f_mod is :" + fmtsd.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                            testObj.TestResultObject.AddTest(qiTest1);
                                                            testObj.TestResultObject.AddTest(qiTest2);
                                                            testObj.TestResultObject.AddTest(qiTest3);
                                                        }
                                                        else
                                                        {
                                                            QITestResult fx = new QITestResult("Tester failed to calculate measurements");
                                                            fx.UpdateTestResult(TestResult.FailedDataNotValid);
                                                            testObj.TestResultObject.AddTest(fx);
                                                            return ret;
                                                        }
                                                    }
                                            }
                                            else
                                            {
                                                // RP1 was found as a phase marker but not as a
                                                // message in the renegotiation phase, so no
                                                // measurement window exists.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FailedDataNotValid);
                                                testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }

                                        }
                                        else
                                        {
                                            // A non-ACK response, or none, to SRQ/fsk fails the
                                            // whole test, and no measurement runs.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FailedDataNotValid);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FailedDataNotValid);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FailedDataNotValid);
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                            }

                        }
                        else
                        {
                            // The capture path from ExecuteTestcase does not exist on disk, so no
                            // measurement source is available.
                            if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FailedDataNotValid);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            }

                        }

                    }
                    else
                    {
                        // No renegotiation phase containing RP1 was found in the capture.
                        testObj.TestResultObject.UpdateTestResult(TestResult.FailedDataNotValid);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including an empty capture list or null eye data, is logged with
                // the test id. It is then reported as FailedDataNotValid instead of being passed
                // to the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + $" -> ValidateTest()" + ex?.ToString());
                testObj.TestResultObject.UpdateTestResult(TestResult.FailedDataNotValid);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return ret;
        }
        /// <summary>
        /// Builds the status list used by waitforvalidMsgs. It holds one element that expects a
        /// CCOM message, with the texts shown when the message arrives and when it does not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Message = new List<StatusMessageElement>();
            StatusMessageElement sm = new StatusMessageElement(MsgType.CCOM, false, 1, MsgDecodedEnum.UnknownMsg);
            sm.strReceivedExpData = "Tester Sent Configuration Message";
            sm.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            Message.Add(sm);
            // Wraps the single element with a count of 1. This count has to match the number of
            // elements added above.
            StatusMessage msgs = new StatusMessage(Message, 1);
            return msgs;
        }
    }
}
