/*
 * Runs one transmitter compliance test case in two calls on the same instance: ExecuteTestcase
 * drives the tester and scope to capture a session, and ValidateTest later grades that capture.
 * ExecuteTestcase selects a coil, sends a test policy, walks the operator through coil placement
 * and waits for a configuration message. It then stores the captured message phases in
 * qIvalidationhelpers and the waveform location in outloaction. ValidateTest reads both, checks
 * that the request for FSK parameters got an ACK, and measures the modulation from the scope file
 * or from captured samples. It adds up to four sub-results to testObj.TestResultObject, so
 * ExecuteTestcase must run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using QiDataResultsModel;
using TelroTra;
using LordeLix;
using System.Windows.Forms;

using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Implements iTestCase. The framework sets testCase, calls ExecuteTestcase to capture data and
    /// then ValidateTest to grade it, and results are written into testCase.TestResultObject rather
    /// than returned.
    /// </summary>
    public class TD_7_2_5_MP_TX_COM_MOD_TC3b_frequency_modulation : iTestCase
    {
        //Gets or sets the PICO connection Package
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Backing field for the testCase property, so testCase and testObj name the same object
        /// throughout this class.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public QiDataResultsModel.TestCaseDetails testCase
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


        //Gets or sets the PICO connection Package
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

        /// <summary>
        /// Message captures gathered by ExecuteTestcase. ValidateTest reads only entry 0, so
        /// repeated runs on one instance keep grading the earliest capture.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Obtains the comm configuration from QI_TesterCommCfg.GetTesterCommCfgObject and starts
        /// with an empty capture list. An instance is usable only after testCase has also been
        /// assigned.
        /// </summary>
        public TD_7_2_5_MP_TX_COM_MOD_TC3b_frequency_modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Waveform or log path written by ExecuteTestcase and read by ValidateTest through
        /// File.Exists. This field is what carries the capture location between the two calls.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short test name used both as the waveform file name (shortTestID + ".wfm") and in
        /// operator prompts.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_5);
        public bool ExecuteTestcase()
        {


            // ExecuteTestcase reports its outcome through testObj, not through this value. ok is
            // never assigned after this line, so the method returns false on every path.
            bool ok = false;
            // Applicability gate: BPP devices always run, and EPP devices run only when
            // CommonHelper.PotentialPowerValue is below 15. For example, EPP at 15 or more falls
            // to the NA branch below. A deselected test case does nothing and leaves its result as
            // it was.
            if ((QIHelper._dutProfile == DutProfile.EPP && CommonHelper.PotentialPowerValue < 15) || (QIHelper._dutProfile == DutProfile.BPP))
            {
                if (testCase.TestResultObject.m_IsSelected == true)
                {

                        // RunScope and UseCapturedData share one flow that doesn't arm the scope
                        // here. Every other mode takes the else branch, which needs a connected
                        // scope and saves the waveform itself.
                        if( ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.RunScope || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.UseCapturedData)
                        {
                            CoilType coil = CoilType.CoilE;
                            // Call order matters: coil selection, then Start_Service, then the
                            // packet trigger, then StartTestCase_V_1_3. Stop_Service closes the
                            // sequence after the second trigger call.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true);
                            ObjComm.Start_Service(testObj.TestId);
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.RP1, false, GeneralRequest.Wait, SpecificRequest.Continue);
                            List<byte> TestPolilcyVerifiction = new List<byte>();
                            // The policy byte list is the decoded TD_5_2_1 entry with two fixed
                            // bytes appended, and StartTestCase_V_1_3 sends it for coil E.
                            TestPolilcyVerifiction = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_5_2_1);
                            TestPolilcyVerifiction.Add(3);
                            TestPolilcyVerifiction.Add(23);
                            ObjComm.StartTestCase_V_1_3(1, coil, SectionID.ExtraTestCases, true, true, TestPolilcyVerifiction);

                            #region ConneGoodPlacement
                            // Operator steps: remove coil A, then place the selected coil E. The
                            // two calls differ only in their last flag.
                            ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.CoilA, true, true);
                            ObjComm.Pol_UserInteractions(TestAction.Place_coil, coil, true, false);
                            #endregion
                            // Blocks for up to the five-minute timing parameter. The
                            // expected-message list from AddStatusMsgs describes the configuration
                            // message whose arrival the wait reports to the operator.
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            // Snapshots the updated messages as a QIvalidationhelper tagged
                            // MessageStartTime for coil E. ValidateTest looks up the calibration
                            // and negotiation phases in this object.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MessageStartTime, coil));

                            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.UseCapturedData)
                            {
                                // In captured-data mode, the capture lives in a log named from
                                // AppController.DMA3Filename with "_DMA3.log" appended under
                                // DirSignalPath. No scope file is involved.
                                outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                            }
                            else
                            {
                                // RunScope mode relies on the operator to save the scope waveform
                                // and copy it to DirSignalPath as shortTestID.wfm before pressing
                                // OK. The path below assumes that name.
                                FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            // Second trigger call, with message type 0, made after the capture so
                            // Stop_Service comes last.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0,
                           false, GeneralRequest.Wait, SpecificRequest.Continue);

                            ObjComm.Stop_Service(testObj.TestId);
                        }

                        else
                        {
                            // Without a scope connection, the only effect is the message in the
                            // else branch. No service starts and outloaction is not set.
                            if (ScopeControl.ScopeConnectionStatus == true)
                            {
                                CoilType coil = CoilType.CoilE;
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true);
                                ObjComm.Start_Service(testObj.TestId);
                                // Arms a single scope acquisition and waits before the tester
                                // starts the test case, so the acquisition is armed ahead of the
                                // session.
                                ObjComm.ScopeObj.RunSingle();
                                ObjComm.ScopeObj.Wait();
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.RP1, false, GeneralRequest.Wait, SpecificRequest.Continue);
                                List<byte> TestPolilcyVerifiction = new List<byte>();
                                TestPolilcyVerifiction = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_5_2_1);
                                TestPolilcyVerifiction.Add(3);
                                TestPolilcyVerifiction.Add(23);
                                ObjComm.StartTestCase_V_1_3(1, coil, SectionID.ExtraTestCases, true, true, TestPolilcyVerifiction);

                                #region ConneGoodPlacement
                                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.CoilA, true, true);
                                ObjComm.Pol_UserInteractions(TestAction.Place_coil, coil, true, false);
                                #endregion
                                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MessageStartTime, coil));
                                // The operator confirms that the scope has actually captured
                                // before SaveSignal is attempted. Otherwise the coil is replaced
                                // to regenerate the traffic.
                                FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                                // SaveSignal fills outloaction when it succeeds. On failure the
                                // operator copies the file by hand and the path falls back to
                                // DirSignalPath + shortTestID + ".wfm".
                                if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                                {
                                    FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                    outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                                }
                                ObjComm.ScopeObj.Wait();
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0,
                               false, GeneralRequest.Wait, SpecificRequest.Continue);

                                ObjComm.Stop_Service(testObj.TestId);
                            }
                            else FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                        }
                    
                   
                }
            }
            else
            {
                // Non-applicable devices get NA with a reason. ValidateTest turns NA into SKIPPED.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W.");//NA because the PTx power profile
            }
            return ok;
        }

        /// <summary>
        /// Grades the capture only when the result is neither NA nor already PASS. Each missing
        /// prerequisite (calibration phase, file, negotiation phase, either request, a response,
        /// RP/1) sets Aborted or FAIL with its own text. Any exception, such as an empty
        /// qIvalidationhelpers making index 0 throw, lands in the catch and sets Aborted.
        /// </summary>
        public bool ValidateTest()
        {
            bool ok = false;
            try
            {
            if (testObj.TestResultObject.TestResult != TestResult.NA)
            {
              
                    if (testObj.TestResultObject.TestResult != TestResult.PASS)
                    {
                        // Four sub-results numbered 1 to 4. Number 4 is added once the FSK request
                        // is found. Numbers 1 to 3 are added only after a measurement produces
                        // values.
                        QITestResult Dutyfm1 = new QITestResult("TD_7_2_5 : Difference of the average cycle lengths", 1);
                        QITestResult Dutyfm2 = new QITestResult("TD_7_2_5 : standard deviation of f_op", 2);
                        QITestResult Dutyfm3 = new QITestResult("TD_7_2_5 : standard deviation of f_mod", 3);
                        QITestResult Dutyfm4 = new QITestResult("TD_7_2_5 : Validate SRQ/fsk data packet fields", 4);
                        bool issupported = false;
                        // Looks up the calibration phase that contains an RP1 message carrying
                        // Received_Power_Value. Its index anchors the search for the negotiation
                        // phase before it.
                        QIPhaseControl Calib = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.RP1, -1, MsgDecodedEnum.Received_Power_Value);
                        if (Calib != null)
                        {
                            if (File.Exists(outloaction))
                            {
                                FSKEyeData eyedata = new FSKEyeData();
                                // Takes the negotiation phase preceding the calibration phase's
                                // index. Both requests and the response to the FSK request must
                                // come from this phase's messages.
                                QIPhaseControl Negotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, Calib.index);
                                if (Negotiation != null)
                                {
                                    // This request is only a presence check, the one the abort
                                    // text below calls SRQ/rpr. Without it the FSK request is
                                    // never examined.
                                    QIMsg SR = ObjComm.objhelper.GetExpectedQIMessage(Negotiation.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.ControlPolicy, 2);
                                    if (SR != null)
                                    {
                                        // The ControlPolicy request that the failure texts call
                                        // SRQ/fsk. Its fields are checked into Dutyfm4 before its
                                        // response is looked up.
                                        QIMsg Dutyfmreq = ObjComm.objhelper.GetExpectedQIMessage(Negotiation.qIMsgs, MsgType.Specific_Request , MsgDecodedEnum.ControlPolicy, 3);
                                        if (Dutyfmreq != null)
                                        {
                                            ObjComm.objhelper.VerifySpecificRequest_V2_0(Dutyfm4, Dutyfmreq, 3, -1, 2, 1, 3);
                                            QIMsg Res = ObjComm.objhelper.GetQImessageResponse(Negotiation.qIMsgs, Dutyfmreq, MsgDecodedEnum.CommunicationsAndModulationCtrlField);
                                            if (Res != null)
                                            {
                                                // Only an ACK response marks FSK as supported. Any
                                                // other response type fails Dutyfm4, and the overall
                                                // result also becomes FAIL further down.
                                                if (Res.msgType == MsgType.ACK)
                                                {
                                                    issupported = true;
                                                    Dutyfm4.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    issupported = false;
                                                    Dutyfm4.UpdateTestResult(TestResult.FAIL);
                                                }
                                                Dutyfm4.UpdateTestDesc("Received " + Res.msgType + " response for SRQ/fsk packet at " + StaticHelpers.FormatTime(Res.dStartTime));
                                            }
                                            else
                                            {
                                                issupported = false;
                                                Dutyfm4.UpdateTestResult(TestResult.FAIL);
                                                Dutyfm4.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                            }
                                            // Dutyfm4 is added whether it passed or failed, and
                                            // before any measurement. It therefore survives the
                                            // early Aborted returns below but not a
                                            // ResetTestResults.
                                            testObj.TestResultObject.AddTest(Dutyfm4);
                                            if (issupported == true)
                                            {
                                                // Measurement window: the first RP1 in the
                                                // calibration phase, up to the first download
                                                // message that starts after it.
                                                QIMsg RP_1 = ObjComm.objhelper.GetExpectedQIMessage(Calib.qIMsgs, MsgType.RP1, MsgDecodedEnum.Received_Power_Value, 1);
                                                // The null-conditional keeps this lookup from
                                                // throwing when RP_1 is null. The lifted comparison
                                                // with a null start time is false, so Find returns
                                                // null, and the RP_1 null check comes afterwards.
                                                QIMsg Respose_ending = Calib.qIMsgs.Find(x => x.msgCategory == MsgCategory.DownLoad && x.dStartTime > RP_1?.dStartTime);
                                                if (RP_1 != null)
                                                {
                                                    List<FSKEyeData> eyedatalist = new List<FSKEyeData>();
                                                    QISignalLane eyepoints = new QISignalLane();
                                                    double frequency = 0;
                                                    double sd_of_f_op = 0;
                                                    double sd_of_f_mod = 0;
                                                    // Two data sources. Captured-data mode builds eye
                                                    // data from the stream between RP_1's stop time and
                                                    // the response's start time, while the other modes
                                                    // read the waveform file at outloaction.
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.UseCapturedData)
                                                    {
                                                        if (Respose_ending != null)
                                                        {
                                                            DataStreamService dsService = DataStreamService.getDatastreamerServiceObj();
                                                            dsService.FormatFSKEyeData(RP_1.dStopTime, Respose_ending.dStartTime, out eyedata);
                                                            // Eye data must be non-null and hold at least one
                                                            // time period. Otherwise an Aborted sub-result is
                                                            // added and the method returns false.
                                                            if (eyedata != null && eyedata.Timeperiods.Count > 0)
                                                                eyepoints.GetFrequencyModulationDepth(125, out frequency, out sd_of_f_op, out sd_of_f_mod, ModuleHelperTPR.scopeModeOfRun, eyedata);
                                                            else
                                                            {
                                                                QITestResult ekitid = new QITestResult("Tester failed to calculate measurements", 0);
                                                                ekitid.UpdateTestResult(TestResult.Aborted);
                                                                testObj.TestResultObject.AddTest(ekitid);
                                                                return ok;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            QITestResult ekitid = new QITestResult("Tester failed to calculate measurements", 0);
                                                            ekitid.UpdateTestResult(TestResult.Aborted);
                                                            testObj.TestResultObject.AddTest(ekitid);
                                                            return ok;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The scope-file path reads the signal, computes
                                                        // edge crossings between the signal's own high and
                                                        // low values over the whole buffer, and then
                                                        // measures without eye data.
                                                        eyepoints.ReadSignal(outloaction, 45);
                                                        eyepoints.UpdateEdgeCrossings(eyepoints.m_Signal.HighValue, eyepoints.m_Signal.LowValue, 0, eyepoints.m_Signal.DataChunkBuffer.Length);
                                                        eyepoints.GetFrequencyModulationDepth(125, out frequency, out sd_of_f_op, out sd_of_f_mod, ModuleHelperTPR.scopeModeOfRun);
                                                    }
                                                    // Inclusive range on the measured difference: 249
                                                    // and 282 both pass. For example, 265.456 passes and
                                                    // is shown as "265.46" by the "#0.0#" format, while
                                                    // 248.99 fails.
                                                    if (frequency >= 249 && frequency <= 282)
                                                        Dutyfm1.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        Dutyfm1.UpdateTestResult(TestResult.FAIL);
                                                    Dutyfm1.UpdateTestDesc("Difference of the average cycle lengths is :" + frequency.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                    // Both deviation limits are inclusive: 20.0 passes
                                                    // and 20.01 fails. An exact 20 is printed as "20.0".
                                                    if (sd_of_f_op <= 20)
                                                        Dutyfm2.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        Dutyfm2.UpdateTestResult(TestResult.FAIL);
                                                    Dutyfm2.UpdateTestDesc("standard deviation of f_op is :" + sd_of_f_op.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    if (sd_of_f_mod <= 20)
                                                        Dutyfm3.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        Dutyfm3.UpdateTestResult(TestResult.FAIL);
                                                    Dutyfm3.UpdateTestDesc("standard deviation of f_mod is :" + sd_of_f_mod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                    // The three measurement sub-results are added only
                                                    // after all of them have a verdict and a
                                                    // description.
                                                    testObj.TestResultObject.AddTest(Dutyfm1);
                                                    testObj.TestResultObject.AddTest(Dutyfm2);
                                                    testObj.TestResultObject.AddTest(Dutyfm3);
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.UseCapturedData)
                                                    {
                                                        // Second attempt in captured-data mode only. If the
                                                        // overall result is still not PASS, the measurement
                                                        // is redone from the raw coil voltage samples in
                                                        // eyedata rather than from the eye time periods.
                                                        if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                        {
                                                            testObj.TestResultObject.ResetTestResults();// to clear any previously generate results before using raw data as signal
                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                                            if (qIvalidationhelpers.Count > 0)
                                                            {
                                                                // eyedata is non-null here because the captured-data
                                                                // branch above returned early otherwise. An empty
                                                                // CoilVoltage list still aborts.
                                                                if (eyedata.CoilVoltage.Count > 0)
                                                                {
                                                                    // Each stored sample is cast to ushort and decoded
                                                                    // as a 12-bit ADC value into volts.
                                                                    List<double> volts = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, eyedata.CoilVoltage.ConvertAll(x => (ushort)x));
                                                                    eyepoints.ReadSignal();
                                                                    if (volts.Count > 0)
                                                                    {
                                                                        eyepoints.m_Signal.DataChunkBuffer = volts.ToArray();
                                                                        // High and low thresholds are the extremes of the
                                                                        // decoded samples. For example, volts {0.1, 2.3,
                                                                        // 4.9} give High 4.9 and Low 0.1, with RecordLength
                                                                        // and ChunkEndIndex both 3.
                                                                        eyepoints.m_Signal.MaxValue = volts.Max();
                                                                        eyepoints.m_Signal.MinValue = volts.Min();
                                                                        eyepoints.m_Signal.HighValue = volts.Max();
                                                                        eyepoints.m_Signal.LowValue = volts.Min();
                                                                        eyepoints.m_Signal.RecordLength = volts.Count();
                                                                        eyepoints.m_Signal.SampleRate = 2.4E-7;
                                                                        // UpdateEdgeCrossings reads HighValue, LowValue and
                                                                        // the buffer length, so it must follow the
                                                                        // assignments above it. The chunk indices are set
                                                                        // afterwards and are not passed to it.
                                                                        eyepoints.UpdateEdgeCrossings(eyepoints.m_Signal.HighValue, eyepoints.m_Signal.LowValue, 0, eyepoints.m_Signal.DataChunkBuffer.Length);
                                                                        eyepoints.m_Signal.ChunkStartIndex = 0;
                                                                        eyepoints.m_Signal.ChunkEndIndex = volts.Count;
                                                                    }
                                                                    else
                                                                    {
                                                                        QITestResult ekitid = new QITestResult("Tester failed to calculate measurements", 0);
                                                                        ekitid.UpdateTestResult(TestResult.Aborted);
                                                                        testObj.TestResultObject.AddTest(ekitid);
                                                                        return ok;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    QITestResult ekitid = new QITestResult("Tester failed to calculate measurements", 0);
                                                                    ekitid.UpdateTestResult(TestResult.Aborted);
                                                                    testObj.TestResultObject.AddTest(ekitid);
                                                                    return ok;
                                                                }

                                                                // Measures the rebuilt signal with CaptureSignalLog
                                                                // instead of the current mode and without eye data,
                                                                // the same argument shape as the scope-file path.
                                                                // The same sub-result objects are then re-graded and
                                                                // added again.
                                                                eyepoints.GetFrequencyModulationDepth(125, out frequency, out sd_of_f_op, out sd_of_f_mod, ModeOfRunningScope.CaptureSignalLog);
                                                                if (frequency >= 249 && frequency <= 282)
                                                                    Dutyfm1.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    Dutyfm1.UpdateTestResult(TestResult.FAIL);
                                                                Dutyfm1.UpdateTestDesc("Difference of the average cycle lengths is :" + frequency.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                                if (sd_of_f_op <= 20)
                                                                    Dutyfm2.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    Dutyfm2.UpdateTestResult(TestResult.FAIL);
                                                                Dutyfm2.UpdateTestDesc("standard deviation of f_op is :" + sd_of_f_op.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                if (sd_of_f_mod <= 20)
                                                                    Dutyfm3.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    Dutyfm3.UpdateTestResult(TestResult.FAIL);
                                                                Dutyfm3.UpdateTestDesc("standard deviation of f_mod is :" + sd_of_f_mod.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                                testObj.TestResultObject.AddTest(Dutyfm1);
                                                                testObj.TestResultObject.AddTest(Dutyfm2);
                                                                testObj.TestResultObject.AddTest(Dutyfm3);
                                                            }
                                                            else
                                                            {
                                                                QITestResult ekitid = new QITestResult("Tester failed to calculate measurements", 0);
                                                                ekitid.UpdateTestResult(TestResult.Aborted);
                                                                testObj.TestResultObject.AddTest(ekitid);
                                                                return ok;
                                                            }
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    // With no RP1 in the calibration phase, there is
                                                    // nothing to delimit the window and the whole test
                                                    // is Aborted.
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                                    testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                                }
                                            }
                                            else
                                            {
                                                // Reached both for a non-ACK response and for no
                                                // response at all. Either way the device is failed
                                                // as not supporting the requested FSK parameters.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                            }



                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                            testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                                }
                            }
                            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");

                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                        }
                    }
                }
                else
                {
                    // NA from ExecuteTestcase becomes SKIPPED, and the method returns immediately.
                    // A result already at PASS is left untouched.
                    testObj.TestResultObject.TestResult = TestResult.SKIPPED;
                    return false;
                }
            }
            catch (Exception e)
            {
                // Logs the test id with the full exception text before replacing the result with
                // Aborted.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + e);
                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return ok;
        }
        /// <summary>
        /// Builds the expected-message list for waitforvalidMsgs: a single Configuration element
        /// for CommunicationsAndModulationCtrlField, with operator texts for received and not yet
        /// received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement s1 = new StatusMessageElement(AppFrameWork.MsgType.Configuration, false, 1, MsgDecodedEnum.CommunicationsAndModulationCtrlField);
            s1.strReceivedExpData = "Tester Sent Configuration Message";
            s1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMessageElements.Add(s1);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
