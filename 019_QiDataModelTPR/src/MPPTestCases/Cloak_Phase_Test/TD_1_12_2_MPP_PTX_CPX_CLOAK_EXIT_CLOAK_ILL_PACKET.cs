/*
 * Three test-case classes run the same capture on an MPP CPX fixture, then check the recorded
 * messages for the same chain of phases. They differ only in what they expect right after the
 * cloak phase: _003 expects Ping messages in a Ping phase, _004 NegoReq messages in a Negotiation
 * phase, and _005 PTMulti_PPTMod messages in a 360 kHz phase. ExecuteTestcase starts the service,
 * drives the fixture with a lift-from-pad and a cycle action, waits for messages and stores them
 * in a QIvalidationhelper. ValidateTest must run afterwards, because it reads the first stored
 * helper and hands it to ValidateSubtest. ValidateSubtest walks the 360 kHz phase, the cloak
 * phase, the follow-up phase, the firmware assertion and the detach, and adds results to the
 * test's result object.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Linq;
using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    /// <summary>
    /// Expects exactly two Ping messages in a Ping phase after the cloak phase, then a firmware
    /// illegal-packet assertion, then a detach within the tTerminate limit.
    /// </summary>
    public class TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_003 : iTestCase
    {
        #region Private Members
        /// <summary>
        /// Obtained in the constructor from GetTesterCommCfgObject(false); every tester action and
        /// phase lookup in this class goes through it, including obj_MPPhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before ExecuteTestcase or ValidateTest, since both
        /// read TestId or TestResultObject from it without a null check.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Gains one helper per selected run of ExecuteTestcase; repeated runs append, but
        /// ValidateTest reads only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public Member
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates the helper list up front, so qIvalidationhelpers is non-null even when the case
        /// is never selected.
        /// </summary>
        public TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run for this TestId. The capture between them
        /// happens only when the case is selected, so an unselected case leaves the helper list
        /// empty. Pass or fail is not decided here; ValidateTest records the outcomes.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool TestSuccessful = false;
            ObjComm.Start_Service((int)testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType m_FixtureType = CoilType.MPP_PTU_CPX_Sequence;
                // All three classes start the same sequence with the same arguments; they differ
                // only in how ValidateSubtest reads the capture.
                ObjComm.startTestCase_MPP(3, m_FixtureType, MPP_TestCase_Phase.TD_1_9_x_1_11_x_MPP_PTX_CLOAK_EXIT_UNDEFINEDPACKET_POST_CLOAK_IDENTIFICATION_PHASE, true, true);

                // The lift and the cycle run in this order, and both return before the message
                // wait below begins.
                ObjComm.Pol_UserInteractions(TestAction.LiftFromPad, CoilType.Primary, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Cycle, m_FixtureType, true, true);
                // Reads iFWmsupdateCount at this moment, after both interactions, and passes it
                // with an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Tags the collected messages as subtest 1 for this fixture type; ValidateSubtest
                // later reads their QIPhaseControl and FWassersionMsgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestSubTest1, m_FixtureType));
            }
            ObjComm.Stop_Service((int)testCase.TestId);
            return TestSuccessful;
        }
        /// <summary>
        /// Requires a prior selected ExecuteTestcase. With an empty helper list, the [0] index
        /// throws ArgumentOutOfRangeException here, outside the try in ValidateSubtest. Results
        /// land on testCase.TestResultObject; the returned flag is not derived from them.
        /// </summary>
        public bool ValidateTest()
        {
            bool pass = false;
            QITestResult SubtestObj = testCase.TestResultObject;
            ValidateSubtest(SubtestObj, qIvalidationhelpers[0]);
            return pass;
        }
        /// <summary>
        /// Each check is nested inside the previous one, so it runs only when the earlier checks
        /// found their data. One closing result is added where the chain stops: tr1, tr2 or tr3 as
        /// NotTested when a sequence is missing, tr3 as FAIL without the assertion, or tr4 as PASS
        /// or FAIL. tr2 is added as PASS before the later checks run.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool pass = false;

            try
            {
                // tr1 is added only when the 360 kHz phase is missing; on success no result is
                // recorded for it.
                QITestResult tr1 = new QITestResult("TD_1_12_2: Verify Power Transfer Phase", 1);
                QITestResult tr2 = new QITestResult("TD_1_12_2: Verify Cloak Phase", 2);
                QITestResult tr3 = new QITestResult("TD_1_12_2: Verify Illegal Packet", 3);
                QITestResult tr4 = new QITestResult("TD_1_12_2: Verify tTerminate", 3);

                // Searched from index 0 with QppMsg; when it is absent, no later check runs.
                var PTxThreeSixtyPhase_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ThreeHundredSixtyKHzPhase, 0, 0, MsgType.QppMsg);
                if (PTxThreeSixtyPhase_o != null)
                {
                    // Also searched from index 0, so it does not depend on where the 360 kHz phase
                    // was found.
                    var Phase2_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, 0, 0, MsgType.Autonomous);
                    if (Phase2_o != null)
                    {
                        tr2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(tr2);

                        // Given the cloak phase's index, so this lookup is chained after the cloak
                        // phase rather than searching from the start.
                        var PTxPingPhase_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, Phase2_o.index, 2, MsgType.Ping);
                        // Fetched here but tested only after the Ping count check, so a missing
                        // assertion is reported only when both Ping messages were found.
                        var IllegalPacket_o = QiPktData.FWassersionMsgs.Find(x => x.msgType == AssersionMsg.MessageTypeAssersion.IlligalpacketsAfterInActivityPhase_CLOAKMODE);

                        if (PTxPingPhase_o != null)
                        {
                            // Every Ping message in the found phase is counted; one or three of
                            // them both lead to the NotTested branch.
                            var PTxIllegalBytes_o = PTxPingPhase_o.qIMsgs.FindAll(x => x.msgType == MsgType.Ping);
                            if (PTxIllegalBytes_o.Count == 2)
                            {
                                // Without the firmware assertion, the illegal packet check (tr3)
                                // is recorded as a fail.
                                if (IllegalPacket_o != null)
                                {
                                    // Chained from the Ping phase's index, so the detach is looked
                                    // for after that phase.
                                    var PTxDetach_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Detach, PTxPingPhase_o.index, 0, MsgType.QI_REMOVED);
                                    if (PTxDetach_o != null)
                                    {
                                        // tTerminate is the QI_REMOVED stop time minus the stop
                                        // time of the last of the two Ping messages. If the detach
                                        // phase holds no QI_REMOVED message, Find returns null and
                                        // the dereference throws; the catch below logs it and no
                                        // tr4 is added.
                                        var tTerminate = PTxDetach_o.qIMsgs.Find(x => x.msgType == MsgType.QI_REMOVED).dStopTime - PTxIllegalBytes_o.Last().dStopTime;
                                        // 0.028 matches the 28 ms in the descriptions, so stop
                                        // times are compared in seconds. The check is inclusive.
                                        // Example: the last Ping stops at 1.500 and QI_REMOVED at
                                        // 1.520, which gives 0.020 and a PASS; QI_REMOVED at 1.530
                                        // gives 0.030 and a FAIL.
                                        if (tTerminate <= 0.028)
                                        {
                                            tr4.UpdateTestResult(TestResult.PASS);
                                            // The description carries the last Ping's own stop
                                            // time formatted in microseconds, and the mapping call
                                            // ties tr4 to that message.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tr4, PTxIllegalBytes_o.Last(), "Measured tTerminate is within limit[<28ms], Measured at " + StaticHelpers.FormatTime(PTxIllegalBytes_o.Last().dStopTime, Units.microSecond));
                                            testobj.AddTest(tr4);
                                        }
                                        else
                                        {
                                            tr4.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tr4, PTxIllegalBytes_o.Last(), "Measured tTerminate is not within limit[<28ms], Measured at " + StaticHelpers.FormatTime(PTxIllegalBytes_o.Last().dStopTime, Units.microSecond));
                                            testobj.AddTest(tr4);
                                        }
                                    }
                                    else
                                    {
                                        // A missing detach after the assertion counts as FAIL
                                        // rather than NotTested, since the earlier sequence was
                                        // present.
                                        tr4.UpdateTestResult(TestResult.FAIL);
                                        tr4.UpdateTestDesc("PTx failed to detach after sending Illegal packet");
                                        testobj.AddTest(tr4);
                                    }                                    
                                }
                                else
                                {
                                    tr3.UpdateTestResult(TestResult.FAIL);
                                    tr3.UpdateTestDesc("PTx is failed to enter into ping phase after sending Illegal packet");
                                    testobj.AddTest(tr3);
                                }
                            }
                            else
                            {
                                // A Ping count other than two marks the stimulus as not found, so
                                // the case is NotTested rather than failed.
                                tr3.UpdateTestResult(TestResult.NotTested);
                                tr3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
                                testobj.AddTest(tr3);
                            }
                        }
                        else
                        {
                            // The Ping phase itself was not found after cloak, so tr3 is
                            // NotTested.
                            tr3.UpdateTestResult(TestResult.NotTested);
                            tr3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
                            testobj.AddTest(tr3);
                        }
                    }
                    else
                    {
                        // Without the cloak phase, nothing after it is checked and only tr2 is
                        // recorded.
                        tr2.UpdateTestResult(TestResult.NotTested);
                        tr2.UpdateTestDesc("Cloak phase sequence was not found, Verify setup and rerun");
                        testobj.AddTest(tr2);

                    }
                }
                else
                {
                    tr1.UpdateTestResult(TestResult.NotTested);
                    tr1.UpdateTestDesc("360KHz sequence PTphase was not found, Verify setup and rerun");
                    testobj.AddTest(tr1);
                }
            }
            catch (Exception exp)
            {
                // Any exception is logged and swallowed: results already added stay on testobj,
                // and later ones are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + exp.ToString());
            }

            return pass;
        }

        #endregion
    }
    /// <summary>
    /// Same flow as _003, but after the cloak phase it expects a Negotiation phase with exactly two
    /// NegoReq messages.
    /// </summary>
    public class TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_004 : iTestCase
    {
        #region Private Members
        /// <summary>
        /// Same role as in _003: the tester access shared by execution and validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public Member
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts with an empty helper list, as in _003.
        /// </summary>
        public TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Runs the same capture as _003 with identical arguments; only ValidateSubtest differs.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool TestSuccessful = false;
            ObjComm.Start_Service((int)testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType m_FixtureType = CoilType.MPP_PTU_CPX_Sequence;
                ObjComm.startTestCase_MPP(3, m_FixtureType, MPP_TestCase_Phase.TD_1_9_x_1_11_x_MPP_PTX_CLOAK_EXIT_UNDEFINEDPACKET_POST_CLOAK_IDENTIFICATION_PHASE, true, true);

                ObjComm.Pol_UserInteractions(TestAction.LiftFromPad, CoilType.Primary, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Cycle, m_FixtureType, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestSubTest1, m_FixtureType));
            }
            ObjComm.Stop_Service((int)testCase.TestId);
            return TestSuccessful;
        }
        /// <summary>
        /// Needs a helper from a selected ExecuteTestcase; an empty list throws on [0] before any
        /// result is added.
        /// </summary>
        public bool ValidateTest()
        {
            bool pass = false;
            QITestResult SubtestObj = testCase.TestResultObject;
            ValidateSubtest(SubtestObj, qIvalidationhelpers[0]);
            return pass;
        }
        /// <summary>
        /// The result chain matches _003: tr1, tr2 or tr3 as NotTested for missing sequences, tr3
        /// as FAIL without the assertion, tr4 for the detach timing.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool pass = false;

            try
            {
                QITestResult tr1 = new QITestResult("TD_1_12_2: Verify Power Transfer Phase", 1);
                QITestResult tr2 = new QITestResult("TD_1_12_2: Verify Cloak Phase", 2);
                QITestResult tr3 = new QITestResult("TD_1_12_2: Verify Illegal Packet", 3);
                QITestResult tr4 = new QITestResult("TD_1_12_2: Verify tTerminate", 3);

                var PTxThreeSixtyPhase_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ThreeHundredSixtyKHzPhase, 0, 0, MsgType.QppMsg);
                if (PTxThreeSixtyPhase_o != null)
                {
                    // The cloak lookup is unchanged from _003 and still starts at index 0.
                    var Phase2_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, 0, 0, MsgType.Autonomous);
                    if (Phase2_o != null)
                    {
                        tr2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(tr2);

                        // The change from _003: PTxPingPhase_o here holds a Negotiation phase
                        // chained after the cloak index and matched by NegoReq.
                        var PTxPingPhase_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, Phase2_o.index, 2, MsgType.NegoReq);
                        var IllegalPacket_o = QiPktData.FWassersionMsgs.Find(x => x.msgType == AssersionMsg.MessageTypeAssersion.IlligalpacketsAfterInActivityPhase_CLOAKMODE);

                        if (PTxPingPhase_o != null)
                        {
                            // Exactly two NegoReq messages are required; the last one's stop time
                            // starts the tTerminate measurement.
                            var PTxIllegalBytes_o = PTxPingPhase_o.qIMsgs.FindAll(x => x.msgType == MsgType.NegoReq);
                            if (PTxIllegalBytes_o.Count == 2)
                            {
                                if (IllegalPacket_o != null)
                                {
                                    // Chained from the Negotiation phase's index, so the detach
                                    // must come after it.
                                    var PTxDetach_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Detach, PTxPingPhase_o.index, 0, MsgType.QI_REMOVED);
                                    if (PTxDetach_o != null)
                                    {
                                        // A detach phase without a QI_REMOVED message makes Find
                                        // return null; the resulting exception ends up in the
                                        // catch below.
                                        var tTerminate = PTxDetach_o.qIMsgs.Find(x => x.msgType == MsgType.QI_REMOVED).dStopTime - PTxIllegalBytes_o.Last().dStopTime;
                                        // Inclusive 28 ms bound in seconds. Example: last NegoReq
                                        // at 2.000 and QI_REMOVED at 2.025 gives 0.025 and a PASS;
                                        // QI_REMOVED at 2.040 gives 0.040 and a FAIL.
                                        if (tTerminate <= 0.028)
                                        {
                                            tr4.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tr4, PTxIllegalBytes_o.Last(), "Measured tTerminate is within limit[<28ms], Measured at " + StaticHelpers.FormatTime(PTxIllegalBytes_o.Last().dStopTime, Units.microSecond));
                                            testobj.AddTest(tr4);
                                        }
                                        else
                                        {
                                            tr4.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tr4, PTxIllegalBytes_o.Last(), "Measured tTerminate is not within limit[<28ms], Measured at " + StaticHelpers.FormatTime(PTxIllegalBytes_o.Last().dStopTime, Units.microSecond));
                                            testobj.AddTest(tr4);
                                        }
                                    }
                                    else
                                    {
                                        // The assertion was seen but no detach followed, so tr4
                                        // fails.
                                        tr4.UpdateTestResult(TestResult.FAIL);
                                        tr4.UpdateTestDesc("PTx failed to detach after sending Illegal packet");
                                        testobj.AddTest(tr4);
                                    }                                    
                                }
                                else
                                {
                                    // With no firmware assertion, the illegal packet check (tr3)
                                    // is added as a fail.
                                    tr3.UpdateTestResult(TestResult.FAIL);
                                    tr3.UpdateTestDesc("PTx is failed to enter into ping phase after sending Illegal packet");
                                    testobj.AddTest(tr3);
                                }
                            }
                            else
                            {
                                // Any NegoReq count other than two is treated as setup-related and
                                // yields NotTested.
                                tr3.UpdateTestResult(TestResult.NotTested);
                                tr3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
                                testobj.AddTest(tr3);
                            }
                        }
                        else
                        {
                            tr3.UpdateTestResult(TestResult.NotTested);
                            tr3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
                            testobj.AddTest(tr3);
                        }
                    }
                    else
                    {
                        // No cloak phase means tr2 is the only result added.
                        tr2.UpdateTestResult(TestResult.NotTested);
                        tr2.UpdateTestDesc("Cloak phase sequence was not found, Verify setup and rerun");
                        testobj.AddTest(tr2);

                    }
                }
                else
                {
                    // Without the 360 kHz phase, even tr2 is never created in the results.
                    tr1.UpdateTestResult(TestResult.NotTested);
                    tr1.UpdateTestDesc("360KHz sequence PTphase was not found, Verify setup and rerun");
                    testobj.AddTest(tr1);
                }
            }
            catch (Exception exp)
            {
                // Logged and swallowed; partial results stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + exp.ToString());
            }

            return pass;
        }

        #endregion
    }
    /// <summary>
    /// Same flow as _003 and _004, but after the cloak phase it expects another 360 kHz phase
    /// holding exactly two PTMulti_PPTMod messages.
    /// </summary>
    public class TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_005 : iTestCase
    {
        #region Private Members
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public Member
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Public Methods
        public TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_005()
        {
            // The tester object and empty helper list are set up the same way as in the other two
            // classes.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The capture is identical to the other classes; only the message type checked in
        /// ValidateSubtest changes.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool TestSuccessful = false;
            ObjComm.Start_Service((int)testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType m_FixtureType = CoilType.MPP_PTU_CPX_Sequence;
                ObjComm.startTestCase_MPP(3,m_FixtureType, MPP_TestCase_Phase.TD_1_9_x_1_11_x_MPP_PTX_CLOAK_EXIT_UNDEFINEDPACKET_POST_CLOAK_IDENTIFICATION_PHASE, true, true);

                ObjComm.Pol_UserInteractions(TestAction.LiftFromPad, CoilType.Primary, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Cycle, m_FixtureType, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestSubTest1, m_FixtureType));
            }
            ObjComm.Stop_Service((int)testCase.TestId);
            return TestSuccessful;
        }
        public bool ValidateTest()
        {
            bool pass = false;
            QITestResult SubtestObj = testCase.TestResultObject;
            // Reads the first helper only; an empty list throws ArgumentOutOfRangeException here.
            ValidateSubtest(SubtestObj, qIvalidationhelpers[0]);
            return pass;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool pass = false;

            try
            {
                QITestResult tr1 = new QITestResult("TD_1_12_2: Verify Power Transfer Phase", 1);
                QITestResult tr2 = new QITestResult("TD_1_12_2: Verify Cloak Phase", 2);
                QITestResult tr3 = new QITestResult("TD_1_12_2: Verify Illegal Packet", 3);
                QITestResult tr4 = new QITestResult("TD_1_12_2: Verify tTerminate", 3);

                // This first 360 kHz search starts at index 0 and matches QppMsg.
                var PTxThreeSixtyPhase_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ThreeHundredSixtyKHzPhase, 0, 0, MsgType.QppMsg);
                if (PTxThreeSixtyPhase_o != null)
                {
                    var Phase2_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, 0, 0, MsgType.Autonomous);
                    if (Phase2_o != null)
                    {
                        tr2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(tr2);

                        // Searches the same phase type again, but chained after the cloak index
                        // and matched by PTMulti_PPTMod, so it finds a later 360 kHz phase than
                        // the lookup above.
                        var PTxPPPhase_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ThreeHundredSixtyKHzPhase, Phase2_o.index, 2, MsgType.PTMulti_PPTMod);
                        var IllegalPacket_o = QiPktData.FWassersionMsgs.Find(x => x.msgType == AssersionMsg.MessageTypeAssersion.IlligalpacketsAfterInActivityPhase_CLOAKMODE);

                        if (PTxPPPhase_o != null)
                        {
                            // Every PTMulti_PPTMod message in that later phase is counted; exactly
                            // two are required.
                            var PTxIllegalBytes_o = PTxPPPhase_o.qIMsgs.FindAll(x => x.msgType == MsgType.PTMulti_PPTMod);
                            if (PTxIllegalBytes_o.Count == 2)
                            {
                                if (IllegalPacket_o != null)
                                {
                                    // Chained from the later 360 kHz phase's index.
                                    var PTxDetach_o = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Detach, PTxPPPhase_o.index, 0, MsgType.QI_REMOVED);
                                    if (PTxDetach_o != null)
                                    {
                                        // Measured from the last PTMulti_PPTMod stop time to the
                                        // QI_REMOVED stop time; a missing QI_REMOVED throws and is
                                        // caught below.
                                        var tTerminate = PTxDetach_o.qIMsgs.Find(x => x.msgType == MsgType.QI_REMOVED).dStopTime - PTxIllegalBytes_o.Last().dStopTime;
                                        // Example: last PTMulti_PPTMod at 0.900 and QI_REMOVED at
                                        // 0.915 gives 0.015 and a PASS; QI_REMOVED at 0.950 gives
                                        // 0.050 and a FAIL.
                                        if (tTerminate <= 0.028)
                                        {
                                            tr4.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tr4, PTxIllegalBytes_o.Last(), "Measured tTerminate is within limit[<28ms], Measured at " + StaticHelpers.FormatTime(PTxIllegalBytes_o.Last().dStopTime, Units.microSecond));
                                            testobj.AddTest(tr4);
                                        }
                                        else
                                        {
                                            tr4.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tr4, PTxIllegalBytes_o.Last(), "Measured tTerminate is not within limit[<28ms], Measured at " + StaticHelpers.FormatTime(PTxIllegalBytes_o.Last().dStopTime, Units.microSecond));
                                            testobj.AddTest(tr4);
                                        }
                                    }
                                    else
                                    {
                                        // Assertion present but no detach found, so tr4 is
                                        // recorded as FAIL.
                                        tr4.UpdateTestResult(TestResult.FAIL);
                                        tr4.UpdateTestDesc("PTx failed to detach after sending Illegal packet");
                                        testobj.AddTest(tr4);
                                    }                                    
                                }
                                else
                                {
                                    // With no firmware assertion, the illegal packet check (tr3)
                                    // is added as a fail.
                                    tr3.UpdateTestResult(TestResult.FAIL);
                                    tr3.UpdateTestDesc("PTx is failed to enter into ping phase after sending Illegal packet");
                                    testobj.AddTest(tr3);
                                }
                            }
                            else
                            {
                                // A PTMulti_PPTMod count other than two gives NotTested.
                                tr3.UpdateTestResult(TestResult.NotTested);
                                tr3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
                                testobj.AddTest(tr3);
                            }
                        }
                        else
                        {
                            // No later 360 kHz phase after cloak also gives NotTested for tr3.
                            tr3.UpdateTestResult(TestResult.NotTested);
                            tr3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
                            testobj.AddTest(tr3);
                        }
                    }
                    else
                    {
                        // Missing cloak phase stops the chain here with tr2 NotTested.
                        tr2.UpdateTestResult(TestResult.NotTested);
                        tr2.UpdateTestDesc("Cloak phase sequence was not found, Verify setup and rerun");
                        testobj.AddTest(tr2);

                    }
                }
                else
                {
                    // The initial 360 kHz phase is missing, so tr1 is the only result.
                    tr1.UpdateTestResult(TestResult.NotTested);
                    tr1.UpdateTestDesc("360KHz sequence PTphase was not found, Verify setup and rerun");
                    testobj.AddTest(tr1);
                }
            }
            catch (Exception exp)
            {
                // Logged and swallowed, so ValidateTest still returns normally after a failure
                // inside the chain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + exp.ToString());
            }

            return pass;
        }

        #endregion
    }
}
