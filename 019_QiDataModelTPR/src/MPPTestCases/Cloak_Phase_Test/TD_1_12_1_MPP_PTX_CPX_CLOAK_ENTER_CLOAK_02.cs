/*
 * Drives one MPP cloak-phase test run on a tester through a shared communication object, then
 * judges the captured Qi packet trace. ExecuteTestcase starts telemetry and sends a set-registers
 * start command for a source-simulator coil. It asks the operator to remove and place the coil,
 * waits for firmware messages, and stores the parsed messages as a validation helper. ValidateTest
 * passes the first stored helper to ValidateSubtest, which walks the trace phases in order: the
 * SRQ/cloak request, an EOP carrying a cloak reason, then tTerminate and tCloak timing for each
 * EOP. Each check adds a sub-result to the test's result object, so ExecuteTestcase must run
 * before ValidateTest.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    /// <summary>
    /// Implements iTestCase so the framework can assign testCase and then call ExecuteTestcase
    /// followed by ValidateTest.
    /// </summary>
    public class TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_02 : iTestCase
    {

        /// <summary>
        /// Tester communication object. It drives the hardware and, through obj_MPPhelper, searches
        /// the captured phases during validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Supplies the test id for starting and stopping telemetry, and the result object that
        /// receives every sub-result; it must be set before either run method is called.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// The setter lets a caller replace the communication object obtained in the constructor.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Holds one helper per executed run; ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Gets the tester configuration through its static accessor and starts with an empty
        /// helper list, so there is nothing to validate until ExecuteTestcase adds an entry.
        /// </summary>
        public TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_02()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Telemetry starts before the selection check and stops after it, so an unselected test
        /// still opens and closes its service but stores no helper.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            //Start Service Telemetry
            ObjComm.Start_Service(testCase.TestId);
            //Validate if test case is selected or not.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The same coil type goes to the start command, the placement prompt and the
                // stored helper, so changing it here changes all three.
                CoilType ct = CoilType.SOURCE_SIMULATOR;
                // Two expected register bytes, passed in this order with the set-registers
                // command.
                List<byte> bExpectedRegValues = new List<byte>();
                bExpectedRegValues.Add(0x18);
                bExpectedRegValues.Add(0x04);
                //Start the MPP test case and pass the parameters
                ObjComm.startTestCase_MPP((byte)CmdID.ID_GUI_SET_REGISTERS, ct,
                    MPP_TestCase_Phase.Cloak_Phase, true, true, bExpectedRegValues, 0, 0, false);

                //Wait for user to place the corresponding coil
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.SOURCE_SIMULATOR);
                // Operator prompts run in sequence after the test is started: remove the simulator
                // first, then place the coil.
                ObjComm.Pol_UserInteractions(TestAction.PLACE, ct);

                //wait for test case timeout and packets to be parsed for FW messages
                ObjComm.waitforvalidMsgs((int)_TestCaseTimeout.Less30Sec, (int)TestState_MPP.TestCaseComplete, ObjComm.iFWmsupdateCount,
                    new StatusMessage(new List<StatusMessageElement>(), 0));

                //for local usage
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE, ct));
            }
            //Stop the Telemetry Service
            ObjComm.Stop_Service(testCase.TestId);
            return bRetValue;
        }

        /// <summary>
        /// Needs at least one helper in the list. If ExecuteTestcase skipped an unselected test,
        /// the list is empty and indexing the first entry throws ArgumentOutOfRangeException here,
        /// outside ValidateSubtest's try block.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetValue = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return bRetValue;
        }

        /// <summary>
        /// Works as a chain: each later check runs only if the earlier one passed. The first
        /// missing packet or wrong value records an ERRORED sub-result with a rerun hint, and
        /// validation goes no further. Sub-results are added to testobj only when reached, so a
        /// trace that fails the first check holds just sub-result 1.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retval = false;
            // Ids 1 to 5 fix the order of sub-results in the report. Inside the loop, tTerminate
            // and tCloak are recreated with the same ids and shorter names.
            QITestResult ResultSRQcloak = new QITestResult("TD_1_12_1: Verify SRQ/cloakl delay", 1);
            QITestResult EOPWithCloak = new QITestResult("TD_1_12_1: Verify EOP packet with Cloak: Coex Mitigation", 2);
            QITestResult PTxRemovePower = new QITestResult("TD_1_12_1: Verify PTx removes power signal after EOP/cloak", 3);
            QITestResult tTerminate = new QITestResult("TD_1_12_1: Verify tTerminate", 4);
            QITestResult tCloak = new QITestResult("TD_1_12_1: Verify tCloak", 5);
            try
            {

                // Picks the cloak phase matched by phase type and SRQ_COEX_TS_MSG; a null result
                // means the expected message sequence never appeared in the trace.
                QIPhaseControl Cloakphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase,
                                                                                         0, 0, MsgType.SRQ_COEX_TS_MSG, 1);
                if (Cloakphase != null)
                {
                    //Get last SRQ/cloak packet
                    QIMsg msg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Cloakphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 0xF5, -1);
                    // msg is the last Specific_Request with request code 0xF5 in the cloak phase,
                    // so only the most recent such request counts.
                    if (msg != null)
                    {
                        // The delay comes from the Time_Cloak_x100ms element, and its decoded
                        // value, not its raw parameter, is compared.
                        QIMsgElement Mel = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Time_Cloak_x100ms);
                        if (Mel != null)
                        {
                            double value = Mel.DecodedVal;
                            // Exact equality: a decoded 0.5 passes and is reported as 500 ms,
                            // while 0.4 or 0.6 goes to the ERRORED branch rather than FAIL.
                            if (value == 0.5) //Should reset to 0.5 
                            {
                                ResultSRQcloak.UpdateTestResult(TestResult.PASS);
                                // Maps the pass to the request packet and reports its start time
                                // in milliseconds.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResultSRQcloak, msg, "SRQ/Cloakl packet with 500ms delay configuration was found at " +
                                     StaticHelpers.FormatTime(msg.dStartTime, Units.MILLI));
                                testobj.AddTest(ResultSRQcloak);

                                //Cloak enter cloak only settings.
                                QIPhaseControl power = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_power, 0,
                                                                                                0, MsgType.SRQ_COEX_TS_MSG, 0);

                                // The power phase is searched across all phases rather than inside
                                // the cloak phase found above, and the last selector argument is 0
                                // here instead of 1.
                                if (power != null)
                                {
                                    QIMsg eopwithcloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(power.qIMsgs, MsgType.SRQ_EOP_MSG, MsgDecodedEnum.Time_Cloak, -1);
                                    if (eopwithcloak != null)
                                    {
                                        QIMsgElement Mel2 = eopwithcloak.iMsgElements.GetMsgElement(MsgDecodedEnum.Time_Cloak);
                                        // Accepts only a raw parameter value of 4, whereas the SRQ
                                        // check used the decoded value. A missing element or any
                                        // other value is recorded as ERRORED.
                                        if (Mel2 != null && Mel2.ParamValue == 4)
                                        {
                                            EOPWithCloak.UpdateTestResult(TestResult.PASS);
                                            // Maps sub-result 2 to the EOP packet so the report
                                            // points at where the cloak reason was seen.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EOPWithCloak, eopwithcloak, "EOP with Cloak:Coex Mitigation was found at " +
                                                StaticHelpers.FormatTime(eopwithcloak.dStartTime, Units.MILLI));
                                            testobj.AddTest(EOPWithCloak);

                                            // Collects every Negotiation_power phase that contains
                                            // an EOP, in list order, so each EOP gets its own
                                            // tTerminate and tCloak pair.
                                            List<QIPhaseControl> qIPhase_CloakPhase_list = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Negotiation_power &&
                                                        x.qIMsgs.Find(y => y.msgType == MsgType.SRQ_EOP_MSG) != null);
                                            if (qIPhase_CloakPhase_list != null)
                                            {
                                                // Each pass measures from one EOP to the
                                                // renegotiation before the next power phase. The
                                                // loop stops at the first pass that lacks an EOP, a
                                                // later power phase, or a ping phase before it, and
                                                // later EOPs are then not measured.
                                                for (int i = 0; i < qIPhase_CloakPhase_list.Count; i++)
                                                {
                                                    // Fresh result objects are needed on every pass
                                                    // because each pass adds its own pair to testobj.
                                                    tTerminate = new QITestResult("Verify tTerminate", 4);
                                                    tCloak = new QITestResult("Verify tCloak", 5);
                                                    //Find EOP of each Cloak phase 
                                                    QIMsg cloakEOPmsg = qIPhase_CloakPhase_list[i].qIMsgs.Find(c => c.msgType == MsgType.SRQ_EOP_MSG);
                                                    if (cloakEOPmsg != null)
                                                    {
                                                        //Get Response to EOP
                                                        QIMsg cloakEOPmsgResp0 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_CloakPhase_list[i].qIMsgs, cloakEOPmsg,
                                                                                                                            MsgDecodedEnum.Cloak_Enabled);
                                                        // The next power phase is the first
                                                        // Negotiation_power phase with a higher index,
                                                        // whether or not it contains an EOP.
                                                        QIPhaseControl nextEOPPhase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Negotiation_power &&
                                         x.index > qIPhase_CloakPhase_list[i].index);

                                                        //There's another EOP
                                                        if (nextEOPPhase != null)
                                                        {
                                                            // The last ping phase before that power phase bounds
                                                            // the cloak. The start time of its
                                                            // PCH_RENEGOTIATE_TOP message is the end point for
                                                            // tCloak.
                                                            QIPhaseControl nextEOPPhase_prev = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Ping_Phase && x.index < nextEOPPhase.index);
                                                            if (nextEOPPhase_prev != null)
                                                            {
                                                                QIMsg nextEOPMsg_prev = nextEOPPhase_prev.qIMsgs.Find(u => u.msgType == MsgType.PCH_RENEGOTIATE_TOP);
                                                            
                                                                double delta = -1;
                                                                // With a Cloak_Enabled response to the EOP, both
                                                                // timings start at the response's stop time. Without
                                                                // one, only tCloak is measured, starting at the
                                                                // EOP's own stop time.
                                                                if (cloakEOPmsgResp0 != null)
                                                                {
                                                                    // Detach is searched from the current EOP phase's
                                                                    // index onward, so a detach belonging to an earlier
                                                                    // cycle is not matched.
                                                                    QIPhaseControl phaseDetach = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                                                                        Phase_Type.Detach, qIPhase_CloakPhase_list[i].index,
                                                                        0, MsgType.PCH_TIMEOUT_TX_CPX_ERROR, 0);
                                                                    if (phaseDetach != null)
                                                                    {
                                                                        QIMsg detachmsg = phaseDetach.qIMsgs.Find(v => v.msgType == MsgType.PCH_TIMEOUT_TX_CPX_ERROR);
                                                                        //TD 1.8.5.3  ERR_TX_T_TERMINATE
                                                                        double detachTime1 = detachmsg.dStartTime - cloakEOPmsgResp0.dStopTime;
                                                                        // Inclusive limit of 0.028. Example: the response
                                                                        // stops at 2.000 and the detach error starts at
                                                                        // 2.020, giving 0.020, which passes; a start of
                                                                        // 2.030 gives 0.030, which fails.
                                                                        if (detachTime1 <= 0.028)
                                                                            tTerminate.UpdateTestResult(TestResult.PASS);
                                                                        else
                                                                            tTerminate.UpdateTestResult(TestResult.FAIL);
                                                                        // Maps tTerminate to the detach packet and to the
                                                                        // interval from the response stop to the detach
                                                                        // start.
                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tTerminate, detachmsg.GlobalPktIndex,
                                                                        cloakEOPmsgResp0.dStopTime,
                                                                   detachmsg.dStartTime, "Measured tTerminate at " + StaticHelpers.FormatTime(detachmsg.dStartTime, Units.MILLI) +
                                                                                          " is " + StaticHelpers.FormatTime(detachTime1, Units.MILLI));
                                                                        testobj.AddTest(tTerminate);
                                                                    }
                                                                    else
                                                                    {
                                                                        // A missing detach marks tTerminate ERRORED, but the
                                                                        // same pass still goes on to measure tCloak.
                                                                        tTerminate.UpdateTestResult(TestResult.TEST_RESULT_ERRORED);
                                                                        tTerminate.UpdateTestDesc("Detach after EOP/cloak was not found, Verify setup and rerun", -1);
                                                                        testobj.AddTest(tTerminate);
                                                                    }
                                                                    //Get Time difference between EOP and Cloak
                                                                    delta = nextEOPMsg_prev.dStartTime - cloakEOPmsgResp0.dStopTime;
                                                                    //Verify time difference between EOP and Cloak
                                                                    if (delta >= 0.475 && delta <= 0.525)
                                                                        tCloak.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                        tCloak.UpdateTestResult(TestResult.FAIL);
                                                                    // Maps tCloak to the renegotiation packet and to the
                                                                    // span from the response stop to the renegotiation
                                                                    // start.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tCloak, nextEOPMsg_prev.GlobalPktIndex,
                                                                        cloakEOPmsgResp0.dStopTime, nextEOPMsg_prev.dStartTime,
                                                                        "Measured tCloak between EOP end time " + StaticHelpers.FormatTime(cloakEOPmsgResp0.dStopTime, Units.MILLI) +
                                                                        " and next EOP start time " + StaticHelpers.FormatTime(nextEOPMsg_prev.dStartTime, Units.MILLI) +
                                                                        " is " + StaticHelpers.FormatTime(delta, Units.MILLI));
                                                                    testobj.AddTest(tCloak);
                                                                }
                                                                else //Between tcloaks of different cloak phases 
                                                                {
                                                                    // Uses the same inclusive window as the response
                                                                    // branch, 0.475 to 0.525, which is 0.5 ± 0.025 in
                                                                    // timestamp units. Example: EOP stop 1.200 and
                                                                    // renegotiate start 1.710 give 0.510, which passes;
                                                                    // a start of 1.730 gives 0.530, which fails.
                                                                    delta = nextEOPMsg_prev.dStartTime - cloakEOPmsg.dStopTime;//Cloak phase start time
                                                                                                                               //Verify time difference between EOP and Cloak
                                                                    if (delta >= 0.475 && delta <= 0.525)
                                                                        tCloak.UpdateTestResult
                                                                            (TestResult.PASS);
                                                                    else
                                                                        tCloak.UpdateTestResult
                                                                            (TestResult.FAIL);
                                                                    // Here the reported start of the span is the EOP's
                                                                    // own stop time, because no response was found.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tCloak, nextEOPMsg_prev.GlobalPktIndex,
                                                                        nextEOPMsg_prev.dStartTime, cloakEOPmsg.dStopTime,
                                                                        "Measured tCloak between EOP end time " + StaticHelpers.FormatTime(cloakEOPmsg.dStopTime, Units.MILLI) +
                                                                        " and next EOP start time " + StaticHelpers.FormatTime(nextEOPMsg_prev.dStartTime, Units.MILLI) +
                                                                        " is " + StaticHelpers.FormatTime(delta, Units.MILLI));
                                                                    testobj.AddTest(tCloak);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // With no ping phase before the next power phase
                                                                // there is no end point for tCloak, so the
                                                                // measurement loop ends.
                                                                break;
                                                            }
                                                        }
                                                        //Any further EOPS not found
                                                        else
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    else //No EOP found break
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            //Cloak phase EOP packets with expected count not found
                                            else
                                            {
                                                EOPWithCloak.UpdateTestResult(TestResult.TEST_RESULT_ERRORED);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EOPWithCloak, eopwithcloak,
                                                    "Cloak phase EOP packets with expected count not found, verify setup and rerun");
                                                testobj.AddTest(EOPWithCloak);
                                            }
                                        }
                                        else //Failed
                                        {
                                            // Reached when the EOP lacks the Time_Cloak element or
                                            // carries a value other than 4.
                                            EOPWithCloak.UpdateTestResult(TestResult.TEST_RESULT_ERRORED);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EOPWithCloak, eopwithcloak,
                                           "EOP packet doesn't contains Cloak:Coex Mitigation " + StaticHelpers.FormatTime(eopwithcloak.dStartTime, Units.MILLI) + " ");
                                            testobj.AddTest(EOPWithCloak);
                                        }
                                    }
                                    else //Failed
                                    {
                                        // No EOP with a Time_Cloak element was found in the power
                                        // phase, so sub-result 2 is ERRORED and no timing is
                                        // measured.
                                        EOPWithCloak.UpdateTestResult(TestResult.TEST_RESULT_ERRORED);
                                        EOPWithCloak.UpdateTestDesc("EOP with Cloak/Coex Mitigation was not found, verify setup and rerun", -1);
                                        testobj.AddTest(EOPWithCloak);
                                    }
                                }
                                else
                                {
                                    // No power phase matched, so sub-result 2 is ERRORED and
                                    // neither tTerminate nor tCloak is added.
                                    EOPWithCloak.UpdateTestResult(TestResult.TEST_RESULT_ERRORED);
                                    EOPWithCloak.UpdateTestDesc("Cloak phase packets was not found, verify setup and rerun", -1);
                                    testobj.AddTest(EOPWithCloak);
                                }
                            }
                            else//Failed
                            {
                                // A delay other than exactly 0.5 is treated as a setup problem, so
                                // it is marked ERRORED rather than FAIL.
                                ResultSRQcloak.UpdateTestResult(TestResult.TEST_RESULT_ERRORED);
                                ResultSRQcloak.UpdateTestDesc("cloak delay low value was not set to 500ms, Verify setup and rerun", -1);
                                testobj.AddTest(ResultSRQcloak);
                            }
                        }
                        else//Failed
                        {
                            // A request without the Time_Cloak_x100ms element gets the same
                            // ERRORED result as a missing request.
                            ResultSRQcloak.UpdateTestResult(TestResult.TEST_RESULT_ERRORED);
                            ResultSRQcloak.UpdateTestDesc("SRQ/cloak packet was not found, Verify setup and rerun", -1);
                            testobj.AddTest(ResultSRQcloak);
                        }
                    }
                    else//Failed
                    {
                        ResultSRQcloak.UpdateTestResult(TestResult.TEST_RESULT_ERRORED);
                        ResultSRQcloak.UpdateTestDesc("SRQ/cloak packet was not found, Verify setup and rerun", -1);
                        testobj.AddTest(ResultSRQcloak);

                    }


                }
                else
                {
                    ResultSRQcloak.UpdateTestResult(TestResult.TEST_RESULT_ERRORED);
                    ResultSRQcloak.UpdateTestDesc("Expected message sequence was not found, Verify setup and rerun", -1);
                    testobj.AddTest(ResultSRQcloak);
                }
            }
            catch (Exception ex)
            {
                // An exception is only written to the real-time debug log; sub-results added
                // before it stay in testobj and the method still returns.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RealTime, "TD_1_8_5_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK --> ValidateSubtest()" + ex);
            }

            return retval;



        }
    }
}
