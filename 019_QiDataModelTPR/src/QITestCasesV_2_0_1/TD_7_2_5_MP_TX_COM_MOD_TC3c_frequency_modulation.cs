/*
 * Runs and judges a wireless-power compliance test of the transmitter's FSK frequency modulation,
 * using the tester, an oscilloscope or recorded log data. ExecuteTestcase checks the DUT profile,
 * drives the tester through negotiation with a request carrying FSK parameters, and captures the
 * coil waveform. It stores the decoded messages in qIvalidationhelpers and the waveform or log
 * path in outloaction. ValidateTest then reads that shared state, checks the request/response
 * exchange, and measures the modulation. It records sub-results, or Aborted/FAIL/OptionalNIY
 * outcomes, on the TestResultObject. ExecuteTestcase must run before ValidateTest on the same
 * instance, because ValidateTest relies on that stored state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using LordeLix;
using System.IO;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// One compliance test case, driven through the iTestCase members: the three properties,
    /// ExecuteTestcase and ValidateTest.
    /// </summary>
    public class TD_7_2_5_MP_TX_COM_MOD_TC3c_frequency_modulation : iTestCase
    {
        /// <summary>
        /// Tester communication object used for coil selection, service start/stop, test start and
        /// scope control; the constructor fills it from QI_TesterCommCfg.GetTesterCommCfgObject.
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

        /// <summary>
        /// Wraps the testObj field, so testCase and testObj name the same object throughout both
        /// methods; results and descriptions are written to its TestResultObject.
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
        /// Holds decoded tester messages captured by ExecuteTestcase; ValidateTest reads only
        /// element 0, so the first capture on this instance is the one validated.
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

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Path of the captured waveform file or DMA3 log, set by ExecuteTestcase and checked with
        /// File.Exists in ValidateTest; it is shared state between the two calls.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short test name taken from the compliance enum; it is used as the waveform file name
        /// (shortTestID + ".wfm") in both the manual-copy and auto-save paths.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_5_MP_TX_COM_MOD_TC3c);
        /// <summary>
        /// Starts with the communication config object and an empty message list, so
        /// qIvalidationhelpers is never null when ExecuteTestcase appends to it.
        /// </summary>
        public TD_7_2_5_MP_TX_COM_MOD_TC3c_frequency_modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region TestCase Execution function
        /// <summary>
        /// Results are reported through testObj.TestResultObject, not through the returned flag.
        /// The method only sets a result itself when the DUT profile does not apply.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _bRet = false;            
            // By C# precedence this reads as (ePP_PTx_MP and power < 15) or eMP_PTx. For example,
            // an ePP_PTx_MP DUT with PotentialPowerValue 15 falls to the else branch and is marked
            // NA. An eMP_PTx DUT runs whatever its power value.
            if ((QIHelper._dutProfile == DutProfile.ePP_PTx_MP) && (CommonHelper.PotentialPowerValue < 15) || QIHelper._dutProfile == DutProfile.eMP_PTx)
            {
                // An unselected test does nothing here and leaves its result untouched.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Log and CSV modes skip the live scope acquisition (RunSingle/Wait); the
                    // waveform comes later from the DMA3 log or from a file the user copies by
                    // hand.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ACQDataFromLog || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.LoadDataFromCSV)
                    {
                        CoilType _coilType = CoilType.MP_Base;
                        // The MP_Base coil is selected before the service starts, and the same
                        // coil type is passed to StartTestCase_V_1_3 and stored with the captured
                        // messages.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(_coilType);
                        ObjComm.Start_Service(testObj.TestId, null, false, 223);
                        // Arms the packet trigger on MSG_RP1b. It is called again after capture
                        // with MsgType.Unknown, before Stop_Service.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.MSG_RP1b, false, GeneralRequest.eGR_AllDecodedMsgs, SpecificRequest.eSR_AppDataMsg, 0, (byte)0);
                        List<byte> temp = new List<byte>();
                        // The request payload is the byte sequence decoded for eGetFSK with the
                        // fixed values 3 and 31 appended. It is passed to StartTestCase_V_1_3 for
                        // the Negotiation_Phase section.
                        temp = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.eGetFSK);
                        temp.Add(3);
                        temp.Add(31);
                        ObjComm.StartTestCase_V_1_3(1, _coilType, SectionID.Negotiation_Phase, true, true, temp, false);
                        // The tester is first told to wait with a Digital_Ping coil, then to start
                        // on the selected coil; this order comes before waiting for messages.
                        ObjComm.Pol_UserInteractions(TestAction.Wait, CoilType.Digital_Ping, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Start, _coilType, true, false, false);
                        // Blocks until valid messages arrive or the five-minute delay runs out.
                        // Meanwhile it shows the Configuration-message status built by
                        // AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Appends the collected messages with ComplianceSubtestEnum.ALL;
                        // ValidateTest later finds the calibration and negotiation phases in this
                        // entry's QIPhaseControl.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL, _coilType));
                        // In ACQDataFromLog mode the path points to the DMA3 log file. In CSV mode
                        // the user must place shortTestID.wfm in DirSignalPath before pressing OK.
                        if(ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ACQDataFromLog)
                        {
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest.eGR_AllDecodedMsgs, SpecificRequest.eSR_AppDataMsg, 0, (byte)0);
                        ObjComm.Stop_Service(testObj.TestId, null, false);
                    }
                    else
                    {
                        // Without a scope connection no capture happens and no result is set; only
                        // a message is shown.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType _coilType = CoilType.MP_Base;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(_coilType);
                            ObjComm.Start_Service(testObj.TestId, null, false, 223);
                            // The scope is put in single-acquisition mode and waited on before the
                            // packet trigger is armed and the tester is started.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.MSG_RP1b, false, GeneralRequest.eGR_AllDecodedMsgs, SpecificRequest.eSR_AppDataMsg, 0, (byte)0);
                            List<byte> temp = new List<byte>();
                            temp = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.eGetFSK);
                            temp.Add(3);
                            temp.Add(31);
                            ObjComm.StartTestCase_V_1_3(1, _coilType, SectionID.Negotiation_Phase, true, true, temp, false);
                            ObjComm.Pol_UserInteractions(TestAction.Wait, CoilType.Digital_Ping, true, true, false);
                            ObjComm.Pol_UserInteractions(TestAction.Start, _coilType, true, false, false);
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL, _coilType));
                            // The user confirms the scope captured the signal, and may re-place
                            // the coil first, before the save is attempted.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                            // SaveSignal writes channel "1" under shortTestID and returns the
                            // saved path in outloaction. If it returns false, the user copies the
                            // file by hand and the path is set to the expected DirSignalPath
                            // location.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            ObjComm.ScopeObj.Wait();                            
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest.eGR_AllDecodedMsgs, SpecificRequest.eSR_AppDataMsg, 0, (byte)0);
                            ObjComm.Stop_Service(testObj.TestId, null, false);
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                        }
                    }
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W.");
            }
            
            
            return _bRet;
        }
        #endregion
        #region Validate Testcase Function
        /// <summary>
        /// Judges the data captured by ExecuteTestcase. It walks calibration phase, then the
        /// preceding negotiation phase, then the SRQ packets, the FSK response, and finally the
        /// waveform measurements. Each missing step records Aborted or FAIL with its own
        /// description. Like ExecuteTestcase, it reports through TestResultObject rather than the
        /// returned flag.
        /// </summary>
        public bool ValidateTest()
        {
            bool _bRet = false;
            try
            {
                // An NA result from ExecuteTestcase is turned into OptionalNIY, and validation
                // stops.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = TestResult.OptionalNIY;
                    return false;
                }
                // Validation is skipped when the test already holds PASS.
                if(testObj.TestResultObject.TestResult != TestResult.PASS)
                {
                    // The four sub-results carry indices 1 to 4. Test_2 is added once the SRQ/fsk
                    // packet is found; the other three are added only after a measurement
                    // completes.
                    QITestResult Test_1 = new QITestResult("TD_7_2_5 : Difference of the average cycle lengths", 1);
                    QITestResult Test_1a1 = new QITestResult("TD_7_2_5 : standard deviation of f_op", 2);
                    QITestResult Test_1a2 = new QITestResult("TD_7_2_5 : standard deviation of f_mod", 3);
                    QITestResult Test_2 = new QITestResult("TD_7_2_5 : Validate SRQ/fsk data packet fields", 4);
                    bool _eCoilResponse = false;
                    // Looks for the calibration phase containing an RP1b sent by the BSUT. If
                    // qIvalidationhelpers is empty, the [0] access throws and the catch block
                    // marks the test Aborted.
                    QIPhaseControl qicalib = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.MSG_RP1b, -1, MsgDecodedEnum.BSUT_Sent);
                    if (qicalib != null)
                    {
                        // A missing file sets Aborted only when the result is not already PASS.
                        if (File.Exists(outloaction))
                        {
                            FSKEyeData fskEye = new FSKEyeData();
                            // The negotiation phase is searched backwards from the calibration
                            // phase's index, so it is the one that led into calibration.
                            QIPhaseControl qinego = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qicalib.index);
                            if (qinego != null)
                            {
                                // The message with argument 2 (reported as SRQ/rpr when absent)
                                // must only exist. The packet actually verified is the one found
                                // with argument 3, reported as SRQ/fsk.
                                QIMsg qisrq = ObjComm.objhelper.GetExpectedQIMessage(qinego.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.TESTER_SENT_SRQ, 2);
                                if (qisrq != null)
                                {
                                    QIMsg qifsk = ObjComm.objhelper.GetExpectedQIMessage(qinego.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.TESTER_SENT_SRQ, 3);
                                    if (qifsk != null)
                                    {
                                        // Checks the SRQ/fsk packet fields into Test_2. The result
                                        // set just below, from the response type, overwrites the
                                        // pass/fail state.
                                        ObjComm.objhelper.VerifySpecificRequest_V2_0(Test_2, qifsk, 3, -1, 3, 1, 3);
                                        QIMsg response = ObjComm.objhelper.GetQImessageResponse(qinego.qIMsgs, qifsk, MsgDecodedEnum.ALL);
                                        if (response != null)
                                        {
                                            // Only an MSG_RPE reply counts as accepting the FSK
                                            // parameters. Any other reply type fails Test_2 and
                                            // later marks the whole test FAIL without measuring.
                                            if (response.msgType == MsgType.MSG_RPE)
                                            {
                                                _eCoilResponse = true;
                                                Test_2.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                _eCoilResponse = false;
                                                Test_2.UpdateTestResult(TestResult.FAIL);
                                            }
                                            // For example, an MSG_RPE reply at 512.3 ms gives
                                            // "Received MSG_RPE response for SRQ/fsk packet at"
                                            // followed by the time as StaticHelpers.FormatTime
                                            // renders it.
                                            Test_2.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", response.msgType, StaticHelpers.FormatTime(response.dStartTime, Units.MILLI)));
                                        }
                                        else
                                        {
                                            _eCoilResponse = false;
                                            Test_2.UpdateTestResult(TestResult.FAIL);
                                            Test_2.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                        }
                                        testObj.TestResultObject.AddTest(Test_2);
                                        if (_eCoilResponse)
                                        {
                                            QIMsg qirp1 = ObjComm.objhelper.GetExpectedQIMessage(qicalib.qIMsgs, MsgType.MSG_RP1b, MsgDecodedEnum.BSUT_Sent, 1);
                                            // Finds the next RP-category packet after the first
                                            // BSUT RP1b in calibration. The ?. makes the
                                            // comparison false when qirp1 is null, so Find returns
                                            // null instead of throwing; the null qirp1 is then
                                            // reported as Aborted.
                                            QIMsg qinextrp = qicalib.qIMsgs.Find(x => x.msgCategory == MsgCategory.eRP && x.dStartTime > qirp1?.dStartTime);
                                            if (qirp1 != null)
                                            {
                                                List<FSKEyeData> fskEyes = new List<FSKEyeData>();
                                                QISignalLane signalLane = new QISignalLane();

                                                double averagecycles;
                                                double opfreq;
                                                double fopstdev;

                                                // In log mode the FSK eye data is cut from the end
                                                // of RP1b to the start of the next RP packet.
                                                // Without a next RP packet, or with no time periods
                                                // in the data, the test is Aborted.
                                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ACQDataFromLog)
                                                {
                                                    if (qinextrp != null)
                                                    {
                                                        DataStreamService.getDatastreamerServiceObj().FormatFSKEyeData(qirp1.dStopTime, qinextrp.dStartTime, out fskEye);
                                                        if (fskEye != null && fskEye.Timeperiods.Count>0)
                                                        {
                                                            
                                                            signalLane.GetFrequencyModulationDepth(125, out averagecycles, out opfreq, out fopstdev, ModuleHelperTPR.scopeModeOfRun, fskEye);

                                                        }
                                                        else
                                                        {
                                                            QITestResult qITestResult = new QITestResult("Tester failed to calculate measurements");
                                                            qITestResult.UpdateTestResult(TestResult.Aborted);
                                                            testObj.TestResultObject.AddTest(qITestResult);
                                                            return _bRet;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        QITestResult qITestResult = new QITestResult("Tester failed to calculate measurements");
                                                        qITestResult.UpdateTestResult(TestResult.Aborted);
                                                        testObj.TestResultObject.AddTest(qITestResult);
                                                        return _bRet;
                                                    }
                                                }
                                                else
                                                {
                                                    // In scope or CSV mode the waveform file is read and
                                                    // edge crossings are found over the whole buffer,
                                                    // between the signal's high and low values. Only
                                                    // then does GetFrequencyModulationDepth run on those
                                                    // crossings.
                                                    signalLane.ReadSignal(outloaction, 45);
                                                    signalLane.UpdateEdgeCrossings(signalLane.m_Signal.HighValue,
                                                                               signalLane.m_Signal.LowValue,
                                                                               0,
                                                                               signalLane.m_Signal.DataChunkBuffer.Length);
                                                    signalLane.GetFrequencyModulationDepth(125, out averagecycles, out opfreq, out fopstdev, ModuleHelperTPR.scopeModeOfRun);
                                                }

                                                // The cycle-length difference must lie in [249, 282]
                                                // ns, inclusive. For example, 265.3 passes and 248.9
                                                // fails. The "#0.0#" format prints 265 as "265.0"
                                                // and 265.456 as "265.46".
                                                if (averagecycles >= 249 && averagecycles <= 282) Test_1.UpdateTestResult(TestResult.PASS); else Test_1.UpdateTestResult(TestResult.FAIL);
                                                Test_1.UpdateTestDesc("Difference of the average cycle lengths is :"+averagecycles.ToString("#0.0#")+"ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");

                                                // opfreq is reported as the f_op standard deviation
                                                // and fopstdev as the f_mod standard deviation. Each
                                                // passes at 20 ns or less, so 20.0 passes and 20.01
                                                // fails.
                                                if (opfreq <= 20) Test_1a1.UpdateTestResult(TestResult.PASS); else Test_1a1.UpdateTestResult(TestResult.FAIL);
                                                Test_1a1.UpdateTestDesc("standard deviation of f_op is :" + opfreq.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                if (fopstdev <= 20) Test_1a2.UpdateTestResult(TestResult.PASS); else Test_1a2.UpdateTestResult(TestResult.FAIL);
                                                Test_1a2.UpdateTestDesc("standard deviation of f_mod is :" + fopstdev.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                testObj.TestResultObject.AddTest(Test_1);
                                                testObj.TestResultObject.AddTest(Test_1a1);
                                                testObj.TestResultObject.AddTest(Test_1a2);
                                                // In log mode a non-PASS overall result triggers a
                                                // second attempt. It uses the coil-voltage samples
                                                // stored in the FSK eye data instead of its time
                                                // periods.
                                                if(ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ACQDataFromLog)
                                                {
                                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                    {
                                                        // Clears the results gathered so far, so the retry's
                                                        // sub-results replace the first attempt's.
                                                        testObj.TestResultObject.ResetTestResults();
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                                        if (qIvalidationhelpers.Count > 0)
                                                        {
                                                            // fskEye here is the one filled by FormatFSKEyeData
                                                            // in the log branch above; with no coil-voltage
                                                            // samples the test is Aborted.
                                                            if (fskEye.CoilVoltage.Count > 0)
                                                            {
                                                                // Each coil-voltage value is cast to ushort and
                                                                // decoded as a 12-bit ADC reading with argument 0,
                                                                // giving one double per sample.
                                                                List<double> _raw12ADCValues = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskEye.CoilVoltage.ConvertAll(x => (ushort)x));
                                                                // ReadSignal without a path prepares m_Signal, whose
                                                                // buffer and limits are then overwritten with the
                                                                // decoded samples.
                                                                signalLane.ReadSignal();
                                                                if (_raw12ADCValues.Count > 0)
                                                                {
                                                                    signalLane.m_Signal.DataChunkBuffer = _raw12ADCValues.ToArray();
                                                                    // The sample maximum and minimum serve both as the
                                                                    // signal range and as the high/low levels for edge
                                                                    // detection. For example, samples {0.2, 1.1, 0.7}
                                                                    // give High 1.1 and Low 0.2.
                                                                    signalLane.m_Signal.MaxValue = _raw12ADCValues.Max();
                                                                    signalLane.m_Signal.MinValue = _raw12ADCValues.Min();
                                                                    signalLane.m_Signal.HighValue = _raw12ADCValues.Max();
                                                                    signalLane.m_Signal.LowValue = _raw12ADCValues.Min();                                                                    
                                                                    signalLane.m_Signal.RecordLength = _raw12ADCValues.Count();
                                                                    // A fixed sample interval of 2.4e-07 is applied to
                                                                    // the decoded samples; GetFrequencyModulationDepth
                                                                    // then runs on the crossings found below.
                                                                    signalLane.m_Signal.SampleRate = 2.4e-07;
                                                                    signalLane.UpdateEdgeCrossings(signalLane.m_Signal.HighValue,
                                                                                           signalLane.m_Signal.LowValue,
                                                                                           0,
                                                                                           signalLane.m_Signal.DataChunkBuffer.Length);
                                                                    // The chunk spans the whole buffer, index 0 to the
                                                                    // sample count, matching the range used for the edge
                                                                    // crossings.
                                                                    signalLane.m_Signal.ChunkStartIndex = 0;
                                                                    signalLane.m_Signal.ChunkEndIndex = _raw12ADCValues.Count;
                                                                }
                                                                else
                                                                {
                                                                    QITestResult qITestResult = new QITestResult("Tester failed to calculate measurements");
                                                                    qITestResult.UpdateTestResult(TestResult.Aborted);
                                                                    testObj.TestResultObject.AddTest(qITestResult);
                                                                    return _bRet;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                QITestResult qITestResult = new QITestResult("Tester failed to calculate measurements");
                                                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                                                testObj.TestResultObject.AddTest(qITestResult);
                                                                return _bRet;
                                                            }
                                                            // Passing ModeOfRunningScope.Default makes the
                                                            // measurement use the signal lane filled above
                                                            // rather than fskEye. The same limits as the first
                                                            // attempt are then applied.
                                                            signalLane.GetFrequencyModulationDepth(125, out averagecycles, out opfreq, out fopstdev, ModeOfRunningScope.Default);

                                                            if (averagecycles >= 249 && averagecycles <= 282) Test_1.UpdateTestResult(TestResult.PASS); else Test_1.UpdateTestResult(TestResult.FAIL);
                                                            Test_1.UpdateTestDesc("Difference of the average cycle lengths is :" + averagecycles.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");

                                                            if (opfreq <= 20) Test_1a1.UpdateTestResult(TestResult.PASS); else Test_1a1.UpdateTestResult(TestResult.FAIL);
                                                            Test_1a1.UpdateTestDesc("standard deviation of f_op is :" + opfreq.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                            if (fopstdev <= 20) Test_1a2.UpdateTestResult(TestResult.PASS); else Test_1a2.UpdateTestResult(TestResult.FAIL);
                                                            Test_1a2.UpdateTestDesc("standard deviation of f_mod is :" + fopstdev.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                            // The same three sub-result objects are updated and
                                                            // added again after the reset, carrying the retry's
                                                            // values.
                                                            testObj.TestResultObject.AddTest(Test_1);
                                                            testObj.TestResultObject.AddTest(Test_1a1);
                                                            testObj.TestResultObject.AddTest(Test_1a2);
                                                        }
                                                        else
                                                        {
                                                            QITestResult qITestResult = new QITestResult("Tester failed to calculate measurements");
                                                            qITestResult.UpdateTestResult(TestResult.Aborted);
                                                            testObj.TestResultObject.AddTest(qITestResult);
                                                            return _bRet;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without the RP1b packet no measurement is
                                                // possible, so the overall result is Aborted rather
                                                // than FAIL.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                                testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                            }
                                        }
                                        else
                                        {
                                            // A non-RPE reply means the BSUT rejected the
                                            // requested FSK parameters; this is a test failure,
                                            // not a setup problem.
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
                        else
                        {
                            if (testCase.TestResultObject.TestResult != TestResult.PASS)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                    }                    
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " -> ValidateTest()" + ex);
                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return _bRet;
        }
        #endregion

        /// <summary>
        /// Builds the status shown while ExecuteTestcase waits for messages. Its single element
        /// expects one Configuration message and gives the text for received and not-yet-received
        /// states. The second prompt tells the user to adjust the coil.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            var statusMsg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.ALL);
            statusMsg.strReceivedExpData = "Tester Sent Configuration Message";
            statusMsg.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMsgs.Add(statusMsg);
            StatusMessage qIStatusMessage = new StatusMessage(statusMsgs, 1);
            return qIStatusMessage;
        }
    }

}
