/*
 * Runs a foreign-object heating test: the operator places RFO#1 between TPR#5 and the base
 * station, and the base station under test is powered at a configured maximum load while
 * thermistor data stream in. ExecuteTestcase prompts the operator and calls RunFOD, which repeats
 * RunFODtestCase. Each run records its peak temperature in itempvalues under the run counter
 * icount. Each run also reports how long power lasted after foreign-object detection and the load
 * current at the cut. When power is cut early at more than 50 mA, CoolDownFOD lets the object cool
 * and the next run uses a lower maximum load; otherwise the highest peak across all runs is judged
 * against the limit. ValidateTest renames the last run's capture, which Stop_Service saved as
 * TestId_Run plus the run number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using System.Windows;
using TelroTraTPR;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// An instance keeps icount and itempvalues for its whole life, so run numbers and peak
    /// temperatures build up across runs and across repeated ExecuteTestcase calls.
    /// </summary>
    public class TD_10_2_2_Test_25a : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, so runs are numbered
        /// from 1. It is the key into itempvalues and the suffix of each capture name.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 here and in ExecuteTestcase, and passed unchanged to each waitforvalidMsgsFOD
        /// call.
        /// </summary>
        int iFWmsgCount = 0;

        /// <summary>
        /// Peak temperature of each completed run, keyed by icount; RunFOD judges the maximum over
        /// all runs, not only the last one.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public TD_10_2_2_Test_25a()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
       
        public bool ExecuteTestcase()
        {
            // Never set to true, so ExecuteTestcase returns false on every path; the outcome is
            // carried in TestResultObject instead.
            bool whileflag = false;
            iFWmsgCount = 0;

            // The setup prompt is shown even when the test is not selected, and its result is
            // overwritten by the next prompt.
            DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            if (testCase.TestResultObject.m_IsSelected)
            {
                dialogResult = FWAppObj.FWHost.ShowMessage("Please place RFO#1 in between TPR#5 and Base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                if (dialogResult == DialogResult.OK)
                {
                    // Clears any skip flag left from earlier, since RunFODtestCase returns false
                    // at once while it is set.
                    CommonHelper.IsSkip_testCase = false;
                    // Maximum load starts at 1000 mA with a 60 °C limit; the verdict is written
                    // into TestResultObject and the returned boolean is ignored.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    // Captured messages are handed on for validation whatever verdict RunFOD
                    // wrote.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.QiSecified));
                }
            }
            return whileflag;
        }
        /// <summary>
        /// Repeats RunFODtestCase, lowering the maximum load whenever power is cut early at more
        /// than 50 mA, until a verdict is written. statusok is never set, so every path returns
        /// false and callers must read qITestResult.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult,int maxtemp)
        {
            bool statusok = false;
            try
            {
                while(true)
                {
                double testduration;
                double detachCurrent;
                // False means the run was skipped, force-stopped before starting, or had no
                // temperature stream; all of these end in the NotTested branch and leave the loop.
                if (RunFODtestCase(dmaxcurrent_mA, out testduration, out detachCurrent, maxtemp))
                {
                    if (CommonHelper.ForceStoptestCase)
                    {
                        qITestResult.UpdateTestResult(TestResult.Tester_Fail);
                        qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                        return false;
                    }
                    // The flag is cleared here so a later test case does not see it.
                    if (ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        ModuleHelperTPR.fodReachedMaxTemp = false;
                        qITestResult.UpdateTestResult(TestResult.NonCompliant);
                        qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)", -1);
                        return false;
                    }
                        // Exceeding the digital ping retries is recorded as PASS, with the reason
                        // in the description.
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return false;
                        }
                        // With no Qi messages captured the base station never pinged, so no
                        // temperature verdict is given.
                        if (!(ObjComm.GetupdatedQImsgs().Count > 0))
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                            qITestResult.TestResult = TestResult.NotTested;
                            return false;
                        }
                        // A duration above 0 and below 550 means power was removed soon after
                        // detection. Zero or less, the value when it could not be measured, goes
                        // to the plain temperature verdict in the else branch.
                        if (testduration>0 && testduration < 550)
                    {
                        DialogResult dialogResult = DialogResult.None;
                        // The cool-down prompt is shown only above 50 mA, the only case that leads
                        // to another run. A cut-off current of 0 or -1 from RunFODtestCase skips
                        // it.
                        if (detachCurrent > 50)  dialogResult = CoolDownFOD(detachCurrent);
                        else dialogResult = DialogResult.OK;
                        if (dialogResult==DialogResult.OK)
                        {
                            if (detachCurrent <= 50)
                            {
                                // itempvalues cannot be empty here because the run that just
                                // returned true added an entry; FirstOrDefault names the earliest
                                // run holding that peak.
                                double dmaxtemp = itempvalues.Values.Max();
                                if (dmaxtemp <= maxtemp)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()+", Spec Limit is [ <"+maxtemp.ToString()+" °C]", -1);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.NonCompliant);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                }
                                    return statusok;
                            }
                            else
                            {
                                // The next ceiling is 50 mA below the cut-off current, floored at
                                // 50. A cut at 420.7 mA gives 420 − 50 = 370; a cut at 80 mA gives
                                // 30, which is raised to 50, the minimum load RunFODtestCase sets.
                                dmaxcurrent_mA =(int)detachCurrent - 50;
                                if (dmaxcurrent_mA <= 50) dmaxcurrent_mA = 50;
                            }
                        }
                        else
                        {
                            // Cancel in the cool-down prompt ends the test without a temperature
                            // verdict.
                            qITestResult.UpdateTestResult(TestResult.Tester_Fail);
                            qITestResult.UpdateTestDesc("Test aborted !", -1);
                            return statusok;
                        }
                    }
                    else
                    {
                        // Same verdict as the short-duration case: highest peak over all runs
                        // against the limit.
                        double dmaxtemp = itempvalues.Values.Max();
                        if (dmaxtemp <= maxtemp)
                        {
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.NonCompliant);
                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        return statusok;
                    }
                }
                else
                {
                    qITestResult.UpdateTestResult(TestResult.NotTested);
                    qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                    break;
                }
                }
            }
          
            catch (Exception ex)
            {

                // Exceptions are only logged, so the result keeps whatever was last written before
                // the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId+" -> ValidateTest()" + ex + null);

            }
            return statusok;
        }
        /// <summary>
        /// Performs one run: sets the load limits, has the operator remove the coil and place it
        /// again with the foreign object, then waits for the session. It then records the run's
        /// peak temperature and derives the detection-to-shutdown duration and cut-off current.
        /// Returns true only when the temperature stream was active.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent,int  maxTemp)
        {
            bool Testsucessful = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so a skipped run still uses up a number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");
            List<MeasurementChannels> measurementChannels = new List<MeasurementChannels> { MeasurementChannels.Thermistor1, MeasurementChannels.Thermistor2, MeasurementChannels.Thermistor3,
                MeasurementChannels.Thermistor4, MeasurementChannels.BatteryTIn, MeasurementChannels.BatteryTOut };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, measurementChannels, true, 495);
            // Both flags must hold after Start_Service; otherwise nothing is powered and the run
            // reports failure.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                Testsucessful = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.QiSecified, true);
                // The load is bounded by the given maximum and a fixed 50 mA minimum.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1.0);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);

                // Peak tracking stays on until the waits below finish; MaxTemperatureValue is then
                // read as this run's peak.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase_V_1_3(2, CoilType.QiSecified, SectionID.B12, false, false, null, false);
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // A second wait is needed only when the session ended with a stop-digital-ping
                // response and no detachment, critical temperature or max-temperature flag
                // occurred.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Stop_Digial_Ping_Response && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fod_detached)==null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FO_Reached_Criticle_Temperature) == null
                    && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    var list = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Phase3);
                    var phase3lastinlist= list.LastOrDefault()?.qIMsgs;
                    // Elapsed time of the last Phase3 group, from its first message's start to its
                    // last message's stop, or 0 when there is none.
                    var timetowait = phase3lastinlist == null ? 0 : phase3lastinlist.Last().dStopTime - phase3lastinlist.First().dStartTime;
                    int remainwait = 0;
                    // The second wait tops up to the 10-minute delay plus 10: if Phase3 already
                    // lasted the full delay or longer, remainwait stays 0 and only 10 is waited.
                    if (timetowait< ObjComm.QITimingParameters._10_MinutesDelay) remainwait = ObjComm.QITimingParameters._10_MinutesDelay - (int)timetowait;
                    ObjComm. waitforvalidMsgsFOD(10, remainwait+10, iFWmsgCount,null, maxTemp);

                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double maxvalueconfigured = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
             
                // Add would throw on a repeated key, but icount grows on every call, so each run
                // has its own key.
                itempvalues.Add(icount, maxvalueconfigured);
                var testStopWaitMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FO_Reached_Criticle_Temperature);
                var FODdetachMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FO_Detect);

                // With both messages present, the duration runs from the end of detection to the
                // start of the critical-temperature message.
                if (testStopWaitMsg != null && FODdetachMsg != null)
                {
                    TestDuration = testStopWaitMsg.dStartTime - FODdetachMsg.dStopTime;
                    // Scans back from just before the critical-temperature message for the latest
                    // type-4076 message and takes its load value. Index 0 is never checked, and
                    // detachCurrent stays 0 if none is found.
                    for (int i = testStopWaitMsg.iMsgInd - 1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a critical-temperature message, the cut is assumed to be at the
                    // configured maximum.
                    detachCurrent = dmaxcurrent_mA;
                    if (FODdetachMsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - FODdetachMsg.dStartTime;
                        bool toadd = false;
                        // Searches the whole list from the end for the latest type-4076 message.
                        // In continuous load mode detachCurrent becomes -1, which RunFOD treats as
                        // at most 50 mA and answers with a temperature verdict and no further run.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Continuous) toadd = true;
                                else toadd = false;

                                break;
                            }
                        }
                        if (toadd)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }

                    }
                }

            }
            else
            {
                // No temperature stream: nothing was powered and no peak was recorded.
                detachCurrent = dmaxcurrent_mA;
                Testsucessful = false;
            }
            CommonHelper.IsTestcasesavin = false;
            // Each run's capture is saved as TestId_Run plus the run number, and IsTestcasesavin
            // is cleared on every path past the early returns.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
            return Testsucessful;
          
        }
        /// <summary>
        /// Asks the operator to let the foreign object cool to ambient before the next run, turning
        /// the thermomux on first if temperature data are off. OK leads RunFOD into another run at
        /// a lower load; Cancel aborts with Tester_Fail.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dialogResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + (cutOffCurrent).ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return dialogResult;
        }
        /// <summary>
        /// Renames the last run's capture to the plain test id. statusok is never set, so this
        /// always returns false, and errors are only logged.
        /// </summary>
        public bool ValidateTest()
        {
            bool statusok = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount, testObj.TestId);
            }

            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId+" -> ValidateTest()" + ex);

            }
            return statusok;
        }
        /// <summary>
        /// Expected status for the first wait: one CommandResponse element, with texts shown when
        /// tester-initiated communication with the base station is or is not seen.
        /// </summary>
        public StatusMessage AddStatusMsgs_A() // A Phase Configuration 
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.CommandResponse, false, 1, MsgDecodedEnum.TesterInitiate_Command);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(statusMessageElement);


            return new StatusMessage(statusMessages, 1);
        }
    }
}
