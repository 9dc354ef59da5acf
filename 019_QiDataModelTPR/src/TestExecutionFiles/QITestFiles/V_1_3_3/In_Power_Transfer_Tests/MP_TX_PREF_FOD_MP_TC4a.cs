/*
 * Runs the foreign-object heating check for the MP reference coil. The load ceiling is derived
 * from the potential power setting instead of a fixed start. ExecuteTestcase computes MaxLoad
 * after the operator confirms placement, then repeats RUN_Load until a run is final. Each run
 * writes the potential power to the tester, enables both SRQ configurations, applies range offsets
 * and sets a load resistance of 12000 / MaxLoad × 1000 before waiting and grading the peak
 * temperature against 60 °C. A confirmed cool-down lowers MaxLoad by 50 for the next pass, and
 * after the loop both SRQ configurations are switched off.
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

    public class MP_TX_PREF_FOD_MP_TC4a : TCExecutionAbstract
    {
        /// <summary>
        /// Numbers the runs in the retry loop. Captures are stored as TestId_Run&lt;icount&gt;, and
        /// ValidateTest renames the one with the final count.
        /// </summary>
        int icount = 0;
        #region TCExecutionAbstract Interface
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck() { return true; }

        /// <summary>
        /// The 1250 initializer is replaced from PotentialPowerValue before the first run. MaxLoad
        /// then sets the load resistance, falls by 50 after each confirmed cool-down and ends
        /// retries once it is below 400.
        /// </summary>
        double MaxLoad = 1250;

        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // Streaming must be on for RUN_Load's thermomux check. It is switched off at the end
            // of this method whether or not placement was confirmed.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            int Iterations = 0;
            DialogResult FODThermoMsg = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            // Unselected test cases stop after the probe prompt.
            if (testCase.TestResultObject.m_IsSelected)
            {
                WebUIMessageReply RFO_Resp_TPR7 = FWAppObj.FWHost.ShowMessage("Please place RFO#1 off center in between TPR#MP3 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);


                if (RFO_Resp_TPR7.ResponseButton == ResponseButton.OK)
                {
                    // MaxLoad is recomputed from the potential power setting each time this point
                    // is reached, so the first run's resistance is 12000 / MaxLoad × 1000 based on
                    // that value.
                    MaxLoad = (LIB.QIHelper.PotentialPowerValue * 1000 / 12000) * 1000;
                    // Clears the shared skip flag so a value left from earlier test cases does not
                    // affect these runs.
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // Each pass that returns false has already lowered MaxLoad by 50. How many
                    // passes can occur depends on the computed start: from 1000 it would step down
                    // to 350.
                    while (true)
                    {
                        if (RUN_Load(testCase.TestResultObject, CoilType.RFO_MP_15, maxtemp: 60))
                        {
                            break;
                        }
                    }



                    #region Temprature Validation
                    // Adds the pre-power-transfer messages for later validation with no subtest or
                    // coil; ValidateSubTest returns true for every entry.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.None));
                    #endregion
                    // Turns both SRQ configurations off with the same byte value RUN_Load enabled
                    // them with. This is reached only after the retry loop, when placement was
                    // confirmed.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (int)(byte)LIB.QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (int)(byte)LIB.QIHelper.PotentialPowerValue);
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;

        }

        /// <summary>
        /// Performs one attempt and returns false only when another pass at a lower MaxLoad is
        /// wanted. Branches are tested in order: over-temperature, ping retries exceeded, no
        /// messages, wait succeeded, wait failed. Every exit stops the service under the run name.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool ret = false;
            icount++;
            #region Service and hardware configuration
            List<MeasurementChannels> Measurementchannels = new List<MeasurementChannels>() { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.Iout, MeasurementChannels.Vout, MeasurementChannels.AmbientTemperature, MeasurementChannels.InternalTemperature };
            // Starts the capture; the matching Stop_Service calls use TestId_Run<icount>, so
            // repeated attempts do not overwrite each other.
            ObjComm.Start_Service(testCase.TestId, Measurementchannels, isubsample: 495);
            // Both the stream flag and live thermomux data are needed. Otherwise the run is
            // UnExecuted with a setup hint and returns true, so no retry happens.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ret = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();//preparing Tester for test
                // Tester setup is done with the coil removed and is complete before
                // StartTestCase_V_1_3 is called.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.RFO_MP_15, ref_coil: true, IGNORELOADCONTROL: true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                // Peak tracking is armed here and read once the wait returns.
                QIHelper.IsFODTestEnabled = false;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                // Potential power, narrowed to a byte, is written to the tester and used to enable
                // both SRQ configurations before the case starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)LIB.QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (int)(byte)LIB.QIHelper.PotentialPowerValue);
	        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (int)(byte)LIB.QIHelper.PotentialPowerValue);
                ObjComm.StartTestCase_V_1_3(4, CoilType.RFO_MP_15, SectionID.SectionIPTMainPhaseID, true, false);
                // Offsets pair with ranges by position: 335 with 0, 500 with -0.3 and 750 with
                // -0.3. The resistance that follows uses double division: MaxLoad 1000 gives
                // 12000, 950 gives 12631 after truncation, and 400 gives 30000.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 335, 500, 750 }, new List<double>() { 0, -0.3, -0.3 });
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(((12000 / MaxLoad)) * 1000));
                #endregion
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                #region run
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The wait watches for the DIG_PMB status from AddStatusMsgs with the
                // _10_MinutesDelay parameter and maxtemp. Its result is only consulted after the
                // three shared-flag and message checks below.
                bool validation;
                //check for communication established
                validation = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), MaxTemp: maxtemp);

                // The list holds just this single peak, so Max() returns it unchanged.
                double result = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> ambientMax = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                ambientMax.Add(result);
                #region Log test results
                QITestResult MaxPower_Load = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // Shared flags are cleared before returning so the next run or test case starts
                // without them. These two outcomes set the parent result with no sub-result.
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
                    // An empty message list means no digital ping was seen. The old description is
                    // cleared so only this reason is recorded.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.UnExecuted;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }
                else if (validation == true)
                {
                    // Once MaxLoad is under 400, no further step remains and the peak decides PASS
                    // (at or below maxtemp) or FAIL.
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
                        // The cool-down prompt shows the current MaxLoad. OK reduces it by 50 and
                        // returns false to retry; any other answer records Aborted and ends the
                        // loop.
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
                    // A failed wait still grades the peak if power transfer was reached. That
                    // holds for an InPower DIG_PMB message, or when the message GetImmediateQImsg
                    // returns for the first LDR_STATUS is LDR_FROM_PRU.
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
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
                        // If power transfer never started, a Passed assertion message yields
                        // UnExecuted and its absence yields PASS.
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
        /// Shows cutOffCurrent formatted #0.###, so 950.5 shows as 950.5, and returns OK or Cancel
        /// from the operator. It turns the thermomux on first if temperature data is disabled.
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
        /// The single status entry expects one DIG_PMB message with the given decoded value and
        /// supplies the texts shown while it is received or still missing.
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
                // Only the last run's capture is renamed to the plain test id. Errors are written
                // to the debug log instead of propagating.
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
