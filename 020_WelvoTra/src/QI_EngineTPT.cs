/*
 * Runs tester-driven compliance sessions for MPP and BPP/EPP certifications and re-validates saved
 * captures offline, mostly through shared static state in FWAppObj.FWHost, CommonHelper and
 * QIHelper. The constructor registers default properties, hooks the host's force-stop callback and
 * loads the developer test lists. postTestList checks the firmware major version and the selected
 * test IDs, and ExecuteTestCases primes decode modes and PTMC codes before handing
 * RunSelectedTestCases to a background Task with its own cancellation token. Each repetition
 * builds report folders and result tables, runs the per-mode execution engine, then writes per-run
 * and parent reports. StopTestExecution and Forcestop cancel that token, stop the tester service,
 * mark unfinished tests NOT_RUN and still write reports. Other methods slice and filter packet
 * lists for live views and calibration checks, and drive offline and unit-test validation by
 * creating test classes through reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AppFrameWork;
using TelbeTix;
using TelroTra;
using DorvoNor;
using WelriNo;
using ElteNor;
using Newtonsoft.Json;
using WelvoTra.MPP_Development;
using WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PingPhase;
using WelvoTra.TestExecutionFiles;
using WelvoTra.TestExecutionFiles.MPPTestFiles;
using WelvoTra.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;
using static AppFrameWork.StaticHelpers;

namespace WelvoTra
{
    /// <summary>
    /// Iengine implementation whose instance holds the tester link and the current run's Task; most
    /// other state it reads or writes lives on static helpers, so two engine instances would share
    /// that state.
    /// </summary>
    public class QI_EngineTPT : Iengine
    {
        #region Members

        public static double m_TimeIntervalBtwmSample;

        public double coilVolt_P = 0;
        public double coilVolt_M = 0;
        public double coilCurrent = 0;
        public double RectVolt_P = 0;
        public double RectCurrent_M = 0;

        /// <summary>
        /// Keys under which the result tables are added to and fetched from FWHost.ResultsKeeper;
        /// each Create method and its matching Update method must use the same key.
        /// </summary>
        string m_PacketListTable = "PacketList";
        string m_Property_ListTable = "PropertyListAfterTestRun";
        string m_BSUTProperty_ListTable = "BSUTPropertyListAfterTestRun";
        string m_TesterConfigProperty_ListTable = "TesterConfigurationTableAfterTestRun";

        /// <summary>
        /// Tester communication object taken once in the constructor; stop, configuration and most
        /// offline validation calls go through it.
        /// </summary>
        public QI_TesterCommCfg objtesterComm = null;
        private int _packetCounter;

        Thread readthreadCoildetection = null;

        bool abortAutocoilThread = false;

        /// <summary>
        /// The Task, its token source and the token are replaced together on every ExecuteTestCases
        /// call. The token is kept separately so Forcestop can ask whether cancellation was already
        /// requested, and RunSelectedTestCases polls it only at the start of each repetition.
        /// </summary>
        Task _testExecutionTask;
        CancellationTokenSource _testExecutionTaskTokenSource;
        CancellationToken _testExecutionTaskCancelToken;
        /// <summary>
        /// Summary for one ExecuteTestCases call: a fresh object per call, and RunSelectedTestCases
        /// adds one entry per executed mode in every repetition.
        /// </summary>
        TestRunCompletedInfo _testRunSummary;

        /// <summary>
        /// Tables cached by the Update methods from ResultsKeeper; the private row helpers write
        /// into whichever table was fetched last, so their Update caller must run first.
        /// </summary>
        IResultsTable propTable = null;

        IResultsTable BSUTpropTable = null;
        IResultsTable TesterConfigTable = null;
        /// <summary>
        /// Used in two ways: both calibration packet filters need this many zero control-error
        /// packets before they collect anything, and StopTestExecution uses it as a short
        /// stop-service delay before restoring 500.
        /// </summary>
        const int _constCEValueTPT = 10;

        #endregion
        #region Methods

        /// <summary>
        /// Registers the properties, resets the current-test marker and custom mode, then loads the
        /// developer test files; the appmode argument is handed on to devFileObjUpdate.
        /// </summary>
        public QI_EngineTPT(string appmode)
        {
            // Fetched first because Forcestop, which the next line makes reachable from the host,
            // works through this object.
            objtesterComm = QI_TesterCommCfg.GetTesterCommCfgObject(true);

            // ForceStopEvent becomes the host's force-stop callback from here on, and it can run
            // while the background test task is still active.
            FWAppObj.FWHost.DelegateForceStopEvent = ForceStopEvent;

            AssignDefaultPropertyValues("");
            ResetAppVariables();

            devFileObjUpdate(appmode);
        }

        public void ResetconfiguraitonAPIs()
        {
            objtesterComm.objTester.CoilFRAMConfiguration(false);
            objtesterComm.objTester.Calibration_Assertions(true);
        }

        //To update grltestExtentionFile and grlBetatestlist
        public void devFileObjUpdate(string AppMode = "")
        {
            // Both developer files are JSON under AppData; any read, parse or write failure lands
            // in the catch, is only logged, and leaves the QIHelper fields not yet assigned at
            // their previous values.
            try
            {
                BRIVATRATestExtensionFile grlTestDev_TPT;
                // The path is plain string concatenation, so AppDataFolder must already end with a
                // separator for the file to land inside that folder.
                string fileName = FWAppObj.FWHost.AppDataFolder + "AppData\\GRLTestExtensionFile.dev";
                // An existing file is deserialized as is; when it is absent a default object is
                // built in memory and, unlike the beta list below, is not written to disk, so that
                // default is rebuilt on every start until a file exists.
                if (File.Exists(fileName))
                {
                    string objDevTestObj = File.ReadAllText(fileName);
                    grlTestDev_TPT = (BRIVATRATestExtensionFile)Newtonsoft.Json.JsonConvert.DeserializeObject(objDevTestObj, typeof(BRIVATRATestExtensionFile));
                }
                else
                {
                    grlTestDev_TPT = (new BRIVATRATestExtensionFile()).createBrivatraTestExtensionFile();
                }

                // Published through QIHelper for other code to read; the engine itself keeps no
                // copy.
                QIHelper.grlTestDev_TPT = grlTestDev_TPT;
                TestControl grlBetaTestList;
                fileName = FWAppObj.FWHost.AppDataFolder + "AppData\\GRLBetaListTPT.dev";
                
                // The beta list is created only when its file is missing, and the created list is
                // then saved, so later starts read the saved file and do not rebuild it from the
                // enum range.
                if (File.Exists(fileName))
                {
                    string grlListDev = File.ReadAllText(fileName);
                    grlBetaTestList = (TestControl)Newtonsoft.Json.JsonConvert.DeserializeObject(grlListDev, typeof(TestControl));
                }
                else
                {
                    grlBetaTestList = new TestControl();
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    {
                        //For MPP 
                        for (int functionCode = (int)ComplianceTestEnum.MPP_TD_5_1_1_PRx_BC_001; functionCode < (int)ComplianceTestEnum.MPP_Total_TPT; functionCode++)
                        {
                            // Every enum value from MPP_TD_5_1_1_PRx_BC_001 up to, but not
                            // including, MPP_Total_TPT is added as a disabled Functions entry
                            // keyed by its enum name; the ContainsKey check keeps Add from
                            // throwing when two values print the same name.
                            if (!grlBetaTestList._TestFunctioning.ContainsKey(((ComplianceTestEnum)functionCode).ToString()))
                                grlBetaTestList._TestFunctioning.Add(((ComplianceTestEnum)functionCode).ToString(), new Functions(false));
                        }
                    }
                    else if (FWAppObj.FWHost.AppMode == AppModule.PD20_TPT)
                    {
                    }
                    // The whole list is serialized and written with append set to false, replacing
                    // any earlier file content.
                    string strListDev = Newtonsoft.Json.JsonConvert.SerializeObject(grlBetaTestList);
                    using (StreamWriter streameventlogger = new StreamWriter(fileName, false))
                    {
                        streameventlogger.Write(strListDev);
                    }
                }
                // Assigned after the file step, so the helper gets the in-memory list whether it
                // came from disk or was just built.
                QIHelper.grlBetaTestList_TPT = grlBetaTestList;
            }
            catch (Exception exobj)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, string.Format("devFileObjUpdate : {0}", exobj));
            }
        }

        /// <summary>
        /// Stops a running session from outside the background task: resets the tester APIs,
        /// cancels the task token, stops the tester service for the current test, records results
        /// and reports, and finally releases loads and raises the shared stop flags.
        /// </summary>
        public void StopTestExecution()
        {
            // Tester API reset comes first, so it has already been sent if a later step throws.
            objtesterComm.fWApiResets(true);

            // Cancelling only stops RunSelectedTestCases at its next repetition check, because the
            // token is not passed into the test engines it calls. Clearing the reference also
            // keeps the finally block of RunSelectedTestCases from cancelling a second time.
            if (_testExecutionTask != null)
            {
                _testExecutionTaskTokenSource.Cancel();
                _testExecutionTask = null;
            }

            // The current test is found by matching PresentExecuTestEnum; after ResetAppVariables
            // that holds TotalTestCount, so between runs normally no test matches and the else
            // branch stops the service without test details.
            TestCaseDetails TestOb = CommonHelper.SelectedTestCaseList.Find(x =>
                x.TestCaseEnum == CommonHelper.PresentExecuTestEnum);
            // The stop-service delay is lowered to _constCEValueTPT only around this Stop_Service
            // call and set back to 500 right after, so later stops use the longer delay again.
            objtesterComm.m_StopServiceDelay = _constCEValueTPT;
            if (TestOb != null)
            {
                objtesterComm.Stop_Service(QIHelper.CurrentTestID.ToString(), TestOb);
                // A test that has already entered validation keeps the result it is producing;
                // only one stopped before that point is forced to NOT_RUN.
                if (!CommonHelper.IsTestcaseEnteredValidation)
                    TestOb.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                // Debug logging of the stopped test is skipped in CLI mode, as are the report
                // writes further down.
                if (FWAppObj.FWHost.AppMode != AppModule.CLI)
                    objtesterComm.DebugLogging(TestOb.DisplayName, false,
                        DateTime.Now.ToLongTimeString(), TestOb);
            }
            else
                objtesterComm.Stop_Service(QIHelper.CurrentTestID.ToString());

            objtesterComm.m_StopServiceDelay = 500;

            // The results keeper is refreshed from the test lists before the reports, so paths and
            // not-run details are current when the reports are generated.
            updateResultKeeperTestcaseDetails();

            if (FWAppObj.FWHost.AppMode != AppModule.CLI)
            {
                updateTempReport(FWAppObj.FWHost.DirTempreport);
                UpdateParentValuestoReport(FWAppObj.FWHost.ParentReprtFolder);
            }

            // Load switching is undone only when the resistive load was enabled for this session.
            if (QIHelper.EnabledResistiveLoad)
                objtesterComm.objTester.ResistiveLoadSwitching(false);

            // These flags are raised last; within this class, ExecuteTestCases clears
            // ForceStoptestCase again and RunUnitTestCases clears IsSkip_testCase.
            CommonHelper.ForceStoptestCase = true;
            CommonHelper.IsTestcasesavin = false;
            CommonHelper.IsSkip_testCase = true;

            // Same release as DUT_Configuration_Reset: the flag is cleared after the call, so the
            // resistance is switched off only once.
            if (QIHelper.IsFullLoadResistanceApplied)
            {
                objtesterComm.objTester.FullLoadResistance(false, 0);
                QIHelper.IsFullLoadResistanceApplied = false;
            }
        }

        /// <summary>
        /// Handles a forced stop from the host or after a communication error: stops the tester
        /// service, marks not-yet-executed tests of the first mode in AllMoiTestList as NOT_RUN
        /// with a reason, writes reports when saving is on, and cancels the task token. The host is
        /// set READY even when a step throws, and false is returned on every path.
        /// </summary>
        public bool Forcestop(bool bComErrOccuered)
        {
            bool bStop = false;
            try
            {
                // With no tester object nothing in the block runs; only the host state is reset
                // below.
                if (objtesterComm != null)
                {
                    objtesterComm.Stop_Service(QIHelper.CurrentTestID.ToString());

                    string strErrReason = "User stopped the execution";
                    // A communication error replaces the user-stop text, and this text becomes the
                    // description of every test marked below.
                    if (bComErrOccuered)
                        strErrReason = "Tester ethernet error occurred. Please restart the board and run the test cases";

                    updateResultKeeperTestcaseDetails();

                    bool bFirstIter = false;
                    foreach (QIAppMode key in CommonHelper.AllMoiTestList.Keys)
                    {
                        if (bFirstIter)
                            CommonHelper.PresentExecuTestEnum = CommonHelper.AllMoiTestList[key][0].TestCaseEnum;

                        TestCaseDetails testCase = null;
                        for (int testcasecnt = 0; testcasecnt < CommonHelper.AllMoiTestList[key].Count; testcasecnt++)
                        {
                            testCase = CommonHelper.AllMoiTestList[key][testcasecnt];
                            // Only tests whose status is not Executed are touched, so finished
                            // tests keep their results.
                            if (testCase.TestExecutionStatus != TestRunningStatus.Executed)
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                                testCase.TestResultObject.UpdateTestDesc(strErrReason, -1);
                            }
                        }
                        bFirstIter = true;

                        objtesterComm.DebugLogging(testCase.DisplayName, false,
                            DateTime.Now.ToLongTimeString(), testCase);

                        break;
                    }

                    string folderLocation = "";
                    // Reports are written only when saving is enabled. Normal mode sorts the
                    // keeper by order, then writes the per-run and parent reports; custom mode
                    // writes through the controller helper instead.
                    if (CommonHelper.IsReportSave)
                    {
                        if (!QIHelper.EnabledCustomModeTPT)
                        {
                            CommonHelper.sortResultKeeperWrtOrder();

                            updateTempReport(FWAppObj.FWHost.DirTempreport);
                            UpdateParentValuestoReport(FWAppObj.FWHost.ParentReprtFolder);
                        }
                        else
                            ModuleHelperTPT.m_controllerHelper.UpdateDatatoFolderExerMode(out folderLocation);
                    }

                    // Cancels only if not already requested, so a StopTestExecution that ran first
                    // is not repeated, and the Task reference is cleared with it.
                    if (!_testExecutionTaskCancelToken.IsCancellationRequested)
                    {
                        _testExecutionTaskTokenSource.Cancel();
                        _testExecutionTask = null;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_EngineTPR : ForceStop() -> ", ex);
            }
            // Outside the try, so the host returns to READY even when a step above throws.
            FWAppObj.FWHost.HostState = HostState.READY;

            return bStop;
        }

        /// <summary>
        /// Host force-stop callback registered by the constructor. The shared stop flag is raised
        /// and the four button-helper flags cleared before Forcestop runs, so they are already in
        /// place while it writes reports. The argument goes on as the communication-error flag:
        /// true selects the ethernet-error reason for every test marked NOT_RUN.
        /// </summary>
        public void ForceStopEvent(bool Isforcestop)
        {
            CommonHelper.ForceStoptestCase = true;
            EthernetEngine.EthernetCommunication.IsForcestopeventcalled = true;
            ModuleHelperTPT.btnClickHelper.FODStartTestCase = false;
            ModuleHelperTPT.btnClickHelper.GetCoilOptimumPosition = false;
            ModuleHelperTPT.btnClickHelper.LoadRamp = false;
            ModuleHelperTPT.btnClickHelper.StartCapture = false;
            Forcestop(Isforcestop);
            CommonHelper.IsTestcasesavin = false;
            FWAppObj.FWHost.TestExecutionState = HostState.READY;
        }

        /// <summary>
        /// Fill qi packet details
        /// </summary>
        /// <param name="msgStartIndex">starting Index </param>
        /// <param name="StopIndex">Stop Index</param>
        /// <param name="cclinePackets">Reference</param>
        public void GetCCLinePacketDetails(int msgStartIndex, int StopIndex, out List<QIPktData> cclinePackets, bool IsStreamingbucketPol = false)
        {
            // The out list starts empty, so a failure leaves the caller an empty list rather than
            // null. Both indices must be within the store's count; StopIndex > 0 takes the range
            // [msgStartIndex, StopIndex), otherwise the tail from msgStartIndex is taken, capped
            // while busy. Example: store 300, start 40, stop 90 gives the 50 packets at indices 40
            // to 89.
            cclinePackets = new List<QIPktData>();
            try
            {
                if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore?.Count > 0)
                {

                    if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count >= msgStartIndex &&
                        FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count >= StopIndex)
                    {
                        //specific count given -> CLI
                        if (StopIndex > 0)
                            cclinePackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.GetRange(msgStartIndex, StopIndex - msgStartIndex));
                        else
                            // last updated n msgs
                            GetLastUpdated_n_msgs(msgStartIndex, cclinePackets);
                    }
                }
                // Sorting and gap calculation run even when nothing was selected; for an empty
                // list UpdatePktTimeDif leaves QIlastpacket untouched.
                cclinePackets = FWAppObj.FWHost.PacketDataManager.UpdatePacketSorting(cclinePackets);
                UpdatePktTimeDif(cclinePackets);
                // For streaming polls the shared read index advances by the number of packets
                // returned, so the next poll that uses it starts after them; a non-streaming call
                // leaves the index alone.
                if (cclinePackets.Count > 0 && IsStreamingbucketPol)
                    FWAppObj.FWHost.RTDataManager.m_lastQImsgIndex += cclinePackets.Count;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, "QIEngine -> GetCCLinePacketDetails()" + ex);
            }
        }

        /// <summary>
        /// Shows at most 100 packets while a test runs: when more than 100 are new and the host is
        /// BUSY, only the last 100 are taken. Example: store 250, start 100 gives indices 150 to
        /// 249 while busy, and 100 to 249 when not busy.
        /// </summary>
        private void GetLastUpdated_n_msgs(int msgStartIndex, List<QIPktData> cclinePackets)
        {
            int constMsgDisplayLmt = 100;
            int start_idx = 0, len_idx = 0;
            if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count - msgStartIndex > constMsgDisplayLmt && FWAppObj.FWHost.HostState == HostState.BUSY)
            {
                start_idx = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count - constMsgDisplayLmt;
                len_idx = constMsgDisplayLmt;
            }
            else
            {
                start_idx = msgStartIndex;
                len_idx = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count - msgStartIndex;
            }
            cclinePackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.GetRange(start_idx, len_idx));
        }

        /// <summary>
        /// Builds the calibration packet set after a load step: the CTX_CC_Clamp entries around the
        /// first SetEload matching setEloadValue, NAK markers, and the power and status packets
        /// seen once enough zero control errors have arrived. Results follow sorted message order,
        /// and on an exception the list gathered so far is returned.
        /// </summary>
        public List<AssersionMsg>
            GetAssersionPacketDetails_Calib(int msgStartIndex, int StopIndex = 0, int sampleCount = 0,
            double setEloadValue = 50, bool circuitLoss_Calib = false)
        {
            List<iMsg> iMsgList = new List<iMsg>();
            List<AssersionMsg> cclinePackets = new List<AssersionMsg>();
            AssersionMsg ctxCCNAK = new AssersionMsg();

            bool isctxCCFound = false;
            int tempPhaseCounter = 0;
            bool isPhase15Found = false;
            bool powerStabilized = false;
            bool isAckReceived = false;

            try
            {
                if (FWAppObj.FWHost.PacketDataManager.MsgList?.Count < 0)
                {
                    return cclinePackets;
                }
                // If either index is beyond the list's count, the whole list is used instead of a
                // slice. Otherwise start > 0 with no stop takes the tail, both > 0 take [start,
                // stop), only a stop takes [0, stop), and neither takes everything. Example: count
                // 500, start 120, stop 0 gives 380 messages from index 120.
                if (FWAppObj.FWHost.PacketDataManager.MsgList.Count >= msgStartIndex &&
                    FWAppObj.FWHost.PacketDataManager.MsgList.Count >= StopIndex)
                {
                    if (msgStartIndex > 0 && StopIndex <= 0)
                        iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, FWAppObj.FWHost.PacketDataManager.MsgList.Count - msgStartIndex));
                    else if (msgStartIndex > 0 && StopIndex > 0)
                        iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, StopIndex - msgStartIndex));
                    else if (msgStartIndex <= 0 && StopIndex > 0)
                        iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(0, StopIndex));
                    else
                        iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);
                }
                else
                    iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);

                // The slice is sorted by the packet data manager before any search, so the indexes
                // below refer to sorted order.
                iMsgList = FWAppObj.FWHost.PacketDataManager.UpdatePacketSorting(iMsgList);
                // Find the first SetEload entry with setEloadValue and filter the CTX_Cclamp entries around it
                try
                {
                    // FindIndex returns the first matching SetEload, and the load value is
                    // compared with exact double equality, so a setpoint stored as 49.999 would
                    // not match 50.
                    int lastSetEloadIndex =
                            iMsgList.FindIndex(msg => msg.msgCategory == MsgCategory.Assertion &&
                            msg is AssersionMsg assertion && assertion.msgType == MsgType.SetEload && assertion.EloadValue == setEloadValue);

                    if (lastSetEloadIndex >= 0)
                    {
                        // first CTX_Cclamp
                        List<iMsg> reversedIterator = iMsgList.Take(lastSetEloadIndex + 1).ToList();
                        reversedIterator.Reverse();

                        // Only half of that prefix is searched. Example: SetEload at index 9 gives
                        // 10 reversed entries and a loop count of 5, covering original indices 9
                        // down to 5; at index 0 the count is 0 and nothing is searched.
                        int loopCount = CalculateLoopCount(reversedIterator.Count);

                        for (int i = 0; i < loopCount; i++)
                        {
                            if (reversedIterator[i] is AssersionMsg assertionMsg && assertionMsg.msgType == MsgType.CTX_CC_Clamp)
                            {
                                cclinePackets.Add(assertionMsg);
                                break;
                            }
                        }

                        // Every CTX_CC_Clamp after the SetEload is appended, in order, ahead of
                        // any packet the main scan adds.
                        List<iMsg> NewIterator = iMsgList.Skip(lastSetEloadIndex + 1).ToList();

                        // later the CTX_CC
                        for (int i = 0; i < NewIterator.Count; i++)
                        {
                            if (NewIterator[i] is AssersionMsg assertionMsg && assertionMsg.msgType == MsgType.CTX_CC_Clamp)
                            {
                                cclinePackets.Add(assertionMsg);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in this clamp search is logged and the main scan below still runs.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetAssersionPacketDetails_Calib : Filter CTX_Cclamp Error: ", ex);
                }

                // The main scan ignores everything until the first matching SetEload;
                // powerStabilized then stays true for the rest of the list.
                foreach (iMsg msg in iMsgList)
                {
                    if (msg.msgCategory == MsgCategory.Assertion && msg.msgType == MsgType.SetEload
                        && setEloadValue == ((AssersionMsg)msg).EloadValue
                        )
                    {
                        powerStabilized = true;
                    }

                    if (!powerStabilized)
                        continue;

                    // Each NAK branch appends ctxCCNAK with IsNAKFound true at most once. In
                    // circuit-loss mode the first NAK also sets isctxCCFound, which changes how
                    // control errors are treated below; any later NAK, or every NAK outside that
                    // mode, goes to the second branch, latched by isAckReceived.
                    if (msg.msgType == MsgType.NAK)
                    {
                        if (circuitLoss_Calib && !isctxCCFound)
                        {
                            isctxCCFound = true;
                            ctxCCNAK.IsNAKFound = true;
                            cclinePackets.Add(ctxCCNAK);
                        }
                        else if (!isAckReceived)
                        {
                            ctxCCNAK.IsNAKFound = true;
                            cclinePackets.Add(ctxCCNAK);
                            isAckReceived = true;
                        }
                    }

                    // Control-error packets drive the collection window. After a circuit-loss NAK
                    // any non-zero error opens it at once. Otherwise zero errors are counted,
                    // without reset on non-zero values, until _constCEValueTPT have been seen;
                    // before that the window is closed and the packet skipped.
                    if (msg.msgType == MsgType.RX_Power_ControlErrorPacket)
                    {
                        int tempCE = ((QIMsg)msg).iMsgElements.GetMsgElement(MsgDecodedEnum.ControlError).ParamValue;


                        if (isctxCCFound && tempCE != 0)
                        {
                            isPhase15Found = true;
                        }
                        else
                        {

                            if (tempCE == 0)
                            {
                                tempPhaseCounter++;
                            }

                            if (tempPhaseCounter < _constCEValueTPT)
                            {
                                isPhase15Found = false;
                                continue;
                            }

                            // From the tenth zero on, every control-error packet appends ctxCCNAK
                            // with IsNAKFound false and opens the window. If that packet's error
                            // is non-zero, the counter restarts, the window closes and all but
                            // CTX_CC_Clamp entries are removed. Example: ten zeros open it; an
                            // error of 3 next appends the marker, then clears the collected
                            // packets and needs ten new zeros.
                            ctxCCNAK.IsNAKFound = false;
                            cclinePackets.Add(ctxCCNAK);
                            isPhase15Found = true;

                            if (isPhase15Found && tempCE != 0)
                            {
                                tempPhaseCounter = 0;
                                isPhase15Found = false;
                                cclinePackets.RemoveAll(msgRemove => msgRemove.msgType != MsgType.CTX_CC_Clamp);
                            }
                        }
                    }

                    // A message is kept only while the window is open and its type is one of the
                    // four listed; since && binds tighter than ||, both conditions must hold.
                    if (!isPhase15Found ||
                        msg.msgType != MsgType.Rx_Power_Packet &&
                        msg.msgType != MsgType.PSTHLL_StatusFactorPacket &&
                        msg.msgType != MsgType.PTHP_StatusPacket &&
                        msg.msgType != MsgType.CE_rem) continue;


                    // The cast needs these four types to arrive as AssersionMsg; any other runtime
                    // type throws, and the outer catch returns what was gathered.
                    AssersionMsg message = (AssersionMsg)msg;
                    sampleCount++;
                    cclinePackets.Add(message);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, "QIEngine -> GetAssersionPacketDetails_Calib()" + ex);
            }
            return cclinePackets;
        }

        /// <summary>
        /// Collects packets for the RPP calibration check after the matching SetEload, with the
        /// same slicing and sorting as GetAssersionPacketDetails_Calib. For rPPCalib_Ver other than
        /// 2, ten zero control errors must arrive before each power report becomes a new
        /// AssersionMsg carrying receivedPower, followed by at most one packet of each of five
        /// assertion types; version 2 collects those assertion packets with no gating.
        /// </summary>
        public List<AssersionMsg> GetC3RPP_TPT_AssersionPacketDetails(int msgStartIndex, int StopIndex = 0, int sampleCount = 0, double setEloadValue = 50, int rPPCalib_Ver = 0)
        {
            List<iMsg> iMsgList = new List<iMsg>();
            List<AssersionMsg> cclinePackets = new List<AssersionMsg>();
            bool isControlError = false;


            try
            {
                if (FWAppObj.FWHost.PacketDataManager.MsgList?.Count < 0)
                {
                    return cclinePackets;
                }
                if (FWAppObj.FWHost.PacketDataManager.MsgList.Count >= msgStartIndex &&
                    FWAppObj.FWHost.PacketDataManager.MsgList.Count >= StopIndex)
                {
                    if (msgStartIndex > 0 && StopIndex <= 0)
                        iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, FWAppObj.FWHost.PacketDataManager.MsgList.Count - msgStartIndex));
                    else if (msgStartIndex > 0 && StopIndex > 0)
                        iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, StopIndex - msgStartIndex));
                    else if (msgStartIndex <= 0 && StopIndex > 0)
                        iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(0, StopIndex));
                    else
                        iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);
                }
                else
                    iMsgList.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);

                iMsgList = FWAppObj.FWHost.PacketDataManager.UpdatePacketSorting(iMsgList);


                int tempCounter = 0;
                bool isPhase15Found = false;
                bool powerStabilized = false;
                bool isAssertion1 = false;
                bool isAssertion2 = false;
                bool isDeltaTempOffset15Assertion = false;
                bool isAssertion3 = false;
                bool isDeltaTempOffsetAssertion4 = false;


                foreach (iMsg msg in iMsgList)
                {
                    if (msg.msgCategory == MsgCategory.Assertion && msg.msgType == MsgType.SetEload
                        && setEloadValue == ((AssersionMsg)msg).EloadValue)
                    {
                        powerStabilized = true;
                    }

                    if (!powerStabilized)
                        continue;

                    // Zero control errors are counted cumulatively and never reset here; until the
                    // count reaches _constCEValueTPT the window stays closed. Version 2 skips this
                    // block. Example: nine zeros, an error of 5, then one more zero open it on
                    // that eleventh packet, since the 5 does not reset the count.
                    if (msg.msgType == MsgType.Control_Error && rPPCalib_Ver != 2)
                    {
                        int tempCE = ((QIMsg)msg).iMsgElements.GetMsgElement(MsgDecodedEnum.ControlError).ParamValue;


                        if (tempCE == 0)
                        {
                            tempCounter++;
                        }

                        if (tempCounter < _constCEValueTPT)
                        {
                            isPhase15Found = false;
                            continue;
                        }

                        isPhase15Found = true;

                    }
                    // Once open, each average-load or custom rectified-power report becomes a new
                    // AssersionMsg holding its U16_CustomRectifiedPowerLSB decoded value; a
                    // missing element makes the double cast throw, ending the scan with the list
                    // built so far. isControlError then arms the group collection below.
                    if (rPPCalib_Ver != 2 && isPhase15Found && (msg.msgType == MsgType.RptAverageLoadPw || msg.msgType == MsgType.CustomRectifiedPower))
                    {
                        QIMsg qi = (QIMsg)msg;
                        QIMsgElement qIMsgElements = qi.iMsgElements.GetMsgElement(MsgDecodedEnum.U16_CustomRectifiedPowerLSB);
                        AssersionMsg iMsgs = new AssersionMsg
                        {
                            msgType = qi.msgType,
                            receivedPower = (double)qIMsgElements?.DecodedVal,
                            GlobalPktIndex = qi.GlobalPktIndex,
                        };
                        cclinePackets.Add(iMsgs);
                        isControlError = true;
                        continue;
                    }
                    // Each of the five assertion types is taken once per group, tracked by its own
                    // flag. With version 2 the flags are cleared after every message, so every
                    // matching packet is kept; otherwise they clear only when all five have been
                    // seen after a power report, and the next report starts a new group.
                    if (rPPCalib_Ver == 2 || isControlError)
                    {
                        switch (msg.msgType)
                        {
                            case MsgType.RX_Power_ProxCPExtendedPacket:
                                if (!isAssertion1)
                                {
                                    cclinePackets.Add((AssersionMsg)msg);
                                    isAssertion1 = true;
                                }
                                break;
                            case MsgType.RX_Power_QSIAssertionPacket:
                                if (!isAssertion2)
                                {
                                    cclinePackets.Add((AssersionMsg)msg);
                                    isAssertion2 = true;
                                }
                                break;
                            case MsgType.DeltaTempOffset15_MPP:
                                if (!isDeltaTempOffset15Assertion)
                                {
                                    cclinePackets.Add((AssersionMsg)msg);
                                    isDeltaTempOffset15Assertion = true;
                                }
                                break;
                            case MsgType.RX_Power_QSIAssertionPacket_2:
                                if (!isAssertion3)
                                {
                                    cclinePackets.Add((AssersionMsg)msg);
                                    isAssertion3 = true;
                                }
                                break;
                            case MsgType.DeltaTempOffset_MPP:
                                if (!isDeltaTempOffsetAssertion4)
                                {
                                    cclinePackets.Add((AssersionMsg)msg);
                                    isDeltaTempOffsetAssertion4 = true;
                                }
                                break;
                        }

                        if (
                            rPPCalib_Ver == 2 ||
                            isControlError &&
                            isAssertion1 &&
                            isAssertion2 &&
                            isDeltaTempOffset15Assertion &&
                            isAssertion3 &&
                            isDeltaTempOffsetAssertion4
                        )
                        {
                            isControlError = false;
                            isAssertion1 = false;
                            isAssertion2 = false;
                            isDeltaTempOffset15Assertion = false;
                            isAssertion3 = false;
                            isDeltaTempOffsetAssertion4 = false;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    else
                    {
                        continue;
                    }


                }

                tempCounter = 0;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, "QIEngine -> GetAssersionPacketDetails_Calib()" + ex);
            }
            return cclinePackets;
        }

        /// <summary>
        /// Returns the data store's channel list when a data store handle is present; when the
        /// handle is null, a new empty list.
        /// </summary>
        public List<int> GetSignalChannelNumbers()
        {
            List<int> signalChannelList = new List<int>();
            if (CommonHelper.GRLplot.m_objSniffer != null & CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle != null)
            {
                signalChannelList = CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetChannelData;

            }
            return signalChannelList;

        }

        /// <summary>
        /// While the host is BUSY the live store is read: both times at or below zero return its
        /// current display points, otherwise the window between the times reduced to iNumOfSamples.
        /// When not busy the offline reader gets the same window. Any exception is logged and null
        /// is returned, so callers must handle null.
        /// </summary>
        public PelvoTec.DataPoints.ShortDisplayPoint GetSignalPlotDetails(int channelNumber, double dStartTimeInSecs, double dStopTimeInSecs, int iNumOfSamples)
        {
            try
            {
                if (FWAppObj.FWHost.HostState == HostState.BUSY)
                {
                    if (dStartTimeInSecs <= 0 && dStopTimeInSecs <= 0)
                        return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetDisplayPoints(channelNumber);
                    else
                        return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetDisplayPoints_withinTimestamp(channelNumber, dStartTimeInSecs, dStopTimeInSecs, iNumOfSamples);
                }
                else
                {
                    return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetDisplayPointsOffline(channelNumber, dStartTimeInSecs, dStopTimeInSecs, iNumOfSamples, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, "QIEngine -> GetSignalPlotDetails()" + ex);
            }

            return null;
        }

        /// <summary>
        /// Entry for a configured run: checks the tester firmware major version against the
        /// certification, rebuilds the selected test list from selectedTestIds, then starts
        /// ExecuteTestCases.
        /// </summary>
        public void postTestList(int RerunCount, bool isTestConfigRun, List<string> selectedTestIds)
        {
            //check FW version
            string firmwareVersion = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_FirmwareVersion);
            // Only the text before the first dot is compared: MPP needs "5", BPP/EPP needs "6".
            // Example: "5.3.12" passes for MPP and fails for BPP/EPP; an empty version string
            // gives a single empty part and fails both.
            string[] LastChar = firmwareVersion.Split('.');
            if (LastChar.Length != 0)
            {
                if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT))
                {
                    if (LastChar[0] != "5")
                    {
                        // On a mismatch the host shows BUSY for three seconds on the calling
                        // thread, returns to READY, shows the message and returns without starting
                        // anything.
                        FWAppObj.FWHost.HostState = HostState.BUSY;
                        System.Threading.Thread.Sleep(3000);
                        FWAppObj.FWHost.HostState = HostState.READY;
                        FWAppObj.FWHost.ShowMessage("SW stopped test execution, since it detected wrong FW version", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                }
                else if(StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT))
                {
                    if (LastChar[0] != "6")
                    {
                        FWAppObj.FWHost.HostState = HostState.BUSY;
                        System.Threading.Thread.Sleep(3000);
                        FWAppObj.FWHost.HostState = HostState.READY;
                        FWAppObj.FWHost.ShowMessage("SW stopped test execution, since it detected wrong FW version", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                }
            }

            // Shared run settings are stored before the list is rebuilt, and a test-config run
            // also clears IsProjFileloaded; the mode dictionary is then cleared, the plot reset
            // for the two listed channels, and the property file saved.
            CommonHelper.RepeatCount = RerunCount;
            if (isTestConfigRun)
            {
                CommonHelper.IsProjFileloaded = false;
            }
            CommonHelper.isTestConfigExecution = isTestConfigRun;
            CommonHelper.AllMoiTestList.Clear();
            CommonHelper.GRLplot.ResetPlot(new List<MeasurementChannels>() { MeasurementChannels.IrmsChannel, MeasurementChannels.VrmsWPT });
            FWAppObj.FWHost.PropertyBag.SavePropertyFile();

            var filteredmoittestlist = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            // Only the MPP certification path fills the new list: each test whose TestName appears
            // in selectedTestIds is marked selected on both the details and the result object, and
            // a mode is kept only if it has at least one match.
            if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT))
            {
                Dictionary<QIAppMode, List<TestCaseDetails>> allmststcaselst = ModuleHelperTPT.GetAllTestList(true, QIHelper.QIAppmodeTPT);
                foreach (var currmodedata in allmststcaselst.Keys)
                {
                    List<TestCaseDetails> filteredtestcases = new List<TestCaseDetails>();
                    foreach (var currentmoidata in allmststcaselst[currmodedata])
                    {
                        bool addcase = false;
                        if (selectedTestIds.Contains(currentmoidata.TestResultObject.TestName))
                        {
                            currentmoidata.TestResultObject.m_IsSelected = true;
                            currentmoidata.IsSelected = true;
                            addcase = true;
                        }
                        if (addcase)
                            filteredtestcases.Add(currentmoidata);
                    }
                    if (filteredtestcases.Count > 0)
                        filteredmoittestlist.Add(currmodedata, filteredtestcases);
                }
            }

            // The filtered dictionary replaces AllMoiTestList; RunSelectedTestCases reads it from
            // the background task.
            CommonHelper.AllMoiTestList = filteredmoittestlist;
            ExecuteTestCases(RerunCount);
        }

        /// <summary>
        /// Prepares shared decode and PTMC state, then starts RunSelectedTestCases on a thread-pool
        /// task and returns at once; errors thrown inside the task are handled there, not here.
        /// </summary>
        public void ExecuteTestCases(int rerunCount = 1)
        {
            try
            {
                // The stop flag from any earlier stop is cleared first, otherwise the new run
                // would start with it set; the two capture-file flags are cleared as well.
                CommonHelper.ForceStoptestCase = false;
                FWAppObj.FWHost.isTekScopeFile = false;
                FWAppObj.FWHost.isADCTextFile = false;
                // For MPP the OCP setting from the property bag is sent before the connection
                // check, so it is sent even when the run is then refused.
                if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT))
                {
                    bool EnableOCP = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EnableOCPp);
                    ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.EnableOCP(EnableOCP);
                }

                if (QIHelper.EnabledCustomModeTPT)
                {
                    QIHelper.EnabledCustomModeTPT = true;
                }

                // A closed Ethernet link stops here, before the data manager reset and before the
                // host is set BUSY, so nothing from a previous run is cleared.
                if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.Closed)
                {
                    FWAppObj.FWHost.ShowMessage("Tester failed to establish Communication!. please check ethernet connection and re-run again.");
                    return;
                }


                // The real-time data manager is reset before the host turns BUSY, so the run
                // starts from an empty store.
                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                FWAppObj.FWHost.HostState = HostState.BUSY;

                // The app mode comes from the ESDF SpecificationSupported field and sets the
                // identification packet version from that enum's default value; the spec version
                // derived from it below is later replaced by BringUP_For_Selected_TestCases.
                DecodeHelper.DecodedAppmode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.SpecificationSupported);
                FWAppObj.FWHost.IdentificatioPacketVersion = DecodeHelper.DecodedAppmode.GetDefaultValueDoubleENUM();

                // PTMC codes come from the tester configuration. With DUT exclusion on, the DUT
                // code is read from ESDF PTC_PRMC, the part after the first 'x' is parsed as hex,
                // and ExcludeDUTManufactureCode returns the list used for the run. Example:
                // "0x004A" splits into "0" and "004A", giving 74; a string without 'x' leaves the
                // list as configured, and a failed parse passes 0.
                CommonHelper.PTMCcode = ModuleHelperTPT.GetPTMCfromdata(AppController.projectConfiguration.TesterConfigurationModel.ptmcCode);

                if (AppController.projectConfiguration.TesterConfigurationModel.isExcludeDutPrmc)
                {
                    string Dut_PTMC = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.PTC_PRMC);
                    string[] dUT_PTMCarry = Dut_PTMC.Split('x');
                    if (dUT_PTMCarry.Length > 1)
                    {
                        int.TryParse(dUT_PTMCarry[1], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int dUT_PTMC);
                        CommonHelper.PTMCcode = CommonHelper.ExcludeDUTManufactureCode(dUT_PTMC, CommonHelper.PTMCcode);
                    }
                }

                DecodeHelper.DecodedSpecmode = AppController.UpdateQiSpecVersionWrtCert(DecodeHelper.DecodedAppmode);
                // Per-run helper state is set back to its starting values and the status window
                // cleared before the task starts, so the background run begins from these values.
                QIHelper.IsLoadHandleEnabled = false;
                QIHelper.FODtestCoilSelect = CoilType.FOD_CALIBRATION;
                QIHelper.FODtestCaseDecode = DutProfile.SourceType;
                QIHelper.EnableCoiloptimumPositionbtn = false;
                StatusWindow.DontOverwritestatus = false;
                QIHelper.IsTestCaseModeExecuted = true;
                // A fresh summary per execution; RunSelectedTestCases appends to it.
                _testRunSummary = new TestRunCompletedInfo();
                StatusWindow.Clearresults();
                // For test-config runs the temp files are deleted and the results keeper emptied,
                // so no keeper entries from a previous run are carried into this one.
                if (CommonHelper.isTestConfigExecution)
                    StaticHelpers.DeleteAppTempFiles(true, true, true);
                if (CommonHelper.isTestConfigExecution)
                    CommonHelper.resultsKeeper = new List<ResultsKeeperInfo>();

                // A new token source is created for each execution. The token is passed to
                // Task.Run, so a cancel issued before the task starts keeps it from running; after
                // that only the checks inside RunSelectedTestCases observe it.
                _testExecutionTaskTokenSource = new CancellationTokenSource();
                _testExecutionTaskCancelToken = _testExecutionTaskTokenSource.Token;
                _testExecutionTask = Task.Run(() => RunSelectedTestCases(rerunCount), _testExecutionTaskCancelToken);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIengine : ExecuteTestCases() -> ", ex);
            }
        }

        /// <summary>
        /// Puts the current-test marker on TotalTestCount and turns custom mode off; called by the
        /// constructor and at the end of every repetition.
        /// </summary>
        private void ResetAppVariables()
        {
            CommonHelper.PresentExecuTestEnum = ComplianceTestEnum.TotalTestCount;
            QIHelper.EnabledCustomModeTPT = false;
        }

        /// <summary>
        /// Rebuilds the four result tables for a run or an offline validation. Each Create must run
        /// before its Update, because the Update fetches its table by key and the row helpers write
        /// into that fetched table; the packet table is created empty. An exception is logged and
        /// skips the tables not yet built.
        /// </summary>
        public void BringUP_For_Selected_TestCases()
        {
            try
            {
                FWAppObj.FWHost.ResultsKeeper.ClearResults();

                CreatePropertyTable();
                UpdatePropertyTable();
                CreateBSUTPropertyTable();
                UpdateBSUTPropertyTable();
                CreateTesterConfigPropertyTable();
                UpdateTesterConfigTable();
                CreatePktListTable(false, "");

                // The spec version is set to QIVersion1_3_3 on every bring-up, replacing the value
                // ExecuteTestCases derived from the app mode.
                DecodeHelper.DecodedSpecmode = QISpecVersion.QIVersion1_3_3;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Engine -->> BringUP_For_Selected_TestCases() -->> " + ex);
            }
        }

        /// <summary>
        /// Clears ResultsKeeper again before adding its table, so it must be the first table
        /// created in a bring-up; called later it would drop the tables made before it. Every
        /// column gets (int)(0.03 × 650) = 19 as its width argument.
        /// </summary>
        private void CreatePropertyTable()
        {
            double width = 0.65 * 1000;

            FWAppObj.FWHost.ResultsKeeper.ClearResults();
            FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(m_Property_ListTable, "Property Table", FWAppObj.FWHost));

            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_Property_ListTable,
                new ResultsColumnMetaData("Index", "Index", true, false, ResultsTableField.Index, (int)(0.03 * width)));
            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_Property_ListTable,
                new ResultsColumnMetaData("Parameter", "Parameter", true, false, ResultsTableField.STRING, (int)(0.03 * width)));
            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_Property_ListTable,
                new ResultsColumnMetaData("Parameter Value", "Parameter Value", true, false, ResultsTableField.STRING, (int)(0.03 * width)));
        }

        /// <summary>
        /// Same three-column layout as the property table under its own key, without clearing
        /// ResultsKeeper, so it must follow CreatePropertyTable.
        /// </summary>
        private void CreateBSUTPropertyTable()
        {
            double width = 0.65 * 1000;

            FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(m_BSUTProperty_ListTable, "BSUTProperty Table", FWAppObj.FWHost));

            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_BSUTProperty_ListTable,
                new ResultsColumnMetaData("Index", "Index", true, false, ResultsTableField.Index, (int)(0.03 * width)));
            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_BSUTProperty_ListTable,
                new ResultsColumnMetaData("Parameter", "Parameter", true, false, ResultsTableField.STRING, (int)(0.03 * width)));
            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_BSUTProperty_ListTable,
                new ResultsColumnMetaData("Parameter Value", "Parameter Value", true, false, ResultsTableField.STRING, (int)(0.03 * width)));
        }

        /// <summary>
        /// Fills the property table row by row in a fixed order; the table must already exist,
        /// since UpdatePropertyElement writes into the propTable fetched here. An exception stops
        /// the remaining rows and is only logged.
        /// </summary>
        public void UpdatePropertyTable()
        {
            try
            {
                // The DUT name read from ESDF is also kept in CommonHelper.strDUTname, which
                // updateParentReportFolder reads.
                CommonHelper.strDUTname = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.FWTypeIDStr);
                PropertyBag PropertyBag = FWAppObj.FWHost.PropertyBag;
                propTable = FWAppObj.FWHost.ResultsKeeper.GetTable(m_Property_ListTable);
                UpdatePropertyElement("MPP-TPT Software Version", FWAppObj.FWHost.SWVersion);
                UpdatePropertyElement("MPP-TPT Firmware Version", EthernetEngine.FwVersion.ToString());

                // The PPS version is shown with one decimal, for example 2 becomes "2.0".
                double data = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PTM_PPS_Version);
                UpdatePropertyElement("MPP-TPT HW PPS Version", data.ToString("#0.0"));
                UpdatePropertyElement("DUT Name", CommonHelper.strDUTname);

                // This text, and the multiplier rows at the end, depend on whether the data
                // manager read valid calibration data.
                string boardCalib = "Calibration Failed";
                if (FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead)
                {
                    boardCalib = "Calibration Success.";
                }

                string nextCalibDate = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CoilCalibrationDate);
                UpdatePropertyElement("Next Calibration Date", nextCalibDate);
                UpdatePropertyElement("Board Calibration", boardCalib);

                UpdatePropertyElement("Serial Number",
                                            FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_SerialNumber));

                UpdatePropertyElement("Exclude DUT PTMC",
                    AppController.projectConfiguration.TesterConfigurationModel.isExcludeDutPrmc
                    ? "True" : "False");
                UpdatePropertyElement("Random PTMC",
                    AppController.projectConfiguration.TesterConfigurationModel.isRandomPrmc
                    ? "True" : "False");
                UpdatePropertyElement("PTMC Source",
                    AppController.projectConfiguration.TesterConfigurationModel.prmc_Ptmc_Source.ToString());

                // Each code is shown as 0x plus at least four uppercase hex digits, joined by
                // commas: [74, 4096] gives "0x004A, 0x1000". A null code list makes string.Join
                // throw, which ends the table fill in the catch.
                UpdatePropertyElement("PTMC Code",
                    string.Join(", ", CommonHelper.PTMCcode?.ConvertAll(x => "0x" + x.ToString("X").PadLeft(4, '0'))));

                OpenSSLLibrary openSSLLibrary = new OpenSSLLibrary();

                // The hash is computed from the configured code list, not from the possibly
                // DUT-filtered PTMCcode shown in the row above.
                UpdatePropertyElement("PTMC Hash",
                    openSSLLibrary.CreateMCListHash(AppController.projectConfiguration.TesterConfigurationModel.ptmcCode));

                // The regex strips a leading run of letters and its underscore from the
                // certification description; a description "MPP_Extended" would show as
                // "Extended".
                UpdatePropertyElement("Certification", System.Text.RegularExpressions.Regex.Replace(QIHelper.QIAppmodeTPT.GetEnumDescription(true), "^[A-Za-z]+_", ""));

                UpdatePropertyElement("PRx Profile",
                                                    QIHelper._dutProfileTPT.ToString());

                // Four possible texts: pre-compliance or compliance, each with ", Simple Mode"
                // appended when simple mode is on.
                UpdatePropertyElement("Testing Mode",
                    AppController.projectConfiguration.ProjectConfigurationModel.projectModePreCompliance
                    ? FWAppObj.FWHost.isSimpleMode ? "Pre-Compliance, Simple Mode" : "Pre-Compliance"
                    : FWAppObj.FWHost.isSimpleMode ? "Compliance, Simple Mode" : "Compliance");

                UpdatePropertyElement("Substantially Similar Products",
                    AppController.projectConfiguration.ProjectConfigurationModel.isSubstantiallySimilar ? "Selected" : "Not Selected");

                // Multiplier rows appear only with valid calibration data; a channel missing from
                // ChannelCalibrationInfo is logged and skipped by UpdCalibDataToPropertyTable.
                if (FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead)
                {
                    UpdCalibDataToPropertyTable("Ex Probe Multiplier Coil Voltage Plus",
                                             MeasurementChannels.PreCoilVoltPlusCh);
                    UpdCalibDataToPropertyTable("Ex Probe Multiplier Coil Voltage Minus",
                                            MeasurementChannels.PreCoilVoltMinusCh);
                    UpdCalibDataToPropertyTable("Ex Probe Multiplier Coil Current",
                                                                        MeasurementChannels.PreCoilCurrentCh);
                    UpdCalibDataToPropertyTable("Ex Probe Multiplier Rectified Voltage",
                                                                   MeasurementChannels.PreRectVoltPlusCh);
                    UpdCalibDataToPropertyTable("Ex Probe Multiplier Rectified Current",
                                                                        MeasurementChannels.PreRectCurrentMinusCh);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_EngineTPT : UpdatePropertyTable() : ", ex);
            }
        }

        /// <summary>
        /// Adds one row per ESDF field in dictionary order, using the field key's text as the
        /// parameter; nothing is added when the model or its field map is null.
        /// </summary>
        public void UpdateBSUTPropertyTable()
        {
            try
            {
                BSUTpropTable = FWAppObj.FWHost.ResultsKeeper.GetTable(m_BSUTProperty_ListTable);
                var ESDFModel = AppController.projectConfiguration.EsdfConfigurationModel;
                if (ESDFModel?.AllESDFFields != null)
                {
                    foreach (var field in ESDFModel.AllESDFFields)
                    {
                        // Longs are narrowed to int so UpdateBSUTPropertyElement accepts them;
                        // bools, ints, doubles and strings pass through, and any other
                        // non-enumerable type reaches that method unchanged and is shown as
                        // "Invalid Input Type".
                        string key = field.Key.ToString();
                        object value = field.Value;

                        // Determine the correct type and handle the corresponding conversion
                        if (value is bool boolValue)
                            value = boolValue;

                        else if (value is int intValue)
                            value = intValue;

                        else if (value is long longValue)
                            value = (int)longValue;

                        else if (value is double doubleValue)
                            value = doubleValue;

                        else if (value is string stringValue)
                            value = stringValue;

                        else if (value is IEnumerable enumerableValue && !(value is string))
                        {
                            // Handle enumerable types
                            List<string> strList = new List<string>();
                            // Enumerable values other than strings are flattened to their items'
                            // text, null items becoming empty strings, then passed through
                            // ConvertListToArrayWithDefault and joined with commas.
                            foreach (var item in enumerableValue)
                                strList.Add(item?.ToString() ?? "");
                            value = string.Join(", ", BRIVATRA_Report_Module.ConvertListToArrayWithDefault(strList));
                        }

                        UpdateBSUTPropertyElement(key, value);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C3_Engine : UpdatePropertyTable() : ", ex);
            }
        }

        /// <summary>
        /// Writes a [parameter, value] row into BSUTpropTable: booleans as "Yes"/"No", double,
        /// string and int unchanged, anything else as "Invalid Input Type". UpdateBSUTPropertyTable
        /// must have fetched the table first.
        /// </summary>
        private void UpdateBSUTPropertyElement(string parameter, object value)
        {
            try
            {
                ArrayList tempAL = new ArrayList();
                tempAL.Add(parameter);

                if (value is bool)
                {
                    string trueVal = (bool)value ? "Yes" : "No";
                    tempAL.Add(trueVal);
                }
                else if (value is double || value is string || value is int)
                {
                    tempAL.Add(value);
                }
                else
                {
                    tempAL.Add("Invalid Input Type");
                }
                BSUTpropTable.AddRowData(tempAL);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C3_Engine : UpdateBSUTPropertyElement() : ", ex);
            }
        }

        /// <summary>
        /// Looks up the channel's calibration entry and shows its AvgGradient after conversion by
        /// Updatecalculationdata; a missing channel produces a log line instead of a row.
        /// </summary>
        public void UpdCalibDataToPropertyTable(string desc, MeasurementChannels measurementChannel)
        {
            if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(measurementChannel))
            {
                UpdatePropertyElement(desc, Updatecalculationdata(FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[measurementChannel].AvgGradient));
            }
            else
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_EngineTPT : UpdCalibDataToPropertyTable()" + String.Format(": Key-{0} not found in ChannelCalibrationInfo", measurementChannel));
            }
        }

        /// <summary>
        /// MPP mode: the TPT property table already holds the MPP-TPT rows, so it is filled the same way.
        /// </summary>
        public void UpdatePropertyTable_MPP()
        {
            UpdatePropertyTable();
        }

        /// <summary>
        /// Appends one [parameter, value] row to propTable; before UpdatePropertyTable has fetched
        /// the table, the null table throws and the failure is only logged.
        /// </summary>
        private void UpdatePropertyElement(string parameter, string value)
        {
            try
            {
                ArrayList tempAL = new ArrayList();
                tempAL.Add(parameter);
                tempAL.Add(value);
                propTable.AddRowData(tempAL);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C3_Engine : UpdatePropertyElement() : ", ex);
            }
        }

        /// <summary>
        /// Defines the packet-list columns. In read mode the table is built from a saved file with
        /// the expected packet count, otherwise an empty table titled Packet List. Widths derive
        /// from 650: Index 19, start and end time 65, header and message 97, the description column
        /// 6, payload 65.
        /// </summary>
        private void CreatePktListTable(bool readMode, string fileLocation, long lPktCnt = 0)
        {
            try
            {
                double width = 0.65 * 1000;

                if (readMode)
                    FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(fileLocation, m_PacketListTable, FWAppObj.FWHost, readMode, lPktCnt));
                else
                    FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(m_PacketListTable, "Packet List", FWAppObj.FWHost));

                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                    new ResultsColumnMetaData("Index", "Index", true, false, ResultsTableField.Index, (int)(0.03 * width)));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                    new ResultsColumnMetaData("Start time", "Start time", true, false, ResultsTableField.STRING, (int)(0.1 * width)));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                    new ResultsColumnMetaData("End time", "Stop time", true, false, ResultsTableField.STRING, (int)(0.1 * width)));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(
                    m_PacketListTable, new ResultsColumnMetaData("Header", "Header", true, false, ResultsTableField.STRING,
                    (int)(0.15 * width)));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                    new ResultsColumnMetaData("Message", "Message", true, false, ResultsTableField.STRING, (int)(0.15 * width)));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(
                    m_PacketListTable, new ResultsColumnMetaData("MessageDesc", "Message Desc", false, false, ResultsTableField.STRING,
                    (int)(0.01 * width)));
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                    new ResultsColumnMetaData("Payload", "Payload (MSB to LSB)", true, false, ResultsTableField.STRING, (int)(0.1 * width)));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                                 "CreatePktListTable() : ", ex);
            }
        }

        /// <summary>
        /// Body of the background task. Runs rerunCount + 1 passes over AllMoiTestList, each with
        /// its own report folder, rebuilt result tables, per-mode tester configuration and
        /// execution, and reports written at the end; the finally block returns the host to READY
        /// and clears the task reference.
        /// </summary>
        private void RunSelectedTestCases(int rerunCount = 1)
        {
            try
            {

                // The caller's report-saving flag is saved once and restored after each pass,
                // since every pass forces it on and UpdateValuestoReport turns it off after
                // writing.
                bool isRepoeSave = CommonHelper.IsReportSave;
                // The bound is inclusive: rerunCount 2 gives passes 0, 1 and 2, labelled 0/2, 1/2
                // and 2/2 in the summary; rerunCount 0 gives one pass and no label.
                for (int repCount = 0; repCount <= rerunCount; repCount++)
                {
                    // Cancellation is checked only here, between passes.
                    if (_testExecutionTaskCancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    CommonHelper.CurrentRepeatCount = repCount;
                    if (CommonHelper.isTestConfigExecution)
                        StaticHelpers.DeleteAppTempFiles(true, true, true);
                    CommonHelper.DefaultValuesforPoPUp();
                    CommonHelper.TestResultSummary = new TestResultSummaryModel();
                    CommonHelper.IsTestcasesavin = true;
                    // Pass 0 uses a Run folder without suffix and later passes add _Rep with the
                    // pass number; the call can also change RunCount through
                    // UpdateProjectFolderName.
                    CreateReprotDirectory(repCount);
                    CommonHelper.IsReportSave = true;
                    // PrevRun is raised to one below RunCount when it lags: PrevRun 1 with
                    // RunCount 4 becomes 3, while a PrevRun at or above RunCount is left alone.
                    if (CommonHelper.PrevRun < CommonHelper.RunCount)
                    {
                        CommonHelper.PrevRun = CommonHelper.RunCount - 1;
                    }

                    // The total counts every test in every mode, selected or not; only selected
                    // tests are reset to NotRun with cleared results.
                    int totalTestCaseCount = 0;
                    foreach (QIAppMode currentmoi in CommonHelper.AllMoiTestList.Keys)
                    {
                        List<TestCaseDetails> testiteration = CommonHelper.AllMoiTestList[currentmoi];
                        totalTestCaseCount += testiteration.Count;
                        for (int testCaseCnt = 0; testCaseCnt < testiteration.Count; testCaseCnt++)
                        {
                            if (testiteration[testCaseCnt].IsSelected)
                            {
                                testiteration[testCaseCnt].TestExecutionStatus = TestRunningStatus.NotRun;
                                testiteration[testCaseCnt].TestResultObject.ResetTestResults();
                            }
                        }
                    }

                    // Tables are rebuilt for every pass, so each pass's reports carry only its own
                    // property rows.
                    BringUP_For_Selected_TestCases();

                    FWAppObj.FWHost.InitializeRandom(AppController.projectConfiguration.TesterConfigurationModel.randomSeed);

                    if (rerunCount > 0)
                        CommonHelper.TestResultSummary.RepeatLoop = string.Format("{0}/{1}", repCount, rerunCount);

                    CommonHelper.TestResultSummary.TotalTestCaseCount = totalTestCaseCount;

                    CommonHelper.executionStartTime = DateTime.Now;

                    //consolidated list all moi
                    CommonHelper.AllSelectedTestCases.Clear();
                    foreach (QIAppMode moi in CommonHelper.AllMoiTestList.Keys)
                        CommonHelper.AllSelectedTestCases.AddRange(CommonHelper.AllMoiTestList[moi]);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIEngine:: Automation Test Execution started");
                    var (supportedProfiles, isLicensed, hardwareLicense) = ModuleHelperTPT.GetSupportedProfileAndLicense_TPT();
                    AppController.LicenseInfo.C3LicenseList.TryGetValue(hardwareLicense, out LicenseType licenseType);

                    foreach (QIAppMode currentmoi in CommonHelper.AllMoiTestList.Keys)
                    {
                        // The list is assigned, sorted, then read back from AllMoiTestList, so a
                        // replacement list made by sortExecutingTestCases is dropped while an
                        // in-place sort of that same list is kept.
                        CommonHelper.SelectedTestCaseList = CommonHelper.AllMoiTestList[currentmoi];
                        CommonHelper.sortExecutingTestCases();
                        CommonHelper.SelectedTestCaseList = CommonHelper.AllMoiTestList[currentmoi];

                        // MPP modes get a position-based order and, before the engine runs, the
                        // dither settings from QIHelper, the ping retry count and both PTMC
                        // configurations; the engine call runs synchronously on this task.
                        if (StaticHelpers.VerifyMPPCertification(DutProfile.NONE, currentmoi))
                        {
                            CommonHelper.sortExecutingTestCasesBasedOnPosition();
                            MPP_TestExecutionEngine objmpp = new MPP_TestExecutionEngine();
                            bool DitherEnableDisable = QIHelper.enableDither;
                            int Pattern128kHz = QIHelper.pattern_128kHz;
                            int Pattern360kHz = QIHelper.pattern_360kHz;
                            this.objtesterComm.objTester.ObjTesterAPI.DitherConfiguration(DitherEnableDisable, Pattern128kHz, Pattern360kHz);
                            this.objtesterComm.objTester.ObjTesterAPI.ConfigCloakDetPingRetryCnt();

                            this.objtesterComm.objTester.ObjTesterAPI.PTMCIDConfiguration(CommonHelper.PTMCcode);
                            this.objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.PTMCIndexConfiguration(CommonHelper.PTMCcode);
                            objmpp.ExecuteQiMultiConditionTestCase();

                        }
                        else if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, currentmoi))
                        {
                            // BPP/EPP modes first send the two offset percentages from the
                            // configuration file; if loading an item throws, the exception is
                            // swallowed and 0 stays for each value not yet read.
                            QI_TestExecutionEngine objbppepp = new QI_TestExecutionEngine();
                            int rectpwr_target_percent_Offset = 0;  //RPTPO in percentage
                            int powerRegulator_Targeted_Offset = 0;  //PRTO in percentage
                            try
                            {
                                rectpwr_target_percent_Offset = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.ChargeOverheadPercentage, false);
                                powerRegulator_Targeted_Offset = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.MaxPowerOverheadPercentage, false);
                            }
                            catch (Exception)//To handle legacy, if items not available in file before DVT release
                            {
                            }
                            this.objtesterComm.objTester.ObjTesterAPI.PrxOffsetConfig(rectpwr_target_percent_Offset, powerRegulator_Targeted_Offset);

                            // With DUT exclusion, the DUT code here comes from ESDF
                            // FWSerialNumberStr parsed directly as hex digits, without the 'x'
                            // split used in ExecuteTestCases; a failed parse passes 0. The
                            // filtered list replaces PTMCcode before the tester is configured.
                            if (AppController.projectConfiguration.TesterConfigurationModel.isExcludeDutPrmc)
                            {
                                string DUT_PTMC = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.FWSerialNumberStr);
                                int.TryParse(DUT_PTMC, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int dUT_PTMC);
                                CommonHelper.PTMCcode = CommonHelper.ExcludeDUTManufactureCode(dUT_PTMC, CommonHelper.PTMCcode);
                                this.objtesterComm.objTester.ObjTesterAPI.PTMCIDConfiguration(CommonHelper.PTMCcode);
                            }
                            else
                                this.objtesterComm.objTester.ObjTesterAPI.PTMCIDConfiguration(CommonHelper.PTMCcode);

                            this.objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.PTMCIndexConfiguration(CommonHelper.PTMCcode);
                            objbppepp.ExecuteQiMultiConditionTestCaseV201();

                        }
                        // One summary entry per mode per pass, named by the tester's active mode,
                        // with all counts recorded as zero here.
                        _testRunSummary.MoisExecuted.Add(new MoiExecutionSummaryInfo()
                        {
                            Moi = objtesterComm.QIappActiveCTS,
                            PassCount = 0,
                            FailCount = 0,
                            NECount = 0
                        });
                    }

                    // After all modes: the load resistance is released, the keeper sorted, then
                    // the per-run report and the parent report are written.
                    DUT_Configuration_Reset();

                    CommonHelper.sortResultKeeperWrtOrder();

                    updateTempReport(FWAppObj.FWHost.DirTempreport);
                    UpdateParentValuestoReport(FWAppObj.FWHost.ParentReprtFolder);
                    List<TestCaseDetails> selectedTest = new List<TestCaseDetails>();
                    foreach (QIAppMode currentmoi in CommonHelper.AllMoiTestList.Keys)
                    {
                        {
                            List<TestCaseDetails> allTestCasesForCurrentMoi = CommonHelper.AllMoiTestList[currentmoi];
                            for (int testCaseCnt = 0; testCaseCnt < allTestCasesForCurrentMoi.Count; testCaseCnt++)
                            {
                                if (allTestCasesForCurrentMoi[testCaseCnt].IsSelected)
                                {
                                    selectedTest.Add(allTestCasesForCurrentMoi[testCaseCnt]);
                                }
                            }
                        }
                    }
                    // IsReportSave returns to the value saved before the loop, and custom mode and
                    // the current-test marker are reset for the next pass.
                    CommonHelper.IsReportSave = isRepoeSave;
                    CommonHelper.IsTestcasesavin = false;
                    ResetAppVariables();
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIengine : ExecuteTestCases() -> ", ex);
            }
            finally
            {
                // Runs after a normal end, a cancellation or an error; when a stop method has
                // already cleared the task reference, the token is not cancelled again.
                if (_testExecutionTask != null)
                {
                    _testExecutionTaskTokenSource.Cancel();
                    _testExecutionTask = null;
                }
                FWAppObj.FWHost.TestExecutionState = HostState.READY;
                FWAppObj.FWHost.HostState = HostState.READY;
            }
        }

        /// <summary>
        /// Releases the full-load resistance and clears its flag, so repeated calls do nothing
        /// until it is applied again.
        /// </summary>
        void DUT_Configuration_Reset()
        {
            if (QIHelper.IsFullLoadResistanceApplied)
            {
                objtesterComm.objTester.FullLoadResistance(false, 0);
                QIHelper.IsFullLoadResistanceApplied = false;
            }
        }

        /// <summary>
        /// Sets up the folder for one pass and leaves its path in DirTempreport; the returned
        /// string is always empty. Example: RunCount 3 and pass 2 give
        /// &lt;AppData&gt;Report\&lt;project&gt;_&lt;mode&gt;_&lt;stamp&gt;\Run3_Rep2 with a
        /// ReferenceData subfolder.
        /// </summary>
        public string CreateReprotDirectory(int repCount = 1)
        {
            string result = "";

            // DirTempreport is reset to the base Report folder first, because the previous pass
            // left it on its run folder and the parent folder name is built from it.
            FWAppObj.FWHost.DirTempreport = FWAppObj.FWHost.AppDataFolder + "Report";

            if (!Directory.Exists(FWAppObj.FWHost.DirTempreport))
                Directory.CreateDirectory(FWAppObj.FWHost.DirTempreport);

            // Must run before the Run folder name is built, since it may set ParentReprtFolder and
            // can change RunCount.
            UpdateProjectFolderName();

            if (!Directory.Exists(FWAppObj.FWHost.ParentReprtFolder))
                Directory.CreateDirectory(FWAppObj.FWHost.ParentReprtFolder);

            string location = FWAppObj.FWHost.ParentReprtFolder + "\\Run" +
                                        CommonHelper.RunCount.ToString();

            if (repCount > 0)
                location += $"_Rep{repCount}";

            if (!Directory.Exists(location))
            {
                Directory.CreateDirectory(location);
                Directory.CreateDirectory(location + "\\ReferenceData");
            }
            // Checked separately so a run folder that exists without ReferenceData still gets it.
            if (!Directory.Exists(location + "\\ReferenceData"))
            {
                Directory.CreateDirectory(location + "\\ReferenceData");
            }

            FWAppObj.FWHost.DirTempreport = location;
            return result;
        }

        /// <summary>
        /// Normalises the project name, fixes the parent report folder and decides RunCount.
        /// Example: an empty name becomes NewProject, and a 20-character name is cut to its first
        /// 15.
        /// </summary>
        public void UpdateProjectFolderName()
        {
            var Proj = AppController.projectConfiguration.ProjectConfigurationModel;
            if (string.IsNullOrEmpty(Proj.projectName))
                Proj.projectName = "NewProject";

            if (Proj.projectName.Length > 15)
                Proj.projectName = Proj.projectName.Substring(0, 15);

            // The parent folder is named only while it is empty:
            // <Report>\<name>_<mode>_<ddMMyy_HHmmss>. Later passes and runs keep it, so their run
            // folders share one parent.
            if (string.IsNullOrEmpty(FWAppObj.FWHost.ParentReprtFolder))
                FWAppObj.FWHost.ParentReprtFolder = FWAppObj.FWHost.DirTempreport +
                                                           "\\" + Proj.projectName +
                                                           $"_{QIHelper.QIAppmodeTPT}" +
                                                           "_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");

            // The possibly changed project name is written back to the project configuration.
            AppController.projectConfiguration.SetProjectConfig(Proj);

            // RunCount continues only when the parent folder exists and holds a file ending in
            // gproj: the selected list is rebuilt from all modes, the ESDF exported, the backup
            // read and RunCount incremented. A failure there, a folder without such a file, or a
            // missing folder resets the backup data and keeper and starts again at Run1.
            if (Directory.Exists(FWAppObj.FWHost.ParentReprtFolder))
            {
                string[] gProjFiles = Directory.GetFiles(FWAppObj.FWHost.ParentReprtFolder, "*gproj");
                if (gProjFiles.Length > 0)
                {
                    try
                    {
                        CommonHelper.SelectedTestCaseList = new List<TestCaseDetails>();
                        foreach (QIAppMode mode in CommonHelper.AllMoiTestList.Keys)
                        {
                            CommonHelper.SelectedTestCaseList.AddRange(CommonHelper.AllMoiTestList[mode]);
                        }

                        AppController.projectConfiguration.EsdfConfigurationModel.eSDFHelper.ExportESDFToFile(FWAppObj.FWHost.ParentReprtFolder);
                        TestExecutedDataBackup testDataFromGProj = CommonHelper.GetDataFromTestBackupData(gProjFiles[0], CommonHelper.SelectedTestCaseList, false, false, true);
                        CommonHelper.RunCount++;
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, $"{MethodBase.GetCurrentMethod().Name} : 1st Ex : {ex}");
                        CommonHelper.TestResultsBackUpData = null;
                        CommonHelper.resultsKeeper = new List<ResultsKeeperInfo>();
                        CommonHelper.RunCount = 1;
                    }
                }
                else
                {
                    //Write Log in Debug logger
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, $"{MethodBase.GetCurrentMethod().Name} : If user already created and using the folder, No Gproj in existing folder");
                    CommonHelper.TestResultsBackUpData = null;
                    CommonHelper.resultsKeeper = new List<ResultsKeeperInfo>();
                    CommonHelper.RunCount = 1;
                }
            }
            else
            {
                CommonHelper.TestResultsBackUpData = null;
                CommonHelper.resultsKeeper = new List<ResultsKeeperInfo>();
                CommonHelper.RunCount = 1;
            }
        }

        public void updateParentReportFolder()
        {
            string removedSpecCharStr = StaticHelpers.RemoveSpecialCharacters(CommonHelper.strDUTname);
            if (removedSpecCharStr != "")
            {
                if (removedSpecCharStr.Length > 6)
                {
                    FWAppObj.FWHost.ParentReprtFolder = FWAppObj.FWHost.DirTempreport;
                }
                else
                    FWAppObj.FWHost.ParentReprtFolder = FWAppObj.FWHost.DirTempreport;
            }
            else
                FWAppObj.FWHost.ParentReprtFolder = FWAppObj.FWHost.DirTempreport;
        }

        /// <summary>
        /// Stamps the execution stop time on every call but writes the report only while
        /// IsReportSave is on; exceptions are swallowed without logging.
        /// </summary>
        public void updateTempReport(string folderLocation)
        {
            try
            {
                CommonHelper.executionStopTime = DateTime.Now;
                if (CommonHelper.IsReportSave)
                {
                    UpdateValuestoReport(folderLocation);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the per-run report set into folderlocation and its ReferenceData subfolder, then
        /// turns IsReportSave off, so a second call in the same pass writes nothing;
        /// RunSelectedTestCases restores the flag after the pass. Exceptions are swallowed without
        /// a log entry.
        /// </summary>
        public void UpdateValuestoReport(string folderlocation)
        {
            try
            {
                string indiRunLocation = folderlocation + "\\ReferenceData";
                if (CommonHelper.IsReportSave)
                {

                    if (!Directory.Exists(folderlocation))
                        Directory.CreateDirectory(folderlocation);

                    // A fresh report module per call; all content options are switched on and the
                    // location set before Geneate_Report runs.
                    GRL_Report_Module objGrl_Report = new GRL_Report_Module();

                    objGrl_Report.StrTestEngTxt = "";
                    objGrl_Report.StrTestLabTxt = "";
                    objGrl_Report.m_SelectSaveedImages = true;
                    objGrl_Report.m_SelectPacketList = true;
                    objGrl_Report.m_SelectTestResults = true;
                    objGrl_Report.m_IsPacketSelected = true;
                    objGrl_Report.m_iSelectedPktIndex = 0;
                    objGrl_Report.m_SelectCSV = true;
                    objGrl_Report.m_SelectHTML = true;
                    objGrl_Report.m_SelectXML = true;
                    objGrl_Report.m_SelectCopyWfmFiles = true;
                    objGrl_Report.m_SelectProperty = true;
                    objGrl_Report.m_TableScreen = "";
                    objGrl_Report.m_ReportLocation = folderlocation;

                    objGrl_Report.Geneate_Report();
                    // Two timestamps are used: the colon form for the HTML and JSON reports, and
                    // ddMMyy_HHmmss for file names such as the CSV, the debug log copy and the
                    // packet log copy.
                    string currentDateandTime = StaticHelpers.GetCurrentDateAndTimewithcoln();
                    objGrl_Report.UpdateInputProperties();

                    string strUTCTime = StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");
                    objGrl_Report.GenerateCSV_Report(strUTCTime, folderlocation);

                    objGrl_Report.GenerateParentPDF_Report(strUTCTime, folderlocation);
                    objGrl_Report.GenerateHTML_Report(currentDateandTime, folderlocation);

                    objGrl_Report.GenerateJsonReport(currentDateandTime, folderlocation);
                    objGrl_Report.GenerateIndividualRunBackupProjReport(indiRunLocation);

                    string strSignalFilePath = folderlocation;
                    string strDestSignalPath = FWAppObj.FWHost.DirSignalPath;
                    string strDebugPath = FWAppObj.FWHost.DirDebugFilePath;
                    string strDebugFile = indiRunLocation + "\\DebugLogger_" + strUTCTime + ".log";

                    // The debug log and the packet-data log are copied only when they exist; the
                    // debug copy goes to ReferenceData, the packet copy to the run folder itself.
                    if (File.Exists(strDebugPath))
                    {
                        objGrl_Report.CopyDebugLogger(strDebugPath, strDebugFile);
                    }
                    bool IsLog = false;
                    // The debug-log test start times are cleared after the debug log has been
                    // copied.
                    QiDataResultsModel.CommonHelper.debugLog_TestStartTime.Clear();

                    string packedDataLoc = FWAppObj.FWHost.AppDataFolder + "LogFiles\\packetData.log";
                    string raw_outputLOg = folderlocation + "\\PacketData_" + strUTCTime + ".log";
                    if (File.Exists(packedDataLoc))
                    {
                        objGrl_Report.CopyDebugLogger(packedDataLoc, raw_outputLOg);
                    }
                    CommonHelper.IsReportSave = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the parent report set into ParentReprtFolder, replacing the folderlocation
        /// argument; nothing is written while that folder is an empty string. Unlike
        /// UpdateValuestoReport it neither checks nor changes IsReportSave.
        /// </summary>
        public void UpdateParentValuestoReport(string folderlocation)
        {
            try
            {
                if (FWAppObj.FWHost.ParentReprtFolder != "")
                {
                    folderlocation = FWAppObj.FWHost.ParentReprtFolder;

                    GRL_Report_Module objGrl_Report = new GRL_Report_Module();

                    objGrl_Report.StrTestEngTxt = "";
                    objGrl_Report.StrTestLabTxt = "";
                    objGrl_Report.m_SelectSaveedImages = true;
                    objGrl_Report.m_SelectPacketList = true;
                    objGrl_Report.m_SelectTestResults = true;
                    objGrl_Report.m_IsPacketSelected = true;
                    objGrl_Report.m_iSelectedPktIndex = 0;
                    objGrl_Report.m_SelectCSV = true;
                    objGrl_Report.m_SelectHTML = true;
                    objGrl_Report.m_SelectXML = true;
                    objGrl_Report.m_SelectCopyWfmFiles = true;
                    objGrl_Report.m_SelectProperty = true;
                    objGrl_Report.m_TableScreen = "";
                    objGrl_Report.m_ReportLocation = folderlocation;
                    // For MPP the files in the parent folder are renamed before any parent report
                    // is generated.
                    if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT))
                        CommonHelper.RenameFilesInFolder(folderlocation);
                    string currentDateandTime = StaticHelpers.GetCurrentDateAndTimewithcoln();
                    objGrl_Report.UpdateInputProperties();
                    // The parent PDF stamp stops at minutes, so two parent writes in the same
                    // minute get the same stamp.
                    String strUTCTime = StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmm");
                    objGrl_Report.GenerateParentPDF_Report(strUTCTime, folderlocation, true);

                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.FWTypeIDStr, out string strFWT);
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.MFGIDStr, out string strMFGIDStr);

                    string removedFWTSpecCharStr = StaticHelpers.RemoveSpecialCharacters(strFWT);
                    string removedMfgIDSpecCharStr = StaticHelpers.RemoveSpecialCharacters(strMFGIDStr);
                    objGrl_Report.BackupFinalGprojFile(folderlocation);
                    objGrl_Report.GenerateParentHTML_Report(currentDateandTime, folderlocation);
                    objGrl_Report.GenerateJsonReport(currentDateandTime, folderlocation, true);

                    objGrl_Report.GenerateTestBackUpProjReport(folderlocation);
                    AppController.projectConfiguration.EsdfConfigurationModel.eSDFHelper.ExportESDFToFile(folderlocation);

                    objGrl_Report.GenerateESDFReport(currentDateandTime, folderlocation);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, "UpdateParentValuestoReport -> " + ex.ToString());
            }
        }

        /// <summary>
        /// Keeps one ResultsKeeperInfo per TestCaseEnum for every test in every mode: a match gets
        /// its details and paths refreshed, plus not-run information only when the result is
        /// NOT_RUN, while a test without an entry is added with not-run information filled in.
        /// Tests sharing an enum across modes share one entry.
        /// </summary>
        public void updateResultKeeperTestcaseDetails()
        {
            try
            {
                bool isAddnewEntry_toKeeper = false;
                foreach (QIAppMode key in CommonHelper.AllMoiTestList.Keys)
                {
                    foreach (TestCaseDetails testObj in CommonHelper.AllMoiTestList[key])
                    {
                        // The trace name is the short name when the value is a defined
                        // ComplianceTestEnum, otherwise the enum's ToString, which for an
                        // undefined value is its number.
                        string tracesfileName = Enum.IsDefined(typeof(ComplianceTestEnum), testObj.TestCaseEnum) ?
                            testObj.TestCaseEnum.GetTestCaseShortNameFromEnum() : testObj.TestCaseEnum.ToString();

                        string tmpGrpFolderName = tracesfileName;
                        // Grouped coil tests and multi-condition runs keep traces in their
                        // grouping folder, others in a folder named after the trace. Example:
                        // short name X12 and group folder G1 give <DirTempreport>\G1\X12 plus the
                        // trace extension, while updatedPath appends X12 to DirSignalPath with no
                        // separator added.
                        if (testObj.TestGroup == TestGroup.GroupingCoilLight || MPP_Helper.isMultipleCondition)
                            tmpGrpFolderName = testObj.groupingFolderName;

                        isAddnewEntry_toKeeper = true;
                        for (int resIter = 0; resIter < CommonHelper.resultsKeeper.Count; resIter++)
                        {
                            // The flag is set before the scan and cleared only on a match. With
                            // an empty keeper it stays true, so the test is added below.
                            isAddnewEntry_toKeeper = true;
                            if (CommonHelper.resultsKeeper[resIter].updatedTestCaseDetails.TestCaseEnum == testObj.TestCaseEnum)
                            {
                                CommonHelper.resultsKeeper[resIter].updatedTestCaseDetails = testObj;
                                CommonHelper.resultsKeeper[resIter].updatedPath = FWAppObj.FWHost.DirSignalPath + tracesfileName + ".grltrace";
                                CommonHelper.resultsKeeper[resIter].currentFilePath = FWAppObj.FWHost.DirTempreport + "\\" + tmpGrpFolderName + "\\" + tracesfileName + ".grltrace";
                                CommonHelper.resultsKeeper[resIter].individualTestFolderPath = FWAppObj.FWHost.DirTempreport + "\\" + tmpGrpFolderName;
                                if (testObj.TestResultObject.TestResult == TestResult.NOT_RUN)
                                {
                                    ModuleHelperTPT.UpdateNotRunTestinformationForResultKeeper(CommonHelper.resultsKeeper[resIter].QiTestinfo, testObj);
                                }

                                isAddnewEntry_toKeeper = false;
                                break;
                            }
                        }

                        if (isAddnewEntry_toKeeper)
                        {
                            ResultsKeeperInfo addInfoForKeeper = new ResultsKeeperInfo();
                            addInfoForKeeper.updatedTestCaseDetails = testObj;
                            addInfoForKeeper.updatedPath = FWAppObj.FWHost.DirSignalPath + tracesfileName + ".grltrace";
                            addInfoForKeeper.currentFilePath = FWAppObj.FWHost.DirTempreport + "\\" + tmpGrpFolderName + "\\" + tracesfileName + ".grltrace";
                            addInfoForKeeper.individualTestFolderPath = FWAppObj.FWHost.DirTempreport + "\\" + tmpGrpFolderName;

                            ModuleHelperTPT.UpdateNotRunTestinformationForResultKeeper(addInfoForKeeper.QiTestinfo, testObj);
                            CommonHelper.resultsKeeper.Add(addInfoForKeeper);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, string.Format("updateResultKeeperTestcaseDetails : {0}", ex));
            }
        }

        /// <summary>
        /// For each test, lists the trace files in DirSignalPath and deletes the first whose full
        /// path contains the test's short name, so at most one file per test; tests without a short
        /// name are skipped. The folder is listed again for every test, so files already deleted
        /// are not seen again.
        /// </summary>
        public void DeleteCurrentRunTracesInSignalFiles()
        {
            try
            {
                foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> item in CommonHelper.AllMoiTestList)
                {
                    for (int testSeqCnt = 0; testSeqCnt < item.Value.Count; testSeqCnt++)
                    {
                        string[] filesList = Directory.GetFiles(FWAppObj.FWHost.DirSignalPath, "*.grltrace");
                        string tracesfileName = EnumHelper.GetTestCaseShortNameFromEnum(item.Value[testSeqCnt].TestCaseEnum);

                        for (int i = 0; !string.IsNullOrEmpty(tracesfileName) && i < filesList.Length; i++)
                        {
                            if (filesList[i].Contains(tracesfileName))
                            {
                                File.Delete(filesList[i]);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeleteCurrentRunTracesInSignalFiles ", ex);
            }
        }

        private string Create_Dir()
        {
            string result = "";
            try
            {
                // Forms DirTempreport\<short app-mode name>_Run<RunCount>.
                result = FWAppObj.FWHost.DirTempreport + "\\" + AppController.getShotNameForAppMode(QIHelper.QIAppmodeTPT) + "_Run" +
                                                           CommonHelper.RunCount.ToString();
                if (Directory.Exists(result))
                {
                    Create_Dir();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C3 : pnlResult : Create_Dir() - ", ex);
            }
            return result;
        }

        public string GetAppMode()
        {
            return (QIHelper.QIAppmodeTPT.ToString());
        }

        /// <summary>
        /// Registers the properties this engine and its helpers read, each with its type and two
        /// values. All registrations share one try with an empty catch, so if one throws, the rest
        /// are skipped silently.
        /// </summary>
        private void AssignDefaultPropertyValues(string appRoot)
        {
            try
            {
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CS_IPConfigType, typeof(IPConfigType), IPConfigType.Static, IPConfigType.Static));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CS_TesterStatus, typeof(C3HWConnStatus), C3HWConnStatus.Disconnect, C3HWConnStatus.Disconnect));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CS_FirmwareVersion, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CS_SerialNumber, typeof(string), "", ""));
                // The IP address property starts from the Ethernet link's current target host.
                WelriNo.BrivatraEthernetLink.GetTargetAddress(out string testerHost, out int testerPort);
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CS_C3IpAddress, typeof(string), testerHost, testerHost));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CS_IPAddressHistory, typeof(List<string>), new List<string>(), new List<string>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.MACAddress, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CurrentTestCase, typeof(List<string>), new List<string>(), new List<string>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CurrentTestID, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.HWPPSVersion, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ActiveOSVersion, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.BootOSVersion, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.BootLoaderVersion, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.UIVersion, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.PTMCCode, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DutVersionFile, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.HardwareVersion, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FPGAVersion, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.AutomationSWL, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.C3_ServerLicense, typeof(Dictionary<C3_hardwareLicense, LicenseType>), new Dictionary<C3_hardwareLicense, LicenseType>(), new Dictionary<C3_hardwareLicense, LicenseType>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.SupportedPowerProfile, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.C3_SupportedCTProfile, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CoilCalibrationDate, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.QIAppMode, typeof(QIAppMode), QIAppMode.PD20_AP_PE, QIAppMode.PD20_AP_PE));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ThermoMuxChannelState, typeof(Dictionary<ThermoMuxChannel, int>), new Dictionary<ThermoMuxChannel, int>(), new Dictionary<ThermoMuxChannel, int>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.IntegratedPSUPT, typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.AutomationSWBPP, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.AutomationFWBPP, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.AutomationHWBPP, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.SoftwareTriggerRegulation, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.OverCoilCurrentQFactorSettingswitch, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.OvercoilCurrentSettingChangeEvent, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.OvercoilCurrentTrigSettingChangeEvent, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.OvercoilCurrentQfactorSettingswitch, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.OvercoilCurrentQSettingsChangedEvent, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.OvercoilCurrentQfactorTrigSettingswitch, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CommunicateFodErrorTimeSeperate, typeof(int), 64, 64));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CommunicateFodErrorMaxTS, typeof(int), 244, 244));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CommuncateFodErrorCtxCsumSeperate, typeof(int), 55, 55));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.PTM_PPS_Version, typeof(double), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DisableSignalSpecTransmitterBitov, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableTargetedChargeGoalndError, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.rppCalibVersion, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DisableTargetedChargeGoalndError, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.showPropertyValue, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.OvercoilCurrentQTrigSettingsChangedEvent, typeof(int), 50, 50));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FODResistanceSelectionChange, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FODResistanceTrigSelectionChange, typeof(int), 650, 650));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.RandomResSelectionChangeEvent, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.RandomResTrigSelectionChangeEvent, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Calib_FODResistance_Loadswitch, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Calib_K_FOD_QIFullLoadSwitchChange, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableFirmwarecheck, typeof(int), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableDither, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableDither128kHz, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableDither360kHz, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ForcedPDGFrequencySelectionChange, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ForcedPDGFrequencyTrigSelectionChange, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DisableL1_DitherCal, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DisableL1_NonDitherCal, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DisableCPDitherCal, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DisableCoilPresentshort, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ForcedPDGFrequencyAfterNTP, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableWPT_ModelSub, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DisableCQbit, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.UseCommonCTSB, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CommonCTSB_Value, typeof(int), 4, 4));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CommonCTSB_ValueList, typeof(List<string>), new List<string>(), new List<string>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.SpecificCTSBitClose, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FullLoadResistanceApproch, typeof(bool), false, false));
                // Most entries pass the same value twice; this one, PingFrequencyNFCOffset and
                // RestartTesterAfterCloakConsecDetections pass two different values.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableLivingness, typeof(bool), true, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Calib_RandomResAssertion, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Calib_K_DetectionAssertion, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.TrgRegulationSettingswitch, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.TrgRegulationSettingswitch_FinalPS, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableOCPp, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.AttachReferenceDataforPlot, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.AttachPowerCapturePlot, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.MPP_ServerLicense, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableMCEditMode, typeof(bool), false, false));
                // These two take DecodeHelper.DecodedAppmode as it is at construction, before
                // ExecuteTestCases decodes it from ESDF.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.TC_MOI_Certification, typeof(QIAppMode), DecodeHelper.DecodedAppmode, DecodeHelper.DecodedAppmode));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ReadControllerAppmode, typeof(QIAppMode), DecodeHelper.DecodedAppmode, DecodeHelper.DecodedAppmode));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.PlotTextSizeKey, typeof(int), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.IsPE_DualEPP, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ExpectedTimeForPowerStablization, typeof(int), Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC, Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.PingFrequencyNFCOffset, typeof(byte), 0, 24));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.RestartTester, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.QI_Tester_To_Tester, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FODResistanceApproch, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.SpecificCTSBitOpen, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.AWGFrequencyChange_DitherMode, typeof(int), 20, 20));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Calib_ADCEnableAssertion, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableSignalSpecJunkWakeMode, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.RestartTesterAfterCloakConsecDetections, typeof(int), 0, 300));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Calib_RandomResApproch, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Calib_RPPBitsAssertion, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableDeltaHT_NTP_Softthermal, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.AWGFrequencyChange, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnablePingRetryCounter, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.PrxOffsetConfig, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_LOG, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.BMCSerial, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_Plot_CSV_Log, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ShowDMXControl, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.C3_CalibrationData, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.C3_CalibrationDueData, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_PLOT_DATA_TO_BROWSER, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_SIGNALSTRENGTH_VALUE, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_CustomMode_Retry, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FOD_RPP_Disable, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FOD_RPP_Start, typeof(int), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FOD_RPP_Start_Positive_Negative, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FOD_RPP_Stop, typeof(int), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.FOD_RPP_Stop_Positive_Negative, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_Masked_Packets, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ENABLE_POPUP, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.RP_Offset, typeof(int), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_LoadinPTphase, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Skip_Validation, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_LossTable, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_Maximum_Power, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_Guaranteed_Power, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_AuthenticationMsg_Log, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_UnitTest_Data, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Disable_CalibrationPhase_Timeout, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_AutoCoilDetect, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_256CyclesFopAssertion, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.UseHW_C3_forMPP, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_LOG_READ_COMMAND, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_LOG_WRITE_COMMAND, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_LOG_RAW_LSADC_DATA, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_LOG_READ_COMMAND_QIPACKETS, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.COIL_Subsample, typeof(int), 100, 100));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.RECTIFIED_Subsample, typeof(int), 100, 100));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_LOG_RTDM_DATA_COIL, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_LOG_RTDM_DATA_RECT, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_RTDM_SELFDIAGNOSIS, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_LOG_RTDM_DATA, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DEBUG_LOG_CC_LINE_DATA, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.WRITE_TIME_DELAY, typeof(int), 5, 5));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.READ_TIME_DELAY, typeof(int), 10, 10));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.InvalidTimeStampLogCompleteData, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.WriteDMACSVData, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Enable_Calibration_Assertions, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.EnableEyeDataDebugLog, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DebugFwDebug, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.IsQITMcalibrationDecodeEnabled, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CSVToolMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.MPPTPTFileTest, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.HiddePacketinHTML, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.UploadHistory, typeof(List<string>), new List<string>(), new List<string>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.WriteSpecificPacketData, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.WriteCompleteChannelData, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.IsInformationMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.AppMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ELoadandPPSVersion, typeof(double), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ASK_SignalAnalyzer_EnableTuningMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.IsEnableDebugLogger, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.SaveCSVLogData, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.IsCaptureTrace, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.KeepTheGrlEyeInfoTraceFileAfterTest, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.IsPktoffsetSaved, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.TPTReportOpenStatus, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.APIValidation, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CSV, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.CSVLogFolderPath, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Create_Reference_Data_File, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DevMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ENABLE_LOGGER_FEATURE, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.IsCsvReq, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.RequestCsv, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.SA_CSV_dataReq, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.TMeasured_To_Excel, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.WantCoilCurrentVoltageSS_SS, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ReportQiSpecAssertions, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.LoadModulationUsingFPGATPT, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.load_modlock, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.IsV2, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.Is_LS_MPP, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.TErrOFFVal1, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.en_intopt_phase, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.isCommonChkReq, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.tpt_sent_digital_ping, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ASK_SignalAnalyzer_Dialog_MovingAverage, typeof(int), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.PRxLoadLimitTolInPercentage, typeof(int), 5, 5));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns a calibration gradient into the multiplier text shown in the property table: x =
        /// dxVal / 1000, r = 10·x / (1 − x), r in parallel with 1000, and the result is 1 over that
        /// parallel value divided by itself plus 10, formatted to at most four decimals. Example:
        /// 500 gives "2.01".
        /// </summary>
        public string Updatecalculationdata(double dxVal)
        {
            string strRestultCeilingCurrent = "";
            dxVal = dxVal / 1000;
            double dcapBankRes = -1;
            double dSenseResistance = 10;
            // With input 500: x = 0.5, so 10 × 0.5 / 0.5 = 10. An input of 1000 makes x = 1 and
            // divides by zero; double arithmetic gives infinity here and NaN as the final text
            // instead of throwing.
            double dxVal1 = dSenseResistance * dxVal / (1 - dxVal);
            double CapBank = 1000;
            // 10 in parallel with 1000: 10000 / 1010 ≈ 9.901.
            double dcom1 = dxVal1 * CapBank / (dxVal1 + CapBank);
            // 9.901 / (9.901 + 10) ≈ 0.4975.
            double dcom = dcom1 / (dcom1 + dSenseResistance);
            // 1 / 0.4975 ≈ 2.01; an input of 0 gives a ratio of 0 and an infinite result.
            dcapBankRes = 1 / dcom;
            strRestultCeilingCurrent = dcapBankRes.ToString("#0.####");
            return strRestultCeilingCurrent;
        }
        /// <summary>
        /// Loads a saved capture for offline use: resets packet and chart state, reloads the trace,
        /// reads test details from the first JSON file in SignalFiles\Temp, checks packet timing
        /// against the signal, and returns true on every path, with exceptions logged.
        /// </summary>
        public bool LoadSignalCaptureFile(string strFilepath)
        {
            try
            {
                objtesterComm.QIlastpacket = null;
                CommonHelper.ResetPowerChartData();

                ElteNor.QIHelper.groupTestcaseNamelist.Clear();

                CommonHelper.GRLplot.reloadSavedTrace(strFilepath);

                string ssPath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";

                // The pattern *.json* also matches longer extensions that begin with .json, and
                // only the first file found is read.
                string[] filePaths = Directory.GetFiles(ssPath, "*.json*");
                if (filePaths.Length != 0)
                {
                    if (File.Exists(filePaths[0]))
                    {
                        string objDevTestObj = File.ReadAllText(filePaths[0]);

                        // The file is read as a list first; when that yields nothing it is read
                        // again as a single test. Either way the test enum is recovered from the
                        // display name through the TEST_NAME attribute, and every listed test's
                        // display name goes into the group name list.
                        CommonHelper.TestObj_Waveform_Lst = (List<TestCaseDetails>)JSONSerializer.Deserialize(typeof(List<TestCaseDetails>), objDevTestObj);
                        if (CommonHelper.TestObj_Waveform_Lst == null || CommonHelper.TestObj_Waveform_Lst.Count <= 0)
                        {
                            CommonHelper.TestObj_Waveform = (TestCaseDetails)JSONSerializer.Deserialize(typeof(TestCaseDetails), objDevTestObj);
                            CommonHelper.TestObj_Waveform.m_TestCaseEnum = EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>(CommonHelper.TestObj_Waveform.m_DisplayName, TestCaseAttributes.TEST_NAME);
                        }
                        else
                        {
                            CommonHelper.TestObj_Waveform = CommonHelper.TestObj_Waveform_Lst[0];
                            CommonHelper.TestObj_Waveform.m_TestCaseEnum = EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>(CommonHelper.TestObj_Waveform.m_DisplayName, TestCaseAttributes.TEST_NAME);
                        }


                        if (CommonHelper.TestObj_Waveform_Lst != null)
                        {
                            foreach (var grptestcasename in CommonHelper.TestObj_Waveform_Lst)
                            {
                                QIHelper.groupTestcaseNamelist.Add(grptestcasename.DisplayName);

                            }
                        }

                        // The display name becomes the current test ID for offline decoding.
                        DecodeHelper.DecodedCurrentTestIDForOfflineLoading = CommonHelper.TestObj_Waveform.DisplayName;
                    }
                }

                else
                    CommonHelper.TestObj_Waveform = null;
                // When the decoder-update flag is set the trace is loaded a second time and the
                // flag cleared, so the extra load happens once.
                if (QIHelper.update_MPPDecoderto_V2)
                {
                    CommonHelper.GRLplot.reloadSavedTrace(strFilepath);

                    QIHelper.update_MPPDecoderto_V2 = false;
                }

                bool updateGraph = false;

                ValidatePktSignalInterval();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, MethodBase.GetCurrentMethod().Name + ex);
            }
            return true;
        }


        /// <summary>
        /// Compares the packet time span with the coil-voltage and rectifier-voltage channel spans
        /// and only logs warnings. The span is the first packet's start to the last packet's stop,
        /// so AllQImsgs must be in time order; a missing QI_TestEnd assertion adds "Test stop is
        /// missing" to the warnings.
        /// </summary>
        public void ValidatePktSignalInterval()
        {
            try
            {
                if (objtesterComm.m_StrmSrv.AllQImsgs?.Count > 0)
                {
                    long pktStartTime = objtesterComm.m_StrmSrv.AllQImsgs.First().dStartTick;
                    long pktStopTime = objtesterComm.m_StrmSrv.AllQImsgs.Last().dStopTick;

                    string errLog = objtesterComm.m_StrmSrv.FWAserMsgList.Find(x =>
                                        x.testStatus == TestStatus.QI_TestEnd) == null ? "Test stop is missing" : "";

                    long coilVoltStartTime = CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle
                                                                     .GetChannelStartStopTime(true,
                                                                     (int)MeasurementChannels.CoilVoltageCh);

                    long coilVoltStopTime = CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle
                                                                    .GetChannelStartStopTime(false,
                                                                        (int)MeasurementChannels.CoilVoltageCh);

                    long rectvStartTime = CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle
                                                                     .GetChannelStartStopTime(true,
                                                                              (int)MeasurementChannels.RectifierVoltageCh);
                    long rectvStopTime = CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle
                                                                    .GetChannelStartStopTime(false,
                                                                          (int)MeasurementChannels.RectifierVoltageCh);


                    // The first argument only labels the log line; the compared times come from
                    // the channels read above.
                    ValidateTimes(MeasurementChannels.IrmsChannel, pktStartTime, pktStopTime, coilVoltStartTime,
                        coilVoltStopTime, errLog);
                    ValidateTimes(MeasurementChannels.VrmsWPT, pktStartTime, pktStopTime, rectvStartTime,
                        rectvStopTime, errLog);

                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, "No packets are available");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }


        /// <summary>
        /// Validates a loaded capture offline and writes its report. In CLI mode with more than one
        /// saved test the grouped path validates all of them; otherwise the single saved test, or
        /// details built from testCaseEnum when there are none or several, is validated and
        /// reported.
        /// </summary>
        public TestCaseDetails OfflineTestcaseValidationEngine(ComplianceTestEnum testCaseEnum, bool IsMppGrup, out bool ExecutionStatus, string PresentTestCaseReportPath = "")
        {
            ExecutionStatus = false;
            TestCaseDetails test = new TestCaseDetails();
            try
            {
                // Result tables are rebuilt first, as for a live run, so the offline report has
                // property rows.
                BringUP_For_Selected_TestCases();

                //test grp assignment

                TestGroup testgrp = AssignTestGrpOffline(testCaseEnum, IsMppGrup);

                if (FWAppObj.FWHost.AppMode == AppModule.CLI &&
                    CommonHelper.TestObj_Waveform_Lst != null &&
                    CommonHelper.TestObj_Waveform_Lst.Count > 1)
                {
                    ValidateGroupingTestCase(PresentTestCaseReportPath);
                }
                else
                {
                    TestCaseDetails TestData = null;
                    TCExecutionAbstract objtest;
                    if (CommonHelper.TestObj_Waveform_Lst?.Count == 1)
                    {
                        TestData = CommonHelper.TestObj_Waveform_Lst[0];
                    }
                    else
                    {
                        string testDisplayName = ModuleHelperTPT.GetTestCaseDisplayName(testCaseEnum);
                        TestData = new TestCaseDetails(testCaseEnum, testDisplayName, testgrp, ModuleHelperTPT.GettestID(testCaseEnum.ToString()), false, QIAppMode.NONE);
                    }
                    test = OfflineAssignAndValidateGrpCase(TestData, out objtest);
                    GenerateOfflineReport(objtest, TestData.TestCaseEnum, PresentTestCaseReportPath);

                }
            }
            catch (Exception exobj)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, MethodBase.GetCurrentMethod().Name + exobj);
            }
            return test;
        }


        /// <summary>
        /// Saves the current trace through the plot and returns true on every call.
        /// </summary>
        public bool SaveCaptureFile(string strDir, string strflename, string strCopyfiles)
        {
            CommonHelper.GRLplot.SaveTrace(strDir, strflename, strCopyfiles);
            return true;
        }

        public double GetSignalStopTime()
        {
            // Read from the data store with -1 as the channel argument, as is the start time
            // below.
            return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetSignalEndTime(-1);
        }

        public double GetSignalStartTime()
        {
            return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetSignalStartTime(-1);
        }

        /// <summary>
        /// Fills each packet's gap to its neighbours. Firmware assertion packets are left out
        /// except NAKReceived and Shutdown, so gaps skip the other assertion entries.
        /// </summary>
        public void UpdatePktTimeDif(List<QIPktData> pktlist)
        {
            try
            {
                List<QIPktData> actualpkt = new List<QIPktData>();


                for (int pktcount = 0; pktcount < pktlist.Count; pktcount++)
                {
                    if (!pktlist[pktcount].IsFWassertionMsg ||
                        (pktlist[pktcount].PktType == MsgType.NAKReceived.ToString()) ||
                        (pktlist[pktcount].PktType == "Shutdown"))
                        actualpkt.Add(pktlist[pktcount]);
                }

                // Middle packets get both gaps. The first gets only a next gap when there are at
                // least two, and the last only a previous gap when there are at least three.
                // Example: two packets give the first a next gap and the second none; three give
                // all three their gaps.
                for (int i = 1; i < actualpkt.Count - 1; i++)
                {
                    UpdateTimeDif(actualpkt[i], actualpkt[i - 1], actualpkt[i + 1]);
                    objtesterComm.QIlastpacket = actualpkt[i + 1];
                }
                if (actualpkt.Count > 0)
                {
                    {
                        if (actualpkt.Count > 1)
                            UpdateTimeDif(actualpkt[0], null, actualpkt[1]);
                        if (actualpkt.Count > 2)
                        {
                            UpdateTimeDif(actualpkt.Last(), actualpkt[actualpkt.Count - 2]);
                        }

                        // QIlastpacket ends as the last kept packet; with none kept it is left
                        // unchanged.
                        objtesterComm.QIlastpacket = actualpkt.Last();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, "QIEngine -> UpdatePktTimeDif()" + ex);
            }
        }

        /// <summary>
        /// Gaps are in tick units: next gap = next start − current stop, previous gap = current
        /// start − previous stop, negative when packets overlap. Example: current 100–150 and next
        /// starting at 170 give 20, stored with the next packet's RowIndex.
        /// </summary>
        private void UpdateTimeDif(QIPktData qICurrentPkt, QIPktData PrevPkt = null, QIPktData NextPkt = null)
        {
            if (NextPkt != null)
            {
                qICurrentPkt.NextQImsgDif.index = NextPkt.RowIndex;
                qICurrentPkt.NextQImsgDif.TimeDifference = NextPkt.StartTick - qICurrentPkt.StopTick;
            }
            if (PrevPkt != null)
            {
                qICurrentPkt.PrevQImsgDif.index = PrevPkt.RowIndex;
                qICurrentPkt.PrevQImsgDif.TimeDifference = qICurrentPkt.StartTick - PrevPkt.StopTick;
            }
        }

        /// <summary>
        /// Replays stored unit-test folders through the matching test classes and writes one HTML
        /// summary. The layout is
        /// &lt;AppData&gt;Report\UnitTestFiles\AutomationUnitTesting\&lt;set&gt;\&lt;case&gt;,
        /// where the text of a case folder name before the first '-' names the test group. Any
        /// exception shows a message and ends the whole run without a report.
        /// </summary>
        public void RunUnitTestCases()
        {
            string basePath = FWAppObj.FWHost.AppDataFolder + "Report\\UnitTestFiles\\AutomationUnitTesting";
            try
            {
                TestCaseDetails PrevTestDetail = null;
                List<TestCaseDetails> presentTestCases = new List<TestCaseDetails>();
                List<TestCaseDetails> presenttestDetails = new List<TestCaseDetails>();
                List<UnitTestcaseResult> modifiedData = new List<UnitTestcaseResult>();
                if (Directory.Exists(basePath))
                {
                    string[] dirs = Directory.GetDirectories(basePath);

                    for (int pars = 0; pars < dirs.Length; pars++)
                    {
                        string[] Fulldir = Directory.GetDirectories(dirs[pars]);
                        for (int dirnum = 0; dirnum < Fulldir.Length; dirnum++)
                        {
                            string dirname = Path.GetFileName(Fulldir[dirnum]);
                            var testGroups = dirname.Split('-');

                            // The group description maps to a ComplianceTestEnum and then to a
                            // class name, which is looked up by simple name among the types of the
                            // executing assembly; folders with no such type are skipped.
                            ComplianceTestEnum TestGroupsEnum = EnumHelper.GetEnumFromMPPTestGroupDescription<ComplianceTestEnum>(testGroups[0]);
                            string mppGrp = EnumHelper.GetTestGroupEnum(TestGroupsEnum);

                            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                            var type = assembly.GetTypes().FirstOrDefault(t => t.Name == mppGrp);

                            if (type != default(Type))
                            {
                                // Each case starts from a reset data manager; every input file
                                // below is optional and read whole.
                                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                                List<QIMsg> UnitQImsgs = new List<QIMsg>();
                                List<AssersionMsg> UnitFWAserMsgList = new List<AssersionMsg>();
                                var files = Directory.GetFiles(Fulldir[dirnum]);
                                if (files.Contains(Fulldir[dirnum] + "\\" + "_Assertionmsgs.json"))
                                {
                                    using (StreamReader JsonBinaryDataPath = new StreamReader(Fulldir[dirnum] + "\\" + "_Assertionmsgs.json"))
                                    {
                                        string datatext = JsonBinaryDataPath.ReadToEnd();
                                        UnitFWAserMsgList = JsonConvert.DeserializeObject<List<AssersionMsg>>(datatext);
                                    }
                                }
                                if (files.Contains(Fulldir[dirnum] + "\\" + "_QImsgs.json"))
                                {
                                    using (StreamReader JsonBinaryDataPath = new StreamReader(Fulldir[dirnum] + "\\" + "_QImsgs.json"))
                                    {
                                        string datatext = JsonBinaryDataPath.ReadToEnd();
                                        UnitQImsgs = JsonConvert.DeserializeObject<List<QIMsg>>(datatext);
                                    }
                                }
                                // Chunk files replace the coil, rectifier or temperature store
                                // contents; for coil and rectifier the last ADC timestamp is taken
                                // from the final chunk, so an empty chunk list makes Last() throw
                                // and ends the whole run.
                                if (files.Contains(Fulldir[dirnum] + "\\" + "RTDCoilChunk.json"))
                                {
                                    using (StreamReader JsonBinaryDataPath = new StreamReader(Fulldir[dirnum] + "\\" + "RTDCoilChunk.json"))
                                    {
                                        string datatext = JsonBinaryDataPath.ReadToEnd();
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Clear();
                                        List<DecodedDataChunk> temlst = new List<DecodedDataChunk>();
                                        temlst.AddRange(JsonConvert.DeserializeObject<List<DecodedDataChunk>>(datatext));
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.AddRange(FWAppObj.FWHost.RTDataManager.GetRTDataChunkFromDecodedObj(temlst));
                                        FWAppObj.FWHost.RTDataManager.m_LastADCTimeStamp_coil = FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Last().TimeStamp;
                                    }
                                }
                                if (files.Contains(Fulldir[dirnum] + "\\" + "RTDRectChunk.json"))
                                {
                                    using (StreamReader JsonBinaryDataPath = new StreamReader(Fulldir[dirnum] + "\\" + "RTDRectChunk.json"))
                                    {
                                        string datatext = JsonBinaryDataPath.ReadToEnd();
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Clear();
                                        List<DecodedDataChunk> temlst = new List<DecodedDataChunk>();
                                        temlst.AddRange(JsonConvert.DeserializeObject<List<DecodedDataChunk>>(datatext));
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.AddRange(FWAppObj.FWHost.RTDataManager.GetRTDataChunkFromDecodedObj(temlst));
                                        FWAppObj.FWHost.RTDataManager.m_LastADCTimeStamp_rect = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp;
                                    }
                                }
                                if (files.Contains(Fulldir[dirnum] + "\\" + "RTDTempChunk.json"))
                                {
                                    using (StreamReader JsonBinaryDataPath = new StreamReader(Fulldir[dirnum] + "\\" + "RTDTempChunk.json"))
                                    {
                                        string datatext = JsonBinaryDataPath.ReadToEnd();
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Clear();
                                        List<DecodedDataChunk> temlst = new List<DecodedDataChunk>();
                                        temlst.AddRange(JsonConvert.DeserializeObject<List<DecodedDataChunk>>(datatext));
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.AddRange(FWAppObj.FWHost.RTDataManager.GetRTDataChunkFromDecodedObj(temlst));
                                    }
                                }
                                // Without a modifications file the case is recorded as an
                                // unmodified pass.
                                if (files.Contains(Fulldir[dirnum] + "\\" + "Modifications.json"))
                                {
                                    using (StreamReader JsonBinaryDataPath = new StreamReader(Fulldir[dirnum] + "\\" + "Modifications.json"))
                                    {
                                        string datatext = JsonBinaryDataPath.ReadToEnd();

                                        modifiedData.Add(JsonConvert.DeserializeObject<UnitTestcaseResult>(datatext));
                                    }
                                }
                                else
                                {

                                    modifiedData.Add(new UnitTestcaseResult { Result = TestResult.PASS, StrModifiedData = "Pass case, NO Modifications" });
                                }

                                // The decoder is fed only when both message lists are non-empty;
                                // otherwise its lists are reset.
                                if (UnitQImsgs?.Count > 0 && UnitFWAserMsgList?.Count > 0)
                                    this.objtesterComm.m_StrmSrv.m_objStreamerData.objProtocolDecode.UpdateDecodeEngine(UnitQImsgs, UnitFWAserMsgList);
                                else
                                    this.objtesterComm.m_StrmSrv.m_objStreamerData.objProtocolDecode.ResetMsgList();
                                CommonHelper.IsSkip_testCase = false;

                                // The class must implement iTestCase and have a parameterless
                                // constructor. It gets one validation helper over the decoder's
                                // updated messages and a BasicContinuedFunctionality test named
                                // after the enum, and ValidateTest runs only when the parameter
                                // update succeeds.
                                iTestCase finalObjTest = (iTestCase)Activator.CreateInstance(type);
                                finalObjTest.ObjComm = objtesterComm;

                                List<QIvalidationhelper> QIvalidationhelpers = new List<QIvalidationhelper>();
                                QIvalidationhelpers.Add(new QIvalidationhelper(objtesterComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotGrouping));
                                finalObjTest.qIvalidationhelpers = QIvalidationhelpers;
                                finalObjTest.testCase = new TestCaseDetails(TestGroupsEnum, $"{TestGroupsEnum}", TestGroup.BasicContinuedFunctionality, "", false, QIAppMode.NONE);
                                var qIvalidationhelper = finalObjTest.qIvalidationhelpers[0];
                                bool isUpdateHelperval = false;
                                if (finalObjTest.qIvalidationhelpers?.Count > 0)
                                isUpdateHelperval = finalObjTest.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(finalObjTest.testCase, finalObjTest.qIvalidationhelpers[0], 0);

                                if (isUpdateHelperval)
                                {
                                    finalObjTest.ObjComm.obj_MPPhelper.ValidateCommonCheck(finalObjTest.testCase, finalObjTest);
                                    finalObjTest.ValidateTest();
                                }
                                // The test from the first case folder of a set is paired with
                                // every case of that set, and all case details are collected for
                                // the summary report.
                                if (dirnum == 0)
                                    PrevTestDetail = finalObjTest.testCase;
                                presentTestCases.Add(PrevTestDetail);
                                presenttestDetails.Add(finalObjTest.testCase);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, "Validation for " + finalObjTest.testCase.DisplayName + " - " + (dirnum).ToString() + " Completed");
                            }
                        }
                    }
                }
                GRL_Report_Module objGrl_Report = new GRL_Report_Module();
                objGrl_Report.GenerateHTMLReportforUnitCase(basePath, false, presenttestDetails, presentTestCases, modifiedData);

            }
            catch (Exception)
            {
                FWAppObj.FWHost.ShowMessage("Error while running unit Test cases, check File names properly");
            }
        }

        /// <summary>
        /// Validates the first saved test as the main case and each later one as a sub-case, then
        /// writes one report through the main case's test object with the sub-cases attached; the
        /// group break description is cleared before the report.
        /// </summary>
        private void ValidateGroupingTestCase(string PresentTestCaseReportPath = "")
        {
            try
            {
                TestCaseDetails WaveformMaintestObj = CommonHelper.TestObj_Waveform_Lst[0];
                TestCaseDetails waveform_TestObj;
                TCExecutionAbstract test_obj;
                waveform_TestObj = OfflineAssignAndValidateGrpCase(WaveformMaintestObj, out test_obj);

                CommonHelper.TestObj_Waveform = waveform_TestObj;
                CommonHelper.TestObj_Waveform.TestResultObject.TestDesc = waveform_TestObj.TestResultObject.TestDesc;
                CommonHelper.TestObj_Waveform.TestResultObject.TestResult = waveform_TestObj.TestResultObject.TestResult;
                CommonHelper.TestObj_Waveform.TestResultObject.TestList = waveform_TestObj.TestResultObject.TestList;


                List<TestCaseDetails> subTestCases = new List<TestCaseDetails>();
                for (int cnt = 1; cnt < CommonHelper.TestObj_Waveform_Lst.Count; cnt++)
                {
                    TestCaseDetails maintestObj = CommonHelper.TestObj_Waveform_Lst[cnt];
                    TestCaseDetails waveformTestObj;
                    TCExecutionAbstract tstobj;
                    waveformTestObj = OfflineAssignAndValidateGrpCase(maintestObj, out tstobj);
                    subTestCases.Add(waveformTestObj);

                }
                MPP_Helper.GrpExecBreakDesc = "";
                GenerateOfflineReport(test_obj, waveform_TestObj.m_TestCaseEnum, PresentTestCaseReportPath, subTestCases);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Works on a new TestCaseDetails built from the given one, whose results are then reset.
        /// The sub-condition index is kept only for GroupingCoilLight tests, otherwise -1; the
        /// class comes from the enum's test group name, or the enum name when that is empty. With
        /// no class found the details are returned unvalidated and the out object is null.
        /// </summary>
        private TestCaseDetails OfflineAssignAndValidateGrpCase(TestCaseDetails mainTest, out TCExecutionAbstract mainTC_abstractObj)
        {
            TestCaseDetails TestObj_Waveform = new TestCaseDetails(mainTest);

            int iCond =MPP_Helper.GetSubCondForTestEnum(TestObj_Waveform.TestCaseEnum);
            if (TestObj_Waveform.TestGroup != TestGroup.GroupingCoilLight)
                iCond = -1;
            //Find out what this test group is so it can create the corresponding test case.
            //Create an instance of that class
            string gTestGroupEnum = TestObj_Waveform.TestCaseEnum.GetTestGroupEnum();
            gTestGroupEnum = (string.IsNullOrEmpty(gTestGroupEnum) == true) ? TestObj_Waveform.TestCaseEnum.ToString() : gTestGroupEnum;
            TestObj_Waveform.TestResultObject.ResetTestResults();
            mainTC_abstractObj = GetTC_abstractObj(TestObj_Waveform, gTestGroupEnum);
            if (mainTC_abstractObj != null)
            {
                mainTC_abstractObj.testCase = TestObj_Waveform;
                ValidateTestCaseOffline(TestObj_Waveform, mainTC_abstractObj, iCond, TestObj_Waveform.TestResultObject.TestCoilType);
            }

            return TestObj_Waveform;
        }

        /// <summary>
        /// Resolves the test class for the certification in force and instantiates it after
        /// resetting that engine's defaults; returns null when no class matches or when neither MPP
        /// nor BPP/EPP applies.
        /// </summary>
        private static TCExecutionAbstract GetTC_abstractObj(TestCaseDetails testObj, string testName)
        {
            TCExecutionAbstract objtest = null;
            if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT))
            {
                var objMPP_TestExecutionEngine = new MPP_TestExecutionEngine();
                Type type = objMPP_TestExecutionEngine.GetExpectedCompleteClassNamewithnamespace(testObj, testName);
                if (type != null)
                {
                    objMPP_TestExecutionEngine.ResetToDefaultsBeforeTC_Starts();
                    objtest = (TCExecutionAbstract)Activator.CreateInstance(type);
                }
            }
            else if (StaticHelpers.VerifyBPPEPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT))
            {
                var objMPP_TestExecutionEngine = new QI_TestExecutionEngine();
                Type type = objMPP_TestExecutionEngine.GetExpectedCompleteClassNamewithnamespace(testObj, testName);
                if (type != null)
                {
                    objMPP_TestExecutionEngine.ResetToDefaultsBeforeTC_Starts();
                    objtest = (TCExecutionAbstract)Activator.CreateInstance(type);
                }
            }
            return objtest;
        }

        /// <summary>
        /// Gives the test object two helpers, each over its own deep copy of all stream messages,
        /// updates test parameters from the first with testCnd, and validates only when that update
        /// succeeds and TestHaltCheck allows it. Returns true on every path.
        /// </summary>
        private bool ValidateTestCaseOffline(TestCaseDetails testObj, TCExecutionAbstract objtest, int testCnd = -1, CoilType coilType = CoilType.wptMagnetIca)
        {
            objtest.testCase = testObj;

            List<iMsg> qImsgList = MPP_Helper.DeepCopyMessages(objtesterComm.m_StrmSrv.AllQImsgs);
            List<iMsg> calQImsgList = MPP_Helper.DeepCopyMessages(objtesterComm.m_StrmSrv.AllQImsgs);

            QIvalidationhelper QIhelper1 = new QIvalidationhelper(qImsgList, ComplianceSubtestEnum.NotGrouping, coilType);
            objtest.qIvalidationhelpers.Add(QIhelper1);

            QIvalidationhelper QIhelper2 = new QIvalidationhelper(calQImsgList, ComplianceSubtestEnum.NotGrouping, coilType);
            objtest.qIvalidationhelpers.Add(QIhelper2);

            bool isUpdateHelperval = false;
            if (objtest.qIvalidationhelpers?.Count > 0)
               isUpdateHelperval = objtest.ObjComm.obj_MPPhelper.UpdateTestCaseValParams(testObj, objtest.qIvalidationhelpers[0], testCnd);

            if (isUpdateHelperval)
            {
                if (MPP_TestExecutionEngine.TestHaltCheck(testObj, objtest))
                {
                    if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT))
                    {
                        objtest.PreValidationCheck();// can be used as common preValidateFunction for all package specific testCase

                        CoilType testCoilType = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testObj.m_TestCaseEnum, TestCaseAttributes.StresscheckType);
                        // Short-coil and resonance-locking combinations of the two
                        // post-certification modes use the _2_2 helper for the common checks; the
                        // other MPP tests use the default helper.
                        if (StaticHelpers.VerifyMPPCertification(DutProfile.NONE, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.MPP_Post_Cert_Short_PA, testCoilType, CoilType.ShortNonRecharging) ||
                            StaticHelpers.VerifyMPPCertification(DutProfile.NONE, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.MPP_Post_Cert_Test_RCV, testCoilType, CoilType.ShortNonRecharging) ||
                            StaticHelpers.VerifyMPPCertification(DutProfile.NONE, QIHelper.QIAppmodeTPT, DutProfile.NONE, QIAppMode.MPP_Post_Cert_Test_RCV, testCoilType, CoilType.ResonanceLockingLoss))
                        {
                            objtest.ObjComm.obj_MPPhelper_2_2.ValidateCommonCheck(testObj, objtest);
                        }
                        else
                            objtest.ObjComm.obj_MPPhelper.ValidateCommonCheck(testObj, objtest);
                        objtest.ValidateTest();
                    }
                    else
                    {
                        // Outside MPP the helpers are refreshed through ModuleHelperTPT and the
                        // test validated without the common check.
                        ModuleHelperTPT.UpdateQiValidationHelper(objtest.qIvalidationhelpers);
                        objtest.ValidateTest();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes an offline test report: a new folder &lt;DirOfflinereport&gt;\&lt;short
        /// name&gt;_&lt;ddMMyy_HHmmss&gt; unless a path is given, the HTML report, files moved in
        /// from DirSignalPath, packet and error CSVs, the JSON report and the transmitter CSV from
        /// the first validation helper. An error is logged and ends the remaining steps.
        /// </summary>
        private void GenerateOfflineReport(TCExecutionAbstract objtest, ComplianceTestEnum testCaseEnum, string PresentTestCaseReportPath = "", List<TestCaseDetails> details = null)
        {
            try
            {
                GRL_Report_Module objGrl_Report = new GRL_Report_Module();
                string reportDateAndTime = StaticHelpers.GetCurrentDateAndTimewithcoln();
                string shortenName = testCaseEnum.GetTestCaseShortNameFromEnum();
                string fileDateAndTime = StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");

                string testCaseReportDir = "";
                if (PresentTestCaseReportPath == string.Empty)
                {
                    testCaseReportDir = FWAppObj.FWHost.DirOfflinereport + "\\" + (shortenName + "_" + fileDateAndTime);
                    if (!Directory.Exists(testCaseReportDir))
                        Directory.CreateDirectory(testCaseReportDir);
                }
                else
                {
                    testCaseReportDir = PresentTestCaseReportPath;
                }

                objGrl_Report.GenerateTestHTML_Report(reportDateAndTime, testCaseReportDir, objtest.testCase, objtesterComm.m_StrmSrv.AllQImsgs, objtesterComm.m_StrmSrv.qIPhaseDetectlist, true, details);

                DirectoryInfo dir = new DirectoryInfo(FWAppObj.FWHost.DirSignalPath);
                FileInfo[] tc_Files = dir.GetFiles();
                foreach (FileInfo f in tc_Files)
                {
                    // A file is moved when its name contains the test ID, an eye or filtered-data
                    // marker, or, outside MPP, .csv; && binds tighter than ||, so the MPP test
                    // limits only the .csv clause. MoveTo throws if the target already exists,
                    // which stops the report there.
                    if (f.Name.Contains(objtest.testCase.TestId) ||
                        f.Name.Contains("_EYE.jpg") ||
                        f.Name.Contains("_EYE.csv") ||
                        f.Name.Contains("_EYE.bin") ||
                        f.Name.Contains("FilteredData") ||
                        f.Name.Contains(".GrlEyeInfo") ||
                        !StaticHelpers.VerifyMPPCertification(DutProfile.NONE, FWAppObj.FWHost.appModeState) && f.Name.Contains(".csv"))
                    {
                        string destFileName = Path.Combine(testCaseReportDir, f.Name);
                        f.MoveTo(destFileName);
                    }
                }

                // generate csv and json data
                objGrl_Report.GeneratePacketInfoCSV(testCaseReportDir, objtesterComm.m_StrmSrv.AllQImsgs, objtest.testCase);
                objGrl_Report.GenerateErrorStatusCsv(testCaseReportDir, objtesterComm.m_StrmSrv.AllQImsgs, shortenName);
                objGrl_Report.GenerateJsonReportIndividaul(testCaseReportDir, objtest.testCase, details);

                ModuleHelperTPT.WriteTransmitterDataToCsv(objtest.qIvalidationhelpers[0], objtest.testCase.TestCaseEnum, testCaseReportDir);
            }
            catch (Exception exobj)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}- {exobj}");
            }
        }

        /// <summary>
        /// Non-grouped requests give Nongrouping. Grouped ones give GroupingMoi for the RX
        /// profiles, a TX group chosen by app mode for source and TX profiles, and Nongrouping for
        /// any other profile or app mode.
        /// </summary>
        private static TestGroup AssignTestGrpOffline(ComplianceTestEnum testCaseEnum, bool IsMppGrup)
        {
            string tESTstring = testCaseEnum.ToString();
            TestGroup testgrp = TestGroup.Nongrouping;
            if (IsMppGrup)
            {
                tESTstring = testCaseEnum.GetTestGroupEnum();
                tESTstring = (string.IsNullOrEmpty(tESTstring) == true) ? string.Format("{0}", testCaseEnum) : tESTstring;

                switch (QIHelper._dutProfileTPT)
                {
                    case DutProfile.RXLP:
                    case DutProfile.RXHP:
                    case DutProfile.RXHP_DelU:
                    case DutProfile.RXHP_DelGT:
                    case DutProfile.RXHP_DelQF:
                        testgrp = TestGroup.GroupingMoi;
                        break;
                    case DutProfile.SourceType:
                    case DutProfile.TX:
                        if (QIHelper.QIAppmodeTPT == QIAppMode.PD20_facedtoface)
                            testgrp = TestGroup.TX_faceToface;
                        else if (QIHelper.QIAppmodeTPT == QIAppMode.PD20_colinear)
                            testgrp = TestGroup.TX_colinear;
                        else if (QIHelper.QIAppmodeTPT == QIAppMode.PD20_colinear_uncoupled)
                            testgrp = TestGroup.TX_colinear_uncoupled;
                        else if (QIHelper.QIAppmodeTPT == QIAppMode.PD20_overlapping)
                            testgrp = TestGroup.TX_overlapping_coils;
                        else if (QIHelper.QIAppmodeTPT == QIAppMode.PD20_power_reduction)
                            testgrp = TestGroup.TX_power_reduction;
                        break;
                }
            }
            return testgrp;
        }
        /// <summary>
        /// Same three-column layout with width 19, under its own key; it does not clear
        /// ResultsKeeper, so it must follow CreatePropertyTable.
        /// </summary>
        private void CreateTesterConfigPropertyTable()
        {
            double width = 0.65 * 1000;
            FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(m_TesterConfigProperty_ListTable, "Tester Configuration table", FWAppObj.FWHost));

            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_TesterConfigProperty_ListTable,
                new ResultsColumnMetaData("Index", "Index", true, false, ResultsTableField.Index, (int)(0.03 * width)));
            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_TesterConfigProperty_ListTable,
                new ResultsColumnMetaData("Parameter", "Parameter", true, false, ResultsTableField.STRING, (int)(0.03 * width)));
            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_TesterConfigProperty_ListTable,
                new ResultsColumnMetaData("Parameter Value", "Parameter Value", true, false, ResultsTableField.STRING, (int)(0.03 * width)));
        }

        /// <summary>
        /// MPP rows: battery charge, maximum power and the two K estimates labelled with their coil
        /// position descriptions; other certifications show reference resonance, reference quality
        /// and maximum power. An exception is logged and stops the remaining rows.
        /// </summary>
        public void UpdateTesterConfigTable()
        {
            try
            {
                TesterConfigTable = FWAppObj.FWHost.ResultsKeeper.GetTable(m_TesterConfigProperty_ListTable);

                if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT))
                {
                    UpdateTesterConfigElement("Battery Charge (%)", AppController.projectConfiguration.TesterConfigurationModel.batteryCharge);
                    UpdateTesterConfigElement("Maximum Power",
                                                QIHelper.maxPower_MPTPT);
                    UpdateTesterConfigElement($"K-Est_P1 {CoilPositionField.CoilPosition_P1.GetEnumDescription(true)}",
                                                AppController.projectConfiguration.TesterConfigurationModel.kiActual_P1);
                    UpdateTesterConfigElement($"K-Est_P2 {CoilPositionField.CoilPosition_P2.GetEnumDescription(true)}",
                                                AppController.projectConfiguration.TesterConfigurationModel.kiActual_P2);
                }
                else
                {
                    UpdateTesterConfigElement("ft'(ref)", AppController.projectConfiguration.TesterConfigurationModel.referenceResonance);
                    UpdateTesterConfigElement("Qt'(ref)", AppController.projectConfiguration.TesterConfigurationModel.referenceQuality);
                    UpdateTesterConfigElement("Maximum Power", QIHelper.maxPower_MPTPT);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C3_Engine : UpdatePropertyTable() : ", ex);
            }
        }

        /// <summary>
        /// value is dynamic, so each test is resolved at run time; a numeric zero such as 0 or 0.0
        /// shows as an empty cell, while non-zero doubles and ints are added unchanged.
        /// </summary>
        private void UpdateTesterConfigElement(string parameter, dynamic value)
        {
            try
            {
                ArrayList tempAL = new ArrayList();
                tempAL.Add(parameter);

                if (value == 0)
                {
                    tempAL.Add("");
                }
                else if (value is bool)
                {
                    string microCntlrFirmWrStatus = value ? "Yes" : "No";
                    tempAL.Add(microCntlrFirmWrStatus);
                }
                else if ((value is double || value is string || value is int))
                {
                    tempAL.Add(value);
                }
                else
                {
                    tempAL.Add("Invalid Input Type");
                }
                TesterConfigTable.AddRowData(tempAL);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C3_Engine : UpdateTesterConfigElement : ", ex);
            }
        }

        /// <summary>
        /// Half the count by integer division: 7 gives 3, and 1 gives 0.
        /// </summary>
        private int CalculateLoopCount(int packetCount)
        {
            return packetCount / 2;
        }

        /// <summary>
        /// Warns when the packets start before or end after the signal; otherwise warns only when
        /// extra error text is given. Example: packets 100–900 against a signal 150–1000 warn,
        /// since 100 &lt; 150.
        /// </summary>
        internal static void ValidateTimes(MeasurementChannels channelName, long pktStartTime,
            long pktStopTime, long signalStartTime, long signalStopTime, string ErrorLog)
        {
            if (pktStartTime < signalStartTime || pktStopTime > signalStopTime)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, $"WARNING: {channelName} Mismatch \n" +
                    $"Packet Start Time: {pktStartTime}, Packet Stop Time: {pktStopTime}, " +
                    $"Signal Start Time: {signalStartTime}, Signal Stop Time: {signalStopTime}, {ErrorLog}");
            }
            else if (!string.IsNullOrEmpty(ErrorLog))
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MPPDebugging, "WARNING: " + ErrorLog);
            }
        }


        #endregion

    }
}
