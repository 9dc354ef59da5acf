/*
 * Runs a foreign object detection heating test in which the tester loads the power transmitter,
 * watches a thermomux probe on the foreign object, and grades the object's peak temperature
 * against a limit. ExecuteTestcase prompts the operator for the setup, then calls RUN_Load
 * repeatedly until it reports completion. Each RUN_Load pass starts a capture, configures the coil
 * and the load, and waits for messages. It then chooses a result from global flags, the received
 * messages and the peak temperature. When the transmitter keeps running, the load setting is
 * lowered by 50 and the run repeats after a cool-down prompt, so MaxLoad and icount carry state
 * across passes.
 */
using AppFrameWork;
using LordeLix;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using LordeLix;
using System.Windows.Forms;
using PelvoTec;
using PelvoTec;
using PelvoTec;
using LordeLix;
using LordeLix;
using LordeLix;
using LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_PERF_FOD_MP_TC5 : TCExecutionAbstract
    {
        /// <summary>
        /// Load setting shared by every pass; it starts at 1000, drops by 50 after each cool-down
        /// retry, and the temperature is graded once it falls below 400. The class never resets it.
        /// </summary>
        int MaxLoad = 1000;
        /// <summary>
        /// Pass counter that RUN_Load increments; capture names end in "_Run" plus this value, and
        /// ValidateTest uses it to find the last capture.
        /// </summary>
        int icount = 0;
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Always returns false, because IsTestDone is never set; the outcome is written into the
        /// test result objects instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool IsTestDone = false;
            // The temperature stream must be on before RUN_Load runs, because RUN_Load checks it
            // to decide whether thermomux data can be used at all.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            
            var result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK,
                 System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            // When the case is not selected, the only steps left are the probe prompt above and
            // turning the temperature stream off.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                var Response = FWAppObj.FWHost.ShowMessage("Please place RFO#2 in between TPR#7 and Base Station and click Ok.", "", "", System.Windows.Forms.MessageBoxButtons.OK,
             System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (Response.ResponseButton == ResponseButton.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Repeats until RUN_Load returns true. It returns false only after a cool-down
                    // retry with a lowered load, so with the starting value of 1000 there are at
                    // most 13 retries (1000 down to 400) before the grading pass at 350.
                    while (true)
                    {
                        var flag = RUN_Load(testCase.TestResultObject, CoilType.E_19, 60);
                        if (flag == true)
                            break;
                    }
                    // Queues the pre-in-power messages for later sub-test validation, tagged with
                    // EXT and coil E_01 even though the runs used E_19.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.EXT, CoilType.E_01));
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return IsTestDone;
        }
        /// <summary>
        /// Returns true when the test case has a final outcome and false only when the caller
        /// should run again with the lower load now held in MaxLoad. maxtemp is the temperature
        /// limit and is also passed to the message wait.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool IsCompleted = false;
            icount++;
            List<MeasurementChannels> lmsgs = new List<MeasurementChannels>() { MeasurementChannels.E_1_FOD1_HIGH_BYTE, MeasurementChannels.E_2_FOD1_LOW_BYTE, MeasurementChannels.E_3_DM_STATUS_BYTE,
            MeasurementChannels.E_4_DM_END_REASON, MeasurementChannels.E_12_POWER_TRANSFER_LENGTH,MeasurementChannels.E_13_FOD_REFERENCE_FACTOR };
            // Starts streaming the six FOD and power transfer channels listed above for this test
            // id; every exit path below stops the service under the name built from icount.
            ObjComm.Start_Service(testCase.TestId, lmsgs, true, 495);
            // Both the stream switch and the thermomux data flag must be set; otherwise the run is
            // marked NotTested without touching the coil.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
            {
                IsCompleted = true;
                // The coil is removed before it is reconfigured (E_19, reference Q factor and
                // resonance settings), and placed back with the FOD only afterwards.
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.E_19, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                // The FOD flag set in ExecuteTestcase is cleared here on every pass, before the
                // measurement starts.
                QIHelper.IsFODTestEnabled = false;
                // Peak temperature tracking runs only from here until it is read and turned off
                // after the wait, so the peak covers just this run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, false);
                ObjComm.StartTestCase_V_1_3(3, CoilType.E_19, SectionID._A23_FOREIGN_OBJECT_DETECTION_MEASUREMENT, true);
                // Resistance is 5000.0 / MaxLoad * 1000, truncated to int. With MaxLoad 1000 it is
                // 5000, with 950 it is 5263 (5263.15…), and with 350 it is 14285, so a lower
                // MaxLoad gives a larger resistance.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(5000.0 / MaxLoad * 1000));

                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Waits for the ping status message from AddStatusMsgs and stops on timeout or
                // when maxtemp is hit; the returned flag picks the branch below unless a global
                // flag has already been raised.
                var flag = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay,
                     00, AddStatusMsgs(), 600, maxtemp);
                // lTemp holds only this one peak value, so the Max calls below return it
                // unchanged.
                var Temp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> lTemp = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                lTemp.Add(Temp);
                QITestResult testresult = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // Checked first: a forced stop on over-temperature fails the run, and the global
                // flag is cleared so the next test does not see it.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc("Tester Force stopped Testcase due to reading high temperature (" + FWAppObj.FWHost.RTDataManager.MaxTemperatureValue + "°C)");
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FO_OBJECT_TEMPERATURE_20,
                        ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, AppFrameWork.Measurement_Unit.E_8_TEMPERATURE_C, Measurement_Unit_Prefix.E_8_));
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry == true)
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
                    qITestResult.TestResult = TestResult.NotTested;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }
                else if (flag == true)
                {
                    // The temperature is graded only once the load has been lowered below 400;
                    // before that, every successful run goes through a cool-down and a retry.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        var max = lTemp.Max();
                        if (max <= maxtemp)
                        {
                            testresult.UpdateTestResult(TestResult.PASS);
                            testresult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C, Spec Limit is [ <"+ maxtemp + " °C]");
                        }
                        else
                        {
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FO_OBJECT_TEMPERATURE_20,
                            ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), max, AppFrameWork.Measurement_Unit.E_8_TEMPERATURE_C, Measurement_Unit_Prefix.E_8_));
                        qITestResult.AddTest(testresult);
                        IsCompleted = true;
                        return IsCompleted;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        DialogResult result = DialogResult.None;
                        // MaxLoad is passed as the current shown in the prompt. OK returns false
                        // so the caller loops with a load lower by 50; Cancel ends the case as
                        // USER_ABORT.
                        result = CoolDownFOD(MaxLoad);
                        if (result == DialogResult.OK)
                        {
                            MaxLoad -= 50;
                            IsCompleted = false;
                            return IsCompleted;
                        }
                        else
                        {
                            testresult.UpdateTestResult(TestResult.USER_ABORT);
                            testresult.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(testresult);
                            IsCompleted = true;
                            return IsCompleted;
                        }
                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    // The flag was false, so the run counts as having transferred power if a
                    // digital ping phase ping was received, or if the message right after the last
                    // power control message starts power negotiation.
                    var pt_msgs = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.E20_QI_PRM_PING && x.phaseType == Phase_Type.DIGITAL_PING);
                    var lastmsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.E26_QI_PRM_LAST_POWERCONTROL_MSG_RECEIVED);
                    bool IsReceived = false;
                    if (lastmsg != null)
                    {
                        var msg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, lastmsg, false, MsgDecodedEnum.OUT_FO_TEMPERATURE_CHARACTERISTICS);
                        if (msg?.msgType == MsgType.E32_QI_POWER_NEGOTIATION_START)
                            IsReceived = true;
                    }
                    // Uses a non-short-circuit OR on two booleans; the result is the same as ||.
                    if (pt_msgs.Count > 0 | IsReceived)
                    {
                        var max = lTemp.Max();
                        if (max <= maxtemp)
                        {
                            testresult.UpdateTestResult(TestResult.PASS);
                            testresult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FO_OBJECT_TEMPERATURE_20,
                            ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), max, AppFrameWork.Measurement_Unit.E_8_TEMPERATURE_C, Measurement_Unit_Prefix.E_8_));
                    }
                    else
                    {
                        // With no power transfer evidence, the result is NotTested if the stream
                        // reported an object detected without a negotiation phase, and PASS
                        // otherwise. Both cases share the same description.
                        var testStatus = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.ObjectDetectedbutNegotiationPhasenotReceived.ToString());
                        if (testStatus != null)
                            testresult.UpdateTestResult(TestResult.NotTested);
                        else
                            testresult.UpdateTestResult(TestResult.PASS);
                        testresult.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(testresult);
                    IsCompleted = true;
                    return IsCompleted;
                }
            }
            else
            {
                // Without thermomux data there is nothing to grade, but the capture started above
                // is still stopped.
                IsCompleted = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.NotTested);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return IsCompleted;
            }
        }


        /// <summary>
        /// Turns the thermomux on again if its data stopped, so the operator can watch the object
        /// cool before pressing OK. Returns the button pressed; any result other than OK is treated
        /// as an abort by RUN_Load.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" +
                        "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName,
                        System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
            return result;
        }
        /// <summary>
        /// Expects a single ping message in the OUT_FO_TEMPERATURE_CHARACTERISTICS decode. The two
        /// texts are the operator hints for whether communication with the base station under test
        /// was reached.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMsg1 = new StatusMessageElement(MsgType.E20_QI_PRM_PING, false, 1,
                MsgDecodedEnum.OUT_FO_TEMPERATURE_CHARACTERISTICS);
            statusMsg1.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMsg1);
            return new StatusMessage(statusMessageElements, 1);
        }
        /// <summary>
        /// Renames only the last run's capture (the current icount) to the plain test id. Errors
        /// are logged, not thrown, and the method always returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool flag = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.E_Exception, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return flag;
        }
        /// <summary>
        /// Accepts every queued validation entry without checking its packets.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return true;
        }
    }
}
