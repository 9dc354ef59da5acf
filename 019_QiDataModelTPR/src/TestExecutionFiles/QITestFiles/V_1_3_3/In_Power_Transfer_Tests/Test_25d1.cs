/*
 * Runs a foreign-object heating check: the operator is prompted to set up the probes, spacer and
 * coil, then repeated runs stream temperature and tester messages until a verdict is reached.
 * ExecuteTestcase calls RunFOD, which loops over RunFODtestCase. Each run stores its peak
 * temperature in itempvalues under the run counter icount. When power is cut before the 550
 * duration mark at a current above 50, the operator cools the object through CoolDownFOD and the
 * next run uses a lower maximum load. Static flags in CommonHelper and ModuleHelperTPR are read,
 * and some are reset, along the way; ValidateTest relies on icount still holding the last run
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Test_25d1 : TCExecutionAbstract
    {
        #region Private fields
        /// <summary>
        /// Run counter, incremented on every RunFODtestCase call, including calls that return
        /// early. It keys itempvalues and suffixes the capture name "_Run&lt;n&gt;", and it is
        /// never reset, so keys stay unique across calls.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 in ExecuteTestcase and passed unchanged to every waitforvalidMsgsFOD call.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature of each run, keyed by run number. RunFOD judges the highest peak over
        /// all runs, so a hot early run decides the verdict even if later runs stay cooler.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        #endregion
        /// <summary>
        /// Always returns false, because flag is never set; the verdict is written into
        /// TestResultObject by RunFOD. The runs happen only when the test case is selected and the
        /// spacer prompt returns OK.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool flag = false;
            this.iFWmsgCount = 0;
            // This prompt's result is overwritten by the spacer prompt and never checked.
            DialogResult ret = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                ret = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and RFO#3 and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (ret == DialogResult.OK)
                {
                    // Cleared before RunFOD because RunFODtestCase returns false at once while
                    // this flag is set.
                    CommonHelper.IsSkip_testCase = false;
                    RunFOD(1000, this.testCase.TestResultObject, 80);        ////Max Current is 1000mA ,MAX Temperature:80degree
                    // The validation helper is added whatever verdict RunFOD recorded.
                    qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.GetupdatedmsgsforPre_Inpow(),ComplianceSubtestEnum.Test25p,CoilType.Strong));
                }
            }

            return flag;
        }

        /// <summary>
        /// Returns false on every path. The branch order matters: a failed run is checked first,
        /// then force-stop, the max-temperature flag, ping retries, missing messages, an early
        /// power cut, and finally the normal verdict. Only an early power cut that the operator
        /// accepts repeats the loop.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool flag = false;
            try
            {
                while (true)
                {
                    double TestDuration = 0.0;
                    double detachCurrent = 0.0;

                    // False comes back when temperature streaming was not enabled, or when the
                    // force-stop or skip flag was already set on entry, so those cases are all
                    // recorded here as a tester hardware failure.
                    if (!this.RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        qITestResult.UpdateTestResult(TestResult.TesterHwFailure);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }
                    else if (CommonHelper.ForceStoptestCase)
                    {
                        qITestResult.UpdateTestResult(TestResult.SKIPPED);
                        qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                        return flag;
                    }
                    else if (ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        // The static flag is cleared here so the next run or test does not start
                        // in the max-temperature state.
                        ModuleHelperTPR.fodReachedMaxTemp = false;
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.Max_FO_Temperature, this.ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, AppFrameWork.Measurement_Unit.Celsius, Measurement_Unit_Prefix.None));
                        return flag;
                    }
                    else if (CommonHelper.DigitalPingMaxRetry)
                    {
                        // Reset here as well, so the retry state does not carry into another test.
                        CommonHelper.DigitalPingMaxRetry = false;
                        qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                        return flag;
                    }
                    else if (this.ObjComm.GetupdatedQImsgs().Count <= 0)
                    {
                        // TestDesc is emptied first, and the result is assigned directly rather
                        // than through UpdateTestResult.
                        qITestResult.TestDesc = "";
                        qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                        qITestResult.TestResult = TestResult.CommunicationFailure;
                        return flag;
                    }
                    else if (TestDuration > 0.0 && TestDuration < 550.0)
                    {
                        DialogResult dg = DialogResult.None;
                        // Cooling is asked for only when power was cut above 50. A detach current
                        // of 0 (no load value found) or -1 (load reduction) skips the prompt and
                        // ends with a verdict.
                        if (detachCurrent > 50)
                            dg = CoolDownFOD(detachCurrent);
                        else
                            dg = DialogResult.OK;
                        if (dg == DialogResult.OK)
                        {
                            if (detachCurrent <= 50)
                            {
                                // Reaching here means at least one run returned true and added an
                                // entry, so Max has values.
                                double dmaxtemp = itempvalues.Values.Max();
                                // A peak equal to the limit still counts as within the limit, even
                                // though the text reports the limit as strictly below maxtemp.
                                if (dmaxtemp <= maxtemp)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                }
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.Max_FO_Temperature, this.ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, AppFrameWork.Measurement_Unit.Celsius, Measurement_Unit_Prefix.None));
                                return flag;
                            }
                            else
                            {
                                // Example: a cut at 730.6 is truncated to 730, so the next run's
                                // maximum load is 680. A cut at 90 gives 40, which is raised to
                                // 50, the minimum load that every run configures.
                                dmaxcurrent_mA = (int)detachCurrent - 50;
                                if (dmaxcurrent_mA <= 50)
                                    dmaxcurrent_mA = 50;
                            }
                        }
                        else
                        {
                            // Cancel in the cooling prompt ends the test as skipped, with no
                            // measurement recorded.
                            qITestResult.UpdateTestResult(TestResult.SKIPPED);
                            qITestResult.UpdateTestDesc("Test aborted !", -1);
                            return flag;
                        }
                    }
                    else
                    {
                        // Normal end: the run lasted at least 550 or produced no start-timeout
                        // message. The reported run is the first key whose peak equals the
                        // maximum.
                        double dmaxtemp = itempvalues.Values.Max();
                        if (dmaxtemp <= maxtemp)
                        {
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.Max_FO_Temperature, this.ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, AppFrameWork.Measurement_Unit.Celsius, Measurement_Unit_Prefix.None));
                        return flag;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from any run are logged under the label "ValidateTest()", and the
                // method then returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " -> ValidateTest()" + e?.ToString());
            }
            return flag;
        }
        /// <summary>
        /// Performs one run and returns true only when temperature streaming and temperature data
        /// are both enabled after the service starts. TestDuration is the time from power-transfer
        /// start to the max-temperature cut, or to the last message. detachCurrent is the load in
        /// effect at that point.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            var blnStatus = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so a skipped call still uses up a run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> lstMesChan1 = new List<AppFrameWork.MeasurementChannels>() { MeasurementChannels.CH1, MeasurementChannels.CH2, MeasurementChannels.CH3, MeasurementChannels.CH4, MeasurementChannels.BaseCurrent, MeasurementChannels.BaseVoltage };
            // Reset before starting the service so that MaxTemperatureValue covers only this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, lstMesChan1, true, 495);
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                blnStatus = true;
                this.ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                // Previous state is cleared before the coil and load limits are set. The load then
                // ranges between 50 and dmaxcurrent_mA, and peak tracking is enabled only after
                // that.
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Strong);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1.0);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                QIHelper.IsFODTestEnabled = true;
                // Static settings written on every run and shared with the helper classes.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

                this.ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                this.ObjComm.StartTestCase_V_1_3(2, CoilType.Strong, SectionID.Section13);
                this.ObjComm.HwCoilAction(this.testCase.TestCaseEnum);
                // The first wait uses the SystemStart status message from AddStatusMsgs_A, so the
                // operator is prompted until communication is established.
                this.ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, this.AddStatusMsgs_A(), maxTemp);
                // Runs only when the last message is SystemStart and no error or max-temperature
                // status has occurred. It waits for the rest of the 10-minute delay, less the time
                // already spent in the last Pin_Delay phase, plus 10.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.SystemStart && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Error) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FODSensorMaxTempExceeded) == null && ModuleHelperTPR.fodReachedMaxTemp == false)
                {
                    List<QIMsg> qds = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.PhaseType_Pin_Delay).LastOrDefault()?.qIMsgs;
                    // Without a Pin_Delay phase the duration is 0, so the wait becomes the full
                    // delay plus 10.
                    double duration = qds == null ? 0 : qds.Last().dStopTime - qds.First().dStartTime;
                    int iWaittime = 0;
                    if (duration < ObjComm.QITimingParameters._10_MinutesDelay)
                        iWaittime = ObjComm.QITimingParameters._10_MinutesDelay - (int)(duration);
                    ObjComm.waitforvalidMsgsFOD(10, (iWaittime + 10), iFWmsgCount, null, maxTemp);
                }

                // Tracking is turned off before the peak is read, so the stored value covers this
                // run only.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, dmaxtemp);
                var foddetachmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FODSensorMaxTempExceeded);
                var epp_dtectmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.PowerTransferStartTimeOut);
                // Both messages present: the duration runs from the end of the start-timeout
                // message to the start of the max-temperature message. The scan goes backwards
                // from just before the cut, down to index 1, for the last load value. If none is
                // found, detachCurrent stays 0.
                if (foddetachmsg != null && epp_dtectmsg != null)
                {
                    TestDuration = foddetachmsg.dStartTime - epp_dtectmsg.dStopTime;
                    for (int i = foddetachmsg.iMsgInd - 1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == (int)MsgType.C3MsgID_EloadValueInd)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a max-temperature cut, detachCurrent defaults to the configured
                    // maximum. If the start-timeout message exists, the duration runs to the last
                    // message and the latest load value replaces the default.
                    detachCurrent = dmaxcurrent_mA;
                    if (epp_dtectmsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - epp_dtectmsg.dStartTime;
                        bool isRemovednegEloadreq = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == (int)MsgType.C3MsgID_EloadValueInd)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Load_Reduction)
                                    isRemovednegEloadreq = true;
                                else
                                    isRemovednegEloadreq = false;
                                break;
                            }
                        }
                        if (isRemovednegEloadreq)
                        {
                            // A latest load value in Load_Reduction mode gives -1, which RunFOD
                            // treats as at most 50 and so finishes with a verdict.
                            detachCurrent = -1.0;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Streaming is off, so the run reports failure and RunFOD records a tester
                // hardware failure.
                detachCurrent = dmaxcurrent_mA;
                blnStatus = false;
            }
            CommonHelper.IsTestcasesavin = false;
            // The capture is stopped under the run-specific name on every path that got past the
            // early returns.
            this.ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            return blnStatus;

        }

        /// <summary>
        /// The thermomux is reconfigured first when temperature data is off. The return value is
        /// the operator's choice: OK to run again with a lower load, or Cancel to skip.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dg1 = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux();
            dg1 = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine + "", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return dg1;
        }

        /// <summary>
        /// Renames the last run's capture "&lt;TestId&gt;_Run&lt;icount&gt;" to the plain test id,
        /// relying on icount from the final run. It always returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool flag = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }
            return flag;
        }
        /// <summary>
        /// Builds a one-element status message that expects a SystemStart, with the texts shown
        /// when it has or has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            var msgElementList = new List<StatusMessageElement>();
            StatusMessageElement ele = new StatusMessageElement(MsgType.SystemStart, false, 1, MsgDecodedEnum.B_SYSTEM_START, null);
            ele.strReceivedExpData = "Tester established Communication with BSUT.";
            ele.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgElementList.Add(ele);
            StatusMessage keyValuePairs = new StatusMessage(msgElementList, 1);
            return keyValuePairs;
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false; this class does no pre-validation or sub-test checks.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
