/*
 * Runs a foreign-object heating test on a base station: the user places a reference coil with a
 * foreign object, the tester draws power at a set load, and the object's peak thermomux
 * temperature is checked against a limit. ExecuteTestcase calls RUN_Load in a loop. RUN_Load
 * returns false only after a successful run at a load of 400 or more when the user confirms
 * cool-down, and that lowers MaxLoad by 50 for the next pass. MaxLoad and icount live on the
 * instance and are not reset between calls. Each run's capture is stopped under TestId + "_Run" +
 * icount, and ValidateTest renames the capture for the current icount to TestId.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelroTra;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using LordeLix;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_PERF_FOD_MP_TC6 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the resistance given to FullLoadResistance. It starts at 1000 and drops by 50 after
        /// each confirmed cool-down, and a run is judged on temperature only once it is below 400.
        /// </summary>
        int MaxLoad = 1000;
        /// <summary>
        /// Raised at the start of every RUN_Load call and used to name that run's stopped capture.
        /// </summary>
        int icount = 0;
        public override void PreExecutionCheck() { }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool tc_status = false;
            // RUN_Load treats a disabled stream or missing temperature data as a setup error, so
            // streaming is switched on before it runs.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;           
            QIHelper.IsFODTestEnabled = true;
            DialogResult dgr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (testCase.TestResultObject.m_IsSelected)
            {
               WebUIMessageReply webUIRep = FWAppObj.FWHost.ShowMessage("Please place RFO#3 in between TPR#7 and Base Station and click Ok.","", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    if (webUIRep.ResponseButton == ResponseButton.Button_1)
                    { 
                        CommonHelper.IsSkip_testCase = false;
                        // RUN_Load returns false only to ask for another run at a lower load, so
                        // the loop ends once any branch records a final result.
                        while(true)
                        {
                            // 80 is the maximum allowed FOD temperature in °C, used both by the
                            // wait and by the PASS/FAIL comparison.
                            if (RUN_Load(testCase.TestResultObject, CoilType.Reference_Coil_RFO_3, 80))
                                break;
                        } //---- method to execute test cases and apply rules.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.ND, CoilType.PRU_1_0));
                    }
           }
            // Streaming is switched off on every path, including when the test is not selected or
            // the placement prompt is not confirmed.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return tc_status;
        }
        #region methods
        /// <summary>
        /// Performs one heating run at the current MaxLoad and records the outcome in qITestResult
        /// or in a "FOD Temperature check" child result. Returns true when that result is final and
        /// false when the caller should repeat at MaxLoad - 50.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool result = false;
            icount = icount + 1;
            List<MeasurementChannels> chnl_list = new List<MeasurementChannels>() { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.TMohm, MeasurementChannels.IOut, MeasurementChannels.VOut, MeasurementChannels.ThermoMuxChannel2 };

            // The channel list includes ThermoMuxChannel2, the FOD probe position named in the
            // setup prompt.
            ObjComm.Start_Service(testCase.TestId, chnl_list, true, 495);
            // Both the stream flag and live temperature data are required; otherwise the run ends
            // at once as UserIntervention.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) {
			    result = true;
			    ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.",FWAppObj.FWHost.AppDisplayName,MessageBoxButtons.OK, true);
			    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
			    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
			    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
			    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
			    QIHelper.IsFODTestEnabled = false;
			    // Max-temperature tracking is on only between here and the read below, so
			    // MaxTemperatureValue reflects the peak seen during this run's wait.
			    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
			    ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, false);
			    ObjComm.StartTestCase_V_1_3(3, coil, SectionID.In_Power_Transfer, true, false);
			    // Floating division, then truncation: MaxLoad 1000 gives 5000, 950 gives 5263 and
			    // 350 gives 14285, so a lower MaxLoad means a larger resistance.
			    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((5000d / MaxLoad) * 1000));
			    ObjComm.HwCoilAction(testCase.TestCaseEnum);
			    // Uses the Identification expectation from AddStatusMsgs and passes maxtemp as the
			    // FOD temperature limit for the wait.
			    bool isSuccess = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);// This Is Max temperature of FOD

			    double itn = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
			    var numlst = new List<double>();
			    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

			    // numlst holds only this single reading, so numlst.Max() below equals itn.
			    numlst.Add(itn);
			    QITestResult t1 = new QITestResult("FOD Temperature check");
			    CommonHelper.IsTestcasesavin = false;

			    // Branch order decides the outcome: a forced high-temperature stop is checked
			    // first, then the digital ping retry limit, then an empty message list, and only
			    // then isSuccess.
			    if (ModuleHelperTPR.fodReachedMaxTemp)
			    {
			        // The flag is reset here so a later run does not report this stop again.
			        ModuleHelperTPR.fodReachedMaxTemp = false;
			        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
			        qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
			        // The measurement timestamp is the start time of the first captured message.
			        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TM1_FoD_MaxTemperature, ObjComm?.m_StrmSrv?.QiMsgList
			                                      ?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Celsius, Measurement_Unit_Prefix.None));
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
                else if (ObjComm.GetupdatedQImsgs().Count() <= 0)
                {

                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.UserIntervention;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        return true;
			    }
			    else if (isSuccess)
			    {
			        // Only a run at a load below 400 is judged on temperature. Starting from 1000
			        // in steps of 50, that first happens at 350, after 13 confirmed cool-downs at
			        // 1000 down to 400.
			        if (MaxLoad < 400)
			        {
			            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
			            double max = numlst.Max();
			            // A peak equal to the limit passes: with maxtemp 80, a reading of 80.0 is
			            // PASS and 80.1 is FAIL.
			            if (max <= maxtemp)
			            {
			                t1.UpdateTestResult(TestResult.PASS);
			                t1.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
			            }
			            else
			            {
			                t1.UpdateTestResult(TestResult.FAIL);
			                t1.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
			            }
			            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TM1_FoD_MaxTemperature, ObjComm?.m_StrmSrv?.QiMsgList
			                                          ?.First()?.dStartTime.ToString(), max, Measurement_Unit.Celsius, Measurement_Unit_Prefix.None));
			            qITestResult.AddTest(t1);
			            result = true;
			            return result;

			        }
			        else
			        {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        DialogResult dr = System.Windows.Forms.DialogResult.None;
			            // MaxLoad is passed in and appears in the prompt as the mA value at which
			            // power was removed.
			            dr = CoolDownFOD(MaxLoad);
			            if (dr == System.Windows.Forms.DialogResult.OK)
			            {
			                // Returning false makes ExecuteTestcase call RUN_Load again, and the
			                // next run uses the larger resistance from the formula above.
			                MaxLoad = MaxLoad - 50;
			                result = false;
			                return result;
			            }
			            else
			            {
			                // Cancel, or any result other than OK, ends the test as SKIPPED.
			                t1.UpdateTestResult(TestResult.SKIPPED);
			                t1.UpdateTestDesc("Test aborted !");
			                qITestResult.AddTest(t1);
			                result = true;
			                return result;
			            }

			        }
			    }
                else
			    {
			        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
			        // When isSuccess is false, power transfer still counts as reached if an
			        // Identification message was seen in the power transfer phase.
			        List<QIMsg> r =ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Identification && x.phaseType == Phase_Type.Power_transfer_Phase);
                    QIMsg endMsg, nextMsg;
                    endMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.End_Power_Transfer);
                    bool r1=false;
                    if (endMsg !=null)
                    {
                        nextMsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, endMsg);
                        // It also counts if an End_Power_Transfer message is followed immediately
                        // by a NAK; a null next message counts as no NAK.
                        if(nextMsg!=null ? nextMsg.msgType == AppFrameWork.MsgType.NAK:false)
                            r1 = true;
                    }
                    if(r.Count() > 0 | r1)
                    {                      
			        double max = numlst.Max();
			        if (max <= maxtemp)
			        {
			        t1.UpdateTestResult(AppFrameWork.TestResult.PASS);
			        t1.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
			        }
			        else
			        {
			        t1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
			        t1.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
			        }
			        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TM1_FoD_MaxTemperature, ObjComm?.m_StrmSrv?.QiMsgList
			                                      ?.First()?.dStartTime.ToString(), max, Measurement_Unit.Celsius, Measurement_Unit_Prefix.None));
                    }
                    else
                    {
                        // Without that evidence, an END_TCFAIL status from the framework gives
                        // UserIntervention and anything else gives PASS, with the same description
                        // in both cases.
                        var aser = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.END_TCFAIL.ToString());
                        if (aser != null)
                            t1.UpdateTestResult(AppFrameWork.TestResult.UserIntervention);
                        else
                            t1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                        t1.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
			        qITestResult.AddTest(t1);
			        result = true;
			        return result;
			    }
 
             
            }
            else {
                result = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.UserIntervention);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return result;
            }

        }
        /// <summary>
        /// Turns on thermomux configuration first when temperature data is not flowing, then asks
        /// the user to wait for the FOD to cool. It returns the dialog result, and RUN_Load retries
        /// only on OK.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult res = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            // "#0.###" prints 950 as "950" and keeps up to three decimals for fractional values.
            res = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return res;
        }
        /// <summary>
        /// Builds the status list for the wait: one expected Identification message, with texts for
        /// received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement se = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.ND, null);
            se.strReceivedExpData = "Tester established Communication with BSUT.";
            se.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgs.Add(se);
            return new StatusMessage(statusMsgs, 1);
        }
        #endregion
        public override bool ValidateTest()//Note-For validating test as a whole.This method gets executed when Validate() method in API is called.
        {
            bool validate_status = false;
            try
            {
                // The capture from the last run is named with the current icount and is renamed to
                // the plain test id. Any exception is logged, and the method still returns
                // validate_status unchanged.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (System.Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex?.ToString()); }
            return validate_status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }

}
