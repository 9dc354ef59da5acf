/*
 * Measures the frequency modulation of the transmitter's communication signal from a waveform
 * capture and checks three figures against fixed limits. ExecuteTestcase runs only for the
 * EXT_Powered_RX profile with a potential power of at least 7 after an int cast; otherwise it
 * marks the case NA. For a selected case it drives the CV+ coil into the power transfer phase and
 * stores one QIvalidationhelper with the captured messages. It also records in outloaction the
 * path of the capture: a data streamer log, a manually copied .wfm file or a scope save.
 * ValidateTest needs both values. It locates a Data packet in the negotiation phase before
 * calibration, feeds the capture to QISignalLane, and grades the cycle-length difference and two
 * standard deviations. testCase and testObj share one backing field, so both names refer to the
 * same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.IO;
using TelroTra;
using System.Windows.Forms;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation
    /// </summary>
    public class TD_7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation : iTestCase
    {
        /// <summary>
        /// testcase object for test case information
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// OBject for tester communication
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// list of Validation objects
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set only in ExecuteTestcase and read by ValidateTest; it keeps its initial value if no
        /// capture branch ran.
        /// </summary>
        private string outloaction = "";
        /// <summary>
        /// Short name taken from the TD_7_2_2 enum, used as the file name of the saved or manually
        /// copied waveform.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_2);
        /// <summary>
        /// TD_7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation
        /// </summary>
        public TD_7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Execute Actual Test case 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool isPassed = false;
            // The cast compares the whole-number value of potentialPower with 7. Failing either
            // condition skips every hardware step and records NA, which ValidateTest later reports
            // as No_Load.
            if (QIHelper._dutProfile == DutProfile.EXT_Powered_RX && (int)CommonHelper.potentialPower >= 7)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Offline and data-streamer modes share one capture sequence and differ only
                    // in where the capture file is expected; every other mode takes the online
                    // scope path below.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.OfflineampUpdate || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DataStreamer)
                    {
                        CoilType coilType = CoilType.COIL_TPR_CVPLUS;
                        // The CV+ coil is selected before the service starts, and the move and
                        // full-power interactions below run on that same coil.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);
                        ObjComm.Start_Service(testObj.TestId);
                        //TPR_QIv1.3 page no 68, 7.2.2.------------------START   5.9       0                              0                 1000  
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Data, false, GeneralRequest.FOD_PARM_MULTICOIL_ID, SpecificRequest.None, 0, 0);
                        ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.Power_Transfer_Phase, true);
                        ObjComm.Pol_UserInteractions(TestAction.TransToCommPhaseViaMove, CoilType.COIL_TPR_CVPLUS);
                        ObjComm.Pol_UserInteractions(TestAction.TransToFullWattPower, coilType, true, false);
                        // The wait uses AddStatusMsgs, whose one element expects a Data message.
                        // The helper built next from Getupdatedmsgs is the one ValidateTest reads
                        // as qIvalidationhelpers[0].
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));
                        // In data-streamer mode the capture is a log named from
                        // AppController.DMA3Filename with a _DMA3.log suffix. In offline mode the
                        // operator saves and copies the waveform by hand, and the path expects the
                        // name shortTestID.wfm in DirSignalPath.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DataStreamer)
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.FOD_PARM_MULTICOIL_ID, SpecificRequest.None, 0, 0);
                        ObjComm.Stop_Service(testObj.TestId);
                    }
                    else //ModeOfRunningScope.Online
                    {
                        //Start Data Logging
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType coilType = CoilType.COIL_TPR_CVPLUS;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);
                            ObjComm.Start_Service(testObj.TestId);
                            //TPR_QIv1.3 page no 68, 7.2.2.------------------START        5.9        0                             0               1000 

                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Data, false, GeneralRequest.FOD_PARM_MULTICOIL_ID, SpecificRequest.None, 0, 0);
                            ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.Power_Transfer_Phase, true);
                            ObjComm.Pol_UserInteractions(TestAction.TransToCommPhaseViaMove, CoilType.COIL_TPR_CVPLUS);
                            ObjComm.Pol_UserInteractions(TestAction.TransToFullWattPower, coilType, true, false);
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));

                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                            // SaveSignal's return value tells whether the automatic save worked,
                            // and its out argument sets outloaction. On failure the operator
                            // copies the waveform and the path is rebuilt from DirSignalPath and
                            // shortTestID.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction)) // saving 
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }

                            // The trigger is reset and the service stopped only after the second
                            // scope wait, once the operator has confirmed the acquisition.
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.FOD_PARM_MULTICOIL_ID, SpecificRequest.None, 0, 0);
                            ObjComm.Stop_Service(testObj.TestId);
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
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.", -1);
            }

            return isPassed;
        }

        /// <summary>
        /// Validating execuited test case and update test status.
        /// </summary>
        public bool ValidateTest()
        {
            bool isValidate = false;
            // Any exception is logged with the test id, and the method returns with whatever
            // results were set before it occurred.
            try
            {
                // NA from ExecuteTestcase is reported as No_Load, and an existing PASS is kept as
                // it is, so neither case reaches the measurement code.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = TestResult.No_Load;
                    return isValidate;
                }
                if (testObj.TestResultObject.TestResult == TestResult.PASS)
                {
                    return isValidate;
                }

                // The three subtests are numbered 1 to 3 and are added to the case only after all
                // three have been graded.
                QITestResult itestDiffAvgcycles = new QITestResult("TD_7_2_2 : Difference of the average cycle lengths", 1);

                QITestResult itestStddevFop = new QITestResult("TD_7_2_2 : standard deviation of f_op", 2);
                QITestResult itestStddevFmod = new QITestResult("TD_7_2_2 : standard deviation of f_mod", 3);

                // When no file exists at the recorded path and the case is not already PASS, the
                // final branch records a tester error asking to check the scope captures.
                if (File.Exists(outloaction))
                {
                    FSKEyeData fskEyeData = new FSKEyeData();

                    // Looks up the Calibration phase in the first helper's phases, then the
                    // Negotiation phase that precedes it by index. Missing either one ends
                    // validation with a tester error and no measured subtests.
                    QIPhaseControl powerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, 0, 0, MsgType.NONE);
                    if (powerTransferPhase != null)
                    {
                        QIPhaseControl preideneg = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, powerTransferPhase.index);
                        if (preideneg != null)
                        {
                            // The stop time of this Data packet and the start time of the
                            // calibration phase's first message are the two times passed to
                            // FormatFSKEyeData in data-streamer mode.
                            QIMsg cfgMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(preideneg, MsgType.Data, 1);
                            List<FSKEyeData> lstfskEyeData = new List<FSKEyeData>();
                            QISignalLane qISignalLane = new QISignalLane();

                            double value = 0;
                            double value1 = 0;
                            double Davgvalue = 0;
                            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DataStreamer)
                            {
                                DataStreamService objDataStreamer = DataStreamService.getDatastreamerServiceObj();

                                objDataStreamer.FormatFSKEyeData(cfgMsg.dStopTime, powerTransferPhase.qIMsgs.First().dStartTime, out fskEyeData);
                                // If the formatter yields no eye data or no time periods, a single
                                // index-0 subtest with Tester_ErrorHandling is added and
                                // validation returns without the three measured subtests.
                                if (fskEyeData != null && fskEyeData.Timeperiods.Count > 0)
                                {
                                    qISignalLane.GetFrequencyModulationDepth(-15, out value, out value1, out Davgvalue, ModuleHelperTPR.scopeModeOfRun, fskEyeData);
                                }
                                else
                                {
                                    //faileddue to loading issue
                                    QITestResult deadbat = new QITestResult("Tester failed to calculate measurements", 0);
                                    deadbat.UpdateTestResult(TestResult.Tester_ErrorHandling);
                                    testObj.TestResultObject.AddTest(deadbat);
                                    return isValidate;
                                }
                            }
                            else
                            {
                                // File captures are read with 45 as the second argument. Edge
                                // crossings are then computed over the whole buffer between the
                                // signal's high and low values, and only after that is the
                                // modulation depth taken.
                                qISignalLane.ReadSignal(outloaction, 45);
                                qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                qISignalLane.GetFrequencyModulationDepth(-15, out value, out value1, out Davgvalue, ModuleHelperTPR.scopeModeOfRun);
                            }
                            //REached doundaires
                            value = -value;
                            // The first measured value is negated before grading, and both ends of
                            // the range are inclusive. A returned 45 ns becomes -45 ns, inside
                            // [-63.25, -30.25], and passes; 70 ns becomes -70 ns and fails.
                            if (value >= -63.25 && value <= -30.25)
                                itestDiffAvgcycles.UpdateTestResult(TestResult.PASS);
                            else
                                itestDiffAvgcycles.UpdateTestResult(TestResult.FAIL);
                            // The #0.0# format prints at least one and at most two decimals, so 45
                            // shows as 45.0 and 45.678 as 45.68.
                            itestDiffAvgcycles.UpdateTestDesc("Difference of the average cycle lengths is :" + value.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                            // Both standard deviations pass at 8 ns or less, inclusive, so 8.0
                            // passes and 8.01 fails.
                            if (value1 <= 8)
                                itestStddevFop.UpdateTestResult(TestResult.PASS);
                            else
                                itestStddevFop.UpdateTestResult(TestResult.FAIL);
                            itestStddevFop.UpdateTestDesc("standard deviation of f_op is :" + value1.ToString("#0.0#") + "ns Limit :[<=8ns]");


                            if (Davgvalue <= 8)
                                itestStddevFmod.UpdateTestResult(TestResult.PASS);
                            else
                                itestStddevFmod.UpdateTestResult(TestResult.FAIL);
                            itestStddevFmod.UpdateTestDesc("standard deviation of f_mod is :" + Davgvalue.ToString("#0.0#") + "ns Limit :[<=8ns]");

                            testObj.TestResultObject.AddTest(itestDiffAvgcycles);
                            testObj.TestResultObject.AddTest(itestStddevFop);
                            testObj.TestResultObject.AddTest(itestStddevFmod);
                            // In data-streamer mode, a non-PASS overall result triggers a second
                            // computation from the raw coil-voltage samples. ResetTestResults
                            // clears the earlier subtests, and the same three subtest objects are
                            // regraded and added again.
                            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DataStreamer)
                            {
                                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                {
                                    testObj.TestResultObject.ResetTestResults();
                                    //Offline simulation
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum + " using CoilFullSample Data");
                                    if (qIvalidationhelpers.Count > 0)
                                    {
                                        // On this path, a missing helper, empty coil-voltage
                                        // samples or an empty decoded list each add one index-0
                                        // Tester_ErrorHandling subtest and return, so the case
                                        // holds only that subtest after the reset.
                                        if (fskEyeData.CoilVoltage.Count > 0)
                                        {
                                            // The coil-voltage samples are cast to UInt16 and
                                            // decoded as 12-bit ADC values, with 0 as the first
                                            // argument, before they replace the signal buffer.
                                            List<double> simulateData = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskEyeData.CoilVoltage.ConvertAll(x => (UInt16)x));
                                            qISignalLane.ReadSignal();
                                            if (simulateData.Count > 0)
                                            {
                                                // The decoded samples stand in for a file read. The
                                                // buffer, record length and chunk bounds cover all
                                                // samples, high and low equal the maximum and
                                                // minimum, and the sample rate field gets a fixed
                                                // constant.
                                                qISignalLane.m_Signal.DataChunkBuffer = simulateData.ToArray();
                                                qISignalLane.m_Signal.MaxValue = simulateData.Max();
                                                qISignalLane.m_Signal.MinValue = simulateData.Min();
                                                qISignalLane.m_Signal.HighValue = simulateData.Max();
                                                qISignalLane.m_Signal.LowValue = simulateData.Min();
                                                qISignalLane.m_Signal.RecordLength = simulateData.Count();
                                                qISignalLane.m_Signal.SampleRate = Convert.ToDouble(0.00000024);
                                                qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue, 0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                                qISignalLane.m_Signal.ChunkStartIndex = 0;
                                                qISignalLane.m_Signal.ChunkEndIndex = simulateData.Count();
                                            }
                                            else
                                            {
                                                QITestResult simFail = new QITestResult("Tester failed to calculate measurements", 0);
                                                simFail.UpdateTestResult(TestResult.Tester_ErrorHandling);
                                                testObj.TestResultObject.AddTest(simFail);
                                                return isValidate;
                                            }
                                        }
                                        else
                                        {
                                            QITestResult simFail = new QITestResult("Tester failed to calculate measurements", 0);
                                            simFail.UpdateTestResult(TestResult.Tester_ErrorHandling);
                                            testObj.TestResultObject.AddTest(simFail);
                                            return isValidate;
                                        }
                                    }
                                    else
                                    {
                                        QITestResult simFail = new QITestResult("Tester failed to calculate measurements", 0);
                                        simFail.UpdateTestResult(TestResult.Tester_ErrorHandling);
                                        testObj.TestResultObject.AddTest(simFail);
                                        return isValidate;
                                    }

                                    //*********WARNING Update carefully here********
                                    qISignalLane.GetFrequencyModulationDepth(-15, out value, out value1, out Davgvalue, ModeOfRunningScope.Offline);

                                    // The regrade uses the same negation, ranges and inclusive
                                    // limits as the first pass, so a value graded once is judged
                                    // by identical rules the second time.
                                    value = -value;
                                    if (value >= -63.25 && value <= -30.25)
                                        itestDiffAvgcycles.UpdateTestResult(TestResult.PASS);
                                    else
                                        itestDiffAvgcycles.UpdateTestResult(TestResult.FAIL);
                                    itestDiffAvgcycles.UpdateTestDesc("Difference of the average cycle lengths is :" + value.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                                    if (value1 <= 8)
                                        itestStddevFop.UpdateTestResult(TestResult.PASS);
                                    else
                                        itestStddevFop.UpdateTestResult(TestResult.FAIL);
                                    itestStddevFop.UpdateTestDesc("standard deviation of f_op is :" + value1.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                    if (Davgvalue <= 8)
                                        itestStddevFmod.UpdateTestResult(TestResult.PASS);
                                    else
                                        itestStddevFmod.UpdateTestResult(TestResult.FAIL);
                                    itestStddevFmod.UpdateTestDesc("standard deviation of f_mod is :" + Davgvalue.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                    testObj.TestResultObject.AddTest(itestDiffAvgcycles);
                                    testObj.TestResultObject.AddTest(itestStddevFop);
                                    testObj.TestResultObject.AddTest(itestStddevFmod);
                                }
                            }
                        }
                        else
                        {
                            //Debug info
                            testObj.TestResultObject.UpdateTestResult(TestResult.Tester_ErrorHandling);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Identification Phase");
                        }
                    }
                    else
                    {
                        //Debug info
                        testObj.TestResultObject.UpdateTestResult(TestResult.Tester_ErrorHandling);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                    }
                }else if(testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Reached only when no capture file exists; a case that is already PASS keeps
                    // its result and gets no tester error.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Tester_ErrorHandling);
                    testObj.TestResultObject.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testObj.TestId + " -> ValidateTest()" + ex); }
            return isValidate;
        }
        /// <summary>
        /// Adding statusmessages
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMessages = new List<StatusMessageElement>();
            // The only expected element is a Data message flagged PTx_Not_Enter; its texts tell
            // the operator whether the tester has sent its configuration message.
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.Data, false, 1, MsgDecodedEnum.PTx_Not_Enter)
            {
                strReceivedExpData = "Tester Sent Configuration Message"
            };
            sme1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            lststatusMessages.Add(sme1);
            // 1 is passed as the message update count, where the load modulation case passes 4.
            return new StatusMessage(lststatusMessages, 1);// mesg update count 1
        }
    }
}
