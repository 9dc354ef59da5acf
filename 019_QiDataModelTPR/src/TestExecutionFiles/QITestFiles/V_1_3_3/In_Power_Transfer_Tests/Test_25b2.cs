/*
 * Runs a foreign-object heating test on the TPR_5 coil: the operator places the spacer and FOD,
 * the tester loads the coil at a maximum current, and the peak thermomux temperature of each run
 * is stored under its run number. ExecuteTestcase turns temperature data on, prompts the operator
 * and calls RunFOD, which repeats RunFODtestCase. Each run reports how long power lasted and the
 * load current at which the transmitter stopped. If power stopped early above 50 mA, CoolDownFOD
 * waits for the FOD to cool and the next run uses a lower maximum current. Otherwise the hottest
 * run is checked against the temperature limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Test_25b2 : TCExecutionAbstract
    {
        /// <summary>
        /// Peak temperature of each run, keyed by the value of icount for that run; it is never
        /// cleared here, so later checks take the maximum over every run of this instance, not only
        /// the last.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// Incremented at the start of every RunFODtestCase call, even calls that return early, so
        /// each key in itempvalues and each "_Run&lt;n&gt;" capture name is distinct.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 in ExecuteTestcase and passed as-is to every waitforvalidMsgsFOD call.
        /// </summary>
        int iFWmsgCount;
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// The verdict is written into testCase.TestResultObject by RunFOD; the returned value
        /// stays false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testResult = false;
            iFWmsgCount = 0;
            // RunFODtestCase only runs a measurement when this flag and TemperatureStreamEnable
            // are both true, so it must be set before RunFOD; it is cleared again before
            // returning.
            FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled = true;
            DialogResult IsTempUpdated = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
           
            // When the test case is not selected, only the probe prompt is shown and no run takes
            // place.
            if (testCase.TestResultObject.m_IsSelected)
            {
                IsTempUpdated = FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#5 coil and RFO#1 off centre and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                if (IsTempUpdated == DialogResult.OK)
                {
                    // Cleared because RunFODtestCase returns false at once while this flag is set,
                    // which RunFOD would report as INCONCLUSIVE.
                    CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C limit.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    // Added whenever the operator clicked OK, whatever verdict RunFOD recorded.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Pre, CoilType.TPR_5));
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled = false;
            return testResult;
        }
        /// <summary>
        /// Loops until a verdict is recorded; the loop ends only by a return or by the break taken
        /// when RunFODtestCase returns false. The method returns false on every path; the outcome
        /// lives in qITestResult.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool returnVal = false;

            try
            {
                while (true)
                {
                    double t_time = 0;
                    double detachCurrent = 0;
                    // True means temperature data was streaming and a run was done; the special
                    // outcomes below are checked in this order before the duration is judged.
                    if (RunFODtestCase(dmaxcurrent_mA, out t_time, out detachCurrent, maxtemp))
                    {
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.ChecksumError);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The flag is reset here so that a later test does not see this
                            // overheat.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.DiffernetiatedPacketReceived, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Celsius));
                            return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        else if (ObjComm.GetupdatedQImsgs().Count == 0)
                        {
                            // The description is emptied first, so only this message remains.
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.INCONCLUSIVE;
                            return false;
                        }
                        // A duration above 0 and below 550 means both the stop and power-transfer
                        // assertions were seen and power stopped soon after transfer began. A
                        // duration of 0 (either assertion missing) goes to the else branch and is
                        // judged directly.
                        if (t_time > 0 && t_time < 550)
                        {
                            DialogResult result = DialogResult.None;
                            // Example: a detach current of 400 mA asks for cooldown and, on OK,
                            // retries with a 350 mA maximum. A value of 50 mA or less, including
                            // the -1 set for manual eload mode, skips cooldown and is judged now.
                            if (detachCurrent > 50)
                                result = CoolDownFOD(detachCurrent);
                            else
                                result = DialogResult.OK;
                            if (result == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // If several runs share the maximum value, FirstOrDefault
                                    // reports the earliest run number in the description.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.DiffernetiatedPacketReceived, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.Celsius));
                                    return returnVal;
                                }
                                else
                                {
                                    // Lowers the next run's maximum load to 50 mA under the detach
                                    // current, with a floor of 50. For example, 80 mA gives 30,
                                    // which is raised to 50.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (!(dmaxcurrent_mA > 50))
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Cancel in the cooldown dialog ends the test as ChecksumError.
                                qITestResult.UpdateTestResult(TestResult.ChecksumError);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return returnVal;
                            }
                        }
                        else
                        {
                            double dmaxtemp = itempvalues.Values.Max();
                            // Compares against a fixed 60 rather than maxtemp; these are equal for
                            // the only call shown, and the message prints maxtemp.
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
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.DiffernetiatedPacketReceived, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.Celsius));
                            return returnVal;
                        }
                    }
                    else
                    {
                        //unable to run a testcase
                        qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, qITestResult keeps whatever was last written to it, and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }
            return returnVal;
        }
        /// <summary>
        /// Performs one run at the given maximum load. It returns false without measuring when
        /// force-stop or skip is set or temperature data is unavailable. TestDuration and
        /// detachCurrent tell RunFOD whether power stopped early and at what current.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool testRes = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Counted before the early exits, so skipped calls still consume a run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");

            List<MeasurementChannels> measurement = new List<MeasurementChannels> { MeasurementChannels.Vin_avg_mV,
            MeasurementChannels.Vin_min_mV,
            MeasurementChannels.Vin_max_mV,
            MeasurementChannels.Iin_avg_mA,
            MeasurementChannels.Linear_Power_Loss_mW,
            MeasurementChannels.Linear_Power_Loss_Percentage, };

            // Cleared before the service starts, so MaxTemperatureValue and message lists reflect
            // only this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, measurement, true, 495);
            // Uses the non-short-circuit & on two bools; both must be true.
            if ((FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable & FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) == true)
            {
                testRes = true;
                // The coil is removed before the load is configured and placed again with the FOD
                // afterwards. Maximum load is this run's dmaxcurrent_mA and minimum load is 50 mA.
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_5);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                // Peak temperature tracking is on for the whole session and is switched off before
                // MaxTemperatureValue is read for itempvalues.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.StartTestCase_V_1_3(2, CoilType.TPR_5, SectionID.SubClause_3_13_8_2);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                //varify ACK - Tester send Config-Binary Square-Wave
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);
                // If the last message is still a digital ping and no stop, max or overheat has
                // occurred, the session needs a second wait.
                if ((ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.DIGPING) &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Stop) == null &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Max) == null && !(ModuleHelperTPR.fodReachedMaxTemp))
                {
                    List<QIMsg> ls = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault()?.qIMsgs;
                    // Elapsed duration of the last power-transfer phase, or 0 if there is none.
                    double pwDuration = ls == null ? 0 : ls.Last().dStopTime - ls.First().dStartTime;
                    int timeOut = 0;
                    // The second wait covers what remains of the ten-minute delay: an elapsed
                    // 120.7 leaves the delay minus 120 (truncated), plus 10. Once the delay has
                    // passed, timeOut stays 0 and only the extra 10 is waited.
                    if (pwDuration < ObjComm.QITimingParameters._10_MinutesDelay)
                        timeOut = ObjComm.QITimingParameters._10_MinutesDelay - (int)pwDuration;
                    ObjComm.waitforvalidMsgsFOD(10, timeOut + 10, iFWmsgCount, null, maxTemp, false);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                double t = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // The key is unique because icount rises on every call.
                itempvalues.Add(icount, t);
                AssersionMsg fassm = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Stop);
                AssersionMsg sassm = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Pwr_Trans);
                // When both assertions exist, the duration runs from the end of the power-transfer
                // assertion to the start of the stop. The backward scan from just before the stop
                // message takes the eload value of the nearest message of type 4076. The scan
                // stops before index 0.
                if (fassm != null && sassm != null)
                {
                    TestDuration = fassm.dStartTime - sassm.dStopTime;
                    for (int i = fassm.iMsgInd - 1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a stop assertion, the detach current defaults to the configured
                    // maximum, so RunFOD sees no early cutoff unless a later step changes it.
                    detachCurrent = dmaxcurrent_mA;
                    if (sassm != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - sassm.dStartTime;
                        bool isElodMode = false;
                        // Takes the most recent type 4076 message in the whole list and notes
                        // whether its eload was in manual mode.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Manual)
                                    isElodMode = true;
                                else
                                    isElodMode = false;
                                break;
                            }
                        }

                        if (isElodMode)
                        {
                            // The -1 marks manual eload mode, and RunFOD then judges the
                            // temperature without a cooldown retry.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }

            }
            else
            {
                // With no temperature stream, the call returns false, and RunFOD records
                // INCONCLUSIVE.
                detachCurrent = dmaxcurrent_mA;
                testRes = false;
            }
            CommonHelper.IsTestcasesavin = false;
            // Each run's capture is saved under the test id plus "_Run" and the run number;
            // ValidateTest renames the last one.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            return testRes;
        }
        /// <summary>
        /// Re-enables the thermomux if temperature data has been switched off, then waits for the
        /// operator. OK means the FOD is back at ambient, and Cancel skips the test case.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
                "\n" + "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return result;
        }
        public override bool ValidateTest()
        {
            bool result = false;
            try
            {
                // Renames the last run's capture to the plain test id, using the current icount;
                // errors are only logged, and the method returns false.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }
            return result;
        }
        /// <summary>
        /// Builds the one expected status element, a correct digital ping packet. Its received and
        /// not-received texts tell the operator whether coil placement must be adjusted.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> stmsgE1 = new List<StatusMessageElement>();
            StatusMessageElement statusmsg = new StatusMessageElement(MsgType.DIGPING,false,1,MsgDecodedEnum.DigPingPacketCorrect);
            statusmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            statusmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stmsgE1.Add(statusmsg);
            return new StatusMessage(stmsgE1, 1);
        }
        /// <summary>
        /// Sub-test validation accepts any input and always returns true.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
