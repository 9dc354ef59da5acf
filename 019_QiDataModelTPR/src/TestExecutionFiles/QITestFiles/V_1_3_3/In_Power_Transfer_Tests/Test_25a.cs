/*
 * Runs a heating test on a foreign object placed between the receiver coil and the base station.
 * It prompts the operator, then repeats timed measurement runs that stream current, power, voltage
 * and temperatures. Each run records its peak temperature and, from the assert messages, how long
 * power lasted and the load current at which it stopped. RunFOD drives the loop: when power is
 * removed early at more than 50 mA, it asks for a cool-down and retries with a limit 50 mA lower.
 * Otherwise it grades the peak temperature across all runs. icount and itempvalues carry state
 * between runs, and ValidateTest later renames the last run's capture.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static LordeLix.QIHelper;
using static ElteNor.QIHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Test_25a : TCExecutionAbstract
    {
        /// <summary>
        /// Counts calls to RunFODtestCase and is never reset. It is the key for itempvalues and the
        /// "_Run" suffix of each capture name. It is incremented before the stop and skip checks,
        /// so an aborted call still uses up a number.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to zero in ExecuteTestcase and passed unchanged to both message waits in
        /// RunFODtestCase.
        /// </summary>
        int iFWmsgCount = 0;

        /// <summary>
        /// Maps a run number to the highest temperature read during that run. Grading takes the
        /// maximum over every run so far, not only the last one.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        /// <summary>
        /// Nothing to check before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
            return;
        }

        /// <summary>
        /// Validation prerequisites always pass.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The setup prompt always appears, but the runs start only when the test case is selected
        /// and the operator confirms the placement prompt with OK. The return value stays false on
        /// every path; the outcome is written into TestResultObject by RunFOD.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            iFWmsgCount = 0;
            DialogResult dr = DialogResult.None;
            dr = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                        AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

            if (testCase.TestResultObject.m_IsSelected)
            {
                dr = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place RFO#1 in between TPR#5 and Base Station and click Ok.",
                         AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                if (dr == DialogResult.OK)
                {
                    // Clearing the skip flag matters because RunFODtestCase returns at once while
                    // it is set, which RunFOD would report as missing thermomux data.
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA load ceiling and a 60 °C limit. The boolean result is
                    // discarded.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    qIvalidationhelpers
                        .Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.SRC));
                }
            }
            return result;
        }

        /// <summary>
        /// Each loop pass is one run. The loop ends by returning after a result is recorded, or by
        /// breaking when RunFODtestCase reports failure. Exceptions are only logged, and the method
        /// then returns false.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {

            bool TestComplete = false;
            try
            {

                while (true)

                {
                    double TestDuration = 0;
                    double detachCurrent = 0;
                    // A false return also covers a stop or skip flag set before the run began, so
                    // those cases get the thermomux-data message below.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {

                        // This branch is reached only when a stop request arrives during a run
                        // that had already started.
                        if (QiDataResultsModel.CommonHelper.ForceStoptestCase == true)
                        {
                            qITestResult.UpdateTestResult(TestResult.SKIPPED);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            return false;
                        }
                        else
                        {

                            // The over-temperature flag is cleared before reporting so it does not
                            // carry into later runs. The peak is read from the data manager rather
                            // than from itempvalues.
                            if (ModuleHelperTPR.fodReachedMaxTemp == true)
                            {
                                ModuleHelperTPR.fodReachedMaxTemp = false;
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Case_temp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Deg_Cel, Measurement_Unit_Prefix.None));
                                return false;
                            }
                            else if (CommonHelper.DigitalPingMaxRetry == true)
                            {
                                CommonHelper.DigitalPingMaxRetry = false;
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                                return false;
                            }
                            else if (detachCurrent == -1)
                            {
                                qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                                return false;
                            }
                            else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                            {
                                qITestResult.TestDesc = "";
                                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                                qITestResult.TestResult = TestResult.INCONCLUSIVE;
                                return false;
                            }
                            else
                            {
                                // A positive duration under 550 means power was removed early. For
                                // example, with duration 300 and detach current 700, the operator
                                // cools the object and the next run uses 650 mA.
                                if (TestDuration > 0 && TestDuration < 550)
                                {
                                    DialogResult dr = DialogResult.None;
                                    // At 50 mA or below no cool-down is needed, since the run is
                                    // graded instead of retried.
                                    if (detachCurrent > 50)
                                        dr = CoolDownFOD(detachCurrent);
                                    else
                                        dr = DialogResult.OK;

                                    if (dr == DialogResult.OK)
                                    {
                                        if (detachCurrent <= 50)
                                        {
                                            // Max() needs at least one entry, and a true return
                                            // from RunFODtestCase means the current run has
                                            // already been added.
                                            var dmaxtemp = itempvalues.Values.Max();

                                            if (dmaxtemp >= maxtemp)
                                            {
                                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                                // FirstOrDefault reports the earliest run with the
                                                // peak value. For {1: 45.2, 2: 47.9, 3: 47.9}, it
                                                // reports run 2.
                                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                            }
                                            else
                                            {
                                                qITestResult.UpdateTestResult(TestResult.PASS);
                                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                            }
                                       
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Case_temp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.Deg_Cel, Measurement_Unit_Prefix.None));
                                            return TestComplete;
                                        }

                                        else
                                        {
                                            // Lowers the ceiling by 50 mA with a floor of 50. For
                                            // example, a detach current of 80 gives 30, which is
                                            // raised to 50.
                                            dmaxcurrent_mA = (int)(detachCurrent - 50);
                                            if (dmaxcurrent_mA <= 50)
                                                dmaxcurrent_mA = 50;
                                        }
                                    }
                                    else
                                    {
                                        // Cancel on the cool-down prompt skips the test.
                                        qITestResult.UpdateTestResult(TestResult.SKIPPED);
                                        qITestResult.UpdateTestDesc("Test aborted !", -1);
                                        return TestComplete;
                                    }
                                }
                                else
                                {
                                    // Duration of zero or at least 550 means the full time ran.
                                    // The check uses a fixed 60, which matches the maxtemp passed
                                    // from ExecuteTestcase.
                                    var dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp >= 60)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);

                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);

                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Case_temp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.Deg_Cel, Measurement_Unit_Prefix.None));
                                    return TestComplete;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The break leads to a false return.
                        qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return TestComplete;
        }

        /// <summary>
        /// Performs one run: it configures the tester, streams data while the operator places the
        /// coil, and waits roughly ten minutes of messages. It then stores the run's peak
        /// temperature and derives TestDuration and detachCurrent from the assert messages. It
        /// returns true only when temperature streaming is active, and always stops the capture
        /// service before returning.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool result = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented first so every call, even an aborted one, gets a distinct run number and
            // capture name.
            icount++;
            if (CommonHelper.ForceStoptestCase == true)
                return false;
            else if (CommonHelper.IsSkip_testCase == true)
                return false;

            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            // Six channels, including both temperature probes, are captured for this run.
            List<MeasurementChannels> MeasList =
                    new List<MeasurementChannels>
                        {
                        MeasurementChannels.Current,
                        MeasurementChannels.Power,
                        MeasurementChannels.Time,
                        MeasurementChannels.Voltage,
                        MeasurementChannels.CasingTemperatureOne,
                        MeasurementChannels.FOD_Temperature
                        };

            // The reset ensures MaxTemperatureValue afterwards reflects only this run.
            AppFrameWork.FWAppObj.FWHost.RTDataManager.ResetDataManager();


            ObjComm.Start_Service(testCase.TestId, MeasList, true, 495);

            // Both temperature flags must be set. Otherwise no run is made, and detachCurrent
            // stays at the ceiling.
            if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == true && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
            {
                result = true;

                // To Remove the FOD from Base Station
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                // To configure  Tester API
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Sets the load range from 50 mA up to the current ceiling, so retries with a
                // lower ceiling narrow this range.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.SRC, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);


                // To set value in EnableMaxTemperature
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                // Marks the FOD test as active; the flag is not cleared again in this method.
                IsFODTestEnabled = true;

                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                // To Place the FOD back on Base Station and click on OK.
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);

                // Start Test Case Maintenance
                ObjComm.StartTestCase_V_1_3(2, CoilType.SRC, SectionID.FOD_TEST, false, false, SpecVer: QISpecVersion.V1_3_3);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // To wait for Atleast 10 min msgs
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(),maxTemp, false);



                //To Get Atleast 10 min of T2
                //Step3 and Step 4 are added because in case Digital Ping is 1.1 second 
                //then we need to repeat the Confijguration time once again
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Charge_Status &&
                    (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.MsgFailure) == null) //Check if SRP Timeour fails happened 
                    && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestFailed) == null)) //Check to ensure T2 isn't sent
                {
                    // This step tops up the wait so the last identification and configuration
                    // phase plus the extra wait totals at least the ten-minute delay. It runs only
                    // when the last message is a charge status, no failure asserts were logged,
                    // and the temperature limit was not hit.
                    if (!ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        // Only the messages of the last identification and configuration phase are
                        // used.
                        var _Selectedmsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs())
                            .FindAll(x => x.PhaseType == Phase_Type.Identification_And_Configuration_Phase).LastOrDefault()?.qIMsgs;
                        // If no such phase exists, the duration is zero and the full ten-minute
                        // delay is waited again.
                        var _TestDuration = _Selectedmsgs == null ? 0 : _Selectedmsgs.Last().dStopTime - _Selectedmsgs.First().dStartTime;
                        int _FinalDeleayTime = 0;
                        // For example, a 120-unit phase gives a delay of the ten-minute value
                        // minus 120. That delay gets 10 more added in the next call.
                        if (_TestDuration < ObjComm.QITimingParameters._10_MinutesDelay)
                            _FinalDeleayTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)_TestDuration;

                        ObjComm.waitforvalidMsgsFOD(10, _FinalDeleayTime + 10 /*extra 10 Sec*/, iFWmsgCount, null,maxTemp, false);

                    }
                }


                //Reset Test cases flags
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                // Peak tracking is turned off before the value is read, so the stored value covers
                // only this run's wait.
                var dmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // icount only grows, so each run adds a new key.
                itempvalues.Add(icount, dmaxtemp);


                // A TestFailed assert marks where power was removed, and a Test_Started assert
                // marks where the run began.
                var asserMsgT3 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestFailed);
                var asserMsgT1 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Started);


                // With both asserts present, the duration runs from the end of the start assert to
                // the failure assert. The detach current is the load value of the nearest earlier
                // 0x0fec message, and stays 0 if none is found among indexes down to 1.
                if (asserMsgT3 != null && asserMsgT1 != null)
                {
                    TestDuration = asserMsgT3.dStartTime - asserMsgT1.dStopTime;
                    for (int k = asserMsgT3.iMsgInd - 1; k > 0; k--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[k].msgType == 0x0fec)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[k].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a failure assert, the detach current defaults to the ceiling, so an
                    // early stop still triggers a cool-down and a lower retry.
                    detachCurrent = dmaxcurrent_mA;

                    if (asserMsgT1 != null)
                    {
                        // Duration is measured from the start assert to the stop time of the last
                        // Qi message.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - asserMsgT1.dStartTime;
                        bool detachmodefound = false;
                        // Searches backward for the newest 0x0fec message. Its load value becomes
                        // the detach current, and ERROR mode marks the run as incomplete.
                        for (int k = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; k > 0; k--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[k].msgType == 0x0fec)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[k].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[k].eloadMode == EloadMode.ERROR)
                                    detachmodefound = true;
                                else
                                    detachmodefound = false;

                                break;
                            }
                        }

                        //To Retrun as incomplete when Test was stopped by Error Message
                        //E.g Failure in SRP Timeout
                        if (detachmodefound == true)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Reports the ceiling as the detach current and returns false, which RunFOD treats
                // as missing thermomux data.
                detachCurrent = dmaxcurrent_mA;
                result = false;
            }


            // The saving flag is cleared before the service stops.
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            // Each run's capture is saved under its own "_RunN" name.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());

            return result;
        }


        /// <summary>
        /// The thermomux is switched on if temperature data is off, so the operator can watch the
        /// object cool. The method returns OK to retry or Cancel to skip, and the default before
        /// the prompt is Cancel.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult tempOk = DialogResult.Cancel;

            // To configure Tester API to get temprature Values.
            if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            // The message shows the load current at which power was removed, with up to three
            // decimals.
            tempOk = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " + "\n" +
                    "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,

                    AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return tempOk;
        }

        /// <summary>
        /// Renames the capture of the last run, using the current icount, to the plain test ID.
        /// Errors are logged, and the method always returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool TestComplete = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return TestComplete;
        }

        /// <summary>
        /// Builds a status expectation holding one charge-status element with messages for received
        /// and not received. It is used only by the first ten-minute wait, so the operator is told
        /// whether communication with the base station was established.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            StatusMessageElement stmsg = new StatusMessageElement(MsgType.Charge_Status, false, 1, MsgDecodedEnum.N, null);
            stmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            stmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lst.Add(stmsg);

            return new StatusMessage(lst, 1);

        }

        /// <summary>
        /// No sub-test checks are made, so every sub-test passes.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
