/*
 * Runs one guaranteed-power check on a captured power transfer and grades it into step-by-step
 * sub-results. ExecuteTestcase drives the tester through the shared comm object and stores the
 * captured messages as a QIvalidationhelper. ValidateTest passes the first stored helper to
 * ValidateSubtest. ValidateSubtest finds the negotiation and power transfer phases and anchors on
 * the last XCE packet before an XCE_3000 assertion that follows a completed load ramp. At that
 * point it checks rectifier voltage, load current and rectifier power against limits chosen by the
 * sub-test ID. Each check runs only when the one before it passed, so the report ends at the first
 * check that did not pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using System.Windows.Forms;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements
{
    public class TD_1_7_1_MPP_PTX_POW_GUARANTEED_POWER : iTestCase
    {
        /// <summary>
        /// Tester communication object used by both execution and validation. The constructor fills
        /// it from GetTesterCommCfgObject, and ObjComm can replace it. Its obj_MPPhelper supplies
        /// every phase, assertion and measurement lookup used in ValidateSubtest.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Summary Report Data object list
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase with one helper per selected run; ValidateTest grades only the
        /// entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region public Variables
        public QiDataResultsModel.TestCaseDetails testCase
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
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        /// <summary>
        /// default constructor
        /// </summary>
        public TD_1_7_1_MPP_PTX_POW_GUARANTEED_POWER()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute Test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // ExecuteTestcase returns false on every path; the outcome reaches the report only
            // through ValidateTest.
            bool _retValue = false;

            // Start_Service is paired with Stop_Service at the end of the method. That call sits
            // outside the selection check, so an unselected test still opens and closes the
            // service.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Only a selected test drives the tester and captures messages. Otherwise the helper
            // list stays empty, and ValidateTest reports NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilUsed = CoilType.LowInteropCoil;
                // The sub-test ID derived from TestCaseEnum is sent to the tester here. The same
                // derivation later picks the limit set in Load_voltageBasedOnSubTestID, so the run
                // and its grading always refer to the same sub-test.
                ObjComm.startTestCase_MPP(1, coilUsed, MPP_TestCase_Phase.Power_Transfer_Phase, SubTestID: EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                // The capture poll is issued with no coil before the process is started with the
                // coil under test.
                ObjComm.Pol_UserInteractions(TestAction.CapturePoll, CoilType.NONE);

                ObjComm.Pol_UserInteractions(TestAction.StatrtProcess, coilUsed);
                // Waits on the tester, passing the current firmware message update count, then
                // wraps the collected messages with the coil used so validation knows which coil
                // produced them.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilUsed));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _retValue;
        }

        public bool ValidateTest()
        {
            bool _retValue = false;
            // An empty list means no capture was taken, for example because the test was not
            // selected. In that case the whole test is marked NOT_EXECUTED instead of being
            // graded.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubtest adds its sub-results to the test's result object. The next line
                // then writes that object's own TestResult back through UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.", -1);
            }
            return _retValue;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _retValue = false;
            // All sub-results are built up front, but each is added to testobj only when grading
            // reaches it. The report therefore lists the checks that ran plus the one where
            // grading stopped.
            QITestResult NegotiationSubTest = new QITestResult("TD_1_7_1 : Verify power transfer phase", 1);
            QITestResult verifyStability = new QITestResult("TD_1_7_1 : Verify power transfer stability", 3);
            QITestResult verifyVrect = new QITestResult("TD_1_7_1 : Verify Vrect", 2);
            QITestResult verifyIrect = new QITestResult("TD_1_7_1 : Verify Irect", 4);
            QITestResult verifyPrect = new QITestResult("TD_1_7_1 : Verify Prect", 5);

            string decmialformat = "##.##0";

            try
            {
                // The limit list is used by index: [1] is the expected external load in mA, [2]
                // the minimum Vrect in volts, and [3] the minimum Prect in watts. For example,
                // sub-test 2 gives 425 mA, 11.7 V and 4.90 W.
                var XceMinimumvalues = Load_voltageBasedOnSubTestID(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                // Every branch of Load_voltageBasedOnSubTestID returns four values, so this test
                // always holds. An unknown sub-test ID gets all-zero limits, so its Vrect and
                // Prect limits are zero.
                if (XceMinimumvalues.Count >= 4)
                {
                    double XceVrectMin = XceMinimumvalues[0];
                    double iLoad = XceMinimumvalues[1];
                    double XceVrectmin = XceMinimumvalues[2];
                    double Xceprectmin = XceMinimumvalues[3];

                    // The negotiation phase anchors the phase search. Without it, grading stops
                    // and only the power transfer phase sub-result is reported, as NOT_EXECUTED.
                    QIPhaseControl qIPhase_Neg = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                    if (qIPhase_Neg != null)
                    {
                        // There are two candidate anchors for the power transfer phase. One is the
                        // last XCE_3000 assertion anywhere in the capture; the other is the first
                        // load-ramp-complete assertion after the negotiation phase's first
                        // message.
                        AssersionMsg XCE_Ideal_assertion = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.MSG_PRU_ASS__XCE_3000);
                        AssersionMsg msgLoadRamp_Neg = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.MSG_PRU_ASS__LL_RAMP_COMPLATE);
                        QIPhaseControl qIPhase_PT = null;
                        // The XCE anchor is tried first. The ramp anchor is used only when there
                        // is no XCE assertion or no phase was found for it.
                        if (XCE_Ideal_assertion != null)
                            qIPhase_PT = m_ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, XCE_Ideal_assertion, Phase_Type.Power_transfer_Phase);
                        if (qIPhase_PT == null && msgLoadRamp_Neg != null)
                            qIPhase_PT = m_ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, msgLoadRamp_Neg, Phase_Type.Power_transfer_Phase);
                        if (qIPhase_PT != null)
                        {
                            // Grading needs a load ramp that completes after the power transfer
                            // phase's first message. Without one, only the Vrect sub-result is
                            // reported, as NOT_EXECUTED.
                            AssersionMsg msgLoadRampEnd = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_PRU_ASS__LL_RAMP_COMPLATE && x.iMsgInd > qIPhase_PT.qIMsgs[0].iMsgInd);
                            if (msgLoadRampEnd != null)
                            {
                                // XCE_Ideal_assertion is reassigned here to the first XCE_3000
                                // after that ramp. From this point it marks the measurement point;
                                // its earlier value served only to locate the phase.
                                XCE_Ideal_assertion = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_PRU_ASS__XCE_3000 && x.iMsgInd > msgLoadRampEnd.iMsgInd);
                                if (XCE_Ideal_assertion != null)
                                {
                                    // The measurement point is the last XCE packet of the power
                                    // transfer phase that comes before the post-ramp XCE_3000
                                    // assertion. Finding this packet is all the stability check
                                    // requires to pass.
                                    QIMsg lastXCE_2occ = qIPhase_PT.qIMsgs.FindLast(x => x.msgType == MsgType.MSG_IDAC_XCE_PACKET && x.iMsgInd < XCE_Ideal_assertion.iMsgInd);

                                    if (lastXCE_2occ != null)
                                    {
                                        verifyStability.UpdateTestResult(TestResult.PASS);
                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyStability, lastXCE_2occ, "Stable XCE packet found at: " + StaticHelpers.FormatTime(lastXCE_2occ.dStartTime) + ".");
                                        testobj.AddTest(verifyStability, true);

                                        double lastXce_VrectMax = 0d, lastXce_loadAt_MaxVrect = 0d, lastXce_prect_At_MaxVrect = 0d, lastXce_startTime = 0d, lastXce_measuringDuration = 0d;

                                        if (lastXCE_2occ != null)
                                        {
                                            // Reads the stable rectified values measured from this
                                            // packet's start time: peak Vrect, the load and Prect
                                            // at that peak, and the measurement window. Every
                                            // later mapping uses that window as start to start
                                            // plus duration.
                                            m_ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(lastXCE_2occ.dStartTime, out lastXce_VrectMax, out lastXce_loadAt_MaxVrect, out lastXce_prect_At_MaxVrect, out lastXce_startTime, out lastXce_measuringDuration, "");
                                        }


                                        // Rounding to three decimals happens before the
                                        // comparison. For example, 11.6996 V becomes 11.700 V and
                                        // meets an 11.7 V limit.
                                        lastXce_VrectMax = Math.Round(lastXce_VrectMax, 3);

                                        // The limit here is index [2] of the list, for example
                                        // 13.7 V for sub-tests 0 and 1.
                                        if (lastXce_VrectMax >= XceVrectmin)
                                        {
                                            verifyVrect.UpdateTestResult(TestResult.PASS);
                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyVrect, lastXCE_2occ.GlobalPktIndex, lastXce_startTime, lastXce_startTime + lastXce_measuringDuration, string.Format("Measured Vrect is {0}V at {1} and it is greater than or equal to Vlim [{2}V].",
                                                lastXce_VrectMax.ToString(decmialformat), StaticHelpers.FormatTime(lastXce_startTime), XceVrectmin));
                                            testobj.AddTest(verifyVrect, true);

                                            // Irect passes when a load assertion matching the
                                            // expected current in mA is found. The current
                                            // measured at peak Vrect is reported in the
                                            // description but is not compared with a limit.
                                            AssersionMsg Load_msg = m_ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, iLoad);
                                            if (Load_msg != null)
                                            {
                                                verifyIrect.UpdateTestResult(TestResult.PASS);
                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyIrect, lastXCE_2occ.GlobalPktIndex, lastXce_startTime, lastXce_startTime + lastXce_measuringDuration, "Measured Irect is " + StaticHelpers.FormatCurrent(lastXce_loadAt_MaxVrect) + " at " + StaticHelpers.FormatTime(lastXce_startTime));
                                                testobj.AddTest(verifyIrect, true);

                                                double lastXce_Prec = lastXce_prect_At_MaxVrect;
                                                // Prect is the power measured at the Vrect peak,
                                                // compared with index [3]. For example, sub-test 3
                                                // needs at least 2.45 W, so 2.40 W fails.
                                                if (lastXce_Prec >= Xceprectmin)
                                                {
                                                    verifyPrect.UpdateTestResult(TestResult.PASS);
                                                    verifyPrect.UpdateTestDesc(string.Format("Measured Prect is {0} at {1} and it is greater than or equal to Plim [{2}W].",
                                                        StaticHelpers.FormatPower(lastXce_Prec),
                                                        StaticHelpers.FormatTime(lastXce_startTime), Xceprectmin));
                                                }
                                                else
                                                {
                                                    verifyPrect.UpdateTestResult(TestResult.FAIL);
                                                    verifyPrect.UpdateTestDesc(string.Format("Measured Prect is {0} at {1} and it is less than Plim {2}W.",
                                                        StaticHelpers.FormatPower(lastXce_Prec),
                                                        StaticHelpers.FormatTime(lastXce_startTime), Xceprectmin));

                                                }
                                                // Prect is mapped to the same packet and measurement
                                                // window as Vrect and Irect.
                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyPrect, lastXCE_2occ.GlobalPktIndex, lastXce_startTime, lastXce_startTime + lastXce_measuringDuration, "");
                                                testobj.AddTest(verifyPrect, true);
                                            }
                                            else
                                            {
                                                verifyIrect.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                // A missing load assertion stops grading here, so
                                                // Prect is not reported.
                                                verifyIrect.UpdateTestDesc(string.Format("External load current{0}mA was not found. Verify capture and rerun.", iLoad), -1);
                                                testobj.AddTest(verifyIrect, true);
                                            }
                                        }
                                        else
                                        {
                                            // A Vrect below the limit fails and ends grading, so
                                            // Irect and Prect are not reported.
                                            verifyVrect.UpdateTestResult(TestResult.FAIL);
                                            if (lastXCE_2occ == null)
                                                verifyVrect.UpdateTestDesc(string.Format("Measured Vrect {0}V and it is less than Vlim [{1}V].",
                                                    lastXce_VrectMax.ToString(decmialformat), XceVrectmin), -1);
                                            else
                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyVrect, lastXCE_2occ.GlobalPktIndex, lastXce_startTime, lastXce_startTime + lastXce_measuringDuration, string.Format("Measured Vrect is {0} and it is less than Vlim [{1}V].",
                                                    StaticHelpers.FormatVolt(lastXce_VrectMax), XceVrectmin));
                                            testobj.AddTest(verifyVrect, true);
                                        }

                                    }
                                    else
                                    {
                                        // Stability is NOT_EXECUTED when no XCE packet in the
                                        // phase comes before the post-ramp assertion.
                                        verifyStability.UpdateTestResult(TestResult.NOT_EXECUTED);
                                        verifyStability.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.", -1);
                                        testobj.AddTest(verifyStability, true);
                                    }
                                }
                                else
                                {
                                    // The same result is reported when no XCE_3000 assertion
                                    // follows the completed ramp.
                                    verifyStability.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    verifyStability.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.", -1);
                                    testobj.AddTest(verifyStability, true);
                                }
                            }
                            else
                            {
                                verifyVrect.UpdateTestResult(TestResult.NOT_EXECUTED);
                                verifyVrect.UpdateTestDesc("Load ramp was not completed. Verify setup and rerun.", -1);
                                testobj.AddTest(verifyVrect, true);
                            }
                        }
                        else
                        {
                            // This branch is reached when neither anchor produced a power transfer
                            // phase.
                            NegotiationSubTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                            NegotiationSubTest.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun", -1);
                            testobj.AddTest(NegotiationSubTest, true);
                        }
                    }
                    else
                    {
                        NegotiationSubTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                        NegotiationSubTest.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun", -1);
                        testobj.AddTest(NegotiationSubTest, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID and stops grading. Sub-results already
                // added to testobj stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _retValue;
        }

        /// <summary>
        /// Returns the four limits for a sub-test ID, and IDs 0 and 1 share one set. The parameter
        /// is a double, but every case is compared as a whole number.
        /// </summary>
        private List<double> Load_voltageBasedOnSubTestID(double subTestID)
        {
            switch (subTestID)
            {
                case 0:
                    return new List<double> { 14, 1090, 13.7, 14.9 };
                case 1:
                    return new List<double> { 14, 1090, 13.7, 14.9 };
                case 2:
                    return new List<double> { 12, 425, 11.7, 4.90 };
                case 3:
                    return new List<double> { 12, 215, 11.7, 2.45 };
                default:
                    return new List<double> { 0, 0, 0, 0 };
            }
        }

    }
}
