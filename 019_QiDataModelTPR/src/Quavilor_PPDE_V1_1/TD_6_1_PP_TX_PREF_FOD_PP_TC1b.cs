/*
 * Runs the FOD temperature test on a transmitter with the base DUT profile, using a TPR_PP1A coil,
 * and then checks the captured power-transfer packets. ExecuteTestcase prompts the operator, calls
 * RunFOD and stores the captured messages in a validation helper. RunFOD repeats RunFODtestCase
 * until a peak temperature can be judged or the run is aborted, and it lowers the maximum load
 * each time the transmitter removes power early. Each RunFODtestCase call records a signal capture
 * named from the test id plus the run counter icount. ValidateTest later renames the last of those
 * captures and passes the first helper to ValidateTest1. The steps share state through icount, the
 * per-run peak temperatures and static flags such as CommonHelper.ForceStoptestCase and
 * ModuleHelperTPR.fodReachedMaxTemp.
 */
#region Imports

using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using System.Linq;

#endregion

namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
    /// <summary>
    /// Section 6.1  PP_TX PREF/FOD - PP_TC1b Verify FO Temperature TPR V1.0
    /// </summary>
    public class TD_6_1_PP_TX_PREF_FOD_PP_TC1b : iTestCase
    {
        #region Properties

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

        #region MemberVariables

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Run counter, incremented once per RunFODtestCase call. It is appended to the test id to
        /// name each capture, is used as the key of the peak-temperature entry, and is used by
        /// ValidateTest to find the last capture.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Message count passed to both waitforvalidMsgsFOD calls. It is set to zero only at the
        /// start of ExecuteTestcase.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature per run, keyed by icount. RunFOD clears it before every run, so when it
        /// is read it holds just the entry for the run that finished.
        /// </summary>
        private Dictionary<int, double> itempvalues=new Dictionary<int, double>();
        #endregion

        /// <summary>
        /// The helper list is created here because ValidateTest reads its Count even when no run
        /// added a helper.
        /// </summary>
        public TD_6_1_PP_TX_PREF_FOD_PP_TC1b()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Only the base profile runs the test. Any other profile is recorded as PASS with a
        /// not-applicable note, which ValidateTest leaves untouched because the result is already
        /// PASS.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isSuccess = false;
            if (QIHelper._dutProfile == DutProfile.BaseProfile)
            {
                    // RunFODtestCase proceeds only while this stream flag and
                    // TemperatureDataEnabled are both true. Otherwise the run is reported as a
                    // thermomux data failure.
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                    LordeLix.QIHelper.IsFODTestEnabled = true;
                    iFWmsgCount = 0;
                    DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName,
                   MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Unselected test cases still get the probe prompt and the teardown below, but
                    // no run.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        result = FWAppObj.FWHost.ShowMessage("Please place TPR#PP1A coil at RFO#1 max position and then click Ok.", FWAppObj.FWHost.AppDisplayName,
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        if (result == DialogResult.OK)
                        {
                            // The skip flag is cleared before the run, because RunFODtestCase
                            // returns false at once while it is set.
                            QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                            QITestResult qITestResult = new QITestResult("TD_6_1 : Verify FO Temperature", 1);
                            // The first run allows a maximum load of 1000 mA with a temperature
                            // limit of 60. RunFOD lowers the load on later runs.
                            RunFOD(1000, qITestResult, 60);
                            testObj.TestResultObject.AddTest(qITestResult, true);

                            // Getupdatedmsgs is called after RunFOD returns, so the helper holds
                            // the messages of the last run. ValidateTest uses only helper 0.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PP_TC1b, AppFrameWork.CoilType.PP_TX_5W));
                        }
                    }
                    // Temperature streaming is turned off once the runs end, whether or not the
                    // operator confirmed the coil placement.
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                    // With self learning enabled, the electronic load is put back into FixedQI
                    // mode after the test.
                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.EnableSelfLearning))
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.FixedQI);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Extended Power Profile BSUT's.");
            }
            return isSuccess;
        }

        /// <summary>
        /// Each pass of the loop is one RunFODtestCase run, and every outcome ends in a break
        /// except one. A run whose power was removed early at a detach current above 100 is retried
        /// at a lower maximum load.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult,int maxtemp)
        {
            bool isSuccess = false;
            try
            {
                while (true)
                {
                    double TestDuration = 0, detachCurrent = 0;
                    // Cleared so that the peak read below comes from this run only.
                    itempvalues.Clear();
                    // A false return means a stop or skip flag was set before the run, or
                    // temperature data was not available.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            break;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The flag is reset here so that a later run or test case does not see
                            // it left over from this one.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)",FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            break;
                        }
                        else if (TestDuration > 0 && TestDuration < 550)
                        {
                            // A duration between 0 and 550 (exclusive) means the transmitter
                            // removed the power signal before the run finished.
                            DialogResult result = DialogResult.None;
                            // The cool-down prompt appears only for detach currents of 100 or
                            // more. A current of -1, set by the fixed-load path in RunFODtestCase,
                            // or any smaller value goes straight on as if OK.
                            if(detachCurrent>=100)
                                result = CoolDownFOD(detachCurrent);
                            else
                                result = DialogResult.OK;

                            if (result == DialogResult.OK)
                            {
                                // At 100 or below there is no lower load left to try, so this
                                // run's peak decides the result. An exactly 100 detach current
                                // first shows the cool-down prompt and then ends here.
                                if (detachCurrent <= 100)
                                {
                                    // Max and the key lookup below run over the single entry added
                                    // by this run. For example, a peak of 47.21563 is written as
                                    // "47.216" under the "##.###" format, together with that run's
                                    // icount.
                                    double dmaxtemp= itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                       
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }

                                    break;
                                }
                                // The next run caps the load 100 below the point where power was
                                // removed. For example, a detach at 650 mA leads to a retry at 550
                                // mA.
                                dmaxcurrent_mA = (int)(detachCurrent - 100);

                                // A detach at 150 would give 50, so the retry is clamped to the
                                // 100 mA floor, which matches the minimum load set in
                                // RunFODtestCase.
                                if (dmaxcurrent_mA < 100) dmaxcurrent_mA = 100;
                            }
                            else
                            {
                                // Cancel on the cool-down prompt ends the test without a
                                // temperature verdict.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                break;
                            }
                        }
                        else
                        {
                            // The run reached no shutdown within the early window, or no duration
                            // could be derived from it, so its peak alone decides the result.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            break;
                        }
                    }
                    else
                    {
                        // Covers both the early return for the stop/skip flags and a temperature
                        // stream that was not enabled.
                        qITestResult.UpdateTestResult(TestResult.Aborted);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");

                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged here, and qITestResult keeps whatever state it had when
                // the exception was thrown. This includes exceptions passed up from RunFODtestCase
                // after its finally has stopped the capture.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Performs one capture, sets the load limits, has the operator place the coil, and waits
        /// for the transmitter. It returns true only when temperature data was available.
        /// TestDuration and detachCurrent tell RunFOD whether power was removed early and at what
        /// load, and both stay 0 on the early-exit paths.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool isSuccess = false;
            TestDuration = 0;
            detachCurrent = 0;
            // The counter is incremented before the flag checks, so even a run that exits early
            // uses up a counter value.
            icount++;
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                return false;
            else if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                return false;
            else
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");

                // Six channels are captured: input current, output current, rectified voltage,
                // input voltage, ambient temperature and FOD temperature.
                System.Collections.Generic.List<MeasurementChannels> lstmeasurechannels = new System.Collections.Generic.List<MeasurementChannels>() { 
                        MeasurementChannels.TPR_PP5_TX_Ivin, MeasurementChannels.TPR_PP5_TX_Iout, MeasurementChannels.TPR_PP5_TX_Vrect, MeasurementChannels.TPR_PP5_TX_Vin,
                        MeasurementChannels.TPR_PP5_TX_AmbientTemp,MeasurementChannels.TPR_PP5_TX_FodTemp};

                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                // The capture is named TestId + icount. The finally below stops it under the same
                // name, including when an exception leaves the try.
                ObjComm.Start_Service(testCase.TestId + icount, lstmeasurechannels, true, 495);
                try
                {
                if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                {

                    // Success means that temperature data was live. The outcome of the power
                    // transfer is reported through the out values instead.
                    isSuccess = true;
                    m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName,
                       MessageBoxButtons.OK, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                    System.Threading.Thread.Sleep(30);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_PP1A, true, true);
                    System.Threading.Thread.Sleep(20);
                    // The load may range from 100 mA up to the cap that RunFOD lowers between
                    // runs.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(100, 1);
                    // Peak temperature tracking is turned on only for this window. It is read back
                    // and turned off after the waits.
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                    LordeLix.QIHelper.IsFODTestEnabled = true;
                    C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                    ObjComm.startTestCaseQuavilorPpdeV110(1, CoilType.TPR_PP1A, SectionID_PPDE_1_0.FOD_Testing, false, false, false);
                    m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName,
                        MessageBoxButtons.OK, false);

                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // The first wait has the 10-minute limit and uses the control-error status
                    // element from AddStatusMsgs_A to report to the operator when communication
                    // has been established.
                    ObjComm.waitforvalidMsgsFOD(0x0A, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(),maxTemp,true);
                    var lastmsg = ObjComm.m_StrmSrv.QiMsgList.Last();

                    // Control error packets are still arriving, and there is no alarm, fault,
                    // shutdown or over-temperature stop, so the transmitter is still powering the
                    // coil and the wait is extended.
                    if (lastmsg.msgType == MsgType.ERR__Signal_Strength && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Alarm_or_Fault) == null &&
                        ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Shutdown) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        // Last() throws if there is no power-signal phase. That exception is not
                        // caught in this method; the capture is stopped below and it passes up to
                        // RunFOD's handler.
                        var lastqiphases = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x=>x.PhaseType==Phase_Type.Power_Signal).Last().qIMsgs;
                        // The length of the last power-signal phase is the stop time of its last
                        // packet minus the start time of its first packet.
                        double lastphasetime = lastqiphases.Last().dStopTime - lastqiphases.First().dStartTime;
                        int rescount = 0;
                        // The extra wait is what remains of the 10-minute limit after that phase.
                        // For example, a limit value of 600 and a phase of 420.7 give 600 - 420 =
                        // 180 after truncation, and the wait is 180 + 10 = 190.
                        if (lastphasetime < ObjComm.QITimingParameters._10_MinutesDelay)
                            rescount = ObjComm.QITimingParameters._10_MinutesDelay -(int) lastphasetime;
                        ObjComm.waitforvalidMsgsFOD(0x0A, rescount + 10, iFWmsgCount, null, maxTemp,false);
                    }
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                    // The tracked maximum across the whole run is stored under this run's counter.
                    double maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    itempvalues.Add(icount,maxtemp);
                    // strtPrg holds the Shutdown message, and stopPrg holds the Stop_Programming
                    // message.
                    var strtPrg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Shutdown);
                    var stopPrg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Stop_Programming);

                    if (strtPrg != null && stopPrg != null)
                    {
                        // The duration runs from the end of Stop_Programming to the start of
                        // Shutdown.
                        TestDuration = strtPrg.dStartTime - stopPrg.dStopTime;
                        // The detach current is the load value in the assertion message indexed
                        // just before the shutdown. Find returns null if that index is absent, and
                        // reading EloadValue then throws, which RunFOD logs.
                        detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.iMsgInd == strtPrg.iMsgInd - 1).EloadValue;
                    }
                    else
                    {
                        // Without a shutdown, the detach current defaults to the configured cap.
                        // RunFOD only checks it when the duration falls inside the early window.
                        detachCurrent = dmaxcurrent_mA;
                        if (stopPrg != null)
                        {
                            if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                                TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - stopPrg.dStartTime;
                            bool fixedload = false;
                            // The scan goes backwards, so the newest Monitor_Vin_Vout_Current
                            // message supplies the load value and mode.
                            for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                            {
                                if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == (int)MsgType.Monitor_Vin_Vout_Current)
                                {
                                    detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                    if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.FixedQI)
                                        fixedload = true;
                                    else
                                        fixedload = false;
                                    break;
                                }
                            }

                            // A FixedQI load mode sets the detach current to -1, which RunFOD
                            // treats as below 100: no cool-down prompt and an immediate verdict.
                            if (fixedload)
                            {
                                detachCurrent = -1;
                                dmaxcurrent_mA = -1;
                            }
                        }

                    }
                }
                else
                {
                    // Without live temperature data, the run returns false and RunFOD reports a
                    // thermomux data failure.
                    detachCurrent = dmaxcurrent_mA;
                    isSuccess = false;
                }
                }
                finally
                {
                    // The saving flag is cleared and the capture is stopped on every path out of
                    // the try.
                    QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
                    ObjComm.Stop_Service(testCase.TestId + icount);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Asks the operator to let the FOD cool to ambient temperature before the next, lower-load
        /// run. RunFOD treats OK as continue and any other result as an abort.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;

            // The thermomux is set up if temperature data is not enabled, so that the operator can
            // watch the FOD cool.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            // The "#0.###" format shows 650 as "650" and 0.5 as "0.5".
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " + "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + System.Environment.NewLine, FWAppObj.FWHost.AppDisplayName,
                  MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return result;



        }

        /// <summary>
        /// Intended to run after ExecuteTestcase. It converts the stored helper into packet-level
        /// sub-results, and if no helper exists, it marks any result that is not already PASS as
        /// Aborted.
        /// </summary>
        public bool ValidateTest()
        {
            bool isSuccess = false;
            try
            {
                // The last run's capture, named TestId + icount, is renamed to the plain test id,
                // because icount now holds the last run number.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount, testObj.TestId);
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the helper from the confirmed run is validated, and the returned value
                    // is kept as this method's result.
                    isSuccess = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // The result object's own current value is passed back to UpdateTestResult
                    // after the sub-tests have been added.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // No helper means the coil placement was not confirmed, so any result other
                    // than PASS becomes Aborted.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Checks the captured power-signal phase in order: regulation to 5 V, a 100 mA CC load,
        /// control errors before Request_PP_TX, control errors before PP_SET, and regulation to 10
        /// V. A missing step records that step as Aborted, and no later sub-result is added.
        /// </summary>
        public bool ValidateTest1(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            try
            {
                QITestResult VINRegRequest = new QITestResult("TD_6_1 : Regulate to 5V", 1),
                           Eload100mARequest = new QITestResult("TD_6_1 : Switch load current to 100mA", 2),
                           Reply_NAK_REQ_PP_TX = new QITestResult("TD_6_1 : Verify 10 consequent control error packets", 3),
                           ReqPP_TX = new QITestResult("TD_6_1 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4),
                           Reply_NAK_PP_SET = new QITestResult("TD_6_1 : Verify 40 consequent control error packets", 5),
                           PP_SET = new QITestResult("TD_6_1 : Verify PP_SET(0x28 0x06 0x2C)", 6),
                           VINPPSETRequest = new QITestResult("TD_6_1 : Regulate to 10V", 7);

                // The phase is looked up using the arguments 0 and 40 and the PROP message type. A
                // null result stops validation at the first sub-result.
                QIPhaseControl qIPhase_CE = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Power_Signal, 0, 40, MsgType.PROP);

                if (qIPhase_CE != null)
                {
                    // The 5 V regulation is checked across the whole phase. Only if it passes do
                    // the load and packet checks run.
                    ObjComm.objhelper.validateVR(VINRegRequest, qIPhase_CE.qIMsgs, 5, 5, true);
                    qITest.AddTest(VINRegRequest, true);

                    #region 100mA Validation

                    if (VINRegRequest.TestResult == TestResult.PASS)
                    {
                        // The search for the 100 mA load starts at the Start_Power_Transfer
                        // assertion.
                        int index = qIvalidationhelper.FWassersionMsgs.FindIndex(x => (int)x.msgType == (int)MsgType.Start_Power_Transfer);
                        AssersionMsg asr100mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 100, EloadMode.CC_Mode, index, 0);
                        // If no message shows exactly 100 mA, any CC-mode load from 98 to 102 mA
                        // from the same index is accepted.
                        if (asr100mA == null)
                            asr100mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 98, 102, EloadMode.CC_Mode, index);

                        if (asr100mA != null)
                        {
                            Eload100mARequest.UpdateTestResult(TestResult.PASS);
                            Eload100mARequest.UpdateTestDesc("Tester applied 100mA load current at " + asr100mA.dStartTime.FormatTime(Units.MILLI));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Eload100mARequest, asr100mA.GlobalPktIndex, asr100mA.dStartTime, asr100mA.dStopTime);
                            qITest.AddTest(Eload100mARequest, true);

                            // This looks up the PROP PP_TX message with value 12, which is 0x0C
                            // and matches the Request_PP_TX bytes in the sub-test title.
                            var Prop28 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.PROP, MsgDecodedEnum.PROP___PP_TX, 12);
                            if (Prop28 != null)
                            {
                                // Every control error packet that starts between the 100 mA load
                                // and Request_PP_TX is counted, and at least 10 are needed. Too
                                // few marks only this sub-test Aborted.
                                var pecords = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= asr100mA.dStartTime && x.dStartTime <= Prop28.dStartTime && x.msgType == MsgType.ERR__Signal_Strength);
                                if (pecords.Count >= 10)
                                {
                                    Reply_NAK_REQ_PP_TX.UpdateTestResult(TestResult.PASS);
                                    Reply_NAK_REQ_PP_TX.UpdateTestDesc("Tester sent 10 consequent control error packets");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Reply_NAK_REQ_PP_TX, pecords.First().GlobalPktIndex, pecords.First().dStartTime, pecords.Last().dStopTime);
                                    qITest.AddTest(Reply_NAK_REQ_PP_TX, true);
                                }
                                else
                                {
                                    Reply_NAK_REQ_PP_TX.UpdateTestResult(TestResult.Aborted);
                                    Reply_NAK_REQ_PP_TX.UpdateTestDesc("Tester failed to send 10 consequent control error packets");
                                    qITest.AddTest(Reply_NAK_REQ_PP_TX, true);
                                }

                                // Request_PP_TX is marked PASS whenever it was found, whatever the
                                // control error count above.
                                ReqPP_TX.UpdateTestResult(TestResult.PASS);
                                ReqPP_TX.UpdateTestDesc("Tester sent Request_PP_TX at " + Prop28.dStartTime.FormatTime(Units.MILLI) + "");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ReqPP_TX, Prop28.GlobalPktIndex, Prop28.dStartTime, Prop28.dStopTime);
                                qITest.AddTest(ReqPP_TX, true);

                                // Value 6 (0x06) selects the PP_SET message named in the sub-test
                                // title.
                                var Prop28062C = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.PROP, MsgDecodedEnum.PROP___PP_TX, 6);
                                if (Prop28062C != null)
                                {
                                    // The same count is taken between Request_PP_TX and PP_SET,
                                    // and this window needs at least 40 packets.
                                    var pecordss = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= Prop28.dStartTime && x.dStartTime <= Prop28062C.dStartTime && x.msgType == MsgType.ERR__Signal_Strength);
                                    if (pecordss.Count >= 40)
                                    {
                                        Reply_NAK_PP_SET.UpdateTestResult(TestResult.PASS);
                                        Reply_NAK_PP_SET.UpdateTestDesc("Tester sent 40 consecutive control error packets");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Reply_NAK_PP_SET, pecordss.First().GlobalPktIndex, pecordss.First().dStartTime, pecordss.Last().dStopTime);
                                        qITest.AddTest(Reply_NAK_PP_SET, true);
                                    }
                                    else
                                    {
                                        Reply_NAK_PP_SET.UpdateTestResult(TestResult.Aborted);
                                        Reply_NAK_PP_SET.UpdateTestDesc("Tester failed to send 40 consecutive control error packets");
                                        qITest.AddTest(Reply_NAK_PP_SET, true);
                                    }

                                    PP_SET.UpdateTestResult(TestResult.PASS);
                                    PP_SET.UpdateTestDesc("Tester sent PP_SET at " + Prop28062C.dStartTime.FormatTime(Units.MILLI) + "");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(PP_SET, Prop28062C.GlobalPktIndex, Prop28062C.dStartTime, Prop28062C.dStopTime);
                                    qITest.AddTest(PP_SET, true);
                                    // The 10 V regulation is checked only on packets from PP_SET
                                    // to the last packet of the phase.
                                    ObjComm.objhelper.validateVR(VINPPSETRequest, qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= Prop28062C.dStartTime && x.dStartTime <= qIPhase_CE.qIMsgs.Last().dStartTime), 10, 5, true);
                                    qITest.AddTest(VINPPSETRequest, true);
                                }
                                else
                                {
                                    PP_SET.UpdateTestResult(TestResult.Aborted);
                                    PP_SET.UpdateTestDesc("Tester failed to send PP_SET, verify the setup and rerun.");
                                    qITest.AddTest(PP_SET, true);
                                }
                            }
                            else
                            {
                                ReqPP_TX.UpdateTestResult(TestResult.Aborted);
                                ReqPP_TX.UpdateTestDesc("Tester failed to send Request_PP_TX, verify the setup and rerun.");
                                qITest.AddTest(ReqPP_TX, true);
                            }
                        }
                        else
                        {
                            Eload100mARequest.UpdateTestResult(TestResult.Aborted);
                            Eload100mARequest.UpdateTestDesc("Tester failed to apply 100mA load current, Verify the setup and rerun.");
                            qITest.AddTest(Eload100mARequest, true);
                        }
                    }

                    #endregion
                }
                else
                {
                    // The missing phase is recorded against the 5 V sub-test, the only sub-result
                    // added in this case.
                    VINRegRequest.UpdateTestDesc("Tester failed to send Request_PP_TX, Verify the setup and rerun.");
                    VINRegRequest.UpdateTestResult(TestResult.Aborted);
                    qITest.AddTest(VINRegRequest, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isSuccess;

        }

        /// <summary>
        /// Builds the status check for the first FOD wait: a single element expecting a control
        /// error packet, with operator texts for when it has arrived and when it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> StatusList = new List<StatusMessageElement>();
            StatusMessageElement pingmsg = new StatusMessageElement(MsgType.ERR__Signal_Strength, false, 1, MsgDecodedEnum.ERR__Signal_Strength, null);
            pingmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            pingmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusList.Add(pingmsg);
            StatusMessage statusMessage = new StatusMessage(StatusList, 1);
            return statusMessage;
        }
    }
}
