/*
 * Runs a foreign-object heating test as a series of runs. The operator is prompted to set up the
 * probes and the object. Each run streams measurements, drives the coil and electronic load up to
 * a current ceiling, waits for messages and records that run's peak thermomux temperature. After
 * each run the outcome is classified from shared static flags and from assertion messages. When
 * power is removed early above 50 mA, the operator cools the object and the run repeats with a
 * lower ceiling; the verdict compares the highest recorded peak with a limit, and validation
 * renames the last run's capture.
 */
using AppFrameWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_2_Test_25d : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, including calls that
        /// return early on a stop or skip flag; it keys itempvalues and names each capture
        /// "TestId_RunN".
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Message index passed to both waits; it is set to zero here and in ExecuteTestcase and
        /// not changed anywhere else in this class.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature per run number. Because icount only grows, each Add gets a fresh key;
        /// the map is never cleared, so each verdict considers every run this instance has made.
        /// </summary>
        System.Collections.Generic.Dictionary<int, double> itempvalues = new System.Collections.Generic.Dictionary<int, double>();
        public TD_10_2_2_Test_25d()
        {
            iFWmsgCount = 0;
            m_ObjComm =  QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }


        public List<QIvalidationhelper> qIvalidationhelpers 
        {
            get
            {
                return _qivalidation;
            }
            set 
            {
                _qivalidation = value;
            }
        }
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            iFWmsgCount = 0;

            
            // This prompt is shown even when the test is not selected; its result is overwritten
            // by the next prompt.
            DialogResult result= FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                result = FWAppObj.FWHost.ShowMessage("Please place RFO#3 in between TPR#5 and Base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (result == DialogResult.OK)
                {
                    // Cleared so that RunFODtestCase does not return immediately on its skip
                    // check.
                    CommonHelper.IsSkip_testCase = false;
                    // First run uses a 1000 mA ceiling and an 80 °C limit; the verdict is written
                    // into TestResultObject rather than returned.
                    RunFOD(1000, testCase.TestResultObject,80);
                    // Collects the messages gathered across all runs for later validation.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),  ComplianceSubtestEnum.Test_10_3_2_Sequence, CoilType.CoilR7_TPR_A));

                }
            }

            return bRetVal;
        }

        public bool RunFOD( int dmaxcurrent_mA,QITestResult qITestResult, int maxtemp)
        {
            bool ret = false;

            double testDuration = 0.0;
            double detachCurrent = 0.0;
            try
            {
                // Each pass is one run; the loop ends only by a return or by the break when a run
                // reports no thermomux data.
                while (true)
                {
                    testDuration = 0.0;
                    detachCurrent = 0.0;
                    // A stop or skip flag already set before the run makes RunFODtestCase return
                    // false and lands in the thermomux-data branch; the stop check below catches a
                    // stop raised during the run.
                    if (RunFODtestCase(dmaxcurrent_mA,out testDuration, out detachCurrent, maxtemp))
                    {
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // Static flag, cleared before returning so the next test does not see
                            // it.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return false;
                        }
                        if (CommonHelper.DigitalPingMaxRetry)
                        { 
                             // Also static and cleared here for the same reason.
                             CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Error);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        
                        // No QI messages at all means the base station never sent a digital ping;
                        // the description is cleared before this text is set.
                        if (ObjComm.GetupdatedQImsgs().Count == 0)
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.NA;
                            return false;
                           
                        }
                        // A duration strictly between 0 and 550 counts as power removed early. A
                        // duration of 0 (no run-completed assertion) or of 550 and above goes to
                        // the final judgment in the else branch.
                        if ((testDuration > 0 && testDuration < 550))
                        {
                            DialogResult result = DialogResult.None;
                            // The cool-down prompt is only needed when removal happened at a real
                            // load above 50 mA.
                            if(detachCurrent >50) result =CoolDownFOD(detachCurrent);
                            else result = DialogResult.OK;
                            if (result == DialogResult.OK)
                            {
                                // Also taken for the -1 marker that RunFODtestCase sets for
                                // constant-current mode, so that case is judged without a
                                // cool-down.
                                if (detachCurrent <= 50)
                                {
                                    
                                    // itempvalues is not empty here, because every true return
                                    // from RunFODtestCase adds an entry. The run shown in the text
                                    // is the first key holding that peak.
                                    double dmaxtemp=  itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :"+ dmaxtemp.ToString("##.###")+" °C in run"+ itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <"+maxtemp.ToString()+" °C]");   
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    return ret;
                                }
                                else
                                {
                                    // Next ceiling is 50 mA below the removal current. Example:
                                    // 420 gives 370, and 90 gives 40, which is raised to 50. The
                                    // loop then repeats with the cooled object.
                                    dmaxcurrent_mA =(int) detachCurrent - 50;
                                    if (dmaxcurrent_mA <= 50) dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Reached when the operator clicks Cancel in the cool-down prompt.
                                qITestResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return ret;
                            }
                        }
                        else
                        {

                            // Judged against a fixed 80 °C, which is the value ExecuteTestcase
                            // passes as maxtemp.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 80)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            return ret;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.NA);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }

                }
                

            }
            catch (Exception ex)
            {
                // An exception is logged and false is returned; the result object keeps whatever
                // was last written to it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " -> ValidateTest()" + ex);
            }

            return ret;
        }
        /// <summary>
        /// Performs one run and reports through out parameters. It returns true only when the
        /// temperature stream is enabled, and then it always records an itempvalues entry.
        /// TestDuration and detachCurrent stay 0 unless the streaming checks or the assertion
        /// messages set them.
        /// </summary>
        public bool RunFODtestCase( int dmaxcurrent_mA,out double TestDuration, out double detachCurrent,int maxTemp)
        {
            bool bRetVal = false;
            TestDuration = 0.0;
            detachCurrent = 0.0;
            icount++;

            if (CommonHelper.ForceStoptestCase)
                return false;

            if (CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString()+" mA");
            List<MeasurementChannels> channelStreamList = new List<MeasurementChannels> { MeasurementChannels.VINAVG, MeasurementChannels.VINFILT, MeasurementChannels.Rectified_Voltage, MeasurementChannels.IOUT, MeasurementChannels.TAMBIENTINTERNAL, MeasurementChannels.RESISTANCE_TO_B_TPR };
            // Resets the data manager first, so the peak temperature and the streams cover only
            // this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // Every path past the early returns reaches Stop_Service below, so the service started
            // here is always stopped.
            ObjComm.Start_Service(testCase.TestId, channelStreamList, true, 495);
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bRetVal = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.CoilR7_TPR_A, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50);
                // Peak tracking stays on until the waits finish, so the value read afterwards
                // spans the whole power transfer.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                LordeLix.QIHelper.IsFODTestEnabled = true;
                TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

                ObjComm.StartTestCase_V_1_3(2, CoilType.CoilR7_TPR_A, SectionID.Section_10_2_FOD, false, false, null, false, -1, false);
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // First wait, up to the ten-minute delay, with the status element that guides the
                // operator until communication is established.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // Extends the wait only if the last message is still a digital ping and neither
                // the retry limit nor the temperature limit has been hit.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.QI_ND_DIGITALPING && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.MAX_TRIES_REACHED) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.MAX_TPR_TEMP_REACHED) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    
                    List<QIMsg> mQIMsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault()?.qIMsgs;
                    
                    // Duration of the last power-transfer phase, from its first message's start to
                    // its last message's stop; it is 0 when there is no such phase.
                    double testduration = mQIMsgs == null ? 0 : mQIMsgs.Last().dStopTime - mQIMsgs.First().dStartTime;
                    int remainingtime = 0;
                    // Tops up to the ten-minute delay. For example, with a delay of 600 and a
                    // phase of 450.7, the remaining time is 600 - 450 = 150, and the wait is 160.
                    if (testduration < ObjComm.QITimingParameters._10_MinutesDelay)
                        remainingtime = ObjComm.QITimingParameters._10_MinutesDelay - (int)testduration;
                    ObjComm.waitforvalidMsgsFOD(10, remainingtime + 10, iFWmsgCount, null, maxTemp);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double  maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, maxtemp);

                // get thermo mux maxtemp reached
                AssersionMsg assersionMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.MAX_TPR_TEMP_REACHED);
                AssersionMsg assersionMsgRunStopped = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.RUN_COMPLETED);
                // Both assertions are present: the temperature limit was reached and the run
                // completed.
                if (assersionMsg != null && assersionMsgRunStopped != null)
                {
                    TestDuration = assersionMsg.dStartTime - assersionMsgRunStopped.dStopTime;
                    // Scans backward from the entry before the temperature assertion for the
                    // nearest message of type 4076, and takes its load value as the removal
                    // current.
                    for (int i = assersionMsg.iMsgInd - 1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }

                }
                else
                {
                    // Default when there is no temperature-limit assertion: removal is assumed at
                    // the full ceiling.
                    detachCurrent = dmaxcurrent_mA;
                    

                    if (assersionMsgRunStopped != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - assersionMsgRunStopped.dStartTime;
                        bool add = false;
                        // Takes the latest message of type 4076 in the whole list; its load mode
                        // decides whether the current is replaced by the -1 marker.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode== EloadMode.CF)
                                    add=true;
                                else
                                    add = false;
                                break;
                            }
                        }
                        if (add == true) {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Streaming is not enabled, so no temperature entry is added and the caller
                // reports missing thermomux data.
                detachCurrent = dmaxcurrent_mA;
                bRetVal = false;
            }
            
            CommonHelper.IsTestcasesavin = false;
            // The capture is named per run; ValidateTest later renames the capture for the last
            // run number.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);

            return bRetVal;
        }
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult bRetVal = DialogResult.Cancel;
            // Turns the thermomux on if temperature data is off. The braced block below is not
            // part of the if, so the prompt is shown on every call.
            if(!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            {
                bRetVal = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            }

            return bRetVal;
        }

        public bool ValidateTest()
        {
            bool bRetVal = false;

            
            try
            {
                // Uses the current icount, so only the capture of the final run is renamed to the
                // plain test id.
                this.ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount, testObj.TestId);
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " -> ValidateTest()" + ex);
            }
           
            return bRetVal;
        }
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> statusMsgElemList = new List<StatusMessageElement>();
            // A single expected element: a digital ping that shows communication with the base
            // station is established. Its two texts are shown while waiting.
            StatusMessageElement statusMessageElemItem = new StatusMessageElement(MsgType.QI_ND_DIGITALPING, false, 1, MsgDecodedEnum.COMM_ESTABLISHED_WITH_BSUT_);
            statusMessageElemItem.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElemItem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgElemList.Add(statusMessageElemItem);
            return new StatusMessage(statusMsgElemList, 1);
        }
        }
}
