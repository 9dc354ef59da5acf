/*
 * Runs a foreign-object heating test on a Qi base station and grades it by the highest
 * foreign-object temperature seen across one or more runs. ExecuteTestcase prompts for the probe
 * and spacer setup, then calls RunFOD, which loops over RunFODtestCase. Each run streams
 * measurements, drives the tester's load and stores that run's peak temperature in itempvalues
 * under the run number held in icount. When the transmitter cuts power early at a load above 50
 * mA, the operator lets the object cool and the run repeats with a lower load limit. ValidateTest
 * then renames the last run's signal capture.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LordeLix;
using QiDataResultsModel;
using TelroTraTPR;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Test_25a1 : QiDataModelTPR.TestExecutionFiles.TCExecutionAbstract
    {
        /// <summary>
        /// Run counter: incremented at the start of every RunFODtestCase call. It keys itempvalues
        /// and suffixes the signal-capture name, and it keeps counting across reruns.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Zeroed in ExecuteTestcase and handed to both waitforvalidMsgsFOD calls.
        /// </summary>
        int iFWmsgCount = 0;

        /// <summary>
        /// Peak FOD temperature per run, keyed by run number. RunFOD takes the maximum over all
        /// runs, so a hotter earlier run still decides the verdict after a rerun.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        #region Overrides
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {           
            bool Iretval = false;
            iFWmsgCount = 0;
            // The probe prompt is shown even when the test case is not selected; only the steps
            // below depend on m_IsSelected.
            DialogResult res1 = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            if (testCase.TestResultObject.m_IsSelected )
            {
                DialogResult res2 = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and RFO#1 and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (res2 == System.Windows.Forms.DialogResult.OK)
                {
                    // The skip flag is cleared before RunFOD because RunFODtestCase returns false
                    // straight away while it is set.
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // Arguments are a 1000 mA starting load limit and a 60 °C limit; the verdict
                    // is stored in the result object, not in the return value.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    // The validation helper is built from the messages left after the last run,
                    // whatever verdict RunFOD reached.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), AppFrameWork.ComplianceSubtestEnum.NONE, AppFrameWork.CoilType.TestCoil));
                }
            }
            return Iretval;
        }

        /// <summary>
        /// Repeats runs until one gives a verdict. The checks after a successful run are ordered:
        /// force stop, then over-temperature stop, then ping retries, then no QI messages, then the
        /// early-cut-off case, then a normal full-length run. The first that matches sets the
        /// result.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool IretValue = false;


            try
            {
                // Only the continue in the cut-off branch loops back; every other path returns or
                // breaks.
                while (true)
                {
                    double TestDuration = 0.0D, detachCurrent = 0;
                    // A false return means the run did not start (force stop, skip, or temperature
                    // streaming unavailable), and it is reported as a thermomux problem below.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.SKIPPED);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The shared flag is cleared here so the next test does not see it.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            // The measurement is stamped with the start time of the first QI
                            // message, or null when there is none.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Max_temp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString() ?? null, FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Celsius, Measurement_Unit_Prefix.Base));
                            return false;
                        }
                        else if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry)
                        {
                            QiDataResultsModel.CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.NA);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        else if (ObjComm.GetupdatedQImsgs().Count == 0)
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.Torn_off;
                            return false;
                        }
                        else if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult dlgRes = DialogResult.None;

                            // Cool-down is only needed when power was cut at a real load.
                            // detachCurrent is -1 when the last load entry was in Close mode, so
                            // that case skips the prompt and goes straight to grading.
                            if (detachCurrent > 50)
                                dlgRes = CoolDownFOD(detachCurrent);
                            else
                                dlgRes = System.Windows.Forms.DialogResult.OK;

                            if (dlgRes == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // itempvalues cannot be empty here, because every successful
                                    // RunFODtestCase call adds an entry before returning true.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // FirstOrDefault reports the earliest run holding the peak
                                        // value when two runs tie.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Max_temp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString() ?? null, dmaxtemp, Measurement_Unit.Celsius, Measurement_Unit_Prefix.Base));

                                    return IretValue;
                                }
                                else
                                {
                                    // Example: a cut-off at 800 mA gives a next limit of 750 mA. A
                                    // cut-off at 90 mA gives 40, which is raised to the 50 mA
                                    // floor; that floor also matches the minimum load set in
                                    // RunFODtestCase.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;

                                    continue; //rerun the testcase with max eload value with cut-off current
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test as skipped without
                                // grading.
                                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return IretValue;//abort run

                            }
                        }
                        else
                        {
                            double dmaxtemp = itempvalues.Values.Max();
                            // This full-run branch compares against a fixed 60 °C; the text still
                            // prints maxtemp, which equals 60 for the call in ExecuteTestcase.
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Max_temp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString() ?? null, dmaxtemp, Measurement_Unit.Celsius, Measurement_Unit_Prefix.Base));
                            return IretValue;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.Torn_off);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop and is only logged; the method then returns false.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.MEDIUM, this.testCase.TestId + " -> ValidateTest()" + ex);
            }
            return IretValue;
        }

        /// <summary>
        /// Performs one measured run with the load capped at dmaxcurrent_mA. It returns true only
        /// when temperature streaming is active, and then also outputs how long power lasted and
        /// the load current at which power was removed.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool Iretval = false;             
            TestDuration = 0.0;
            detachCurrent = 0;

            icount++;
         
            // These early returns happen before Start_Service, so no Stop_Service or capture is
            // produced for that run number.
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase) return false;
            if (QiDataResultsModel.CommonHelper.IsSkip_testCase) return false; //skip the testcase
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MEDIUM, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            // Electrical channels plus both thermomux temperatures, matching the ambient probe on
            // channel 1 and the FOD on channel 2 from the setup prompt.
            List<AppFrameWork.MeasurementChannels> Channels = new List<AppFrameWork.MeasurementChannels> { AppFrameWork.MeasurementChannels.Rectified_Voltage, AppFrameWork.MeasurementChannels.Iin, AppFrameWork.MeasurementChannels.Vout, AppFrameWork.MeasurementChannels.Iout, AppFrameWork.MeasurementChannels.FOD_Ambient_Temp, AppFrameWork.MeasurementChannels.FOD_Signal_Temp };
            // The data manager is reset so MaxTemperatureValue reflects only this run.
            AppFrameWork.FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, Channels, true, 495);
            // Both the stream and the temperature data must be enabled; otherwise no temperature
            // can be graded and the run reports false.
            if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
            {
                Iretval = true;
                // The coil is removed before the load and coil selection are configured, and it is
                // placed back with the FOD only afterwards.
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TestCoil, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);

                // Peak-temperature tracking is on from here until just before the value is read
                // below.
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.StartTestCase_V_1_3(2, CoilType.TestCoil, SectionID.Section10, false, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V1_3_3);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);





                // First wait: up to the ten-minute delay, with status text telling the operator
                // whether communication with the BSUT has been established.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);

                // Extra waiting applies only when power transfer is still in progress (last
                // message PTm) and no high-temperature stop was flagged.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == AppFrameWork.MsgType.PTm && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (x.testStatus == AppFrameWork.TestStatus.ReachedMaxTemp)) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (x.testStatus == AppFrameWork.TestStatus.InterruptedHighTemp)) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    var list1 = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Startup);
                    var list = list1.LastOrDefault()?.qIMsgs;
                    // Duration of the last startup phase, or 0 when there is none.
                    double tmp = list == null ? 0 : list.Last().dStopTime - list.First().dStartTime;
                    int dmuch = 0;
                    // Tops up the wait so the total reaches the ten-minute delay plus 10. Example:
                    // with a delay of D and a startup span of t < D, the second wait is D − t +
                    // 10.
                    if (tmp < ObjComm.QITimingParameters._10_MinutesDelay)
                        dmuch = ObjComm.QITimingParameters._10_MinutesDelay - (int)tmp;
                    ObjComm.waitforvalidMsgsFOD(10, dmuch + 10, iFWmsgCount, null, maxTemp);


                }
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxtemp = AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Recorded per run even if the run is later redone at a lower load.
                itempvalues.Add(icount, dmaxtemp);

                AppFrameWork.AssersionMsg asserMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == AppFrameWork.TestStatus.InterruptedHighTemp);
                AppFrameWork.AssersionMsg asserMsg1 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == AppFrameWork.TestStatus.StateChange);
                // High-temperature interruption case: the duration is measured from the end of the
                // state change to the interruption. The load value comes from the nearest entry of
                // type 4076 before the interruption, found by treating iMsgInd as an index into
                // FWAserMsgList.
                if (asserMsg != null && asserMsg1 != null)
                {
                    TestDuration = asserMsg.dStartTime - asserMsg1.dStopTime;
                    // The loop stops before index 0, so an entry at index 0 is never read.
                    for (int icnt = asserMsg.iMsgInd - 1; icnt > 0; icnt--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[icnt].msgType == 4076)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[icnt].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Defaults to the configured limit when no type 4076 entry is found below.
                    detachCurrent = dmaxcurrent_mA;
                    if (asserMsg1 != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - asserMsg1.dStartTime;
                        bool bcheckifEloadisZero = false;
                        for (int icnt = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; icnt > 0; icnt--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[icnt].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[icnt].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[icnt].eloadMode == EloadMode.Close)
                                    bcheckifEloadisZero = true;
                                else
                                    bcheckifEloadisZero = false;

                                break;
                            }
                        }
                        if (bcheckifEloadisZero == true)
                        {
                            // A last load entry in Close mode is reported as -1, which RunFOD
                            // grades directly without cool-down or rerun.
                            detachCurrent = -1;
                        }
                    }

                }

            }
            else
            {
                // RunFOD does not read detachCurrent when the run returns false.
                detachCurrent = dmaxcurrent_mA;
                Iretval = false;
            }
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            // The capture is stored per run as TestId_Run plus the run number; ValidateTest
            // renames the last one.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());

            return Iretval;
        }
        /// <summary>
        /// Asks the operator to wait until the FOD returns to ambient temperature. The thermomux is
        /// switched back on if temperature data is off, so the next run can read temperatures. OK
        /// leads RunFOD to rerun; Cancel skips the test.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dlgRes = System.Windows.Forms.DialogResult.Cancel;
            if (!AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            dlgRes = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return dlgRes;
        }

        public override bool ValidateTest()
        {
            bool Iretval = false;
            try
            {
                // Gives the final run's capture the plain test id, using the current icount, so it
                // must be called after RunFOD has finished its runs.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.MEDIUM, this.testCase.TestId + " -> ValidateTest()" + ex);
            }

            return Iretval;
        }

     


        /// <summary>
        /// Builds the single expected-status entry for the first FOD wait: a PTm message after the
        /// test coil is configured, with operator text for received and not-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> SMEList = new List<StatusMessageElement>();
            var v1 = new StatusMessageElement(MsgType.PTm, false, 1, MsgDecodedEnum.PTr_Configured_TestCoil_and_Wait_Signal_Coil);
            v1.strReceivedExpData = "Tester established Communication with BSUT.";
            v1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            SMEList.Add(v1);
            var v4 = new StatusMessage(SMEList, 1);
            return v4;
        }

        /// <summary>
        /// No per-packet checks are made for this test; grading happens entirely in RunFOD.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {          
            return true;          
        }
        #endregion
    }
}
