/*
 * Runs a foreign-object heating test on a base station and records a pass, fail, error or aborted
 * result with the peak temperature it measured. ExecuteTestcase prompts for the probe and spacer
 * setup, then calls RUN_Load repeatedly until it returns true. Each RUN_Load call starts a
 * capture, reconfigures the tester, applies a load resistance derived from MaxLoad, waits for
 * messages and then classifies the outcome. When power is cut and the operator confirms cool-down,
 * MaxLoad drops by 50 and RUN_Load returns false so the loop retries with a higher resistance.
 * ValidateTest then renames the last capture, which is named from icount.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelroTra;
using LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// Result details are written into testCase.TestResultObject and testCase.m_MeasurementObj
    /// rather than into the status returned by ExecuteTestcase.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC3 : TCExecutionAbstract
    {
        /// <summary>
        /// Both fields keep their values across RUN_Load calls. MaxLoad starts at 1000 and is
        /// lowered by 50 on each retry, and icount numbers the capture runs. Nothing in this class
        /// resets either field.
        /// </summary>
        int MaxLoad = 1000; int icount = 0;
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// The returned status is never set to true here, so this method returns false on every
        /// path. The outcome is read from the test result object that RUN_Load fills in.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // RUN_Load requires this flag together with TemperatureDataEnabled before it runs the
            // load sequence, so it must be set before the loop starts.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            // RUN_Load clears this flag again after the coil is configured and before the coil and
            // foreign object are placed.
            LordeLix.QIHelper.IsFODTestEnabled = true;
            int maxtemp = 0;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            // If the case is not selected, only the probe prompt and the stream toggling happen.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // Pre - Inpower Check  
                WebUIMessageReply replyFOD_EPT = FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#7 coil and RFO#1 and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                if (replyFOD_EPT.ResponseButton == AppFrameWork.ResponseButton.OK)
                {
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // RUN_Load returns false only when the operator accepts a cool-down retry, and
                    // each retry lowers MaxLoad by 50. MaxLoad can take at most 13 values, 1000
                    // down to 400, before the MaxLoad < 400 branch ends the run, so the loop
                    // cannot retry without limit.
                    while (true)
                    {
                        if (RUN_Load(this.testCase.TestResultObject, CoilType.TPR__Nominal___APP9___RFO___Nominal__Power_Transfer, 60))
                        {
                            break;
                        }
                    }
                    // The pre-in-power messages are collected only after the load loop has
                    // finished.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.COIL_TYPE__BPP___Nominal__Power_Transfer));

                }
            }
           
            // The stream is switched off on every path out of this method, including when the case
            // is not selected.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return status;
        }

        /// <summary>
        /// Returns true when a final result has been stored in qITestResult and false when another
        /// run is needed with the reduced MaxLoad. The maxtemp argument is the pass limit in °C.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool result = false;
            // Incrementing before the capture starts gives each run a distinct "_Run" + icount
            // name for Stop_Service and ValidateTest.
            icount++;
            List<MeasurementChannels> measure_channel = new List<MeasurementChannels> { MeasurementChannels.PG1_I, MeasurementChannels.FO1_T, MeasurementChannels.FO2_T, MeasurementChannels.AMBIENT_T, MeasurementChannels.PG1_I_mA, MeasurementChannels.PG1_I_AVG };
            ObjComm.Start_Service(testCase.TestId, measure_channel, true, 495);
            // Without live thermomux data, the code skips the whole sequence and falls through to
            // the Error branch at the end.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
            {
                result = true;
                var DR = ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR__Nominal___APP9___RFO___Nominal__Power_Transfer, true, true);
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                LordeLix.QIHelper.IsFODTestEnabled = false;
                // Max-value tracking is enabled just before the coil and foreign object are
                // placed, so the peak reading covers only this run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                var DR1 = ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.StartTestCase_V_1_3(3, CoilType.TPR__Nominal___APP9___RFO___Nominal__Power_Transfer, SectionID.Null_Section__Not_Start_Reference, true, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.None);
                // The resistance rises as MaxLoad falls. For example, 5000 / 1000 * 1000 gives
                // 5000 and 5000 / 950 * 1000 = 5263.16 truncates to 5263. At MaxLoad 350 it
                // becomes 14285.
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(5000d / MaxLoad * 1000d));
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // The wait is bounded by a 10-minute delay and receives maxtemp. Its result
                // selects the flag branch below only after the earlier checks have all failed to
                // match.
                bool flag = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600,maxtemp);

                // The peak is read and tracking is turned off in the same step, so mtemp only ever
                // holds this one value and mtemp.Max() equals it.
                var MaxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> mtemp = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                mtemp.Add(MaxTemp);
                QITestResult qITestResult_actual = new QITestResult("FOD Temperature check");// Result
                QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
                
                // The checks are ordered by priority: over-temperature stop, then digital ping
                // retries exceeded, then no messages at all, then the wait result. The global
                // flags are cleared when they are consumed so the next run starts clean.
                if (ModuleHelperTPR.fodReachedMaxTemp == true)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Temperature_Stop, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Digree_Celsius, Measurement_Unit_Prefix.None));
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry == true)
                {
                    // Exceeding digital ping retries is recorded as PASS for this case.
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.TestResult = TestResult.PASS;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;
                }
                else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    // The description is cleared first so that only the no-ping message remains.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.Error;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    return true;
                }
                else if (flag)
                {
                    // Below 400, no further reduction is attempted, and the temperature verdict is
                    // made from this run.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                       
                        double max_fo_temp = mtemp.Max();
                        // The reading passes when it is at or below the limit. For example, 60.0
                        // against a limit of 60 gives PASS.
                        if (max_fo_temp <= maxtemp)
                        {
                            qITestResult_actual.UpdateTestResult(TestResult.PASS);
                            qITestResult_actual.UpdateTestDesc("FO reached Max temperature of :" + max_fo_temp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            qITestResult_actual.UpdateTestResult(TestResult.FAIL);
                            qITestResult_actual.UpdateTestDesc("FO reached Max temperature of :" + max_fo_temp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Temperature_Stop, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), max_fo_temp, Measurement_Unit.Digree_Celsius, Measurement_Unit_Prefix.None));
                        qITestResult.AddTest(qITestResult_actual, true);
                        result = true;
                        return result;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                        DialogResult GetOtherOption = DialogResult.None;
                        // MaxLoad is passed as the cut-off shown to the operator. OK means the
                        // foreign object has cooled and triggers a retry, while any other reply
                        // aborts the case.
                        GetOtherOption = CoolDownFOD(MaxLoad);
                        if (GetOtherOption == DialogResult.OK)
                        {
                            // For example, 1000 becomes 950, so the next RUN_Load applies 5263
                            // instead of 5000.
                            MaxLoad = MaxLoad - 50;
                            result = false;
                            return result;
                        }
                        else
                        {
                            qITestResult_actual.UpdateTestResult(TestResult.Aborted);
                            qITestResult_actual.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(qITestResult_actual, true);
                            result = true;
                            return result;
                        }
                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    bool PT_flag = false;
                    // The run counts as reaching power transfer if a Ping_NRST appears in the
                    // power-transfer phase, or if the message immediately after an End-of-Charge
                    // packet is a DATA_LOG_I error status. Both operands of the | operator are
                    // evaluated.
                    List<QIMsg> Datalog_Phase = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Ping_NRST && x.phaseType == Phase_Type.Power_transfer_Phase);
                    QIMsg Datalog_Ec = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.ID_E_C__ID_E_C__End_of_Charge_Packet);
                    if (Datalog_Ec != null)
                    {
                        var LastSend = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, Datalog_Ec, false, MsgDecodedEnum.UnknownErrorPacket3010);
                        if (LastSend != null && LastSend.msgType == MsgType.DATA_LOG_I_Error_Status_CP)
                            PT_flag = true;
                    }
                    if (Datalog_Phase.Count > 0 | PT_flag)
                    {
                        double max_fo_temp = mtemp.Max();
                        if (max_fo_temp <= maxtemp)
                        {
                            qITestResult_actual.UpdateTestResult(TestResult.PASS);
                            qITestResult_actual.UpdateTestDesc("FO reached Max temperature of :" + max_fo_temp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            qITestResult_actual.UpdateTestResult(TestResult.FAIL);
                            qITestResult_actual.UpdateTestDesc("FO reached Max temperature of :" + max_fo_temp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Temperature_Stop, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), max_fo_temp, Measurement_Unit.Digree_Celsius, Measurement_Unit_Prefix.None));

                    }
                    else
                    {
                        // If power transfer was never reached, a BPTx_Fail assertion from the
                        // stream service turns the result into Error. Without that assertion the
                        // case is recorded as PASS.
                        AssersionMsg Assertion = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.BPTx_Fail.ToString());
                        if (Assertion != null)
                            qITestResult_actual.UpdateTestResult(TestResult.Error);
                        else
                            qITestResult_actual.UpdateTestResult(TestResult.PASS);
                        qITestResult_actual.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }

                    qITestResult.AddTest(qITestResult_actual, true);

                    result = true;
                    return result;
                }

            }
            else
            {
                // The run is marked final here so the retry loop in ExecuteTestcase stops instead
                // of repeating without thermomux data.
                result = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                qITestResult.UpdateTestResult(TestResult.Error);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return result;

            }
        }

        /// <summary>
        /// Shows an OK/Cancel prompt, and its reply decides whether RUN_Load retries or aborts. The
        /// argument is formatted with "#0.###", so 950 is shown as "950 mA".
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            // If thermomux data has stopped, the thermomux is reconfigured before the operator
            // waits for the object to reach ambient temperature.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return result;
        }
        /// <summary>
        /// Builds the status list used while waiting for messages. It holds a single Ping_NRST
        /// element with texts shown when communication is or is not yet established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmesagelst = new List<StatusMessageElement>();
            StatusMessageElement statusMsg1 = new StatusMessageElement(MsgType.Ping_NRST, false, 1, MsgDecodedEnum.UnknownErrorPacket3010);
            statusMsg1.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmesagelst.Add(statusMsg1);
            return new StatusMessage(statusmesagelst, 1);
        }
        public override bool ValidateTest()
        {
            bool flag = false;

            // The capture of the last run, named TestId_Run{icount}, is renamed to the plain
            // TestId. A failure is only logged, and the method still returns false.
            try { ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount, testCase.TestId); }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }
            return flag;
        }
        /// <summary>
        /// Sub-test validation always succeeds for this case.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData) { return true; }
    }
}
