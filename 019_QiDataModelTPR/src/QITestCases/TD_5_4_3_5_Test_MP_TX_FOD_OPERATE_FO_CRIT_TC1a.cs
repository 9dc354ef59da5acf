/*
 * Runs a foreign-object heating test on the TPR_MP3 coil for EPP devices, with the operator
 * positioning the object by hand between prompts. ExecuteTestcase shows the setup prompts and
 * calls Run_5_4_3_5_CRIT. That method starts a temperature-capture service, configures the tester,
 * waits while tracking the maximum temperature, and grades it against a 60 °C limit. The
 * received-power offset sent to the tester depends on the shared PotentialPowerValue. Failed waits
 * make Run_5_4_3_5_CRIT call itself, bounded by RetryCount, and ValidateTest renames the last
 * attempt's capture, so it must run after ExecuteTestcase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FO_CRIT_TC1a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Passed to waitforvalidMsgsFOD_detach as the message count; nothing in this class changes
        /// it.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Counts attempts. Combined with TestId it names each attempt's capture service, and
        /// ValidateTest uses its current value to find the latest one.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Counts failed waits across all attempts of this instance; it only increases here, so
        /// every run shares the ten-retry limit.
        /// </summary>
        int RetryCount = 0;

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
        public TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FO_CRIT_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool qRet = false;
            // Devices without the EPP profile are marked NA and see no prompts.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                int value1 = 0;

                // The reply to this wiring prompt is not inspected.
                WebUIMessageReply err = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                if (this.testCase.TestResultObject.m_IsSelected == true)
                {
                    // Resets the shared skip flag before the hardware sequence starts.
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;

                    CoilType CoilType1 = CoilType.TPR_MP3;
                    this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                    FWAppObj.FWHost.ShowMessage("place the TPR#MP3 coil with FO#4pos = Offsetmax to know the critical positon at whcih BSUT enters Power transfer phase then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                    this.ObjComm.HwCoilAction(this.testCase.TestCaseEnum);
                    FWAppObj.FWHost.ShowMessage("Move FO#4 towards center at rate of 1mm/5sec unitl Power Transfer stops or FOpos = Offsetmin", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                    // The 60 passed here is the °C limit that the maximum temperature must stay
                    // below.
                    Run_5_4_3_5_CRIT(this.testCase.TestResultObject, CoilType1, 60);
                }
            }
            else
            {
                this.testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                this.testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.", -1);
            }
            return qRet;
        }

        public bool ValidateTest()
        {
            bool qRet = false;

            try
            {
                // Renames the capture from the latest attempt (TestId combined with the current
                // icount) to TestId; failures are only logged.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount, this.testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, this.testCase.TestId + " -> ValidateTest()" + ex);
            }
            return qRet;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsSampleMsg = new List<StatusMessageElement>();
            StatusMessageElement stsMsg = new StatusMessageElement(MsgType.SourceMsg, false, 1, MsgDecodedEnum.Minidata, null);
            stsMsg.strReceivedExpData = "Tester established Communication with BSUT.";
            stsMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stsSampleMsg.Add(stsMsg);
            StatusMessage stsMessage = new StatusMessage(stsSampleMsg, 1);
            return stsMessage;
        }

        /// <summary>
        /// Returns true when the run is force-stopped for temperature or the thermomux data is
        /// missing, and false otherwise. The verdict goes to qITestResult, and every return path
        /// stops the service started here.
        /// </summary>
        public bool Run_5_4_3_5_CRIT(QITestResult qITestResult, CoilType coiltype, int MaxTemp)
        {
            bool qRet = false;
            icount++;
            // Holds this call's single reading, so maxValue.Max() equals this attempt's maximum.
            List<double> maxValue = new List<double>();

            List<MeasurementChannels> temperatureChannels = new List<MeasurementChannels>() { MeasurementChannels.Channel1,
                            MeasurementChannels.Channel2, MeasurementChannels.Channel3, MeasurementChannels.Channel4,
                            MeasurementChannels.Channel12_MaxOf8_Temp, MeasurementChannels.Channel13_MaxOf16_Temp};

            // A separate service name per attempt keeps each capture apart until ValidateTest
            // renames the last one.
            this.ObjComm.Start_Service(this.testCase.TestId + icount, temperatureChannels, true, 495);
            // Both the temperature stream and the temperature data must be enabled; otherwise the
            // run ends with an informative setup message.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);

                // Tracking is enabled before the wait and disabled right after MaxTemperatureValue
                // is read, so the maximum covers only this wait.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                LordeLix.QIHelper.IsFODTestEnabled = false;
                LordeLix.QIHelper.isFODWithNoLoadRamp = true;
                this.ObjComm.StartTestCase(31, 5, coiltype, true, false, false);
                // The offset set depends on PotentialPowerValue: a value above 10 (say 15) sends
                // three 705 entries, while exactly 10 or less sends three 470 entries. The offset
                // lists are sent before the guaranteed-power negotiation below.
                if (CommonHelper.PotentialPowerValue > 10)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 705, 705, 705 }, new List<double>() { 0, 0, 0 });
                else
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 470, 470, 470 }, new List<double>() { 0, 0, 0 });
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);

                // A true result means the wait failed and leads to the retry branch.
                bool b_err = this.ObjComm.waitforvalidMsgsFOD_detach(10, this.ObjComm.QITimingParameters._10_MinutesDelay, this.iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);

                double maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                maxValue.Add(maxtemp);
                QiDataResultsModel.CommonHelper.IsTestcasesavin = false;

                // The static flag is cleared here; left set, the next call of this method would
                // take this branch at once.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ObjComm.Stop_Service(this.testCase.TestId + icount, null, false);
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    qITestResult.UpdateTestResult(TestResult.RedInformative);
                    qITestResult.UpdateTestDesc(String.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", maxValue.Max()), -1);
                    return true;
                }
                if (b_err == true)
                {
                    RetryCount++;
                    ObjComm.Stop_Service(this.testCase.TestId + icount, null, false);
                    // The first ten failures recurse and the eleventh ends with the max-retries
                    // note, so at most eleven attempts run. After the inner call returns, this
                    // level returns false regardless.
                    if (RetryCount <= 10)
                    {
                        FWAppObj.FWHost.ShowMessage("place the coil with FO#4pos = Offsetmax ,then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                        FWAppObj.FWHost.ShowMessage("Set offsetmin + 1mm to current position and Move FOD towards center at rate of 1mm/5sec unitl Power Transfer stops or FOpos = Offsetmin", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                        Run_5_4_3_5_CRIT(qITestResult, coiltype, MaxTemp);
                    }
                    else
                    {
                        qITestResult.UpdateTestDesc("Tester reached maximum retries.", -1);
                        qITestResult.UpdateTestResult(TestResult.GreenInformative);
                        return qRet;
                    }
                }
                else
                {
                    // Only a reading strictly below the limit passes, and a pass is recorded as
                    // NA. For example, 59.9 °C gives NA and 60.0 °C gives RedInformative.
                    if (maxtemp < MaxTemp)
                    {
                        qITestResult.UpdateTestResult(TestResult.NA);
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.RedInformative);
                    }

                    //datalog
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Max Temperature", "", maxtemp.ToString(), Measurement_Unit.C, "None"));
                    qITestResult.UpdateTestDesc("FO's Max temperature is :" + maxtemp.ToString("##.###") + " °C, Spec Limit is [ <" + MaxTemp + " °C]", -1);

                    ObjComm.Stop_Service(this.testCase.TestId + icount, null, false);
                }
            }
            else
            {
                // Missing thermomux data ends the run without retrying and returns true.
                qRet = true;
                ObjComm.Stop_Service(this.testCase.TestId + icount, null, false);
                qITestResult.UpdateTestResult(TestResult.GreenInformative);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                return qRet;
            }
            return qRet;
        }
    }
}
