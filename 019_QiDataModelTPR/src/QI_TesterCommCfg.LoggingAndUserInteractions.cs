/*
 * Runs the life cycle of one compliance test in the tester configuration, and drives the operator
 * prompts and step status shown while it runs. DebugLogging is called twice per test. The start
 * call resets m_testID, QiTestInfo and the protocol-capture index. The end call fills QiTestInfo,
 * records the test in CommonHelper.resultsKeeper, repacks the signal trace with the test's JSON,
 * and updates the report. Pol_UserInteractions and the popup wrappers run the coil or fixture
 * action for the current AppMode and then poll the firmware assertion list. validateStatusMsgs
 * checks the first pending step against received messages and removes it once matched.
 * GettestCaseSupprotStatus decides whether a power profile may run for the selected DUT profile.
 */
using AppFrameWork;
using TelbeTix;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QIHelper = LordeLix.QIHelper;

namespace QiDataModelTPR
{
    public sealed partial class QI_TesterCommCfg {
        #region testMethods

        /// <summary>
        /// Both calls of a test must go through this method, because the end call reads m_testID
        /// and QiTestInfo set by the start call. Any exception is logged and swallowed. The finally
        /// block still clears the QIHelper test flags on the end call.
        /// </summary>
        public void DebugLogging(string TestName, bool IsTestStart, string Time, TestCaseDetails testobj = null) {
            try {
                if (IsTestStart) {
                    // Cleared so that a start call without testobj leaves an empty id rather than
                    // the previous test's id.
                    m_testID = "";
                    // Stores the next PacketList row number, so the packets captured for this test
                    // can be told apart from earlier ones.
                    m_iProtCapStartInd = GetProtCaptureIndex();
                    // A new info object for each test, so end-time data never mixes with the
                    // previous run.
                    QiTestInfo = new AppFrameWork.Testinformation();
                    QiTestInfo.TestStartTime = CommonHelper.GetCurrentDateTimeInRFC3339Format();
                    if (testobj != null) {
                        // Dots become underscores because m_testID is used in file and folder
                        // names and is later matched against enum member names, which cannot
                        // contain dots; for example "1.2.3" becomes "1_2_3".
                        m_testID = testobj.TestId.Replace('.', '_');
                        m_RunningTest = testobj;
                        // The Reset comes first so that the capture index written on the next line
                        // is not cleared by it.
                        testobj.Reset();
                        testobj.TestResultObject.ProtCaptureIndex = GetProtCaptureIndex();
                        CommonHelper.PresentExecuTestEnum = testobj.TestCaseEnum;
                        LordeLix.QIHelper.CurrentTestID = testobj.TestId;
                        AppFrameWork.DecodeHelper.DecodedCurrentTestIDForOfflineLoading = testobj.TestId;
                    }
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, "");
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, "---------------------------------------------------------------------------------------------------------");
                    // Pads Time to 12 characters so the separator column lines up; a 5-character
                    // Time gets 7 trailing spaces.
                    string logText = Time.PadRight(12, ' ') + " | Test Name(Start): " + TestName.ToString();
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, logText);
                    // The start line is also kept in a shared list, apart from the debug logger
                    // output.
                    CommonHelper.debugLog_TestStartTime.Add(logText);
                }
                else {
                    // An end call with a null testobj only writes the stop lines below; no
                    // results, trace or report are produced.
                    if (testobj != null) {
                        QiTestInfo.TestEndTime = CommonHelper.GetCurrentDateTimeInRFC3339Format();
                        QiTestInfo.TestResult = AppFrameWork.EnumHelper.GetEnumDescription(testobj.TestResultObject.TestResult);
                            // These calls copy the finished test into QiTestInfo; the stream
                            // server's QiMsgList feeds both the tool configuration and the
                            // protocol trace.
                            UdpateTestObjDatatoTestInfoObj(testobj);
                            UpdateToolConfiguration(testobj, m_StrmSrv.QiMsgList);
                            UpdatePlotData(testobj);
                            UpdateMeasurementInfo(testobj);
                            UpdateProtocolTrace(m_StrmSrv.QiMsgList);

                        // The service is stopped only when none of the three DMA task references
                        // is set.
                        if (m_StrmSrv.Dma0Task == null && m_StrmSrv.Dma1Task == null && m_StrmSrv.Dma2Task == null)
                            Stop_Service(testobj.TestId.ToString());
                        // The 12-hour "hh" with "tt" gives a value such as "05:30:00 PM".
                        testobj.m_CreationTime = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt");

                        // Stays empty if serialization throws, and that empty text is still what
                        // gets written as the JSON below.
                        string jsonData = "";
                            try
                            {
                                jsonData = JSONMapperEngine.JSONSerializer.Serialize(typeof(TestCaseDetails), testobj);
                            }
                            catch (Exception e)
                            {
                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "serializing exception " + e);
                            }

                            // When m_testID is exactly the name of a ComplianceTestEnum member, it
                            // is replaced by that test's short name. Every trace, JSON and folder
                            // name built after this point uses the short name. The JSON above was
                            // serialized before the swap, so it is unaffected.
                            if (Enum.IsDefined(typeof(AppFrameWork.ComplianceTestEnum), m_testID))
                            {
                                m_testID = AppFrameWork.EnumHelper.GetTestCaseShortNameFromEnum((AppFrameWork.ComplianceTestEnum)Enum.Parse(typeof(AppFrameWork.ComplianceTestEnum), m_testID));
                            }

                        // Upserts the test into the shared results list, keyed on m_TestId: the
                        // first matching entry is overwritten, and otherwise a new entry is
                        // appended. The else branch covers the empty list with the same fields.
                        if (CommonHelper.resultsKeeper.Count > 0)
                        {
                            // Stays true until a matching entry is found, which decides whether a
                            // new entry is appended after the loop.
                            bool d = true;
                            for (int i = 0; i < CommonHelper.resultsKeeper.Count; i++)
                            {
                                if (CommonHelper.resultsKeeper[i].updatedTestCaseDetails.m_TestId == testobj.m_TestId)
                                {
                                    CommonHelper.resultsKeeper[i].updatedTestCaseDetails = testobj;
                                    // No separator is inserted after DirSignalPath, while
                                    // DirTempreport paths get an explicit backslash.
                                    CommonHelper.resultsKeeper[i].updatedPath = AppFrameWork.FWAppObj.FWHost.DirSignalPath + m_testID + ".grltrace";
                                    CommonHelper.resultsKeeper[i].currentFilePath = AppFrameWork.FWAppObj.FWHost.DirTempreport + "\\" + m_testID + "\\" + m_testID + ".grltrace";
                                    CommonHelper.resultsKeeper[i].individualTestFolderPath = AppFrameWork.FWAppObj.FWHost.DirTempreport + "\\" + m_testID;
                                    CommonHelper.resultsKeeper[i].QiTestinfo = QiTestInfo;
                                    d = false;
                                    break;
                                }
                            }
                            if (d)
                            {
                                // Only reached when no existing entry has the same m_TestId, so
                                // one test never gets two entries through this path.
                                ResultsKeeperInfo resultsKeeper = new ResultsKeeperInfo();
                                resultsKeeper.updatedTestCaseDetails = testobj;
                                resultsKeeper.updatedPath = AppFrameWork.FWAppObj.FWHost.DirSignalPath + m_testID + ".grltrace";
                                resultsKeeper.currentFilePath = AppFrameWork.FWAppObj.FWHost.DirTempreport + "\\" + m_testID + "\\" + m_testID + ".grltrace";
                                resultsKeeper.individualTestFolderPath = AppFrameWork.FWAppObj.FWHost.DirTempreport + "\\" + m_testID;
                                resultsKeeper.QiTestinfo = QiTestInfo;
                                CommonHelper.resultsKeeper.Add(resultsKeeper);
                            }
                        }
                        else
                        {
                            // Same entry shape as the upsert above, used when the list is still
                            // empty.
                            ResultsKeeperInfo resultsKeeper = new ResultsKeeperInfo();
                            resultsKeeper.updatedTestCaseDetails = testobj;
                            resultsKeeper.updatedPath = AppFrameWork.FWAppObj.FWHost.DirSignalPath + m_testID + ".grltrace";
                            resultsKeeper.currentFilePath = AppFrameWork.FWAppObj.FWHost.DirTempreport + "\\" + m_testID + "\\" + m_testID + ".grltrace";
                            resultsKeeper.individualTestFolderPath = AppFrameWork.FWAppObj.FWHost.DirTempreport + "\\" + m_testID;
                            resultsKeeper.QiTestinfo = QiTestInfo;
                            CommonHelper.resultsKeeper.Add(resultsKeeper);
                        }

                        // Set when the JSON is packed inside the trace archive, which suppresses
                        // the separate JSON file written further down.
                        bool isJsonInTrace = false;
                        // If no trace exists under the final test name, a capture saved under
                        // another name that contains m_testID is renamed to it.
                        if(!File.Exists(FWAppObj.FWHost.DirSignalPath + m_testID + ".grltrace"))
                        {
                            try
                            {
                            string[] directories = Directory.GetFiles(FWAppObj.FWHost.DirSignalPath);
                            string finalTracePath = "";
                            // The last listed file whose path contains m_testID wins; GetFiles
                            // does not promise any order.
                            foreach (string dirs in directories)
                            {
                                if (dirs.Contains(m_testID))
                                    finalTracePath = dirs;
                            }

                            // Passes the found file's name without extension, plus the target
                            // name, to the rename helper; any failure here is logged and the flow
                            // goes on.
                            ChangeLastSignalCapturename(Path.GetFileNameWithoutExtension(finalTracePath), m_testID);
                            }
                            catch (Exception e)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, "finalTracePath : DebugLogging() ", e);
                            }
                        }
                        
                        if (File.Exists(FWAppObj.FWHost.DirSignalPath + m_testID + ".grltrace"))
                        {
                            // The repack only runs when either mdata.gdat or pktdata.gpkt is
                            // absent from DirSignalPath.
                            if(!File.Exists(FWAppObj.FWHost.DirSignalPath + "mdata.gdat") ||
                                !File.Exists(FWAppObj.FWHost.DirSignalPath + "pktdata.gpkt"))
                            {
                                string zipPath = FWAppObj.FWHost.DirSignalPath + m_testID + ".grltrace";
                                isJsonInTrace = true;
                                // The using block closes the archive before the delete below,
                                // because the file cannot be deleted while it is open.
                                using (ZipArchive _archive = ZipFile.Open(zipPath, ZipArchiveMode.Read))
                                {
                                    // A leftover folder from an earlier run is removed first,
                                    // because ExtractToDirectory throws if a file it extracts
                                    // already exists.
                                    if (Directory.Exists(FWAppObj.FWHost.DirSignalPath + m_testID))
                                        AppFrameWork.StaticHelpers.DeletDirectory(FWAppObj.FWHost.DirSignalPath + m_testID);
                                    _archive.ExtractToDirectory(FWAppObj.FWHost.DirSignalPath + m_testID);
                                }
                                try
                                {
                                    // The old archive must be gone before the Create-mode open
                                    // below, because opening an existing file in Create mode
                                    // throws. If this delete throws, the JSON is not written and
                                    // the Create step throws into the outer catch.
                                    File.Delete(zipPath);
                                    // The JSON goes into the unpacked folder, named as the trace
                                    // is (the offline validation looks it up by the trace's name),
                                    // so that it is packed with the other trace files.
                                    File.WriteAllText(FWAppObj.FWHost.DirSignalPath +
                                        m_testID + "\\" + m_testID + ".json", jsonData);
                                }
                                catch (Exception e)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "exception in json copy " + e);
                                }
                                // Listed after the JSON is written so that the JSON is included;
                                // GetFiles is not recursive, so only top-level files are packed.
                                string[] dir = Directory.GetFiles(FWAppObj.FWHost.DirSignalPath + m_testID);

                                using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                                {
                                    if (Directory.Exists(FWAppObj.FWHost.DirSignalPath + m_testID))
                                    {
                                        for (int i = 0; i < dir.Length; i++)
                                            archive.CreateEntryFromFile(dir[i], Path.GetFileName(dir[i]));
                                    }
                                }
                                // The unpacked folder is removed once the new archive holds its
                                // files, leaving only the .grltrace.
                                AppFrameWork.StaticHelpers.DeletDirectory(FWAppObj.FWHost.DirSignalPath + m_testID);
                            }
                        }

                        // The separate JSON and plot trace are saved only when test-case saving is
                        // on and the JSON did not already go into the trace archive.
                        if (CommonHelper.IsTestcasesavin && !isJsonInTrace)
                            {
                                try
                                {
                                    File.WriteAllText(AppFrameWork.FWAppObj.FWHost.DirSignalPath + m_testID + ".json", jsonData);
                                }
                                catch (Exception e)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, "Testcasedetails to Json" + e);
                                }
                                if (CommonHelper.GRLplot != null)
                                {
                                    // Uses the raw testobj.TestId, not the underscored or short
                                    // m_testID used for the other files.
                                    CommonHelper.GRLplot.SaveTrace(AppFrameWork.FWAppObj.FWHost.DirSignalPath, testobj.TestId);
                                }

                            }

                        // Fills in a default plot trace location only when none was set during the
                        // test.
                        if (testobj.BRIVATRAPlotTraceLoc == "")
                            testobj.BRIVATRAPlotTraceLoc = AppFrameWork.FWAppObj.FWHost.DirSignalPath + m_testID + ".grltrace";

                        UpdateTestReport(testobj);

                        // Set after the report update, so a report failure leaves the test marked
                        // as not executed.
                        testobj.IsExecuted = true;
                    }
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, "");
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, Time.PadRight(12, ' ') + " | Test Name(Stop): " + TestName.ToString());
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, "---------------------------------------------------------------------------------------------------------");
                    // Called after the stop lines on every end call, including one with a null
                    // testobj.
                    AppFrameWork.StaticHelpers.HandleMemoryLeak();
                }

            }
            catch (Exception ex) {
                // The message includes the IsTestStart flag, so the log shows whether a start or
                // an end call failed.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, string.Format("DebugLogging() {0} : ", IsTestStart), ex);
            }
            finally {
                // Runs even after an exception, so these per-test flags never carry over into the
                // next test.
                if (!IsTestStart) {
                    QIHelper.enableFop256CyclesAssertion = false;
                    QIHelper.isRectifiedAndReceivePower = false;
                    QIHelper.isCoilpkpkEnabled = false;
                    QIHelper.isASKPktErrorEnabled = false;
                }
            }
        }

        public void SaveTestwaveformFileNames(TestCaseDetails testobj) {
            try {
            }
            catch (Exception e)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, "PD_TesterCommCfg-> SaveTestwaveformFileNames() ", e);
            }
        }

        /// <summary>
        /// Returns the PacketList row count plus one, which is the number of the next row; 10 rows
        /// give 11. It returns -1 when the table is missing or the read throws.
        /// </summary>
        public int GetProtCaptureIndex() {
            int iIndex = -1;
            try {
                if (AppFrameWork.FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList") != null)
                    iIndex = (int)AppFrameWork.FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList").GetTotalRows() + 1;
            }
            catch (Exception e) {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, "PD_TesterCommCfg : GetProtCaptureIndex() -> ", e);
            }
            return iIndex;
        }

        /// <summary>
        /// The message box shows only when popups are enabled, but the fixture action always runs.
        /// It passes skipPopUp true and discards the result.
        /// </summary>
        public void _25wCTSPowerOnPTX_Popup() {
            if (CommonHelper.Enable_Popup)
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with the surface clear\r\n",
                  AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            Pol_UserInteractions(AppFrameWork.TestAction.ConnectTheTestFixture, AppFrameWork.CoilType.ExitingCoil, true, true, true);
        }

        /// <summary>
        /// Same pattern as the power-on prompt, with the coil type passed through for the mate
        /// action.
        /// </summary>
        public void _25wCTSPlaceCoilPTX_Popup(AppFrameWork.CoilType coil) {
            if (CommonHelper.Enable_Popup)
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Click Ok, then mate the TPR and PTx DUT\r\n",
                  AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            Pol_UserInteractions(AppFrameWork.TestAction.MateTheTestFixtureToDUT, coil, true, true, true);
        }

        /// <summary>
        /// Returns whether the mode-specific user action reported a connection; the polling
        /// afterwards only delays the return. A forced stop returns false at once. Modes other than
        /// C3_TPR and MPP_TPR perform no action, so they return false after polling.
        /// </summary>
        public bool Pol_UserInteractions(AppFrameWork.TestAction expectedmsgs = AppFrameWork.TestAction.Null, AppFrameWork.CoilType coiltype = AppFrameWork.CoilType.ExitingCoil, bool IsPopReq = true, bool EnableTrigger = true, bool skipPopUp = false) {
            bool isConnected = false;
            try {
                if (CommonHelper.ForceStoptestCase == true) {
                    return isConnected;
                }
                int counter = 50;
                int dly_ms = 0;

                if (AppFrameWork.FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3_TPR)
                {
                    // In C3_TPR mode the connected coil type is read before the user action, for
                    // use in the coil checks.
                    objTester.ObjTesterAPI.ObjCommonAPILib.ReadConnectedCoilType();
                    isConnected = Pol_UserActions(coiltype, IsPopReq, EnableTrigger);
                }
                else if (AppFrameWork.FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.MPP_TPR)
                {
                    isConnected = Pol_UserActions_MPP(coiltype, IsPopReq, EnableTrigger, skipPopUp);
                }

                // A coil detection mismatch skips the wait and returns at once.
                if(QIHelper.stopTestCase_CoilDetectionMismatch)
                {
                    return isConnected;
                } 

                WaitFor(1000);

                // Polls the firmware assertion list and returns as soon as an entry with the
                // expected action appears. Otherwise it stops after 52 WaitFor(200) calls, because
                // dly_ms counts from 0 and the loop breaks only once it exceeds 50.
                while (true) {
                    WaitFor(200);

                    List<AppFrameWork.AssersionMsg> AssertionMsgs = m_StrmSrv.FWAserMsgList.FindAll(x => x.testAction == expectedmsgs);

                    for (int iCntr = 0; iCntr < AssertionMsgs.Count; iCntr++) {
                        if (AssertionMsgs[iCntr].testAction == expectedmsgs) {
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, String.Format("At While -> Received unknown event: {0}", AssertionMsgs[iCntr].testAction));
                            return isConnected;
                        }
                    }
                    if (dly_ms > counter) {
                        break;
                    }
                    dly_ms++;
                }
            }
            catch (Exception e) {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, "Pol_UserInteractions -> ", e);
            }
            return isConnected;
        }

        /// <summary>
        /// The int comparison with DigitalPingStateMsgId comes first, so that id wins over any
        /// named case. Other message types get a generic "yet to receive" text, and NoResponse
        /// yields an empty string.
        /// </summary>
        public string getPhaseTypefromMsgtype_notreceived(AppFrameWork.MsgType msg) {
            if ((int)msg == DigitalPingStateMsgId) {
                return "‼BSUT yet to enter into Digital Ping State, please adjust the coil.";
            }
            else if (msg == AppFrameWork.MsgType.Ping) {
                return "‼BSUT yet to enter into Ping phase, please adjust the coil.";
            }
            else if (msg == AppFrameWork.MsgType.ID0 || msg == AppFrameWork.MsgType.ID1) {
                return "‼BSUT yet to enter into Identification and Configuration Phase, please adjust the coil.";
            }
            else if (msg == AppFrameWork.MsgType.PowerTransfer) {
                return "‼BSUT yet to enter into Power Transfer Phase, please adjust the coil.";
            }
            else if (msg != AppFrameWork.MsgType.NoResponse) {
                return "‼BSUT yet to receive " + msg.ToString() + " Message, please adjust the coil.";
            }
            else {
                return "";
            }
        }

        /// <summary>
        /// Mirrors the not-received texts with the same branch order, returning a confirmation for
        /// the phase or message.
        /// </summary>
        public string getPhaseTypefromMsgtype_got(AppFrameWork.MsgType msg) {
            if ((int)msg == DigitalPingStateMsgId) {
                return "BSUT entered Digital Ping State.";
            }
            else if (msg == AppFrameWork.MsgType.Ping) {
                return "BSUT entered Ping phase.";
            }
            else if (msg == AppFrameWork.MsgType.ID0 || msg == AppFrameWork.MsgType.ID1) {
                return "BSUT entered Identification and Configuration Phase.";
            }
            else if (msg == AppFrameWork.MsgType.PowerTransfer) {
                return "BSUT entered Power Transfer Phase.";
            }
            else if (msg != AppFrameWork.MsgType.NoResponse) {
                return "BSUT received " + msg.ToString() + " Message.";
            }
            else {
                return "";
            }
        }

        public List<T> GetUpdatedMessages<T>(bool isFWmsgs)
        {
            System.Collections.Generic.List<T> messages = new System.Collections.Generic.List<T>();
            return messages;
        }

        /// <summary>
        /// Handles one step per call: only the first element of data is checked. It is removed only
        /// when its expected message is found, so repeated calls walk the steps in order. A null or
        /// empty list does nothing.
        /// </summary>
        public void validateStatusMsgs(List<StatusMessageElement> data)
        {
            try
            {
                bool IsValidated = false;
                if (data?.Count > 0)
                {
                    StatusMessageElement _data = data.First();

                    // The remark is "Running" or "Ended" only for those two statuses and stays
                    // empty for any other.
                    var stateObj = objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
                    string strTestRemoarks = "";
                    if (stateObj.testStatus == AppFrameWork.TestStatus.Test_Started)
                        strTestRemoarks = "Running";
                    if (stateObj.testStatus == AppFrameWork.TestStatus.TestCompleted)
                        strTestRemoarks = "Ended";
                    // Posted before validation with the previous finished step, then posted again
                    // after a match with the new step.
                    UpdatetestCurrentStep("Test: " + LordeLix.QIHelper.CurrentTestID + ": " + strTestRemoarks + " [Current Step: " + iFinishedSteps + " out of " + itotalstepIDs + "]");

                    // Firmware steps are matched against assertion messages; other steps are
                    // matched against decoded QI messages.
                    if (_data.IsFwMsg)
                    {
                        var results = GetupdatedAssertionmsgs(FWassertionsCount);
                        if (results?.Count > 0)
                        {
                            AppFrameWork.AssersionMsg _Aser_AvailableMsgs = null;

                            // A positive EloadinOhms also requires the assertion's EloadValue to
                            // match; zero or less matches on message type alone.
                            if (_data.EloadinOhms > 0)
                                _Aser_AvailableMsgs = results.Find(x => x.msgType == _data.expectedmsg && x.EloadValue == _data.EloadinOhms);
                            else
                                _Aser_AvailableMsgs = results.Find(x => x.msgType == _data.expectedmsg);


                            if (_Aser_AvailableMsgs != null)
                            {
                                UpdateStatus(_data.strReceivedExpData);
                                IsValidated = true;
                            }
                            else
                            {
                                // In the firmware branch an empty not-received text leaves the
                                // status unchanged, while the QI branch posts its not-received
                                // text in every case.
                                if (_data.strNotreceivedExpData != "")
                                    UpdateStatus(_data.strNotreceivedExpData);
                            }
                        }
                        else
                            UpdateStatus("Not yet received Firmware messages.!");
                    }
                    else
                    {
                        var results = GetupdatedQImsgs();
                        if (results?.Count > 0)
                        {
                            var QIavailablemsgs = results.Find(x => x.msgType == _data.expectedmsg);

                            // For Pout steps, the mere presence of the expected message type
                            // counts as received, with no element check.
                            if (_data.decode_element == MsgDecodedEnum.Pout)
                            {
                                if (QIavailablemsgs != null)
                                {
                                    UpdateStatus(_data.strReceivedExpData);
                                    IsValidated = true;
                                }
                                else
                                    UpdateStatus(_data.strNotreceivedExpData);
                            }
                            else
                            {
                                // Otherwise a message of the expected type must carry the decoded
                                // element. When decoded_Value is set, that element's DecodedVal
                                // must also equal it; when it is null, any such element is enough.
                                List<AppFrameWork.QIMsg> QIavailablemsgs2 = results.FindAll(x => x.msgType == _data.expectedmsg);
                                bool flag = false;
                                foreach (var m_msg in QIavailablemsgs2)
                                {
                                    var availabledata = m_msg.iMsgElements.Find(x => x.msgDecoded == _data.decode_element);

                                    if (availabledata != null)
                                    {
                                        if (_data.decoded_Value != null)
                                        {
                                            if (_data.decoded_Value == availabledata.DecodedVal)
                                            {
                                                flag = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                                if (flag)
                                {
                                    UpdateStatus(_data.strReceivedExpData);
                                    IsValidated = true;
                                }
                                else
                                {
                                    UpdateStatus(_data.strNotreceivedExpData);
                                    IsValidated = false;
                                }
                            }
                        }
                        else
                            UpdateStatus("Not yet received QI messages.!");
                    }

                    if (IsValidated)
                    {
                        // The finished-step counter jumps to this step's StepID rather than being
                        // incremented.
                        iFinishedSteps = _data.StepID;

                        UpdatetestCurrentStep("Test: " + LordeLix.QIHelper.CurrentTestID + ": " + strTestRemoarks + " [Current Step: " + iFinishedSteps + " out of " + itotalstepIDs + "]");

                        // Removing the matched step makes the next element the one checked on the
                        // following call.
                        data.Remove(_data);
                    }
                }
            }
            catch (Exception e)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "QI_TesterCommConfg: validateStatusMsgs()"+e);
            }
        }

        /// <summary>
        /// For Profile5W2, ExtPhone and PC, every power profile is allowed except the three listed
        /// for each. For the other listed DUT profiles, C3_TPR mode checks the licensed
        /// profile list, and other modes use the fixed list in ProfileSelectionforMPPTestEngine.
        /// Any other DUT profile returns false.
        /// </summary>
        public bool GettestCaseSupprotStatus(AppFrameWork.SupportedPowerProfile powerProfile)
        {
            bool IsStatus = false;

            if (LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile5W2)
            {
                if (powerProfile != AppFrameWork.SupportedPowerProfile.Profile5W2 
                    &&  powerProfile != AppFrameWork.SupportedPowerProfile.Profile15W 
                    &&  powerProfile != AppFrameWork.SupportedPowerProfile.Profile5W) 
                {
                    IsStatus = true;
                }
            }
            else if (LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.ExtPhone)
            {
                if (powerProfile != AppFrameWork.SupportedPowerProfile.Profile2W
                    && powerProfile != AppFrameWork.SupportedPowerProfile.Profile3W
                    && powerProfile != AppFrameWork.SupportedPowerProfile.Profile15W)
                {
                    IsStatus = true;
                }
            }
            else if (LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.PC)
            {
                if (powerProfile != AppFrameWork.SupportedPowerProfile.Profile2W
                    && powerProfile != AppFrameWork.SupportedPowerProfile.Profile5W
                    && powerProfile != AppFrameWork.SupportedPowerProfile.Profile4W)
                {
                    IsStatus = true;
                }
            }
            else if (AppFrameWork.FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3_TPR &&
                (LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.TV || LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile5W || LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile15W || LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile30W || LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile2W5W ||
                LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile50W))
            {
                // Only C3_TPR mode consults the licensed profile list, for the six listed DUT
                // profiles.
                var ProfileList = ModuleHelperTPR.GetSupportedProfileAndLicense_TPR().Item1; //Get supported profile list
                IsStatus = ProfileList.Contains(powerProfile);
                // Set on every C3_TPR check, so a later supported profile clears an earlier
                // invalid flag.
                QIHelper.License_Invalid = !IsStatus;
            }
            else if (LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.TV || LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile5W || LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile15W || LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile30W || LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile2W5W ||
                LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.Profile50W)
            {
                // Outside C3_TPR, the same six DUT profiles use the fixed list in
                // ProfileSelectionforMPPTestEngine, and License_Invalid is left untouched.
                IsStatus = ProfileSelectionforMPPTestEngine(powerProfile);
            }
            return IsStatus;
        }

        /// <summary>
        /// Returns true for the 16 power profiles listed in the fall-through cases and false for
        /// any other value.
        /// </summary>
        private bool ProfileSelectionforMPPTestEngine(AppFrameWork.SupportedPowerProfile powerProfile)
        {
            bool isadded = false;

            switch (powerProfile)
            {
                case SupportedPowerProfile.MPP_15W:
                case SupportedPowerProfile.Profile2W5W:
                case SupportedPowerProfile.Profile25W:
                case SupportedPowerProfile.Profile30W:
                case SupportedPowerProfile.MPP_10W:
                case SupportedPowerProfile.MPP_7W5:
                case SupportedPowerProfile.MPP_5W:
                case SupportedPowerProfile.Profile70W:
                case SupportedPowerProfile.Profile50W:
                case SupportedPowerProfile.MPP_HPP2_5W:
                case SupportedPowerProfile.MPP_OTPS_5W:
                case SupportedPowerProfile.MPP_LowV_5W:
                case SupportedPowerProfile.MPP_HiVrip_5W:
                case SupportedPowerProfile.MPP_HiS_5W:
                case SupportedPowerProfile.MPP_LoS_5W:
                case SupportedPowerProfile.Xirvik5W:
                    isadded = true;

                    break;
            }
            return isadded;
        }

        /// <summary>
        /// Returns DirTempreport plus a backslash and the test case name, creating the folder if it
        /// is absent; an existing folder is reused. It returns an empty string if the path or
        /// creation throws.
        /// </summary>
        public string CreateTestCaseDIrectory(string testCase)
        {
            string testCaseDirectory = "";
            try
            {
                testCaseDirectory = AppFrameWork.FWAppObj.FWHost.DirTempreport + "\\" + testCase;
                if (!Directory.Exists(testCaseDirectory))
                    Directory.CreateDirectory(testCaseDirectory);
            }
            catch (Exception e)
            {
                testCaseDirectory = "";
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "QITestEngine1.2.4-> CreateTestCaseDIrectory()" + e);
            }
            return testCaseDirectory;
        }

        #endregion

        #region testMethodElements

        /// <summary>
        /// Compared through an int cast in both phase-text methods, ahead of the named MsgType
        /// cases.
        /// </summary>
        private const int DigitalPingStateMsgId = 4065;

        #endregion
    }
}
