/*
 * Runs MPP test case 1 on the user A1 coil, then checks in the captured traffic how the unit under
 * test handles extended control error (XCE) packets at 360 kHz. ExecuteTestcase drives the tester
 * through the communication and power-transfer phases, waits for messages and stores one
 * QIvalidationhelper in the shared list. ValidateTest must run after that, and it reads only the
 * first entry of the list. ValidateSubtest finds the 360 kHz power-transfer phase and checks the
 * XCE/ACK/XCE interval. It then locates the load step and the vIdeal-reached assertion that
 * follows it, and checks target power, control stability and the responses to the first 100 XCE
 * packets. Each check is a numbered QITestResult added to the parent result, and an exception only
 * gets logged.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    /// <summary>
    /// The framework must assign testCase before ExecuteTestcase or ValidateTest runs, because both
    /// read TestId and TestResultObject through it and the field starts out null.
    /// </summary>
    public class TD_1_10_4_1_MPP_PTX_CPX_POW_XCE_HANDLING_TC1 : iTestCase
    {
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
        /// <summary>
        /// Start_Service and Stop_Service bracket the call whether or not the test is selected. The
        /// tester sequence and the capture happen only when the result object is marked selected,
        /// so an unselected run leaves the list empty and ValidateTest reports Undefined.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = CoilType.USER_A1_SIDE;

                // Case number 1 is started in the PTx phase on the same coil that the
                // power-transfer interaction uses below, while the communication phase runs on the
                // TC2 side.
                ObjComm.startTestCase_MPP(1, coil, MPP_TestCase_Phase.PTx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.CommunicationPhase, CoilType.TC2_SIDE, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerTransferPhase, coil, true, true);

                // The firmware message update count is read when this call is made, before the
                // wait, and is passed in along with an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount,
                    new StatusMessage(new List<StatusMessageElement>(), 0));

                // Tags the messages gathered by the wait with the default compliance subtest and
                // the coil, and stores them as the capture that ValidateTest will read.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }
        /// <summary>
        /// The constructor fills this field and the list field, while testObj stays null until
        /// testCase is assigned.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Creating the list here lets ExecuteTestcase append to it without a null check.
        /// </summary>
        public TD_1_10_4_1_MPP_PTX_CPX_POW_XCE_HANDLING_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// When the list holds several captures, only the first is validated. After the subtests
        /// are added, the parent result is updated again with its own current TestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return bRetVal;
        }
        /// <summary>
        /// Six results are built up front, but each is added to testobj only on the branch that
        /// reaches it. For example, testResultPT is added only when no 360 kHz phase is found, and
        /// the response result is added only when more than five responses are missing.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            var testResultPT = new QITestResult("TD_1_10_4_1 : Verify power transfer phase", 1);
            var testResultTargetLoad = new QITestResult("TD_1_10_4_1 : Verify target load",7);
            var testResultTinterval = new QITestResult("TD_1_10_4_1 : Verify tinterval",2);
            var testResultControlStability = new QITestResult("TD_1_10_4_1 : Verify control stability", 4);
            var testResultRspOfXCEpkt = new QITestResult("TD_1_10_4_1 : Verify response of XCE packet", 5);
            var tResponseResult = new QITestResult("TD_1_10_4_1 : Verify tResponse",6);
            try
            {
                // A null phase means no 360 kHz power-transfer phase keyed on XCE messages was
                // found, and every later check is skipped.
                QIPhaseControl qIPhase_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_360kHz, 0, 0, MsgType.Extended_Control_Error);

                if (qIPhase_PT != null)
                {
                    List<MsgType> iMsgSeqType = new List<MsgType>();
                    var Qmsgs = ObjComm.obj_MPPhelper.GetQImsgSequencefromList(qIPhase_PT.qIMsgs, new List<MsgType> { MsgType.Extended_Control_Error, MsgType.ACK, MsgType.Extended_Control_Error }, out iMsgSeqType);
                    // At least three matched messages are needed so that First and Last are
                    // separate messages spanning the XCE, ACK, XCE sequence. With fewer, the
                    // interval result is never added.
                    if (Qmsgs.Count > 2)
                    {
                        //Verify tXCE packet timing 250±100ms;
                       var  txceInterval = (Qmsgs.Last().dStartTime - Qmsgs.First().dStartTime);
                        // The range 0.150 to 0.350 s is the 250 ± 100 ms limit. For example, XCE
                        // starts at 12.000 s and 12.260 s give 0.260 s, which passes, while a gap
                        // of 0.400 s marks the check Undefined rather than FAIL.
                        if (txceInterval >= 0.150 && txceInterval <= 0.350)
                            testResultTinterval.UpdateTestResult(TestResult.PASS);
                        else
                            testResultTinterval.UpdateTestResult(TestResult.Undefined);

                        // The result is mapped to the first packet's global index, covering the
                        // span between the two start times, and the text shows the gap in
                        // milliseconds.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultTinterval, Qmsgs.First().GlobalPktIndex, Qmsgs.First().dStartTime, Qmsgs.Last().dStartTime, "Measured txce_interval is " + StaticHelpers.FormatTime(txceInterval, Units.MilliSec) + ", limit : 250 ± 100ms.");
                        testobj.AddTest(testResultTinterval, true);
                    }
                    //Start verifying only after load step, ignore pt entry steps
                    List<MsgType> iSeqMsgsCapabilities = new List<MsgType>();
                    // The message index must be greater than that of the phase's first message,
                    // which ties the load step to this phase. With no such step, control stability
                    // fails with "Target load was not applied" and nothing else is checked.
                    var loadrampEnd = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd && x.msgType == FWassersionMsg.p_WLC_PT_LoadSteps);
                    if (loadrampEnd != null)
                    {
                        // The vIdeal assertion must come after the load step. When it is missing,
                        // control stability fails and the target-load and response checks are
                        // skipped.
                        var vIdealreached = QiPktData.FWassersionMsgs.Find(x => x.msgType == FWassersionMsg.p_WLC_PT_vIdealReached && x.iMsgInd > loadrampEnd.iMsgInd);
                        if (vIdealreached != null)
                        {
                            //Started after load step
                            var firstXcePkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_PT.qIMsgs, vIdealreached);
                            // A null packet means no XCE was found before the vIdeal assertion. In
                            // that case no power is read and target load becomes Undefined.
                            if (firstXcePkt != null)
                            {
                                double stableppower = 0;
                                double tstart = 0, ttotal = 0;
                                // Stable rectified values are read starting at that packet's start
                                // time. Of the outputs, only stableppower, tstart and ttotal feed
                                // the target-load check.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(firstXcePkt.dStartTime, out double t0, out double iRectininA, out stableppower,
                                    out tstart, out ttotal);
                                //Verify Target Load reached using Power calculation;
                                double minTargetPower, maxTargetPower;
                                // Only the lower bound of the 5 W tolerance band is compared
                                // below, so power above maxTargetPower still passes.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, TargetLoad._5W_Load, out minTargetPower, out maxTargetPower);

                                // The comparison is strict, so power exactly equal to
                                // minTargetPower is reported as Undefined, not FAIL.
                                testResultTargetLoad.UpdateTestResult(stableppower > minTargetPower ? TestResult.PASS : TestResult.Undefined);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultTargetLoad, firstXcePkt.GlobalPktIndex, tstart, (tstart + ttotal), (stableppower > minTargetPower ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(tstart, Units.SECONDS));
                            }
                            else
                            {
                                testResultTargetLoad.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                testResultTargetLoad.UpdateTestResult(TestResult.Undefined);
                            }
                            // The target-load result is added whether or not an XCE packet was
                            // found.
                            testobj.AddTest(testResultTargetLoad, true);

                            //Verify Power stabilized
                            testResultControlStability.UpdateTestResult(TestResult.PASS);
                            // The same helper is called with the same arguments as for
                            // firstXcePkt, and on this path control stability is already PASS. The
                            // lookup only chooses the time shown: the packet's start time, or the
                            // vIdeal assertion's time when it returns null.
                            var pwrStable = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_PT.qIMsgs, vIdealreached);
                            if (pwrStable != null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultControlStability, pwrStable, "Control stabilized at " + StaticHelpers.FormatTime(pwrStable.dStartTime, Units.SECONDS) + ".");
                            else
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultControlStability, vIdealreached, "Control stabilized at " + StaticHelpers.FormatTime(vIdealreached.dStartTime, Units.SECONDS) + ".");


                            testobj.AddTest(testResultControlStability, true);

                            //Verify 100 consecutive XCE packets
                            var xcePkts = qIPhase_PT.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                            // Tn_notifypID and DidNotRespond are one-shot flags. Only the first
                            // packet counted in r_responses and the first packet past the missing
                            // limit get mapped.
                            var Tn_notifypID = true;
                            bool DidNotRespond = true;
                            int r_responses = 0, xemissing = 0;
                            // The check uses the first 100 XCE packets of the whole phase,
                            // including any sent before the load step. With fewer than 100, the
                            // response check becomes Undefined and no tResponse result is added.
                            if (xcePkts.Count >= 100)
                            {
                                List<double> tresponses = new List<double>(); ;
                                for (int i = 0; i < 100; i++)
                                {
                                    // The returned array is read at indexes 0, 1 and 2, and -1
                                    // marks a value that was not produced. Index 2 is the measured
                                    // response time, which is formatted in seconds.
                                    var tResponseresult = ObjComm.obj_MPPhelper.Verify_tResponse_XCE_HANDLING(qIPhase_PT.qIMsgs, xcePkts[i], false);
                                    // r_responses counts packets where index 1 is -1 and index 2
                                    // is not. A packet with index 0 equal to -1 is counted in
                                    // xemissing only when it did not match this case.
                                    if (tResponseresult[1] == -1 && tResponseresult[2] != -1)//No failure but responded with secs
                                    {
                                        r_responses++;
                                        if (Tn_notifypID)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tResponseResult, xcePkts[i].GlobalPktIndex, xcePkts[i].dStartTime, xcePkts[i].dStopTime,
                                                "Measured Tresponse time between XCE and its response " + StaticHelpers.FormatTime(tResponseresult[2], Units.SECONDS) + ".");
                                            Tn_notifypID = false;
                                        }
                                    }
                                    else if (tResponseresult[0] == -1)
                                    {
                                        // Up to five missing responses are tolerated. The sixth
                                        // sets the response check to Undefined, and the packet
                                        // that triggered it is the one that gets mapped.
                                        xemissing++; if (xemissing > 5)
                                        {
                                            testResultRspOfXCEpkt.UpdateTestResult(TestResult.Undefined);
                                            if (DidNotRespond)
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultRspOfXCEpkt, xcePkts[i].GlobalPktIndex, xcePkts[i].dStartTime, xcePkts[i].dStopTime, string.Format("Response for XCE packet was not found {0}.", xcePkts[i].dStartTime)); DidNotRespond = false;
                                            }
                                        }
                                    }
                                    // Every produced time is collected for the min/max text,
                                    // including times from packets counted in r_responses.
                                    if (tResponseresult[2] != -1) tresponses.Add(tResponseresult[2]);

                                }
                                // The response result is added only after more than five missing
                                // responses, and its text reports the final missing count.
                                if (testResultRspOfXCEpkt.TestResult == TestResult.Undefined)
                                {
                                    testResultRspOfXCEpkt.UpdateTestDesc(string.Format("BSUT did not send {0} responses for the XCE packets. Verify setup and rerun.", xemissing));
                                    testobj.AddTest(testResultRspOfXCEpkt, true);
                                }

                                // PASS needs fewer than five packets in r_responses. With 100
                                // packets, each one counts as one percent: r_responses 3 and
                                // xemissing 2 give PASS with "95% Tresponses are in the limits"
                                // (100 - 5).
                                tResponseResult.UpdateTestResult(r_responses < 5 ? TestResult.PASS : TestResult.FAIL);
                                if (tResponseResult.TestResult == TestResult.FAIL)
                                    tResponseResult.UpdateTestDesc(string.Format("Measured {0}% Tresponses are not in the limits.", r_responses + xemissing));
                                else
                                    tResponseResult.UpdateTestDesc(string.Format("Measured {0}% Tresponses are in the limits.", 100 - (r_responses + xemissing)));
                                // The 3 ms to 10 ms limit appears only in this text. The verdict
                                // was already set from the counts, and this line is skipped when
                                // no times were produced.
                                if (tresponses.Count > 0)
                                    tResponseResult.UpdateTestDesc("Measured min Tresponse is " + StaticHelpers.FormatTime(tresponses.Min(), Units.SECONDS) + ", max Tresponse is " + StaticHelpers.FormatTime(tresponses.Max(), Units.SECONDS) + ", limit [3ms ~ 10ms].");

                                testobj.AddTest(tResponseResult, true);
                            }
                            else
                            {
                                testResultRspOfXCEpkt.UpdateTestResult(TestResult.Undefined);
                                testResultRspOfXCEpkt.UpdateTestDesc("Sufficient count of XCE packet was not found. Verify setup and rerun.");
                                testobj.AddTest(testResultRspOfXCEpkt, true);
                            }
                        }
                        else
                        {
                            // This branch is reached when vIdeal is missing after the load step.
                            testResultControlStability.UpdateTestResult(TestResult.FAIL);
                            testResultControlStability.UpdateTestDesc("Stable operating point was not found after applying target load.");
                            testobj.AddTest(testResultControlStability, true);
                        }
                    }
                    else
                    {
                        testResultControlStability.UpdateTestResult(TestResult.FAIL);
                        testResultControlStability.UpdateTestDesc("Target load was not applied.");
                        testobj.AddTest(testResultControlStability, true);
                    }
                }
                else
                {
                    testResultPT.UpdateTestResult(TestResult.Undefined);
                    testResultPT.UpdateTestDesc("BSUT did not enter power transfer phase at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(testResultPT, true);
                }
            }
            catch (Exception ex)
            {
                // Only the exception and the test id are logged. Results added before the throw
                // stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            return bRetVal;
        }
    }
}
