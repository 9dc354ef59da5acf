/*
 * Runs a frequency-modulation compliance check in two steps that share this object's fields.
 * ExecuteTestcase only acts for an EPP transmitter profile without communication whose potential
 * power is below 15, or for the EPP5 resonance profile. For those, it selects the coil, arms
 * packet triggers, starts the tester test case and waits for configuration traffic. It stores the
 * captured message log in qIvalidationhelpers and the waveform path in outloaction. ValidateTest
 * must run afterwards: it finds the SRQ/fsk exchange in that log, measures the waveform or the
 * streamed capture, and grades three timing limits plus the SRQ/fsk response.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

using PacketModuleLib;

using AppFrameWork;


using QiDataResultsModel;


using TelroTraTPR;
using TelroTra;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    #region FrequencyModulation

    public class TD_7_2_1_MP_TX_COM_MOD_TC1_Frequency_Modulation : iTestCase
    {

        #region iTestCase Member

        /// <summary>
        /// Holds the test case record whose TestResultObject both ExecuteTestcase and ValidateTest
        /// read and update; it is backed by testObj.
        /// </summary>
        public TestCaseDetails testCase
        {

            get { return testObj; }

            set { testObj = value; }

        }

        /// <summary>
        /// Gives access to the tester communication object that drives coil selection, services,
        /// scope and message capture; it is backed by m_ObjComm.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {

            get { return m_ObjComm; }

            set { m_ObjComm = value; }

        }

        /// <summary>
        /// Holds the captured message logs; ExecuteTestcase appends one entry per run and
        /// ValidateTest reads only element 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {

            get { return _qivalidation; }

            set { _qivalidation = value; }

        }

        #endregion

        /// <summary>
        /// Filled by the constructor from GetTesterCommCfgObject(false); all tester, scope and
        /// helper calls go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Path of the waveform or DMA3 log chosen during ExecuteTestcase. It stays empty until
        /// then, and File.Exists on an empty path is false, so ValidateTest reports missing log
        /// files.
        /// </summary>
        string outloaction = "";

        /// <summary>
        /// Base file name for saved waveforms, derived from this test's compliance enum. Both the
        /// manual-copy prompts and SaveSignal use it, so the prompted name and the path
        /// ValidateTest opens agree.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_1_MP_TX_COM_MOD_TC1_Frequency_Modulation);
        /// <summary>
        /// Starts with an empty helper list. If ValidateTest runs before any capture, indexing
        /// element 0 throws; the catch block then turns that into FAILDUETOINVALIDDATA.
        /// </summary>
        public TD_7_2_1_MP_TX_COM_MOD_TC1_Frequency_Modulation()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            _qivalidation = new List<QIvalidationhelper>();

        }


        /// <summary>
        /// Runs the capture only; grading happens later in ValidateTest. The returned ret is never
        /// changed from false in this method.
        /// </summary>
        public bool ExecuteTestcase()
        {

            bool ret = false;

            // Eligibility gate. For example, EPP_WO_COMM_PTx with PotentialPowerValue 12 runs,
            // while the same profile at 15 falls to the else branch and is marked NOTAPPLICABLE.
            // EPP5_COMM_Resonance runs regardless of power.
            if ((QIHelper._dutProfile == DutProfile.EPP_WO_COMM_PTx && CommonHelper.PotentialPowerValue < 15) || QIHelper._dutProfile == DutProfile.EPP5_COMM_Resonance)
            {
                // An unselected test does nothing here and leaves its result untouched.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Both full-sample modes take this branch, which records tester-streamed data
                    // and does not need a live scope connection. Every other mode uses the
                    // connected scope below.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.NEW_FULL_SAMPLE_RTCaptureMode || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ONLY_FULL_SAMPLE_RTCaptureMode)
                    {
                        
                        // Kept in a local so the same coil type is used for the test start, the
                        // monitoring interaction and the tag on the stored helper.
                        CoilType coilType = CoilType.WPC_EPP5_highPower_Resonance_140_148_kHz;

                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.WPC_EPP5_highPower_Resonance_140_148_kHz, true);

                        m_ObjComm.Start_Service(testObj.TestId);

                        // Arms the trigger on the 16-bit received power packet with an fsk
                        // request, before the test case starts, so the capture window is ready
                        // when that packet appears.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._16_bit_Received_Power, false, GeneralRequest.REQ, SpecificRequest.fsk);
                        
                        List<byte> reqparams = new List<byte>();

                        // Request parameters come from the USER_FSK_SAMPLED enum decoding, with
                        // two fixed bytes appended after it; order matters because the list is
                        // passed as is.
                        reqparams = m_ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.USER_FSK_SAMPLED, -1);
                        reqparams.Add(0x03);
                        reqparams.Add(0x00);
                        
                        // Starts the tester test case for section 7.2.1 with those parameters; the
                        // user interactions below follow it.
                        m_ObjComm.StartTestCase_V_1_3(1, coilType, SectionID._7_2_1, true, true, reqparams, false);
                        

                        // Operator interaction step that references WPC_BPP, while the capture
                        // itself is tagged with coilType.
                        m_ObjComm.Pol_UserInteractions(TestAction._ChangePhaseCoil, CoilType.WPC_BPP, true, true, false);

                        m_ObjComm.Pol_UserInteractions(TestAction._MonitoringLog_SignalData, coilType);

                        // Blocks until the configuration status defined in AddStatusMsgs is met or
                        // the five-minute delay runs out.
                        m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        // Snapshots the received messages with no subtest. ValidateTest searches
                        // this list for the negotiation and calibration phases.
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));


                        // In ONLY_FULL_SAMPLE mode the data comes from the DMA3 log written under
                        // the signal directory. NEW_FULL_SAMPLE instead relies on the operator
                        // copying a .wfm file.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ONLY_FULL_SAMPLE_RTCaptureMode)
                        {

                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";

                        }
                        else
                        {

                            // Modal prompt; execution waits here until the operator confirms the
                            // waveform was copied under the shortTestID name.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as "+ shortTestID + ".wfm \n once copied click Ok"
                                                            , String.Empty, string.Empty, MessageBoxButtons.OK,
                                                            MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }


                        // Re-arms the trigger on the 1.0 start-up valid packet before the service
                        // is stopped.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._1_0_start_up_valid, false, GeneralRequest.REQ, SpecificRequest.fsk);

                        m_ObjComm.Stop_Service(testObj.TestId);

        
                    }
                    else
                    {
                        // The scope path requires a live connection; without one only an operator
                        // message is shown and no capture or path is recorded.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType coilType = CoilType.WPC_EPP5_highPower_Resonance_140_148_kHz;

                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);

                            m_ObjComm.Start_Service(testObj.TestId);

                            // RunSingle and Wait are issued before the trigger and test start, so
                            // the scope is armed ahead of the packets it must catch.
                            m_ObjComm.ScopeObj.RunSingle();

                            m_ObjComm.ScopeObj.Wait();

                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._16_bit_Received_Power, false, GeneralRequest.REQ, SpecificRequest.fsk);

                            // Built the same way as in the full-sample branch, so both paths send
                            // identical test-case parameters.
                            List<byte> Cfg_params = new List<byte>();

                            Cfg_params = m_ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.USER_FSK_SAMPLED, -1);
                            Cfg_params.Add(0x03);
                            Cfg_params.Add(0x00);

                            m_ObjComm.StartTestCase_V_1_3(1, coilType, SectionID._7_2_1, true, true, Cfg_params, false);


                            m_ObjComm.Pol_UserInteractions(TestAction._ChangePhaseCoil, CoilType.WPC_BPP, true, true, false);

                            m_ObjComm.Pol_UserInteractions(TestAction._MonitoringLog_SignalData, coilType);

                            m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                            qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));

                            // Lets the operator confirm the acquisition and re-place the coil if
                            // the scope has not triggered yet.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                            // SaveSignal writes the saved path into outloaction on success. On
                            // failure the operator copies the file manually, and the expected path
                            // is set explicitly.
                            if (!m_ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {

                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok"
                                                                , null, MessageBoxButtons.OK,
                                                                MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }


                            // Second wait on the scope after saving, before the trigger is
                            // re-armed and the service stopped.
                            m_ObjComm.ScopeObj.Wait();


                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType._1_0_start_up_valid, false, GeneralRequest.REQ, SpecificRequest.fsk);

                            

                            m_ObjComm.Stop_Service(testObj.TestId);
                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                    }

                }
            }
            else
            {
                // ValidateTest later turns this NOTAPPLICABLE into SKIPPED.
                testObj.TestResultObject.TestResult = TestResult.NOTAPPLICABLE;
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W or EPP5 BSUT's.");
            }

            return ret;
        }

        /// <summary>
        /// Grades the data captured by ExecuteTestcase. Each chain of lookups sets
        /// FAILDUETOINVALIDDATA with a reason at the first missing piece. Sub-results are added to
        /// TestResultObject as they are decided.
        /// </summary>
        public bool ValidateTest()
        {

            bool ret = false;

            try
            {

                // A not-applicable test is reported as SKIPPED and nothing else is evaluated.
                if (testObj.TestResultObject.TestResult == TestResult.NOTAPPLICABLE)
                    testObj.TestResultObject.TestResult = TestResult.SKIPPED;
                else
                {
                    // Measurements run only while the overall result is not already PASS.
                    if (testObj.TestResultObject.TestResult != TestResult.PASS)
                    {
                        // Four sub-results numbered 1 to 4. t1 to t3 hold the cycle-length
                        // difference and the two standard deviations; t4 holds the SRQ/fsk packet
                        // check.
                        QITestResult t1 = new QITestResult("TD_7_2_1 : Difference of the average cycle lengths", 1);

                        QITestResult t2 = new QITestResult("TD_7_2_1 : standard deviation of f_op", 2);
                        QITestResult t3 = new QITestResult("TD_7_2_1 : standard deviation of f_mod", 3);
                        QITestResult t4 = new QITestResult("TD_7_2_1 : Validate SRQ/fsk data packet fields", 4);

                        bool IsResponsereceived = false;

                        // Finds the negotiation phase that contains a 16-bit received power
                        // message; its index anchors the search for the preceding calibration
                        // phase.
                        var requestPhase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, MsgType._16_bit_Received_Power);

                        if (requestPhase != null)
                        {
                            // Measurement needs the waveform or log file at outloaction; otherwise
                            // the else branch reports missing log files.
                            if (File.Exists(outloaction))
                            {

                                // Starts as an empty instance. Only the ONLY_FULL_SAMPLE path
                                // replaces it through FormatFSKEyeData, and the coil-full-sample
                                // rerun later reads its CoilVoltage.
                                FSKEyeData tStreameddata = new FSKEyeData();

                                // Looks backwards from the request phase index for a calibration
                                // phase; the SRQ packets are searched among that phase's messages.
                                var responsePhase = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, requestPhase.index);

                                if (responsePhase != null)
                                {
                                    // The SRQ/rpr packet only has to exist; its content is not
                                    // checked here.
                                    var srq_rpr = m_ObjComm.objhelper.GetExpectedQIMessage(responsePhase.qIMsgs, MsgType._1_2_identification_rpr, MsgDecodedEnum.Specific_Request, 2);

                                    if (srq_rpr != null)
                                    {
                                        var srq_fsk = m_ObjComm.objhelper.GetExpectedQIMessage(responsePhase.qIMsgs, MsgType._1_2_identification_rpr, MsgDecodedEnum.Specific_Request, 3);

                                        if (srq_fsk != null)
                                        {

                                            // Writes the field check of the SRQ/fsk packet into
                                            // t4.
                                            m_ObjComm.objhelper.VerifySpecificRequest_V2_0(t4, srq_fsk, 3);

                                            // Looks up the reply that follows the SRQ/fsk packet
                                            // in the same phase.
                                            var responseMsg = m_ObjComm.objhelper.GetQImessageResponse(responsePhase.qIMsgs, srq_fsk, MsgDecodedEnum.use_software);


                                            if (responseMsg != null)
                                            {
                                                // Only an ACK counts. Any other reply type fails t4
                                                // and blocks the measurements below.
                                                if (responseMsg.msgType == MsgType.ACK)
                                                {
                                                    IsResponsereceived = true;
                                                    t4.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    IsResponsereceived = false;
                                                    t4.UpdateTestResult(TestResult.FAIL);
                                                }

                                                // Records the reply type and its start time in
                                                // milliseconds so a failing run shows what came
                                                // back.
                                                t4.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", responseMsg.msgType, StaticHelpers.FormatTime(responseMsg.dStartTime, Units.MILLI)));
                                            }
                                            else
                                            {
                                                IsResponsereceived = false;
                                                t4.UpdateTestResult(TestResult.FAIL);
                                                t4.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                            }

                                            // t4 is added whether or not a response arrived; t1 to
                                            // t3 are added only if measurement succeeds.
                                            testObj.TestResultObject.AddTest(t4, true);

                                            // Without an ACK, no measurement is made and the
                                            // overall result becomes FAIL.
                                            if (IsResponsereceived)
                                            {
                                                // RP_1 is the 16-bit received power message matched
                                                // with selector 1; its stop time opens the
                                                // measurement window.
                                                QIMsg RP_1 = m_ObjComm.objhelper.GetExpectedQIMessage(requestPhase.qIMsgs, MsgType._16_bit_Received_Power, MsgDecodedEnum.Specific_Request, 1);

                                                // Picks the first header packet that starts after
                                                // RP_1; it closes the window. If RP_1 is null, the
                                                // lifted comparison is false for every message, so
                                                // rp_0 is also null.
                                                QIMsg rp_0 = requestPhase.qIMsgs.Find(x => (x.msgCategory == MsgCategory.Hdr_Packet && x.dStartTime > RP_1?.dStartTime));

                                                if (RP_1 != null)
                                                {

                                                  
                                                    List<FSKEyeData> tCol = new List<FSKEyeData>();
                                                    QISignalLane q_SignalLaneobj = new QISignalLane();

                                                    // Out values filled by GetFrequencyModulationDepth
                                                    // and then graded against the same limits in both
                                                    // paths.
                                                    double _fMod = 0, _fOpstd = 0, _fModstd = 0;

                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ONLY_FULL_SAMPLE_RTCaptureMode)
                                                    {

                                                        if (rp_0 != null)
                                                        {

                                                            DataStreamService m_datastreamer = DataStreamService.getDatastreamerServiceObj(false);

                                                            // Streams the FSK eye data between RP_1's end and
                                                            // rp_0's start. For example, RP_1 ending at 100 ms
                                                            // and rp_0 starting at 130 ms gives a 30 ms slice.
                                                            m_datastreamer.FormatFSKEyeData(RP_1.dStopTime, rp_0.dStartTime, out tStreameddata);

                                                            // Needs at least one time period in the slice; an
                                                            // empty or null result is reported as invalid data.
                                                            if (tStreameddata != null && tStreameddata.Timeperiods.Count > 0)
                                                            {
                                                                q_SignalLaneobj.GetFrequencyModulationDepth((short)-15, out _fMod, out _fOpstd, out _fModstd, ModuleHelperTPR.scopeModeOfRun, tStreameddata);

                                                            }
                                                            else
                                                            {
                                                                // Early return: only this failure sub-result is
                                                                // added, and t1 to t3 never reach the report.
                                                                QITestResult t20 = new QITestResult("Tester failed to calculate measurements");
                                                                t20.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                                                testObj.TestResultObject.AddTest(t20, true);

                                                                return ret;
                                                            }

                                                        }
                                                        else
                                                        {
                                                            QITestResult t20 = new QITestResult("Tester failed to calculate measurements");
                                                            t20.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                                            testObj.TestResultObject.AddTest(t20, true);

                                                            return ret;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Non-streamed modes read the saved file instead.
                                                        // Edge crossings are computed across the whole
                                                        // buffer, using its high and low values as
                                                        // thresholds, before the depth is calculated from
                                                        // the lane with null eye data.
                                                        q_SignalLaneobj.ReadSignal(outloaction, 45);

                                                        q_SignalLaneobj.UpdateEdgeCrossings(q_SignalLaneobj.m_Signal.HighValue, q_SignalLaneobj.m_Signal.LowValue, 0, q_SignalLaneobj.m_Signal.DataChunkBuffer.Length);

                                                        q_SignalLaneobj.GetFrequencyModulationDepth((short)-15, out _fMod, out _fOpstd, out _fModstd, ModuleHelperTPR.scopeModeOfRun, null);


                                                    }

                                                    // The sign is flipped so the value compares to a
                                                    // negative window. A raw result of 40 ns becomes -40
                                                    // ns, which lies within [-63.25, -30.25] and passes;
                                                    // a raw 25 ns gives -25 ns and fails.
                                                    _fMod = -_fMod;


                                                    if (_fMod >= -63.25 && _fMod <= -30.25)
                                                        t1.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        t1.UpdateTestResult(TestResult.FAIL);

                                                    t1.UpdateTestDesc("Difference of the average cycle lengths is :" + _fMod.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");


                                                    // The bound is inclusive: 8.0 ns passes and 8.01 ns
                                                    // fails. The same rule applies to f_mod below.
                                                    if (_fOpstd <= 8)
                                                        t2.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        t2.UpdateTestResult(TestResult.FAIL);

                                                    t2.UpdateTestDesc(@"standard deviation of f_op is :" + _fOpstd.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                    if (_fModstd <= 8)
                                                        t3.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        t3.UpdateTestResult(TestResult.FAIL);

                                                    t3.UpdateTestDesc(@"standard deviation of f_mod is :" + _fModstd.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                    // Adds the three measurement sub-results after
                                                    // grading; the rerun below adds the re-graded ones
                                                    // again.
                                                    testObj.TestResultObject.AddTest(t1, true);
                                                    testObj.TestResultObject.AddTest(t2, true);
                                                    testObj.TestResultObject.AddTest(t3, true);



                                                    // The rerun happens only in ONLY_FULL_SAMPLE mode
                                                    // and only when the overall result after adding t1
                                                    // to t3 is not PASS. The nested if has no braces, so
                                                    // both conditions guard the whole region.
                                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ONLY_FULL_SAMPLE_RTCaptureMode)

                                                        if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                        {

                                                            #region 'Re-run using CoilFullSample data if the result is not PASS'

                                                            // Clears the accumulated results before the
                                                            // coil-full-sample data is measured and t1 to t3 are
                                                            // re-added.
                                                            testObj.TestResultObject.ResetTestResults();

                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, String.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));

                                                            if (qIvalidationhelpers.Count > 0)
                                                            {
                                                                // The coil voltage comes from the streamed eye data
                                                                // set at FormatFSKEyeData; with no samples the rerun
                                                                // ends as invalid data.
                                                                if (tStreameddata.CoilVoltage.Count > 0)
                                                                {
                                                                    // Each coil voltage value is cast to ushort and
                                                                    // decoded as a 12-bit ADC reading into doubles,
                                                                    // which then replace the lane's signal buffer.
                                                                    List<double> CoilFullsampleResult = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, tStreameddata.CoilVoltage.ConvertAll(x => (ushort)x));

                                                                    // Called without arguments before the signal fields
                                                                    // are overwritten below.
                                                                    q_SignalLaneobj.ReadSignal();
                                                                    if (CoilFullsampleResult.Count > 0)
                                                                    {
                                                                        // The buffer, extremes and record length all come
                                                                        // from the decoded samples. High and low equal max
                                                                        // and min, so the edge thresholds span the full
                                                                        // swing. The sample rate is a fixed constant.
                                                                        q_SignalLaneobj.m_Signal.DataChunkBuffer = CoilFullsampleResult.ToArray();
                                                                        q_SignalLaneobj.m_Signal.MaxValue = CoilFullsampleResult.Max();
                                                                        q_SignalLaneobj.m_Signal.MinValue = CoilFullsampleResult.Min();
                                                                        q_SignalLaneobj.m_Signal.HighValue = CoilFullsampleResult.Max();
                                                                        q_SignalLaneobj.m_Signal.LowValue = CoilFullsampleResult.Min();
                                                                        q_SignalLaneobj.m_Signal.RecordLength = CoilFullsampleResult.Count();
                                                                        q_SignalLaneobj.m_Signal.SampleRate = 2.40E-07;

                                                                        // Must follow the buffer and threshold assignments,
                                                                        // since it scans DataChunkBuffer from 0 to its
                                                                        // length using HighValue and LowValue.
                                                                        q_SignalLaneobj.UpdateEdgeCrossings(q_SignalLaneobj.m_Signal.HighValue, q_SignalLaneobj.m_Signal.LowValue, 0, q_SignalLaneobj.m_Signal.DataChunkBuffer.Length);

                                                                        // The chunk covers the full decoded buffer, from
                                                                        // index 0 to Count.
                                                                        q_SignalLaneobj.m_Signal.ChunkStartIndex = 0;
                                                                        q_SignalLaneobj.m_Signal.ChunkEndIndex = CoilFullsampleResult.Count;


                                                                    }
                                                                    else
                                                                    {
                                                                        QITestResult t20 = new QITestResult("Tester failed to calculate measurements");
                                                                        t20.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                                                        testObj.TestResultObject.AddTest(t20, true);

                                                                        return ret;
                                                                    }
                                                                }
                                                                else
                                                                {

                                                                    QITestResult t20 = new QITestResult("Tester failed to calculate measurements");
                                                                    t20.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                                                    testObj.TestResultObject.AddTest(t20, true);

                                                                    return ret;

                                                                }


                                                                // Recomputes from the lane's new signal with null
                                                                // eye data, passing ONLY_FULL_SAMPLE_Mode rather
                                                                // than the current scope mode.
                                                                q_SignalLaneobj.GetFrequencyModulationDepth((short)-15, out _fMod, out _fOpstd, out _fModstd, ModeOfRunningScope.ONLY_FULL_SAMPLE_Mode, null);

                                                                // Same sign flip and limits as the first pass, so
                                                                // both passes grade on one scale.
                                                                _fMod = -_fMod;


                                                                if (_fMod >= -63.25 && _fMod <= -30.25)
                                                                    t1.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    t1.UpdateTestResult(TestResult.FAIL);

                                                                t1.UpdateTestDesc("Difference of the average cycle lengths is :" + _fMod.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");


                                                                if (_fOpstd <= 8)
                                                                    t2.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    t2.UpdateTestResult(TestResult.FAIL);

                                                                t2.UpdateTestDesc(@"standard deviation of f_op is :" + _fOpstd.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                                if (_fModstd <= 8)
                                                                    t3.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    t3.UpdateTestResult(TestResult.FAIL);

                                                                t3.UpdateTestDesc(@"standard deviation of f_mod is :" + _fModstd.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                                                // Re-adds the re-graded t1 to t3 after the reset.
                                                                testObj.TestResultObject.AddTest(t1, true);
                                                                testObj.TestResultObject.AddTest(t2, true);
                                                                testObj.TestResultObject.AddTest(t3, true);


                                                            }
                                                            else
                                                            {
                                                                QITestResult t20 = new QITestResult("Tester failed to calculate measurements");
                                                                t20.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                                                testObj.TestResultObject.AddTest(t20, true);
                                                                return ret;
                                                            }

                                                            #endregion
                                                        }

                                                
                                                }
                                                else
                                                {

                                                    // Reached when RP_1 is missing after an ACK, so the
                                                    // window start cannot be found.
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                                    testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                                }

                                            }
                                            else
                                            {

                                                // No ACK to SRQ/fsk means the overall result is a
                                                // plain FAIL rather than invalid data.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                            }

                                        }
                                        else
                                        {

                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                            testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                        }
                                    }
                                    else
                                    {

                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                        testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                                    }
                                    
                                }
                                else
                                {
                                    // Reached when no calibration phase is found before the
                                    // request phase.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");
                                }

                            }
                            else
                            {
                                // Reached when the file at outloaction does not exist, including
                                // the empty path left when ExecuteTestcase recorded none.
                                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once");
                                }
                            }
                        }
                        else
                        {

                            // Reached when no negotiation phase with a 16-bit received power
                            // message exists in the captured log.
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                            testObj.TestResultObject.UpdateTestDesc("BSUT failed to enter Calibration phase.");
                        }


                        

                    }
                }
            }
            catch (Exception ex)
            {

                // Any exception, such as indexing an empty helper list or a null streamed result
                // in the rerun, is logged with the test id and reported as invalid data.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex);
                testObj.TestResultObject.UpdateTestResult(TestResult.FAILDUETOINVALIDDATA);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");

            }

            return ret;
        }


        /// <summary>
        /// Builds the status expectation passed to waitforvalidMsgs in both capture paths. It has a
        /// single element for the 1.3 configuration message, decoded by software. The received and
        /// not-received texts tell the operator whether the tester has sent it or the coil needs
        /// adjusting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> StatusElementList = new List<StatusMessageElement>();

            StatusMessageElement se_1 = new StatusMessageElement(MsgType._1_3_configuration, false, 1, MsgDecodedEnum.use_software);

            se_1.strReceivedExpData = "Tester Sent Configuration Message";
            se_1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";

            StatusElementList.Add(se_1);

            return new StatusMessage(StatusElementList, 1);
        }
    }
    #endregion
}
