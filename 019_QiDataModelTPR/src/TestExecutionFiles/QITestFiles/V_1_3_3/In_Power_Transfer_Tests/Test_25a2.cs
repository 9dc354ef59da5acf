/*
 * Runs a foreign-object heating check during power transfer. The operator sets up a thermomux
 * probe and a spacer, then the base station powers a coil carrying a foreign object while its peak
 * temperature is tracked. ExecuteTestcase calls RunFOD, which calls RunFODtestCase repeatedly, and
 * each run stores its peak temperature in itempvalues under the run counter icount. If the
 * transmitter cuts power early above 50 mA, CoolDownFOD waits for the operator and the next run
 * uses a load limit 50 mA below that cut-off. The verdict compares the highest peak across all
 * runs with the limit, and ValidateTest uses the final icount to rename that run's capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Compression;
using AppFrameWork;
using PelvoTec;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Test_25a2 : TCExecutionAbstract
    {
        /// <summary>
        /// Counts RunFODtestCase calls for the life of this instance. It keys itempvalues and names
        /// each capture "_RunN", and ValidateTest reads it after the loop ends.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to zero in each ExecuteTestcase and passed unchanged to both message waits.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature of each executed run, keyed by run number. Nothing here clears it, so
        /// the maximum taken in RunFOD covers every run so far. Add would throw on a repeated key,
        /// but icount rises on each call, so keys stay distinct.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;

        }
        /// <summary>
        /// Returns srvRetVal, which nothing here changes from false. The verdict is reported
        /// through testCase.TestResultObject instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool srvRetVal = false;
            iFWmsgCount = 0;
            // The probe prompt appears whether or not the case is selected, and its result is
            // overwritten below.
            DialogResult res = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            if (testCase.TestResultObject.m_IsSelected)
            {
                res = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#5 coil and RFO#1 and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (res == DialogResult.OK)
                {
                    // Must be cleared first, because RunFODtestCase returns false at once while it
                    // is set, and RunFOD would then report missing thermomux data.
                    CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C limit. The returned flag is
                    // ignored.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), AppFrameWork.ComplianceSubtestEnum.EssentialChecks, CoilType.Coil10_FOD));
                }
            }
            return srvRetVal;
        }
        /// <summary>
        /// Loops over runs until a verdict or an abort is written to qITestResult. It returns
        /// QiDataReceivedstatus, which is never set here, so the result is false on every path.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool QiDataReceivedstatus = false;
            double detachCurrent, TestDuration;
            try
            {
                // Each pass is one full run. The loop repeats only after an early cut-off above 50
                // mA that the operator confirms with OK, and every other path returns or breaks.
                while (true)
                {
                    TestDuration = 0;
                    detachCurrent = 0; ;
                    // True only when temperature streaming was enabled and the run executed. That
                    // path always adds an entry to itempvalues, so the Max calls below never see
                    // an empty collection.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {

                        // Abort conditions are checked in this order: forced stop,
                        // over-temperature, digital ping retries, then no QI messages at all.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.OnGoing);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The flag is shared and is also tested inside RunFODtestCase, so it
                            // is reset before returning.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc("Tester Force stopped Testcase due to reading high temperature (" + AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue + "°C)");
                            // The timestamp comes from the first QI message. An empty list makes
                            // First throw, and the catch below logs that exception.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.EssentialCheckMaxTemp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.C, Measurement_Unit_Prefix.NoPrefix));
                            return false;
                        }
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Untested);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        if (ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                            qITestResult.TestDesc = string.Empty;
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.NotSet;
                            return false;
                        }
                        // A duration strictly between 0 and 550 counts as power removed early. A
                        // duration of 0 means neither assertion was found and goes to the else
                        // branch, as does a duration of 550 or more.
                        if ((TestDuration > 0) && (TestDuration < 550))
                        {
                            DialogResult diares = DialogResult.None;
                            // Cool-down is needed only above 50 mA, the minimum load. A -1 from
                            // the open-loop case also skips it.
                            if (detachCurrent > 50)
                                diares = CoolDownFOD(detachCurrent);
                            else
                                diares = DialogResult.OK;
                            if (diares == DialogResult.OK)
                            {

                                // At or below 50 mA the load cannot be lowered further, so the run
                                // ends with a verdict. This includes -1 from open loop and 0 when
                                // no load message was found.
                                if (detachCurrent <= 50)
                                {
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number shown is the first key whose value equals
                                        // the maximum, so ties report the earliest run.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.EssentialCheckMaxTemp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.C, Measurement_Unit_Prefix.NoPrefix));
                                    return QiDataReceivedstatus;
                                }
                                else
                                {
                                    // The next run's maximum load is set from the cut-off. For
                                    // example, a cut-off of 430.7 mA gives (int)430 - 50 = 380 mA.
                                    // A cut-off of 90 mA gives 40, which is clamped up to 50.
                                    dmaxcurrent_mA = (int)detachCurrent - 50;
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;

                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt leaves the result OnGoing with an
                                // abort note.
                                qITestResult.UpdateTestResult(TestResult.OnGoing);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return QiDataReceivedstatus;
                            }
                        }
                        else
                        {
                            double dmaxtemp = itempvalues.Values.Max();
                            // Compares against the literal 60, not maxtemp, though the message
                            // prints maxtemp. ExecuteTestcase passes 60, so the two agree for that
                            // call.
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.EssentialCheckMaxTemp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.C, Measurement_Unit_Prefix.NoPrefix));
                            return QiDataReceivedstatus;
                        }
                    }
                    else
                    {
                        // Reached when temperature data is disabled, a forced stop is set, or the
                        // skip flag is set.
                        qITestResult.UpdateTestResult(TestResult.NotSet);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from a run, such as First on an empty list, is logged, and the
                // method returns false with whatever result was last set.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Scheduler, this.testCase.TestId + " -> ValidateTest()" + ex);
            }
            return QiDataReceivedstatus;
        }
        /// <summary>
        /// Performs one powered run at the given maximum load. TestDuration and detachCurrent
        /// describe when and at what load power was removed, and RunFOD uses them to decide whether
        /// to retry.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool QiDataReceivedstatus = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so the run number advances even when nothing
            // runs.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Scheduler,
                                  "FOD test case : Start" + ": Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> Validchannels = new List<MeasurementChannels>
            {
                MeasurementChannels.Tx_Input_Voltage,
                MeasurementChannels.Tx_Input_Current,
                MeasurementChannels.Tx_OutPower,
                MeasurementChannels.Rx_OutPower,
                MeasurementChannels.TxTemp,
                MeasurementChannels.RxTemp
            };

            // Resetting before the service starts makes MaxTemperatureValue reflect only this run.
            AppFrameWork.FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, Validchannels, true, 495);

            // Both streaming and data must be enabled. Otherwise nothing runs, detachCurrent is
            // set to the configured maximum, and the method returns false.
            if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                QiDataReceivedstatus = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                // Operator order matters here: the coil is removed, the previous case cleared, the
                // coil selected and the load limits set, and only then is the coil placed with the
                // object.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil10_FOD, true, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1.0);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);
                // Peak tracking stays on only for the waits below and is switched off before the
                // peak is read.
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                // Adding FOD test flag
                LordeLix.QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                ObjComm.StartTestCase_V_1_3(2, CoilType.Coil10_FOD, SectionID.In_Power_Transfer, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // First wait lasts up to the ten-minute delay, watching for the digital-ping
                // status built by AddStatusMsgs_A. maxTemp is passed as the temperature cut-off.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);
                // An extended wait happens only while transfer still looks healthy: the last
                // message is SSD, no assertion failed or was inconclusive, and no over-temperature
                // occurred.
                if ((ObjComm.m_StrmSrv.QiMsgList.Count > 0) && (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.SSD) && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (x.testStatus == TestStatus.AssertionFailed)) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => ((x.testStatus == TestStatus.Inconclusive))) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // The duration is measured over the last EPT phase only. With no EPT phase
                    // none of the window has passed yet, so the whole window is waited.
                    var msgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => (x.PhaseType == Phase_Type.EPT)).LastOrDefault()?.qIMsgs;
                    double duration = msgs == null ? 0 : msgs.Last().dStopTime - msgs.First().dStartTime;
                    int iAdditionalDelay = 0;

                    // This tops the EPT phase up to the full delay. If the phase lasted D and the
                    // delay is T, the wait is T - D + 10. If D is at least T, only 10 is waited.
                    if (duration < ObjComm.QITimingParameters._10_MinutesDelay)
                        iAdditionalDelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)duration;
                    ObjComm.waitforvalidMsgsFOD(10, iAdditionalDelay + 10, iFWmsgCount, null, maxTemp, false);
                }
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxtemp = AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Adds exactly one entry per executed run.
                itempvalues.Add(icount, dmaxtemp);
                AssersionMsg Extml = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (x.testStatus == TestStatus.Inconclusive));
                AssersionMsg Selml = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (x.testStatus == TestStatus.SectionStarted));
                // An inconclusive assertion is treated as the point where power was removed.
                // Duration runs from the end of the section-start message to that assertion.
                if (Extml != null && Selml != null)
                {
                    TestDuration = Extml.dStartTime - Selml.dStopTime;

                    // Scans backward from the message before the assertion for the nearest type
                    // 4076 entry. Index 0 is never checked, and if nothing matches, detachCurrent
                    // stays 0.
                    for (int index = Extml.iMsgInd - 1; index > 0; index--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[index].msgType == 4076)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[index].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without an inconclusive assertion, the cut-off defaults to the configured
                    // maximum load.
                    detachCurrent = dmaxcurrent_mA;
                    if (Selml != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - Selml.dStartTime;
                        bool flag = false;
                        // Takes the load value of the latest type 4076 entry. If that entry is in
                        // open-loop mode, detachCurrent becomes -1, which RunFOD handles as a
                        // final run with no cool-down.
                        for (int index = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; index > 0; index--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[index].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[index].EloadValue;
                                if(ObjComm.m_StrmSrv.FWAserMsgList[index].eloadMode == EloadMode.OpenLoop)
                                    flag = true;
                                else
                                    flag = false;
                                break;
                            }
                        }
                        if(flag)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Without temperature data the run counts as not executed, and RunFOD reports that
                // the thermomux data is missing.
                detachCurrent = dmaxcurrent_mA;
                QiDataReceivedstatus = false;
            }
            //cleaning up
            CommonHelper.IsTestcasesavin = false;
            // Saves this run's capture as TestId_RunN, and ValidateTest later renames the last
            // one.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, IOPDeatchHandle: false);
            return QiDataReceivedstatus;
        }
        /// <summary>
        /// Switches the thermomux on if temperature data is off, then blocks on an OK/Cancel prompt
        /// that names the cut-off current. OK lets RunFOD retry at a lower load, and Cancel aborts
        /// the test.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult retres = DialogResult.Cancel;
            if (!AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);


            // The "#0.###" format prints 430.7 as "430.7" and 90 as "90".
            retres = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                                                          AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                                                          MessageBoxButtons.OKCancel,
                                                          MessageBoxIcon.Asterisk);
            return retres;
        }
        /// <summary>
        /// Renames the last run's capture to the plain test id, relying on icount still matching
        /// the final Stop_Service name. It returns validationRes, which stays false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool validationRes = false;
            try
            {

                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount, testCase.TestId);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Scheduler, this.testCase.TestId + " -> ValidateTest()" + ex);
            }
            return validationRes;
        }
        /// <summary>
        /// Builds the status expectation for the first wait: one SSD element decoded as a detected
        /// digital ping, with texts for the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> lstStatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement temp = new StatusMessageElement(MsgType.SSD, false, 1, MsgDecodedEnum.QIDigitalPingDetected);
            temp.strReceivedExpData = "Tester established Communication with BSUT.";
            temp.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessageElements.Add(temp);
            return new StatusMessage(lstStatusMessageElements, 1);

        }
        /// <summary>
        /// Accepts every sub-test without inspecting its data.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

    }
}
