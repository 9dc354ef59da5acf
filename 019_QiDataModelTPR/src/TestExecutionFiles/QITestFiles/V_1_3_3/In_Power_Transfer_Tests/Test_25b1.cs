/*
 * Runs an in-power-transfer foreign object test: after operator prompts, it drives the tester
 * through one or more power-transfer runs with a FOD probe on the coil, and grades the result by
 * the highest FOD temperature recorded. ExecuteTestcase calls RunFOD, which loops over
 * RunFODtestCase. Each run starts streaming, configures the load, waits out the transfer, and
 * stores its peak temperature in itempvalues under the run counter icount. It also reports how
 * long the run lasted and the load current when power was removed. If power was cut early above 50
 * mA, RunFOD has the operator let the probe cool and repeats with a lower maximum load; otherwise
 * it grades the peak over all runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using AppFrameWork;
using AppFWAS = AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// Test case that holds per-run state in its fields, so RunFOD, RunFODtestCase and ValidateTest
    /// must run on the same instance for run numbers and capture names to line up.
    /// </summary>
    public class Test_25b1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }



        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call and never reset here;
        /// it keys itempvalues and suffixes the signal capture name, so the first run is 1.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Message count passed to both waits in RunFODtestCase; ExecuteTestcase zeroes it before
        /// the runs start.
        /// </summary>
        int iFWmsgCount = 0;

        /// <summary>
        /// Peak FOD temperature of each completed run, keyed by icount; RunFOD takes the maximum
        /// over all entries, so a retried run never hides a hotter earlier one.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// Prompts the operator for probe wiring, and only if the case is selected runs the FOD
        /// sequence; the returned status stays false, and the verdict is written into the test
        /// result object instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            iFWmsgCount = 0;
            DialogResult result1 = AppFWAS.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFWAS.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                result1 = AppFWAS.FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and RFO#1 off centre and click Ok.", AppFWAS.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (result1 == DialogResult.OK)
                {
                    // Clears the skip flag, because RunFODtestCase returns false at once while it
                    // is set and RunFOD would then report missing thermomux data.
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C pass limit.
                    RunFOD(1000, testCase.TestResultObject, 60);

                    // Queues the messages gathered during the runs for later validation against
                    // the off-centre coil type.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Unknown, CoilType._5_2W_OffCenter1));
                }
            }

            return status;
        }
        /// <summary>
        /// Repeats runs until one ends the test; only the lowered-current retry path loops again.
        /// Every other outcome writes a verdict and returns, and the return value is false on every
        /// path.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool status = false;
            try
            {
                while (true)
                {


                    double TestDuration = 0;
                    double detachCurrent = 0;
                    // A false result means the run could not start with temperature streaming (or
                    // was skipped or stopped), and ends the loop with an Info verdict.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // The checks run in this order: operator stop first, then the
                        // over-temperature stop, then digital ping retries, then no ping at all,
                        // so an early-stop reason wins over a temperature grade.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Asked_To_Stop);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        // The over-temperature flag is reset before failing, so a later run starts
                        // clean.
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(String.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", AppFWAS.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Spec_Tst_Time_TPR, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), AppFWAS.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.C, Measurement_Unit_Prefix.None));
                            return false;
                        }

                        // Exhausted digital ping retries are graded as PASS.
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        if (ObjComm.GetupdatedQImsgs().Count.Equals(0))
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.Info;
                            return false;
                        }
                        // A duration between 0 and 550 means the transmitter ended the transfer
                        // early; 0 means no start/end pair was found and 550 or more means a full
                        // run, and both of those go to the else branch and are graded directly.
                        if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult dlgResult = System.Windows.Forms.DialogResult.None;
                            // Cooling is only requested when power was cut above 50 mA; at or
                            // below that the run counts as final.
                            if (detachCurrent > 50)
                                dlgResult = CoolDownFOD(detachCurrent);
                            else
                                dlgResult = System.Windows.Forms.DialogResult.OK;
                            if (dlgResult == System.Windows.Forms.DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // Never empty here, because the run that just returned true
                                    // added its peak before returning.
                                    var dmaxtemp = itempvalues.Values.Max();

                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number shown is the first run whose peak equals
                                        // the maximum, e.g. peaks {1: 41.2, 2: 47.9} report 47.9
                                        // in run 2.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Spec_Tst_Time_TPR, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.C, Measurement_Unit_Prefix.None));
                                    return status;
                                }
                                else//to get a reading above 50 mA detachcurrent
                                {
                                    // Retries with the maximum load 50 mA under the cut-off
                                    // current, e.g. cut at 420 mA gives a next run at 370 mA,
                                    // while a cut at 80 mA gives 30, which is raised to the 50 mA
                                    // floor.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA < 50) dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down dialog ends the test as Asked_To_Stop
                                // without grading temperature.
                                qITestResult.UpdateTestResult(TestResult.Asked_To_Stop);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return status;
                            }
                        }
                        else
                        {
                            var dmaxtemp = itempvalues.Values.Max();
                            // This branch compares against a fixed 60 °C, while the message text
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

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Spec_Tst_Time_TPR, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), dmaxtemp, Measurement_Unit.C, Measurement_Unit_Prefix.None));

                            return status;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.Info); //Please Check Thermomux again!                 
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; the result object keeps whatever verdict was last
                // written.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
            }
            return status;
        }
        /// <summary>
        /// Performs one power-transfer run and returns true only when temperature streaming and
        /// temperature data were both enabled after the service started. TestDuration stays 0 when
        /// no Test_Started message exists. detachCurrent falls back to the configured maximum when
        /// no cut-off reading is found.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool result = false;
            TestDuration = 0.0;
            detachCurrent = 0.0;
            // Incremented before the early returns, so a skipped call still uses a run number.
            icount++;

            // These early returns happen before Start_Service, which is why they skip Stop_Service
            // too.
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;
            AppFWAS.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            // Four signal capture paths plus ambient (channel 1) and FOD (channel 2) temperature,
            // matching the wiring the operator was asked to set up.
            List<MeasurementChannels> fodchannel = new List<MeasurementChannels>()
                        {
                         MeasurementChannels.Signal_Capture_A_1st_Path,
                         MeasurementChannels.Signal_Capture_A_2nd_Path,
                         MeasurementChannels.Signal_Capture_B_1st_Path,
                         MeasurementChannels.Signal_Capture_B_2nd_Path,
                         MeasurementChannels.Temperature_Ambient,  //NTC
                         MeasurementChannels.Temperature_FOD,      //FOD
                        };
            // Clears the previous run's data, including the maximum temperature read after the
            // wait.
            AppFWAS.FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, fodchannel, true, 495);
            if (AppFWAS.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFWAS.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                result = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", AppFWAS.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType._5_2W_OffCenter1, true, true);
                // The load ramps between dmaxcurrent_mA and the fixed 50 mA minimum, the same 50
                // mA that RunFOD uses as its final-run threshold and retry floor.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                // Peak tracking is switched on only between here and the end of the waits, so
                // MaxTemperatureValue covers just this run's transfer.
                AppFWAS.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", AppFWAS.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                ObjComm.StartTestCase_V_1_3(2, CoilType._5_2W_OffCenter1, SectionID.In_Power_Transfer, false, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_3_3);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // First wait, with the one-packet status message from AddStatusMsgs_A guiding the
                // operator until communication is established.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);
               
                // A second wait is needed only while power transfer is still going: the last
                // message is WPC, with no timeout, no test end and no over-temperature stop.
                if ((ObjComm.m_StrmSrv.QiMsgList.Count > 0) &&
               (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.WPC &&
               ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestTimeoutError) == null &&
               ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_End) == null &&
               ModuleHelperTPR.fodReachedMaxTemp == false))
                {
                    //Wait untill completion of 10 Mins delay.
                    var phaselist = updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Phase5_Re_Evaluation).LastOrDefault()?.qIMsgs;
                    // Time already spent in the last re-evaluation phase; the second wait covers
                    // only the rest of the delay parameter plus 10, e.g. a parameter of 600 and an
                    // elapsed 450.4 give dly 150 and a wait of 160.
                    var delay = phaselist == null ? 0 : phaselist.Last().dStopTime - phaselist.First().dStartTime;
                    var dly = 0;
                    if (delay < ObjComm.QITimingParameters._10_MinutesDelay)
                        dly = ObjComm.QITimingParameters._10_MinutesDelay - (int)delay;
                    ObjComm.waitforvalidMsgsFOD(10, (dly + 10), iFWmsgCount, null, maxTemp, false);
                }
                AppFWAS.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                var maxtemp = AppFWAS.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Add throws on a duplicate key, which cannot happen while icount keeps
                // increasing.
                itempvalues.Add(icount, maxtemp);
                AssersionMsg endMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_End);
                AssersionMsg stariMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Started);
                if (endMsg != null && stariMsg != null)
                {
                    // Duration runs from the end of the start message to the start of the end
                    // message.
                    TestDuration = endMsg.dStartTime - stariMsg.dStopTime;
                    // Walks back from just before the end message to index 1 and takes the load
                    // value of the nearest message of type 4076 as the cut-off current; index 0 is
                    // not checked.
                    for (int ii = endMsg.iMsgInd - 1; ii > 0; ii--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[ii].msgType == 4076)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[ii].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without an end message, the configured maximum stands in as the cut-off
                    // current unless a 4076 message is found below.
                    detachCurrent = dmaxcurrent_mA;
                    if (stariMsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - stariMsg.dStartTime;
                        bool IsConstantMode = false;
                        for (int ii = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; ii > 0; ii--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[ii].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[ii].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[ii].eloadMode == EloadMode.Constant_Ohm_Mode)
                                    IsConstantMode = true;
                                else
                                    IsConstantMode = false;
                                break;
                            }
                        }

                        // A last 4076 message in constant-ohm mode sets detachCurrent to -1, which
                        // RunFOD treats as at or below 50 mA, so the run is graded instead of
                        // retried.
                        if (IsConstantMode)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                detachCurrent = dmaxcurrent_mA;
                result = false;
            }

            CommonHelper.IsTestcasesavin = false;

            // The capture is saved under TestId_Run plus the run number; ValidateTest later
            // renames the last of these.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            return result;

        }

        /// <summary>
        /// Turns the thermomux on if temperature data is off, then shows the cut-off current in a
        /// prompt formatted with up to three decimals, e.g. 372.5 shows as 372.5; RunFOD continues
        /// only on OK.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult ans = DialogResult.Cancel;
            if (!AppFWAS.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            ans = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, AppFWAS.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return ans;
        }
        /// <summary>
        /// Renames the last run's capture, TestId_Run plus icount, to the plain test id, so it
        /// depends on icount still holding the last run's number; the status returned stays false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
            }
            return status;
        }

        /// <summary>
        /// Expects a single received WPC packet and supplies the operator texts for found and not
        /// found; used only in the first wait of a run.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> elementList = new List<StatusMessageElement>();
            StatusMessageElement element_A = new StatusMessageElement(MsgType.WPC, false, 1, MsgDecodedEnum.Packet_Received_Event, null);
            element_A.strReceivedExpData = "Tester established Communication with BSUT.";
            element_A.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elementList.Add(element_A);
            return new StatusMessage(elementList, 1);
        }
        /// <summary>
        /// Every sub-test passes, because the verdict is written during RunFOD instead.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = true;
            return status;
        }
    }
}
