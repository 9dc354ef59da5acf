/*
 * Runs a foreign-object heating test against a base station: a reference foreign object sits off
 * centre between the TPR#7 coil and the base station while the tester draws power and watches a
 * thermomux temperature channel. ExecuteTestcase turns on the temperature stream, prompts the
 * operator, then calls RUN_Load in a loop until it returns true. Each RUN_Load call is one capture
 * run. If power transfer is confirmed it stops only once MaxLoad has fallen below 400; otherwise
 * it waits for the operator to let the object cool, lowers MaxLoad by 50 and asks for another run.
 * The fields MaxLoad and icount carry state between runs, and ValidateTest renames the capture of
 * the last run.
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
    public class MP_TX_PERF_FOD_MP_TC4 : TCExecutionAbstract
    {
        /// <summary>
        /// Load setting in the same units that CoolDownFOD shows as mA; it starts at 1000, drops by
        /// 50 after each cooled-down run and sets the load resistance for the next run.
        /// </summary>
        int MaxLoad = 1000;
        /// <summary>
        /// Count of RUN_Load calls, used in the "_Run" suffix of each capture name so ValidateTest
        /// can find the capture of the last run.
        /// </summary>
        int icount = 0;
        #region Framework Generated Methods
        public override void PreExecutionCheck()
        {

        }
        #endregion
        public override bool PreValidationCheck()
        {
            return true;
        }


        /// <summary>
        /// Returns the local status, which is never set to true here; the verdict is written into
        /// testCase.TestResultObject by RUN_Load.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;

            #region Execute Test

            // RUN_Load reports an Error unless this flag is still true, so it has to be set before
            // the loop starts.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");

            // The whole load sequence runs only for a selected test case; otherwise only the
            // stream flag is switched on and off again.
            if (testCase.TestResultObject.m_IsSelected)
            {
                WebUIMessageReply reply1 = FWAppObj.FWHost.ShowMessage("Please place RFO#1 off centre in between TPR#7 and Base Station and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                if (reply1.ResponseButton == ResponseButton.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // RUN_Load returns false only after the operator confirms cool-down at a load
                    // of 400 or above, so the loop ends on a verdict, an error or an abort.
                    while (true)
                    {
                        if (RUN_Load(testCase.TestResultObject, CoilType.TPR_7, 60))
                            break;
                    }
                    qIvalidationhelpers.Add(new QiDataModelTPR.QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.MP_TX_PERF_FOD_MP_TC4, CoilType.TPR_1A));
                }
            }

            // Turned off on every path once the loop has finished or the test was skipped.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            #endregion
            return status;
        }
         
        /// <summary>
        /// Performs one run at the current MaxLoad and returns true when a final result has been
        /// written into qITestResult, or false when the caller should retry at a lower load. The
        /// checks after the wait run in a fixed order: over-temperature stop, too many digital ping
        /// retries, no Qi messages, confirmed power transfer, then the fallback analysis.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool flag = false;
            icount++;
            List<MeasurementChannels> channels = new List<MeasurementChannels>() { MeasurementChannels.IOUT_CH, MeasurementChannels.VOUT_CH,
                MeasurementChannels.Rectified_Voltage , MeasurementChannels.IOUT_CH_Load2, MeasurementChannels.VOUT_CH_Load2, MeasurementChannels.VRECT_CH_Load2};
            // Capture starts before any operator prompt so the whole run is recorded; every branch
            // below stops it under the name TestId + "_Run" + icount.
            ObjComm.Start_Service(testCase.TestId, channels, true, (int)archiveFrequency.Hz_495);

            // Both the streaming flag set by ExecuteTestcase and live thermomux data are needed;
            // without them no temperature can be judged, so the run ends with Error.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == true && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
            {
                flag = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_7, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                // The FOD flag is cleared here, while the maximum-temperature tracker is turned on
                // just before the coil goes back with the object, so the peak covers only this
                // run.
                QIHelper.IsFODTestEnabled = false;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.StartTestCase_V_1_3(3, CoilType.TPR_7, SectionID.BASE_1_3_3_1_3_3_1_3_3_10, true, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V1_3_3);
                // Load resistance is 5000 / MaxLoad * 1000 cast to int: 1000 gives 5000 and 950
                // gives 5263. A lower MaxLoad therefore means a larger resistance.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(5000d / MaxLoad * 1000d));
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Blocks until the status messages from AddStatusMsgs are seen or the helper gives
                // up. maxtemp (60 from the caller) is passed in, and the returned state picks the
                // branch below together with the flags read after it.
                bool state = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);
                // Peak reading is taken and the tracker is switched off before any branch, so
                // every verdict path uses the same value.
                double maxReadTemperature = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> maxReadTemperatureList = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                // The list holds only this single reading, so Max() below returns
                // maxReadTemperature.
                maxReadTemperatureList.Add(maxReadTemperature);

                QITestResult Subtestresult = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;

                // Checked first: an over-temperature stop fails the whole test case and records
                // the peak without adding a subtest. The flag is cleared so a later run starts
                // fresh.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc(String.Format("Tester Force stopped Testcase due to reading high temperature ({0}\u00B0C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_Temperature, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.degreecelcius, Measurement_Unit_Prefix.UNITY));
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
                else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.Error;
                    return true;
                }
                else if (state)
                {
                    // Starting from 1000 in steps of 50, this branch is reached on the fourteenth
                    // run, when MaxLoad is 350. The earlier runs at 1000 down to 400 go through
                    // the cool-down prompt instead.
                    if (MaxLoad < 400)
                    {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());

                        double result = maxReadTemperatureList.Max();
                        // The limit is inclusive: a peak of exactly maxtemp passes, although the
                        // description text shows "<".
                        if (result <= maxtemp)
                        {
                            Subtestresult.UpdateTestResult(TestResult.PASS);
                            Subtestresult.UpdateTestDesc("FO reached Max temperature of :" + result.ToString("##.###") + " \u00B0C, Spec Limit is [ <" + maxtemp.ToString() + " \u00B0C]");
                        }
                        else
                        {
                            Subtestresult.UpdateTestResult(TestResult.FAIL);
                            Subtestresult.UpdateTestDesc("FO reached Max temperature of :" + result.ToString("##.###") + " \u00B0C , Spec Limit is [ <" + maxtemp.ToString() + " \u00B0C]");
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_Temperature, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), result, Measurement_Unit.degreecelcius, Measurement_Unit_Prefix.UNITY));
                        qITestResult.AddTest(Subtestresult);
                        flag = true;
                        return flag;
                    }
                    else
                    {

                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());

                        DialogResult k = DialogResult.None;
                         // Capture is already stopped, so the operator can wait for the object to
                         // cool without recording. OK asks for another run at a lower load; any
                         // other reply ends the test as Aborted.
                         k = CoolDownFOD(MaxLoad);
                        if (k == DialogResult.OK)
                        {
                            MaxLoad = MaxLoad - 50;
                            flag = false;
                            return flag;
                        }
                        else
                        {
                            Subtestresult.UpdateTestResult(TestResult.Aborted);
                            Subtestresult.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(Subtestresult);
                            flag = true;
                            return flag;
                        }

                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    //Check
                    var check = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Power_Control_Hold_off && x.phaseType == Phase_Type.RX_Req_Phase);

                    //if ACK(0x02)  is dected even tough state is false
                    var qiMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.UnExpected_MSG);
                    bool unexpectedAck = false;
                    if (qiMsg != null)
                    {
                        // An ACK right after an unexpected message is the second sign of power
                        // transfer; the null-conditional covers the case where no message follows.
                        var newUnexpeced = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, qiMsg, false, MsgDecodedEnum.ANY);
                        if (newUnexpeced?.msgType == MsgType.ACK)
                            unexpectedAck = true;
                    }

                    // If either sign is present, the run is judged on temperature just like the
                    // confirmed-transfer branch.
                    if (check.Count > 0 | unexpectedAck == true)
                    {
                        double maxtempprop = maxReadTemperatureList.Max();
                        if (maxtempprop <= maxtemp)
                        {
                            Subtestresult.UpdateTestResult(TestResult.PASS);
                            Subtestresult.UpdateTestDesc("FO reached Max temperature of :" + maxtempprop.ToString("##.###") + " \u00B0C, Spec Limit is [ <" + maxtemp.ToString() + " \u00B0C]");
                        }
                        else
                        {
                            Subtestresult.UpdateTestResult(TestResult.FAIL);
                            Subtestresult.UpdateTestDesc("FO reached Max temperature of :" + maxtempprop.ToString("##.###") + " \u00B0C , Spec Limit is [ <" + maxtemp.ToString() + " \u00B0C]");
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_Temperature, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), maxtempprop, Measurement_Unit.degreecelcius, Measurement_Unit_Prefix.UNITY));
                    }
                    else
                    {
                        // Without power transfer, a framework "Aborted" message makes the subtest
                        // an Error; otherwise the base station refusing power transfer counts as
                        // PASS.
                        if (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Aborted.ToString()) != null)
                            Subtestresult.UpdateTestResult(TestResult.Error);
                        else
                            Subtestresult.UpdateTestResult(TestResult.PASS);
                        Subtestresult.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }

                    qITestResult.AddTest(Subtestresult);
                    flag = true;
                    return flag;
                }
            }
            else
            {
                flag = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.Error);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return flag;
            }
        }
        /// <summary>
        /// Returns the operator's OK or Cancel after the object has cooled. Before the prompt it
        /// turns thermomux configuration back on when temperature data has stopped, so the next run
        /// can pass the data check in RUN_Load.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult reply = DialogResult.Cancel;
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            reply = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel,
System.Windows.Forms.MessageBoxIcon.Asterisk);
            return reply;
        }

        /// <summary>
        /// Builds the expectation for the wait in RUN_Load: one Power Control Hold-off element, any
        /// decoding, combined with MatchOR. The two strings are the operator hints shown when the
        /// message is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1, MsgDecodedEnum.ANY, null);
            sme1.strReceivedExpData = "Tester established Communication with BSUT.";
            sme1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgElements.Add(sme1);
            StatusMessage smsg = new StatusMessage(msgElements, (int)StatusEnum.MatchOR);
            return smsg;
        }
        #region Framework Generated Methods
        /// <summary>
        /// Gives the capture from the last run the plain TestId name. A failure here is only logged
        /// to the UI debug logger, and the method returns false either way.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI_Only, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }

            return status;
        }
        /// <summary>
        /// Always returns true, so no per-packet validation is done for this test.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        #endregion
    }
}
