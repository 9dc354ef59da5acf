/*
 * Runs a foreign-object temperature test for a base station under test, with a thermomux
 * temperature probe attached. It prompts the operator through coil and spacer placement, then
 * loops one or more capture runs at a falling maximum load current until a run ends in a verdict.
 * Each run records its peak temperature in a dictionary keyed by run number, and the highest
 * reading across runs is compared with the limit. Shared flags on CommonHelper and
 * ModuleHelperTPR, which the capture and wait calls can set, decide early exits. ValidateTest then
 * renames the last run's capture, so it relies on the run counter left by the loop.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.IO.Compression;
using PacketModuleLib;

using QiDataResultsModel;
using System.Windows.Markup;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Test_25d2 : TCExecutionAbstract
    {

        /// <summary>
        /// Run counter, incremented on every call to RunFODtestCase, including calls that return
        /// early; it keys itempvalues and names each run's capture.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Always returns false; the verdict is written into the test result object by RunFOD
        /// rather than returned.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool berr = false;
            iFWmsgCount = 0;
            // This prompt appears even when the test case is not selected; its result is
            // overwritten by the spacer prompt before being checked.
            DialogResult dialogResult =
             AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
              AppFrameWork.FWAppObj.FWHost.AppDisplayName,
              MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            if (testCase.TestResultObject.m_IsSelected)
            {

                dialogResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place " + "5.0mm Spacer in between TPR#5 coil and RFO#3 and click Ok.",
                                AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                if (dialogResult == DialogResult.OK)
                {
                    // Cleared so RunFODtestCase does not return at once on a skip flag left over
                    // from an earlier case.
                    CommonHelper.IsSkip_testCase = false;

                    // Starts at a 1000 mA maximum load with an 80 °C limit on the FO temperature.
                    RunFOD(1000, testCase.TestResultObject, 80);

                    // Queues the messages captured before power transfer for later compliance
                    // checks, whatever verdict RunFOD reached.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.FOD, CoilType.PT));
                }

            }
            return berr;
        }



        /// <summary>
        /// Repeats capture runs, lowering dmaxcurrent_mA after each run in which the transmitter
        /// cut power early above 50 mA, until a run gives a verdict. Always returns false, also
        /// when an exception is caught and logged.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool berr = false;
            try
            {
                while (true)
                {
                    double TestDuration;
                    double detachCurrent;
                    // A false return means the run was skipped or stopped before capturing, or
                    // temperature streaming was not enabled; both lead to the thermomux message
                    // below.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        
                        // Checked in this order, so a forced stop wins over a high-temperature
                        // stop, which wins over the ping-retry flag; each flag it reacts to is
                        // cleared so the next test case starts clean.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.SKIPPED);

                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            ;
                            return berr = false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);

                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)", -1);

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FoTemperature, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.degreeCelsius, Measurement_Unit_Prefix.Deci));

                            return berr = false;

                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Untested);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return berr = false;
                        }
                        else if (!(ObjComm.GetupdatedQImsgs().Count > 0))
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                            qITestResult.TestResult = TestResult.Progress;

                            return berr = false;
                        }

                        // A duration in (0, 550) counts as an early power cut by the transmitter;
                        // a duration of 0 or at least 550 goes straight to the temperature verdict
                        // in the else branch.
                        if (TestDuration > 0 && TestDuration < 550)
                        {


                            DialogResult dresult = DialogResult.None;

                            // Above 50 mA another run is needed, so the FO must first cool; at or
                            // below 50 mA (or -1 for a constant-power load) no cool-down is asked
                            // for.
                            if (detachCurrent > 50)
                                dresult = CoolDownFOD(detachCurrent);
                            else
                                dresult = DialogResult.OK;

                            if (dresult == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // The highest peak across all runs so far decides the verdict,
                                    // not just this run's peak; the run number reported is the
                                    // first run holding that value.
                                    var dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // For example, a peak of 72.4567 in run 2 with limit 80
                                        // reads "FO reached Max temperature of :72.457 °C in run2,
                                        // Spec Limit is [ <80 °C]".
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }

                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FoTemperature, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.degreeCelsius,
                                    Measurement_Unit_Prefix.Deci));

                                    break;

                                }
                                else
                                {
                                    // The next run's ceiling is 50 mA below the current at which
                                    // power was cut, e.g. a cut at 730 mA gives 680 mA; a cut at
                                    // 90 mA gives 40, raised to the 50 mA floor, which matches the
                                    // minimum load set in RunFODtestCase.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Cancel on the cool-down prompt ends the loop without a
                                // temperature verdict.
                                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                break;
                            }

                        }
                        else
                        {
                            // Reached when the transmitter did not cut power early, so the peaks
                            // recorded so far give the final verdict.
                            var dmaxtemp = itempvalues.Values.Max();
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

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FoTemperature, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.degreeCelsius,
                                    Measurement_Unit_Prefix.Deci));

                            break;
                        }

                    }
                    else
                    {
                        // Leaves the result in Progress, not FAIL, because no temperature data was
                        // judged.
                        qITestResult.UpdateTestResult(TestResult.Progress);

                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Logged under the ValidateTest label although the exception came from RunFOD.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex?.ToString());

            }
            return berr;
        }


        /// <summary>
        /// Peak temperature per run, keyed by the run number in icount; RunFOD reads it only after
        /// a true return, and a true return has always added an entry, so Max has data.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();


        /// <summary>
        /// Performs one capture run and reports through out values how long power lasted after
        /// configuration failure and at which load current it was cut. Returns true only when
        /// temperature streaming and data are both enabled.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {

            bool berr = false;
            TestDuration = 0;
            detachCurrent = 0;
            icount++;
            // Early returns leave both out values at 0, and RunFOD treats the false result as
            // missing thermomux data.
            if (CommonHelper.ForceStoptestCase)
                return berr;
            if (CommonHelper.IsSkip_testCase)
                return berr;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            // Channels captured in this run; only thermomux channel 1 is recorded, the ambient
            // probe channel named in the first prompt.
            List<MeasurementChannels> cc = new List<MeasurementChannels>() {  MeasurementChannels.OP_Coil_Current,

                    MeasurementChannels.OP_Coil_Voltage,

                    MeasurementChannels.OP_Coil_Frequency,
                    MeasurementChannels.OP_Coil_Active_Power,
            MeasurementChannels.Triger,MeasurementChannels.Thermomux_CH_1};

            // Reset before the service starts so MaxTemperatureValue holds this run's peak only.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            ObjComm.Start_Service(testCase.TestId, cc, true, 495);


            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {

                berr = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.",
                        FWAppObj.FWHost.AppDisplayName,
                        MessageBoxButtons.OK, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PT, true, true);
                // The electronic load sweeps between this run's ceiling and a fixed 50 mA minimum.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                // Peak tracking stays on only while the base station is driving the coil and is
                // turned off before the peak is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.",
                    FWAppObj.FWHost.AppDisplayName,
                    MessageBoxButtons.OK, false);

                ObjComm.StartTestCase_V_1_3(2, CoilType.PT, SectionID.FOD, false);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // First wait, up to the ten-minute delay, with the expected data-received status
                // message shown to the operator.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount,
                                        AddStatusMsgs_A(), maxTemp, false);

                // A second wait is needed only when communication is still running and no stop,
                // thermal error or over-temperature has ended the run.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.DataReceived
                    && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.dxCapability_StopTestCase) == null
                    && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.dxCapability_ThermalError) == null
                    && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // With no Equilibrium_Stage phase none of the window has passed yet, so the
                    // whole window is waited.
                    var lastphasemsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Equilibrium_Stage).LastOrDefault()?.qIMsgs;

                    // Length of the last equilibrium phase, from its first message's start to its
                    // last message's stop.
                    var t = lastphasemsgs == null ? 0 : lastphasemsgs.Last().dStopTime - lastphasemsgs.First().dStartTime;


                    int remainingtime = 0;
                    // Tops up the wait to the full delay; for a delay value of 600 and a phase
                    // spanning 450, the second wait gets 160. If the phase already covers the
                    // delay, only the extra 10 is waited.
                    if (t < ObjComm.QITimingParameters._10_MinutesDelay)
                        remainingtime = ObjComm.QITimingParameters._10_MinutesDelay - (int)t;

                    ObjComm.waitforvalidMsgsFOD(10, remainingtime + 10, iFWmsgCount,
                                            null, maxTemp, false);
                }


                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                var dmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Add throws if this run number is already a key in the dictionary.
                itempvalues.Add(icount, dmaxtemp);


                // The thermal-error message marks the power cut, and the configuration-failed
                // message is taken as the start point of power transfer for timing.
                var sMSG = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.dxCapability_ThermalError);
                var eMSG = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Configuration_Failed);




                if (sMSG != null && eMSG != null)
                {
                    // Duration runs from the end of the configuration-failed message to the start
                    // of the thermal error.
                    TestDuration = sMSG.dStartTime - eMSG.dStopTime;

                    // Searches backward from just before the thermal error for the nearest message
                    // of type 0xfec and takes its load value as the cut-off current; if none is
                    // found before index 0, detachCurrent stays 0.
                    for (int i = sMSG.iMsgInd - 1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 0xfec)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;

                        }
                    }

                }
                else
                {
                    // With no thermal error, the run is treated as reaching the full ceiling
                    // unless a later load message says otherwise.
                    detachCurrent = dmaxcurrent_mA;


                    // Without a configuration-failed message TestDuration stays 0, which RunFOD
                    // handles as a completed run.
                    if (eMSG != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - eMSG.dStartTime;


                        bool isvali = false;
                        // Uses the newest 0xfec message; if it reports a constant-power load, the
                        // cut-off current is set to -1 below.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 0xfec)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.ConstantPower)
                                    isvali = true;
                                else
                                    isvali = false;
                                break;

                            }
                        }

                        // A detach current of -1 is at most 50, so RunFOD goes straight to the
                        // temperature verdict instead of another run.
                        if (isvali)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }


                }
            }
            else
            {
                // Reports the ceiling as the detach current and returns false, which RunFOD
                // reports as missing thermomux data.
                detachCurrent = dmaxcurrent_mA;
                berr = false;
            }

            CommonHelper.IsTestcasesavin = false;


            // Each run's capture is saved under the test ID plus a run suffix; ValidateTest
            // renames the last of these.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);

            return berr;
        }

        /// <summary>
        /// Asks the operator to let the FO cool before the next run and returns OK to continue or
        /// Cancel to abort. A cut-off of 12.3456 is shown as "12.346" mA.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {

            DialogResult dialogResult = DialogResult.Cancel;


            // Turns the thermomux on if temperature data is off, so the operator can watch the FO
            // cool.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dialogResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
            "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
            FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return dialogResult;


        }

        /// <summary>
        /// Passed as a start index to every wait call; reset to 0 at the start of ExecuteTestcase.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Renames the last run's capture from the run-suffixed name to the plain test ID, so it
        /// must run after ExecuteTestcase with icount unchanged. Always returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool berr = false;

            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex?.ToString());

            }

            return berr;

        }


        /// <summary>
        /// Builds the single status expectation shown during the first wait: whether the tester has
        /// established communication with the base station. The second wait passes null instead.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> msgList = new List<StatusMessageElement>();
            StatusMessageElement msg_1 = new StatusMessageElement(MsgType.DataReceived, false, 1, MsgDecodedEnum.Data_PropReadExpected);
            msg_1.strReceivedExpData = "Tester established Communication with BSUT.";
            msg_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            msgList.Add(msg_1);

            return new StatusMessage(msgList, 1);
        }
    }
}
