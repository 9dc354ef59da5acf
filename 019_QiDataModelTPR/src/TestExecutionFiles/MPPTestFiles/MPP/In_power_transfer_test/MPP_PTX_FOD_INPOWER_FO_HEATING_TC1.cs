/*
 * Runs an in-power foreign-object heating test. It guides the operator through setup, streams the
 * ambient and FO temperature channels, and holds until both readings are within 20–25°C, unless
 * the ambient check is turned off in the project configuration. It then drives the MPP load phase
 * with In_Power and FOD interactions and waits out the heating run. ExecuteTestcase fills
 * qIvalidationhelpers and Is_testInconclusive_exec, and ValidateTest reads both, so execution must
 * come first. ValidateSubTest checks that Power Transfer was reached, compares the FOD offset with
 * 101 mW, and passes the temperature result only when the tracked maximum stays at or below 85°C.
 */
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    #region USING DIRECTIVES

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using AppFrameWork;
    using TelroTraTPR;
    using QiDataModelTPR;
    using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
    using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
    using QiDataResultsModel; 
    #endregion USING DIRECTIVES

    /// <summary>
    /// Test Execution Steps
    /// </summary>
    public class MPP_PTX_FOD_INPOWER_FO_HEATING_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Set when execution ends inconclusive: the operator cancels, thermomux data is missing,
        /// or the heating wait leaves an INCONCLUSIVE result. ValidateTest also sets it when no
        /// Result status was captured. While it is set, the subtest checks are skipped.
        /// </summary>
        private bool Is_testInconclusive_exec = false;
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {

            FWAppObj.FWHost.ShowMessage("Please Remove the Coil from the BSUT and Power off PTx ");
            bool bResult = false;
            // When no positions come back, or the array is empty, the whole body is skipped. The
            // data service is never started and the method returns false. Element 0 names the FO
            // in the channel prompt and in the temperature description in ValidateSubTest.
            string[] PositionsFromENUM = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
            if (PositionsFromENUM != null && PositionsFromENUM.Length > 0)
            {
                DialogResult result_yesno = FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP");
                DialogResult reply = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FO[" + "RFO " + PositionsFromENUM[0] + "] to Channel-2 of Thermomux.");
                // Only an OK reply starts the data service. Any other reply skips streaming and
                // the test entirely.
                if (reply == DialogResult.OK)
                {
                    List<MeasurementChannels> s = new List<MeasurementChannels>();
                    s.Add(MeasurementChannels.RFO1_AmbTemp);
                    s.Add(MeasurementChannels.BPP2_FOTemp);
                    s.Add(MeasurementChannels.RFO1_FOTemp);
                    s.Add(MeasurementChannels.RFO1_FOTemp2);
                    //Start Data Service
                    this.ObjComm.Start_Service(testCase.TestId, s, true, 1000);
                    // An unselected test still starts and stops the data service, but adds nothing
                    // to qIvalidationhelpers.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        CoilType Selected_Coiltype = CoilType.RFO_MPP_360K; // Select RFO Coiltype
                        ////Enable Ambient and Coil temperatures acquitions
                        FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                        // ConfigureThermoMux is called only when temperature data is not already
                        // enabled.
                        if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                        // When the stream flag and the data flag differ after configuration, the
                        // else branch marks the test INCONCLUSIVE instead of reading temperatures.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            // Turns on peak tracking for the run. It is turned off again after the
                            // heating wait, so MaxTemperatureValue, which ValidateSubTest reads,
                            // holds the peak of this test.
                            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                            float Ambiant_Temp = -1;
                            float Coil_Temp = -1;
                            bool is_do_quit = false;
                            bool break_loop = false;
                            // Polls up to five times, waiting between polls, for the first
                            // temperature sample to arrive. The loop below starts whether or not a
                            // sample came.
                            for (int i = 0; i < 5; i++)
                            {
                                if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count > 0)
                                {
                                    break;
                                }
                                ObjComm.WaitFor(1000);
                            }
                            // Repeats until OK is pressed at the in-limits prompt, or Cancel at
                            // either retry prompt. Any other reply to the in-limits prompt loops
                            // back and reads the temperatures again.
                            while (!is_do_quit && !break_loop)
                            {
                                Ambiant_Temp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                Coil_Temp = FWAppObj.FWHost.PacketDataManager._Coiltemp;

                                // With the ambient check turned off in the configuration, the
                                // condition below is true whatever the readings are.
                                bool Is_TempCheck_Disable = !AppController.projectConfiguration.TesterConfigurationModel.ambientTempCheck;
                                // Both bounds are inclusive. For example, ambient 22.5 with FO 24
                                // proceeds, while ambient 26 with FO 24 falls to the retry
                                // prompts.
                                if ((Ambiant_Temp >= 20 && Ambiant_Temp <= 25 && (Coil_Temp >= 20 && Coil_Temp <= 25)) | (Is_TempCheck_Disable))
                                {
                                    WebUIMessageReply result = FWAppObj.FWHost.ShowMessage($"Recorded Ambient temperature is {Ambiant_Temp}°C & FO temperature is {Coil_Temp}°C Limit :(20-25°C), Click OK to proceed for execution", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    if (result.ResponseButton == ResponseButton.OK)
                                    {
                                        is_do_quit = true;
                                        break_loop = true;

                                        TelroTraTPR.TestExecutionStatus _TestStatus = this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();

                                        // Element 0 and element 1 are joined into the placement
                                        // prompt. Element 2 is shown as the follow-up prompt, and
                                        // the whole array is also handed to the heating wait.
                                        string[] FODisplayMessages = ObjComm.obj_MPPhelper.positionPOPUPForINPower(PositionsFromENUM);

                                        if (FODisplayMessages != null && FODisplayMessages.Length > 0)
                                        {
                                            // The dialog title is the description of the RFO1_10
                                            // setup-image value.
                                            string title = EnumHelper.GetEnumDescription(PositionToolSetUpImage.RFO1_10, true);

                                            WebUIMessageReply DO_CheckReply = FWAppObj.FWHost.ShowMessage(FODisplayMessages[0] + FODisplayMessages[1], title, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                            if (DO_CheckReply.ResponseButton == ResponseButton.OK)
                                            {
                                                DialogResult Replaygetcoil = FWAppObj.FWHost.ShowMessage(FODisplayMessages[2] ?? "");
                                                if (Replaygetcoil == DialogResult.OK)
                                                {
                                                    // Starts the MPP load phase with the selected RFO
                                                    // coil type and heating negotiation only. Then it
                                                    // registers the In_Power interaction with the BPP_5W
                                                    // coil and the FOD interaction with the RFO coil.
                                                    ObjComm.startTestCase_MPP(6, Selected_Coiltype, MPP_TestCase_Phase.Load, true, true, 0, EnableHeatingNegotitaionOnly: true);
                                                    ObjComm.Pol_UserInteractions(TestAction.In_Power, CoilType.BPP_5W, true, true, true);
                                                    ObjComm.Pol_UserInteractions(TestAction.FOD, Selected_Coiltype, false, true, true);
                                                    // Marks the FOD action's packet index as the start
                                                    // point for the wait, but only when a Result status
                                                    // already exists; otherwise it starts from 0. If no
                                                    // FOD message exists while a Result does, it also
                                                    // starts from 0.
                                                    ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Result) != null ?
                                                        (ObjComm.m_StrmSrv.FWAserMsgList.Find(y => y.testAction == TestAction.FOD)?.GlobalPktIndex ?? 0) : 0;
                                                    // Waits for the heating result with a limit of 85,
                                                    // which matches the temperature limit in
                                                    // ValidateSubTest. It uses 10 retries and a timeout
                                                    // of thirty minutes plus thirty seconds. The FOD
                                                    // start index computed above is passed in.
                                                    ObjComm.waitforvalid_TD_MPP_PTX_FOD_INPOWER_FO_HEATING(
                                                    testCase.TestResultObject, 85, retryCount: 10, retryTimeout: ObjComm.QITimingParameters._30_MinutesDelay + ObjComm.QITimingParameters._30SecondsDelay/* 30mins+30sec */, FODisplayMessages, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                                                    // An INCONCLUSIVE result from the wait makes
                                                    // ValidateTest skip the subtests.
                                                    if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                                                        Is_testInconclusive_exec = true;
                                                    // Stops peak tracking so that later readings cannot
                                                    // raise the recorded maximum.
                                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                                    //Validate Phase
                                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, Selected_Coiltype));
                                                }
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // Readings of 0 or below, such as the -1 defaults or no data
                                    // yet, show a retry prompt that also allows cancelling.
                                    if (Ambiant_Temp > 0 && Coil_Temp > 0)
                                    {
                                        // OK returns to the top of the loop and reads the
                                        // temperatures again. Cancel ends the test as
                                        // INCONCLUSIVE.
                                        WebUIMessageReply result_condition = FWAppObj.FWHost.ShowMessage("Recorded Ambient temperature is " + Ambiant_Temp + "°C & FO temperature is " + Coil_Temp + "°C Limit :(20-25°C)\n" + "Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK" + "\nClick cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                        if (result_condition.ResponseButton == ResponseButton.Cancel)
                                        {
                                            testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                            testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).");
                                            Is_testInconclusive_exec = true;
                                            // The break leaves only the while loop, so
                                            // Stop_Service still runs.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Readings of 0 or below lead here. OK retries the read
                                        // and Cancel aborts.
                                        WebUIMessageReply result_nodata = FWAppObj.FWHost.ShowMessage("Unable to read valid Ambient/FO temperatures, verify setup and Click OK to retry" + "\nClick cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                        if (result_nodata.ResponseButton == ResponseButton.Cancel)
                                        {
                                            testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                            testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not available.");
                                            Is_testInconclusive_exec = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The test is marked INCONCLUSIVE and no helper is added, so
                            // ValidateTest has nothing to check.
                            testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                            Is_testInconclusive_exec = true;
                        }
                    }
                    //Stop Data Service
                    this.ObjComm.Stop_Service(testCase.TestId);
                }
            }
            // Returns false on every path. The outcome is carried by TestResultObject and
            // qIvalidationhelpers.
            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // The static retry flag is reset as it is read, so it cannot affect a later test. This
            // branch returns true without running the subtests.
            if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry == true)
            {
                QiDataResultsModel.CommonHelper.DigitalPingMaxRetry = false;
                if (qIvalidationhelpers.Count > 0)
                {
                    // With no Result status message, the test is INCONCLUSIVE because the TPR
                    // never started the test. Otherwise it is recorded as PASS with the
                    // retry-exceeded description. When qIvalidationhelpers is empty, nothing is
                    // recorded.
                    if (qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.Result) == null)
                    {

                        testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                        testCase.TestResultObject.UpdateTestDesc("TPR unable to start the Test");
                        Is_testInconclusive_exec = true;
                    }
                    else
                    {
                        testCase.TestResultObject.TestResult = TestResult.PASS;
                        testCase.TestResultObject.UpdateTestDesc("Digital Ping Retries Exceeded");
                    }
                }
                return true;
            }
            //Validate Subtest refering common subtest 
            if (qIvalidationhelpers.Count > 0)
            {
                // The subtests run only when execution did not end inconclusive.
                if (!Is_testInconclusive_exec)
                    ValidateSubTest(
                    testCase.TestResultObject,
                    qIvalidationhelpers[0]);
            }
            return bResult;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bResult = false;
            // Element 0 is used only in the temperature description.
            string[] PositionsFromENUM = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
            try
            {
                QITestResult Phase360Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1); QITestResult LoadPwrResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Load power", 2); QITestResult TempResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify maximum temperature", 3);
                QITestResult sTestoffsetResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Offset value", 3);

                // Finds the In_Power control-error phase messages. When none are found, only the
                // phase result is added, as INCONCLUSIVE, and the offset and temperature checks
                // are skipped.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.InPower, MsgType.Control_Error);
                if (qIPhase_PT_360 != null)
                {
                    Phase360Result.UpdateTestResult(TestResult.PASS);
                    Phase360Result.UpdateTestDesc("PTx entered Power Transfer phase");
                    // Maps the phase result to the packet index and start time of the first
                    // control-error message.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Phase360Result, qIPhase_PT_360.qIMsgs.First().GlobalPktIndex, qIPhase_PT_360.qIMsgs.First().dStartTime, qIPhase_PT_360.qIMsgs.First().dStartTime);
                    testobj.AddTest(Phase360Result);

                    //Validate offset test caseing and Temperature
                    float expOffset = 101;
                    // Only FOD_CollMeas messages after the first power-transfer message count, and
                    // the first of them supplies the offset.
                    List<AssersionMsg> MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > qIPhase_PT_360.qIMsgs.First().iMsgInd && x.msgType == MsgType.FOD_CollMeas);
                    if (MppFod.Count > 0)
                    {
                        ObjComm.obj_MPPhelper.getOffsetValue(MppFod[0], out double Offsetvalue, out double optimumdelta);
                        sTestoffsetResult.UpdateTestResult(Offsetvalue == expOffset ? TestResult.PASS : TestResult.FAIL);
                        sTestoffsetResult.UpdateTestDesc($"TPR sent PLA Received power {Offsetvalue}mw offset, Expected offset {expOffset}mw");
                        // The first message after that FOD message sets the timing mapping of the
                        // offset result. When there is none, the result stays unmapped.
                        QIMsg PPM_MSG = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.First().iMsgInd);
                        if (PPM_MSG != null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(sTestoffsetResult, PPM_MSG);
                    }
                    else
                    {
                        sTestoffsetResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        sTestoffsetResult.UpdateTestDesc($"Offset was not applied, verify setup and rerun");
                    }
                    testobj.AddTest(sTestoffsetResult);
                    double maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    // The 85°C limit is inclusive. For example, a peak of 85.0 passes and 85.1
                    // fails.
                    TempResult.UpdateTestResult((maxtemp <= 85) ? TestResult.PASS : TestResult.FAIL);
                    // The timestamp of the peak is converted to a time that is used in both the
                    // description and the timing map.
                    double Temptime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.MaxTemperatureValueTimeStamp);
                    TempResult.UpdateTestDesc($"Measured temperature is {maxtemp}°c at {StaticHelpers.FormatTime(Temptime, Units.Milli_Sec)},Maximum Limit of RFO_{PositionsFromENUM[0]} is {85}°c");
                    ModuleHelperTPR.Map_TestResult_Timing(TempResult, Temptime, Temptime);
                    testobj.AddTest(TempResult);
                    // Records the peak temperature as an RTD measurement at that time.
                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.RTD, Temptime.ToString(), maxtemp, Measurement_Unit.BytePerSec, Measurement_Unit_Prefix.None));
                }
                else
                {
                    Phase360Result.UpdateTestResult(TestResult.INCONCLUSIVE);
                    Phase360Result.UpdateTestDesc("PTx failed to enter Power transfer phase in 360khz, verify setup and rerun");
                    testobj.AddTest(Phase360Result);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Subresults added before the throw stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bResult;
        }
    }
}
