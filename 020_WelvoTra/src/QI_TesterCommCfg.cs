using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using DorvoNor;
using ElteNor;
using QiDataResultsModel;
using TelroTra;
using WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1;

namespace WelvoTra
{
    /// <summary>
    /// The TPT side's link between a test case and the tester: one shared object holds the TPT
    /// tester API, the stream service and the validators, starts and stops a capture around each
    /// test, starts the test on the tester, waits for its end and hands the test its messages.
    /// </summary>
    public sealed class QI_TesterCommCfg
    {
        private static QI_TesterCommCfg m_TesterCommCfg = null;
        private static readonly object m_InstanceLock = new object();

        public QI_Helper objhelper = null;
        public MPP_Helper obj_MPPhelper = null;
        public MPPHelper_2_2Ver obj_MPPhelper_2_2 = null;
        public QiApiLib_TPT objTester = null;
        public DataStreamService m_StrmSrv = null;
        public QIProtocolTimeParams QITimingParameters = null;

        /// <summary>Assertion count when the messages of the running test were last taken.</summary>
        public int iFWmsupdateCount = 0;
        /// <summary>List counts taken when the running test was started on the tester.</summary>
        public int AllmsgCount = 0;
        public int QImsgCount = 0;
        public int FWassertionsCount = 0;
        public int m_StopServiceDelay = 500;
        public bool IsStreamerStopped = true;
        public QIPktData QIlastpacket = null;
        public static int IPhaseIndex = 0;

        private CoilType m_ExpectedCoil = CoilType.ExitingCoil;
        private bool m_IsCoilMismatchPopupEnabled = false;

        /// <summary>The certification mode the tester runs in.</summary>
        public QIAppMode QIappActiveCTS
        {
            get { return QIHelper.QIAppmodeTPT; }
        }

        private QI_TesterCommCfg()
        {
            m_StrmSrv = DataStreamService.getDatastreamerServiceObj();
            objTester = m_StrmSrv.m_objTester.qiApiLib_TPT;
            objhelper = new QI_Helper();
            obj_MPPhelper = new MPP_Helper();
            obj_MPPhelper_2_2 = new MPPHelper_2_2Ver(obj_MPPhelper);
            QITimingParameters = new QIProtocolTimeParams();
        }

        /// <summary>
        /// Returns the one shared object; bReset replaces it with a new one (and a new stream
        /// service).
        /// </summary>
        public static QI_TesterCommCfg GetTesterCommCfgObject(bool bReset = false)
        {
            lock (m_InstanceLock)
            {
                if (m_TesterCommCfg == null || bReset)
                {
                    if (bReset)
                        DataStreamService.getDatastreamerServiceObj(true);
                    m_TesterCommCfg = new QI_TesterCommCfg();
                }
                return m_TesterCommCfg;
            }
        }

        #region Capture

        /// <summary>
        /// Clears the per-test state, clears the previous test on the tester and starts the
        /// capture. Returns whether the packet stream is running.
        /// </summary>
        public bool Start_Service(string testName, List<MeasurementChannels> ADCcnlList = null, bool IsTempSensorEnable = false, int isubsample = 223)
        {
            bool lretVal = false;
            try
            {
                QIlastpacket = null;
                CommonHelper.ForceStoptestCase = false;
                CommonHelper.IsCfgSkipTest = false;
                QIHelper.CurrentTestID = testName;
                DecodeHelper.DecodedCurrentTestIDForOfflineLoading = testName;
                // Stop_Service does its full stop once per Start_Service.
                IsStreamerStopped = false;
                IPhaseIndex = 0;
                iFWmsupdateCount = 0;
                QImsgCount = 0;
                AllmsgCount = 0;
                FWassertionsCount = 0;
                if (!QIHelper.EnabledCustomModeTPT)
                    objTester?.ClearPrevTestCase();
                if (ADCcnlList == null)
                    ADCcnlList = new List<MeasurementChannels>();
                m_StrmSrv.StartStreamer(testName, ADCcnlList, isubsample, IsTempSensorEnable);
                CommonHelper.captureStartTime = DateTimeOffset.Now;
                lretVal = m_StrmSrv.Dma0Task != null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, $"####  STREAMER: {(lretVal ? "STARTED" : "STOPPED")}, QIMsgTask: {m_StrmSrv.Dma0Task?.Status}  ####");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, "QI_TesterCommCfg -> Start_Service()" + ex);
            }
            return lretVal;
        }

        /// <summary>
        /// Stops the capture after m_StopServiceDelay, so the last packets still arrive, and resets
        /// the tester settings a test may have changed. A forced stop or a repeat call does
        /// nothing; isMainTest false (a sub-run of a test) leaves the test on the tester.
        /// </summary>
        public void Stop_Service(string testName, TestCaseDetails testObj = null, bool IOPDeatchHandle = false, bool isMainTest = true)
        {
            try
            {
                if (CommonHelper.ForceStoptestCase || IsStreamerStopped)
                    return;
                IsStreamerStopped = true;
                FWAppObj.FWHost.StatusMessage = "";
                m_StrmSrv.StopStreamer(m_StopServiceDelay, IOPDeatchHandle, false, testName);
                // The capture is saved as the test's trace, as the TPR side does.
                if (!CommonHelper.IsTestcasesavin)
                    CommonHelper.GRLplot?.SaveTrace(FWAppObj.FWHost.DirSignalPath, testName);
                if (isMainTest && !QIHelper.EnabledCustomModeTPT)
                    objTester?.ClearPrevTestCase();
                fWApiResets();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, "QI_TesterCommCfg -> Stop_Service()" + ex);
            }
        }

        /// <summary>
        /// Returns the tester settings that tests change to their defaults: the TPT test
        /// configuration (when bClearTesterSetup) and the DMA3 eye streaming.
        /// </summary>
        public void fWApiResets(bool bClearTesterSetup = true)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "fWApiResets -- Reset method Call");
            CommonHelper.IsCfgSkipTest = false;
            if (bClearTesterSetup && !QIHelper.EnabledCustomModeTPT)
                objTester?.ClearPrevTestCase(true);
            DataStreamService.m_EnableDMA3 = false;
        }

        #endregion

        #region Start test on the tester

        /// <summary>
        /// Starts a BPP/EPP test on the tester; the message counts are taken first, so the test's
        /// messages are those that come after them.
        /// </summary>
        public void startTestCase_V201(SectionID_V201 ID, int testId, int subtestId = 1, CoilType coilType = CoilType.NONE)
        {
            if (CommonHelper.ForceStoptestCase)
                return;
            if (!CheckConnectedCoil())
                return;
            TakeMessageCounts();
            if (coilType != CoilType.NONE)
                objTester.CoilSelection(coilType, true);
            objTester.ObjTesterAPI.StartTestCase_V201(ID, testId, subtestId);
        }

        /// <summary>
        /// Starts an MPP test on the tester with the selected coil; the message counts are taken
        /// first.
        /// </summary>
        public void startTestCase_MPP(int subTestNumber, int subTestNumberExt, MPP_TestCase_Phase_TPT MPPphase, bool notApplicableState = true, int positionInfo = 0)
        {
            if (CommonHelper.ForceStoptestCase)
                return;
            if (!CheckConnectedCoil())
                return;
            TakeMessageCounts();
            objTester.ObjTesterAPI.startTestCaseMPP_TPT(subTestNumber, subTestNumberExt, QIHelper.SelectedcoilTypeinFW, MPPphase, notApplicableState, positionInfo);
        }

        /// <summary>
        /// With auto coil detection, the coil the tester detected must be the one the operator was
        /// asked to use; on a mismatch the operator may go on (when the pop-up is enabled),
        /// otherwise the test is not started and the mismatch flag is set.
        /// </summary>
        private bool CheckConnectedCoil()
        {
            if (!QIHelper.IsAutoCoilDetectionEnabled || m_ExpectedCoil == CoilType.ExitingCoil || QIHelper.SelectedcoilTypeinFW == m_ExpectedCoil)
                return true;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AlertMessage, $"Coil detected: {QIHelper.SelectedcoilTypeinFW}, coil expected: {m_ExpectedCoil}");
            if (m_IsCoilMismatchPopupEnabled)
            {
                DialogResult result = FWAppObj.FWHost.ShowMessage($"The connected coil ({QIHelper.SelectedcoilTypeinFW}) is not the selected coil ({m_ExpectedCoil}).\nContinue the test?",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                    return true;
            }
            QIHelper.stopTestCase_CoilDetectionMismatch = true;
            return false;
        }

        private void TakeMessageCounts()
        {
            QImsgCount = m_StrmSrv.QiMsgList.Count;
            FWassertionsCount = m_StrmSrv.FWAserMsgList.Count;
            AllmsgCount = m_StrmSrv.AllQImsgs.Count;
        }

        #endregion

        #region Messages and waits

        /// <summary>
        /// The messages received since the test was started on the tester (all of the capture
        /// when it was not started through this object). Empty after a forced stop.
        /// </summary>
        public List<iMsg> Getupdatedmsgs()
        {
            List<iMsg> tmpMsgList = new List<iMsg>();
            try
            {
                if (CommonHelper.ForceStoptestCase)
                    return tmpMsgList;
                List<iMsg> all = m_StrmSrv.AllQImsgs;
                if (AllmsgCount > 0 && AllmsgCount < all.Count)
                    tmpMsgList = all.GetRange(AllmsgCount, all.Count - AllmsgCount);
                else if (AllmsgCount == 0)
                    tmpMsgList = new List<iMsg>(all);
                iFWmsupdateCount = m_StrmSrv.FWAserMsgList.Count;
                CommonHelper.IsSkip_testCase = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AlertMessage, "QI_TesterCommCfg -> Getupdatedmsgs()" + ex);
            }
            return tmpMsgList;
        }

        /// <summary>Every message of the capture, whatever was received before the test start.</summary>
        public List<iMsg> GetallUpdatedmsgs()
        {
            iFWmsupdateCount = m_StrmSrv.FWAserMsgList.Count;
            return new List<iMsg>(m_StrmSrv.AllQImsgs);
        }

        /// <summary>The firmware assertions from index on (all of them for index 0).</summary>
        public List<AssersionMsg> GetupdatedAssertionmsgs(int index)
        {
            List<AssersionMsg> all = m_StrmSrv.FWAserMsgList;
            if (index > 0 && index < all.Count)
                return all.GetRange(index, all.Count - index);
            return index > 0 ? new List<AssersionMsg>() : all;
        }

        /// <summary>
        /// Waits iInitTimeoutSecs, then polls the firmware assertions after iPrevIndex until the
        /// test ends on the tester, the test is skipped or stopped, or iEstTimeSecs have passed.
        /// Returns true when the test ended on the tester.
        /// </summary>
        public bool waitforvalidMsgs(int iInitTimeoutSecs = 10, double iEstTimeSecs = 180, int iPrevIndex = 0, StatusMessage statusmsgdatalst = null)
        {
            bool bStatus = false;
            try
            {
                DateTime waitStart = DateTime.Now;
                DateTime initEnd = waitStart.AddSeconds(iInitTimeoutSecs);
                DateTime end = waitStart.AddSeconds(Math.Max(iEstTimeSecs, iInitTimeoutSecs));
                while (DateTime.Now < end)
                {
                    if (CommonHelper.ForceStoptestCase || CommonHelper.IsSkip_testCase)
                        break;
                    bStatus = GetupdatedAssertionmsgs(iPrevIndex).Exists(x => x.testStatus == TestStatus.Test_End);
                    if (bStatus && DateTime.Now >= initEnd)
                    {
                        UpdatetestCurrentStep("Test: " + QIHelper.CurrentTestID + ": Ended");
                        break;
                    }
                    System.Threading.Thread.Sleep(50);
                }
                if (!bStatus)
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Progress, $"QI_TesterCommCfg -> waitforvalidMsgs(): test {QIHelper.CurrentTestID} did not end within {iEstTimeSecs} s");
            }
            catch (Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg -> waitforvalidMsgs()" + ex);
            }
            return bStatus;
        }

        #endregion

        #region Status, logging and operator

        public void UpdateStatus(string strStatus)
        {
            StatusWindow.Status = strStatus;
        }

        /// <summary>Writes the step only when it is real and changed.</summary>
        public void UpdatetestCurrentStep(string strstep)
        {
            if (strstep != "" && strstep != MsgType.NONE.ToString() && StatusWindow.TestCurrentstep != strstep)
                StatusWindow.TestCurrentstep = strstep;
        }

        /// <summary>
        /// At the start of a test: clears the test's state and logs the start. At its end: stops
        /// the capture if still running, records the test (and its sub-conditions) in the results
        /// keeper, marks it executed and logs the stop.
        /// </summary>
        public void DebugLogging(string TestName, bool IsTestStart, string Time, TestCaseDetails testobj = null, List<TestCaseDetails> subTests = null)
        {
            try
            {
                if (IsTestStart)
                {
                    if (testobj != null)
                    {
                        testobj.Reset();
                        CommonHelper.PresentExecuTestEnum = testobj.TestCaseEnum;
                        QIHelper.CurrentTestID = testobj.TestId;
                        DecodeHelper.DecodedCurrentTestIDForOfflineLoading = testobj.TestId;
                    }
                    string logText = Time.PadRight(12, ' ') + " | Test Name(Start): " + TestName;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, "---------------------------------------------------------------------------------------------------------");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, logText);
                    CommonHelper.debugLog_TestStartTime.Add(logText);
                }
                else
                {
                    if (testobj != null)
                    {
                        Stop_Service(testobj.TestId);
                        foreach (TestCaseDetails test in new List<TestCaseDetails> { testobj }.Concat(subTests ?? new List<TestCaseDetails>()))
                        {
                            test.m_CreationTime = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt");
                            UpdateResultsKeeper(test);
                            test.IsExecuted = true;
                        }
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, Time.PadRight(12, ' ') + " | Test Name(Stop): " + TestName);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, "---------------------------------------------------------------------------------------------------------");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, string.Format("DebugLogging() {0} : ", IsTestStart), ex);
            }
        }

        /// <summary>One entry per test id: a rerun replaces the entry, a new test is appended.</summary>
        private void UpdateResultsKeeper(TestCaseDetails testobj)
        {
            string testID = testobj.TestId.Replace('.', '_');
            ResultsKeeperInfo entry = CommonHelper.resultsKeeper.Find(x => x.updatedTestCaseDetails.m_TestId == testobj.m_TestId);
            if (entry == null)
            {
                entry = new ResultsKeeperInfo();
                CommonHelper.resultsKeeper.Add(entry);
            }
            entry.updatedTestCaseDetails = testobj;
            entry.updatedPath = Path.Combine(FWAppObj.FWHost.DirSignalPath, testID + ".grltrace");
            entry.individualTestFolderPath = Path.Combine(FWAppObj.FWHost.DirTempreport, testID);
            entry.currentFilePath = Path.Combine(entry.individualTestFolderPath, testID + ".grltrace");
        }

        /// <summary>
        /// Whether a test of this power profile may run: the profile must be one that the
        /// certification and the tester's licence support.
        /// </summary>
        public bool GettestCaseSupprotStatus(SupportedPowerProfile powerProfile)
        {
            var (supportedProfiles, isLicenseEnabled, _) = ModuleHelperTPT.GetSupportedProfileAndLicense_TPT();
            return isLicenseEnabled && supportedProfiles.Contains(powerProfile);
        }

        /// <summary>Asks the operator to place or remove the PRx and waits for the answer.</summary>
        public DialogResult ShowMessage_Place_and_remove(string strMsg, string strMsgTitle = null, MessageBoxButtons msgBtn = MessageBoxButtons.OK)
        {
            if (string.IsNullOrEmpty(strMsgTitle))
                strMsgTitle = FWAppObj.FWHost.AppDisplayName;
            return FWAppObj.FWHost.ShowMessage(strMsg, strMsgTitle, msgBtn, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Records the coil the operator is asked to use and whether a detected coil that differs
        /// from it is put to the operator.
        /// </summary>
        public void UpdateCoilMismatchPopup(CoilType coilType, bool isPopupEnabled)
        {
            m_ExpectedCoil = coilType;
            m_IsCoilMismatchPopupEnabled = isPopupEnabled;
            QIHelper.stopTestCase_CoilDetectionMismatch = false;
        }

        #endregion
    }
}
