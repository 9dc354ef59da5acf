/*
 * Runs a foreign-object heating test during 360 kHz power transfer and grades the result.
 * ExecuteTestcase guides the operator through setup, takes a temperature limit from the first RFO
 * position, and starts the service with four temperature channels. It enables the Thermomux stream
 * and loops until the ambient and FO readings are in range and the operator confirms. It then runs
 * the heating wait and stores one validation helper. The fields limit and Is_testInconclusive_exec
 * carry state from execution into validation. ValidateTest first handles the shared digital-ping
 * retry flag. Otherwise ValidateSubTest checks the power transfer phase, the applied offset and
 * the maximum temperature against limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PTX_FOD_INPOWER_FO_HEATING_TC2 : TCExecutionAbstract
    //TPR-PTX-FOD-INPOWER-FO-HEATING-IMPL-TC2
    {
        /// <summary>
        /// Maximum allowed temperature in °C, chosen from the first RFO position: "2" gives 120,
        /// "3" gives 155 and "4" gives 90. Any other position leaves the current value, which is 0
        /// on a fresh instance. ValidateSubTest passes only when the recorded maximum is at or
        /// below it.
        /// </summary>
        private int limit = 0;
        /// <summary>
        /// Set by every path that leaves an inconclusive result during execution or during the
        /// digital-ping check. When it is true, ValidateTest skips ValidateSubTest, so the IS
        /// result and its description are kept.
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
            FWAppObj.FWHost.ShowMessage("Please Remove the Coil from the BSUT and Power off PTx ", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            bool returnValue = false;

            // Only the first position is used, both for the wiring prompt and for choosing limit.
            string[] stringList = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);

            // With no positions, the method returns without starting the service or adding a
            // helper, so ValidateTest finds nothing to validate.
            if (stringList != null && stringList.Length > 0)
            {
                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                DialogResult popupresult_Setup = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FO[RFO " + stringList[0] + "] to Channel-2 of Thermomux.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                if (popupresult_Setup == DialogResult.OK)
                {
                    // Ambient and FO readings used below come from PacketDataManager once the
                    // service streams these channels.
                    List<MeasurementChannels> thermoList = new List<MeasurementChannels>();
                    thermoList.Add(MeasurementChannels.Amb_Temp);
                    thermoList.Add(MeasurementChannels.FO_Temp);
                    thermoList.Add(MeasurementChannels.TEMP_EXT_1__RTD_1__Sense__40v___3mTheemoMux);
                    thermoList.Add(MeasurementChannels.TEMP_EXT_2__RTD_1_2_Combined__40v___3mTheemoMux);

                    if (stringList[0].Equals("2"))
                        limit = 120 ;
                    if (stringList[0].Equals("3"))
                        limit = 155;
                    if (stringList[0].Equals("4"))
                        limit = 90 ;

                    // Stop_Service is called after the selection branch whether or not the case
                    // ran.
                    ObjComm.Start_Service(testCase.TestId, thermoList, true, 1000);
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        CoilType txCoilType = CoilType.MPP_Universal;

                        // Requests the stream and configures the Thermomux only if temperature
                        // data is not already enabled.
                        FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                        {
                            // Configure Thermomux for Temperature Stream
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                        }
                        // The stream flag was just set to true, so this holds only when
                        // TemperatureDataEnabled is true after configuration; otherwise the case
                        // is IS.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            // Waiting to get ambient temp 
                            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                            // Max-temperature tracking is switched on just before this and
                            // switched off after the heating wait, and ValidateSubTest reads the
                            // maximum from that window.
                            float ambTemperature = -1;
                            float coilTemperature = -1;
                           
                            bool Is_timeout = false;
                            bool Is_Force_quit = false;

                            // Polls up to five times, one second apart, for a first temperature
                            // sample. It enters the loop even if none arrives, and the no-data
                            // prompt handles that case.
                            for (int cnt = 0; cnt < 5; cnt++)
                            {
                                if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count > 0)
                                { break; }
                                ObjComm.WaitFor(1000);
                            }
                            // Repeats until the operator confirms in-range temperatures or
                            // cancels. If readings stay at or below 0 and are out of range, the
                            // operator is asked to retry or cancel.
                            while (!Is_timeout && !Is_Force_quit)
                            {
                                // Readings are read again on every pass, so the operator can
                                // adjust the setup and click OK to recheck.
                                ambTemperature = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                coilTemperature = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                // Because && binds tighter than ||, the range test is bypassed
                                // entirely when ambientTempCheck is off. For example, ambient 22
                                // and FO 26 fail the range test with the check on, but still reach
                                // the confirm prompt with the check off.
                                bool TestCpx_atRoomTemp = !AppController.projectConfiguration.TesterConfigurationModel.ambientTempCheck;
                                if (ambTemperature >= 20 && ambTemperature <= 25 && coilTemperature >= 20 && coilTemperature <= 25 || TestCpx_atRoomTemp)
                                {
                                    WebUIMessageReply webUI = FWAppObj.FWHost.ShowMessage(string.Format("Recorded Ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C), Click OK to proceed for execution", ambTemperature, coilTemperature), "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    // OK sets both loop flags, so the loop ends after this pass
                                    // whatever the setup prompts return. Any other reply repeats
                                    // the loop and shows the readings again.
                                    if (webUI.ResponseButton == ResponseButton.OK)
                                    {
                                        Is_timeout = true;
                                        Is_Force_quit = true;
                                        TelroTraTPR.TestExecutionStatus TestState = ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
                                        // Entries 0 and 1 are joined into the first setup prompt
                                        // and entry 2 is shown as the second. The whole array is
                                        // also passed to the heating wait.
                                        string[] strMessages_Setup = ObjComm.obj_MPPhelper.positionPOPUPForINPower(stringList);
                                        if (strMessages_Setup != null && strMessages_Setup.Length > 0)
                                        {
                                            string caption_Setup = EnumHelper.GetEnumDescription(PositionToolSetUpImage.Position_Type_B, true);
                                            WebUIMessageReply webUIMessageReply_Setup = FWAppObj.FWHost.ShowMessage(strMessages_Setup[0] + strMessages_Setup[1], caption_Setup, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                            if (webUIMessageReply_Setup.ResponseButton == ResponseButton.OK)
                                            {
                                                DialogResult Setup = FWAppObj.FWHost.ShowMessage(strMessages_Setup[2] ?? "", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                                                if (Setup == DialogResult.OK)
                                                {
                                                    // Runs only the 360 kHz part of the MPP test case,
                                                    // which is the phase ValidateSubTest looks for.
                                                    ObjComm.startTestCase_MPP(7, txCoilType, MPP_TestCase_Phase.Only_In_360Khz);
                                                    ObjComm.Pol_UserInteractions(TestAction.START, CoilType.MPP_BSUT);
                                                    ObjComm.Pol_UserInteractions(TestAction.EXEC, txCoilType, false);
                                                    // Stores the packet index of the EXEC message only
                                                    // when a START_TEST message exists; otherwise it is
                                                    // 0. Without an EXEC message it is 0 as well.
                                                    ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.START_TEST) != null ? (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testAction == TestAction.EXEC)?.GlobalPktIndex ?? 0) : 0;
                                                    // Waits for the sum of the 30-minute and 30-second
                                                    // delays, passing limit. The wait may itself set the
                                                    // case to IS, which is checked next.
                                                    ObjComm.waitforvalid_TD_MPP_PTX_FOD_INPOWER_FO_HEATING(testCase.TestResultObject, limit, 10, ObjComm.QITimingParameters._30_MinutesDelay + ObjComm.QITimingParameters._30SecondsDelay, strMessages_Setup, ObjComm.iFWmsupdateCount);
                                                    // An IS result from the wait marks the run
                                                    // inconclusive, so validation will not overwrite it.
                                                    if (testCase.TestResultObject.TestResult == TestResult.IS)
                                                        Is_testInconclusive_exec = true;

                                                    // Stops max tracking so the recorded maximum covers
                                                    // only the heating run.
                                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                                                    //validation
                                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Verify_Load_Power, txCoilType));

                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                    if(ambTemperature > 0 && coilTemperature>0)
                                    {
                                        // Readings are positive but out of range. OK loops back
                                        // and rereads them, while Cancel marks the case IS and
                                        // leaves the loop.
                                        var dr = FWAppObj.FWHost.ShowMessage(string.Format("Recorded Ambient temperature is {0}°C & FO temperature is {1}°C Limit :(20-25°C)\n", ambTemperature, coilTemperature)+ "Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK\nClick cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                                        if (dr.ResponseButton == ResponseButton.Cancel)
                                        {
                                            testCase.TestResultObject.TestResult = TestResult.IS;
                                            testCase.TestResultObject.UpdateTestDesc($"User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).");
                                            Is_testInconclusive_exec = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Reached when either reading is 0 or below, which is
                                        // treated as no data. OK retries and Cancel marks the case
                                        // IS.
                                        var drNoData = FWAppObj.FWHost.ShowMessage("Ambient/FO temperature data not received, verify Thermomux setup and Click OK to retry\nClick cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                                        if (drNoData.ResponseButton == ResponseButton.Cancel)
                                        {
                                            testCase.TestResultObject.TestResult = TestResult.IS;
                                            testCase.TestResultObject.UpdateTestDesc("Unable to get Ambient/RFO temperature data, Verify setup and re-run again.");
                                            Is_testInconclusive_exec = true;
                                            break;
                                        }
                                    }
                                    
                            }
                            
                        }
                        else
                        {
                            // Neither the prompt loop nor the heating run takes place, so no
                            // validation helper is added.
                            testCase.TestResultObject.UpdateTestResult(TestResult.IS);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                            Is_testInconclusive_exec = true;
                        }
                    }

                    ObjComm.Stop_Service(testCase.TestId);
                }
            }

            return returnValue;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // The shared CommonHelper flag is cleared here so it does not carry into the next
            // case, and this branch returns before normal validation. Without a START_TEST message
            // the case is IS; otherwise it passes as "Digital Ping Retries Exceeded". With no
            // helper the result is left unchanged.
            if (CommonHelper.DigitalPingMaxRetry==true)
            {
                CommonHelper.DigitalPingMaxRetry = false;
                if (qIvalidationhelpers.Count>0)
                {
                    if (qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.START_TEST) == null)
                    {
                        testCase.TestResultObject.TestResult = TestResult.IS;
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
            if (qIvalidationhelpers.Count > 0)
            {
                // Validation runs only when execution did not end inconclusive, so an IS set
                // during execution is not replaced.
                if (!Is_testInconclusive_exec)
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

            }


            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool returnValue = false;
            // Read again so the temperature description can name the RFO position that set limit.
            string[] stringList = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);

            try
            {
                QITestResult phasePt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult LoadPowerTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Load power", 2);
                QITestResult maxTempTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify maximum temperature", 3);
                QITestResult offsetTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Offset value", 3);
                // When no 360 kHz power-transfer phase is found, only the phase sub-result is
                // reported, as IS, and the offset and temperature checks are skipped.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.Power_transfer_Phase, MsgType.MPP_DATA_360kHz);
                if (qIPhase_PT_360 != null)
                {
                    phasePt.UpdateTestResult(TestResult.PASS);
                    phasePt.UpdateTestDesc($"PTx entered Power Transfer phase");
                    // The phase result is mapped to the index and start time of the first message
                    // in that phase.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(phasePt, qIPhase_PT_360.qIMsgs.First().GlobalPktIndex, qIPhase_PT_360.qIMsgs.First().dStartTime, qIPhase_PT_360.qIMsgs.First().dStartTime);
                    testobj.AddTest(phasePt);

                    // Expected offset, compared exactly with the offset decoded by getOffsetValue:
                    // 101 passes, and 100.5 fails.
                    double tbe = 101;// Offset value 
                    // Only Chg_Status assertion messages after the first power-transfer message
                    // count, and the first of them supplies the offset.
                    List<AssersionMsg> MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > (qIPhase_PT_360.qIMsgs.First().iMsgInd) && x.msgType == MsgType.Chg_Status);
                    if (MppFod.Count > 0)
                    {
                        ObjComm.obj_MPPhelper.getOffsetValue(MppFod[0], out double offset, out double rxReportedCoilTemp);

                        offsetTestResult.UpdateTestResult(offset == tbe ? TestResult.PASS : TestResult.FAIL);
                        offsetTestResult.UpdateTestDesc($"TPR sent PLA Received power {offset}mw offset, Expected offset {tbe}mw");
                        // The offset result is mapped to the first packet after that Chg_Status
                        // message, if one exists.
                        QIMsg qIMsg = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.First().iMsgInd);
                        if (qIMsg != null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(offsetTestResult, qIMsg);
                    }
                    else
                    {
                        offsetTestResult.UpdateTestResult(TestResult.IS);
                        offsetTestResult.UpdateTestDesc("Offset was not applied, verify setup and rerun");
                    }

                    testobj.AddTest(offsetTestResult);

                    // The maximum comes from the tracking window opened during execution. With
                    // limit 120, a maximum of 118.4 passes and 120.1 fails.
                    double MaxMeasuredTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                    maxTempTestResult.UpdateTestResult(MaxMeasuredTemp <= limit ? TestResult.PASS : TestResult.FAIL);
                    // The tick timestamp of the maximum is converted to a time, which is used for
                    // the description, the result mapping and the measurement entry.
                    double temperatureTimestamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.MaxTemperatureValueTimeStamp);
                    maxTempTestResult.UpdateTestDesc($"Measured temperature is {MaxMeasuredTemp}°c at {StaticHelpers.FormatTime(temperatureTimestamp, Units.SECONDS)}, Maximum Limit of RFO_{stringList[0]} is {limit}°c");
                    ModuleHelperTPR.Map_TestResult_Timing(maxTempTestResult, temperatureTimestamp, temperatureTimestamp);
                    testobj.AddTest(maxTempTestResult);
                    // The maximum is also stored as a Max_Coil_Temperature measurement in Celsius,
                    // keyed by its timestamp.
                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Max_Coil_Temperature, temperatureTimestamp.ToString(), MaxMeasuredTemp, Measurement_Unit.Degree, Measurement_Unit_Prefix.Celsius));
                }
                else
                {
                    phasePt.UpdateTestResult(TestResult.IS);
                    phasePt.UpdateTestDesc($"PTx failed to enter Power transfer phase in 360khz, verify setup and rerun");
                    testobj.AddTest(phasePt);
                }
            }
            catch (Exception ex)
            { }


            return returnValue;
        }
    }
}
