/*
 * Runs and grades a signal strength test case on a disconnected load. ExecuteTestcase starts the
 * tester service and, when the case is selected, starts the test in V201 test mode. It waits for a
 * signal strength status packet, stores the captured messages as a QIvalidationhelper in
 * qIvalidationhelpers, then stops the service. ValidateTest needs two stored captures and passes
 * the second one to ValidateSubtest. ValidateSubtest walks the attach/detach message groups and
 * sorts each by the operating voltage sampled at its PT_230B assertion into an 18 V or 20 V
 * window. It grades voltage, power-removal timing and signal strength for the first group in each
 * window, compares the two strengths, and logs errors rather than throwing them.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Reflection;

namespace WelvoTra
{

    namespace QI_Development
    {
        namespace QITestCasesV_133
        {
            namespace BPP_MPP
            {
                namespace DisconnectedLoad
                {
                    /// <summary>
                    /// Carries per-instance state from ExecuteTestcase to the validation methods:
                    /// the tester link, the test case record and the list of captures. The
                    /// constructor also sets one flag on a shared object reached through
                    /// ModuleHelperTPT.
                    /// </summary>
                    public class TD_6_1_1_Signal_Strength : iTestCase
                    {

                        /// <summary>
                        /// Tester communication object set in the constructor; it starts and stops
                        /// the service, waits for messages and maps results onto captured messages
                        /// and times.
                        /// </summary>
                        private QI_TesterCommCfg m_ObjComm = null;
                        /// <summary>
                        /// Test case record; ExecuteTestcase reads its TestId and selection flag,
                        /// and the validation methods write into its TestResultObject.
                        /// </summary>
                        private QiDataResultsModel.TestCaseDetails testObj = null;



                        /// <summary>
                        /// Holds one entry for each selected run of ExecuteTestcase; ValidateTest
                        /// reads only the entry at index 1.
                        /// </summary>
                        List<QIvalidationhelper> _qivalidation = null;
                        public TestCaseDetails testCase
                        {
                            get { return testObj; }
                            set { testObj = value; }
                        }
                        public QI_TesterCommCfg ObjComm
                        {
                            get { return m_ObjComm; }
                            set { m_ObjComm = value; }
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
                        /// <summary>
                        /// Gets the tester link and an empty capture list ready, so ExecuteTestcase
                        /// can append to the list right away.
                        /// </summary>
                        public TD_6_1_1_Signal_Strength()
                        {
                            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
                            _qivalidation = new List<QIvalidationhelper>();
                            // Sets a flag on an object reached through the ModuleHelperTPT type,
                            // not on this instance, before any capture runs.
                            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
                        }
                        /// <summary>
                        /// Captures the message set that the validation methods later grade; an
                        /// unselected case still starts and stops the service but stores nothing.
                        /// </summary>
                        public bool ExecuteTestcase()
                        {
                            bool bRes = false;
                            // Stop_Service runs on both the selected and unselected paths, so each
                            // start here is paired with a stop.
                            ObjComm.Start_Service(testCase.TestId, null, false, 223);
                            if (testCase.TestResultObject.m_IsSelected == true)
                            {

                              
                                // Starts the test in V201 test mode with the V201 coil mode; the
                                // two 1 arguments are passed to startTestCase_V201 as they stand.
                                ObjComm.startTestCase_V201(SectionID_V201.testMode_V201, 1, 1, CoilType.CoilMode_V201);
                                // Blocks on the status definition from AddStatusMsgs before the
                                // messages are read out on the next line, so the capture includes
                                // what arrived during the wait.
                                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                                // Appends the captured messages with NONE as the compliance
                                // subtest and the case's coil type; each selected run adds one
                                // entry, so index 1 is the second run's capture.
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

                               
                            }
                            ObjComm.Stop_Service(testCase.TestId, null, false);
                            // Returns false on both paths; later steps rely on the stored capture,
                            // not on this flag.
                            return bRes;
                        }

                        /// <summary>
                        /// Checks that enough captures exist and grades the second one, writing the
                        /// overall outcome into testCase.TestResultObject.
                        /// </summary>
                        public bool ValidateTest()
                        {
                            bool bRes = false;
                            try
                            {
                                
                                    // An empty list or a single capture fails the case with a
                                    // setup message instead of grading a partial set.
                                    if (qIvalidationhelpers.Count > 1)
                                    {
                                     
                                            // ValidateSubtest adds its sub-results and status to
                                            // the same TestResultObject that is updated on the
                                            // next line.
                                            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[1]);
                                            // Passes the result that ValidateSubtest left on the
                                            // object back through UpdateTestResult.
                                            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                                    }
                                    else
                                    {
                                        // Fails the case outright when fewer than two captures
                                        // exist.
                                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                                    }

                                
                            }
                            catch (Exception Ex)
                            {
                                // The exception is logged with the method name and then swallowed,
                                // so results written before the failure stay in place.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Err, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, Ex));
                            }
                            return bRes;
                        }

                        /// <summary>
                        /// Grades one capture in order: it checks that assertions and groups exist,
                        /// scans the groups for the first 18 V and first 20 V readings, fails any
                        /// window left empty, and then compares the two strengths.
                        /// </summary>
                        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
                        {
                            bool bRes = false;
                            // Seven sub-results, numbered 1 to 7 by the second argument; each is
                            // added to testobj only on the paths below that reach it, so some may
                            // never appear.
                            QITestResult voltage_s18 = new QITestResult("TD_6_1_1 : Set TPT to use operating voltage of (18 ± 0.1)V", 1);
                            QITestResult signalstrength_s18 = new QITestResult("TD_6_1_1 : Log S18", 2);
                            QITestResult voltage_s20 = new QITestResult("TD_6_1_1 : Set TPT to use operating voltage of (20 ± 0.1)V", 3);
                            QITestResult signalstrength_s20 = new QITestResult("TD_6_1_1 : Log S20", 4);
                            QITestResult comparison = new QITestResult("TD_6_1_1 : Compare S18 and S20", 5);
                            QITestResult shutdown_s18 = new QITestResult("TD_6_1_1 : Remove Power signal after S18", 6);
                            QITestResult shutdown_s20 = new QITestResult("TD_6_1_1 : Remove Power signal after S20", 7);

                            try
                            {
                                // Without any PT_230B assertion in the capture, the case fails as
                                // having sent no digital pings.
                                List<AssersionMsg> MPPPhase = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.PT_230B);
                                if (MPPPhase.Count > 0)
                                {
                                    // Splits all captured messages into attach/detach groups; only
                                    // groups holding a PowerLoss message are graded in the loop.
                                    List<List<iMsg>> digitalPinglist = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                                    if (digitalPinglist.Count > 0)
                                    {
                                        AssersionMsg FirstQiMsg_On18 = null;
                                        AssersionMsg FirstQiMsg_On20 = null;

                                        QIMsg s18Qimsg = null;
                                        QIMsg S20Qimsg = null;

                                        // Each flag stays true until the first group in its
                                        // voltage window is graded; later groups in the same
                                        // window are ignored.
                                        bool foundFirst_On18 = true;
                                        bool foundFirst_On20 = true;

                                        // -1 means not yet read; the comparison runs only when
                                        // both PowerLoss messages were found, and both values are
                                        // set at that point.
                                        double actual_s18 = -1;
                                        double actual_s20 = -1;

                                        foreach (List<iMsg> qimsgs in digitalPinglist)
                                        {
                                            // To search the currlink setup 
                                            if (qimsgs.Find(x => x.msgType == MsgType.PowerLoss) != null)
                                            {
                                                // Only send the report till the end the link setup messages mapping
                                                if (!foundFirst_On18 && !foundFirst_On20)
                                                    break;

                                                // The group's PT_230B assertion gives the time at
                                                // which the voltage is sampled; a group without one
                                                // is skipped.
                                                var assersionmsg = qimsgs.Find(x => x.msgType == MsgType.PT_230B);
                                                if (assersionmsg != null)
                                                {
                                                    // Cur_Time holds the averaged channel 2 value at the
                                                    // assertion's start time; the checks below compare
                                                    // it with voltage windows, and it is printed with
                                                    // FormatVolt.
                                                    var Cur_Time = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, assersionmsg.dStartTime);

                                                    // 18 ± 0.1 window: a reading of 18.05 enters here
                                                    // and 18.2 does not; it cannot overlap the 20 V
                                                    // window, so one group is graded at most once.
                                                    if ((Cur_Time >= 17.9) && (Cur_Time <= 18.1))
                                                    {
                                                        if (foundFirst_On18)
                                                        {
                                                            // Clearing the flag makes only this first group
                                                            // count; once both flags are cleared, the next
                                                            // PowerLoss group breaks the loop.
                                                            foundFirst_On18 = false;

                                                            FirstQiMsg_On18 = assersionmsg as AssersionMsg;
                                                            // The PowerLoss message of the same group gives both
                                                            // the power-removal reference time and the signal
                                                            // strength value.
                                                            s18Qimsg = qimsgs.Find(x => x.msgType == MsgType.PowerLoss) as QIMsg;                                                       
                                                            // The first ND_230C assertion that starts after the
                                                            // PowerLoss start, searched across the whole capture
                                                            // rather than only within the group.
                                                            var lastEdge = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ND_230C && x.dStartTime > s18Qimsg.dStartTime);

                                                            if (lastEdge != null)
                                                            {
                                                                // Gap from the PowerLoss stop to that assertion's
                                                                // start; for example a stop at 4.500 and an edge at
                                                                // 4.512 give 0.012, which is under 0.02 and passes,
                                                                // while 0.030 fails. An edge that starts before the
                                                                // stop gives a negative gap, which also passes.
                                                                var opcheck = lastEdge.dStartTime - s18Qimsg.dStopTime;

                                                                if (opcheck < 0.02)
                                                                    shutdown_s18.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    shutdown_s18.UpdateTestResult(TestResult.FAIL);
                                                               
                                                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(shutdown_s18, s18Qimsg.dStopTime, lastEdge.dStartTime, string.Format("TPT took {0} to remove the Power Signal after S18", StaticHelpers.FormatTime(opcheck, Units.mSec)));
                                                            }
                                                            else
                                                            {
                                                                // When no ND_230C follows the PowerLoss, power
                                                                // removal is counted as failed.
                                                                shutdown_s18.UpdateTestResult(TestResult.FAIL);
                                                                shutdown_s18.UpdateTestDesc("TPT unable to send shutdown after S18");
                                                            }

                                                            // The voltage step passes simply because a group
                                                            // fell inside the window.
                                                            voltage_s18.UpdateTestResult(TestResult.PASS);
                                                            ObjComm.objhelper.UpdateTestResultswithMapping(voltage_s18, FirstQiMsg_On18, string.Format("TPT is set to {0} at {1}", StaticHelpers.FormatVolt(Cur_Time, Units.mV, 3), StaticHelpers.FormatTime(assersionmsg.dStartTime, Units.mSec)));
                                                            // The strength is the decoded CE_Error element of
                                                            // the PowerLoss message, and the comparison below
                                                            // uses it.
                                                            actual_s18 = s18Qimsg.iMsgElements.GetMsgElement(MsgDecodedEnum.CE_Error).DecodedVal;

                                                            // A value of 255 is left InProgress rather than
                                                            // PASS, in line with the comparison's upper limit of
                                                            // 255.
                                                            if (actual_s18 == 255)
                                                                signalstrength_s18.UpdateTestResult(TestResult.InProgress);
                                                            else
                                                                signalstrength_s18.UpdateTestResult(TestResult.PASS);

                                                            ObjComm.objhelper.UpdateTestResultswithMapping(signalstrength_s18, s18Qimsg, string.Format("Measured s18 is {0}", actual_s18));

                                                            // Added in this order, so the report lists voltage,
                                                            // then shutdown, then signal strength for S18.
                                                            testobj.AddTest(voltage_s18);
                                                            testobj.AddTest(shutdown_s18);
                                                            testobj.AddTest(signalstrength_s18);
                                                        }
                                                    }

                                                    // Same steps for the 20 ± 0.1 window: 19.95 enters
                                                    // and 20.15 does not.
                                                    if ((Cur_Time >= 19.9) && (Cur_Time <= 20.1))
                                                    {
                                                        if (foundFirst_On20)
                                                        {
                                                            foundFirst_On20 = false;

                                                            FirstQiMsg_On20 = assersionmsg as AssersionMsg;
                                                            S20Qimsg = qimsgs.Find(x => x.msgType == MsgType.PowerLoss) as QIMsg;                                                       
                                                            // As for S18, this searches the whole capture for
                                                            // the first ND_230C after this group's PowerLoss
                                                            // start.
                                                            var lastEdge = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ND_230C && x.dStartTime > S20Qimsg.dStartTime);

                                                            if (lastEdge != null)
                                                            {
                                                                // Same 0.02 limit as for S18, measured from this
                                                                // PowerLoss message's stop time.
                                                                var opcheck = lastEdge.dStartTime - S20Qimsg.dStopTime;

                                                                if (opcheck < 0.02)
                                                                    shutdown_s20.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    shutdown_s20.UpdateTestResult(TestResult.FAIL);

                                                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(shutdown_s20, S20Qimsg.dStopTime, lastEdge.dStartTime, string.Format("TPT took {0} to remove the Power Signal after S20", StaticHelpers.FormatTime(opcheck, Units.mSec)));
                                                            }
                                                            else
                                                            {
                                                                shutdown_s20.UpdateTestResult(TestResult.FAIL);
                                                                shutdown_s20.UpdateTestDesc("TPT unable to send shutdown after S20");
                                                            }

                                                            voltage_s20.UpdateTestResult(TestResult.PASS);
                                                            ObjComm.objhelper.UpdateTestResultswithMapping(voltage_s20, FirstQiMsg_On20, string.Format("TPT is set to {0} at {1}", StaticHelpers.FormatVolt(Cur_Time, Units.mV, 3), StaticHelpers.FormatTime(assersionmsg.dStartTime, Units.mSec)));
                                                            // A group is graded in at most one window, so this
                                                            // read comes from a different group than actual_s18.
                                                            actual_s20 = S20Qimsg.iMsgElements.GetMsgElement(MsgDecodedEnum.CE_Error).DecodedVal;

                                                            if (actual_s20 == 255)
                                                                signalstrength_s20.UpdateTestResult(TestResult.InProgress);
                                                            else
                                                                signalstrength_s20.UpdateTestResult(TestResult.PASS);

                                                            ObjComm.objhelper.UpdateTestResultswithMapping(signalstrength_s20, S20Qimsg, string.Format("Measured s20 is {0}", actual_s20));

                                                            // Same order as for S18: voltage, shutdown, signal
                                                            // strength.
                                                            testobj.AddTest(voltage_s20);
                                                            testobj.AddTest(shutdown_s20);
                                                            testobj.AddTest(signalstrength_s20);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // A window with no graded group leaves its voltage step
                                        // not PASS, so it is failed and added here; a passing step
                                        // was already added inside the loop.
                                        if (voltage_s18.TestResult != TestResult.PASS)
                                        {
                                            voltage_s18.UpdateTestResult(TestResult.FAIL);
                                            voltage_s18.UpdateTestDesc("TPT didn't logged S18 packet");
                                            testobj.AddTest(voltage_s18);
                                        }
                                        // Same fallback for 20 V; both checks run, so a capture
                                        // with neither window adds two failed voltage steps.
                                        if (voltage_s20.TestResult != TestResult.PASS)
                                        {
                                            voltage_s20.UpdateTestResult(TestResult.FAIL);
                                            voltage_s20.UpdateTestDesc("TPT didn't logged S20 packet");
                                            testobj.AddTest(voltage_s20);
                                        }

                                        // Nested so that a missing S18 reports only S18's strength
                                        // failure, and S20's strength is reported missing only
                                        // when S18 was found.
                                        if (s18Qimsg != null)
                                        {
                                            if (S20Qimsg != null)
                                            {
                                                // Examples: S18 120 and S20 180 pass; S18 100 and
                                                // S20 255 stay InProgress because S20 >= 255; S18
                                                // 200 and S20 150, or two equal values, stay
                                                // InProgress because S18 >= S20.
                                                if (actual_s18 < actual_s20)
                                                {
                                                    if (actual_s20 < 255)
                                                    {
                                                        comparison.UpdateTestResult(TestResult.PASS);
                                                        comparison.UpdateTestDesc("S18 < S20 < 255");
                                                    }
                                                    else
                                                    {
                                                        comparison.UpdateTestResult(TestResult.InProgress);
                                                        comparison.UpdateTestDesc("S20 >= 255");
                                                    }
                                                }
                                                else
                                                {
                                                    comparison.UpdateTestResult(TestResult.InProgress);
                                                    comparison.UpdateTestDesc("S18 >= S20");
                                                }    
                                                // mapping
                                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(comparison, s18Qimsg.dStartTime, S20Qimsg.dStartTime);

                                                // The comparison is added only when both PowerLoss
                                                // messages exist, and it is mapped from the S18
                                                // message start to the S20 message start.
                                                testobj.AddTest(comparison);
                                            }
                                            else
                                            {
                                                // Only S20's strength is failed here; S18's strength
                                                // step was already added inside the loop.
                                                signalstrength_s20.UpdateTestResult(TestResult.FAIL);
                                                signalstrength_s20.UpdateTestDesc("TPT didn't logged S20 packet");
                                                testobj.AddTest(signalstrength_s20);
                                            }
                                        }
                                        else
                                        {
                                            // S18's strength is failed and added here; no S20
                                            // strength failure is added on this path even if S20
                                            // is missing too.
                                            signalstrength_s18.UpdateTestResult(TestResult.FAIL);
                                            signalstrength_s18.UpdateTestDesc("TPT didn't logged S18 packet");
                                            testobj.AddTest(signalstrength_s18);
                                        }
                                    }
                                    else
                                    {
                                        // Assertions exist but grouping gave no groups, which
                                        // reports the same failure text as having no PT_230B
                                        // assertions.
                                        testobj.UpdateTestDesc("TPT unable to send the digital pings");
                                        testobj.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                else
                                {
                                    testobj.UpdateTestDesc("TPT unable to send the digital pings");
                                    testobj.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            catch (Exception Ex)
                            {
                                // Logged, not thrown; sub-results added to testobj before the
                                // exception remain there.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Err, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, Ex));
                            }
                            // Returns false on every path; the outcome is carried by testobj and
                            // its sub-results.
                            return bRes;
                        }

                        #region waitforvalidmsg

                        /// <summary>
                        /// Builds the single-element status definition that ExecuteTestcase passes
                        /// to waitforvalidMsgs, targeting the PrxSignalStrength element of
                        /// MPP_LoadStep_Bx messages.
                        /// </summary>
                        public StatusMessage AddStatusMsgs()
                        {
                            List<StatusMessageElement> msg = new List<StatusMessageElement>();
                            StatusMessageElement msgElt = new StatusMessageElement(MsgType.MPP_LoadStep_Bx, false, 1, MsgDecodedEnum.PrxSignalStrength);
                            // The two texts cover the received state and the not-yet-received
                            // state of the awaited packet.
                            msgElt.strReceivedExpData = "TPT logged Signal strength packet.";
                            msgElt.strNotreceivedExpData = "TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";
                            msg.Add(msgElt);

                            // Wraps the one-element list; adding more elements to msg before this
                            // line would widen what the wait checks for.
                            return new StatusMessage(msg);
                        }
                        #endregion
                    }
                }
            }
        }
    }
}
