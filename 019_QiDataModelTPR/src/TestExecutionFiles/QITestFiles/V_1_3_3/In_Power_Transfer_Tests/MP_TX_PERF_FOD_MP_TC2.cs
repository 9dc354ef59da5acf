/*
 * Runs a foreign-object heating check on a base station under test with the MPTX7 test coil, while
 * a thermomux streams the ambient and foreign-object temperatures. ExecuteTestcase shows the setup
 * prompts, then calls RUN_Load again and again until it returns true. Each call is one capture run
 * that ends in a verdict or asks for another attempt. When the transmitter cuts power under load,
 * the operator lets the object cool, MaxLoad drops by 50 and the run repeats with a higher load
 * resistance. The shared fields MaxLoad and icount carry this state between runs, and ValidateTest
 * later renames the last run's capture.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using TelroTra;
using LordeLix;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_PERF_FOD_MP_TC2 : TCExecutionAbstract  
   {
        /// <summary>
        /// Load value that sets the resistance in RUN_Load; it keeps its value between RUN_Load
        /// calls, so each cool-down retry starts from the value the last retry left.
        /// </summary>
        int MaxLoad = 1000;
        /// <summary>
        /// Run counter, incremented at the start of each RUN_Load. It builds the capture names
        /// "&lt;TestId&gt;_Run&lt;n&gt;" given to Stop_Service and later to ValidateTest.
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
        /// The flags set here are read by the streaming and helper layers during RUN_Load. The
        /// temperature stream is turned off again at the end whether or not the test case was
        /// selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
           
            bool _Is_Pass = false;

            // For FOD:
            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true; 
            // FOD common:
            LordeLix.QIHelper.IsFODTestEnabled = true; 
            
            int MaxTimetogetTemp = 0;
            System.Windows.Forms.DialogResult dialogResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            // Only a selected test case runs; otherwise only the probe-connection prompt is shown
            // before the stream is disabled.
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.WebUIMessageReply result = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#7 coil and RFO#1 and click Ok.", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (result.ResponseButton == AppFrameWork.ResponseButton.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // RUN_Load returns false only after a cool-down retry the operator confirmed
                    // with OK, so this loop repeats once per confirmed retry and stops on any
                    // verdict, skip or abort.
                    while (true)
                    {
                        if (RUN_Load(testCase.TestResultObject, CoilType.MP_TX_FOD_MPTX7, 60)) { break; }
                    }
      
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Power_Measurement_Module, CoilType.None));


                }
            }

            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;


            return _Is_Pass;
        }

        /// <summary>
        /// Runs one capture and writes its verdict into qITestResult, either directly or as a child
        /// FODTEMPERATURECHECK result. It returns true when the outer loop should stop and false
        /// when another run at a lower MaxLoad is wanted. maxtemp is both the limit passed to the
        /// message wait and the pass threshold.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool returnValue = false;
            icount++; // To run testcase using multiple coils ceating individual Run
            
            // Supply voltage, current and power, timing and both thermomux temperature channels
            // are streamed, so the maximum foreign-object temperature can be read after the wait.
            List<MeasurementChannels> measurementChannels = new List<MeasurementChannels> { MeasurementChannels.Voltage_To_PTX,
            MeasurementChannels.Current_To_PTX, MeasurementChannels.Power_To_PTX ,MeasurementChannels.TX_DTMF_PLL_TIMING, MeasurementChannels.ENV_Temperature_1,MeasurementChannels.ENV_Temperature_2};

            ObjComm.Start_Service(testCase.TestId, measurementChannels, true, 900);

            // Both the stream request and actual thermomux data are needed; if data is missing the
            // run is aborted in the final else and no coil action takes place.
            if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                {
                   
                       returnValue = true;

                        ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MP_TX_FOD_MPTX7, true, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);

                        // FOD test:
                        LordeLix.QIHelper.IsFODTestEnabled = false;
                        // The running maximum is collected only while this flag is on. It is
                        // cleared right after MaxTemperatureValue is read, so the next run starts
                        // its own maximum.
                        AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true; // to get max temperature

                        ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, false);
                        // The spec strings are parsed with IntTryParse, falling back to 0 on bad
                        // input, and passed with 5445 and 12000 to QIHelper.readingint to give the
                        // two noise settings.
                        ObjComm.StartTestCase_V_1_3(3, CoilType.MP_TX_FOD_MPTX7, SectionID.O, true, false,
                                                            system_reference_noise_maximum: QIHelper.readingint(Converter.IntTryParse(Constants.SPEC_1_3_69, 0), 5445), system_reference_noise_maximum_cutoff_time: QIHelper.readingint(Converter.IntTryParse(Constants.SPEC_1_3_70, 0), 12000));
                        // The resistance is 5000 / MaxLoad * 1000, truncated to int. MaxLoad 1000
                        // gives 5000, 950 gives 5263.15 which becomes 5263, and 350 gives 14285.
                        // Each retry therefore uses a larger resistance.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(5000.0 / MaxLoad * 1000.0));
                        ObjComm.HwCoilAction(testCase.TestCaseEnum);

                        // The result decides the branch further down: true goes to the load-retry
                        // path, false goes to the power-transfer-phase check.
                        bool validstatus = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);

                        double MaxTemp = AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                        // The list only ever holds the one maximum read above, so the later
                        // vs_templist.Max() calls return that same value.
                        List<double> vs_templist = new List<double>();
                        AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                        vs_templist.Add(MaxTemp);
                        QITestResult testResult = new QITestResult(Constants.FODTEMPERATURECHECK);
                        CommonHelper.IsTestcasesavin = false;


                        // The helper sets this flag when the foreign object overheated. It is
                        // reset here so later runs don't see it. The whole test fails with the
                        // measured maximum recorded, and the loop stops.
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());

                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.fodMaxTemp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                                                                                                              AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue,
                                                                                                                              AppFrameWork.Measurement_Unit.degreeCelsius, AppFrameWork.Measurement_Unit_Prefix.Units));
                            return true;
                        }

                        // Checked after the overheating flag and before the message checks. The
                        // flag is cleared so it does not carry into another test, and the case
                        // ends as a Warning.
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                            qITestResult.TestResult = TestResult.Warning; 
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return true;
                        }

                        else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                                qITestResult.TestDesc = "";
                                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                                qITestResult.TestResult = TestResult.NA;
                                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                                return true;
                        }

                        else if (validstatus)  // FO reached max temperature
                        {
                            // Temperature is only judged once MaxLoad has dropped below 400.
                            // Starting from 1000 in steps of 50, that takes 13 confirmed
                            // cool-downs (1000 down to 350); 400 itself still leads to a retry.
                            if (MaxLoad < 400)
                            {
                                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                                double fodMaxTemp = vs_templist.Max();


                                // Pass means the single recorded maximum is at most maxtemp. For
                                // example, 58.2 with maxtemp 60 passes and 61.0 fails.
                                if (fodMaxTemp <= maxtemp)
                                {
                                    testResult.UpdateTestResult(TestResult.PASS);
                                    testResult.UpdateTestDesc("FO reached Max temperature of :" + fodMaxTemp.ToString("##.###") + " °C, Spec Limit is [ <"+ maxtemp+" °C]",-1);
                                }
                                else
                                {
                                    testResult.UpdateTestResult(TestResult.FAIL);
                                    testResult.UpdateTestDesc("FO reached Max temperature of :" + fodMaxTemp.ToString("##.###")+ " °C , Spec Limit is [ <" + maxtemp + " °C]",-1);
                                }
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.fodMaxTemp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                                                                                                                  fodMaxTemp,
                                                                                                                                  AppFrameWork.Measurement_Unit.degreeCelsius, AppFrameWork.Measurement_Unit_Prefix.Units));
                                // The child result is attached to the test case's result object.
                                qITestResult.AddTest(testResult, true);
                                returnValue = true;
                                return returnValue;


                            }
                            else
                            {
                                // The current run's capture is stopped before the cool-down
                                // prompt, so the retry records under a new _Run<n> name.
                                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                                DialogResult dialogResultCoolDown = DialogResult.None;
                                // The current MaxLoad is shown to the operator as the cut-off
                                // value.
                                dialogResultCoolDown = CoolDownFOD(MaxLoad);

                                if (dialogResultCoolDown == DialogResult.OK)
                                {
                                    // Returning false makes ExecuteTestcase call RUN_Load again,
                                    // with icount and the load resistance both increased.
                                    MaxLoad -= 50;
                                    returnValue = false;
                                    return returnValue;
                                }
                                else
                                {
                                    testResult.UpdateTestResult(TestResult.SKIPPED);
                                    testResult.UpdateTestDesc("Test aborted !",-1);
                                    qITestResult.AddTest(testResult, true);
                                    returnValue = true;
                                    return returnValue;
                                }
                            }

                        }
                        else
                        {

                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());

                            // Power transfer counts as reached if a power-handover message was
                            // seen in the power-transfer phase.
                            List<QIMsg> check = ObjComm.m_StrmSrv.QiMsgList.FindAll(delegate (QIMsg x) { return x.msgType == MsgType.POWER_HANDOVER && x.phaseType == Phase_Type.Power_transfer_Phase; });
                            QIMsg NegotiationMsg = ObjComm.m_StrmSrv.QiMsgList.Find(delegate (QIMsg x) { return x.msgType == MsgType.START_POWER_TRANSFER; });
                            bool Negotiation = false;
                            if (NegotiationMsg != null)
                            {
                                // It also counts if the first message after START_POWER_TRANSFER,
                                // looked up with the static power-negotiation decode, has the
                                // msgType value checked on the next line.
                                QIMsg NextMsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, NegotiationMsg, false, MsgDecodedEnum.Static_Power_Negotiation_Phase_Status);
                                if (NextMsg != null && (int)NextMsg.msgType == 0xAAE8) Negotiation = true;
                            }
                            // The non-short-circuit | is harmless here because both sides are
                            // plain bools already computed.
                            if (check.Count > 0 | Negotiation)
                            {
                                // The same temperature rule as the validstatus branch is applied,
                                // without the MaxLoad gate.
                                double fodMaxTemp = vs_templist.Max();

                                if (fodMaxTemp <= maxtemp)
                                {
                                    testResult.UpdateTestResult(TestResult.PASS);
                                    testResult.UpdateTestDesc("FO reached Max temperature of :" + fodMaxTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);
                                }
                                else
                                {
                                    testResult.UpdateTestResult(TestResult.FAIL);
                                    testResult.UpdateTestDesc("FO reached Max temperature of :" + fodMaxTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                                }
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.fodMaxTemp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                                                                                                                  fodMaxTemp,
                                                                                                                                  AppFrameWork.Measurement_Unit.degreeCelsius, AppFrameWork.Measurement_Unit_Prefix.Units));
                            }
                            else if (ObjComm.m_StrmSrv.FWAserMsgList.Find(delegate (AssersionMsg x) { return x.MsgDesc == AppFrameWork.TestStatus.Test_Started.ToString(); }) != null)
                                    testResult.UpdateTestResult(TestResult.SKIPPED);
                            else
                                    testResult.UpdateTestResult(TestResult.FAIL);

                            // This description is added only when power transfer was not reached.
                            if (!(check.Count > 0 | Negotiation))
                                testResult.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);

                          

                            // Every outcome of this branch ends the loop, whether PASS, FAIL or
                            // SKIPPED.
                            qITestResult.AddTest(testResult, true);
                            returnValue = true;
                            return returnValue;

                        }

                    
                }
                else
                {
                    // No thermomux data: the parent result is Aborted and the loop stops, so
                    // nothing is placed or powered in this run.
                    returnValue = true;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.Aborted);
                    qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                    return returnValue;
                }
            }

        /// <summary>
        /// If the thermomux is not yet delivering data it is configured first, so the operator can
        /// watch the object cool. OK asks for another run and Cancel skips the test. The value is
        /// printed with "#0.###", so 950 shows as "950".
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dlgResult = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            // ask operator to click OK once FO cool down
            dlgResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return dlgResult;
        }
        /// <summary>
        /// Builds the status message the FOD wait shows to the operator. Its one element waits for
        /// a POWER_TRANSMITTER_MAX_POWER message and carries the text shown when communication has
        /// or hasn't been established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.POWER_TRANSMITTER_MAX_POWER, false, 1, MsgDecodedEnum.ManufactureInformation);
            sme.strReceivedExpData = "Tester established Communication with BSUT.";
            sme.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(sme);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 1);
            return statusMessage;
        }

        /// <summary>
        /// Renames the capture from the last run, "&lt;TestId&gt;_Run&lt;icount&gt;", to the plain
        /// test id. Any exception is written to the debug log instead of being thrown.
        /// </summary>
        public override bool ValidateTest()
        {
            bool IsPass = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + exc?.ToString());
            }

            return IsPass;
        }

        /// <summary>
        /// Each sub-test result is accepted as it is.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData) {
            return true;
        }
   }
}
