/*
 * Runs a foreign-object heating test on a power transmitter, using a thermomux temperature stream,
 * and lowers the load step by step between runs. ExecuteTestcase prompts the operator, sets the
 * starting load from the potential power, and calls RUN_Load over and over until it returns true.
 * Each call is one capture run, numbered by icount. RUN_Load configures the tester and waits for
 * the transfer, then records either the peak foreign-object temperature against the limit or the
 * reason the run ended. A false return means the operator let the object cool and the load dropped
 * by 50 for another run. ValidateTest renames the last run's capture, so it must come after
 * ExecuteTestcase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_PERF_FOD_MP_TC1a : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing to do before execution for this test case.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// No precondition is checked, so validation always proceeds.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Starting load step, shown in the cool-down prompt in mA. It is replaced once the
        /// operator confirms the object placement, then reduced by 50 after each cooled-down retry.
        /// RUN_Load derives the full-load resistance setting from it.
        /// </summary>
        double MaxLoad = 1250;
        /// <summary>
        /// Run counter, kept across RUN_Load calls on this instance. Every run's capture is stopped
        /// under the name TestId + "_Run" + icount, and ValidateTest uses the final value.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Always returns false, because IsTestcaseInter is never set. Outcomes are reported
        /// through the test result object, not through the return value.
        /// </summary>
        public override bool ExecuteTestcase()
        {
          bool IsTestcaseInter = false;
            // Must be set before RUN_Load runs, because RUN_Load reports NA unless this stream
            // flag and the temperature-data flag are both true.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            int temp = 0;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName,
                       MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);



            // Unselected test cases skip all runs, but the temperature stream is still turned off
            // at the end.
            if (testCase.TestResultObject.m_IsSelected)
            {


                var ans1 = FWAppObj.FWHost.ShowMessage("Please place RFO#1 in between TPR#MP3 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                if (ans1.ResponseButton == ResponseButton.OK)
                {
                    // Derives the starting load from the potential power. Evaluated in floating
                    // point, a value of 15 gives 15*1000/12000*1000 = 1250, the field's initial
                    // value. If the helper value is an integer type, the division truncates first
                    // and the result differs.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000 / 12000 * 1000;


                    CommonHelper.IsSkip_testCase = false;
                    // Repeats runs until RUN_Load reports a final outcome. A false return comes
                    // only from the cooled-down branch, after MaxLoad has already been lowered for
                    // the next pass.
                    while (true)
                    {
                        if (RUN_Load(testCase.TestResultObject, CoilType.FFC, 60))
                        {

                            break;
                        }
                    };
                    // Queues the pre-power-transfer messages for the report stage once the run
                    // loop has finished.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.SHOW_REPORT, CoilType.COILSEL_RX));

                }
                // Turns off the two SRQ settings that RUN_Load enables before each run. This
                // happens even when the operator did not confirm the placement prompt.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false,(int)(byte) QIHelper.PotentialPowerValue);
               ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false,(int)(byte) QIHelper.PotentialPowerValue);
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return IsTestcaseInter;
        }
        /// <summary>
        /// Does one complete run and returns true when the test case has a final result. Returns
        /// false only when a retry at a lower load is wanted. It also returns true when the
        /// thermomux data is missing, after marking the result NA. maxtemp is the pass limit in °C,
        /// and the waiting call also receives it.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
           bool b = false;
            // Counted before anything else, so even a run that ends without temperature data gets
            // its own capture name.
            icount++;
            List<MeasurementChannels> lstMeasChannel = new List<MeasurementChannels>() { MeasurementChannels.Channel1_MP, MeasurementChannels.Channel2, MeasurementChannels.Channel3, MeasurementChannels.Channel4, MeasurementChannels.Channel12, MeasurementChannels.Channel13_MP };
            ObjComm.Start_Service(testCase.TestId, lstMeasChannel, true);
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                //If Temperature data is available
                b = true;

                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                // Resets the tester and reapplies the coil, Q-factor, resonance and power settings
                // before each run, so a retry does not carry over settings from the previous run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false,false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FFC, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true,10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false,2);

                QIHelper.IsFODTestEnabled = false;
                // Starts peak-temperature tracking for this run. It is read into
                // crossedMaxTemperature and switched off again once the wait returns.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true,(int)(byte) QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (int)(byte)QIHelper.PotentialPowerValue);

                
                // The operator places the coil and the foreign object only after the tester is
                // configured, and the test case starts after that.
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.StartTestCase_V_1_3(4, CoilType.FFC, SectionID.Sec6_3_1_WirelessPowerTransfer, true);

                // Each range value in the first list pairs with the offset at the same index in
                // the second list.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 335, 500, 750 },new List<double> {0, -0.3, -0.3 });
                // Turns the current load step into a resistance setting. With MaxLoad 1250 the
                // value is 12000/1250*1000 = 9600. After one 50 step down it is 12000/1200*1000 =
                // 10000, so lower load steps give larger settings.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(12000 / MaxLoad * 1000));
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Blocks until the wait ends, using the status message from AddStatusMsgs and the
                // temperature limit. Its result picks the branch below only after the forced-stop,
                // retry-limit and no-message checks have not applied.
                bool res = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);

                double crossedMaxTemperature = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> maxTempRead = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;



                // The list only ever holds this one peak reading, so Max() below returns that
                // value.
                maxTempRead.Add(crossedMaxTemperature);
                QITestResult qtestObjTemp = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // These checks run in order, and the first match ends the run. A forced stop on
                // high temperature fails the test and records the peak. It clears the shared flag
                // first, so a later run does not see it still set.
                if (ModuleHelperTPR.fodReachedMaxTemp == true)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Max_FO_Temperature_MP, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Temperature, Measurement_Unit_Prefix.NOPREFIX));
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry == true)
                {
                    // Cleared before returning so the next check starts from false. An exceeded
                    // digital-ping retry limit makes the whole result Invalid.
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.Invalid;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;
                }
                else if ((ObjComm.GetupdatedQImsgs()).Count <= 0)
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.NA;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }
                else
                {
                    if (res)//Valid for FO reach max temp
                    {
                        // Below 400 the stepping stops and the peak temperature decides pass or
                        // fail. Starting from 1250 and dropping 50 per retry, the steps go 1250,
                        // 1200, … 400, 350. That makes 350 the first value recorded, after 18
                        // retries.
                        if (MaxLoad < 400)
                        {
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                            double mymaxvalue = maxTempRead.Max();
                            if (mymaxvalue <= maxtemp)
                            {
                                qtestObjTemp.UpdateTestResult(TestResult.PASS);
                                qtestObjTemp.UpdateTestDesc("FO reached Max temperature of :" + mymaxvalue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qtestObjTemp.UpdateTestResult(TestResult.FAIL);
                                qtestObjTemp.UpdateTestDesc("FO reached Max temperature of :" + mymaxvalue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Max_FO_Temperature_MP, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), mymaxvalue, Measurement_Unit.Temperature, Measurement_Unit_Prefix.NOPREFIX));
                            qITestResult.AddTest(qtestObjTemp);
                            b = true;
                            return b;
                           
                        }
                        else
                        {
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                            DialogResult dialogresult = DialogResult.None;
                            // At or above 400, the operator must let the object return to ambient
                            // temperature. OK lowers the load and returns false, so
                            // ExecuteTestcase runs again. Cancel ends the test as Invalid.
                            dialogresult = CoolDownFOD(MaxLoad);
                            if (dialogresult == DialogResult.OK)
                            {
                                MaxLoad = MaxLoad - 50;
                                b = false;
                               return b;
                            }
                            else
                            {
                                qtestObjTemp.UpdateTestResult(TestResult.Invalid);
                                qtestObjTemp.UpdateTestDesc("Test aborted !");
                                qITestResult.AddTest(qtestObjTemp);
                                b = true;
                                return b;
                            }
                        }



                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        // The run counts as having reached power transfer if either of two things
                        // is true. There is an end-power-transfer message in the power transfer
                        // phase. Or a received-power-hold message is directly followed by a
                        // test-script message.
                        List<QIMsg> qImsglist = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.EndPowerTransfer_803 && x.phaseType == Phase_Type.Power_transfer_Phase);
                        var TestEnded = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.ReceivedPowerHold_822);
                        bool testended = false;
                        if (TestEnded != null)
                        {
                            var msg2 = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, TestEnded, false, MsgDecodedEnum.SourceModeInteractionVolt);
                            if (msg2?.msgType == MsgType.ReceivedTestScript) testended = true;

                        }
                        // The non-short-circuit OR evaluates both sides. Either condition on its
                        // own is enough to record the peak temperature against the limit.
                        if (qImsglist.Count > 0 | testended)
                        {
                            double mymaxvalue = maxTempRead.Max();
                            if (mymaxvalue <= maxtemp)
                            {
                                qtestObjTemp.UpdateTestResult(TestResult.PASS);
                                qtestObjTemp.UpdateTestDesc("FO reached Max temperature of :" + mymaxvalue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                            }
                            else
                            {
                                qtestObjTemp.UpdateTestResult(TestResult.FAIL);
                                qtestObjTemp.UpdateTestDesc("FO reached Max temperature of :" + mymaxvalue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Max_FO_Temperature_MP, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), mymaxvalue, Measurement_Unit.Temperature, Measurement_Unit_Prefix.NOPREFIX));
                        }
                        else
                        {
                            // A Test_End assertion in the stream marks a run that ended normally
                            // without power transfer, which gives NA. Without that assertion the
                            // run is a failure.
                            AssersionMsg msg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Test_End.ToString());
                            if (msg != null)
                                qtestObjTemp.UpdateTestResult(TestResult.NA);
                            else
                                qtestObjTemp.UpdateTestResult(TestResult.FAIL);
                            qtestObjTemp.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                        }
                        qITestResult.AddTest(qtestObjTemp);
                        b = true;
                        return b;
                    }
                }
            }
            else
            {
                b = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.NA);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return b;
            }
        }
        /// <summary>
        /// Makes sure the thermomux is configured, then shows an OK/Cancel prompt with the load
        /// step where power was removed, formatted with up to three decimals. Returns Cancel unless
        /// the operator clicks OK.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult boolStopFOD = DialogResult.Cancel;

            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            boolStopFOD = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " + "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName,
             MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return boolStopFOD;

        }
        #region Start_Service
        /// <summary>
        /// Builds the status list that the waiting call watches. It holds one expected data-stream
        /// communication message, with the texts shown when that message has or has not been
        /// received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstQImsgs = new List<StatusMessageElement>();
            StatusMessageElement statusElement1 = new StatusMessageElement(MsgType.DataStream_Comm, false, 1, MsgDecodedEnum.SourceModeInteractionVolt);
            statusElement1.strReceivedExpData = "Tester established Communication with BSUT.";
            statusElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstQImsgs.Add(statusElement1);

            return new StatusMessage(lstQImsgs, 1);
        }
        #endregion
        #region Validate Test Functions
        //Validate Test
        public override bool ValidateTest()
        {
            bool b = false;
            try
            {
                // Renames the capture saved under the last run's name to the plain test id. Runs
                // stopped earlier keep their _Run suffix. Any exception is only logged, and the
                // method returns false either way.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run"+icount.ToString(), testCase.TestId);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return b;
        }
        //Validate SubTest
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    #endregion
    }
}
