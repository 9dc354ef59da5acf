/*
 * Runs a foreign-object temperature measurement against a base station under test, then checks the
 * captured message stream for the expected load and control-error sequence. ExecuteTestcase
 * prompts the operator for probe and coil setup and calls RunFOD. RunFOD repeats RunFODtestCase;
 * each call starts a named capture service, configures the tester, waits for messages, stores the
 * peak temperature under the run number and stops the service in a finally block. When power is
 * removed early, RunFOD asks the operator to let the object cool and retries at a lower maximum
 * load. ValidateTest later hands the first stored QIvalidationhelper to ValidateTest1, which adds
 * seven ordered sub-results. The fields icount, itempvalues and iFWmsgCount are shared instance
 * state, so run numbering continues for the life of the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using static AppFrameWork.FWAppObj;
using System.Threading;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest runs, because both use its
    /// TestResultObject and TestId.
    /// </summary>
    public class TD_6_1_PP_TX_PREF_FOD_PP_TC1d : iTestCase
    {
        #region Private variables
        /// <summary>
        /// Filled in the constructor and used by every step to start and stop capture, drive the
        /// tester and read the captured messages.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        #endregion
        #region Public variables

        /// <summary>
        /// Holds the details and result object that all result updates in this class write to.
        /// </summary>
        TestCaseDetails testObj = null;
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
        /// Holds one captured message set per selected execution. ValidateTest reads only index 0;
        /// when the list is empty, a result that is not PASS is marked aborted instead.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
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
        /// Incremented on every RunFODtestCase call, including calls that return early, so the
        /// first run is 1. It suffixes the capture service name and keys itempvalues.
        /// </summary>
        int icount = 0;

        #endregion

        public TD_6_1_PP_TX_PREF_FOD_PP_TC1d()
        {
            // Both members are ready before any property is set, so ExecuteTestcase can add to the
            // list straight away.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {

            bool bstatus = false;
            // Only the base profile runs the measurement. Any other profile is recorded as PASS
            // with a not-applicable description, and nothing else runs.
            if (QIHelper._dutProfile == DutProfile.BaseProfile)
            {
                // Must be on before RunFOD, because RunFODtestCase returns false unless both the
                // stream flag and TemperatureDataEnabled are set. It is switched off again after
                // the run.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                // Reset before the runs start and passed unchanged to each waitforvalidMsgsFOD
                // call.
                iFWmsgCount = 0;
                var result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

                // The measurement runs only when this test is selected. The probe prompt above is
                // shown either way.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    result = FWAppObj.FWHost.ShowMessage("Please place TPR#PP1A coil at RFO#3 max position and then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // Cleared here because RunFODtestCase returns false immediately while this
                        // flag is set.
                        CommonHelper.IsSkip_testCase = false;
                        QITestResult qITestResult;
                        qITestResult = new QITestResult("TD_6_1 : Verify FO Temperature", 1);
                        // The first run allows 1000 mA at most, with an 80 °C limit. RunFOD may
                        // lower the current between runs.
                        RunFOD(1000, qITestResult, 80);
                        testCase.TestResultObject.AddTest(qITestResult);
                        // Captures the messages after RunFOD finishes, whatever its outcome, so
                        // ValidateTest has data to check with the QI_TPR_PP1A coil type.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.QI_TPR_PP1A));
                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                // With connection sharing enabled, the FOD load is put back into CC_CV mode after
                // the runs.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Connection_Sharing_ForQIBTTester))
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.CC_CV);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Extended Power Profile BSUT's.", -1);

            }
            return bstatus;
        }
        /// <summary>
        /// Passed as the message count argument of both waits in RunFODtestCase.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Maps run number (icount) to the peak temperature of that run. RunFOD clears it each
        /// pass, so it holds at most the latest run.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// Loops until one outcome is written to qITestResult. The outcomes are: abort on a failed
        /// or force-stopped run, fail on over-temperature stop, abort on cancelled cool-down, or a
        /// pass/fail from the peak temperature. Only an early power removal above 100 mA leads to
        /// another pass with a lower maximum current.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool bstatus = false;
            try
            {
                // Every branch ends in break except the lowered-current retry, so the loop ends by
                // break or by an exception reaching the catch.
                while (true)
                {
                    double dtestcasetime = 0;
                    double dDetect_currnet = 0;


                    itempvalues.Clear();
                    // False means the run was skipped, force-stopped or had no temperature stream.
                    // All three cases are reported as missing thermomux data.
                    if (RunFODtestCase(dmaxcurrent_mA, out dtestcasetime, out dDetect_currnet, maxtemp))
                    {
                        // Force stop is checked even when the run returned true, because the stop
                        // can happen during the wait.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            break;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The flag is cleared so it does not affect a later test, and the
                            // description reports the host's maximum temperature value.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FailitemCriteria);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                            break;
                        }

                        // A positive duration below 550 counts as an early power removal. A zero
                        // duration (no trigger found) or a duration of 550 or more goes straight
                        // to the temperature verdict.
                        if (dtestcasetime > 0 && dtestcasetime < 550)
                        {
                            DialogResult resultMsg = DialogResult.None;
                            // The cool-down prompt appears only for a detach current of 100 or
                            // more. Lower currents, including the -1 used for CC_CV mode, continue
                            // as if OK was clicked.
                            if (dDetect_currnet >= 100)
                                resultMsg = CoolDownFOD(dDetect_currnet);
                            else
                                resultMsg = DialogResult.OK;

                            if (resultMsg == DialogResult.OK)
                            {
                                // Exactly 100 shows the cool-down prompt and is then judged here.
                                // Anything above 100 retries instead. For example, detach 100 →
                                // prompt → verdict; detach 250 → prompt → retry at 150.
                                if (dDetect_currnet <= 100)
                                {
                                    // Exactly one entry exists here: the map was cleared this
                                    // pass, and RunFODtestCase returns true only after adding the
                                    // run's peak.
                                    var dmaxtemp = itempvalues.Values.Max();
                                    // A peak equal to maxtemp still passes.
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number is found by looking up the key whose
                                        // value equals the peak.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FailitemCriteria);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    break;
                                }
                                else
                                {
                                    // The next run's maximum is 100 below the detach current, with
                                    // a floor of 100. For example, detach 450 gives 350, and
                                    // detach 150 gives 50, which is raised to 100.
                                    dmaxcurrent_mA = (int)(dDetect_currnet - 100);
                                    if (dmaxcurrent_mA <= 100)
                                        dmaxcurrent_mA = 100;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test as aborted.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                break;
                            }
                        }
                        else
                        {
                            // Same verdict as the short-duration branch: the single stored peak is
                            // compared with maxtemp, and equality passes.
                            var dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FailitemCriteria);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            break;
                        }
                    }
                    else
                    {
                        // Returning false leaves no peak stored, so this branch never reads
                        // itempvalues.
                        qITestResult.UpdateTestResult(TestResult.Aborted);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged. qITestResult keeps whatever it held before.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bstatus;
        }
        /// <summary>
        /// Performs one measurement run. It returns true only when the temperature stream and
        /// temperature data are both enabled. TestDuration and detachCurrent report how the run
        /// ended; both stay 0 on the early returns.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bstatus = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so skipped runs still use up a run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            else if (CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            // Three thermal channels and three voltage channels are captured for the run.
            List<MeasurementChannels> lMeasdurementChannels = new List<MeasurementChannels>();
            lMeasdurementChannels.Add(MeasurementChannels.TH_Chnnl1);
            lMeasdurementChannels.Add(MeasurementChannels.TH_Chnnl2);
            lMeasdurementChannels.Add(MeasurementChannels.TH_Chnnl3);
            lMeasdurementChannels.Add(MeasurementChannels.V5MainChannelInq);
            lMeasdurementChannels.Add(MeasurementChannels.VoltageChnl1Inq);
            lMeasdurementChannels.Add(MeasurementChannels.VoltageChnl2Inq);
            // The service name TestId plus run number is reused in the finally block to stop it,
            // and by ValidateTest to rename the last capture.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), lMeasdurementChannels, true, 495);
            try
            {
            // Without both flags, no tester action happens. detachCurrent is set to the requested
            // maximum and the method returns false.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bstatus = true;
                // The operator removes the coil before the tester is reconfigured.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,true);

                // Order of setup: clear the previous test, select the reference coil, then set the
                // maximum load to dmaxcurrent_mA and the minimum load to 100. The short sleeps
                // space these commands.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.QI_TPR_PP1_REFIV_West_FOD_reference, true, true);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1.0);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(100, 1.0);
                // Stays enabled for the whole run and is switched off before MaxTemperatureValue
                // is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                QIHelper.IsFODTestEnabled = true;
                // Set before the test case starts so the run uses this duration value.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.startTestCaseQuavilorPpdeV110(1,CoilType.QI_TPR_PP1_REFIV_West_FOD_reference, SectionID_PPDE_1_0.Section7and8,false,false,false);
                // The start command is issued before the operator places the coil and FOD, then
                // the hardware coil action follows.
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction( testCase.TestCaseEnum);
                // The first wait uses the status message from AddStatusMsgs_A and the maxTemp
                // limit, bounded by the 10-minute delay setting.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, true);
                // An extra wait follows only when the last message is a control error, no force
                // stop or abort was logged, and the temperature limit was not hit.
                if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.CoControlError && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (int)x.testStatus == (int)TestStatus.ForceStop) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (int)x.testStatus == (int)TestStatus.Abort) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // The duration is taken from the last Phase7 group, from its first start time
                    // to its last stop time.
                    var collectiondurationmsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Phase7).Last().qIMsgs;
                    var testDuration = collectiondurationmsgs.Last().dStopTime - collectiondurationmsgs.First().dStartTime;
                    int iwaittimeltl = 0;
                    // The second wait tops up to the 10-minute setting. With a setting of 600 and
                    // a duration of 450.7, the cast gives 450, so the wait is 150 + 10 = 160; a
                    // duration at or past the setting waits 10.
                    if (testDuration < (ObjComm.QITimingParameters._10_MinutesDelay))
                        iwaittimeltl = ObjComm.QITimingParameters._10_MinutesDelay - (int)testDuration ;
                    // The second wait passes no status message and false for the last argument.
                    ObjComm.waitforvalidMsgsFOD(10, iwaittimeltl + 10, iFWmsgCount, null, maxTemp, false);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Keyed by icount, which never repeats, so Add cannot hit a duplicate key.
                itempvalues.Add(icount, dtemp);

                // These two messages decide how duration and detach current are derived.
                var asr = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (int)x.testStatus == (int)TestStatus.Abort);
                var qimsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (int)x.testStatus == (int)TestStatus.Trigger);
                if (asr != null && qimsg != null)
                {
                    // With both messages found, duration runs from the trigger's stop to the
                    // abort's start. The detach current is the load of the message indexed just
                    // before the abort.
                    TestDuration = asr.dStartTime - qimsg.dStopTime;
                    detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.iMsgInd == asr.iMsgInd - 1).EloadValue;
                }
                else
                {
                    // Without an abort, the detach current defaults to the requested maximum
                    // unless a later SS_Data message overrides it.
                    detachCurrent = dmaxcurrent_mA;
                    if (qimsg != null)
                    {
                        // Duration runs from the trigger's start to the stop of the last captured
                        // Qi message.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - qimsg.dStartTime;
                        bool iscccv = false;
                        // Scans backwards so the newest SS_Data message supplies the detach
                        // current and load mode.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == (int)MsgDecodedEnum.SS_Data)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.CC_CV)
                                    iscccv = true;
                                else
                                    iscccv = false;
                                break;
                            }
                        }
                        // In CC_CV mode the detach current becomes -1. RunFOD treats that as below
                        // 100 and goes straight to the temperature verdict.
                        if (iscccv)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Ensures RunFOD's caller still sees a defined detach current when the run is not
                // performed.
                detachCurrent = dmaxcurrent_mA;
                bstatus = false;
            }
            }
            finally
            {
                // The capture service is stopped even if an exception escapes the try block.
                CommonHelper.IsTestcasesavin = false;
                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
            }
            return bstatus;
        }
        /// <summary>
        /// Asks the operator to wait until the FOD is back at ambient temperature; OK continues and
        /// Cancel ends the test. Thermomux is re-enabled first if temperature data is off. "#0.###"
        /// prints 450 as "450" and 97.25 as "97.25".
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult resultMsg = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            resultMsg = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                            FWAppObj.FWHost.AppDisplayName,
                            MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Information);
            return resultMsg;
        }

        /// <summary>
        /// Turns the captured messages into sub-results. The return value stays false; outcomes are
        /// recorded on the test result object.
        /// </summary>
        public bool ValidateTest()
        {
            bool bstatus = false;
            try
            {
                // The capture of the last run, named with the current icount, is renamed to plain
                // TestId.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
                if ( qIvalidationhelpers.Count>0 )
                {
                    bstatus = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // The aggregate result is applied again after ValidateTest1 has added its
                    // sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    
                }
                else if ((testCase.TestResultObject.TestResult != TestResult.PASS))
                {
                    // Without captured messages, a PASS (such as the not-applicable profile case)
                    // is kept and anything else becomes aborted.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return bstatus;


        }


        /// <summary>
        /// Builds seven sub-results in order. Later steps are added only when the earlier packet
        /// they are timed from was found. The control-error count checks (steps 3 and 5) report
        /// aborted but do not stop the following steps.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bstatus = false;
            try
            {
                QITestResult qITestResult1 = new QITestResult("TD_6_1 : Regulate to 5V", 1);
                QITestResult qITestResult2 = new QITestResult("TD_6_1 : Switch load current to 100mA", 2);
                QITestResult qITestResult3 = new QITestResult("TD_6_1 : Verify 10 consequent control error packets", 3);
                QITestResult qITestResult4 = new QITestResult("TD_6_1 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QITestResult qITestResult5 = new QITestResult("TD_6_1 : Verify 40 consequent control error packets", 5);
                QITestResult qITestResult6 = new QITestResult("TD_6_1 : Verify PP_SET(0x28 0x06 0x2C)", 6);
                QITestResult qITestResult7 = new QITestResult("TD_6_1 : Regulate to 10V", 7);
                // Looks for the Phase7 group with the arguments 40 and DestroystreamID3. A null
                // result aborts step 1 and ends validation.
                QIPhaseControl qIPhase_CE = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase7, CENegoCtrl.None, 40, MsgType.DestroystreamID3);
                if (qIPhase_CE != null)
                {

                    // Step 1 checks regulation with the arguments 5 and 5. Steps 2 onward run only
                    // when this passes.
                    ObjComm.objhelper.validateVR(qITestResult1, qIPhase_CE.qIMsgs, 5, 5, true);
                    qITest.AddTest(qITestResult1);
                    if (qITestResult1.TestResult == TestResult.PASS)
                    {
                        // The first SS_LoadData entry is the starting index for the 100 mA load
                        // search.
                        int index = qIvalidationhelper.FWassersionMsgs.FindIndex(x => (int)x.msgType == (int)MsgDecodedEnum.SS_LoadData);

                        // An exact 100 mA current-mode message is tried first; if none exists, the
                        // 98–102 mA window is searched.
                        var asr100mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 100, EloadMode.CurrentMode, index);
                        if (asr100mA == null)
                            asr100mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 98, 102, EloadMode.CurrentMode, index);

                        if (asr100mA != null)
                        {
                            qITestResult2.UpdateTestResult(TestResult.PASS);
                            qITestResult2.UpdateTestDesc("Tester applied 100mA load current at " + asr100mA.dStartTime.FormatTime(Units.mS), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, asr100mA.GlobalPktIndex, asr100mA.dStartTime, asr100mA.dStopTime);
                            qITest.AddTest(qITestResult2);
                            // Finds the DestroystreamID3 CipherDatakey message carrying 0x0C. Its
                            // start time closes the window for step 3.
                            var qIProp28 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.DestroystreamID3, MsgDecodedEnum.CipherDatakey, 0x0C);
                            if (qIProp28 != null)
                            {
                                // Counts control-error packets that start between the 100 mA load
                                // start and the 0x0C message's start, both ends included. Ten or
                                // more pass step 3.
                                var lqIMsgs_CCE = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= asr100mA.dStartTime && x.dStartTime <= qIProp28.dStartTime && x.msgType == MsgType.CoControlError);
                                if (lqIMsgs_CCE.Count >= 10)
                                {
                                    qITestResult3.UpdateTestResult(TestResult.PASS);
                                    qITestResult3.UpdateTestDesc("Tester sent 10 consequent control error packets", -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, lqIMsgs_CCE.First().GlobalPktIndex, lqIMsgs_CCE.First().dStartTime, lqIMsgs_CCE.Last().dStopTime);
                                    qITest.AddTest(qITestResult3);
                                }
                                else
                                {
                                    qITestResult3.UpdateTestResult(TestResult.Aborted);
                                    qITestResult3.UpdateTestDesc("Tester failed to send 10 consequent control error packets", -1);
                                    qITest.AddTest(qITestResult3);
                                }
                                // Step 4 passes whenever the 0x0C message exists, regardless of
                                // the step 3 count.
                                qITestResult4.UpdateTestResult(TestResult.PASS);
                                qITestResult4.UpdateTestDesc("Tester sent Request_PP_TX at " + qIProp28.dStartTime.FormatTime(Units.mS), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult4, qIProp28.GlobalPktIndex, qIProp28.dStartTime, qIProp28.dStopTime);
                                qITest.AddTest(qITestResult4);
                                // The message carrying 0x06 closes the window for the 40-packet
                                // count and opens the step 7 window.
                                var qIProp2806 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.DestroystreamID3, MsgDecodedEnum.CipherDatakey, 0x06);
                                if (qIProp2806 != null)
                                {
                                    // Counts control-error packets that start between the 0x0C and
                                    // 0x06 messages, both ends included. Forty or more pass step
                                    // 5.
                                    var lqIMsgs_CCE_40 = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= qIProp28.dStartTime && x.dStartTime <= qIProp2806.dStartTime && x.msgType == MsgType.CoControlError);
                                    if (lqIMsgs_CCE_40.Count >= 40)
                                    {
                                        qITestResult5.UpdateTestResult(TestResult.PASS);
                                        qITestResult5.UpdateTestDesc("Tester sent 40 consecutive control error packets", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult5, lqIMsgs_CCE_40.First().GlobalPktIndex, lqIMsgs_CCE_40.First().dStartTime, lqIMsgs_CCE_40.Last().dStopTime);
                                        qITest.AddTest(qITestResult5);
                                    }
                                    else
                                    {
                                        qITestResult5.UpdateTestResult(TestResult.Aborted);
                                        qITestResult5.UpdateTestDesc("Tester failed to send 40 consecutive control error packets", -1);
                                        qITest.AddTest(qITestResult5);
                                    }
                                    qITestResult6.UpdateTestResult(TestResult.PASS);
                                    qITestResult6.UpdateTestDesc("Tester sent PP_SET at " + qIProp2806.dStartTime.FormatTime(Units.mS), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult6, qIProp2806.GlobalPktIndex, qIProp2806.dStartTime, qIProp2806.dStopTime);
                                    qITest.AddTest(qITestResult6);
                                    // Step 7 checks regulation from the 0x06 message to the last
                                    // message of the phase, with the arguments 10 and 5.
                                    var lqImsg = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= qIProp2806.dStartTime && x.dStartTime <= qIPhase_CE.qIMsgs.Last().dStartTime);
                                    ObjComm.objhelper.validateVR(qITestResult7, lqImsg, 10, 5, true);
                                    qITest.AddTest(qITestResult7);

                                }

                                else
                                {
                                    qITestResult6.UpdateTestResult(TestResult.Aborted);
                                    qITestResult6.UpdateTestDesc("Tester failed to send PP_SET, verify the setup and rerun.", -1);
                                    qITest.AddTest(qITestResult6);
                                }

                            }
                            else
                            {
                                qITestResult4.UpdateTestResult(TestResult.Aborted);
                                qITestResult4.UpdateTestDesc("Tester failed to send Request_PP_TX, verify the setup and rerun.", -1);
                                qITest.AddTest(qITestResult4);
                            }

                        }
                        else
                        {
                            qITestResult2.UpdateTestResult(TestResult.Aborted);
                            qITestResult2.UpdateTestDesc("Tester failed to apply 100mA load current, Verify the setup and rerun.", -1);
                            qITest.AddTest(qITestResult2);
                        }
                    }
                }
                else
                {
                    // The missing phase is reported on step 1 with the Request_PP_TX description.
                    qITestResult1.UpdateTestDesc("Tester failed to send Request_PP_TX, Verify the setup and rerun.", -1);
                    qITestResult1.UpdateTestResult(TestResult.Aborted);
                    qITest.AddTest(qITestResult1);
                }


            }

            catch (Exception ex)
            {
                // Sub-results already added before an exception stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestId + " --> ValidateTest()" + ex);

            }
            return bstatus;
        }

        /// <summary>
        /// Builds the status message for the first wait: one expected CoControlError element with
        /// IdAndCfg, plus the text shown when it is and is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> lstatusmsgs = new List<StatusMessageElement>();

            StatusMessageElement statusmsg;

            statusmsg = new StatusMessageElement(MsgType.CoControlError, false, 1, MsgDecodedEnum.IdAndCfg);
            statusmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            statusmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstatusmsgs.Add(statusmsg);



            return new StatusMessage(lstatusmsgs, 1);
        }
    }
}
