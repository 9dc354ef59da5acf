/*
 * Runs a foreign-object (FOD) heating test on an EPP base station and turns the highest measured
 * FOD temperature into a pass or fail verdict. ExecuteTestcase prompts the operator and hands
 * control to RunFOD. RunFOD calls RunFODtestCase in a loop. Each run starts a named capture,
 * configures the receiver load, waits for tester messages and stores that run's maximum
 * temperature in itempvalues under the run number icount. If the transmitter cut power early at a
 * load above 400 mA, the operator lets the FOD cool down and the next run uses a lower maximum
 * current. Static flags on CommonHelper and ModuleHelperTPR, set outside this class, end the loop
 * early.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using System.Windows.Forms;
using TelroTraTPR;
using System.Threading;
using QiDataResultsModel;
using Microsoft.AspNetCore.Http.Features;

namespace QiDataModelTPR
{
    namespace QITestCases
    {
        /// <summary>
        /// Holds state across all runs of one execution: icount and itempvalues keep growing with
        /// each RunFODtestCase call, and neither is reset in this class.
        /// </summary>
        public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC1 : iTestCase
        {
            #region Private properties
            private QI_TesterCommCfg m_ObjComm = null;
            private TestCaseDetails testObj = null;
            /// <summary>
            /// Created empty in the constructor and exposed through qIvalidationhelpers; nothing in
            /// this class adds entries to it.
            /// </summary>
            private List<QIvalidationhelper> _qivalidation = null;
            /// <summary>
            /// Maps run number (icount at the time of the run) to the maximum temperature read
            /// during that run; RunFOD takes its verdict from the largest value across all entries.
            /// </summary>
            private Dictionary<int, double> itempvalues = new Dictionary<int, double>();
            /// <summary>
            /// Run counter, incremented at the very start of RunFODtestCase, before any early
            /// return, so attempts that stopped early also consume a number; it is appended to
            /// TestId to name each capture.
            /// </summary>
            private int icount = 0;
            /// <summary>
            /// Stays 0 in this class and is passed as the message count to both wait calls in
            /// RunFODtestCase.
            /// </summary>
            private int iFWmsgCount = 0;
            #endregion
            #region Public Properties
            public TestCaseDetails testCase { get => testObj;  set => testObj = value; }
            public QI_TesterCommCfg ObjComm
            {
                get => m_ObjComm;

                set => m_ObjComm = value;
               
            }
            public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
            #endregion

            /// <summary>
            /// Obtains the tester communication configuration through GetTesterCommCfgObject with
            /// argument false and prepares the validation list.
            /// </summary>
            public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC1()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();

            }
           
            /// <summary>
            /// The outcome is written to the test result object; the returned iRet is never set to
            /// true.
            /// </summary>
            public bool ExecuteTestcase()
            {

                bool iRet = false;
                // Only the EPP1 DUT profile runs the FOD test; any other profile is marked PASS
                // with a not-applicable description.
                if (QIHelper._dutProfile == DutProfile.eDutProfileEpp1)
                {
                    //Enable Thermomux
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                    // Set here and again inside every run, before the test sequence is started.
                    QIHelper.IsFODTestEnabled = true;

                    //Thermomux message box initialization
                    DialogResult res = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                    // The thermomux stream is enabled before this check and disabled after it,
                    // whether or not the case is selected.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        WebUIMessageReply res1 = FWAppObj.FWHost.ShowMessage("Please place Coil TPR#7 on BSUT along with centered FOD", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        if (res1.ResponseButton == ResponseButton.OK)
                        {
                            // Must be cleared first, because RunFODtestCase returns false
                            // immediately while this flag is set, and RunFOD would then report a
                            // thermomux data error.
                            CommonHelper.IsSkip_testCase = false;


                            // First run allows 1000 mA of receiver load and uses a 60 °C pass
                            // limit.
                            RunFOD(1000, testCase.TestResultObject, 60, CoilType.TPR_CPC7FOD);

                        }

                    }
                    //disable Thermomux
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                    // When uncoupled coils are enabled, the FOD load is put back into current mode
                    // once the test is over.
                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UncoupledCoilsEnabled))
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.eLoadMode_Current);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                    testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
                }
                return iRet;
            }
            /// <summary>
            /// Renames the last signal capture to TestId plus the current icount, which is the name
            /// given to the most recent run; exceptions are only logged, and the method returns
            /// false.
            /// </summary>
            public bool ValidateTest()
            {
                bool iRet = false;
                try
                {
                    ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);

                }
                catch (Exception ex)
                {

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eExceptionOnly, testCase.TestId + " -> ValidateTest()" + ex);
                }


                return iRet;
            }
            /// <summary>
            /// Repeats runs until one gives a final answer. Example: first run at 1000 mA; the
            /// transmitter shuts down with TestDuration 300 and detach current 720, so the operator
            /// cools the FOD and the next run uses 670 mA. A detach current of 430 would give 380,
            /// which is raised to the 400 floor. Once a run ends with detach current at or below
            /// 400, or with a duration outside 0–550, the maximum over all runs is judged against
            /// maxtemp.
            /// </summary>
            public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp, CoilType coil)
            {


                bool iRet = false;
                double TestDuration = 0, detachCurrent = 0;

                try
                {

                    while (true)
                    {
                        // A false return means a forced stop, a skip flag, or no thermomux
                        // streaming; all three are reported as a thermomux data error and end the
                        // loop.
                        if (RunFODtestCase(dmaxcurrent_mA, coil, out TestDuration, out detachCurrent, maxtemp))
                        {
                            if (CommonHelper.ForceStoptestCase)
                            {
                                qITestResult.UpdateTestResult(TestResult.eUnableToRunCompleteTest);
                                qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                                return false;
                            }
                            // The flag is cleared before returning so that a later run does not
                            // see it.
                            if (ModuleHelperTPR.fodReachedMaxTemp)
                            {
                                ModuleHelperTPR.fodReachedMaxTemp = false;
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                                return false;
                            }
                            else
                                if (CommonHelper.DigitalPingMaxRetry)
                            {
                                CommonHelper.DigitalPingMaxRetry = false;
                                qITestResult.UpdateTestResult(TestResult.Error);
                                qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                                return false;
                            }
                            else
                                 if (TestDuration > 0 && TestDuration < 550)
                            {
                                
                                DialogResult coolRet = DialogResult.None;
                                // Only detach currents above 400 mA need a cool-down and a retry;
                                // lower ones go straight to the verdict.
                                if (detachCurrent > 400)
                                    coolRet = CoolDownFOD(detachCurrent);
                                else
                                    coolRet = DialogResult.OK;
                                if (coolRet == DialogResult.OK)
                                {
                                    if (detachCurrent <= 400)
                                    {

                                        // itempvalues holds at least the entry added by the run
                                        // that just returned true; FirstOrDefault reports the
                                        // earliest run number that reached this maximum.
                                        double max = itempvalues.Values.Max();
                                        // The limit is inclusive here (a maximum equal to maxtemp
                                        // passes), although the description text shows "<".
                                        if (max<= maxtemp)
                                        {
                                            qITestResult.UpdateTestResult(TestResult.PASS);
                                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == max).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                        }
                                        else
                                        {
                                            qITestResult.UpdateTestResult(TestResult.FAIL);
                                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == max).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                                        }
                                        // Whatever the verdict, the maximum temperature is also
                                        // stored as a measurement in degrees Celsius.
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", max.ToString(), Measurement_Unit.degreeCelsius, "None"));
                                        return iRet;
                                    }
                                    // Next run's maximum load is 50 mA below the current at which
                                    // power was cut, with a floor of 400 mA.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 400)
                                    {
                                        dmaxcurrent_mA = 400;
                                    }
                                }
                                else
                                {
                                    // Cancel in the cool-down dialog aborts the whole case.
                                    qITestResult.UpdateTestResult(TestResult.eUnableToRunCompleteTest);
                                    qITestResult.UpdateTestDesc("Test aborted !");
                                    return iRet;
                                }
                            }
                            else
                            {
                                // Final verdict for runs that were not cut short, using the same
                                // rule and text as the early-shutdown branch above.
                                double max = itempvalues.Values.Max();
                                if (max <= maxtemp)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == max).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == max).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                                }

                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", max.ToString(), Measurement_Unit.degreeCelsius, "None"));
                                return iRet;
                            }
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.Error);
                            qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                            break;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any exception ends the case as unable to run; the log text names
                    // ValidateTest() even though it comes from this method.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eExceptionOnly, testCase.TestId + " -> ValidateTest()" + ex);
                    qITestResult.UpdateTestResult(TestResult.eUnableToRunCompleteTest);
                    qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                }
                return iRet;
            }

            /// <summary>
            /// Performs one FOD run and reports, through out parameters, how long power transfer
            /// lasted after FOD passed and the load current at shutdown. It returns true only when
            /// thermomux temperature data is streaming. The capture is started and stopped under
            /// the same name, TestId plus icount.
            /// </summary>
            public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent, int maxTemp)
            {
                bool iRet = false;
                detachCurrent = 0;
                TestDuration = 0;
                // Incremented before the early returns below, so a forced stop or skip still uses
                // up a run number.
                icount++;

                if (CommonHelper.ForceStoptestCase)
                    return false;
                if (CommonHelper.IsSkip_testCase)
                    return false;


                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eExceptionOnly, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

                // Receiver input voltage and current, output voltage, one temperature channel and
                // both thermomux channels (ambient on channel 1, FOD on channel 2, as the operator
                // prompt asks) are captured.
                List<MeasurementChannels> msgs = new List<MeasurementChannels> {
                        MeasurementChannels.eRX_V_IN, 
                        MeasurementChannels.eRX_I_IN, 
                        MeasurementChannels.eRX_V_OUT,
                        MeasurementChannels.eTEMPERATURE_1,
                        MeasurementChannels.eTHERMOMUX_CHANNEL1,
                        MeasurementChannels.eTHERMOMUX_CHANNEL2 };


                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                ObjComm.Start_Service(testCase.TestId + icount.ToString(), msgs, true, 223);
                // Without both temperature streaming and temperature data, no test runs,
                // detachCurrent is set to the requested current, and the method returns false.
                if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                {
                    iRet = true;
                    // The coil must be off the base station while it is selected and the receiver
                    // is configured.
                    m_ObjComm.ShowMessage_Place_and_remove("Remove " + coil.ToString() + " Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                    // Rectified voltage target in mV; the minimum load below is 50 mA.
                    int i_mV_Vrect = 5000;
                    //Configuring RqQfactor
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                    Thread.Sleep(20);
                    //Configure receiver rectified voltage.

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(i_mV_Vrect);
                    //Configure receiver Maximum load current.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1d);
                    //Configure receiver Minimum load current.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1d);
                    QIHelper.IsFODTestEnabled = true;
                    // Sets the FOD test duration to 600, in the milliseconds implied by the field
                    // name, before the test case is started.
                    C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                    ObjComm.StartTestCase(29, 1, coil, true, false, false);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true, 0d);
                    // Operator places the coil together with the FOD only after the test case has
                    // been started and configured.
                    m_ObjComm.ShowMessage_Place_and_remove("Place " + coil.ToString() + " Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                    // Maximum-temperature tracking is on only while the wait calls run, so
                    // MaxTemperatureValue covers this run's power transfer.
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                    

                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    
                    // First wait, bounded by the 10-minute delay parameter, with the expected
                    // status message that confirms communication with the BSUT.
                    ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, maxTemp);
                    // Power transfer is treated as still running when messages exist, the last one
                    // is a firmware status message, there is no Failed or PTShutDown assertion,
                    // and the temperature limit was not hit; only then is the wait extended.
                    if(ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.eFWStatusMsg && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Failed) == null
                        && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.PTShutDown) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        var phase4Blocks = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Phase4);
                        List<QIMsg> qiMsgs = phase4Blocks.Count > 0 ? phase4Blocks.Last().qIMsgs : new List<QIMsg>();

                        // Length of the last Phase 4 block. Example: if the delay parameter were
                        // 600 and Phase 4 lasted 420, waitTimeRemain is 180 and the second wait is
                        // 190. Without Phase 4 messages the full delay is assumed, so the extra
                        // wait is only 10.
                        double timePase4 = qiMsgs.Count > 0 ? qiMsgs.Last().dStopTime-qiMsgs.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                        int waitTimeRemain = 0;
                        if (timePase4 < ObjComm.QITimingParameters._10_MinutesDelay)
                            waitTimeRemain = ObjComm.QITimingParameters._10_MinutesDelay - (int)timePase4;

                        ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, waitTimeRemain+10, iFWmsgCount,null , waitTimeRemain + 10, maxTemp);


                    }
                    //disable thermomux to controller
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;


                    double maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    // icount is unique for each call, so each run adds exactly one new key.
                    itempvalues.Add(icount, maxtemp);
                    AssersionMsg AsMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.PTShutDown);
                    AssersionMsg AsMsgPass = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FODPassed);
                    // With both a shutdown and a FOD-passed assertion, duration runs from the end
                    // of FOD pass to the start of shutdown. The backward scan starts just before
                    // the shutdown message and takes the e-load value of the nearest coil action
                    // response as the detach current; index 0 is not checked.
                    if (AsMsg != null && AsMsgPass != null)
                    {
                        TestDuration = AsMsg.dStartTime - AsMsgPass.dStopTime;

                        for (int index = AsMsg.iMsgInd - 1; index > 0; index--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[index].msgType == MsgType.eExtCoilActionRespMsg)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[index].EloadValue;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Defaults to the requested current when no shutdown was found, so RunFOD
                        // cannot move to a lower current unless a shutdown was detected.
                        detachCurrent = dmaxcurrent_mA;
                        
                        // With FOD passed but no shutdown, duration runs to the stop time of the
                        // last Qi message. The latest coil action response supplies the detach
                        // current; if that load was in current mode, detachCurrent becomes -1,
                        // which RunFOD treats as at or below 400.
                        if (AsMsgPass != null)
                        {
                            if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                                TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - AsMsgPass.dStartTime;
                            int index = ObjComm.m_StrmSrv.FWAserMsgList.Count-1;
                            bool elokIsloadcurrent = false;
                            while (index > 0)
                            {
                                if (ObjComm.m_StrmSrv.FWAserMsgList[index].msgType == MsgType.eExtCoilActionRespMsg)
                                {
                                    detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[index].EloadValue;
                                    if (ObjComm.m_StrmSrv.FWAserMsgList[index].eloadMode == EloadMode.eLoadMode_Current)
                                        elokIsloadcurrent = true;
                                    else
                                        elokIsloadcurrent = false;
                                    break;
                                }
                                index--;
                            }
                            if (elokIsloadcurrent)
                            {
                                detachCurrent = -1;
                                dmaxcurrent_mA = -1;
                            }
                            

                        }

                    }


                }
                else
                {
                    detachCurrent = dmaxcurrent_mA;
                    iRet = false;
                }
                // Runs on both paths, so every capture started above is stopped under the same
                // name.
                QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                return iRet;
            }

            /// <summary>
            /// Waits for the FOD to return to ambient temperature after an early shutdown. The
            /// thermomux is configured first when temperature data is off. OK continues with a
            /// lower current and Cancel aborts the case in RunFOD.
            /// </summary>
            public DialogResult CoolDownFOD(double cutOffCurrent)
            {

                DialogResult res = DialogResult.Cancel;

                
                if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                
                res = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                     FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                
                return res;
            }

            /// <summary>
            /// Builds the expected-status set used by the first wait: one firmware status message
            /// decoded as eFWSvc30_Sent, with texts for received and not-yet-received
            /// communication, and a count of 1.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
                StatusMessageElement elementRP0 = new StatusMessageElement(MsgType.eFWStatusMsg, false, 1, MsgDecodedEnum.eFWSvc30_Sent, null)
                {
                    strReceivedExpData = "Tester established Communication with BSUT.",
                    strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!",
                };
                statusMsg.Add(elementRP0);
                return new StatusMessage(statusMsg, 1);
            }

        }
    }
}
