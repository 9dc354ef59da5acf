/*
 * Drives a foreign-object temperature test on a tester and then checks the packet sequence it
 * captured. ExecuteTestcase prompts the operator and calls RunFOD, which repeats RunFODtestCase
 * and lowers the maximum load after each run the transmitter cuts short, until the peak
 * temperature can be judged against the limit. Each run opens a capture named after the test id
 * plus the run counter icount and records its peak temperature in itempvalues. ValidateTest must
 * run after ExecuteTestcase, because it renames that last capture and reads the validation helper
 * ExecuteTestcase stored. ValidateTest1 grades the load, packet counts and voltage steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;
using System.Threading;


namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
   /// <summary>
   /// One test case object keeps its run counter, temperature table and validation helpers across
   /// ExecuteTestcase and ValidateTest, so both calls must use the same instance.
   /// </summary>
   public class TD_6_1_PP_TX_PREF_FOD_PP_TC1c : iTestCase
    {
        /// <summary>
        /// Shared tester link used to start and stop captures, drive the load and read messages,
        /// assigned in the constructor.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase; its TestResultObject collects every sub-result this class
        /// adds.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }
        /// <summary>
        /// Filled by ExecuteTestcase only when the test actually ran; ValidateTest reads only the
        /// first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, including calls that
        /// return early; it makes each capture name unique.
        /// </summary>
        int icount = 0;
         /// <summary>
         /// Reset to zero in ExecuteTestcase and passed unchanged to each waitforvalidMsgsFOD call.
         /// </summary>
         int iFWmsgCount = 0;
        /// <summary>
        /// Maps run number to the peak temperature of that run. RunFOD clears it before each run,
        /// so it holds at most the current run's entry.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public TD_6_1_PP_TX_PREF_FOD_PP_TC1c()
        {
            // Gets the tester configuration with the false argument, and starts with an empty
            // helper list so ValidateTest can test Count without a null check.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Only the standard DUT profile runs the test; any other profile takes the
            // not-applicable branch below.
            if (QIHelper._dutProfile == DutProfile.Standard)
            {
                // Temperature streaming must be on before the runs, because RunFODtestCase only
                // does its work when both streaming and temperature data are enabled.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                iFWmsgCount = 0;
                // This setup prompt is shown whether or not the case is selected, and its result
                // is overwritten by the next prompt.
                DialogResult msgResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // An unselected case skips the runs but still has the stream disabled and the
                // optional load shutdown applied.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    msgResult = FWAppObj.FWHost.ShowMessage("Please place TPR#PP1A coil at RFO#2 max position and then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    if (msgResult == System.Windows.Forms.DialogResult.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        QITestResult testResult = new QITestResult("TD_6_1 : Verify FO Temperature", 1);
                        // Starts with a 1000 mA maximum load and a 60 °C limit; RunFOD lowers the
                        // load between runs as needed.
                        RunFOD(1000, testResult,60);
                        testObj.TestResultObject.AddTest(testResult, true);
                        // Collects the messages after all retries have finished. This helper is
                        // what ValidateTest later hands to ValidateTest1.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.AW1A));
                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                // The FOD load is switched off only when the host property asks for it; otherwise
                // it is left as the last run set it.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TurnOffTPRpowerAfterTestcase))
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.OFF);
                
            }
            else
            {
                // Marking non-standard profiles PASS lets ValidateTest leave them alone, since it
                // only overrides results that are not PASS.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Extended Power Profile BSUT's.");
            }
            return status;
        }
        /// <summary>
        /// Loops over runs until a final verdict is reached. After a short run with a detach
        /// current above 100 mA, it retries at a maximum load 100 mA lower. Every branch except
        /// that retry ends the loop. An exception is only logged, and the result object keeps
        /// whatever state it had reached.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult,int maxtemp)
        {
            bool valid = false;
            try
            {

                while (true)
                {
                    double TestTime = 0;  double detachcurrent = 0;
                    // Clearing before each run means the reported "run" number is always the
                    // latest run's icount.
                    itempvalues.Clear();
                    // A false return here also comes from the force-stop and skip flags checked at
                    // the top of RunFODtestCase, not only from missing thermomux data.
                    if(RunFODtestCase(dmaxcurrent_mA, out TestTime, out detachcurrent, maxtemp))
                    {
                        // A force stop raised during the run takes priority over any temperature
                        // or timing judgement.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.IS_SKIPPED);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        // The flag is cleared before returning so a later run or test does not see
                        // a stale over-temperature stop.
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.IS_FAILED);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return false;
                        }
                        // A run whose measured duration falls strictly between 0 and 550 counts as
                        // cut short, for example 300. A duration of 0, when no start or end
                        // message was found, or 550 and above, goes to the final judgement in the
                        // else branch.
                        if ((TestTime > 0) && (TestTime < 550))
                        {
                           
                            DialogResult msgcoolresult = DialogResult.None;
                            // The operator is asked to cool the FOD only when power was cut at 100
                            // mA or more. Lower values, including the -1 that marks a forced load
                            // shutdown, go straight to judgement.
                            if (detachcurrent >= 100)
                                msgcoolresult = CoolDownFOD(detachcurrent);
                           
                            else
                                msgcoolresult = DialogResult.OK;

                            if (msgcoolresult == DialogResult.OK)
                            {
                                // A detach current of 100 mA or less ends the retries, because the
                                // minimum load is already 100 mA.
                                if (detachcurrent <= 100)
                                {
                                    // Only the current run's peak is in the table, so Max and the
                                    // key lookup both resolve to that single entry.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if(dmaxtemp<=maxtemp)
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    else
                                     qITestResult.UpdateTestResult(TestResult.IS_FAILED);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###")+" °C in run"+itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()+", Spec Limit is [ <"+maxtemp.ToString()+" °C]");
                                    return valid;
                                }
                                else
                                {
                                    // The next run's maximum is 100 mA below the detach current,
                                    // with a floor of 100. For example, a detach at 850 gives 750,
                                    // while a detach at 180 gives 80, which is raised to 100.
                                    dmaxcurrent_mA = (int)(detachcurrent - 100);
                                    if (dmaxcurrent_mA <= 100)
                                        dmaxcurrent_mA = 100;
                                    continue;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test as skipped, with no
                                // temperature verdict.
                                qITestResult.UpdateTestResult(TestResult.IS_SKIPPED);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return valid;
                            }
                        }
                        else
                        {
                            // For a full-length run the peak is compared with a fixed 60 °C, while
                            // the description quotes maxtemp.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                                qITestResult.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult.UpdateTestResult(TestResult.IS_FAILED);
                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            return valid;
                        }
                    }
                    else
                    {
                        // With no usable run data, the loop is left and the case is marked
                        // skipped.
                        qITestResult.UpdateTestResult(TestResult.IS_SKIPPED);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                  
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionHandling, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return valid;
        }
        /// <summary>
        /// Performs one capture-and-measure run at the given maximum load. It reports the run's
        /// duration and the load current at the point power was removed. It returns true only when
        /// temperature streaming and data were both enabled. The capture opened here is always
        /// closed in the finally block.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA,out double TestDuration,out double detachCurrent,int maxTemp)
        {
            bool valid = false;
            TestDuration = 0;detachCurrent = 0;
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;

            if (CommonHelper.IsSkip_testCase)
                return false;

            // Despite the ExceptionHandling category, this is a progress log line recording each
            // run's maximum current.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionHandling, "FOD test case : Start: Max current: " +dmaxcurrent_mA.ToString()+ " mA");

            // These channels are streamed for the whole run under the capture started below.
            List<MeasurementChannels> mchannels = new List<MeasurementChannels>() { MeasurementChannels.ADCtrl3v3, MeasurementChannels.Rectified_Voltage,
                                MeasurementChannels.IoutFromCAP, MeasurementChannels.Vout, MeasurementChannels.HWCurrentEload,
                                MeasurementChannels.HWCurrentUsbCCoutput};
            // Resetting the data manager before the capture keeps the peak temperature from
            // including earlier runs.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), mchannels,true, 495);
            try
            {
            // Both the stream flag set by ExecuteTestcase and the data flag must be on. Otherwise
            // the run is not performed, and the detach current is reported as the requested
            // maximum.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                valid = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                // The tester sequence runs in order: clear the previous case, select the PP10
                // coil, set the maximum and a 100 mA minimum load, enable peak tracking, set the
                // FOD duration, start the section, and then have the operator place the coil with
                // the FOD.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PP10, true, true);

                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(100, 1);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                // Sets the FOD test duration to 600, a value above the 550 threshold RunFOD uses
                // to call a run short.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.startTestCaseQuavilorPpdeV110(1, CoilType.PP10, SectionID_PPDE_1_0.Section_Sup_2_7_2, false, false, false);
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // First wait, bounded by the ten-minute delay, watching for the status message
                // built by AddStatusMsgs_A and stopping on the temperature limit.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, true);
                // A second wait is added only if the stream still ends in control error packets,
                // and only when neither a current-limit nor a removal assertion arrived and the
                // temperature limit was not hit.
                if ((ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Control_Error) && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x=>x.testStatus == TestStatus.FOD_CURRENT_LIMIT)==null) && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD_REMOVED) == null) && (!ModuleHelperTPR.fodReachedMaxTemp))
                {
                    // Takes the packets of the last control error phase in the updated message
                    // list; their span is measured from the first packet's start to the last
                    // packet's stop.
                    List<QIMsg> control_Err = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Control_Error).Last().qIMsgs;
                    double dControlerr = control_Err.Last().dStopTime - control_Err.First().dStartTime;
                    int ibufferdelay = 0;
                    // Tops the wait up to the full delay. If the delay were 600 and the phase had
                    // lasted 450.7, the cast gives 450, ibufferdelay is 150, and the second wait
                    // uses 160. A phase at or over the delay leaves ibufferdelay at 0, giving a
                    // wait of 10.
                    if (dControlerr < ObjComm.QITimingParameters._10_MinutesDelay)
                        ibufferdelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)dControlerr;
                    ObjComm.waitforvalidMsgsFOD(10, ibufferdelay + 10, iFWmsgCount, null, maxTemp, false);
                }
                // Peak tracking is turned off before reading, so the stored maximum covers only
                // this run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxotemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, dmaxotemp);
                AssersionMsg asermsgE = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD_REMOVED);
                AssersionMsg asermsgS = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ENABLE_FOD_TEST);
                if (asermsgE != null && asermsgS != null)
                {
                    // The duration runs from the end of the enable assertion to the start of the
                    // removal assertion. For example, 10.0 and 310.0 give 300, which RunFOD treats
                    // as a short run.
                    TestDuration = asermsgE.dStartTime - asermsgS.dStopTime;
                    // The detach current is the load value of the assertion whose index is one
                    // below the removal assertion.
                    detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => (x.iMsgInd == asermsgE.iMsgInd - 1)).EloadValue;
                }
                else
                {
                    // Without a removal assertion, the requested maximum serves as the detach
                    // current unless a later message gives a better value.
                    detachCurrent = dmaxcurrent_mA;
                     if (asermsgS != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - asermsgS.dStartTime;
                        bool isForceStopEload = false;
                        // Scans backwards for the most recent assertion of type 0xFEC and takes
                        // its load value. Index 0 is not examined.
                        for (int ind = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; ind > 0; ind--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[ind].msgType == 0xFEC)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[ind].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[ind].eloadMode == EloadMode.OFF)
                                    isForceStopEload = true;
                                else
                                    isForceStopEload = false;
                                  break;
                            }
                        }
                        // A load found switched off sets the detach current to -1, which makes
                        // RunFOD judge the run without a cool-down prompt.
                        if(isForceStopEload)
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
                valid = false;
            }
            }
            finally
            {
                // The service is always stopped under this run's capture name, on the valid path,
                // the invalid path and when an exception leaves the run.
                CommonHelper.IsTestcasesavin = false;
                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
            }
            return valid;
                
        }
        /// <summary>
        /// Returns the operator's choice, where OK continues and Cancel aborts. If the thermomux is
        /// not delivering temperature data, it is switched on before the prompt so the operator can
        /// watch the FOD cool.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return result;
        }
        /// <summary>
        /// Renames the last capture from the run-specific name back to the bare test id, so
        /// ExecuteTestcase must already have run. It then grades the packets, or marks the case
        /// skipped if nothing was captured.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
               ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
                // Only the first helper is checked, and only one is ever added per ExecuteTestcase
                // call.
                if (qIvalidationhelpers.Count > 0)
                {
                    status = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // A non-PASS result with no helper becomes skipped. The not-applicable PASS
                    // set for other profiles is left unchanged.
                    if(testCase.TestResultObject.TestResult!=TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.IS_SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionHandling, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return status;
        }
        /// <summary>
        /// Grades the captured sequence as a chain of dependent checks: 5 V regulation, a 100 mA
        /// load, at least 10 control error packets, the 0x28 0x0C packet, at least 40 control error
        /// packets, the 0x28 0x06 packet, and 10 V regulation. Each step is looked for only if the
        /// step it depends on was found. Too few packets gives a skipped sub-result rather than a
        /// failure, and the chain continues.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QITestResult ControlAdjustRegulateto5V_Result = new QITestResult("TD_6_1 : Regulate to 5V", 1);
                QITestResult SwitchLoadto100mA_Result = new QITestResult("TD_6_1 : Switch load current to 100mA", 2);
                QITestResult TestCEpkt10_Result = new QITestResult("TD_6_1 : Verify 10 consequent control error packets", 3);
                QITestResult GetPPTXpkt_Result = new QITestResult("TD_6_1 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QITestResult TestCEpkt40_Result = new QITestResult("TD_6_1 : Verify 40 consequent control error packets", 5);
                QITestResult Confirm28062C_Result = new QITestResult("TD_6_1 : Verify PP_SET(0x28 0x06 0x2C)", 6);
                QITestResult ControlAdjustRegulateto10V_Result = new QITestResult("TD_6_1 : Regulate to 10V", 7);
             
                // Picks the control error phase from the helper's phases; every later search is
                // limited to this phase's packets.
                QIPhaseControl tmpPhase_CE = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Control_Error, 0, 40, MsgType.RESPONSE_COMM_ERROR);
                if(tmpPhase_CE!=null)
                {
                    ObjComm.objhelper.validateVR(ControlAdjustRegulateto5V_Result, tmpPhase_CE.qIMsgs, 5, 5, true);
                    qITest.AddTest(ControlAdjustRegulateto5V_Result, true);
                    if (ControlAdjustRegulateto5V_Result.TestResult == TestResult.PASS)
                    {
                        // The load search starts at the FOD test-case info assertion, so loads
                        // applied before the FOD test started are ignored.
                        int iFodInd = qIvalidationhelper.FWassersionMsgs.FindIndex(x => x.msgType == MsgType.FOD_Test_Case_Info);

                        AssersionMsg asrLoad100mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 100, EloadMode.SINK, iFodInd);
                        // An exact 100 mA sink load is preferred, and any sink load from 98 to 102
                        // mA is accepted as a fallback.
                        if (asrLoad100mA == null)
                            asrLoad100mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 98, 102, EloadMode.SINK, iFodInd);
                        if (asrLoad100mA != null)
                        {
                            SwitchLoadto100mA_Result.UpdateTestResult(TestResult.PASS);
                            SwitchLoadto100mA_Result.UpdateTestDesc("Tester applied 100mA load at " + asrLoad100mA.dStartTime.FormatTime(Units.mSec));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SwitchLoadto100mA_Result, asrLoad100mA.GlobalPktIndex, asrLoad100mA.dStartTime, asrLoad100mA.dStopTime);
                            qITest.AddTest(SwitchLoadto100mA_Result, true);

                            QIMsg qiMsg28PP = ObjComm.objhelper.GetExpectedQIMessage(tmpPhase_CE.qIMsgs, MsgType.RESPONSE_COMM_ERROR, MsgDecodedEnum.COMM_CE_PP10_PP10_PROP_DATA_28, 0x0C);
                            if(qiMsg28PP !=null)
                            {
                                // Counts control error packets whose start lies from the 100 mA
                                // load up to the 0x0C packet, both ends inclusive.
                                List<QIMsg> ControlErrorPktsBefore28PP = tmpPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= asrLoad100mA.dStartTime && x.dStartTime <= qiMsg28PP.dStartTime && x.msgType == MsgType.Control_Error);
                                if (ControlErrorPktsBefore28PP.Count >= 10)
                                {
                                    TestCEpkt10_Result.UpdateTestResult(TestResult.PASS);
                                    TestCEpkt10_Result.UpdateTestDesc("Tester sent 10 consequent control error packets");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestCEpkt10_Result,ControlErrorPktsBefore28PP.First().GlobalPktIndex, ControlErrorPktsBefore28PP.First().dStartTime, ControlErrorPktsBefore28PP.Last().dStopTime);
                                    qITest.AddTest(TestCEpkt10_Result, true);
                                }
                                else
                                {
                                    TestCEpkt10_Result.UpdateTestResult(TestResult.IS_SKIPPED);
                                    TestCEpkt10_Result.UpdateTestDesc("Tester failed to send 10 consequent control error packets");
                                    qITest.AddTest(TestCEpkt10_Result, true);
                                }
                                GetPPTXpkt_Result.UpdateTestResult(TestResult.PASS);
                                GetPPTXpkt_Result.UpdateTestDesc("Tester sent Request_PP_TX at " + qiMsg28PP.dStartTime.FormatTime(Units.mSec));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(GetPPTXpkt_Result, qiMsg28PP.GlobalPktIndex, qiMsg28PP.dStartTime, qiMsg28PP.dStopTime);
                                qITest.AddTest(GetPPTXpkt_Result, true);

                                QIMsg qiMsg28062C = ObjComm.objhelper.GetExpectedQIMessage(tmpPhase_CE.qIMsgs, MsgType.RESPONSE_COMM_ERROR, MsgDecodedEnum.COMM_CE_PP10_PP10_PROP_DATA_28, 0x06);
                                if(qiMsg28062C !=null)
                                {
                                    // The second count starts at the 0x0C packet and ends at the
                                    // 0x06 packet, again inclusive on both ends by start time.
                                    List<QIMsg> ControlErrorPktsBefore28062C = tmpPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= qiMsg28PP.dStartTime  && x.dStartTime <= qiMsg28062C.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (ControlErrorPktsBefore28062C.Count >= 40)
                                    {
                                        TestCEpkt40_Result.UpdateTestResult(TestResult.PASS);
                                        TestCEpkt40_Result.UpdateTestDesc("Tester sent 40 consecutive control error packets");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestCEpkt40_Result, ControlErrorPktsBefore28062C.First().GlobalPktIndex, ControlErrorPktsBefore28062C.First().dStartTime, ControlErrorPktsBefore28062C.Last().dStopTime);
                                        qITest.AddTest(TestCEpkt40_Result, true);
                                    }
                                    else
                                    {
                                        TestCEpkt40_Result.UpdateTestResult(TestResult.IS_SKIPPED);
                                        TestCEpkt40_Result.UpdateTestDesc("Tester failed to send 40 consecutive control error packets");
                                        qITest.AddTest(TestCEpkt40_Result, true);
                                    }
                                    Confirm28062C_Result.UpdateTestResult(TestResult.PASS);
                                    Confirm28062C_Result.UpdateTestDesc("Tester sent Request_PP_TX(0x28 0x0C 0x00) at " + qiMsg28062C.dStartTime.FormatTime(Units.mSec));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Confirm28062C_Result, qiMsg28062C.GlobalPktIndex, qiMsg28062C.dStartTime, qiMsg28062C.dStopTime);
                                    qITest.AddTest(Confirm28062C_Result, true);

                                    // Regulation to 10 V is judged only on packets from the 0x06
                                    // packet to the end of the phase.
                                    ObjComm.objhelper.validateVR(ControlAdjustRegulateto10V_Result, tmpPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= qiMsg28062C.dStartTime && x.dStartTime <= tmpPhase_CE.qIMsgs.Last().dStartTime), 10, 5, true);
                                    qITest.AddTest(ControlAdjustRegulateto10V_Result, true);
                                }
                                else
                                {
                                    Confirm28062C_Result.UpdateTestResult(TestResult.IS_SKIPPED);
                                    Confirm28062C_Result.UpdateTestDesc("Tester failed to send PP_SET, verify the setup and rerun.");
                                    qITest.AddTest(Confirm28062C_Result, true);
                                }
                            }
                            else
                            {
                                GetPPTXpkt_Result.UpdateTestResult(TestResult.IS_SKIPPED);
                                GetPPTXpkt_Result.UpdateTestDesc("Tester failed to send Request_PP_TX, verify the setup and rerun.");
                                qITest.AddTest(GetPPTXpkt_Result, true);
                            }
                        }
                        else
                        {
                            SwitchLoadto100mA_Result.UpdateTestResult(TestResult.IS_SKIPPED);
                            SwitchLoadto100mA_Result.UpdateTestDesc("Tester failed to apply 100mA load current, Verify the setup and rerun.");
                            qITest.AddTest(SwitchLoadto100mA_Result, true);
                        }
                    }
                }
                else
                {
                    // A missing control error phase is reported on the 5 V sub-result, and none of
                    // the later checks are added.
                    ControlAdjustRegulateto5V_Result.UpdateTestDesc("Tester failed to send Request_PP_TX, Verify the setup and rerun.");
                    ControlAdjustRegulateto5V_Result.UpdateTestResult(TestResult.IS_SKIPPED);
                    qITest.AddTest(ControlAdjustRegulateto5V_Result, true);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionHandling, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return status;
        }

        /// <summary>
        /// Builds the single-entry status watch for the first FOD wait. It shows one text when a
        /// control error decoded as the 0806 proprietary data arrives and another while it has not.
        /// The second wait in RunFODtestCase passes null instead.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> statusMsglst = new List<StatusMessageElement>();
            StatusMessageElement objSM28206 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.COMM_CE_PP10_PROP_DATA_0806, null);
            objSM28206.strReceivedExpData = "Tester established Communication with BSUT.";
            objSM28206.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            statusMsglst.Add(objSM28206);
            return new StatusMessage(statusMsglst,1);
        }
    }
}
