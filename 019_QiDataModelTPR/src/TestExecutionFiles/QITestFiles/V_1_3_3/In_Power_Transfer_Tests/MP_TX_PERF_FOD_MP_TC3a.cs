/*
 * Runs an in-power-transfer foreign-object heating test against a base station with a thermomux
 * attached, and grades the hottest temperature the foreign object reached. ExecuteTestcase prompts
 * the tester about the setup and derives a starting load from the potential power. It then calls
 * RUN_Load repeatedly until that method reports completion. Each RUN_Load pass configures the
 * tester, runs one capture, and either records a result or, after a cool-down prompt, lowers the
 * shared MaxLoad by 50 for the next pass. The icount field numbers each pass so captures get
 * distinct names, and ValidateTest renames the last of them.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_PERF_FOD_MP_TC3a : TCExecutionAbstract
    {
        /// <summary>
        /// Shared across RUN_Load passes. ExecuteTestcase overwrites this initial value before the
        /// first pass, and each pass that ends with a cool-down OK lowers it by 50.
        /// </summary>
        private double MaxLoad = 1250;
        /// <summary>
        /// Incremented once per RUN_Load call and appended as "_Run&lt;n&gt;" to capture names, so
        /// every pass stops its service under its own name.
        /// </summary>
        int icount = 0;
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns true, so nothing here blocks execution.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool isDone = false;

            // RUN_Load requires this flag and TemperatureDataEnabled to both be set before it runs
            // a pass; otherwise it records an Error.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            int Load = 0;

            DialogResult d = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux."
                        , FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // Unselected test cases skip the whole run and only toggle the temperature stream off
            // again.
            if (testCase.TestResultObject.m_IsSelected)
            {

                WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#MP3 coil and RFO#1 and click Ok.","",""
                    , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                if (reply.ResponseButton == ResponseButton.OK)
                {
                    // With PotentialPowerValue 5 this gives 5 * 1000 / 12000 * 1000 ≈ 416.67,
                    // which RUN_Load later turns into a load setting of 12000 / 416.67 * 1000 =
                    // 28800.
                    MaxLoad = (QIHelper.PotentialPowerValue) * 1000d / 12000d * 1000d;

                    // Reset before the loop so no earlier skip state carries over into these
                    // passes.
                    CommonHelper.IsSkip_testCase = false;
                    while(true)
                    {
                        // RUN_Load returns false only when the tester confirms cool-down at a load
                        // of 400 or more. Each OK therefore repeats the pass with MaxLoad 50
                        // lower, e.g. 416.67 then 366.67, and the second pass finalises because it
                        // is below 400.
                        if(RUN_Load(testCase.TestResultObject, CoilType.TPR_MP3_A23_v1_5_A26, 60))
                          break;
                    }

                    //Disable 10V limit
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                    // Undoes the limit that RUN_Load enables on every pass, so later tests start
                    // without it.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);

                    // Registers the messages gathered during the passes for sub-test validation
                    // under this compliance sub-test, with no coil tied to them.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum._05_1_1_36, CoilType.null_coil));
                }
            }

            // Turned off only after the loop, so every pass sees the stream enabled.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;

            return isDone;
        }

        /// <summary>
        /// Runs one capture at the current MaxLoad and returns true once a final result has been
        /// written to qITestResult. It returns false only to request another pass at a reduced
        /// load. maxtemp is the pass limit for the foreign object's peak temperature.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool isDone = false;
            icount++;

            List<MeasurementChannels> meass = new List<MeasurementChannels> { MeasurementChannels.PowerTransmitter_InverterVoltage, MeasurementChannels.PowerTransmitter_InverterCurrent,
                MeasurementChannels.PowerTransmitter_TxCoilVRMSVoltage, MeasurementChannels.PowerTransmitter_TxCoilIRMS_Current,
                MeasurementChannels.PowerTransmitter_MaxFOD_Temperature, MeasurementChannels.PowerTransmitter_AmbientTemperature};
            // Starts streaming the listed channels, which include the foreign-object and ambient
            // temperatures read later in this method.
            ObjComm.Start_Service(testCase.TestId, meass, true, 495);

            #region -- Temperature Data Enable Check --
            //Check if Temperature stream is enabled or not for current execution loop
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                // Every exit from this branch returns true except the cool-down OK path, which
                // resets this value to false.
                isDone = true;

                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok."
                  , FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                // Clears the previous run, then selects the coil and sets the reference Q-factor
                // and resonance before any power settings are written.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);

                // Peak tracking is switched on here and read back after the wait, so
                // MaxTemperatureValue covers only this pass.
                QIHelper.IsFODTestEnabled = false;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue); //Potential power

                //Enable 10V limit
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (byte)QIHelper.PotentialPowerValue);

                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok."
                   , FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                ObjComm.StartTestCase_V_1_3(4, coil, SectionID._05_Power_Transfer_Phase);

                // Pairs the three thresholds index by index with the three offsets; both lists
                // must keep the same length.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 335, 500,750 }, new List<double>() { 0, -0.3, -0.3 });
                // Converts the current MaxLoad into the load setting with the inverse of the
                // formula in ExecuteTestcase, truncated to an int.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(12000 / MaxLoad * 1000));

                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Blocks until the expected messages from AddStatusMsgs arrive, the wait ends, or
                // the temperature reaches maxtemp. The outcome flags checked below are set during
                // this wait.
                bool isValid = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);

                // Read before tracking is disabled on the next lines, so the value is the peak for
                // this pass.
                double maxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
               
                // Holds only the single peak reading taken here, so its Max() equals maxTemp.
                List<double> temps = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                temps.Add(maxTemp);

                var FODResultObj = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;

                // The branches are checked in order: an over-temperature stop, then exceeded ping
                // retries, then no messages at all, then the normal outcome.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // This flag and DigitalPingMaxRetry are shared and are cleared as soon as they
                    // are read, so a later pass or test does not see them still set.
                    ModuleHelperTPR.fodReachedMaxTemp = false;

                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, IOPDeatchHandle: false);
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                    // Uses the time of the first captured message as the measurement timestamp.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Max_Temp_of_the_Foreign_Object, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.degC, Measurement_Unit_Prefix.None));
                    return true;

                }

                else if (CommonHelper.DigitalPingMaxRetry)
                {

                    // Exceeding digital-ping retries is recorded as PASS with that description,
                    // not as a temperature result.
                    CommonHelper.DigitalPingMaxRetry= false;

                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, IOPDeatchHandle: false);
                    qITestResult.TestResult = TestResult.PASS;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;

                }
                else if (!ObjComm.GetupdatedQImsgs().Count.Gtz()) //for help refer FOD_EXT_REF_02.
                {

                    // The description is cleared before updating because no digital ping was seen
                    // at all. This outcome is recorded as Error rather than graded.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.Error;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, IOPDeatchHandle: false);
                    return true;
                }
                else if (isValid)
                {
                    // Below 400 the peak temperature is graded and the loop ends; at 400 or above
                    // the tester cools the object and the pass is repeated 50 lower.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, IOPDeatchHandle: false);

                        double maxval = temps.Max();
                        // The check passes at exactly maxtemp, e.g. a 60.0 peak against a limit of
                        // 60.
                        if (maxval <= maxtemp)
                        {
                            FODResultObj.UpdateTestResult(TestResult.PASS);
                            FODResultObj.UpdateTestDesc("FO reached Max temperature of :" + maxval.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {

                            FODResultObj.UpdateTestResult(TestResult.FAIL);
                            FODResultObj.UpdateTestDesc("FO reached Max temperature of :" + maxval.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Max_Temp_of_the_Foreign_Object, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), temps.Max(), Measurement_Unit.degC, Measurement_Unit_Prefix.None));

                        qITestResult.AddTest(FODResultObj);

                        isDone = true;
                        return isDone;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, IOPDeatchHandle: false);
                        DialogResult d = DialogResult.None;

                        // The prompt displays the current MaxLoad; only OK continues the loop, and
                        // any other reply aborts.
                        d = CoolDownFOD(MaxLoad);

                        if (d == DialogResult.OK)
                        {
                            // The lowered value is kept in the field and used by the next pass's
                            // load setting.
                            MaxLoad -= 50;
                            isDone = false;
                            return isDone;
                        }
                        else
                        {
                            // The result is recorded on the sub-result; the parent result is not
                            // changed directly.
                            FODResultObj.UpdateTestResult(TestResult.Aborted_by_tester);
                            FODResultObj.UpdateTestDesc("Test aborted !");

                            qITestResult.AddTest(FODResultObj);
                            isDone = true;
                            return isDone;
                        }
                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, IOPDeatchHandle: false);

                    // Used when the wait did not succeed. The temperature is still graded if the
                    // transmitter sent calibration-phase ping responses or answered the first CEPT
                    // with a NAK.
                    var calibrationPings = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.DIG_PING_RESPONSE && x.phaseType == Phase_Type.Calibration_Phase);
                    var ceptMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.CEPT);
                    bool nakAfterCept = false;
                    if (ceptMsg != null)
                    {
                        // Takes the decoded message that immediately follows the first CEPT; only
                        // a NAK sets the flag.
                        var nextMsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, ceptMsg, false, MsgDecodedEnum.QIDataDecodedMessage); //2298 PTX test suite_1.3_r12.3 pg no.
                        if (nextMsg != null && nextMsg.msgType == MsgType.NAK)
                            nakAfterCept = true;
                    }

                    // With neither calibration pings nor a NAK after CEPT, power transfer was not
                    // reached, and no temperature is graded.
                    if (calibrationPings.Count.Gtz() | nakAfterCept)
                    {
                        double maxval = temps.Max();
                        if (maxval <= maxtemp)
                        {
                            FODResultObj.UpdateTestResult(TestResult.PASS);
                            FODResultObj.UpdateTestDesc("FO reached Max temperature of :" + maxval.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {

                            FODResultObj.UpdateTestResult(TestResult.FAIL);
                            FODResultObj.UpdateTestDesc("FO reached Max temperature of :" + maxval.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Max_Temp_of_the_Foreign_Object, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), maxval, Measurement_Unit.degC, Measurement_Unit_Prefix.None));
                    }
                    else
                    {
                        // A framework assertion that the test completed with an error turns that
                        // outcome into Error; otherwise it is recorded as PASS.
                        var Assmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Test_case_completed_with_error.ToString());
                        if (Assmsg != null)
                            FODResultObj.UpdateTestResult(TestResult.Error);
                        else
                            FODResultObj.UpdateTestResult(TestResult.PASS);

                        FODResultObj.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                }

                // Reached by the three grading paths above that do not return early.
                qITestResult.AddTest(FODResultObj);

                isDone = true;
                return isDone;
            }
            #endregion

            else
            {
                // Runs when the thermomux gave no data or the stream flag was off. The pass is
                // finalised as Error, so the loop in ExecuteTestcase stops.
                isDone = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, IOPDeatchHandle: false);
                // Test status to error.
                qITestResult.UpdateTestResult(TestResult.Error);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");

                return isDone;
            }
        }

        /// <summary>
        /// Turns the thermomux on if its data is not flowing, so the tester can watch the object
        /// cool. It then returns the tester's choice, where OK means retry and Cancel means skip.
        /// The parameter is shown in the prompt text.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            // Used when the prompt returns nothing else.
            DialogResult d = DialogResult.Cancel;

            //Capture data from Thermomux for completion
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            d = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA "
                        + "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return d;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> goodStatusMessage = new List<StatusMessageElement>();

            // Expects one digital-ping response, with messages telling the tester whether
            // communication was established or the coil needs adjusting.
            goodStatusMessage.Add(new StatusMessageElement(MsgType.DIG_PING_RESPONSE, false, 1, MsgDecodedEnum.QIDataDecodedMessage)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            });

            // Wraps the single expected message with a required count of 1 for the wait in
            // RUN_Load.
            return new StatusMessage(goodStatusMessage, 1);
        }

        public override bool ValidateTest()
        {
            bool result = false;

            try
            {
                // Renames the capture from the last pass, numbered by icount, to the bare test id.
                // Any failure is logged and not rethrown.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run"+ icount, testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Accepts every sub-test without checking the packet data.
            return true;
        }
    }
}
