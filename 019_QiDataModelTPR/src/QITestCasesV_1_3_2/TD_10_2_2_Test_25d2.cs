/*
 * Runs a foreign-object heating test on a TPR5 coil. ExecuteTestcase has the operator set up the
 * thermomux probes and spacer, then RunFOD repeats runs through RunFODtestCase until a result can
 * be rated. Each run starts a capture service, configures the coil and load, and waits on the base
 * station's digital ping. It then stores that run's peak temperature in itempvalues under the run
 * counter icount. RunFOD reads each run's duration and the load current at which power was
 * removed: a short run cut off above 50 leads to a cool-down prompt and a retry 50 lower, and the
 * final verdict compares the highest stored peak with the limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using System.Windows.Forms;
using Newtonsoft.Json;
using TelroTraTPR;
using Newtonsoft.Json.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_2_Test_25d2 : iTestCase
    {
        /// <summary>
        /// Tester communication object, fetched in the constructor; every run starts, waits on and
        /// stops its capture service through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set through testCase before ExecuteTestcase or RunFODtestCase is called, since
        /// both dereference it.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one entry per confirmed run of ExecuteTestcase, holding the updated messages of
        /// that test.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Run counter, increased on every RunFODtestCase call, including calls that return early;
        /// it keys itempvalues and names each capture TestId_Run&lt;n&gt;.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 and passed into waitforvalidMsgsFOD; nothing in this class changes it
        /// otherwise.
        /// </summary>
        int iFWmsgCount = 0;

        /// <summary>
        /// Peak temperature per run number. It is never cleared, so the rating covers every run
        /// made by this instance, and keys stay unique because icount only grows.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_10_2_2_Test_25d2()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// The probe prompt is shown whether or not the test is selected; only a selected test gets
        /// the spacer prompt and the run. IsSkip_testCase is cleared first because RunFODtestCase
        /// returns false at once while it is set.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRetValue = false;
            iFWmsgCount = 0;
            DialogResult dr = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            if (testCase.TestResultObject.m_IsSelected)
            {

                dr = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#5 coil and RFO#3 and click Ok.",
               AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // The first run uses a maximum load of 1000 mA and a temperature limit of 80
                    // °C.
                    RunFOD(1000, testCase.TestResultObject, 80);
                    // Stores the messages of the finished runs, tagged with the TPR subtest and
                    // the FWTPR5 coil.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TPR, AppFrameWork.CoilType.FWTPR5));
                }
            }



            return blnRetValue;

        }
        public bool RunFOD(int dmaxcurrent_mA, QiDataResultsModel.QITestResult qITestResult, int maxtemp)
        {
            bool blnRetValue = false;
            bool TestComplete = false;
            double TestDuration, detachCurrent = 0;
            try
            {



                // Each pass is one run; only the retry branch that lowers dmaxcurrent_mA keeps the
                // loop going, and every other outcome returns or breaks.
                while (!TestComplete)
                {
                    TestDuration = detachCurrent = 0;
                    // A false return, whether from a missing temperature stream or from the stop
                    // and skip flags checked at its start, is reported by the else branch at the
                    // end of the loop.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // The flags are checked in this order and the first one set decides the
                        // result.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.STOP);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return blnRetValue;

                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The shared flag is reset before returning, so it is not still set
                            // when the next test checks it.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return blnRetValue;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return blnRetValue;
                        }
                        else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.Undefined;
                            return blnRetValue;
                        }








                        // A duration between 0 and 550, both excluded, leads to the cut-off
                        // handling; a duration of 0, as when no start message was found, or of 550
                        // and above goes straight to rating.
                        if ((TestDuration > 0) && (TestDuration < 550))
                        {
                            DialogResult dr = DialogResult.None;
                            // A detach current of 50 or less, including the -1 that marks a fixed
                            // load, needs no cool-down prompt.
                            if (detachCurrent > 50)
                                dr = CoolDownFOD(detachCurrent);
                            else
                                dr = System.Windows.Forms.DialogResult.OK;
                            if (dr == System.Windows.Forms.DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // The rating uses the highest peak from any run so far. A
                                    // value equal to the limit is PASS, not FAIL. If
                                    // several runs share the same peak, FirstOrDefault reports the
                                    // earliest run.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                    else
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() +
                                        ", Spec Limit is [ <" + maxtemp.ToString()
                                        + " °C]");
                                    return blnRetValue;
                                }
                                else
                                {
                                    //repeat the test with lower initial current.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    // Example: power removed at 600 gives 550 for the next run;
                                    // removed at 80 gives 30, which is raised to the floor of 50.
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Reached when the operator cancels the cool-down prompt.
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.STOP);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return blnRetValue;
                            }
                        }
                        else
                        {
                            // Same rating as in the short-run branch, reached here when the
                            // duration is 0 or at least 550.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                            else
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);

                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() +
                                ", Spec Limit is [ <" + maxtemp.ToString()
                                + " °C]");
                            return blnRetValue;
                        }
                    }
                    else
                    {
                        // RunFODtestCase returned false, so no rating is possible and the loop
                        // ends.
                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.Undefined);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                } //while
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method falls through to its final return.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.INFO, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return blnRetValue;
        }
        /// <summary>
        /// Performs one run and reports, through the out values, how long the coil was powered and
        /// the load current at which power was removed. It returns true only when temperature
        /// streaming and temperature data are both enabled. That is also the only path that adds to
        /// itempvalues, so the Max calls in RunFOD always have at least one value.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool returnval = false;
            TestDuration = 0;
            detachCurrent = 0;
            icount++;
            // Returning here also skips the Stop_Service call at the end, since no service was
            // started.
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.INFO, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            // Four measurement channels plus input current and input voltage are captured for the
            // run.
            List<MeasurementChannels> lstMsrmntchannels = new List<MeasurementChannels>
                     { MeasurementChannels.CH1, MeasurementChannels.CH2, MeasurementChannels.CH3, MeasurementChannels.CH4,MeasurementChannels.Iin,MeasurementChannels.Vin};

            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, lstMsrmntchannels, true, 495);
            // Both the temperature stream and the temperature data must be enabled, or the run is
            // not performed.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                returnval = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                          System.Windows.Forms.MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FWTPR5, true);
                // The maximum load is the current RunFOD chose for this run, which is lowered on
                // retries.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad();
                // Peak tracking is switched on here and off again after the waits, bracketing the
                // span whose MaxTemperatureValue is stored.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 10 * 60;
                ObjComm.StartTestCase_V_1_3(2, CoilType.FWTPR5, AppFrameWork.SectionID.B1_2_NoSecID, false, false);
                // The operator places the coil and the FOD only after the test case has started.
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                           System.Windows.Forms.MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait uses the StartDPT expectation built by AddStatusMsgs_A.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);
                // The wait is extended only while the last QI message is still StartDPT, no FOD or
                // max-temperature failure was reported and the temperature limit was not reached.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 &&
                    ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.StartDPT &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail_FOD_Detected) == null &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail_Max_Temp_FOD) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    var updatedphases = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs());
                    var dpmphase = (updatedphases.FindAll(x => x.PhaseType == Phase_Type.DigitalPingPhase).LastOrDefault())?.qIMsgs;
                    // With no digital-ping phase the elapsed time counts as 0.
                    var tdur = dpmphase == null ? 0 : dpmphase.Last().dStopTime - dpmphase.First().dStartTime;
                    int itd = 0;
                    // Example: with a delay of D and a last digital-ping phase lasting t below D,
                    // the second wait is D - t + 10; a phase of D or longer leaves a wait of 10.
                    if (tdur < ObjComm.QITimingParameters._10_MinutesDelay)
                        itd = ObjComm.QITimingParameters._10_MinutesDelay - (int)tdur;
                    ObjComm.waitforvalidMsgsFOD(10, itd + 10, iFWmsgCount, null, maxTemp, false);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double maxTempReached = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // The peak of this run is stored under the run number.
                itempvalues.Add(icount, maxTempReached);


                // A max-temperature failure together with a test-started message means the
                // transmitter removed power during the run.
                var endmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail_Max_Temp_FOD);
                var startmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Started);
                if (endmsg != null && startmsg != null)
                {

                    // The duration runs from the end of the start message to the start of the
                    // failure message.
                    TestDuration = endmsg.dStartTime - startmsg.dStopTime;
                    // Walks back from the message before the failure; the nearest Cloaded message
                    // gives the load at cut-off, and if none is found detachCurrent stays 0.
                    for (int i = endmsg.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.Cloaded)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }

                    }
                }
                else
                {
                    // Without a failure message the detach current defaults to the configured
                    // maximum.
                    detachCurrent = dmaxcurrent_mA;
                    if (startmsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - startmsg.dStartTime;
                        bool ibadLoad = false;
                        // Walks back from the newest message to the most recent Cloaded message,
                        // whose load value becomes the detach current.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.Cloaded)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;

                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.FIXED)
                                    ibadLoad = true;
                                else
                                    ibadLoad = false;
                                break;
                            }
                        }
                        // A FIXED load marks the run with -1, which RunFOD treats as a current of
                        // 50 or less and rates at once.
                        if (ibadLoad)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }

            }
            else
            {
                // With no temperature data the run is not performed, and the configured maximum is
                // reported as the detach current.
                detachCurrent = dmaxcurrent_mA;
                returnval = false;
            }

            CommonHelper.IsTestcasesavin = false;
            // Every run that got past the early checks reaches here, so each started service is
            // stopped and its capture named TestId_Run<n>.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());


            return returnval;
        }
        /// <summary>
        /// Turns the thermomux on if temperature data is off, then returns the operator's OK or
        /// Cancel; RunFOD retries on OK and ends the test as STOP on anything else.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult retVal = System.Windows.Forms.DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            retVal = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n"
             + "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, AppFrameWork.FWAppObj.FWHost.AppDisplayName,
             System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);

            return retVal;
        }
        /// <summary>
        /// Renames the last run's capture, which Stop_Service named TestId_Run&lt;icount&gt;, to
        /// plain TestId; errors are logged and the return value stays false.
        /// </summary>
        public bool ValidateTest()
        {

            bool blnRetValue = false;

            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.INFO, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return blnRetValue;
        }

        /// <summary>
        /// Builds the status expectation passed to the first FOD wait: one element for the StartDPT
        /// message, with the texts for when communication with the BSUT is established and when it
        /// is not yet.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()


        {
            List<StatusMessageElement> lstStatusElements = new List<StatusMessageElement>();
            StatusMessageElement statusElement = new StatusMessageElement
                (MsgType.StartDPT, false, 1, MsgDecodedEnum.BSTAT_RecievedBC, null);
            statusElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusElements.Add(statusElement);
            return ((new StatusMessage(lstStatusElements, 1)));
        }

    }
}
