/*
 * Runs a heating test on an object placed between a receiver coil and a base station.
 * ExecuteTestcase prompts the operator and, if the test is selected, calls RunFOD. RunFOD loops
 * over RunFODtestCase. Each run stores its peak temperature in itempvalues under the run number
 * icount. When the transmitter cuts power early above 50 mA, the loop lowers the maximum load and
 * runs again. The verdict compares the highest stored peak with the limit. ValidateTest uses
 * icount to find the last run's capture, so it has to run after the runs.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
#endregion

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The run counter and the peak-temperature table live as long as the instance. Nothing in
    /// ExecuteTestcase clears them, so a second execution on the same object keeps counting from
    /// the previous run numbers.
    /// </summary>
    public class TD_10_2_2_Test_25c : iTestCase
    {
        #region FWModel Integration Objects
        /// <summary>
        /// DataModel's TestId, TestName, 
        /// AttachedSignalGroupDetails, ExternalFilesAssociated & TestResult
        /// are updated as a part TestResultObject
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;
            }
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Private Local Variables are declared below & 
        /// Initialized in Constructor of Class (Refer C# Code within it)
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// One-based run number. It is incremented at the start of every RunFODtestCase call, even
        /// one that returns early. It keys itempvalues and suffixes capture names as "_RunN".
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Passed to each waitforvalidMsgsFOD call. It is set to zero here and in ExecuteTestcase
        /// and is not changed anywhere else in this class.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Maps run number to the peak temperature read at the end of that run. RunFOD reads the
        /// largest value and the first run that reached it.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        #endregion

        #region Constructor

        /// <summary>
        /// Class Implementing iTestCase needs to have a non-parameterized constructor
        /// to generate its object. This constructor shall be used to Initialise TestDate, Controls,
        /// Private Variables declared within such class.
        /// </summary>
        public TD_10_2_2_Test_25c()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region FWApp Integration Methods
        /// <summary>
        /// ExecuteTestcase(..) is used to Execute QiTestcase related C# code
        /// </summary>
        /// <returns>true/false</returns>
        public bool ExecuteTestcase()
        {
            // The outcome is written into TestResultObject; this return value stays false on every
            // path.
            bool retVal = false;
            iFWmsgCount = 0;
            DialogResult dlgResult = DialogResult.None;

                // Shown before the selection check, so unselected tests also display it. Its
                // result is overwritten by the next prompt.
                dlgResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
           MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            if (testCase.TestResultObject.m_IsSelected)
            {
                dlgResult = FWAppObj.FWHost.ShowMessage("Please place RFO#2 in between TPR#5 and Base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
                  MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (dlgResult == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C limit.
                    RunFOD(1000, testCase.TestResultObject,60);

                    // Appends the messages gathered during the runs, tagged with the EPP
                    // capabilities subtest and the FOD coil, once RunFOD has finished.
                    _qivalidation.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.EPP_CapabilitiesReceived, CoilType.FOD));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Repeats runs until one of the branches records a result. The only way to keep looping is
        /// the early-stop branch with a detach current above 50 that the operator confirms with OK.
        /// Example: a run stops early with detach at 620 mA, the operator clicks OK, and the next
        /// run uses 570 mA.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool retVal = false;
            try
            {
                while (true)
                {
                    double TestDuration, detachCurrent = 0;
                    TestDuration = 0;
                    // A false result means the run was stopped, skipped, or temperature streaming
                    // was unavailable. Each of these is reported as SKIPPED with a setup message.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // The checks run in a fixed order: force stop, overheating, digital ping
                        // retries, then no Qi messages. A run that trips more than one reports
                        // only the first.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc($"unable to run complete Test case.");
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The shared flag is cleared before reporting, so the next test does
                            // not start already marked as overheated.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");

                            return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.NotTested);
                            qITestResult.UpdateTestDesc($"Digital Ping Retries Exceeded");

                            return false;
                        }
                        else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                            // TestDesc is emptied first so the description holds only this reason.
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc($"BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.SKIPPED;
                            return false;
                        }
                        else if (TestDuration > 0 && TestDuration < 550)
                        {

                            DialogResult dResult = DialogResult.None;
                            // Only a detach above 50 asks the operator to let the object cool. At
                            // or below 50, including the -1 that RunFODtestCase sets for a
                            // reduced-mode detach, the code goes straight on to the verdict.
                            if (detachCurrent > 50)
                                dResult = CoolDownFOD(detachCurrent);
                            else
                                dResult = DialogResult.OK;

                            if (dResult == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // Not empty here, because every run that returns true has
                                    // added its entry before returning.
                                    double maxtempvalue = itempvalues.Values.Max();
                                    if (maxtempvalue <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // If two runs share the peak, FirstOrDefault reports the
                                        // earlier run number.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + maxtempvalue.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == maxtempvalue).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + maxtempvalue.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == maxtempvalue).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                                    }

                                    return retVal;
                                }
                                else
                                {
                                    // The next run's maximum load is 50 mA below this detach
                                    // current, floored at 50. Example: detach at 620 gives 570;
                                    // detach at 90 gives 40, which is raised to 50.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // The operator clicked Cancel on the cool-down prompt.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc($"Test aborted !");

                                return retVal;
                            }
                        }
                        else
                        {
                            double maxtempvalue = itempvalues.Values.Max();
                            // This branch compares with the literal 60 rather than maxtemp;
                            // ExecuteTestcase passes 60, so both limits agree for that call.
                            if (maxtempvalue <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + maxtempvalue.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == maxtempvalue).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + maxtempvalue.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == maxtempvalue).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                            }
                            return retVal;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.SKIPPED);
                        qITestResult.UpdateTestDesc($"Unable to get Thermomux Data, Verify setup and re-run again.");
                        // Leaves the loop, so the method returns false after recording SKIPPED.
                        break;


                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop without a result update and returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DLT, $"{testCase.TestId}" + $" -> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Performs one powered run. It reports how long power flowed and the load current at which
        /// the transmitter detached. It returns true only when temperature streaming was available.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool retVal = false;
            TestDuration = 0;
            detachCurrent = 0;

            // Incremented before the early returns, so a stopped or skipped call still uses up a
            // run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
            {
                return false;
            }

            if (CommonHelper.IsSkip_testCase)
            {
                return false;
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DLT, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> mChannels = new List<MeasurementChannels>
                    {
                        MeasurementChannels.Vcoil,
                        MeasurementChannels.Icoil,
                        MeasurementChannels.Vin,
                        MeasurementChannels.EloadLow,
                        MeasurementChannels.Temp1Max,
                        MeasurementChannels.Temp2Max
                    };

            // Resetting the data manager before starting the stream clears the previous run's
            // temperatures, so MaxTemperatureValue reflects only this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, mChannels, true, 495);

            // Without both temperature flags, nothing is configured or powered. detachCurrent
            // falls back to the requested maximum, and the method returns false.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                retVal = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                
                // Setup order: clear the previous case, select the FOD coil, set maximum and
                // minimum loads, enable peak tracking, set the 600 ms run duration, then start the
                // test case.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FOD, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase_V_1_3((int)SectionID.EPP, CoilType.FOD, SectionID.Perf_Data, false);

                // Placing the coil and object is what starts communication for this run.
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);


                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // First wait, bounded by the ten-minute delay, with AddStatusMsgs_A supplying the
                // status text shown to the operator.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // Entered only while power is still flowing: the last message is DataContinue,
                // there is no stop or detach, and no overheating.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.DataContinue
                           && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestRunStopReceived) == null)
                           && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.PowerDetach) == null)
                           && ModuleHelperTPR.fodReachedMaxTemp == false)
                {
                    var ch = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Calibration_and_Power_Transfer).LastOrDefault()?.qIMsgs;
                    // The time already spent in the last calibration and power transfer phase.
                    // With no such phase, diff is 0 and the full delay is waited again.
                    double diff = ch == null ? 0 : (ch.Last().dStopTime) - (ch.First().dStartTime);
                    int newMinDelay = 0;

                    // Example: a delay of 600 with diff 400 gives newMinDelay 200, so the second
                    // wait is 210.
                    if (diff < ObjComm.QITimingParameters._10_MinutesDelay)
                        newMinDelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)diff;

                 
                    //Wait till Power Stops And FOD should come to ambient Temperature
                    ObjComm.waitforvalidMsgsFOD(10, newMinDelay + 10, iFWmsgCount, null, maxTemp);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double maxtempvalue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Each call uses a new icount key, so Add never meets a duplicate key within one
                // instance.
                itempvalues.Add(icount, maxtempvalue);

                var spowerTransferMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestRunStopReceived);
                var spowerstartMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestRunStarted);
                // With both start and stop messages, the duration runs from the end of the start
                // message to the stop message. The detach current comes from the nearest earlier
                // ModeSetDetachMsg, scanning back from the stop message's index and never reaching
                // entry 0.
                if (spowerTransferMsg != null && spowerstartMsg != null)
                {
                    TestDuration = spowerTransferMsg.dStartTime - spowerstartMsg.dStopTime;

                    for (int i = spowerTransferMsg.iMsgInd - 1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == (int)MsgType.ModeSetDetachMsg)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a stop message, the detach current defaults to the requested maximum
                    // unless a detach message is found below.
                    detachCurrent = dmaxcurrent_mA;
                    if (spowerstartMsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = (ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime) - (spowerstartMsg.dStartTime);

                        bool breduceCurrent = false;
                        // Scans back from the newest message for the latest detach and notes
                        // whether the load was in reduced mode.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == (int)MsgType.ModeSetDetachMsg)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Reduced)
                                    breduceCurrent = true;
                                else
                                    breduceCurrent = false;

                                break;
                            }
                        }
                        if (breduceCurrent)
                        {
                            // -1 makes RunFOD skip the cool-down prompt and go straight to the
                            // temperature verdict. dmaxcurrent_mA is a by-value parameter, so
                            // changing it does not reach the caller.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                detachCurrent = dmaxcurrent_mA;
                retVal = false;
            }

            CommonHelper.IsTestcasesavin = false;
            // Stops the stream on every path that passed the early returns. The capture is saved
            // under TestId_RunN, which ValidateTest later renames.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            return retVal;
        }

        /// <summary>
        /// Asks the operator to wait for the object to cool after an early power stop. It turns the
        /// thermomux back on first if temperature data is off. It returns OK to continue or Cancel
        /// to abort.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult retval = DialogResult.Cancel;
            if(FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled==false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            retval = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" +
            "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + System.Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return retval;
        }
        /// <summary>
        /// ValidateTest(Data section) renames the last signal capture of this test case
        /// </summary>
        /// <returns>true/false</returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // Renames the capture named after the current icount, which is the last run, to
                // the plain test id.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DLT, $"{testCase.TestId}" + $" -> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds a single status entry that watches for a DataContinue message decoded as
        /// VinRequestMsg. Its two texts tell the operator whether communication has been
        /// established.
        /// </summary>
        public QiDataModelTPR.StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> sCustomizedMessages = new List<StatusMessageElement>();

            StatusMessageElement sSmall = new StatusMessageElement(MsgType.DataContinue,
                false, 1, MsgDecodedEnum.VinRequestMsg);
            sSmall.strReceivedExpData = "Tester established Communication with BSUT.";
            sSmall.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            sCustomizedMessages.Add(sSmall);


            return new StatusMessage(sCustomizedMessages, 1);
        }
        #endregion
    }
}
