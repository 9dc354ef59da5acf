/*
 * Four iTestCase classes (Center, East, North and South) share one body that checks whether a
 * receiver stays in the power transfer phase. ExecuteTestcase always starts the tester service. If
 * the test is selected, it also starts the power transfer section, waits for the status element
 * from AddStatusMsgs and stores the captured messages in one QIvalidationhelper. It stops the
 * service in either case. ValidateTest then passes that first helper to ValidateSubtest, which
 * finds a power transfer phase and the configuration phase before it, and compares the stop times
 * of their packets. ExecuteTestcase has to run before ValidateTest, because an empty helper list
 * is recorded as a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using System.Reflection;
using static WelvoTra.ModuleHelperTPT;
using static WelvoTra.ModuleHelperTPT;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.InPowerTransferPhase
{
    /// <summary>
    /// Runs the power transfer duration check. The East, North and South classes below carry the
    /// same code under other names, so a change made here has to be repeated in all four.
    /// </summary>
    public class TD_10_2_1_Data_packet_content_Center : iTestCase
    {
        /// <summary>
        /// Tester connection, set in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject.
        /// It is used for every service call, capture and phase lookup in this class.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test case details assigned by the caller through testCase. Every method reads TestId and
        /// TestResultObject from it, so it must be set before ExecuteTestcase runs.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Holds one helper per selected run of ExecuteTestcase. ValidateTest only ever reads index
        /// 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region Interface member
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        public TD_10_2_1_Data_packet_content_Center()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Created empty here so ExecuteTestcase can call Add without a null check, and so
            // ValidateTest can treat a Count of 0 as "nothing captured".
            _qivalidation = new List<QIvalidationhelper>();

            // Because this shared flag is set in the constructor, it is raised as soon as the
            // object is created, not when ExecuteTestcase runs.
            testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Returns false on every path. The outcome is written to the result object later by
        /// ValidateTest, not reported through this return value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            // The service is started before the selection check and stopped after it, so start and
            // stop always come in pairs, even for an unselected test.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // An unselected test captures nothing. The list stays empty, and ValidateTest then
            // records FAIL with the "Could not capture" text.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 1, 1, CoilType.Untested);
                // Waits for the Charge_Status element described by AddStatusMsgs, up to the
                // _10_MinutesDelay timeout. The next line reads whatever messages were gathered,
                // whether or not the wait was satisfied.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Each call appends a new helper, so running this twice on the same instance adds
                // a second entry that ValidateTest never reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);


            return bReturn;
        }

        /// <summary>
        /// Evaluates the capture after ExecuteTestcase. Any exception is written to the debug log
        /// and swallowed, which leaves the result as ValidateSubtest last set it.
        /// </summary>
        public bool ValidateTest()
        {
            bool bReturn = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first captured helper is validated. Its subtests are attached to
                    // the test case's own result object.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the TestResult value as it stands after ValidateSubtest has added
                    // its subtests.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // No helper means nothing was captured (for example, the test was unselected),
                    // so the whole case fails without running any subtest.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
            return bReturn;

        }

        /// <summary>
        /// Builds the "Verify Power Transfer Phase" subtest and adds it to testobj. The second
        /// result, estimatedPRPT, is handed to QI_Helper.VerifyEstimatedPR_Pt only when a power
        /// transfer phase is found. Returns false on every path.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturn = false;
            QiDataResultsModel.QITestResult verifyPTPhase = new QiDataResultsModel.QITestResult("TD_10_2_1 : Verify Power Transfer Phase", 1);
            QiDataResultsModel.QITestResult estimatedPRPT = new QiDataResultsModel.QITestResult("TD_10_2_1 : Log Estimated Transmitted/Received Power Level pairs with 350mW", 2);
            try
            {
                // Null means no power transfer phase with Control_Error messages was found. In
                // that case the else branch fails the subtest and skips the estimated power check.
                var mxPts = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.Control_Error);//last power transfer phase
                if (mxPts != null)
                {
                    // Looks for the Identification_And_Configuration phase relative to
                    // mxPts.index. This ties the hold-off packet used below to the configuration
                    // that led into this power transfer phase.
                    var prevPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, mxPts.index);//last config phase
                    if (prevPhase != null)
                    {
                        // List.Find returns the first Power_Control_Hold_off message in that
                        // phase, or null if there is none.
                        var rp8pkt = prevPhase.qIMsgs.Find(x => x.msgType == MsgType.Power_Control_Hold_off);//any rp8 pkt
                        if (rp8pkt != null)
                        {
                            // The comparison is strict. If the last power transfer message stops
                            // at 125.0 and the hold-off packet at 60.0, the gap is 65.0 and
                            // passes; a gap of exactly 60 fails. Last() throws on an empty message
                            // list, and the catch below logs this without adding the subtest.
                            if (mxPts.qIMsgs.Last().dStopTime - rp8pkt.dStopTime > 60)
                            {
                                //pass
                                verifyPTPhase.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 1min");
                                verifyPTPhase.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                // The FAIL branch still reaches the time mapping call below, so
                                // the measured interval is recorded on either outcome.
                                verifyPTPhase.UpdateTestDesc("PRx failed to stay Power Transfer Phase for atleast 1min");
                                verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                            }
                            //get response time
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(verifyPTPhase, rp8pkt.dStopTime, mxPts.qIMsgs.Last().dStopTime, "");
                        }
                        else
                        {
                            // Without a hold-off packet there is no start time, so the duration
                            // cannot be measured and the subtest fails.
                            verifyPTPhase.UpdateTestDesc("TPT unable to log Configuration packet");
                            verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // No configuration phase was found relative to the power transfer phase,
                        // so there is no packet to time from.
                        verifyPTPhase.UpdateTestDesc("PRx unable to enter Configuration phase");
                        verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                    }
                    // Added on every branch where mxPts exists, whatever the result, and before
                    // the estimated power check runs.
                    testobj.AddTest(verifyPTPhase, true);
                    // Receives the same mxPts, so the estimated power pairs are checked in the
                    // phase that was just timed. The two null arguments are passed through as
                    // given.
                    QI_Helper.VerifyEstimatedPR_Pt(testCase, QiPktData, estimatedPRPT, null, null, mxPts);
                }
                else
                {
                    // Reached only when mxPts is null. The estimated power check is skipped
                    // entirely.
                    verifyPTPhase.UpdateTestDesc("TPT didn't logged atleast one RP8 packet");
                    verifyPTPhase.UpdateTestResult(TestResult.FAIL);

                    // Only this one failed subtest is attached on this path.
                    testobj.AddTest(verifyPTPhase, true);
                }
            }
            catch (Exception e)
            {
                // Logs the method name together with the exception. The subtest is not added if
                // the exception came before AddTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }


            return bReturn;
        }

        /// <summary>
        /// Describes what waitforvalidMsgs waits for: a single Charge_Status element tied to
        /// BPP_CEP_RECEIVED. The two texts are shown to the operator while the packet is awaited
        /// and once it has been logged.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msges = new List<StatusMessageElement>();
            msges.Add(new StatusMessageElement(MsgType.Charge_Status, false, 1, AppFrameWork.MsgDecodedEnum.BPP_CEP_RECEIVED, null)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"

            });
            return new StatusMessage(msges, 1);
        }

    }
    /// <summary>
    /// Same power transfer duration check as the Center class. Keep the two in step.
    /// </summary>
    public class TD_10_2_1_Data_packet_content_East : iTestCase
    {

        /// <summary>
        /// Tester connection from GetTesterCommCfgObject, shared by all calls in this class.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// One helper per selected run; only index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region Interface member
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        public TD_10_2_1_Data_packet_content_East()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

            // Raised at construction, as in the Center class.
            testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            // Start and stop always happen as a pair, whatever the selection state.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 1, 1, CoilType.Untested);
                // Waits up to _10_MinutesDelay for the element from AddStatusMsgs, then collects
                // whatever was gathered.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;
            try
            {
                // An empty list (for example, an unselected test) falls through to an outright
                // FAIL.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; the result keeps its last value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
            return bReturn;

        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturn = false;
            QiDataResultsModel.QITestResult verifyPTPhase = new QiDataResultsModel.QITestResult("TD_10_2_1 : Verify Power Transfer Phase", 1);
            QiDataResultsModel.QITestResult estimatedPRPT = new QiDataResultsModel.QITestResult("TD_10_2_1 : Log Estimated Transmitted/Received Power Level pairs with 350mW", 2);
            try
            {
                // Null here skips the configuration lookup and the estimated power check.
                var mxPts = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.Control_Error);//last power transfer phase
                if (mxPts != null)
                {
                    var prevPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, mxPts.index);//last config phase
                    if (prevPhase != null)
                    {
                        // First Power_Control_Hold_off message in the configuration phase, or
                        // null.
                        var rp8pkt = prevPhase.qIMsgs.Find(x => x.msgType == MsgType.Power_Control_Hold_off);//any rp8 pkt
                        if (rp8pkt != null)
                        {
                            // Passes only when the gap is strictly above 60. A gap of 60.0 fails;
                            // 60.5 passes.
                            if (mxPts.qIMsgs.Last().dStopTime - rp8pkt.dStopTime > 60)
                            {
                                //pass
                                verifyPTPhase.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 1min");
                                verifyPTPhase.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                verifyPTPhase.UpdateTestDesc("PRx failed to stay Power Transfer Phase for atleast 1min");
                                verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                            }
                            //get response time
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(verifyPTPhase, rp8pkt.dStopTime, mxPts.qIMsgs.Last().dStopTime, "");
                        }
                        else
                        {
                            verifyPTPhase.UpdateTestDesc("TPT unable to log Configuration packet");
                            verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        verifyPTPhase.UpdateTestDesc("PRx unable to enter Configuration phase");
                        verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                    }
                    // Added whatever the result, before the estimated power pairs are checked
                    // against the same mxPts.
                    testobj.AddTest(verifyPTPhase, true);
                    QI_Helper.VerifyEstimatedPR_Pt(testCase, QiPktData, estimatedPRPT, null, null, mxPts);
                }
                else
                {
                    verifyPTPhase.UpdateTestDesc("TPT didn't logged atleast one RP8 packet");
                    verifyPTPhase.UpdateTestResult(TestResult.FAIL);

                    // Only this failed subtest is recorded when no power transfer phase is found.
                    testobj.AddTest(verifyPTPhase, true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }

            return bReturn;
        }

        /// <summary>
        /// Single Charge_Status element tied to BPP_CEP_RECEIVED; waitforvalidMsgs waits on it.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msges = new List<StatusMessageElement>();
            msges.Add(new StatusMessageElement(MsgType.Charge_Status, false, 1, AppFrameWork.MsgDecodedEnum.BPP_CEP_RECEIVED, null)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            });
            return new StatusMessage(msges, 1);
        }

    }

    /// <summary>
    /// Same power transfer duration check as the Center class, under the North name.
    /// </summary>
    public class TD_10_2_1_Data_packet_content_North : iTestCase
    {

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        #region Interface member
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        public TD_10_2_1_Data_packet_content_North()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

            // Sets the shared phase check flag when the object is created.
            testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            // Service start and stop bracket the optional capture.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 1, 1, CoilType.Untested);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Appends this run's capture. A repeat run adds an entry that is never validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Validates only the first capture.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // FAIL when nothing was captured.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
            return bReturn;

        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturn = false;
            QiDataResultsModel.QITestResult verifyPTPhase = new QiDataResultsModel.QITestResult("TD_10_2_1 : Verify Power Transfer Phase", 1);
            QiDataResultsModel.QITestResult estimatedPRPT = new QiDataResultsModel.QITestResult("TD_10_2_1 : Log Estimated Transmitted/Received Power Level pairs with 350mW", 2);
            try
            {
                // Null skips the rest of the timing and the estimated power check.
                var mxPts = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.Control_Error);//last power transfer phase
                if (mxPts != null)
                {
                    var prevPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, mxPts.index);//last config phase
                    if (prevPhase != null)
                    {
                        var rp8pkt = prevPhase.qIMsgs.Find(x => x.msgType == MsgType.Power_Control_Hold_off);//any rp8 pkt
                        if (rp8pkt != null)
                        {
                            // Strict comparison: a gap of exactly 60 fails.
                            if (mxPts.qIMsgs.Last().dStopTime - rp8pkt.dStopTime > 60)
                            {
                                //pass
                                verifyPTPhase.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 1min");
                                verifyPTPhase.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                verifyPTPhase.UpdateTestDesc("PRx failed to stay Power Transfer Phase for atleast 1min");
                                verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                            }
                            //get response time
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(verifyPTPhase, rp8pkt.dStopTime, mxPts.qIMsgs.Last().dStopTime, "");
                        }
                        else
                        {
                            verifyPTPhase.UpdateTestDesc("TPT unable to log Configuration packet");
                            verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        verifyPTPhase.UpdateTestDesc("PRx unable to enter Configuration phase");
                        verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                    }
                    // Recorded on all branches that found a power transfer phase.
                    testobj.AddTest(verifyPTPhase, true);
                    QI_Helper.VerifyEstimatedPR_Pt(testCase, QiPktData, estimatedPRPT, null, null, mxPts);
                }
                else
                {
                    // Reached only when mxPts is null.
                    verifyPTPhase.UpdateTestDesc("TPT didn't logged atleast one RP8 packet");
                    verifyPTPhase.UpdateTestResult(TestResult.FAIL);

                    testobj.AddTest(verifyPTPhase, true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }

            return bReturn;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msges = new List<StatusMessageElement>();
            // Same single Charge_Status element as the other three classes.
            msges.Add(new StatusMessageElement(MsgType.Charge_Status, false, 1, AppFrameWork.MsgDecodedEnum.BPP_CEP_RECEIVED, null)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            });
            return new StatusMessage(msges, 1);
        }
    }

    /// <summary>
    /// Same power transfer duration check as the Center class, under the South name.
    /// </summary>
    public class TD_10_2_1_Data_packet_content_South : iTestCase
    {

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        #region Interface member
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        public TD_10_2_1_Data_packet_content_South()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

            // Raised at construction, like the other three classes.
            testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the power transfer section only for a selected test.
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 1, 1, CoilType.Untested);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            // Stopped whether or not the test was selected.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Validates only the first captured helper.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
            return bReturn;

        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturn = false;
            QiDataResultsModel.QITestResult verifyPTPhase = new QiDataResultsModel.QITestResult("TD_10_2_1 : Verify Power Transfer Phase", 1);
            QiDataResultsModel.QITestResult estimatedPRPT = new QiDataResultsModel.QITestResult("TD_10_2_1 : Log Estimated Transmitted/Received Power Level pairs with 350mW", 2);
            try
            {
                var mxPts = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.Control_Error);//last power transfer phase
                if (mxPts != null)
                {
                    var prevPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, mxPts.index);//last config phase
                    if (prevPhase != null)
                    {
                        var rp8pkt = prevPhase.qIMsgs.Find(x => x.msgType == MsgType.Power_Control_Hold_off);//any rp8 pkt
                        if (rp8pkt != null)
                        {
                            // A gap of 65.0 passes; exactly 60 fails, because the comparison is
                            // strict.
                            if (mxPts.qIMsgs.Last().dStopTime - rp8pkt.dStopTime > 60)
                            {
                                //pass
                                verifyPTPhase.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 1min");
                                verifyPTPhase.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                verifyPTPhase.UpdateTestDesc("PRx failed to stay Power Transfer Phase for atleast 1min");
                                verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                            }
                            //get response time
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(verifyPTPhase, rp8pkt.dStopTime, mxPts.qIMsgs.Last().dStopTime, "");
                        }
                        else
                        {
                            verifyPTPhase.UpdateTestDesc("TPT unable to log Configuration packet");
                            verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        verifyPTPhase.UpdateTestDesc("PRx unable to enter Configuration phase");
                        verifyPTPhase.UpdateTestResult(TestResult.FAIL);
                    }
                    testobj.AddTest(verifyPTPhase, true);
                    // Checks the estimated power pairs in the same phase that was just timed.
                    QI_Helper.VerifyEstimatedPR_Pt(testCase, QiPktData, estimatedPRPT, null, null, mxPts);
                }
                else
                {
                    verifyPTPhase.UpdateTestDesc("TPT didn't logged atleast one RP8 packet");
                    verifyPTPhase.UpdateTestResult(TestResult.FAIL);

                    testobj.AddTest(verifyPTPhase, true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }

            return bReturn;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msges = new List<StatusMessageElement>();
            // The operator texts switch once the control error packet is logged.
            msges.Add(new StatusMessageElement(MsgType.Charge_Status, false, 1, AppFrameWork.MsgDecodedEnum.BPP_CEP_RECEIVED, null)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            });
            return new StatusMessage(msges, 1);
        }
    }
}
