/*
 * Runs a foreign-object heating test on a base station under test, with the operator placing a
 * foreign object and a spacer while a thermomux streams ambient and object temperatures.
 * ExecuteTestcase enables the temperature stream and repeatedly calls RUN_Load. Each call starts a
 * capture, configures the tester, transfers power until the wait ends, then grades the run into a
 * sub-result. When power is cut at a load above the floor, CoolDownFOD asks the operator to wait
 * for cooling. MaxLoad drops by 50 and the run repeats. ValidateTest then renames the last
 * capture, using the run counter shared with RUN_Load.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_PERF_FOD_MP_TC2a : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Starting value only; ExecuteTestcase overwrites it before the first RUN_Load call, and
        /// each retry in RUN_Load lowers it by 50.
        /// </summary>
        double MaxLoad = 1250.0;
        /// <summary>
        /// Counts RUN_Load calls over this instance's life and is never reset, so each capture gets
        /// a distinct "_RunN" suffix and ValidateTest can find the last one.
        /// </summary>
        private int icount = 0;

        public override bool ExecuteTestcase()
        {
            bool flag = false;
            // Test Begins
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // An unselected test case does nothing but toggle the stream, and returns false.
            if (testCase.TestResultObject.m_IsSelected)
            {
                WebUIMessageReply obj = FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#MP3 coil and RFO#1 and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                if (obj.ResponseButton == ResponseButton.OK)

                {
                    // Derives the starting load from the potential power, e.g. a value of 15 gives
                    // 15 * 1000 / 12000 * 1000 = 1250. RUN_Load later inverts this when it sets
                    // the full-load resistance.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000.0 / 12000 * 1000;
                    CommonHelper.IsSkip_testCase = false;
                    // RUN_Load returns false only when the operator chose to cool down and retry
                    // at a lower load, so the empty loop repeats until any other outcome.
                    while (!RUN_Load(testCase.TestResultObject, CoilType.TX_SystemTest_Turnkey_Coil_3C2, 60))
                    {
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.InPowerTransfer_Sys_Test, CoilType.TX_Dynamic_Phases));
                    // Turns off what RUN_Load enabled with true on each run, once the last run has
                    // finished.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);
                }
            }
            // Matches the enable at the start, so the stream is off again whatever the loop's
            // outcome.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return flag;
        }

        /// <summary>
        /// Returns true when the test is finished, whether PASS, FAIL, NC or SKIPPED, and false
        /// only to ask ExecuteTestcase for another run at a load 50 lower. The maxtemp argument is
        /// the temperature limit used to grade the foreign object.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool flag = false;
            icount++;
            // The two external temperature channels match the operator prompt: Channel-1 for
            // ambient, Channel-2 for the foreign object.
            List<MeasurementChannels> measurementChannels = new List<MeasurementChannels>() { MeasurementChannels.BSUT_V, MeasurementChannels.BSUT_I, MeasurementChannels.TPR_V, MeasurementChannels.TPR_I, MeasurementChannels.External_Ch1_Temperature, MeasurementChannels.External_Ch2_Temperature };
            ObjComm.Start_Service(testCase.TestId, measurementChannels, true, 495);
            // Without live thermomux data the whole setup is skipped, and the method falls through
            // to the NC result at the end.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                flag = true;
                // The coil is removed before the tester is cleared and reconfigured, then placed
                // again with the foreign object just before the test starts.
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TX_SystemTest_Turnkey_Coil_3C2, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false;
                // Makes RTDataManager keep the peak temperature during the run; it is read and
                // switched off straight after the wait below.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (byte)QIHelper.PotentialPowerValue);
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.StartTestCase_V_1_3(4u, CoilType.TX_SystemTest_Turnkey_Coil_3C2, SectionID.In_Power_Transfer, bStoreDataStrm: true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 335, 500, 750 }, new List<double>() { 0, -.3, -.3 });
                // Inverts the MaxLoad formula, e.g. 12000 / 1250 * 1000 = 9600, and after one
                // retry 12000 / 1200 * 1000 = 10000. The resistance rises as MaxLoad falls.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((12000.0 / MaxLoad) * 1000));

                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Blocks until the COMM_ESTABLISHED status from AddStatusMsgs is met, the timeout
                // passes or the temperature limit is hit; the result picks the branch below.
                bool validmsgs = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);

                double Fotemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> tempList = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                // The list holds only this single reading, so the Max calls below return Fotemp.
                tempList.Add(Fotemp);
                var tres1 = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;

                // The branches are tested in order; an over-temperature stop takes precedence over
                // every other outcome. The shared flag is cleared so a later run does not see it.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.CHIPSet_Temperature, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue,Measurement_Unit.Celsius, Measurement_Unit_Prefix.None));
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
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.NC;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }
                else if (validmsgs)
                {
                    // Below 400 the load is not stepped down further, and this run's peak
                    // temperature is graded against maxtemp (inclusive). At 400 or above, the run
                    // retries at a lower load.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        double maxTemp = tempList.Max();
                        if (maxTemp <= maxtemp)
                        {
                            tres1.UpdateTestResult(TestResult.PASS);
                            tres1.UpdateTestDesc($"FO reached Max temperature of :{maxTemp.ToString("##.###")} °C, Spec Limit is [ <{maxtemp} °C]");
                        }
                        else
                        {
                            tres1.UpdateTestResult(TestResult.FAIL);
                            tres1.UpdateTestDesc($"FO reached Max temperature of :{maxTemp.ToString("##.###")} °C , Spec Limit is [ <{maxtemp} °C]");
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.CHIPSet_Temperature, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), maxTemp, Measurement_Unit.Celsius, Measurement_Unit_Prefix.None));
                        qITestResult.AddTest(tres1);
                        flag = true;
                        return flag;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        DialogResult dialogResultskip = DialogResult.None;
                        // OK lowers MaxLoad and returns false so the loop runs again; Cancel
                        // records SKIPPED and ends the test.
                        dialogResultskip = CoolDownFOD(MaxLoad);
                        if (dialogResultskip == DialogResult.OK)
                        {
                            MaxLoad -= 50;
                            flag = false;
                            return flag;
                        }
                        tres1.UpdateTestResult(TestResult.SKIPPED);
                        tres1.UpdateTestDesc("Test aborted !");
                        qITestResult.AddTest(tres1);
                        flag = true;
                        return flag;

                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    // The wait failed, so the capture is checked for any message received in the
                    // power transfer phase, or for an FOD status followed directly by End Power
                    // Transfer. Either one means power transfer was reached and the temperature is
                    // graded.
                    List<QIMsg> messagelist = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.MsgsRcvd && x.phaseType == Phase_Type.Power_transfer_Phase);
                    QIMsg fodStatusMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.FOD_Status);
                    bool stop = false;
                    if (fodStatusMsg != null)
                    {
                        QIMsg immediateMsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, fodStatusMsg, false, MsgDecodedEnum.COMM_ESTABLISHED);
                        if (((immediateMsg != null) ? immediateMsg.msgType : MsgType.NONE) == MsgType.End_Power_Transfer)
                            stop = true;
                    }
                    if (messagelist.Count > 0 || stop)
                    {
                        double maxTemp = tempList.Max();
                        if (maxTemp <= maxtemp)
                        {
                            tres1.UpdateTestResult(TestResult.PASS);
                            tres1.UpdateTestDesc($"FO reached Max temperature of :{maxTemp.ToString("##.###")} °C, Spec Limit is [ <{maxtemp} °C]");
                        }
                        else
                        {
                            tres1.UpdateTestResult(TestResult.FAIL);
                            tres1.UpdateTestDesc($"FO reached Max temperature of :{maxTemp.ToString("##.###")} °C , Spec Limit is [ <{maxtemp} °C]");
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.CHIPSet_Temperature, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), maxTemp, Measurement_Unit.Celsius, Measurement_Unit_Prefix.None));
                    }
                    else
                    {
                        // If power transfer was never reached, a BSS_False assertion from the
                        // stream makes the result NC; otherwise it is recorded as PASS.
                        AssersionMsg assersionMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == AppFrameWork.TestStatus.BSS_False.ToString());
                        if (assersionMsg != null)
                            tres1.UpdateTestResult(TestResult.NC);
                        else
                            tres1.UpdateTestResult(TestResult.PASS);
                        tres1.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(tres1);
                    flag = true;
                    return flag;
                }
            }
            flag = true;
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            qITestResult.UpdateTestResult(TestResult.NC);
            qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
            return flag;

        }
        /// <summary>
        /// The cutoff value is shown in the operator message, labelled in mA. The method returns
        /// the operator's OK or Cancel choice, which RUN_Load uses to decide whether to retry.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            // Turns the thermomux on when it is not already producing data, before the operator
            // waits for cooling.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dialogResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" +
                    "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
           
                return dialogResult;
        }


        /// <summary>
        /// Builds a one-element status list that waits for a single COMM_ESTABLISHED received
        /// message. The two strings are the texts shown while it is met or still pending.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement han = new StatusMessageElement(MsgType.MsgsRcvd, false, 1, MsgDecodedEnum.COMM_ESTABLISHED)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            statusMessageElements.Add(han);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 1);
            return statusMessage;
        }

        public override bool ValidateTest()
        {
            bool flag = false;
            try
            {
                // Renames the capture from the last run's "_RunN" name to the plain test id;
                // icount must still hold the last run's count here.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                // A rename failure is only logged, and the method returns false either way.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }
            return flag;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
