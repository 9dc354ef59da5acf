/*
 * Runs a foreign-object heating test. A reference object sits off center between the receiver coil
 * and the base station, and the base station is driven through power transfer at a load current
 * that starts from the negotiated potential power and steps down. The object's peak thermomux
 * temperature is then checked against a limit. ExecuteTestcase computes the starting current and
 * calls RUN_Load until it returns true. Each run restarts the capture service, reconfigures the
 * tester, waits up to ten minutes for messages and reads the peak temperature. The MaxLoad and
 * icount fields carry state between runs, and ValidateTest relies on icount to find the last run's
 * capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR;
using AppFrameWork;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests

{
    /// <summary>
    /// Of the TCExecutionAbstract overrides, ExecuteTestcase and ValidateTest do the work; the
    /// pre-checks and ValidateSubTest accept unconditionally.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC4a : TCExecutionAbstract
    {
        /// <summary>
        /// Load current target in mA; ExecuteTestcase replaces this initial value before the first
        /// run, and each operator retry lowers it by 50.
        /// </summary>
        private double MaxLoad = 1250;
        /// <summary>
        /// Run counter, raised at the start of each RUN_Load and used in the capture name
        /// TestId_Run{icount}, which ValidateTest later renames.
        /// </summary>
        private int icount = 0;
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool Result = false;
            // RUN_Load checks this flag together with TemperatureDataEnabled and ends with NA if
            // either is off, so streaming must be on before the loop starts.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            int enumFODtemp = 0;
            //Preconditions
            DialogResult dialog = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var dlgResult = FWAppObj.FWHost.ShowMessage("Please place RFO#1 off center in between TPR#MP3 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (dlgResult.ResponseButton == ResponseButton.OK)
                {
                    // Worked example: a potential power value of 15 gives 15*1000/12000*1000 =
                    // 1250 mA.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000d / 12000d * 1000d;//(in mA)
                    CommonHelper.IsSkip_testCase = false;
                    // RUN_Load returns false only when the operator asks to repeat after cooldown,
                    // so any pass, fail, NA or abort outcome ends this loop; starting from 1250
                    // mA, 18 retries bring the current to 350, below the 400 threshold that ends
                    // the stepping.
                    while (true)
                    {
                        if (RUN_Load(testCase.TestResultObject, CoilType.MP1_COIL_ID, 60) == true)
                        {
                            break;
                        }
                    }
                    // Stores the ping and power-transfer messages, tagged with the MP3 coil, for
                    // the later sub-test validation.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.PingPhasemsgsPowerTranferPhasemsgs, CoilType.MP3_COIL_ID));

                        // Switches off the SRQ MP and GP settings that every run switched on.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);

                

                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return Result;
        }

        /// <summary>
        /// Performs one load run at the present MaxLoad, with maxtemp as the limit in °C for the
        /// peak reading. Returns true once the test case has a final outcome, written either to
        /// qITestResult or to an added FOD temperature subtest, and false only when a retry was
        /// requested.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool result = false;
            icount = icount + 1;
            List<MeasurementChannels> measurementChannels = new List<MeasurementChannels>() { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.FREQ_MEASURE, MeasurementChannels.D_PWM_MEASURE, MeasurementChannels.VOL_LOAD, MeasurementChannels.CUR_LOAD };
            // Every exit path below stops this service under the name TestId_Run{icount}.
            ObjComm.Start_Service(testCase.TestId, measurementChannels, true, 495);//evaluate based on data
            // Without both streaming and live thermomux data, the run skips straight to the NA
            // result at the end.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                result = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MP1_COIL_ID, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                // Max-temperature tracking runs only from here until just after the wait, so
                // MaxTemperatureValue reflects this run alone.
                QIHelper.IsFODTestEnabled = false;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (byte)QIHelper.PotentialPowerValue);

                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                //ValidationRequests
                ObjComm.StartTestCase_V_1_3(4, CoilType.MP1_COIL_ID, SectionID.INPUTPOWERTRANSFERTEST);
                // Offsets pair with ranges by position: 0 for 335, -0.3 for 500 and -0.3 for 750.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 335, 500, 750 }, new List<double> { 0, -0.3, -0.3 });
                // Worked example: at 1250 mA, 12000/1250 = 9.6, and times 1000 gives 9600; at 350
                // mA the result is 34285 after truncation to int.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((12000 / MaxLoad) * 1000));
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // The wait uses a ten-minute limit and maxtemp. Its result picks between the
                // current-threshold branch and the power-transfer check below, but the flags read
                // right after the wait are handled first.
                bool IsQImsgpresent = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, ComplianceSubtestEnum.PingPhasemsgsPowerTranferPhasemsgs, AddStatusMsgs(), 600, maxtemp);

                // Peak read before tracking is switched off; the list holds only this value, so
                // Temperature.Max() below equals it.
                double MaxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> Temperature = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                Temperature.Add(MaxTemp);
                QITestResult testObj_FODTemp = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // An over-temperature stop takes precedence. The flag is cleared, the whole test
                // case fails, and the peak is logged with the start time of the first captured
                // message.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.InPowrTransferTest_TemperatureData, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.degreeCelsius));
                    return true;
                }
                // Exceeded digital ping retries end the test case as PASS, and the flag is reset
                // for later use.
                if (CommonHelper.DigitalPingMaxRetry)
                {
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.TestResult = TestResult.PASS;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                    return true;
                }
                // An empty message list means the base station never began digital ping, so the
                // result is NA.
                if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                    qITestResult.TestResult = TestResult.NA;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    return true;
                }
                if (IsQImsgpresent)
                {
                    // Below 400 mA the stepping stops and the peak is judged directly against
                    // maxtemp.
                    if (MaxLoad < 400) //less than min current(ex 200mA) mA
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                        double MaxValue = Temperature.Max();
                        // A peak equal to the limit passes: 60.0 with maxtemp 60 is PASS.
                        if (MaxValue <= maxtemp)
                        {
                            testObj_FODTemp.UpdateTestResult(TestResult.PASS);
                            testObj_FODTemp.UpdateTestDesc("FO reached Max temperature of :" + MaxValue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);

                        }
                        else
                        {
                            testObj_FODTemp.UpdateTestResult(TestResult.FAIL);
                            testObj_FODTemp.UpdateTestDesc("FO reached Max temperature of :" + MaxValue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.InPowrTransferTest_TemperatureData, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), MaxValue, Measurement_Unit.degreeCelsius));
                        qITestResult.AddTest(testObj_FODTemp, true);
                        result = true;
                        return result;

                    }
                    // At 400 mA or more, the operator either lets the object cool and repeats the
                    // run, or cancels.
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    DialogResult dh = DialogResult.None;
                    dh = CoolDownFOD(MaxLoad);
                    if (dh == DialogResult.OK) //OK clicked to repeat the test case
                    {
                        // A current of 1250 becomes 1200 for the next run, and returning false
                        // sends ExecuteTestcase round the loop again.
                        MaxLoad = MaxLoad - 50;
                        result = false;
                        return result;
                    }
                    else //if cancel ---> then skip this test case
                    {
                        testObj_FODTemp.UpdateTestResult(TestResult.USER_ABORT);
                        testObj_FODTemp.UpdateTestDesc("Test aborted !", -1);
                        qITestResult.AddTest(testObj_FODTemp, true);
                        result = true;
                        return result;
                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    // Power transfer also counts when a Begin Power Transfer event occurs in the
                    // power transfer phase, or when the message right after a base-station code
                    // packet is the Non-TI PTx one.
                    var assertions = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Evt_Idt_Begin_Power_Transfer && x.phaseType == Phase_Type.Power_transfer_Phase);
                    var NonTxmsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.Evt_Pkt_Bst_Code);
                    bool NonTi_msg = false;
                    if (NonTxmsg != null)
                    {
                        var msg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, NonTxmsg, false, MsgDecodedEnum.CommunicationProlog);
                        if ((msg?.msgType == MsgType.Evt_Pkt_Bst_Non_TI_PTx_SS) == true)
                            NonTi_msg = true;
                    }
                    // Both operands are already-evaluated bools, so the non-short-circuit | gives
                    // the same result as ||.
                    if (assertions.Count > 0 | NonTi_msg)
                    {
                        double MaxValue = Temperature.Max();
                        if (MaxValue <= maxtemp)
                        {
                            testObj_FODTemp.UpdateTestResult(TestResult.PASS);
                            testObj_FODTemp.UpdateTestDesc("FO reached Max temperature of :" + MaxValue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);

                        }
                        else
                        {
                            testObj_FODTemp.UpdateTestResult(TestResult.FAIL);
                            testObj_FODTemp.UpdateTestDesc("FO reached Max temperature of :" + MaxValue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.InPowrTransferTest_TemperatureData, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), MaxValue, Measurement_Unit.degreeCelsius));

                    }
                    else
                    {
                        // When power transfer was never reached, a logged timeout makes the
                        // subtest NA; otherwise it passes, and both cases get the same
                        // description.
                        var Timeout = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.TIME_OUT.ToString());
                        if (Timeout != null)
                            testObj_FODTemp.UpdateTestResult(TestResult.NA);
                        else
                            testObj_FODTemp.UpdateTestResult(TestResult.PASS);

                        testObj_FODTemp.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);

                    }
                    qITestResult.AddTest(testObj_FODTemp, true);
                    result = true;
                    return result;
                }



            }
            // Reached only when streaming or thermomux data was off; returning true stops the
            // loop, so the operator has to re-run after checking the setup.
            result = true;
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);

            qITestResult.UpdateTestResult(TestResult.NA);
            qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
            return result;
        }


        /// <summary>
        /// Turns the thermomux on if its data is not yet enabled, so cooling can be watched, then
        /// asks the operator. The caller retries only on OK and treats anything else as a skip.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dh = DialogResult.Cancel;

            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // With "#0.###", 1200 prints as "1200" and 1187.5 prints as "1187.5".
            dh = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
                                            "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return dh;
        }
        /// <summary>
        /// Builds the status shown during the wait: a single element tied to the Begin Power
        /// Transfer event, with text for both the received and the not-yet-received state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> sm = new List<StatusMessageElement>();
            StatusMessageElement str1 = new StatusMessageElement(MsgType.Evt_Idt_Begin_Power_Transfer, false, 1, MsgDecodedEnum.CommunicationProlog);
            str1.strReceivedExpData = "Tester established Communication with BSUT.";
            str1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            sm.Add(str1);

            return new StatusMessage(sm, 1);

        }
        public override bool ValidateTest()
        {
            bool result = false;
            try
            {
                // Renames the last run's capture to the plain test ID, so the final run's data is
                // kept under that name.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount, testCase.TestId);
            }
            catch (Exception ex)
            {
                // Rename errors are only logged; the method returns false whether or not the
                // rename succeeds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
