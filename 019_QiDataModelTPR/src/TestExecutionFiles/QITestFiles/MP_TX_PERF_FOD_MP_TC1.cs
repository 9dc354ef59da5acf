/*
 * Runs a foreign-object heating test on a Full coil, repeating the run at a lower load until a
 * verdict is reached. ExecuteTestcase asks the operator to wire the thermomux and place the
 * object, then calls RUN_Load in a loop until it returns true. Each RUN_Load run starts a capture
 * service, sets up the tester coil and a load derived from MaxLoad, waits for Qi messages while
 * the peak temperature is tracked, and turns the outcome into a result. MaxLoad and icount are
 * instance fields kept between runs: MaxLoad falls by 50 after each confirmed cool-down, and
 * icount names each run's capture so ValidateTest can rename the last one.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles
.V_1_3_3.In_Power_Transfer_Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using AppFrameWork;
    using LordeLix;
    using QiDataResultsModel;

    using TestResult = AppFrameWork.TestResult;

    public class MP_TX_PERF_FOD_MP_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }


        /// <summary>
        /// MaxLoad starts at 1000 and only drops by 50 per retry in RUN_Load; it sets the full-load
        /// resistance and selects the verdict branch. icount counts RUN_Load calls and suffixes
        /// capture names as "_Run1", "_Run2" and so on.
        /// </summary>
        private int MaxLoad = 1000; int icount = 0;
        /// <summary>
        /// The temperature stream is switched on first because RUN_Load skips the test unless both
        /// the stream and thermomux data are enabled; it is switched off again after the loop on
        /// every path, including when the case is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool retValue = false;

            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            int flag = 0;

            DialogResult dr1 = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName,MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            // Probe wiring is requested even for an unselected case; only a selected case reaches
            // the object placement prompt and the load runs.
            if (testCase.TestResultObject.m_IsSelected)
            {                
                WebUIMessageReply msg1 = FWAppObj.FWHost.ShowMessage("Please place RFO#1 in between TPR#7 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                if (msg1.ResponseButton == ResponseButton.Button1)
                {
                    CommonHelper.IsSkip_testCase = false;

                    // RUN_Load returns false only after the operator confirms cool-down with
                    // MaxLoad at 400 or more, and each such return lowers MaxLoad by 50. From 1000
                    // that allows at most 13 false returns (1000 down to 400), so the 14th call at
                    // 350 ends the loop.
                    while (true)
                    {
                        if (RUN_Load(testCase.TestResultObject, CoilType.Full, 60))
                            break;
                    }

                    // Queued only after the load loop has finished, so it uses the messages from
                    // the last run.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Low, CoilType.A11));
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;


            return retValue;
        }
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool flag = false;
            // Incremented before the service starts so that this run's Start_Service and every
            // Stop_Service call in the branches below share one "_Run" suffix.
            icount++;
            {
                List<MeasurementChannels> measurementChannels = new List<MeasurementChannels>(new MeasurementChannels[] { MeasurementChannels.Iinalldomains, MeasurementChannels.Vin, MeasurementChannels.VCoil, MeasurementChannels.Ichip, MeasurementChannels.Coiltemparature, MeasurementChannels.FOiltemparature });

                ObjComm.Start_Service(testCase.TestId, measurementChannels, true, 495);

                // Both flags are needed: the stream flag is set by ExecuteTestcase, and without
                // thermomux data the run goes straight to the SKIPPED branch at the end.
                if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                {
                    flag = true;
                    // Assersion msgs will be verified in this step

                    /***********************************
                     *     STEPS :                     *
                     ***********************************/

                    /*  1. Remove the Coil from Base Station
                     *  2. Select Full Spec(Max Power) Coil
                     *  3. Start BSUT Mode and Place the Coil
                     *  4. Apply Full Load to Coil
                     *  5. Wait for any Qi Messages like Digital Or Analog Ping, NAK, etc. and check FOD Temp.
                     *  6. When FOD reaches 60 deg, exit FOD test case and check for any asser msg
                     */

                    ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName,
                                    MessageBoxButtons.OK, true);
                    // Tester setup happens with the coil removed, between the two placement
                    // prompts, so the Full coil, reference Q and resonance settings are in place
                    // before the coil goes back on with the object.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Full, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);

                    // Max-temperature tracking is switched on here and read and switched off right
                    // after the wait below, so the peak covers only this run.
                    QIHelper.IsFODTestEnabled = false;
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                    ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                    ObjComm.StartTestCase_V_1_3(3, CoilType.Full, SectionID.PTx_Full_Load_Perf__FOD__Sec_13,
                                               true, false,
                                               null,
                                               false, -1, false, 0, false, false, -1,
                                               AppFrameWork.QISpecVersion.Version1_3_3);

                    // The resistance is 5000 / MaxLoad * 1000, truncated to int: MaxLoad 1000
                    // gives 5000, 950 gives 5263 (from 5263.16), and 350 gives 14285, so each
                    // retry raises the resistance.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(5000d / MaxLoad * 1000d));

                    ObjComm.HwCoilAction(testCase.TestCaseEnum);

                    // The wait gets a ten-minute delay parameter, the single-element status list
                    // from AddStatusMsgs and the temperature limit; its result only matters in the
                    // fodRecvd branch.
                    bool fodRecvd = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);

                    // Captured before tracking is disabled on the next lines; temp1 holds just
                    // this one value, so temp1.Max() below equals max1.
                    double max1 = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    List<double> temp1 = new List<double> { };
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                    temp1.Add(max1);

                    QITestResult TestCasetempResult = new QITestResult("FOD Temperature check");

                    CommonHelper.IsTestcasesavin = false;

                    // The checks run in a fixed order: forced stop on high temperature, digital
                    // ping retries, no Qi messages, then the FOD result. Every branch stops the
                    // service under this run's name before it returns.
                    if (ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        // The shared flag is cleared before returning so a later run or test case
                        // does not see the old forced stop.
                        ModuleHelperTPR.fodReachedMaxTemp = false;

                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc(
                            string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)",
                                FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);

                        // The timestamp is the start time of the first captured Qi message; the
                        // null-conditional chain passes null when there is no stream service or
                        // the list is empty.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Ambientemperature, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.degreeCelsius, Measurement_Unit_Prefix.None));

                        return true;
                    }
                    else if (CommonHelper.DigitalPingMaxRetry)
                    {
                        // Cleared for the same reason as fodReachedMaxTemp, so the next run starts
                        // without the old retry state.
                        CommonHelper.DigitalPingMaxRetry = false;

                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                        qITestResult.TestResult = TestResult.Warning;

                        qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);

                        return true;
                    }
                    else if (!(ObjComm.GetupdatedQImsgs().Count > 0))
                    {
                        // The description is emptied first so the skip reason is the only text
                        // UpdateTestDesc adds to it.
                        qITestResult.TestDesc = "";

                        qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);

                        qITestResult.TestResult = TestResult.SKIPPED;

                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);

                        return true;
                    }
                    else if (fodRecvd)
                    {
                        // Reached only after MaxLoad has dropped below 400, which from 1000 is 350
                        // after 13 cool-down retries; at that point a verdict is recorded instead
                        // of another retry.
                        if (MaxLoad < 400) // lower range for current limit (Typical=200 and Max=400) - (1.1-2.0 mohm of 125 khz = 120 mA min to 200 mA max)
                        {
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);

                            // The comparison includes the limit: with maxtemp 60, a peak of 60.0
                            // passes and 60.01 fails.
                            var max = temp1.Max();
                            // update verdict
                            if (max <= maxtemp)
                            {
                                TestCasetempResult.UpdateTestResult(TestResult.PASS);
                                TestCasetempResult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }
                            else
                            {
                                TestCasetempResult.UpdateTestResult(TestResult.FAIL);
                                TestCasetempResult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Ambientemperature, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), max, Measurement_Unit.degreeCelsius, Measurement_Unit_Prefix.None));

                            // Temperature verdicts are added as a sub-result of the run result
                            // passed in, not written directly onto it.
                            qITestResult.AddTest(TestCasetempResult, true);
                            flag = true;
                            return flag;
                        }
                        else
                        {
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);

                            DialogResult dr = DialogResult.None;
                            // The operator's answer decides whether this run ends the loop; the
                            // service has already been stopped so the next run can start a new
                            // capture.
                            dr = CoolDownFOD(MaxLoad);

                            if (dr == DialogResult.OK)
                            {
                                // For example, 1000 becomes 950, and the next RUN_Load call sets
                                // the resistance to 5263.
                                MaxLoad -= 50;
                                flag = false;
                                return flag;
                            }
                            else
                            {
                                // Any answer other than OK, which includes Cancel, ends the test
                                // as SKIPPED.
                                TestCasetempResult.UpdateTestResult(TestResult.SKIPPED);
                                TestCasetempResult.UpdateTestDesc("Test aborted !", -1);

                                qITestResult.AddTest(TestCasetempResult, true);
                                flag = true;
                                return flag;
                            }
                        }
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);

                        // Power-signaling messages seen in the negotiation phase count as evidence
                        // that power transfer was reached, the same as an acknowledged PID update
                        // below.
                        List<QIMsg> lstpows = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.PowerTransmitterSignalingState && x.phaseType == Phase_Type.NegoNBack_Phase);
                        QIMsg PidUpdMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.PID_UpdateMeasurement);
                        bool pidpass = false;
                        if (PidUpdMsg != null)
                        {
                            // Only the message straight after the PID update is checked; pidpass
                            // is set only when that message is an ACK.
                            QIMsg immPW = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, PidUpdMsg, false, MsgDecodedEnum.ADM_FOD_Detected);
                            if (immPW != null && immPW.msgType == MsgType.ACK) pidpass = true;
                        }

                        // The non-short-circuit OR is harmless here because both operands are
                        // plain values computed above.
                        if ((lstpows.Count > 0) | pidpass)
                        {
                            var max = temp1.Max();
                            // update verdict
                            if (max <= maxtemp)
                            {
                                TestCasetempResult.UpdateTestResult(TestResult.PASS);
                                TestCasetempResult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }
                            else
                            {
                                TestCasetempResult.UpdateTestResult(TestResult.FAIL);
                                TestCasetempResult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Ambientemperature, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), max, Measurement_Unit.degreeCelsius, Measurement_Unit_Prefix.None));
                        }
                        else
                        {
                            // assert msg
                            AssersionMsg asersionMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.ErrorState.ToString());

                            // Without power transfer, a firmware assertion flagged as ErrorState
                            // makes the sub-result SKIPPED, and its absence makes it PASS; both
                            // get the description on the next line.
                            if (asersionMsg != null)
                                TestCasetempResult.UpdateTestResult(TestResult.SKIPPED);
                            else
                                TestCasetempResult.UpdateTestResult(TestResult.PASS);

                            TestCasetempResult.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);
                        }
                        qITestResult.AddTest(TestCasetempResult, true);
                        flag = true;
                        return flag;
                    }
                }
                else
                {
                    // Returning true here also ends the ExecuteTestcase loop, so a run without
                    // thermomux data is not retried.
                    flag = true;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                    qITestResult.UpdateTestResult(TestResult.SKIPPED);
                    qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                    return flag;
                }
            }
        }
        /// <summary>
        /// Asks the operator to wait for the object to reach ambient temperature; the returned
        /// button decides in RUN_Load whether another run follows at a lower load. The value is
        /// formatted with "#0.###", so 1000 shows as "1000".
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {

            DialogResult dr = DialogResult.Cancel;

            // Thermomux capture is re-enabled only when it is off, so the cool-down can be watched
            // on the live temperature data.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            dr = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName,
                                                MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return dr;
        }
        /// <summary>
        /// Builds the single status entry passed to the FOD wait: a power-signaling message decoded
        /// as ADM_FOD_Detected, with the texts to show when it has or has not been received yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement statusMsg = new StatusMessageElement(MsgType.PowerTransmitterSignalingState, false, 1, MsgDecodedEnum.ADM_FOD_Detected, null);
            statusMsg.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(statusMsg);
            return new StatusMessage(elements, 1);
        }
        /// <summary>
        /// Renames the capture from the last run, which is named with the current icount, to the
        /// plain test id; any exception is only written to the debug log.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;

            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retValue;
        }
        /// <summary>
        /// Returns true without checking the helper, so a sub-test never fails here; the verdicts
        /// are set inside RUN_Load.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }


    }
}
