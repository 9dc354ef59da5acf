/*
 * Runs a foreign-object heating check on a base station under test. The operator wires the
 * thermomux probes and places a reference object off center, then RUN_Load is repeated until it
 * reports a final outcome. Each run starts a measurement service, configures the tester coil and a
 * load resistance derived from MaxLoad, waits for communication while peak temperature is tracked,
 * and grades that peak against 60 °C. When the wait succeeds and MaxLoad is still 400 or more,
 * CoolDownFOD asks the operator to let the object cool; on OK, MaxLoad drops by 50 and the loop
 * runs again. icount names each run's signal capture, and ValidateTest renames the last one to the
 * test id.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LIB = LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// This test  TC no: 4 Foreign Object With Protection 
    /// Part of  IPT TPR Auto controller.
    /// This file belongs to the 2.1.1.2.1 version of the TPR Specification
    /// tag in TPR Spec latest QI-TX-INPOWER-PHASE-42, QI-TX-ENDPOWER-PHASE-07
    /// </summary>

    public class MP_TX_PREF_FOD_MP_TC4 : TCExecutionAbstract
    {
        /// <summary>
        /// Counts RUN_Load calls across the retry loop. Each run's capture is saved as
        /// TestId_Run&lt;icount&gt;, so the first is _Run1, and ValidateTest uses the final value
        /// to find the last capture.
        /// </summary>
        int icount = 0;
        #region TCExecutionAbstract Interface
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck() { return true; }
        /// <summary>
        /// Load step, shown by CoolDownFOD in mA. It sets the load resistance in RUN_Load, is
        /// lowered by 50 after each confirmed cool-down, and ends retries once it is below 400.
        /// Starting at 1000, the runs use 1000, 950, … 400, 350, so at most 14 runs reach the
        /// cool-down branch.
        /// </summary>
        int MaxLoad = 1000;

        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // RUN_Load's first check needs both this flag and TemperatureDataEnabled. The flag is
            // cleared again at the end even when the operator does not confirm placement.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            DialogResult FODThermoMsg = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            // Only a selected test case is run; otherwise nothing follows the probe prompt.
            if (testCase.TestResultObject.m_IsSelected)
            {
                WebUIMessageReply RFO_Resp_TPR7 = FWAppObj.FWHost.ShowMessage("Please place RFO#1 off center in between TPR#7 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);


                if (RFO_Resp_TPR7.ResponseButton == ResponseButton.OK)
                {
                    // Resets the shared skip flag before the first run so that state from an
                    // earlier test case does not carry into this one.
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // RUN_Load returns false only after the operator confirms a cool-down, by
                    // which point MaxLoad is already 50 lower, so each extra pass runs with the
                    // reduced value.
                    while (true)
                    {
                        if (RUN_Load(testCase.TestResultObject, CoilType.RFO_1, maxtemp: 60))
                        {
                            break;
                        }
                    }



                    #region Temprature Validation
                    // Queues the messages captured before power transfer for later validation,
                    // with no compliance subtest or coil; ValidateSubTest accepts every entry.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.None));
                    #endregion
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;

        }

        /// <summary>
        /// Performs one run and returns true when the outcome is final, or false to request another
        /// pass. The branches are tested in order: over-temperature stop, ping retries exceeded, no
        /// messages at all, wait succeeded, wait failed. The first match decides the result, and
        /// each stops the service under the run name.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool ret = false;
            icount++;
            #region Service and hardware configuration
            List<MeasurementChannels> Measurementchannels = new List<MeasurementChannels>() { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.Iout, MeasurementChannels.Vout, MeasurementChannels.AmbientTemperature, MeasurementChannels.InternalTemperature };
            // Starts streaming the listed channels. Every return path stops the service under
            // TestId_Run<icount>, so each attempt keeps its own capture.
            ObjComm.Start_Service(testCase.TestId, Measurementchannels, isubsample: 495);
            // Without live thermomux data the peak cannot be graded, so the else branch marks the
            // run UnExecuted and returns true, ending the retry loop.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ret = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();//preparing Tester for test
                // Coil, reference Q factor and resonance are configured while the coil is off the
                // base station, before the case is started below.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.RFO_1, ref_coil: true, IGNORELOADCONTROL: true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                // Clears the FOD flag set in ExecuteTestcase and arms peak-temperature tracking;
                // the peak is read into result after the wait and tracking is then disarmed.
                QIHelper.IsFODTestEnabled = false;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(3, CoilType.RFO_1, SectionID.SectionIPTMainPhaseID, true, false);
                // Resistance is 5000 / MaxLoad × 1000, truncated to int: MaxLoad 1000 gives 5000,
                // 950 gives 5263 and 350 gives 14285, so each retry raises the resistance.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, ((int)((5000 / (double)MaxLoad) * 1000)));
                #endregion
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                #region run
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The wait uses the _10_MinutesDelay timing parameter and the DIG_PMB status from
                // AddStatusMsgs, and checks the temperature against maxtemp. Its bool, together
                // with the shared flags tested below, picks the branch.
                bool validation;
                //check for communication established
                validation = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), MaxTemp: maxtemp);

                // ambientMax only ever holds this one peak, so each Max() below is this reading.
                double result = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> ambientMax = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                ambientMax.Add(result);
                #region Log test results
                QITestResult MaxPower_Load = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // The high-temperature and ping-retry flags are shared and are reset here so a
                // later run does not see them. Both outcomes set the parent result directly
                // instead of adding a sub-result.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc("Tester Force stopped Testcase due to reading high temperature (" + FWAppObj.FWHost.RTDataManager.MaxTemperatureValue + "°C)");
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry)
                {
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.PASS;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;
                }
                else if (!(ObjComm.GetupdatedQImsgs().Count > 0))
                {
                    // No captured Qi messages means the base station never started a digital ping.
                    // The description is cleared first so only this text remains, and the run is
                    // UnExecuted.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.UnExecuted;
                    return true;
                }
                else if (validation == true)
                {
                    // Below 400 the load steps are used up, so the peak is graded and the run
                    // ends. With maxtemp 60, a peak of 60.0 passes and 60.001 fails.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        if (ambientMax.Max() <= maxtemp)
                        {
                            MaxPower_Load.UpdateTestResult(TestResult.PASS);
                            MaxPower_Load.UpdateTestDesc("FO reached Max temperature of :" + ambientMax.Max().ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            MaxPower_Load.UpdateTestResult(TestResult.FAIL);
                            MaxPower_Load.UpdateTestDesc("FO reached Max temperature of :" + ambientMax.Max().ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        qITestResult.AddTest(MaxPower_Load, true);
                        ret = true;
                        return ret;
                    }
                    else
                    {
                        // After the service stops, the operator is asked to let the object cool.
                        // OK lowers MaxLoad by 50 and returns false so ExecuteTestcase repeats;
                        // any other reply records Aborted and ends.
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        DialogResult res = DialogResult.None;
                        res = CoolDownFOD(MaxLoad);
                        if (res == DialogResult.OK)
                        {
                            MaxLoad -= 50;
                            ret = false;
                            return ret;
                        }
                        else
                        {
                            MaxPower_Load.UpdateTestResult(TestResult.Aborted);
                            MaxPower_Load.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(MaxPower_Load, true);
                            ret = true;
                            return ret;
                        }

                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    // When the wait fails, the peak is still graded if the transmitter reached
                    // power transfer. That holds for any DIG_PMB message in the InPower phase, or
                    // when the message GetImmediateQImsg returns for the first LDR_STATUS is
                    // LDR_FROM_PRU.
                    var InPower = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.DIG_PMB && x.phaseType == Phase_Type.InPower);
                    var ldrQi = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.LDR_STATUS);
                    bool Power_loss = false;
                    if (ldrQi != null)
                    {
                        var QiMsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, ldrQi, false, MsgDecodedEnum.DIG_PMB_VRECTSHOWS_NearOVP_HalfVRECTDCIN);
                        if (QiMsg != null && QiMsg.msgType == MsgType.LDR_FROM_PRU) Power_loss = true;
                    }
                    if (InPower.Count() > 0 || Power_loss)
                    {
                        if (ambientMax.Max() <= maxtemp)
                        {
                            MaxPower_Load.UpdateTestResult(TestResult.PASS);
                            MaxPower_Load.UpdateTestDesc("FO reached Max temperature of :" + ambientMax.Max().ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            MaxPower_Load.UpdateTestResult(TestResult.FAIL);
                            MaxPower_Load.UpdateTestDesc("FO reached Max temperature of :" + ambientMax.Max().ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                    }
                    else
                    {
                        // Without power transfer, an assertion message reading Passed makes the
                        // sub-result UnExecuted; with none it is PASS. The description is the same
                        // either way.
                        var assMsglist = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Passed.ToString());
                        if (assMsglist != null)
                            MaxPower_Load.UpdateTestResult(TestResult.UnExecuted);
                        else
                            MaxPower_Load.UpdateTestResult(TestResult.PASS);
                        MaxPower_Load.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(MaxPower_Load, true);
                    ret = true;
                    return ret;
                }
                #endregion
            }
            else
            {
                ret = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.UnExecuted);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return ret;
            }
        }
        #endregion
        /// <summary>
        /// Prompts the operator after a cut-off and returns the chosen button. It shows
        /// cutOffCurrent with format #0.###, so 950 shows as 950. The thermomux is re-enabled first
        /// when temperature data is off.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult res = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            res = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return res;
        }
        #region StatusMessage
        /// <summary>
        /// Builds the status watched during the wait. It holds one expected DIG_PMB message with
        /// the given decoded value, plus the texts shown once it is received or while it is still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgList = new List<StatusMessageElement>() {
                new StatusMessageElement(
                    MsgType.DIG_PMB, false, 1, MsgDecodedEnum.DIG_PMB_VRECTSHOWS_NearOVP_HalfVRECTDCIN,
                null) { strReceivedExpData = "Tester established Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" }};

            StatusMessage statusmessage2 = new StatusMessage(msgList, 1);
            return statusmessage2;
        }
        #endregion
        #region Validation
        public override bool ValidateTest()
        {
            bool retval = false;
            try
            {
                // Renames the last run's capture, TestId_Run<icount>, to the plain test id, while
                // earlier runs keep their numbered names. A failure is logged, not rethrown.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retval;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        #endregion
    }
    #endregion
}
