/*
 * Runs a foreign-object heating test in which a base station powers a receiver coil while a
 * temperature probe watches a foreign object, repeating the run with a lower load ceiling each
 * time the transmitter cuts power early. ExecuteTestcase prompts for the setup and calls RunFOD,
 * which loops over RunFODtestCase; each run streams temperature and Qi messages, drives the
 * tester, waits for the power-transfer window, and returns the run's duration and the load current
 * at which power stopped. RunFOD turns those values, together with shared helper flags, into a
 * single PASS, FAIL, INCONCLUSIVE or NotSelected result. Maximum temperatures from all runs build
 * up in itempvalues, keyed by the run counter icount.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
#region QI TOOLS
using TelroTraTPR;

using System.Diagnostics;
using TelbeTix;
using System.Linq;
using LordeLix;

#endregion
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Test_25c2 : TCExecutionAbstract
    {
        #region Abstract Methods Implementation
        /// <summary>
        /// Run counter, incremented on every RunFODtestCase call and never reset in this class; it
        /// keys itempvalues and names each stream capture "_Run" plus the count.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Message count passed to every waitforvalidMsgsFOD call; ExecuteTestcase sets it back to
        /// zero.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature reading for each run that had temperature data, keyed by icount; RunFOD
        /// takes the highest value across all runs to judge the result.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }


        public override bool ExecuteTestcase()
        {
            bool ret = false;
            iFWmsgCount = 0;

            DialogResult dg = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

            // The spacer prompt and the run happen only when this test case is selected; otherwise
            // only the probe prompt is shown.
            if (testCase.TestResultObject.m_IsSelected)
            {
                dg = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#5 coil and RFO#2 and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);


                if (dg == DialogResult.OK)
                {
                    // Clears the skip flag first, because RunFODtestCase returns false straight
                    // away while it is set.
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;

                    // Starts with a 1000 mA load ceiling and a 60 °C limit.
                    RunFOD(1000, testCase.TestResultObject, 60);

                    // Records the pre-power-transfer messages for later sub-validation once RunFOD
                    // has finished.
                    qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.GetupdatedmsgsforPre_Inpow()));
        
                }
            }


            return ret;
        }

        /// <summary>
        /// Repeats FOD runs until one of them settles the result, and writes that result and its
        /// description into qITestResult. A false from RunFODtestCase ends the loop as NotSelected.
        /// A true result is checked in this order: force stop, over-temperature, digital-ping retry
        /// limit, no Qi messages, early power cut, or a full-length run.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool funReturn = false;
            double testDuration;
            double detachCurrent;
            try
            {
                while (true)
                {
                    testDuration = 0;
                    detachCurrent = 0;
                    if (RunFODtestCase(dmaxcurrent_mA, out testDuration, out detachCurrent, maxtemp))
                    {

                        // Each flag is checked before the run's timing values are used, so a
                        // forced stop or an over-temperature stop takes priority over anything the
                        // run measured.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                       else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // Clears the shared flag so that a later test does not inherit it.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));

                            // The recorded measurement uses the start time of the first captured
                            // Qi message as its timestamp.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MaxFODTemp, this.ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.degreeCelsius, Measurement_Unit_Prefix.Units));

                            return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.NotSelected;
                            return false;
                        }
                        else if (testDuration > 0 && testDuration < 550)
                        {
                            DialogResult dgRes = DialogResult.None;

                            // Only a cut above 50 mA calls for a cool-down prompt before the next
                            // run; at or below 50 mA there is nothing lower left to try.
                            if (detachCurrent > 50)
                                dgRes = CoolDownFOD(detachCurrent);
                            else dgRes = DialogResult.OK;

                            if (dgRes == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // itempvalues cannot be empty here, because RunFODtestCase
                                    // returns true only on the path that adds an entry. The run
                                    // number reported is the first key whose value equals the
                                    // maximum.
                                    var dmaxtemp = itempvalues.Values.Max();
                                    if(dmaxtemp<= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <"+ maxtemp.ToString() +" °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }

                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MaxFODTemp, this.ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.degreeCelsius, Measurement_Unit_Prefix.Units));
                                    return funReturn;
                                }
                                else
                                {
                                    // Lowers the next run's load ceiling to 50 below the current
                                    // where power stopped, with 50 as the floor. For example, a
                                    // cut at 480 gives 430, and a cut at 90 gives 40, which is
                                    // raised to 50. The loop then runs again.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);

                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Cancel on the cool-down prompt ends the test without a verdict.
                                qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return funReturn;
                            }
                        }
                        else
                        {
                            var dmaxtemp = itempvalues.Values.Max();
                            // This branch compares against a fixed 60, while the description
                            // quotes maxtemp.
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

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MaxFODTemp, this.ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.degreeCelsius, Measurement_Unit_Prefix.Units));
                            return funReturn;
                        }
                    }
                    else
                    {
                        // Reached for every false return from RunFODtestCase, including the
                        // force-stop and skip early exits, not only when temperature data is
                        // missing.
                        qITestResult.UpdateTestResult(TestResult.NotSelected);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and funReturn is returned unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (testCase.TestId + " -> ValidateTest()" + (ex != null ? ex.ToString() : null)));

            }

            return funReturn;
        }

        /// <summary>
        /// Carries out one powered run and returns true only when temperature streaming was active.
        /// TestDuration and detachCurrent stay 0 on the early exits. Without temperature data,
        /// detachCurrent is set to the requested ceiling.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool funReturn = false;
            TestDuration = 0;
            detachCurrent = 0;

            icount++;

            // These early exits happen before the stream service starts, so no capture is stopped
            // or named for this icount.
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                return false;

            if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> misc = new List<MeasurementChannels>() { MeasurementChannels.MobileThermo, MeasurementChannels.ProbeThemo, MeasurementChannels.ChannelThree, MeasurementChannels.MagCoilThermo, MeasurementChannels.FwMagCoilThermo, MeasurementChannels.FwProbThermo };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // Starts capturing the six listed measurement channels under the test ID; the run is
            // stopped and named at the end of this method.
            this.ObjComm.Start_Service(testCase.TestId, misc, true, 495);
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {

                funReturn = true;
                // The coil must be off the base station while the tester is cleared and
                // reconfigured for the new load limits.
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);

                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.RFO, true, true);
                
                // Sets the load ceiling for this run, which RunFOD lowers after each early cut;
                // the minimum load stays at 50.
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                // Switches on peak-temperature tracking for this run; it is switched off after the
                // waits, before the peak is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                LordeLix.QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                ObjComm.StartTestCase_V_1_3(2, CoilType.RFO, SectionID.Section16_3_5);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // The first wait passes a status message expecting the SSP handshake, so the
                // prompts can report whether communication with the base station has started.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);

                // If the stream ends on an ASER message with no pass or fail assertion and the
                // temperature limit was not hit, power transfer is still running. A second wait
                // then covers the rest of the 10-minute window.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.ASER
                    && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail) == null
                    && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Pass) == null
                     && ModuleHelperTPR.fodReachedMaxTemp == false)
                {
                    List<QIMsg> aserQimsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault()?.qIMsgs;

                    // Time spent in the last power-transfer phase, from its first message start to
                    // its last message stop. With a delay parameter of 600 and 450 already
                    // elapsed, the second wait gets 150 + 10 = 160.
                    var stopTimeTotal = aserQimsgs == null ? 0 : aserQimsgs.Last().dStopTime - aserQimsgs.First().dStartTime;
                    int _10MinsdelaywaitMinutes = 0;
                    if (stopTimeTotal < ObjComm.QITimingParameters._10_MinutesDelay)
                        _10MinsdelaywaitMinutes = ObjComm.QITimingParameters._10_MinutesDelay - (int)stopTimeTotal;

                    ObjComm.waitforvalidMsgsFOD(10, _10MinsdelaywaitMinutes + 10, iFWmsgCount, null, maxTemp);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Stores this run's peak under its run number; Add would throw if the same icount
                // were recorded twice.
                itempvalues.Add(icount, dmaxtemp);

                AssersionMsg aMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Pass);
                AssersionMsg startMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Start);

                if (aMsg != null && startMsg != null)
                {
                    // With both a Start and a Pass assertion, the duration runs from the end of
                    // Start to the beginning of Pass.
                    TestDuration = aMsg.dStartTime - startMsg.dStopTime;
                    // Searches back from the entry before the Pass message's index, using iMsgInd
                    // as a position in FWAserMsgList, for the latest type-4076 entry, and takes
                    // its load value as the cut current. The scan stops before index 0.
                    for (int i = aMsg.iMsgInd - 1; i > 0; i--)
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
                    // Without a Pass assertion, the cut current defaults to the configured ceiling
                    // unless a type-4076 entry is found below.
                    detachCurrent = dmaxcurrent_mA;

                    if (startMsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - startMsg.dStartTime;

                        bool isVrect = false;

                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;

                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.VRECT)
                                    isVrect = true;
                                else isVrect = false;
                                break;
                            }
                        }

                        // When the last type-4076 entry was in VRECT load mode, detachCurrent
                        // becomes -1. RunFOD then treats it as at or below 50 and goes to the
                        // temperature verdict.
                        if (isVrect)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                detachCurrent = dmaxcurrent_mA; // No temperature Data found

                funReturn = false;
            }

            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;

            // Stops the capture under the name "_Run" plus the count, which ValidateTest later
            // renames for the last run.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount);

            return funReturn;
        }

        /// <summary>
        /// Waits for the operator between runs. Thermomux data is switched back on first if it is
        /// off, so that cooling can be watched. OK lets RunFOD repeat with a lower ceiling, and
        /// Cancel ends the test as INCONCLUSIVE.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult funReturn = DialogResult.Cancel;

            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            funReturn = this.ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return funReturn;
        }
        public override bool ValidateTest()
        {
            bool funReturn = false;
            try
            {
                // Renames the capture of the final run, identified by the current icount, to the
                // plain test ID.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount, testCase.TestId);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (testCase.TestId + " -> ValidateTest()" + (e != null ? e.ToString() : null)));

            }

            return funReturn;
        }
        /// <summary>
        /// Builds a status message with a single element that expects an ASER message decoded as an
        /// SSP handshake. The two texts are shown depending on whether it has arrived; only the
        /// first wait in RunFODtestCase uses it.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> iMsgsPhase1issuesList = new List<StatusMessageElement>();
            StatusMessageElement msgA42 = new StatusMessageElement(MsgType.ASER, false, 1, MsgDecodedEnum.SSP_HANDSHAKE);
            msgA42.strReceivedExpData = "Tester established Communication with BSUT.";
            msgA42.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            iMsgsPhase1issuesList.Add(msgA42);
            StatusMessage objQIMsgInCorrectIssuses = new StatusMessage(iMsgsPhase1issuesList, 1);
            return objQIMsgInCorrectIssuses;
        }
    
        /// <summary>
        /// Accepts every sub-test packet without checking it.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        #endregion Abstract Methods Implementation
    }
}
