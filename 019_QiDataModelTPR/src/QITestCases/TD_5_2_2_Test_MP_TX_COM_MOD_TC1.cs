/*
 * Runs one compliance test case for the modulation of a transmitter under test, then judges the
 * captured waveform. ExecuteTestcase picks a coil, starts the tester service, arms a packet
 * trigger, guides the operator through coil placement and removal, and records the decoded
 * messages and the path of a capture file. ValidateTest then reads those messages and that path,
 * measures three timing values with QISignalLane and grades each against fixed limits.
 * ExecuteTestcase must run before ValidateTest, because the validation depends on the fields it
 * fills: outloaction and the first entry of qIvalidationhelpers.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QiDataModelTPR.QITestCases
{
   
    /// <summary>
    /// Implements iTestCase. The instance carries state from the execution step to the validation
    /// step, so one instance is needed for each run.
    /// </summary>
    public class TD_5_2_2_Test_MP_TX_COM_MOD_TC1 : iTestCase
    {
        #region Fields
        /// <summary>
        /// Tester connection. It is set in the constructor and is used for the coil, the services,
        /// the scope and message decoding.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test case descriptor. It must be assigned through testCase before either step runs,
        /// because both steps read its TestId and its TestResultObject.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, one added for each execution. ValidateTest reads only index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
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
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }

        }
        #endregion
        /// <summary>
        /// Path of the capture file that ExecuteTestcase writes for ValidateTest. If
        /// ExecuteTestcase returns before setting it, it stays empty, File.Exists fails and
        /// validation takes its no-capture branch.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short name used as the waveform file name, so the expected file is DirSignalPath +
        /// shortTestID + ".wfm".
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_5_2_2_MP_TX_COM_MOD_TC1);
        /// <summary>
        /// Gets the tester communication object and starts with an empty message list, so the first
        /// execution's capture lands at index 0.
        /// </summary>
        public TD_5_2_2_Test_MP_TX_COM_MOD_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Drives the capture. Base-profile devices are marked SKip so that ValidateTest turns them
        /// into NA. Unselected tests do nothing. Pico and Manual modes need no connected scope, and
        /// every other mode needs a connected Tek scope. Both capture paths run the same tester
        /// sequence, and they differ only in how the waveform file is obtained.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Base-profile devices skip the capture entirely. ValidateTest sees the SKip result
            // and converts it to NA.
            if (QIHelper._dutProfile != DutProfile.Base_Profile)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Pico and Manual modes capture without driving the scope. Manual reads a
                    // data-stream log later, and Pico relies on the operator to save the waveform.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Pico || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Manual)
                    {
                        // The coil depends on the power level, which is cast to int first. For
                        // example, 5 or 6 keeps A12 and 7 selects A60.
                        CoilType ct = CoilType.A12;
                        if ((int)CommonHelper.potentialPower > 6)
                            ct = CoilType.A60;

                        // The coil is selected before the service starts, so the session runs on
                        // the chosen coil.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(ct);
                        ObjComm.Start_Service(testObj.TestId);
                        // Arms the packet trigger on the HP packet that carries the TXID request
                        // before the test sequence starts, so the capture is keyed to that packet.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.HP_Packet, false, GeneralRequest.TXID_Request, SpecificRequest.TXIDP5);
                        // Starts the sequence on the coil chosen above. The same ct is passed
                        // later to the removal prompt and stored with the messages.
                        ObjComm.StartTestCase(4, 1, ct, true, true, true);
                        // Operator places the spacing with the IP coil. After a 500 ms pause they
                        // remove the test coil, which starts the exchange to be captured.
                        ObjComm.Pol_UserInteractions(TestAction.Spacing, CoilType.IP, true, true);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, ct, false);
                        // Blocks until the status messages built by AddStatusMsgsTC2a arrive or
                        // the five-minute delay runs out. The operator is told meanwhile whether
                        // the configuration echo has been seen.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgsTC2a());
                        // Stores the decoded messages with the sub-test ID and the coil.
                        // ValidateTest looks up the configuration phase and the echo packet in
                        // this entry.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_5_2_2_MP_TX_COM_MOD_TC1_1_2_3, ct));
                        // In Manual mode the measurement comes from the DMA3 log named by
                        // AppController. In Pico mode the operator must copy a .wfm file to the
                        // signal folder under the short test name.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Manual)
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        // The trigger is called again with only false before the service stops,
                        // closing the capture window opened above.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false);
                        ObjComm.Stop_Service(testObj.TestId);
                    }
                    else
                    {
                        // Without a live scope connection the test captures nothing. It only shows
                        // setup advice, and outloaction stays unchanged.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType ct = CoilType.A12;
                            if ((int)CommonHelper.potentialPower > 6)
                                ct = CoilType.A60;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(ct);
                            ObjComm.Start_Service(testObj.TestId);
                            // The scope is put into single acquisition and waited on before the
                            // trigger is armed, so it is already armed when the packet exchange
                            // begins.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.HP_Packet, false, GeneralRequest.TXID_Request, SpecificRequest.TXIDP5);
                            ObjComm.StartTestCase(4, 1, ct, true, true, true);
                            ObjComm.Pol_UserInteractions(TestAction.Spacing, CoilType.IP, true, true);
                            ObjComm.WaitFor(500);
                            ObjComm.Pol_UserInteractions(TestAction.Remove, ct, false);
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgsTC2a());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_5_2_2_MP_TX_COM_MOD_TC1_1_2_3, ct));
                            // Operator confirms the acquisition and may reseat the coil until the
                            // scope has captured a waveform, before the save is attempted.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                            // Saves channel 1 under the short test name and returns the file path
                            // in outloaction. On failure the operator copies the file by hand, and
                            // the path is built from the naming convention.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            // Waits for the scope again before the trigger call and Stop_Service,
                            // in the same order as the Pico path.
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false);
                            ObjComm.Stop_Service(testObj.TestId);
                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                    }
                }
            }
            else
            {
                // Marks the skip here, and ValidateTest maps it to NA.
                testObj.TestResultObject.UpdateTestResult(TestResult.SKip);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }

            return retVal;

        }

        /// <summary>
        /// Grades the capture from ExecuteTestcase. It finds the first HP packet in the
        /// Identification and Configuration phase, then the P5 echo that follows it. It measures
        /// the cycle-length difference and the standard deviations of f_op and f_mod, and adds
        /// three results. Any exception, including an empty qIvalidationhelpers list, is caught and
        /// only logged.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {


                // A skip from ExecuteTestcase becomes NA, and no measurement is made.
                if (testObj.TestResultObject.TestResult == TestResult.SKip)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    return retVal;
                }
                // The three results are created once and reused. In Manual mode the same objects
                // are graded and added a second time after a reset.
                QITestResult AverageCycleLengthDifference = new QITestResult("TD_5.2.2(1): Difference of the average cycle lengths", 1);
                QITestResult standarddeviationoffop = new QITestResult("TD_5.2.2(2): standard deviation of f_op", 2);
                QITestResult standarddeviationoffmod = new QITestResult("TD_5.2.2(1): standard deviation of f_mod", 3);

                // In Manual mode this checks the DMA3 log path. The samples, however, come from
                // DataStreamService and not from the file.
                if (File.Exists(outloaction))
                {
                    FSKEyeData fskobj = new FSKEyeData();
                    // Locates the configuration phase in the first captured message set. A null
                    // result means that phase was never entered.
                    QIPhaseControl qi = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                    if (qi != null)
                    {
                        QIMsg mSEQ_MSG = ObjComm.objhelper.GetExpectedPacketfromPhase(qi, MsgType.HP_Packet, 1);
                        if (mSEQ_MSG != null)
                        {
                            // Finds the P5 echo that follows the configuration packet. The time
                            // span between the two packets bounds the Manual-mode sample window.
                            QIMsg mPLATFORM_DETECT = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelpers[0].qIMsgs, mSEQ_MSG, true, MsgDecodedEnum.MSG_P5_Echo);
                            if (mPLATFORM_DETECT != null)
                            {
                                
                                List<FSKEyeData> list = new List<FSKEyeData>();
                                QISignalLane fSK = new QISignalLane();
                                double tcycle_diff = 0, fop_stddiv = 0, fMOD_division = 0;
                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Manual)
                                {
                                    DataStreamService ds = DataStreamService.getDatastreamerServiceObj();
                                    // Formats eye data from the stop time of the configuration
                                    // packet to the start time of the echo. An empty Timeperiods
                                    // list is reported as a calculation error.
                                    ds.FormatFSKEyeData(mSEQ_MSG.dStopTime, mPLATFORM_DETECT.dStartTime, out fskobj);
                                    if (fskobj != null && fskobj.Timeperiods.Count > 0)
                                    {
                                        fSK.GetFrequencyModulationDepth(-15, out tcycle_diff, out fop_stddiv, out fMOD_division, ModuleHelperTPR.scopeModeOfRun, fskobj);
                                    }
                                    else
                                    {
                                        QITestResult calcId = new QITestResult("Tester failed to calculate measurements");
                                        calcId.UpdateTestResult(TestResult.Error);
                                        testObj.TestResultObject.AddTest(calcId);
                                        return retVal;
                                    }
                                }
                                else
                                {
                                    // Other modes load the waveform file as an FSK signal. Edge
                                    // crossings are computed over the whole buffer, from the high
                                    // and low levels, before the modulation depth is measured.
                                    fSK.ReadSignal(outloaction, (int)DecoderSampleType.FSK);
                                    fSK.UpdateEdgeCrossings(fSK.m_Signal.HighValue, fSK.m_Signal.LowValue, 0, fSK.m_Signal.DataChunkBuffer.Length);
                                    fSK.GetFrequencyModulationDepth(-15, out tcycle_diff, out fop_stddiv, out fMOD_division, ModuleHelperTPR.scopeModeOfRun);
                                }
                                // The sign is flipped before grading. For example, a returned 45.0
                                // becomes -45.0, which lies in [-63.25, -30.25] and passes, while
                                // 20.0 becomes -20.0 and fails.
                                tcycle_diff = -tcycle_diff;
                                if (tcycle_diff >= -63.25 && tcycle_diff <= -30.25)
                                    AverageCycleLengthDifference.UpdateTestResult(TestResult.PASS);
                                else
                                    AverageCycleLengthDifference.UpdateTestResult(TestResult.FAIL);
                                AverageCycleLengthDifference.UpdateTestDesc("Difference of the average cycle lengths is :" + tcycle_diff.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                // Both standard deviations must be at most 8 ns. A value of
                                // exactly 8.0 passes and 8.01 fails.
                                if (fop_stddiv <= 8d)
                                    standarddeviationoffop.UpdateTestResult(TestResult.PASS);
                                else
                                    standarddeviationoffop.UpdateTestResult(TestResult.FAIL);
                                standarddeviationoffop.UpdateTestDesc("standard deviation of f_op is :" + fop_stddiv.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                if (fMOD_division <= 8d)
                                    standarddeviationoffmod.UpdateTestResult(TestResult.PASS);
                                else
                                    standarddeviationoffmod.UpdateTestResult(TestResult.FAIL);
                                standarddeviationoffmod.UpdateTestDesc("standard deviation of f_mod is :" + fMOD_division.ToString("#0.0#") + "ns Limit :[<=8ns]");

                                testObj.TestResultObject.AddTest(AverageCycleLengthDifference);
                                testObj.TestResultObject.AddTest(standarddeviationoffop);
                                testObj.TestResultObject.AddTest(standarddeviationoffmod);

                                // Manual mode gets a second attempt. If the overall result after
                                // these three results is not PASS, everything is cleared and the
                                // measurement is repeated from the raw coil-voltage samples.
                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Manual)
                                {
                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                    {

                                        // The reset clears the failing results, so the three
                                        // results added below are the only ones that remain.
                                        testObj.TestResultObject.ResetTestResults();

                                        // write debug log entries to the file
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Always, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));

                                        if (qIvalidationhelpers.Count > 0)
                                        {
                                            // The fallback needs the raw coil samples in fskobj.
                                            // If no samples are present, or none decode, the
                                            // outcome is an Error result.
                                            if (fskobj.CoilVoltage.Count > 0)
                                            {
                                                
                                                DataStreamService ds = DataStreamService.getDatastreamerServiceObj();
                                                // Each sample is cast to ushort and decoded as a
                                                // 12-bit ADC value on channel 0.
                                                List<double> df = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskobj.CoilVoltage.ConvertAll(x => (ushort)x));
                                                // ReadSignal with no path is called first, and the
                                                // decoded samples then replace the buffer. High and
                                                // low come from the sample maximum and minimum, so
                                                // the edge crossings use the full signal swing.
                                                fSK.ReadSignal();
                                                if (df.Count > 0)
                                                {

                                                    fSK.m_Signal.DataChunkBuffer = df.ToArray();
                                                    fSK.m_Signal.MaxValue = df.Max();
                                                    fSK.m_Signal.MinValue = df.Min();
                                                    fSK.m_Signal.HighValue = df.Max();
                                                    fSK.m_Signal.LowValue = df.Min();
                                                    fSK.m_Signal.RecordLength = df.Count();

                                                    // A fixed value of 0.24 × 10^-6, which is 2.4e-7, is
                                                    // assigned as the sample rate of the decoded
                                                    // samples.
                                                    fSK.m_Signal.SampleRate = 0.24 * Math.Pow(10, -6);

                                                    // Crossings are computed over the whole buffer, and
                                                    // the chunk then spans index 0 to the sample count.
                                                    fSK.UpdateEdgeCrossings(fSK.m_Signal.HighValue, fSK.m_Signal.LowValue, 0, fSK.m_Signal.DataChunkBuffer.Length);
                                                    fSK.m_Signal.ChunkStartIndex = 0;
                                                    fSK.m_Signal.ChunkEndIndex = df.Count;

                                                }
                                                else
                                                {
                                                    QITestResult fop = new QITestResult("Tester failed to calculate measurements");
                                                    fop.UpdateTestResult(TestResult.Error);
                                                    testObj.TestResultObject.AddTest(fop);
                                                    return retVal;
                                                }
                                            }
                                            else
                                            {
                                                QITestResult fop = new QITestResult("Tester failed to calculate measurements");
                                                fop.UpdateTestResult(TestResult.Error);
                                                testObj.TestResultObject.AddTest(fop);
                                                return retVal;
                                            }
                                            // Measured in ValidatingExistingLogs mode on the
                                            // rebuilt signal. The sign flip and the three limits
                                            // are the same as on the first pass.
                                            fSK.GetFrequencyModulationDepth(-15, out tcycle_diff, out fop_stddiv, out fMOD_division, ModeOfRunningScope.ValidatingExistingLogs);
                                            tcycle_diff = -tcycle_diff;
                                            if (tcycle_diff >= -63.25 && tcycle_diff <= -30.25)
                                                AverageCycleLengthDifference.UpdateTestResult(TestResult.PASS);
                                            else
                                                AverageCycleLengthDifference.UpdateTestResult(TestResult.FAIL);
                                            AverageCycleLengthDifference.UpdateTestDesc("Difference of the average cycle lengths is :" + tcycle_diff.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                            if (fop_stddiv <= 8d)
                                                standarddeviationoffop.UpdateTestResult(TestResult.PASS);
                                            else
                                                standarddeviationoffop.UpdateTestResult(TestResult.FAIL);
                                            standarddeviationoffop.UpdateTestDesc("standard deviation of f_op is :" + fop_stddiv.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                            if (fMOD_division <= 8d)
                                                standarddeviationoffmod.UpdateTestResult(TestResult.PASS);
                                            else
                                                standarddeviationoffmod.UpdateTestResult(TestResult.FAIL);
                                            standarddeviationoffmod.UpdateTestDesc("standard deviation of f_mod is :" + fMOD_division.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                            testObj.TestResultObject.AddTest(AverageCycleLengthDifference);
                                            testObj.TestResultObject.AddTest(standarddeviationoffop);
                                            testObj.TestResultObject.AddTest(standarddeviationoffmod);
                                        }
                                        else
                                        {
                                            QITestResult calcId = new QITestResult("Tester failed to calculate measurements");
                                            calcId.UpdateTestResult(TestResult.Error);
                                            testObj.TestResultObject.AddTest(calcId);
                                            return retVal;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to calculate measurements");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                            testObj.TestResultObject.UpdateTestDesc("Configuration Packet not found, verify setup and rerun");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("Unable to enter Configuration Phase");
                    }
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // A missing capture file sets Error only when the result is not already PASS.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                    testObj.TestResultObject.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                }
            }
            catch (Exception e)
            {
                // The exception is logged with the test ID, and the method then falls through to
                // the normal return.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Always, testCase.TestId + " -> ValidateTest()" + e);
            }
            return retVal;
        }
        /// <summary>
        /// Builds what waitforvalidMsgs waits for: one HP packet decoded as the P5 echo. It also
        /// holds the operator texts for the received and the not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgsTC2a()
        {
            List<StatusMessageElement> lstEle = new List<StatusMessageElement>();
            StatusMessageElement ele = new StatusMessageElement(MsgType.HP_Packet, false, 1, MsgDecodedEnum.MSG_P5_Echo);
            ele.strReceivedExpData = "Tester Sent Configuration Message";
            ele.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            lstEle.Add(ele);
            StatusMessage statusMessage = new StatusMessage(lstEle);

            return statusMessage;
        }
    }
}
