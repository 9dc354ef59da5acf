/*
 * Brackets one test run on the tester. Start_Service first clears the per-test flags held in
 * shared helper classes. It then picks DMA streams, assertion switches and subsample rates from
 * the test name and app mode, sets the hardware coil action and starts the streamer. Stop_Service
 * waits for data to catch up, clears the bench, stops the streamer, turns the coil action off and
 * saves traces and logs. AlertmessageAmb_FOtemp is a separate check that asks the operator to
 * bring ambient and coil temperatures into range, and reports through its return value and desc
 * whether the test must abort. IsStreamerStopped ties the start and stop together: Start_Service
 * clears it and Stop_Service sets it, so a second stop after one start returns early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime;
using System.IO.Ports;
using System.Threading;
using TelroTra;
using LordeLix;
using TelroTraTPR;
using AppFrameWork;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System.Net.NetworkInformation;

namespace QiDataModelTPR
{
    public sealed partial class QI_TesterCommCfg
    {
        /// <summary>
        /// Prepares shared state for testName and starts streaming, in a fixed order. Flags are
        /// reset first, then DMA and assertion switches are chosen from the name, subsample rates
        /// are applied, the coil action is set, and only then does StartStreamer run. ADCcnlList
        /// may be null on entry; enableChannelsForStartService fills it by ref. Exceptions are
        /// logged, not rethrown, and the method returns lretVal, which starts as false.
        /// </summary>
        public bool Start_Service(string testName, List<MeasurementChannels> ADCcnlList = null, bool IsTempSensorEnable = false, int isubsample = 223)
        {
            bool lretVal = false;

            try
            {
                // Clears values left by the previous test so info strings, the last packet and the
                // stop/skip flags start empty; Stop_Service reads ForceStoptestCase and
                // IsCfgSkipTest later.
                QIHelper.additionalInfoRpp = "";
                QIHelper.additionalInfoRectVal = "";
                QIHelper.ssValForAddInfo = "";
                FWAppObj.FWHost.PowerTransferInfo?.ResetUIParams();
                QIlastpacket = null;
                CommonHelper.ForceStoptestCase = false;
                CommonHelper.IsCfgSkipTest = false;
                QIHelper.CurrentTestID = testName;
                DecodeHelper.DecodedCurrentTestIDForOfflineLoading = testName;
                QIHelper.IsLoadHandleEnabled = false;
                QIHelper.PPDE_Switch_VoltRange_to10V = false;
                QIHelper.PPDE_Switch_VoltRange_to20V = false;
                // Clearing this re-arms Stop_Service; if it stayed true, the next stop would
                // return at its early guard and leave the streamer running.
                IsStreamerStopped = false;

                FWAppObj.FWHost.PacketDataManager.IgnoreEloadpackets = false;
                IPhaseIndex = 0;
                // Puts FOD coil and profile selection back to defaults so a test that changed them
                // does not pass them on to the next one.
                QIHelper.FODtestCoilSelect = CoilType.VAL_USECOILD;
                QIHelper.FODtestCaseDecode = DutProfile.DUTPROFILE_PPDE;
                QIHelper.EnableCoiloptimumPositionbtn = false;
                CommonHelper.TestObj_Waveform = null;
                QIHelper.IsFODTestEnabled = false;
                CommonHelper.IsReportSave = true; // Acuire had a seperate enable & disable in QIHelper.Auto_Calibration_Acquire_Algo , doens't do anything different while having both.
                FWAppObj.FWHost.testCaseReqDma1decoding = false;
                FWAppObj.FWHost.testCaseReqDma2decoding = false;
                FWAppObj.FWHost.PacketDataManager.CertificateChainTotalBytes = 0;
                // DMA3 is off by default and turned on only by the condition below.
                DataStreamService.m_EnableDMA3 = false;
                var isInDmaList = QIHelper.brivatraTestDev_TPR._TestReqDma3.Contains(testName);
                // && binds tighter than ||, so DMA3 is enabled when the test is both in
                // _TestReqDma3 and accepted by IgnoreTestReqDMA3, or whenever the Enable_Debug_DMA
                // config flag is true, whatever the test name.
                if (isInDmaList && ModuleHelperTPR.IgnoreTestReqDMA3(testName) || FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Enable_Debug_DMA, false))
                {
                    DataStreamService.m_EnableDMA3 = true;
                    // The DMA3 file name defaults to the full test name and is replaced by the
                    // short name only for compliance tests.
                    AppController.DMA3Filename = testName;
                    try
                    {
                        // A test counts as compliance when its name contains any entry of
                        // allComplianceTests; the enum lookup can throw for names outside
                        // ComplianceTestEnum, and the catch keeps the full-name default.
                        if (CommonHelper.allComplianceTests.Find(x => testName.Contains(x)) != null)
                            AppController.DMA3Filename = EnumHelper.GetTestCaseShortNameFromEnum(EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>(testName, TestCaseAttributes.ShortTestName));
                    }
                    catch (Exception)
                    {
                        //not from compliance enum
                    }
                }
                // The 256-cycle Fop assertion is switched on either by list membership or by the
                // property bag flag.
                var isInList = QIHelper.brivatraTestDev_TPR._TestReqFop256CycleAssertion.Contains(testName);
                if (isInList || FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AssertionMsgEnableFopXCycleCount))
                {
                    QIHelper.enableFop256CyclesAssertion = true;
                }
                if (QIHelper.brivatraTestDev_TPR._showRectifiedAndReceivedPower.Contains(testName))
                    QIHelper.isRectifiedAndReceivePower = true;

                CommonHelper.enableDMAsDecoding(testName);
                // These two flags are assigned on every call, so each is true only for tests in
                // its own list.
                QIHelper.isCoilpkpkEnabled = QIHelper.brivatraTestDev_TPR._CoilpkpkAssertRequiredList.Contains(testName);
                QIHelper.isASKPktErrorEnabled = QIHelper.brivatraTestDev_TPR._IllegalASKErrorList.Contains(testName);

                //Start the service
                var subSample = isubsample;
                // Integer arithmetic: with the default 223, 105 * 224 = 23520, divided by 24 gives
                // 980, minus 1 gives 979; the C3_TPR coil subsample below uses the same formula.
                double val = (105 * (isubsample + 1)) / 24 - 1;
                //QiApiLib_TPR no need to clear prevTestCase if enabled custom mode
                if (!QIHelper.EnabledCustomMode)
                {
                    // Clears the tester's previous test case before a new one unless custom mode
                    // is on; the call is skipped when objTester is null.
                    if(objTester != null)
                        objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                }
                

                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                {
                    // In C3_TPR mode, subsample and optimization settings come from
                    // GetSubSampleValue by test name; the starting values of the out arguments are
                    // overwritten by that call.
                    int dTestOptimizationtimeout = -1;
                    int data = 1;
                    int p = 25;
                    subSample = ModuleHelperTPR.GetSubSampleValue(testName, subSample, out dTestOptimizationtimeout, out data, out p);
                    
                    // Compliance tests run in test-case mode and get test optimization with data,
                    // a per-test stop-timer flag and p; any other name runs in exerciser mode.
                    if (CommonHelper.allComplianceTests.Find(x => testName.Contains(x)) != null)
                    {
                        FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.TestCaseMode;
                        objTester.ObjTesterAPI.TestOptimzationAPI(data, ModuleHelperTPR.enableTestStopTimerForTestCases(testName), p);
                    }
                    else
                    {
                        FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.ExerciserMode;
                    }
                    if(CommonHelper.allComplianceTests.Find(x => testName.Contains(x)) != null)
                    {
                        // A stop timer is armed only in simple mode, outside custom mode, and when
                        // GetSubSampleValue returned a timeout other than -1; the value is
                        // multiplied by 1000, so 30 becomes 30000.
                        if (FWAppObj.FWHost.isSimpleMode && !QIHelper.EnabledCustomMode && dTestOptimizationtimeout != -1)
                            objTester.ObjTesterAPI.SetTestStopTimer(dTestOptimizationtimeout * 1000, true);
                    }


                    // When this item is set, the subsample from eTestSubSampleOnCC30s replaces the
                    // per-test value before the coil rate is derived from it.
                    if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.eTestTimeoutValOnCC_strt30s))
                    {
                        subSample = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.eTestSubSampleOnCC30s);
                    }


                    //calculate streams based on subsample values
                    int subSample_Coil = 506;
                    int subSample_Rect = 506;

                    // The coil rate follows the rectified rate: a subSample of 47 gives (105 * 48)
                    // / 24 - 1 = 210 - 1 = 209. Both rates are stored in RTDataManager and sent to
                    // the controller with fixed coil and rect values of 506.
                    int subSample_Coil_Per = (105 * (subSample + 1)) / 24 - 1; // reference setting config file 
                    FWAppObj.FWHost.RTDataManager.Subsample_Coil = subSample_Coil_Per;
                    FWAppObj.FWHost.RTDataManager.Subsample_Rect = subSample;
                    m_StrmSrv.m_objTester.m_CommonAPIcontroller.ConfigDmaSubsampleTimeDiff(subSample_Coil_Per, subSample, subSample_Coil, subSample_Rect, false);
                    startStreamerTimeStart = DateTime.Now;
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    // In MPP_TPR mode the requested isubsample is used as given, with no per-test
                    // lookup, optimization call or stop timer.
                    int SS = isubsample;
                    // In MPP_TPR mode the coil stream is subsampled ten times more than the
                    // rectified stream. For example, 223 gives 2230.
                    int SS_coil = 10 * SS;

                    FWAppObj.FWHost.RTDataManager.Subsample_Rect = SS;
                    FWAppObj.FWHost.RTDataManager.Subsample_Coil = SS_coil;
                    
                    if (CommonHelper.allComplianceTests.Find(x => testName.Contains(x)) != null)
                    {
                        FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.TestCaseMode;
                    }
                    else
                    {
                        FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.ExerciserMode;
                    }
                }
                // Fills ADCcnlList by ref; the plot reset below reads its Count, so the list must
                // be non-null by then whenever a plot exists.
                CommonHelper.enableChannelsForStartService(testName, ref ADCcnlList);

                //post initialization logs
                iFWmsupdateCount = 0;
                QImsgCount = 0;

                // The plot is reset to the selected channels only when a plot exists and at least
                // one channel is chosen.
                if (CommonHelper.GRLplot != null && ADCcnlList.Count > 0)
                    CommonHelper.GRLplot.ResetPlot(ADCcnlList);

                // Names that are exact ComplianceTestEnum members switch the coil action off.
                // Other names switch it on, unless they contain a compliance test name, in which
                // case no call is made.
                if (!Enum.IsDefined(typeof(ComplianceTestEnum), testName))
                {
                    var isStandardTest = false;
                    
                    var cnt = CommonHelper.allComplianceTests.Find(x => testName.Contains(x));

                    if(!string.IsNullOrEmpty(cnt))
                        isStandardTest = true;
                    if (!isStandardTest)
                        m_StrmSrv.m_objTester.m_CommonAPIcontroller.HwCoilAction(true);
                }
                else
                    m_StrmSrv.m_objTester.m_CommonAPIcontroller.HwCoilAction(false);

                // Starts the DMA tasks with the chosen channels; the subsample argument here is
                // LSADC_FPGA_SUB_SAMPLE, not the rates computed above.
                m_StrmSrv.StartStreamer(testName, ADCcnlList, LSADC_FPGA_SUB_SAMPLE, IsTempSensorEnable);

                //post intiializaation log           
                var streamerProcess = "STARTED";
                // Records the capture start time and logs it with milliseconds and UTC offset.
                CommonHelper.captureStartTime = DateTimeOffset.Now;
            
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, "PacketcaptureStartTime" + CommonHelper.captureStartTime.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz"));
                // The streamer is reported STOPPED only when none of the three DMA task objects
                // exists; CoilADC task status is logged only when eShowCoilADCDMA2SampleInLog is
                // set.
                if (m_StrmSrv.Dma0Task == null && m_StrmSrv.Dma1Task == null && m_StrmSrv.Dma2Task == null)
                    streamerProcess = "STOPPED";
                var logMsg = $"####  STREAMER: {streamerProcess}, QIMsgTask: {m_StrmSrv.Dma0Task?.Status}, RectifiedADC Task: {m_StrmSrv.Dma2Task?.Status}  ####";
                if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.eShowCoilADCDMA2SampleInLog, false))
                    logMsg = $"####  STREAMER: {streamerProcess}, QIMsgTask: {m_StrmSrv.Dma0Task?.Status}, CoilADC Task: {m_StrmSrv.Dma1Task?.Status}, RectifiedADC Task: {m_StrmSrv.Dma2Task?.Status}  ####";
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, logMsg);
            }
            catch (Exception ex)
            {
                // Any failure during setup is logged together with the task states and then
                // swallowed, so the streamer may not have been started when the method returns.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, "QI_TesterCommCfg -> Start_Service()" + ex?.ToString());
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, $"####  STREAMER: EXCEPTION, QIMsgTask: {m_StrmSrv.Dma0Task?.Status}, CoilADC Task: {m_StrmSrv.Dma1Task?.Status}, RectifiedADC Task: {m_StrmSrv.Dma2Task?.Status}  ####");

            }
            return lretVal;
        }


        /// <summary>
        /// Checks ambient and coil temperature before a test. Returns true when the test must abort
        /// and sets desc to the reason; returns false when the check passes, is skipped or throws.
        /// The check runs only in WER or EER mode and only for tests whose enum name contains an
        /// entry of _ThermalChannelInsertion.
        /// </summary>
        public bool AlertmessageAmb_FOtemp(bool IsTempSensorEnable, ref string desc, ComplianceTestEnum TestCaseEnum)
        {
            bool lretVal = false;

            try
            {
                QIAppMode mode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.PsaConfigurationMode);
                if (mode == QIAppMode.eModeWER || mode == QIAppMode.eModeEER)
                {
                    if (QIHelper.brivatraTestDev_TPR._ThermalChannelInsertion.Any(x => TestCaseEnum.ToString().Contains(x)))
                    {
                        var TemperatureCheck = AppController.projectConfiguration.TesterConfigurationModel.ambientTempCheck;
                        var retries = 5;
                        var i = 0;
                        // If the thermo mux cannot be configured, the test aborts at once. If it
                        // can be configured but the sensor or the ambientTempCheck setting is off,
                        // no reading is taken and false is returned.
                        if (objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux())
                        {
                            if (IsTempSensorEnable & TemperatureCheck)
                            {
                                // The counter advances only when the operator presses OK, and
                                // every other branch breaks. The loop therefore ends on an
                                // in-range reading, a Cancel or the fifth OK.
                                for (;i < retries;)
                                {
                                    // Waits one second before each reading, including the first.
                                    Thread.Sleep(1000);
                                    var result = ModuleHelperTPR.m_controllerHelper.GetAmbientandCoilTemperatures();
                                    float ambTemp = result.AmbientTemp;
                                    float coilTemp = result.CoilTemp;
                                    // The accepted band is 18 to 28 inclusive, the 23 ± 5 quoted
                                    // in the messages, and both readings must lie inside it. For
                                    // example, ambient 22.5 with coil 28.4 fails because the coil
                                    // is above 28.
                                    var minTemp = 18;
                                    var maxTemp = 28;
                                    var isMeasureAmbtempOutOfRange = (ambTemp < minTemp ) || (ambTemp > maxTemp);
                                    var isMeasureRoutempOutOfRange = (coilTemp < minTemp ) || (coilTemp > maxTemp);
                                    if (isMeasureAmbtempOutOfRange || isMeasureRoutempOutOfRange)
                                    {
                                        var ambientRFOText = "Ambient or RFO/Puck temperature is not within 23\u202F°C ±\u202F5\u202F°C." + "\n" +
                                                             "Please bring the temperature back to range before proceeding." + "\n\n" +
                                                             $"Measured Ambient: {ambTemp}\u202F°C" + "\n" +
                                                             $"Measured RFO/Puck: {coilTemp}\u202F°C" + "\n" +
                                                             "Click Ok to retry or Cancel to abort the test execution";

                                        // Blocks on a modal OK/Cancel dialog; OK takes another
                                        // reading after one second, and Cancel aborts at once.
                                        var ambientRepeatMsgResult = FWAppObj.FWHost.ShowMessage(ambientRFOText, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                                        if (ambientRepeatMsgResult == DialogResult.OK)
                                        {
                                            i++;
                                        }
                                        else
                                        {
                                            desc = "Test execution aborted due to Ambient/RFO temperature not in range[23\u202F°C ±\u202F5\u202F°C]";
                                            lretVal = true;
                                            break;
                                        }
                                        // After five OK presses with readings still out of range,
                                        // the test aborts with the same message as Cancel.
                                        if (i == retries)
                                        {
                                            desc = "Test execution aborted due to Ambient/RFO temperature not in range[23\u202F°C ±\u202F5\u202F°C]";
                                            lretVal = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lretVal = false;
                                        break;
                                    }

                                }
                            }  
                        }
                        else
                        {
                            desc = "Unable to get Thermomux Data, Verify setup and re-run again.";
                            lretVal = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every path that sets lretVal true ends without a later exception, so an
                // exception always returns false and does not abort the test.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, "QI_TesterCommCfg -> AlertmessageAmb_FOtemp()" + ex?.ToString());
            }
            return lretVal;
        }

        //Stop Service
        public void Stop_Service(string testName, TestCaseDetails testObj = null, bool IOPDeatchHandle = false)
        {
            // Ends a test in a fixed order. In C3_TPR mode it first waits for data, then clears
            // the test case and removes the charger, stops the streamer and turns the coil action
            // off. It then saves the trace and logs and resets API state. testObj, if given,
            // receives the trace path, and IOPDeatchHandle is passed on to StopStreamer.
            try
            {
                // UI power-transfer values are reset even when the method returns early below.
                FWAppObj.FWHost.PowerTransferInfo?.ResetUIParams();
                if (CommonHelper.ForceStoptestCase)   // For Tests where force close is needed like REGFAIL it is enable
                {
                    // A forced stop skips everything after this point, including the streamer stop
                    // and the IsStreamerStopped update.
                    return;
                }

                // Guards against a second stop after the same start: Start_Service clears the
                // flag, the first stop sets it, and any later call returns here.
                if (IsStreamerStopped)
                {
                    IsStreamerStopped = true;
                    return ;
                }
                IsStreamerStopped = true;

                //pso the test should be finished before body removed.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)//5.9.0.6
                {
                    try
                    {
                        // Looks for the API's Test_Stop time-stamp message. If one is found, it
                        // polls the newest rectified-data timestamp until that reaches the stop
                        // time plus 0.2; for a stop time of 12.0 it waits for 12.2.
                        var tempassertList = GetupdatedAssertionmsgs(0);
                        var apiStopTimeMsgs = tempassertList?.Find(x => x.msgType == MsgType.eTestCaseStopTimeStamp && x.testStatus == TestStatus.Test_Stop);
                        if (apiStopTimeMsgs != null)
                        {
                            var apiStopTime = apiStopTimeMsgs.dStopTime;
                            var lastTimestamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp);
                            // The counter breaks when it reaches 50, before sleeping, so there are
                            // at most 49 re-reads with 50 ms sleeps, about 2.45 s. Each re-read
                            // comes before its sleep.
                            int totalRetrycount = 50;
                            for (int retryCount = 0; retryCount < totalRetrycount;)
                            {
                                if (lastTimestamp >= apiStopTime + 0.2)
                                { break; }

                                retryCount++;
                                if (retryCount >= totalRetrycount)
                                {
                                    break;
                                }
                                lastTimestamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp);
                                Thread.Sleep(50);
                            }

                        }

                    }
                    catch(Exception ex)
                    {
                        // Any failure in the wait is logged and the stop goes on.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, "SW Log error" + ex);
                    }
                    // Outside simple mode, C3_TPR adds a fixed one-second pause.
                    if(!FWAppObj.FWHost.isSimpleMode)
                        System.Threading.Thread.Sleep(1000);
                    
                }
                FWAppObj.FWHost.StatusMessage = "";
                if (QIHelper.isNegotiateGpBasedOnPp)
                {
                    objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(false);
                }
                //There is "TestStatus.eStop" in the list then need not remove the charger, stopped the bench and exit the TA
                if (m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Stop) == null)
                {
                    // The charger is removed only when no Test_Stop message was received and
                    // custom mode is off. MPP_TPR in WER/EER mode uses ClearPrevTestCase; every
                    // other mode uses ClearPrevTestCase_15W.
                    if (!QIHelper.EnabledCustomMode) // Enabled in custom mode to do it from custom configurations(dsTestIdle etc)
                    {
                        //remove charger after a test only if a test case performed
                        if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR && (DecodeHelper.DecodedAppmode == QIAppMode.eModeWER || DecodeHelper.DecodedAppmode == QIAppMode.eModeEER))
                        {
                            // In MPP_TPR WER/EER mode a skipped test clears the previous test
                            // case with different flags than a performed one.
                            if (CommonHelper.IsCfgSkipTest)
                                objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, true);
                            else
                                objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(true);
                        }
                        else
                            objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase_15W();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"01 01 00 isTestSkipped:true at Stop Service");
                        // Two-second pause after clearing, before the streamer is stopped.
                        Thread.Sleep(2000);
                    }
                }
                
               
                // The short test name is used for the streamer stop and Vrect logging; the full
                // name is used for the trace and packet logs.
                var testSN = CommonHelper.GetTestShortName(testName);
                // Stops all DMA tasks, since singleDmaStop is false, passing m_StopServiceDelay;
                // the coil action is turned off right after.
                m_StrmSrv.StopStreamer(m_StopServiceDelay, IOPDeatchHandle, singleDmaStop: false, testCasename: testSN);              
                m_StrmSrv.m_objTester.m_CommonAPIcontroller.HwCoilAction(false);
                                  
                // m_testID keeps the first name it was given and is filled only while it is empty.
                if (m_testID == "") m_testID = testName;

                // The trace is saved only while IsTestcasesavin is false. testObj gets the path
                // DirSignalPath + testName + ".grltrace" even when no plot exists to save.
                if (!CommonHelper.IsTestcasesavin)
                { 
                    if (CommonHelper.GRLplot != null)
                        CommonHelper.GRLplot.SaveTrace(FWAppObj.FWHost.DirSignalPath, testName);
                    if (testObj != null)
                        testObj.BRIVATRAPlotTraceLoc = FWAppObj.FWHost.DirSignalPath + testName + ".grltrace";
                }

                if (QIHelper.IsVrectMeasurementEnabled)
                {

                    ProcessDataToLogVrectXCE(testSN);
                }

                // All QI messages are written to a packet log only when Enable_PacketLog is on.
                if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Enable_PacketLog))
                    ModuleHelperTPR.LogpacketData(m_StrmSrv.AllQImsgs, testName);

                // Resets API state, then zeroes the signal strength values for the next test.
                fWApiResets();

                QIHelper.SignalStrengthvalue = 0;
                QIHelper.SignalStrengthVoltage = 0;
                var streamerProcess = "STARTED";
                // Logs whether any DMA task object still exists after the stop.
                if (m_StrmSrv.Dma0Task == null && m_StrmSrv.Dma1Task == null && m_StrmSrv.Dma2Task == null)
                    streamerProcess = "STOPPED";
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, $"####  STREAMER: {streamerProcess}, QIMsgTask: {m_StrmSrv.Dma0Task?.Status}, CoilADC Task: {m_StrmSrv.Dma1Task?.Status}, RectifiedADC Task: {m_StrmSrv.Dma2Task?.Status}  ####");
            }
            catch (Exception ex)
            {
                // An exception after the guard leaves IsStreamerStopped true, so calling again
                // returns early without another stop attempt.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, $"####  STREAMER: EXCEPTION, QIMsgTask: {m_StrmSrv.Dma0Task?.Status}, CoilADC Task: {m_StrmSrv.Dma1Task?.Status}, RectifiedADC Task: {m_StrmSrv.Dma2Task?.Status}  ####");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, "QI_TesterCommCfg-> Stop_Service()" + ex?.ToString());
            }
        }//End
    }//End of cClass
}
