/*
 * Runs MPP test case 3 on the user A1 coil, then checks in the captured traffic that the Uro3 -
 * Uro4 difference around each XCE packet with value -60 at 360 kHz is no more than 100 mV.
 * Execution and the shared capture list work as in test case 1: ExecuteTestcase fills the list,
 * and ValidateTest, which must follow, reads its first entry. ValidateSubtest locates the 360 kHz
 * power-transfer phase and takes a response delay from the tr element of an ic packet. It then
 * checks the load step and target power, and requires at least five XCE -60 packets after the load
 * step. Finally it walks the phase and compares two RMS assertions for every XCE -60 that has a
 * later Rx packet, giving each one its own numbered result starting at 4.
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
    /// testCase must be assigned before ExecuteTestcase or ValidateTest runs, because both
    /// dereference it and the field starts null.
    /// </summary>
    public class TD_1_10_4_3_MPP_PTX_CPX_POW_XCE_HANDLING_TC3 : iTestCase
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
        /// Start_Service and Stop_Service always bracket the call. The tester run and the capture
        /// happen only when the result object is selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = CoilType.USER_A1_SIDE;

                // Case number 3 is started here. The communication phase uses the TC2 side, and
                // power transfer uses the same coil as this call.
                ObjComm.startTestCase_MPP(3, coil, MPP_TestCase_Phase.PTx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.CommunicationPhase, CoilType.TC2_SIDE, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerTransferPhase, coil, true, true);

                // The firmware update count is read before the wait begins.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount,
                    new StatusMessage(new List<StatusMessageElement>(), 0));

                // Stores the captured messages, tagged with the default subtest and the coil, as
                // the one entry that ValidateTest checks.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }
        /// <summary>
        /// The constructor sets this field and the list, and testObj waits for the testCase setter.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// An empty list is created so that ExecuteTestcase can append to it directly.
        /// </summary>
        public TD_1_10_4_3_MPP_PTX_CPX_POW_XCE_HANDLING_TC3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// With no capture, the parent result becomes Undefined and no subtests are added.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            if (this.qIvalidationhelpers.Count > 0)//Checking only 1 entry
            {
                ValidateSubtest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return bRetVal;
        }
        /// <summary>
        /// respDelay starts at 0.005 and is replaced when a tr value is found, and it widens the
        /// window used for the RMS lookup after each XCE. The PT, target-load and XCEV results are
        /// each added only on the branches that reach them.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            var testResultPT = new QITestResult("TD_1_10_4_3 : Verify power transfer phase", 1);
            var testResultTargetLoad = new QITestResult("TD_1_10_4_3 : Verify target load", 2);
            var testResulttXCEV3 = new QITestResult("TD_1_10_4_3 : Verify XCEV is -60", 3);
            double respDelay = 0.005;
            try
            {
                // Without a 360 kHz phase keyed on XCE messages, only testResultPT is added, as
                // Undefined.
                QIPhaseControl pt_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_360kHz, 0, 0, MsgType.Extended_Control_Error);

                if (pt_phase != null)
                {
                    // Searches all captured messages, not only the PT phase, for an ic packet that
                    // carries a tr element.
                    var Q = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.qIMsgs, MsgType.ic, MsgDecodedEnum.tr, -1);
                    if (Q != null)
                    {
                        // The tr parameter value is divided by 1000, so 8 becomes 0.008. If either
                        // lookup fails, the 0.005 default stays.
                        var res = Q.iMsgElements.GetMsgElement(MsgDecodedEnum.tr);
                        if (res != null)
                            respDelay = res.ParamValue / 1000;
                    }
                    //Start verifying only after load step, ignore pt entry steps

                    var LoadRamp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > pt_phase.qIMsgs.First().iMsgInd && x.msgType == FWassersionMsg.p_WLC_PT_LoadSteps);
                    // The load step must come after the phase's first message. Without it, only
                    // the target-load result is added, as Undefined, and the XCE -60 checks are
                    // skipped.
                    if (LoadRamp != null)
                    {
                        // Whether or not vIdeal is found, the target-load result is added below
                        // and the XCE -60 checks run either way.
                        var vIdealrch = QiPktData.FWassersionMsgs.Find(x => x.msgType == FWassersionMsg.p_WLC_PT_vIdealReached && x.iMsgInd > LoadRamp.iMsgInd);
                        if (vIdealrch != null)
                        {
                            var firstXcePkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(pt_phase.qIMsgs, vIdealrch);
                            if (firstXcePkt != null)
                            {
                                double stableppower = 0;
                                double tstart = 0, ttotal = 0;
                                // Stable values are read from the XCE packet start time, and only
                                // the power and the time span are used.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(firstXcePkt.dStartTime, out double t0, out double iRectininA, out stableppower,
                                    out tstart, out ttotal);
                                //Verify Target Load reached using Power calculation;
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, TargetLoad._5W_Load, out double minTargetPower, out double maxTargetPower);

                                // Power must be strictly above the lower 5 W bound, and the upper
                                // bound is never compared.
                                testResultTargetLoad.UpdateTestResult(stableppower > minTargetPower ? TestResult.PASS : TestResult.Undefined);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultTargetLoad, firstXcePkt.GlobalPktIndex, tstart, (tstart + ttotal), (testResultTargetLoad.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(tstart, Units.SECONDS));
                            }
                            else
                            {
                                testResultTargetLoad.UpdateTestResult(TestResult.Undefined);
                                testResultTargetLoad.UpdateTestDesc("Tester failed to apply Target load, Verify setup and rerun");
                            }


                        }
                        testobj.AddTest(testResultTargetLoad, true);

                        // Counts only the XCE packets after the load step whose XCE_CMD decodes to
                        // -60. The loop below scans the whole phase, so earlier -60 packets also
                        // get a per-packet result.
                        var xcePkts = pt_phase.qIMsgs.FindAll(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == MsgType.Extended_Control_Error && x.iMsgElements.GetMsgElement(MsgDecodedEnum.XCE_CMD).DecodedVal == -60);
                        // Five or more such packets pass the XCEV check, which is mapped from the
                        // first packet's start to the last packet's start. Fewer marks it
                        // Undefined and skips every per-packet check.
                        if (xcePkts.Count >= 5)
                        {
                            testResulttXCEV3.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResulttXCEV3, xcePkts.First().GlobalPktIndex, xcePkts.First().dStartTime, xcePkts.Last().dStartTime, string.Format("Tester sent {0} XCE packets with -60 as value.", xcePkts.Count));
                            testobj.AddTest(testResulttXCEV3, true);

                            // errorcount numbers the per-packet results and advances only when a
                            // result is created.
                            double uRectRmsT4_T5 = 0, uVariation = 0;
                            QITestResult uvariation_result = null;
                            var errorcount = 0; var vMeansDelay = 0;
                            // The loop bound is Count - 1, so an XCE -60 that is the last message
                            // of the phase gets no result.
                            for (int i = 0; i < pt_phase.qIMsgs.Count - 1; i++)
                            {
                                if (pt_phase.qIMsgs[i].msgType == MsgType.Extended_Control_Error && pt_phase.qIMsgs[i].iMsgElements.GetMsgElement(MsgDecodedEnum.XCE_CMD).DecodedVal == -60)
                                {
                                    var StartXCE = pt_phase.qIMsgs[i];

                                    // The reference point is the first Rx packet in the phase that
                                    // starts after the XCE ends. If there is none, no result is
                                    // created for that XCE.
                                    var pktAfterXce = pt_phase.qIMsgs.Find(x => x.dStartTime > StartXCE.dStopTime && x.msgCategory == MsgCategory.FromRx);
                                    if (pktAfterXce != null)
                                    {
                                        // Example: the third XCE -60 that has a following Rx
                                        // packet gets "Verify Uro3 - Uro4 for 3 XCE-60" with
                                        // number 6 (4 + 2), after which errorcount becomes 3.
                                        uvariation_result = new QITestResult(string.Format("TD_1_10_4_3 : Verify Uro3 - Uro4 for {0} XCE-60", errorcount + 1), 4 + errorcount); errorcount++;
                                        uRectRmsT4_T5 = 0;

                                        // The before value comes from the RMS assertion that
                                        // GetUroAssertions finds for the Rx packet with 0.016,
                                        // 0.0011 and true. A null result makes this packet's check
                                        // Undefined.
                                        var Vrmsbefore = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, pktAfterXce, 0.016, 0.0011, true);
                                        if (Vrmsbefore != null)
                                        {
                                            // The XCE's reply is looked up through the
                                            // WAIT_AFTER_INT_TX_PKT element. Only an ACK reply
                                            // leads to the voltage comparison, while a non-ACK
                                            // reply or no reply gives Undefined with a mapped
                                            // message.
                                            var resp_to_4096_AfterT5 = ObjComm.obj_MPPhelper.GetQImessageResponse(pt_phase.qIMsgs, StartXCE, MsgDecodedEnum.WAIT_AFTER_INT_TX_PKT);
                                            if (resp_to_4096_AfterT5 != null && resp_to_4096_AfterT5.msgType == MsgType.ACK)
                                            {
                                                //Updating it globel pkt for post to post verification reference;
                                                vMeansDelay = resp_to_4096_AfterT5.iMsgInd;
                                                // The after value is searched from the XCE itself
                                                // over 0.021 + respDelay + 0.0215 with the false
                                                // flag. With the default respDelay of 0.005, that
                                                // sum is 0.0475.
                                                var Vrmsafter = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, StartXCE, 0.021 + respDelay + 0.0215, 0.0005, false);
                                                if (Vrmsafter != null)
                                                {
                                                    var before = (double)Vrmsbefore.rmsVoltage;
                                                    var after = (double)Vrmsafter.rmsVoltage;
                                                    // The absolute difference is rounded to three
                                                    // places. For example, 5000 before and 5080.4 after
                                                    // give 80.4, which passes, and 100.0004 rounds to
                                                    // 100.0, which also passes the limit of 100 or less.
                                                    uVariation = Math.Round(Math.Abs(after - before), 3);
                                                    uvariation_result.UpdateTestResult(uVariation <= 100 ? TestResult.PASS : TestResult.FAIL);
                                                    // A zero difference is written as "0" because the
                                                    // "##.###" format prints nothing for zero. Values
                                                    // below 1 print without a leading zero, as in ".25".
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(uvariation_result, StartXCE.GlobalPktIndex, Vrmsbefore.dStopTime, Vrmsafter.dStartTime, "Measured Uro3- Uro4 is " + (uVariation != 0 ? uVariation.ToString("##.###") : "0") + "mV, Limit [≤ 100 mV(rms)].");
                                                    vMeansDelay = Vrmsafter.iMsgInd;
                                                }
                                                else
                                                {
                                                    uvariation_result.UpdateTestDesc("RMS data was not found at " + StaticHelpers.FormatTime(StartXCE.dStopTime + (0.02 + respDelay + 0.021), Units.SECONDS) + "after  XCE response packet");
                                                    uvariation_result.UpdateTestResult(TestResult.Undefined);
                                                }
                                            }
                                            else if (resp_to_4096_AfterT5 != null && resp_to_4096_AfterT5.msgType != MsgType.ACK)
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(uvariation_result, resp_to_4096_AfterT5, "ACK response is not observed for XCE -60 at " + StaticHelpers.FormatTime(resp_to_4096_AfterT5.dStartTime, Units.MilliSec) + ".");
                                                uvariation_result.UpdateTestResult(TestResult.Undefined);
                                                vMeansDelay = resp_to_4096_AfterT5.iMsgInd;
                                            }
                                            else if (resp_to_4096_AfterT5 == null)
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(uvariation_result, StartXCE, "BSUT did not respond to XCEV -60 at " + StaticHelpers.FormatTime(StartXCE.dStartTime, Units.MilliSec) + ".");
                                                uvariation_result.UpdateTestResult(TestResult.Undefined);
                                            }
                                        }
                                        else//No Vrects data before T4 to update reference;
                                        {
                                            if (i - 1 >= 0)
                                            {
                                                vMeansDelay = StartXCE.iMsgInd;
                                            }
                                            uvariation_result.UpdateTestDesc("RMS data was not found before XCE packet");
                                            uvariation_result.UpdateTestResult(TestResult.Undefined);
                                        }
                                        // Every created per-packet result is added, whichever
                                        // branch set its verdict.
                                        testobj.AddTest(uvariation_result, true);
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Fewer than five XCE -60 packets after the load step means no
                            // per-packet voltage checks are made.
                            testResulttXCEV3.UpdateTestResult(TestResult.Undefined);
                            testResulttXCEV3.UpdateTestDesc("Tester did not send 5 XCE packets with -60 as value, verify setup and rerun.");
                            testobj.AddTest(testResulttXCEV3, true);
                        }
                    }
                    else
                    {
                        testResultTargetLoad.UpdateTestResult(TestResult.Undefined);
                        testResultTargetLoad.UpdateTestDesc("Target load was not applied, verify setup and rerun.");
                        testobj.AddTest(testResultTargetLoad, true);
                    }
                }
                else
                {
                    testResultPT.UpdateTestResult(TestResult.Undefined);
                    testResultPT.UpdateTestDesc("BSUT did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(testResultPT, true);
                }
            }
            catch (Exception ex)
            {
                // Only the error and the test id are logged. Results added before the throw remain
                // on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            return bRetVal;
        }
    }
}
