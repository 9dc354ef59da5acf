/*
 * Runs a FOD heating test on a base station. The operator places an aluminium ring and a receiver
 * coil, the tester draws power until the transmitter cuts it or a time window ends, and the
 * highest thermomux temperature is checked against a limit. ExecuteTestcase prompts for the setup
 * and calls RunFOD, which repeats RunFODtestCase runs. When a run ends early with a detach current
 * above 50 mA, CoolDownFOD has the operator let the ring cool, and the next run uses a maximum
 * load 50 mA lower. Each run's peak temperature is stored under the run counter, and the largest
 * stored value decides the verdict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelroTraTPR;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using TelroTra;
using System.Threading;


namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_1_Test_25c_First_Part : iTestCase
    {
        #region Public 
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Private
        /// <summary>
        /// Shared tester communication object; every hardware call, service start or stop and
        /// message list below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Run counter, increased once per RunFODtestCase call and never reset. It gives each run a
        /// unique capture name (TestId + icount) and a unique key in itempvalues.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Reset to 0 by the constructor and ExecuteTestcase, and passed unchanged into every
        /// waitforvalidMsgsFOD call.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature of each run, keyed by icount. It is never cleared, so the maximum taken
        /// in RunFOD covers every run this instance has made, including runs from earlier
        /// ExecuteTestcase calls.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        #endregion

        #region  contructor
        public TD_5_4_3_1_Test_25c_First_Part()
        {
            iFWmsgCount = 0;
            // Fetches the comm configuration once, so all test methods on this instance share the
            // same tester link.
            m_ObjComm = (QI_TesterCommCfg.GetTesterCommCfgObject(false));
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// executionf FOD test
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool RetStatus = false;
            iFWmsgCount = 0;
            // Temperature streaming must be on before any run, because RunFODtestCase only runs
            // the test when both TemperatureStreamEnable and TemperatureDataEnabled are true.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Unselected test cases skip every run, but still turn streaming off and may reset the
            // load below.
            if (testCase.TestResultObject.m_IsSelected)
            {
                if (CommonHelper.ForceStoptestCase)
                    return false;
                result = FWAppObj.FWHost.ShowMessage("Please place FOD Aluminium ring (FOD#2) on Base Station then click Ok.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Information);

                if (result == DialogResult.OK)
                {
                    // Cleared here because RunFODtestCase returns false at once while
                    // IsSkip_testCase is set, which RunFOD would report as a thermomux failure.
                    CommonHelper.IsSkip_testCase = false;
                    // The first run starts with a 1000 mA maximum load and a 60 °C limit.
                    RunFOD(1000, testCase.TestResultObject, 60);
                }
            }
            // Streaming is turned off on every path, whether or not a run took place.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            // When the Max_Temperature property is set, the FOD load is put back into CC mode
            // after the test.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Max_Temperature))
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.CC_Mode);

            return RetStatus;
        }

        /// <summary>
        /// proccessing fod testcases
        /// </summary>
        /// <param name="dmaxcurrent_mA"></param>
        /// <param name="qITestResult"></param>
        /// <param name="maxtemp"></param>
        /// <returns></returns>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool retval = false;
            try
            {
                // Each pass is one heating run. The loop only repeats when the run ended early (0
                // < TestDuration < 550) and the operator confirmed cool-down after a detach
                // current above 50 mA. Every other outcome returns or breaks.
                while (true)
                {
                    double TestDuration = 0.0d, detachCurrent = 0.0d;


                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {

                        // These abort checks are reached only after a run returned true. A force
                        // stop, an over-temperature stop or too many digital ping retries each end
                        // the test, and the two latched flags are cleared for the next test.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                            return false;
                        }

                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        // An early end means the transmitter cut power before the full window, so
                        // the run is either judged or repeated at a lower load.
                        if ((TestDuration > 0 && TestDuration < 550))
                        {
                            DialogResult delayresult = DialogResult.None;
                            // A detach current of 50 mA or less, including the -1 set for a
                            // CC-mode end, skips the cool-down prompt and goes straight to the
                            // verdict.
                            if (detachCurrent > 50)
                                delayresult = CoolDownFOD(detachCurrent);
                            else
                                delayresult = DialogResult.OK;
                            if (delayresult == System.Windows.Forms.DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // itempvalues is never empty here, because RunFODtestCase adds
                                    // an entry before it can return true. FirstOrDefault reports
                                    // the first run key holding that peak.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");

                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.degreeC, "None"));

                                    return retval;
                                }
                                else
                                {
                                    // Steps the next run's load down by 50 mA with a floor of 50.
                                    // For example, a detach at 420 mA gives 370 mA, and a detach
                                    // at 80 mA gives 30, which is raised to 50.
                                    dmaxcurrent_mA = (int)detachCurrent - 50;
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test as FAIL.
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return retval;
                            }
                        }
                        else
                        {
                            // Reached when no early end was measured (TestDuration is 0 or at
                            // least 550). This branch compares with the literal 60, while the text
                            // quotes maxtemp. With the caller's value of 60, both limits agree.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");

                            }
                            else
                            {
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.degreeC, "None"));
                            return retval;
                        }
                    }
                    else
                    {
                        // A false return means the run did not go ahead: a force stop, a skip, or
                        // no temperature data. All three are recorded as Aborted with the
                        // thermomux message.
                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }

                }
            }
            catch (Exception Ex)
            {
                // Exceptions from any run are logged and the method returns, leaving whatever
                // result was last written.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SystemError, testCase.TestId + " -> ValidateTest()" + Ex);
            }
            return retval;
        }

        /// <summary>
        /// executinf fod trsting
        /// </summary>
        /// <param name="dmaxcurrent_mA"></param>
        /// <param name="TestDuration"></param>
        /// <param name="detachCurrent"></param>
        /// <param name="maxTemp"></param>
        /// <returns></returns>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool RetStatus = false;
            // The out values start at 0, so callers see 0 duration and 0 current when the run
            // stops at the force-stop or skip checks.
            TestDuration = 0.0d;
            detachCurrent = 0.0d;
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SystemError, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");

            // Channels to capture for this run, temperature included, so the thermomux peak can be
            // tracked.
            List<MeasurementChannels> msobj = new List<MeasurementChannels>() { MeasurementChannels.inputVoltage,
                                                                                MeasurementChannels.outputVoltage,
                                                                                MeasurementChannels.inputCurrent,
                                                                                MeasurementChannels.outputCurrent,
                                                                                MeasurementChannels.time,
                                                                                MeasurementChannels.Temperature};
            // The data manager is reset before each run so the stored peak temperature and
            // captured data start fresh. The service name includes icount, and Stop_Service at the
            // end uses the same name.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), msobj, true, 495);
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                RetStatus = true;
                // The coil must be off the station while the tester is cleared and configured, and
                // it is placed back only after StartTestCase.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                Thread.Sleep(30);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.fullsize15, true, true); //SEL_MGR_COIL
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);//SET_RP
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
                // The maximum load comes from RunFOD and falls between runs. The minimum load
                // stays at 50 mA, the same floor RunFOD applies.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1.0);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);

                // Switches on the FOD handling and sets a 600 ms test duration before the test
                // case starts.
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase((int)TestCase_Type.D_5_4_3_1___Test_25c_First_Part, 1, CoilType.fullsize15, false, false, false);

                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, false);
                // Peak temperature tracking covers only the heating window and is turned off again
                // once the waits finish.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Waits for the expected message from AddStatusMsgs_A for up to the ten-minute
                // delay. The temperature limit is passed along as well.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // A second wait is needed only when the exchange stopped on a PTx_PROT_ERROR_RX
                // message with no HighLoadJump or Fulleloadrange assertion and no over-temperature
                // stop.
                if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.PTx_PROT_ERROR_RX && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.HighLoadJump) == null)
                    && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fulleloadrange) == null) && !ModuleHelperTPR.fodReachedMaxTemp)
                {

                    // Groups the updated messages into phases and takes the messages of the last
                    // power-transfer phase. If there is no such phase, this is null and fodtime
                    // becomes 0.
                    List<QIMsg> qIMsgs = (ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault()?.qIMsgs);
                    double fodtime = qIMsgs == null ? 0 : (qIMsgs.Last().dStopTime) - (qIMsgs.First().dStartTime);

                    int remtimeforNTC = 0;
                    // Tops the wait up to the ten-minute window. If _10_MinutesDelay were 600 and
                    // fodtime 450, remtimeforNTC would be 150 and the wait 160. A fodtime of 600
                    // or more leaves 0, so the wait is 10.
                    if (fodtime < ObjComm.QITimingParameters._10_MinutesDelay)
                        remtimeforNTC = ObjComm.QITimingParameters._10_MinutesDelay - (int)fodtime;
                    ObjComm.waitforvalidMsgsFOD(10, remtimeforNTC + 10, iFWmsgCount, null, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Records this run's peak under its counter. Because icount is unique per call,
                // Add never meets a duplicate key.
                itempvalues.Add(icount, maxtemp);
                AssersionMsg assersionMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fulleloadrange);
                AssersionMsg Phase_Anly_Start = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Phase_Anly_Start);

                // With both assertions present, the duration runs from the end of Phase_Anly_Start
                // to the start of Fulleloadrange.
                if (assersionMsg != null && Phase_Anly_Start != null)
                {
                    TestDuration = assersionMsg.dStartTime - Phase_Anly_Start.dStopTime;

                    // Scans backwards from just before the Fulleloadrange message for the nearest
                    // message of type 0xFEC and takes its e-load value as the detach current.
                    // Index 0 is never checked, and if nothing matches the detach current stays 0.
                    for (int i = assersionMsg.iMsgInd - 1; i > 0; i--)
                    {
                        if (((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType) == 0xFEC)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }

                    }
                }
                else
                {
                    // Without a Fulleloadrange assertion, the detach current defaults to the
                    // configured maximum. It is replaced only if a 0xFEC message is found below.
                    detachCurrent = dmaxcurrent_mA;
                    if (Phase_Anly_Start != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = (ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime) - (Phase_Anly_Start.dStartTime);
                        bool flag = false;
                        // Takes the most recent 0xFEC message in the whole list, again stopping
                        // before index 0, and notes whether its load was in CC mode.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType) == 0xFEC)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.CC_Mode)
                                    flag = true;
                                else
                                    flag = false;
                                break;
                            }

                        }
                        //if currnet is 50 and power is transfering,its gone to foldback,lets give some delay in cold
                        if (flag)
                        {
                            // -1 makes RunFOD treat the run as ending at or below 50 mA, so it
                            // gives a verdict instead of lowering the load again.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }

                    }
                }

            }

            else
            {
                // Without temperature data the test is not run, and the method returns false,
                // which RunFOD reports as Aborted.
                detachCurrent = dmaxcurrent_mA;
                RetStatus = false;
            }

            CommonHelper.IsTestcasesavin = false;
            // Stops the capture started under the same TestId + icount name.
            ObjComm.Stop_Service(testCase.TestId + icount.ToString());
            return RetStatus;

        }

        /// <summary>
        /// cooling the FOD after executing the test cases
        /// </summary>
        /// <returns></returns>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult retStatus = DialogResult.Cancel;
            // Turns on the thermomux if temperature data is off, so the operator can watch the
            // ring cool before confirming.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);//testers.Tester_Coils_Thermomux
            // OK lets RunFOD start another run at a lower load, and Cancel makes it mark the test
            // FAIL.
            retStatus = ObjComm.ShowMessageFODTestCases($"Power Transmitter removed Power Signal at {cutOffCurrent.ToString("#0.###")} mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return retStatus;
        }

        /// <summary>
        /// renaming the last signal capture of fod test cases
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool RetStatus = false;
            try
            {
                // Renames the capture of the latest run from TestId + icount to plain TestId.
                // Errors are only logged.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SystemError, testCase.TestId + " -> ValidateTest()" + Ex);

            }
            return RetStatus;
        }

        /// <summary>
        /// building the expected status messages for fod test cases
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> Msg_List = new List<StatusMessageElement>();

            // The only expected message is PTx_PROT_ERROR_RX decoded as TxClearvoltageEnabled. The
            // two texts are shown depending on whether it arrived.
            StatusMessageElement fre_intial = new StatusMessageElement(MsgType.PTx_PROT_ERROR_RX, false, 1, MsgDecodedEnum.TxClearvoltageEnabled);
            fre_intial.strReceivedExpData = "Tester established Communication with BSUT.";
            fre_intial.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            Msg_List.Add(fre_intial);


            return new StatusMessage(Msg_List, 1);
        }
        #endregion

    }
}
