/*
 * Runs a foreign-object heating test during power transfer, with operator prompts for the probe,
 * the foreign object and the coil. RunFOD repeatedly calls RunFODtestCase, which drives one
 * charging run at a given maximum load current and records that run's peak temperature in
 * itempvalues under the run counter icount. When a run ends in self protection before 550, the
 * operator is asked to let the object cool, and the next run uses a maximum current 50 mA below
 * the cut-off current, until the cut-off is at or below 50 mA. The verdict compares the highest
 * recorded peak with the limit and is logged as a measurement. ValidateTest later renames the last
 * run's capture, which Stop_Service saved under a run-numbered name.
 */
using AppFrameWork;
using TelbeTix;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Test_25d : TCExecutionAbstract
    {
        /// <summary>
        /// Run counter, incremented on every RunFODtestCase call, including calls that return
        /// early. It keys itempvalues and suffixes capture names, and it is not reset between
        /// executions of this object.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 in ExecuteTestcase and passed unchanged to both waitforvalidMsgsFOD calls.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature per run, keyed by icount. An entry is added only on the path where
        /// RunFODtestCase returns true, so it is never empty when RunFOD reads it.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// Returns false whatever happens; the verdict is carried in testCase.TestResultObject. The
        /// first prompt's result is overwritten, so only the placement prompt's OK gates the run.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool retvalue = false;
            iFWmsgCount = 0;
            DialogResult DressuList = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            if (testCase.TestResultObject.m_IsSelected)
            {
                DressuList = FWAppObj.FWHost.ShowMessage("Please place RFO#3 in between TPR#5 and Base Station and click Ok.",
                     FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");

                if (DressuList == DialogResult.OK)
                {
                    // Cleared before running because RunFODtestCase returns false straight away
                    // while this flag is set.
                    CommonHelper.IsSkip_testCase = false;
                    // Starts at 1000 mA maximum current with an 80 °C limit; RunFOD lowers the
                    // current on later runs itself.
                    RunFOD(1000, testCase.TestResultObject, 80);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(),
                        ComplianceSubtestEnum.NONE,
                        CoilType.QiTestIntCoil1));
                }
            }

            return retvalue;
        }

        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            // Never set to true, so every return of RunFOD yields false, and the caller ignores it
            // anyway.
            bool retvalue = false;

            try
            {

                double TestDuration;
                double detachCurrent;
                // -------------------------------------------------
                // TESTREQ-3900:Maximum current during FOD test = 1000 mA and Min current is 50 mA = ; Temperature measured of BSUT
                // if Temperature is less than 80 and at 1000mA or other power detach current run test for next 10mins and selfprotection is 0the Result is Passed, else Failed.
                // Check if Temperature is  80°C within 550s, if not cool it down by reducing input power current until 50mA.
                // ------------------------------------------------

                while (true)
                {
                    // Reset on each pass so that values from an earlier run cannot leak into this
                    // one's decision.
                    TestDuration = 0;
                    detachCurrent = 0;
                    // A false return means either the temperature stream was unavailable, or the
                    // force-stop or skip flag was set; all of these are reported as Inconclusive
                    // below and end the loop.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {

                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Blocked);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }

                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The flag is shared and static-like, so it is cleared here before the
                            // next test reads it.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                MeasurementType_C3_TPR.METEST_C3_FOD_MAX_TEMP,
                                ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue,
                                Measurement_Unit.temperature_celsius,
                                Measurement_Unit_Prefix.None));

                            return false;
                        }

                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            // Cleared so that the next test does not see it; this ending still
                            // records PASS.
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }

                        if (ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                            // The description is cleared first so that only the digital ping
                            // message remains.
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.INCONCLUSIVE;
                            return false;
                        }

                        // A duration strictly between 0 and 550 is treated as self protection. A
                        // duration of 0, which happens when there is no start message, and any
                        // duration of 550 or more both go to the final verdict in the else branch.
                        if (TestDuration > 0 && TestDuration < 550)
                        {//self protection occured 

                            DialogResult dactDres = DialogResult.None;

                            // When the cut-off is 50 mA or less, including the -1 set for a
                            // power-mode load, no cool-down prompt is shown and the verdict
                            // follows directly.
                            if (detachCurrent > 50)
                                dactDres = CoolDownFOD(detachCurrent);
                            else
                                dactDres = DialogResult.OK; // ie detach current was below 50 mA..


                            if (dactDres == DialogResult.OK)
                            {
                                //In power transfer phase coolling temperature reached 50 mA current level.
                                if (detachCurrent <= 50)
                                {
                                    // Highest peak over all runs so far. For example, {1: 72.4, 2:
                                    // 78.1} gives 78.1, and FirstOrDefault names run 2, the
                                    // earliest run holding that value, in the description.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C " + "in run" + (itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key).ToString() + ", Spec Limit is [ <" +
                                                        maxtemp.ToString() + " °C]");
                                    }
                                    else

                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C " + "in run" + (itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key).ToString() + ", Spec Limit is [ <" +
                                                           maxtemp.ToString() + " °C]");
                                    }


                                    // Log the data
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                             MeasurementType_C3_TPR.METEST_C3_FOD_MAX_TEMP,
                                             ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp,
                                             Measurement_Unit.temperature_celsius,
                                             Measurement_Unit_Prefix.None));

                                    return retvalue;
                                }


                                // Next run's limit is 50 mA below the cut-off, clamped at 50. For
                                // example, a cut-off of 1000 gives 950, and a cut-off of 80 gives
                                // 30, which is raised to 50.
                                dmaxcurrent_mA = (int)(detachCurrent - 50);
                                if (dmaxcurrent_mA <= 50)
                                    dmaxcurrent_mA = 50;

                            }
                            else
                            {
                                // Reached when the operator clicks Cancel in the cool-down prompt.
                                qITestResult.UpdateTestResult(TestResult.Blocked);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return retvalue;
                            }

                        }
                        else

                        {


                            // Run completed without early self protection; the highest peak across
                            // all runs decides the verdict.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 80)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C " + "in run" + (itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key).ToString() + ", Spec Limit is [ <" +
                                                        maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C " + "in run" + (itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key).ToString() + ", Spec Limit is [ <" +
                                                                           maxtemp.ToString() + " °C]");
                            }


                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                     MeasurementType_C3_TPR.METEST_C3_FOD_MAX_TEMP,
                                     ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp,
                                     Measurement_Unit.temperature_celsius,
                                     Measurement_Unit_Prefix.None));

                            return retvalue;
                        }

                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;

                    }
                }


            }


            catch (Exception ex)
            {
                // Exceptions are only logged; the result object keeps whatever state it had, and
                // the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return retvalue;
        }
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool retValue = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so skipped or stopped calls still consume a
            // run number.
            icount++;

            // Both early exits return before Start_Service, so no capture is stopped or saved for
            // them.
            if (CommonHelper.ForceStoptestCase)
                return false;

            if (CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            // Channels streamed for this run; the thermomux channel supplies the temperature that
            // is checked next.
            List<MeasurementChannels> measCh = new List<MeasurementChannels>()
             {
                 MeasurementChannels.PowerChannel,
                 MeasurementChannels.CurrentChannel,
                 MeasurementChannels.VoltageChannel,
                 MeasurementChannels.ThermomuxChannel,
                 MeasurementChannels.HIDACChannel,
                 MeasurementChannels.DEXMChannel,
             };

            // Reset comes before Start_Service so each run starts with a fresh data manager and
            // its own capture.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId,
                        measCh, true, 495);

            // Without both temperature flags no run is made, and the method returns false with
            // detachCurrent set to the requested maximum.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {

                retValue = true;

                // The coil is removed before the load and coil are configured, and it is placed
                // back with the foreign object only after configuration.
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.",
                                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
                                true);

                // configure and start the charging

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.QiTestIntCoil1, extMode: true, Init_AllLoadRespMsg: true);
                // Load range for this run: the requested maximum, with a fixed 50 mA minimum that
                // matches the 50 mA floor RunFOD applies.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50);

                // Peak tracking is on only between here and the reset to false after the waits.
                // MaxTemperatureValue is read after it is switched off.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.",
                                 FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
                                 false);


                ObjComm.StartTestCase_V_1_3(2,
                                CoilType.QiTestIntCoil1, SectionID.QI_LPP_TEST, false);


                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // First wait, with a status expectation for a signal strength packet from
                // AddStatusMsgs_A.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay,
                                             iFWmsgCount,
                                             AddStatusMsgs_A(), maxTemp, false);

                // True only when power transfer still appears to be running: the last message is a
                // packet, and there is no load-removed pass, no self protection and no
                // over-temperature stop.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.PACKET &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.LoadRemoved_TestPass) == null &&
                      ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.SelfProtection) == null &&
                      ModuleHelperTPR.fodReachedMaxTemp == false)

                {
                    // if no detach code , wait for the remaining part of the 10 mins.
                    
                       
                        var phaseobj = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x=>x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault();
                        var lastlist = phaseobj?.qIMsgs.ToList();
                        // Length of the last power transfer phase, taken from its first message
                        // start to its last message stop, or 0 if there is no such phase.
                        double time1 = lastlist == null ? 0 : lastlist.Last().dStopTime - lastlist.First().dStartTime;
                        int fodwaittimeper = 0;
                        // Only a positive remainder is waited. For example, if the delay were 600
                        // and the phase lasted 450, the second wait would be 150 + 10.
                        if (time1 < ObjComm.QITimingParameters._10_MinutesDelay)
                            fodwaittimeper = ObjComm.QITimingParameters._10_MinutesDelay - (int)time1;


                     
                        ObjComm.waitforvalidMsgsFOD(10, fodwaittimeper + 10, iFWmsgCount, null, maxTemp, false);


                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                double dmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Add throws on a duplicate key; icount rises on every call, so keys stay distinct
                // within one object.
                itempvalues.Add(icount, dmaxtemp);

                var detachmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.SelfProtection);
                var startmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.WaitAtL1);

                if (detachmsg != null && startmsg != null)
                {
                    // Time from the end of the WaitAtL1 message to the start of the self
                    // protection message, which RunFOD compares with 550.
                    TestDuration = detachmsg.dStartTime - startmsg.dStopTime;


                    // Scans backwards from the entry before the self protection message for the
                    // latest entry of type 4076, and takes its load value as the cut-off current.
                    for (int i = detachmsg.iMsgInd - 1; i > 0; i--)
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
                    // Without a self protection message the run counts as having held the full
                    // requested current, unless a later load entry overrides this.
                    detachCurrent = dmaxcurrent_mA;
                    if (startmsg != null)
                    {
                        // Duration here runs from the start of WaitAtL1 to the stop of the last Qi
                        // message.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - startmsg.dStartTime;


                        bool isEloadmodes = false;
                        // Searches from the end for the latest type 4076 entry, keeping its load
                        // value and noting whether that load was in power mode.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Power)
                                    isEloadmodes = true;
                                else
                                    isEloadmodes = false;
                                break;

                            }
                        }


                        if (isEloadmodes)
                        {
                            // A power-mode load is marked as -1; RunFOD treats this as 50 mA or
                            // less and goes straight to its verdict.
                            detachCurrent = -1;
                        }
                    }

                }


            }
            else
            {
                detachCurrent = dmaxcurrent_mA;
                retValue = false;
            }


            // Runs on both the temperature-enabled and temperature-disabled paths of this method.
            CommonHelper.IsTestcasesavin = false;
            // Each capture is named with a "_Run" suffix and the run number, so successive runs do
            // not overwrite each other; ValidateTest renames the last one.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            return retValue;
        }

        /// <summary>
        /// Makes sure the thermomux is configured, then asks the operator to wait for ambient
        /// temperature. OK leads to the next run at a lower current, and Cancel makes RunFOD report
        /// Blocked.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult mstRes = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            // Current is shown with the format "#0.###", so 950 appears as "950" and 87.25 as
            // "87.25".
            mstRes = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                                             FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel,
                                             MessageBoxIcon.Asterisk);

            return mstRes;
        }

        public override bool ValidateTest()
        {

            bool retvalue = false;
            try
            {
               
                // Uses the current icount, so only the last run's capture is renamed to the plain
                // test id.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return retvalue;
        }
        /// <summary>
        /// No checks are made before execution, and the two checks below always return false.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
        /// <summary>
        /// One expected element, a signal strength packet, with the texts to show when it is
        /// received or not yet received. It is passed only to the first wait; the second wait
        /// passes null.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> FWmsglist = new List<StatusMessageElement>();

            FWmsglist.Add(new StatusMessageElement(
                MsgType.PACKET, false, 1, MsgDecodedEnum.Signal_Strength, null)
            { strReceivedExpData = "Tester established Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });

            return new StatusMessage(FWmsglist, 1);

        }



    }
}
