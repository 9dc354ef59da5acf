/*
 * Runs a heating check on a foreign object placed on a base station under test. ExecuteTestcase
 * prompts the operator and derives a starting load current from the potential power. RunFOD then
 * repeats measured runs through RunFODtestCase until one can be judged, and compares the highest
 * temperature recorded across runs with the limit. Each run opens a capture named from the test id
 * and a run counter, configures coil and load, and waits for messages. It then derives the run
 * duration and the load current at which power was removed from the captured assertion messages.
 * The counter and the per-run temperature map are instance state shared by these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC2a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Maps run number (the value of icount for that run) to the maximum temperature seen
        /// during that run. It is filled only by RunFODtestCase and never cleared, so entries from
        /// earlier runs on this instance stay part of the maximum.
        /// </summary>
        Dictionary<int,double> itempvalues = new Dictionary<int,double>();
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, including calls that
        /// return early. It gives each capture a unique name and each itempvalues entry a unique
        /// key, so Add never meets a duplicate key.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Passed to every message wait in this class; the shown code never changes it from 0.
        /// </summary>
        int iFWmsgCount = 0;
        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC2a()
        {
            // The shared tester communication object is fetched once here and can later be
            // replaced through ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public TestCaseDetails testCase
        {
            set
            {
                testObj = value;
            }
            get
            {
                return testObj;

            }

        }
        public QI_TesterCommCfg ObjComm
        {
            set
            {
                m_ObjComm = value;
            }
            get
            {
                return m_ObjComm;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set
            {
                _qivalidation = value;
            }
            get
            {
                return _qivalidation;
            }
        }
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Only the Booster profile runs the check; any other profile is marked NA with an
            // explanation and no hardware is touched.
            if (LordeLix.QIHelper._dutProfile == DutProfile.Booster)
            {
                //For this testcase ampient probe need to connect to  thermomux..
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                LordeLix.QIHelper.IsFODTestEnabled = true;

                DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");

                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply objMsgReply = FWAppObj.FWHost.ShowMessage("Please place TPR#MP3 on BSUT along with centered FOD and 2mm spacer in between.",
                    "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    if (objMsgReply.ResponseButton == ResponseButton.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // The cast truncates PotentialPowerValue before the integer math, so 15
                        // gives 1250 * 15 / 15 = 1250 mA. A value of 10 gives 12500 / 15 = 833 mA,
                        // since the division also truncates.
                        int iCurrent = 1250 * (int)CommonHelper.PotentialPowerValue / 15;
                        // The limit of 60 is compared in degrees Celsius against the maximum
                        // captured temperature.
                        RunFOD(iCurrent, testCase.TestResultObject, 60, CoilType.Mp1CoilType);

                    }
                }

                //Close Thermomul Ch2 after the test case..
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                // The `as bool?` cast turns a missing or non-boolean property into null, and null
                // == true is false. In that case the load is left as it is.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TemperatureByThermomul) as bool? == true)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.OFF);
            }
            else
            {
                // The outcome is reported only through TestResultObject; the returned value stays
                // false on every path of this method.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.", -1);
            }
            return bRetVal;
        }
        public bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                //Save signals to the file
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Loops until a run can be judged. Each pass calls RunFODtestCase, and the result is
        /// written to qITestResult rather than returned. A false from RunFODtestCase, including its
        /// early returns on force stop or skip, is reported as Error.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp, CoilType coil)
        {
            bool bRetVal = false;
            double testDuration = 0, detachCurrent = 0;
            try
            {
                while (true)
                {
                    testDuration = 0;
                    detachCurrent = 0;

                    if (RunFODtestCase(dmaxcurrent_mA, coil, out testDuration, out detachCurrent, maxtemp))
                    {

                        // Checked only after a successful run; a force stop seen before the run
                        // starts makes RunFODtestCase return false, which lands in the Error
                        // branch below.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.SKIPPED);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            return false;
                        }

                        //validation
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                            return false;
                        }

                        //validation
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Error);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return false;
                        }

                        // A positive duration below 550 is treated as power being removed early. A
                        // zero duration means no timing assertions were found, and the run is
                        // judged directly in the else branch.
                        if (testDuration > 0 && testDuration < 550)
                        {
                            DialogResult result = DialogResult.None;
                            // At or below 400 mA no cool-down prompt is shown. This includes the
                            // -1 that RunFODtestCase reports when the last load message was in
                            // VisaOn mode.
                            if (detachCurrent > 400)
                                result = CoolDownFOD(detachCurrent);
                            else
                                result = DialogResult.OK;

                            if (result == DialogResult.OK)
                            {
                                if (detachCurrent <= 400)
                                {
                                    // Safe to call Max here: every run that returns true adds its
                                    // temperature to itempvalues first, so the map has at least
                                    // one entry.
                                    double dmaxtemp = itempvalues.Values.Max();

                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :"
                                        + dmaxtemp.ToString("##.###") + " °C in run"
                                        + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()
                                        + ", Spec Limit is [ <"
                                        + maxtemp.ToString() + " °C]", -1);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :"
                                        + dmaxtemp.ToString("##.###") + " °C in run"
                                        + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()
                                       + ", Spec Limit is [ <"
                                       + maxtemp.ToString() + " °C]", -1);
                                    }

                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.celcius, "None"));

                                    return bRetVal;
                                }
                                else
                                {
                                    // Retries 50 mA below the current at which power was removed,
                                    // with a floor of 400 mA. For example, a cut at 1000 gives
                                    // 950, while 430 gives 380, which is raised to 400.
                                    dmaxcurrent_mA = (int)detachCurrent - 50;
                                    if (dmaxcurrent_mA <= 400)
                                        dmaxcurrent_mA = 400;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the loop as SKIPPED.
                                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                return bRetVal;
                            }

                        }
                        else
                        {
                            double dmaxtemp = itempvalues.Values.Max();

                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :"
                                + dmaxtemp.ToString("##.###") + " °C in run"
                                + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()
                                + ", Spec Limit is [ <"
                                + maxtemp.ToString() + " °C]", -1);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :"
                                + dmaxtemp.ToString("##.###") + " °C in run"
                                + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()
                               + ", Spec Limit is [ <"
                               + maxtemp.ToString() + " °C]", -1);
                            }

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.celcius, "None"));

                            return bRetVal;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.Error);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return bRetVal;

        }

        /// <summary>
        /// Performs one run and returns true only when both the temperature stream and temperature
        /// data are enabled. TestDuration and detachCurrent are filled from the assertion list
        /// captured during the run. Both out values are zeroed first, so early returns leave them
        /// at 0.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent,int maxTemp)
        {
            bool bretVal = false;
            TestDuration = 0;
            detachCurrent = 0;
            icount ++;

            if (CommonHelper.ForceStoptestCase)
                return false;

            if (CommonHelper.IsSkip_testCase)
                return false;
            
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "FOD test case : Start: Max current: "+ dmaxcurrent_mA +" mA");

            List<MeasurementChannels> lmList = new List<MeasurementChannels>
            {  MeasurementChannels.I,
               MeasurementChannels.Rectified_Voltage,
               MeasurementChannels.Freq,
               MeasurementChannels.Vdrv,
               MeasurementChannels.FOD,
               MeasurementChannels.FODTemp
            };

            // Clears the real-time data before the new capture starts, so the maximum temperature
            // and messages belong to this run only.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), lmList, true, 223);

            // Without temperature data the run is skipped. detachCurrent is set to the requested
            // current and false is returned, which RunFOD reports as missing thermomux data.
            if(FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == true && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
            {
            bretVal = true;
            m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, true);

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);

            //configure default parameters and clear previous test case
            int iVccVlt = 12 * 1000;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            System.Threading.Thread.Sleep(20);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(iVccVlt);
            // The maximum load comes from the caller, either the initial value or the reduced
            // retry current. The minimum load is fixed at 50 mA.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad( dmaxcurrent_mA, 1);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
            LordeLix.QIHelper.IsFODTestEnabled = true;

            //Update Timer to 600 msec..
            TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
            ObjComm.StartTestCase(29, 1, coil, true, false, false);

            //update Rpxpx
            if (CommonHelper.PotentialPowerValue >10)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 705, 705, 705 }, new List<double> {0,0,0 });
            else
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 470, 470, 470 }, new List<double> {0,0,0 });
            
            
            // The coil must be off the base station while the tester is configured above, and is
            // placed only now, after the test case has been started.
            m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, false);
            
            //Start Capturing Ambient temp..
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

            ObjComm.HwCoilAction(this.testCase.TestCaseEnum);

            // The first wait passes the communication status element from AddStatusMsgs, so the
            // operator sees whether communication has been established.
            ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(),600, maxTemp);

            // A second wait happens only when the last QI message is an error and neither FOD
            // assertion was raised, and the maximum temperature was not reached.
            if (ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.QDef_Error && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FODTempExcessPropTX) == null && !ModuleHelperTPR.fodReachedMaxTemp)
            {
                List<QIMsg> pingphaseMsg = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs())
                                .FindAll(x => x.PhaseType == Phase_Type.Ping_Phase)
                                .LastOrDefault()?.qIMsgs ?? new List<QIMsg>();

                // Measures the span of the last ping phase. With no ping messages the span equals
                // the full delay, so the extra wait becomes 0 + 10.
                double length = pingphaseMsg.Count > 0 ? pingphaseMsg.Last().dStopTime - pingphaseMsg.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;

                int feildDetachTime = 0;

                // The extra wait is the rest of the delay not used by the ping phase, plus 10. For
                // a delay D and a span L below D, the wait is D - L + 10.
                if (length < ObjComm.QITimingParameters._10_MinutesDelay)
                    feildDetachTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)length;

                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, feildDetachTime + 10, iFWmsgCount, null, feildDetachTime+10, maxTemp);
            }
            
            //Stop capturing Ambient temp..
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            // This maximum covers only the window between enabling and disabling
            // EnableTempMaxValue around the waits.
            double dMaxExcessSense = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            
            itempvalues.Add(icount,dMaxExcessSense);

                AssersionMsg PingMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FODTempExcessPropTX);
                AssersionMsg SetDigitalPingMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.SetDigitalPing);

                // When power removal is asserted, duration runs from the end of the digital ping
                // to the start of that assertion. The current is taken from the nearest earlier
                // message of type 0xFEC.
                if (PingMsg != null && SetDigitalPingMsg != null)
                {
                    TestDuration = PingMsg.dStartTime - SetDigitalPingMsg.dStopTime;

                    // Scans backwards from just before the assertion and stops at the first match;
                    // index 0 is not examined.
                    for (int i = PingMsg.iMsgInd - 1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 0xFEC)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // With no power-removal assertion, the requested current is reported. In
                    // RunFOD this leads to a cool-down and a retry when the duration is short and
                    // the current is above 400.
                    detachCurrent = dmaxcurrent_mA;
                    if (SetDigitalPingMsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - SetDigitalPingMsg.dStartTime;
                        bool breakoff = false;
                        // Scans from the newest message backwards, so the current and mode come
                        // from the latest 0xFEC message.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 0xFEC)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.VisaOn)
                                    breakoff = true;
                                else
                                    breakoff = false;

                                break;
                            }
                        }

                        if(breakoff)
                        {
                            // -1 keeps RunFOD out of the retry branch. The assignment to
                            // dmaxcurrent_mA changes only this method's copy of the parameter.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }

            }
            else
            {
                detachCurrent = dmaxcurrent_mA;
                bretVal = false;
            }
            
            CommonHelper.IsTestcasesavin = false;
            // Closes the capture under the same name used by Start_Service for this run.
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
            
            return bretVal;
        }
        /// <summary>
        /// Shown after power was removed above 400 mA. It makes sure the thermomux is configured so
        /// temperature can still be watched. OK continues with a lower-current retry in RunFOD, and
        /// Cancel skips the test case.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;

            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal" + " at " + cutOffCurrent.ToString("#0.###") + " mA " + "\n" +
                                                            "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" +
                                                            Environment.NewLine,
                                                            FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            
            return result;
        }
        /// <summary>
        /// Builds the status message for the first wait of each run: a single assert element for
        /// established communication, with the texts shown when it has or has not yet been
        /// received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lElement = new List<StatusMessageElement>();
            StatusMessageElement objStatusMsgElement = new StatusMessageElement(MsgType.Assert, false, 1, MsgDecodedEnum.CommunicationEstablished, null);
            objStatusMsgElement.strReceivedExpData = "Tester established Communication with BSUT.";
            objStatusMsgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lElement.Add(objStatusMsgElement);
            StatusMessage objStatusMessage = new StatusMessage(lElement, 1);
            return objStatusMessage;

        }
    }
}
