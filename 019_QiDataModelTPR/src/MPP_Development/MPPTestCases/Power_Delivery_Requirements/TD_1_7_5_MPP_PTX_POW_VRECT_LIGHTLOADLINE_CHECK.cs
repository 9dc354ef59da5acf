/*
 * Checks that the rectifier voltage settles at three successive target levels and that those
 * levels step in the expected direction. ExecuteTestcase drives the tester and stores the captured
 * messages; ValidateTest grades the first capture through ValidateSubtest. ValidateSubtest finds
 * the negotiation and power transfer phases and picks the message group with the most XCE_3000 and
 * XCE_4100 assertions. It then grades the first three of those assertions after negotiation as
 * stages 0, 1 and 2, each measured by VerifyXCEandVotlage. Targets come from
 * getVoltageBasedOnEnum: sub-test 0 rises and every other ID falls. For sub-tests 0 and 1, a final
 * check confirms the measured peaks follow that direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using System.Windows.Forms;


namespace QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements
{
    public class TD_1_7_5_MPP_PTX_POW_VRECT_LIGHTLOADLINE_CHECK : iTestCase
    {
        /// <summary>
        /// Tester communication object obtained from GetTesterCommCfgObject in the constructor. Its
        /// obj_MPPhelper provides the phase lookups, message grouping, voltage limits and
        /// measurements used during grading.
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
        public TD_1_7_5_MPP_PTX_POW_VRECT_LIGHTLOADLINE_CHECK()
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
            // Returns false on every path; results reach the report only through ValidateTest.
            bool _retValue = false;

            // Start_Service is paired with Stop_Service at the end of the method, which runs even
            // when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 20);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilUsed = CoilType.LowInteropCoil;
                // The sub-test ID sent to the tester here is derived the same way in
                // ValidateSubtest, where it picks the target voltages and the ordering direction.
                ObjComm.startTestCase_MPP(5, coilUsed, MPP_TestCase_Phase.Power_Transfer_Phase, false, SubTestID: EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                ObjComm.Pol_UserInteractions(TestAction.CapturePoll, CoilType.NONE);

                ObjComm.Pol_UserInteractions(TestAction.StatrtProcess, coilUsed);
                // Waits on the tester from the current firmware message update count, then keeps
                // the collected messages together with the coil used.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilUsed));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _retValue;
        }

        public bool ValidateTest()
        {
            bool _retValue = false;
            // With no capture, for example from an unselected run, the whole test is marked
            // NOT_EXECUTED rather than graded.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return _retValue;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _retValue = false;
            try
            {
                var subTestID = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                // Targets in volts, indexed by stage. For example, sub-test 0 gives 14.75, 15.00
                // and 15.25, and sub-test 1 gives the same values in reverse.
                var arrayOfVrectFinalValues = getVoltageBasedOnEnum(subTestID); //expected values for vrectfinal

                // All sub-results are built up front, with their titles showing the targets, but
                // each is added to testobj only when grading reaches it.
                var NegotiationSubTest = new QITestResult("TD_1_7_5 : Verify power transfer phase", 1);
                var verifyLoadlevel = new QITestResult("TD_1_7_5 : Verify load and voltage level", 2);
                var VrectFinalStabilizedcheck1 = new QITestResult(string.Format("TD_1_7_5 : Verify control stabilize after regulating {0}V", arrayOfVrectFinalValues[0]), 3);
                var VrectFinalvoltage1 = new QITestResult(string.Format("TD_1_7_5 : Verify load and voltage level after power stabilized at {0}V", arrayOfVrectFinalValues[1]), 4);
                var VrectFinalStabilizedcheck2 = new QITestResult(string.Format("TD_1_7_5 : Verify control stabilize after regulating {0}V", arrayOfVrectFinalValues[1]), 5);
                var VrectFinalvoltage2 = new QITestResult(string.Format("TD_1_7_5 : Verify load and voltage level after power stabilized at {0}V", arrayOfVrectFinalValues[2]), 6);
                var VrectFinalStabilizedcheck3 = new QITestResult(string.Format("TD_1_7_5 : Verify control stabilize after regulating {0}V", arrayOfVrectFinalValues[2]), 7);
                var Vrectfinal0 = new QITestResult("TD_1_7_5 : Verify Vrectfinal 0", 8);
                var Vrectfinal1 = new QITestResult("TD_1_7_5 : Verify Vrectfinal 1", 9);
                var Vrectfinal2 = new QITestResult("TD_1_7_5 : Verify Vrectfinal 2", 10);
                // The relation shown in the title follows the sub-test: "<" for ID 0 with rising
                // targets, and ">" for any other ID.
                string requirementValue = subTestID == 0 ? "<" : ">";
                var Vrectfinal012 = new QITestResult("TD_1_7_5 : Vrectfinal0 " + requirementValue + " Vrectfinal1 " + requirementValue + " Vrectfinal2", 10);

                string decmialformat = "##.#0";

                // The last negotiation phase in the capture is the anchor. The power transfer
                // phase is then looked up from that phase's index together with an XCE packet.
                QIPhaseControl qIPhase_neg = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Negotiation_phase);
                if (qIPhase_neg != null)
                {
                    QIPhaseControl qIPhase_PT =m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase,qIPhase_neg.index, 0, MsgType.MSG_IDAC_XCE_PACKET);
                    if (qIPhase_PT != null)
                    {
                        // The loop keeps whichever group from GetAttachToShutdownGroups holds the
                        // most XCE_3000 and XCE_4100 assertions. Because the comparison is strict,
                        // a tie keeps the earlier group. If no group holds any such assertion, the
                        // empty list stays selected and the count check below finds nothing.
                        var MaximumXceidelMaginitudedurationsgroups = ObjComm.obj_MPPhelper.GetAttachToShutdownGroups(QiPktData.allmgs);
                        List<iMsg> MaximumXceidelMaginitudedurationsgroup = new List<iMsg>();
                        foreach (var item in MaximumXceidelMaginitudedurationsgroups)
                        {
                            var maxXCEidelsmgslist = item.FindAll(x => x.msgType == MsgType.MSG_PRU_ASS__XCE_3000 || x.msgType == MsgType.MSG_PRU_ASS__XCE_4100);
                            if (maxXCEidelsmgslist.Count > MaximumXceidelMaginitudedurationsgroup.Count(x => x.msgType == MsgType.MSG_PRU_ASS__XCE_3000 || x.msgType == MsgType.MSG_PRU_ASS__XCE_4100))
                            {
                                MaximumXceidelMaginitudedurationsgroup = item;
                            }

                        }
                        // getVoltageBasedOnEnum always returns three values, so this test always
                        // holds.
                        if (arrayOfVrectFinalValues.Length == 3)
                        {
                            // Both XCE_3000 and XCE_4100 messages must come after negotiation.
                            var maxXCEidelsmgslist = MaximumXceidelMaginitudedurationsgroup.FindAll(x => x.iMsgInd > qIPhase_neg.qIMsgs.First().iMsgInd && (x.msgType == MsgType.MSG_PRU_ASS__XCE_3000 || x.msgType == MsgType.MSG_PRU_ASS__XCE_4100));
                            // With no qualifying assertions, only the load-and-voltage sub-result
                            // is reported, as NOT_EXECUTED, naming the first target.
                            if (maxXCEidelsmgslist.Count > 0)
                            {
                                // Each stage's peak stays 0 when that stage is not graded. The
                                // ordering check relies on this zero to skip runs with a missing
                                // stage.
                                double VrectMax_0 = 0;
                                double measuringduration_Vrect_0 = 0;
                                double startTime_Vrect_0 = 0;
                                double VrectMax_1 = 0;
                                double measuringduration_Vrect_1 = 0;
                                double startTime_Vrect_1 = 0;
                                double VrectMax_2 = 0;
                                double measuringduration_Vrect_2 = 0;
                                double startTime_Vrect_2 = 0;

                                // Stage n is graded on the n-th assertion in the filtered list,
                                // and only if that assertion is an XCE_3000. Positions count both
                                // assertion types, so an XCE_4100 in a position, or a list too
                                // short, leaves that stage NOT_EXECUTED.
                                if (maxXCEidelsmgslist.Count > 0 && maxXCEidelsmgslist[0].msgType == MsgType.MSG_PRU_ASS__XCE_3000)
                                {
                                    VrectMax_0 = VerifyXCEandVotlage(MaximumXceidelMaginitudedurationsgroup, maxXCEidelsmgslist[0],
                                        VrectFinalStabilizedcheck1, arrayOfVrectFinalValues[0], "Vrect Target 0 stabilize voltage", out startTime_Vrect_0, out measuringduration_Vrect_0, "vRectFinal_0");
                                    testobj.AddTest(VrectFinalStabilizedcheck1, true);
                                    // Vrectfinal passes within 0.25 V either side of the target,
                                    // separately from the limits applied inside
                                    // VerifyXCEandVotlage. For example, a 14.75 V target accepts
                                    // 14.50 to 15.00 V; the compared peak is already rounded to
                                    // two decimals.
                                    Vrectfinal0.UpdateTestResult(VrectMax_0 >= arrayOfVrectFinalValues[0] - 0.25 && VrectMax_0 <= arrayOfVrectFinalValues[0] + 0.25 ? TestResult.PASS : TestResult.FAIL);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrectfinal0, maxXCEidelsmgslist[0].GlobalPktIndex, startTime_Vrect_0, startTime_Vrect_0 + measuringduration_Vrect_0,
                                        string.Format("Vrectfinal 0= {0}V, Limit[{1} - {2}]V", VrectMax_0.ToString(decmialformat), arrayOfVrectFinalValues[0] - 0.25, arrayOfVrectFinalValues[0] + 0.25));
                                    testobj.AddTest(Vrectfinal0, true);
                                }
                                else
                                {
                                    VrectFinalStabilizedcheck1.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    VrectFinalStabilizedcheck1.UpdateTestDesc("Rectifier voltage was not regulated to " + arrayOfVrectFinalValues[0] + "V. Verify setup and rerun.", -1);
                                    testobj.AddTest(VrectFinalStabilizedcheck1, true);
                                }
                                if (maxXCEidelsmgslist.Count > 1 && maxXCEidelsmgslist[1].msgType == MsgType.MSG_PRU_ASS__XCE_3000)
                                {
                                    VrectMax_1 = VerifyXCEandVotlage(MaximumXceidelMaginitudedurationsgroup, maxXCEidelsmgslist[1],
                                   VrectFinalStabilizedcheck2, arrayOfVrectFinalValues[1], "Vrect Target 1 stabilize voltage", out startTime_Vrect_1, out measuringduration_Vrect_1, "vRectFinal_1");
                                    testobj.AddTest(VrectFinalStabilizedcheck2, true);
                                    // Same grading for stage 1. With any target list its window is
                                    // 14.75 to 15.25 V, since both lists put 15.00 V in the
                                    // middle.
                                    Vrectfinal1.UpdateTestResult(VrectMax_1 >= arrayOfVrectFinalValues[1] - 0.25 && VrectMax_1 <= arrayOfVrectFinalValues[1] + 0.25 ? TestResult.PASS : TestResult.FAIL);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrectfinal1, maxXCEidelsmgslist[1].GlobalPktIndex, startTime_Vrect_1, startTime_Vrect_1 + measuringduration_Vrect_1,
                                        string.Format("Vrectfinal 1= {0}V, Limit[{1} - {2}]V", VrectMax_1.ToString(decmialformat), arrayOfVrectFinalValues[1] - 0.25, arrayOfVrectFinalValues[1] + 0.25));
                                    testobj.AddTest(Vrectfinal1, true);
                                }
                                else
                                {
                                    VrectFinalStabilizedcheck2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    VrectFinalStabilizedcheck2.UpdateTestDesc("Rectifier voltage was not regulated to " + arrayOfVrectFinalValues[1] + "V. Verify setup and rerun.", -1);
                                    testobj.AddTest(VrectFinalStabilizedcheck2, true);
                                }
                                if (maxXCEidelsmgslist.Count > 2 && maxXCEidelsmgslist[2].msgType == MsgType.MSG_PRU_ASS__XCE_3000)
                                {
                                    VrectMax_2 = VerifyXCEandVotlage(MaximumXceidelMaginitudedurationsgroup, maxXCEidelsmgslist[2],
                                   VrectFinalStabilizedcheck3, arrayOfVrectFinalValues[2], "Vrect Target 2 stabilize voltage", out startTime_Vrect_2, out measuringduration_Vrect_2, "vRectFinal_2");
                                    testobj.AddTest(VrectFinalStabilizedcheck3, true);
                                    // Same grading for stage 2, for example 15.00 to 15.50 V when
                                    // the target is 15.25 V.
                                    Vrectfinal2.UpdateTestResult(VrectMax_2 >= arrayOfVrectFinalValues[2] - 0.25 && VrectMax_2 <= arrayOfVrectFinalValues[2] + 0.25 ? TestResult.PASS : TestResult.FAIL);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrectfinal2, maxXCEidelsmgslist[2].GlobalPktIndex, startTime_Vrect_2, startTime_Vrect_2 + measuringduration_Vrect_2,
                                        string.Format("Vrectfinal 2= {0}V, Limit[{1} - {2}]V", VrectMax_2.ToString(decmialformat), arrayOfVrectFinalValues[2] - 0.25, arrayOfVrectFinalValues[2] + 0.25));
                                    testobj.AddTest(Vrectfinal2, true);
                                    // The ordering check runs only when stage 2 is graded and all
                                    // three peaks are non-zero. Sub-test 0 needs strictly rising
                                    // peaks, so 14.80, 15.02, 15.24 passes; sub-test 1 needs
                                    // strictly falling peaks.
                                    if (VrectMax_0 > 0 && VrectMax_1 > 0 && VrectMax_2 > 0)
                                    {
                                        if (subTestID == 0)
                                            Vrectfinal012.UpdateTestResult(VrectMax_0 < VrectMax_1 && VrectMax_1 < VrectMax_2 ? TestResult.PASS : TestResult.FAIL);
                                        else if (subTestID == 1)
                                            Vrectfinal012.UpdateTestResult(VrectMax_0 > VrectMax_1 && VrectMax_1 > VrectMax_2 ? TestResult.PASS : TestResult.FAIL);
                                        // The description listing all three peaks is written
                                        // whatever the sub-test ID.
                                        Vrectfinal012.UpdateTestDesc("Vrectfinal0= " + VrectMax_0.ToString(decmialformat) + "V, Vrectfinal 1= " + VrectMax_1.ToString(decmialformat) + "V, Vrectfinal 2= " + VrectMax_2.ToString(decmialformat) + "V");
                                        testobj.AddTest(Vrectfinal012, true);
                                    }
                                }
                                else
                                {
                                    VrectFinalStabilizedcheck3.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    VrectFinalStabilizedcheck3.UpdateTestDesc("Rectifier voltage was not regulated to " + arrayOfVrectFinalValues[2] + "V. Verify setup and rerun.", -1);
                                    testobj.AddTest(VrectFinalStabilizedcheck3, true);
                                }
                            }
                            else
                            {
                                verifyLoadlevel.UpdateTestResult(TestResult.NOT_EXECUTED);
                                verifyLoadlevel.UpdateTestDesc("Rectifier voltage was not regulated to " + arrayOfVrectFinalValues[0] + "V. Verify setup and rerun.", -1);
                                testobj.AddTest(verifyLoadlevel, true);
                            }
                        }
                    }
                    else
                    {
                        NegotiationSubTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                        NegotiationSubTest.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun", -1);
                        testobj.AddTest(NegotiationSubTest, true);
                    }
                }
                else
                {
                    NegotiationSubTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    NegotiationSubTest.UpdateTestDesc("Expected negotiation phase was not found. Verify setup and rerun", -1);
                    testobj.AddTest(NegotiationSubTest, true);
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID and stops grading, including one thrown
                // inside VerifyXCEandVotlage. Sub-results already added stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _retValue;
        }

        /// <summary>
        /// Measures the stable Vrect at one XCE assertion and grades qITest against the window from
        /// getMinAndMaxVoltageLimit. It takes the last XCE packet, in list order, among those in
        /// the group that stop no later than the assertion. It reads the stable rectified values
        /// from that packet's start, and maps the result to that packet and to the window returned
        /// through startTime and measuringDuration. If no packet qualifies, Last() throws
        /// InvalidOperationException, which reaches the caller's catch.
        /// </summary>
        public double VerifyXCEandVotlage(List<iMsg> maxXCEidelsmgslist, iMsg xceidemsg, QITestResult qITest, double expectedvolt, string description, out double startTime, out double measuringDuration, string measurementDesc = "")
        {
            var _retValue = 0d;
            var XCEsmsgsinrange = maxXCEidelsmgslist.FindAll(x => x.msgType == MsgType.MSG_IDAC_XCE_PACKET && x.dStopTime <= xceidemsg.dStopTime);

            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCEsmsgsinrange.Last().dStartTime, out double VrectMax_0, out double loadAt_MaxVrect, out double prectAt_MaxVrect, out startTime, out measuringDuration);


            // With a target of zero or less, the result is left unset and 0 is returned, although
            // the unrounded measurement still goes into the description.
            if (expectedvolt > 0)
            {
                // The value is rounded to two decimals before both the limit check and the return,
                // so the caller's window check sees the rounded value. For example, 15.004 V
                // becomes 15.00 V.
                _retValue = VrectMax_0 = Math.Round(VrectMax_0, 2);
                double limitMIN = 0;
                double limitMax = 0;

                ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(expectedvolt, out limitMIN, out limitMax);
                if (VrectMax_0 >= limitMIN && VrectMax_0 <= limitMax)
                    qITest.UpdateTestResult(TestResult.PASS);
                else
                    qITest.UpdateTestResult(TestResult.FAIL);
            }

            // The description prints up to three decimals of the value, which is rounded only when
            // a positive target was given.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest, XCEsmsgsinrange.Last().GlobalPktIndex, startTime, startTime + measuringDuration,
                description + " is " + VrectMax_0.ToString("##.###") + "V");

            return _retValue;
        }
        /// <summary>
        /// Returns the targets per stage: sub-test 0 rises through 14.75, 15.00 and 15.25, and
        /// every other ID falls through 15.25, 15.00 and 14.75. The array allocated at the
        /// declaration is always replaced by one of these two.
        /// </summary>
        private double[] getVoltageBasedOnEnum(int subTestID)
        {
            double[] voltagevalues = new double[3];

            if (subTestID == 0)
            {
                voltagevalues = new double[3] { 14.75, 15.00, 15.25 };
            }
            else
            {
                voltagevalues = new double[3] { 15.25, 15.00, 14.75 };
            }
            return voltagevalues;
        }
    }
}
