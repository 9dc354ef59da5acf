/*
 * Runs a foreign-object detection test with a foreign object on the transmitter before power
 * transfer starts, then grades the captured messages and temperatures. ExecuteTestcase guides the
 * operator through setup prompts and starts the streaming service. It waits until the ambient and
 * object temperatures sit in 20-25 °C, unless the ambient check is off. It then runs the MPP test
 * and stores the captured messages in qIvalidationhelpers. ValidateTest either handles the
 * digital-ping retry case or passes the first stored helper to ValidateSubTest, which checks
 * power-transfer entry, the PWM offset and peak temperature. The two private fields carry state
 * from execution into validation, so ExecuteTestcase must run first on the same instance.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Pre_power_transfer_test
{
    public class MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Peak-temperature limit in °C used by ValidateSubTest. It starts at 70, and
        /// ExecuteTestcase raises it to 80 when the first RFO position is "3". It is never set
        /// back, so a raised value stays for any later use of this instance.
        /// </summary>
        private double maxTempLimit = 70;
        /// <summary>
        /// Set whenever execution or validation marks the result INCONCLUSIVE. Once true,
        /// ValidateTest skips ValidateSubTest, so the inconclusive result and its description are
        /// not overwritten.
        /// </summary>
        private bool Is_testInconclusive_exec = false;
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// No precondition is checked here, so validation always proceeds.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Stays false on every path. The outcome is reported through testCase.TestResultObject
            // and the qIvalidationhelpers list instead.
            bool returnval = false;

            string[] positionList = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
            // Only the first position is used below, both in the prompts and for the temperature
            // limit. A null or empty list skips the whole test without prompting and leaves the
            // result untouched.
            if (positionList != null && positionList.Length > 0)
            {
                FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \n\r1. Power off PTx \r\n2. Power on PTx with its surface clear from TPR or RFO#MPP.", FWAppObj.FWHost.AppDisplayName,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");


                DialogResult msgboxResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FO" + "[RFO " + positionList[0] + "] to Channel-2 of Thermomux.",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");

                // Any reply other than OK skips the run, and also skips both Start_Service and
                // Stop_Service.
                if (msgboxResult == DialogResult.OK)
                {

                    // Channels in this list are passed to Start_Service to be disabled for this
                    // run.
                    List<MeasurementChannels> lstChnneltoDisable = new List<MeasurementChannels>();  //This is to disable the selected channel
                    lstChnneltoDisable.Add(MeasurementChannels.CHN3);
                    lstChnneltoDisable.Add(MeasurementChannels.CHN2);
                    lstChnneltoDisable.Add(MeasurementChannels.HS_Amb);
                    lstChnneltoDisable.Add(MeasurementChannels.HS_Coil);
                    ObjComm.Start_Service(testCase.TestId, lstChnneltoDisable, true, 1000);

                    // An unselected test still starts and stops the service but records nothing.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                        CoilType tempCoil = CoilType.P800_C3_Tx;

                        // Thermomux is configured only when temperature data is not already
                        // flowing. The check below then needs the data-enabled flag to match the
                        // stream flag just set to true; otherwise the run is marked inconclusive.
                        if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux();

                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            // Turns on peak tracking, so the MaxTemperatureValue and timestamp
                            // read in ValidateSubTest cover this run. It is turned off again after
                            // the FOD procedure returns.
                            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                            //Waiting for Temperature data recording to start
                            float AmbTemp = -1;
                            float Coiltemp = -1;
                            bool IsTempOutOfLimit = false;
                            bool Isuserstopped = false;
                            // Waits at most five one-second intervals for the first temperature
                            // sample. The loop below runs even if none arrives, and then relies on
                            // the zero-or-below check to keep waiting.
                            for (int i = 0; i < 5; i++)
                            {
                                if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count > 0)
                                {
                                    break;
                                }
                                ObjComm.WaitFor(1000, null, true, 0, null, false);
                            }
                            // Both flags are set together once the operator confirms, so one pass
                            // through the test ends the loop. Otherwise it keeps polling until the
                            // operator cancels or stops the test.
                            while (!IsTempOutOfLimit && !Isuserstopped && !CommonHelper.ForceStoptestCase)
                            {
                                AmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                Coiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;

                                // When the ambient check is disabled in the tester configuration,
                                // the 20-25 °C window is bypassed and the operator is prompted
                                // with whatever values were read.
                                bool IsConditioncheck = !AppController.projectConfiguration.TesterConfigurationModel.ambientTempCheck;


                                // Both bounds are inclusive: ambient 22 with object 25 passes,
                                // while ambient 22 with object 25.1 goes to the else branch. The
                                // non-short-circuit | evaluates both plain booleans, which changes
                                // nothing here.
                                if (((AmbTemp >= 20 && AmbTemp <= 25) && (Coiltemp >= 20 && Coiltemp <= 25)) | IsConditioncheck)
                                {
                                    WebUIMessageReply msgboxResult1 = FWAppObj.FWHost.ShowMessage($"Recorded Ambient temperature is {AmbTemp}°C & FO temperature is {Coiltemp}°C Limit :(20-25°C), Click OK to proceed for execution",
                                   "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                                    // Any other reply leaves both flags false, so the loop reads
                                    // the temperatures again and prompts again.
                                    if (msgboxResult1.ResponseButton == ResponseButton.Botton1)
                                    {
                                        IsTempOutOfLimit = true;
                                        Isuserstopped = true;
                                        #region "Check current Position"
                                        TelroTraTPR.TestExecutionStatus testStatus = ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
                                        // The strings are shown as two prompts: elements 0 to 2
                                        // joined into one placement instruction, then element 3 as
                                        // a follow-up. The indexing assumes at least four
                                        // elements.
                                        string[] positionalert = ObjComm.obj_MPPhelper.positionPOPUPForPrePower(positionList);
                                        if (positionalert != null && positionalert.Length > 0)
                                        {
                                            string titlename = EnumHelper.GetEnumDescription(PositionToolSetUpImage.PrePower_cwpl, true);

                                            var result = FWAppObj.FWHost.ShowMessage(positionalert[0] + positionalert[1] + positionalert[2],
                                                  titlename, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                                            if (result.ResponseButton == ResponseButton.Botton1)
                                            {
                                                DialogResult msgbox = FWAppObj.FWHost.ShowMessage(positionalert[3] ?? "", FWAppObj.FWHost.AppDisplayName,
                                                     MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                                                if (msgbox == DialogResult.OK)
                                                {
                                                    #region "To execute the test"

                                                    // Position "3" raises the limit from 70 to 80 °C.
                                                    // The value is passed to the FOD procedure and
                                                    // reused later by ValidateSubTest.
                                                    if (positionList[0] == "3")
                                                        maxTempLimit = 80;
                                                    // The MPP test case is configured before the DUT is
                                                    // selected and the test started, with a 500 ms pause
                                                    // between selection and start.
                                                    ObjComm.startTestCase_MPP(2, tempCoil, MPP_TestCase_Phase.MPP_PreTPT, true, true, null);

                                                    ObjComm.Pol_UserInteractions(TestAction.Select_DUT, tempCoil, true, true, true);
                                                    ObjComm.WaitFor(500, null, false);
                                                    ObjComm.Pol_UserInteractions(TestAction.Start_Test, CoilType.None, false, true, true);
                                                    // Packet index from which later message updates are
                                                    // counted. If any TestError message is already in
                                                    // FWAserMsgList, it is the GlobalPktIndex of the
                                                    // Start_Test message, or 0 if there is none;
                                                    // otherwise it is 0. For example, a prior error with
                                                    // Start_Test at index 150 gives 150.
                                                    ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestError) != null ? (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testAction == TestAction.Start_Test)?.GlobalPktIndex ?? 0) : 0;
                                                    // Runs the FOD procedure with the temperature limit,
                                                    // the ambient reading accepted above, the value 10,
                                                    // and a duration equal to the sum of the two timing
                                                    // parameters. Its outcome lands in
                                                    // testCase.TestResultObject.
                                                    ObjComm.MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT(testCase.TestResultObject, maxTempLimit, AmbTemp, 10, ObjComm.QITimingParameters._30_MinutesDelay + ObjComm.QITimingParameters._30SecondsDelay, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                                                    if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE) Is_testInconclusive_exec = true;


                                                    // Stops peak tracking, so the stored maximum
                                                    // reflects only this run when ValidateSubTest reads
                                                    // it.
                                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;


                                                    // The captured messages become the single helper
                                                    // that ValidateTest later passes to ValidateSubTest
                                                    // as qIvalidationhelpers[0].
                                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Sub_test_A, tempCoil));


                                                    #endregion
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                else
                                {
                                    // A reading of 0 or below, including the -1 start value, is
                                    // treated as no data yet. The loop then waits and polls again
                                    // silently without prompting.
                                    if (AmbTemp > 0 && Coiltemp > 0)
                                    {
                                        WebUIMessageReply msgboxResult2 = FWAppObj.FWHost.ShowMessage($"Recorded Ambient temperature is {AmbTemp}°C & FO temperature is {Coiltemp}°C Limit :(20-25°C)\n" +
                                            "Please bring the Ambient/FO temperatures should fall within 20~25 deg and Click OK\nClick cancel to abort execution",
                                       "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                                        // Botton2 is Cancel. OK falls through, and the loop reads
                                        // the temperatures and prompts again without waiting.
                                        if (msgboxResult2.ResponseButton == ResponseButton.Botton2)
                                        {
                                            testCase.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                                            testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/RFO temperatures are not in the limits (20-25°C).");
                                            Is_testInconclusive_exec = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        ObjComm.WaitFor(1000, null, true, 0, null, false);
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Reached when the stream flag and the data-enabled flag differ,
                            // meaning temperature data did not start.
                            testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                            Is_testInconclusive_exec = true;
                        }
                    }

                    // Runs on every path once the service was started, including Cancel and
                    // thermomux failure.
                    ObjComm.Stop_Service(testCase.TestId);
                }
            }


            return returnval;
        }

        public override bool ValidateTest()
        {
            bool IsUpdate = false;

            // A digital-ping retry limit reached during the run replaces normal grading. The flag
            // is cleared here so it does not carry into the next test case.
            if (CommonHelper.DigitalPingMaxRetry)
            {
                CommonHelper.DigitalPingMaxRetry = false;
                {
                    if (qIvalidationhelpers.Count > 0)
                    {
                        // No start-test acknowledgement means the tester never started the test,
                        // which gives INCONCLUSIVE. With an acknowledgement, running out of
                        // digital-ping retries counts as PASS.
                        if (qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.msgType == MsgType.StartTestCaseMsgEnt_Ack_MsgType) == null)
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
                }
                // Always true on this branch, even when no helper was stored and the result was
                // left unchanged.
                return true;
            }
            else
            {
                // ValidateSubTest runs only when a capture was stored and nothing marked the run
                // inconclusive. Otherwise false is returned and the existing result stands.
                if (qIvalidationhelpers.Count > 0)
                    if (!Is_testInconclusive_exec)
                        IsUpdate = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                return IsUpdate;
            }
        }

        /// <summary>
        /// Adds sub-results to testobj: phase entry and offset only when a PT_360 phase is found,
        /// and the temperature check in every case. It returns false on every path. Exceptions are
        /// logged, not rethrown, so any sub-results added before the failure remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool IsUpdate = false;

            string[] positionList = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);

            try
            {
                QITestResult testResult1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
                QITestResult testResult2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Load power", 2);
                QITestResult testResult3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify maximum temperature", 3);
                QITestResult testResult4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Offset value", 4);

                // GetMaxPhaseMsgs picks the PT_360 current-phase group from the capture. Null
                // means power transfer was never reached, and then neither the phase result nor
                // the offset result is added.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.PT_360, MsgType.CurrentPhase_MsgType);
                if (qIPhase_PT_360 != null)
                {
                    QIMsg qIMsg = qIPhase_PT_360.qIMsgs.First();
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStartTime);
                    testResult1.UpdateTestResult(TestResult.PASS);
                    testResult1.UpdateTestDesc("PTx entered Power Transfer phase");
                    testobj.AddTest(testResult1);

                    // Expected offset in mW. The comparison is exact: a reported 72 passes, while
                    // 71.5 or 73 fails.
                    double Supposed_offset = 72;
                    // Only PWM command 0110 messages after the first message of the power-transfer
                    // phase count, and only the first one found is graded.
                    var MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > qIPhase_PT_360.qIMsgs.First().iMsgInd && x.msgType == MsgType.MPP_MSG_PWM_COMMAND_0110);
                    if (MppFod.Count > 0)
                    {
                        ObjComm.obj_MPPhelper.getOffsetValue(MppFod.First(), out double Expected, out double Actual);
                        testResult4.UpdateTestResult(Expected == Supposed_offset ? TestResult.PASS : TestResult.FAIL);
                        testResult4.UpdateTestDesc($"TPR sent PLA Received power {Expected}mw offset, Expected offset {Supposed_offset}mw");
                        // The offset result is anchored to the first packet after that command,
                        // when one exists.
                        var update_msg = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.First().iMsgInd);
                        if (update_msg != null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult4, update_msg);
                    }
                    else
                    {
                        testResult4.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testResult4.UpdateTestDesc("Offset was not applied, verify setup and rerun");
                    }
                    testobj.AddTest(testResult4);
                }
                // Peak recorded while EnableTempMaxValue was on during ExecuteTestcase. A value
                // equal to the limit still passes: 70.0 against a limit of 70 is PASS, while 70.1
                // is FAIL.
                var TestTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                testResult3.UpdateTestResult(TestTemp <= maxTempLimit ? TestResult.PASS : TestResult.FAIL);

                double TestTemp_time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.MaxTemperatureValueTimeStamp);
                testResult3.UpdateTestDesc($"Measured temperature is {TestTemp}°c at {StaticHelpers.FormatTime(TestTemp_time)}, Maximum Limit of RFO_{positionList[0]} is {maxTempLimit}°c");

                ModuleHelperTPR.Map_TestResult_Timing(testResult3, TestTemp_time, TestTemp_time);
                testobj.AddTest(testResult3);

                // The peak is also stored as a measurement, with its time converted to a string.
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_Heat_Temp, TestTemp_time.ToString(), TestTemp, Measurement_Unit.Centigrade));
            }
            catch (Exception Ex)
            {
                // Errors are logged with the test id and a ValidateSubtest marker, and execution
                // continues to the return.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeType_Default, testCase.TestId + " --> ValidateSubtest()" + Ex);
            }

            return IsUpdate;
        }
    }
}
