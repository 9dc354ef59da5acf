/*
 * Runs a three-position sweep on the Nexus coil and finds the position with the highest rectified
 * voltage (Vrect). ExecuteTestcase opens the tester service, switches from the common test coil to
 * the prime coil, waits for messages and stores one capture. ValidateTest passes the first capture
 * to ValidateSubtest. ValidateSubtest uses sortPingPhase to split the capture into three segments,
 * and Validate_Vrect returns a peak voltage for each segment. The index of the highest peak goes
 * into the shared QIHelper.MaximumGainPosition, which the load-dump test reads, so this validation
 * has to run before that test.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest dereference testCase, so the host must set it before
    /// calling either one.
    /// </summary>
    public class TD_1_7_3_MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE : iTestCase
    {
        #region "Public"
        #region Properities

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Filled by the constructor from GetTesterCommCfgObject. Every capture and mapping call in
        /// this class goes through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;


        /// <summary>
        /// ExecuteTestcase appends one capture per selected run. ValidateTest reads only element 0,
        /// so a later capture on the same instance is not the one validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region constructors
        public TD_1_7_3_MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Methods

        public bool ExecuteTestcase()
        {
            bool BRetStatus = false;
            // Start_Service runs whether or not the test is selected. The Stop_Service call below
            // pairs with it on both paths.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected test captures nothing and leaves the list empty, which ValidateTest
            // reports as a Warning.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType prime_coil = CoilType.Nexus;
                ObjComm.startTestCase_MPP(3, prime_coil, MPP_TestCase_Phase.Normal, true, true, null, 0, 0, false, false, -1);

                // The common test coil is stopped before the prime coil starts, so only the prime
                // coil is active during the capture.
                ObjComm.Pol_UserInteractions_maxSweepGain(TestAction.STOP_DP_S, CoilType.CommonTestCoil, true, true, false);
                ObjComm.Pol_UserInteractions_maxSweepGain(TestAction.START_DP_S, prime_coil, true, true, true);

                // Blocks until the tester reports valid messages. The collected messages are then
                // wrapped together with the prime coil for validation.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, prime_coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return BRetStatus;
        }

        public bool ValidateTest()
        {
            bool BRetStatus = false;
            // The list is empty when the test was not selected or not executed.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // testObj is the same object as testCase, so this re-applies the result that
                // ValidateSubtest left on it.
                testCase.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun");
            }
            return BRetStatus;
        }

        /// <summary>
        /// Collects assertions whose type is a ping-frequency packet or whose action is a
        /// data-packet transfer. For each one it takes the first DATA_PACKET in list order whose
        /// index is past the assertion. Example: assertions at 10, 50 and 90 with data packets at
        /// 12, 55 and 95 give [12, 55, 95]. Fewer than three assertions give an empty list. Two
        /// assertions before the same packet add that packet twice.
        /// </summary>
        public List<QIMsg> sortPingPhase(QIvalidationhelper qiData)
        {
            List<AssersionMsg> _assertions = qiData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.DPKT_PING_FREQ || x.testAction == TestAction.XFER_DATA_PKT_TEST);
            List<QIMsg> pingMsg = qiData.qIMsgs.FindAll(x => x.msgType == MsgType.DATA_PACKET);
            List<QIMsg> vrefMsgs = new List<QIMsg>();
            if (_assertions.Count >= 3)
            {
                foreach (AssersionMsg assertion in _assertions)
                {
                    QIMsg dataPkt = pingMsg.Find(x => x.iMsgInd > assertion.iMsgInd && x.msgType == MsgType.DATA_PACKET);
                    if (dataPkt != null)
                        vrefMsgs.Add(dataPkt);
                }
            }
            return vrefMsgs;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper qiData)
        {
            // Reset first, so a validation that fails or throws leaves no stale position for the
            // load-dump test.
            QIHelper.MaximumGainPosition = -1;
            bool BRet = false;
            try
            {
                QITestResult _qiTest_Vrect_ref_0 = new QITestResult("TD_1_7_3 : Validate Vrect_ref_0", 1);
                QITestResult _qiTest_Vrect_ref_1 = new QITestResult("TD_1_7_3 : Validate Vrect_ref_1", 2);
                QITestResult _qiTest_Vrect_ref_2 = new QITestResult("TD_1_7_3 : Validate Vrect_ref_2", 3);
                // Consecutive returned packets mark the start of each sweep position.
                List<QIMsg> MppPkts = sortPingPhase(qiData);
                if (MppPkts.Count >= 3)
                {
                    List<double> dRefList = new List<double>();
                    // Segments are half-open index ranges: [p0, p1), [p1, p2), and [p2, index of
                    // the last captured message). Because the end is exclusive, the last message
                    // is never in the third segment.
                    dRefList.Add(Validate_Vrect(qiData, _qiTest_Vrect_ref_0, MppPkts[0].iMsgInd, MppPkts[1].iMsgInd));
                    testobj.AddTest(_qiTest_Vrect_ref_0, true);
                    dRefList.Add(Validate_Vrect(qiData, _qiTest_Vrect_ref_1, MppPkts[1].iMsgInd, MppPkts[2].iMsgInd));
                    testobj.AddTest(_qiTest_Vrect_ref_1, true);
                    dRefList.Add(Validate_Vrect(qiData, _qiTest_Vrect_ref_2, MppPkts[2].iMsgInd, qiData.qIMsgs[qiData.qIMsgs.Count - 1].iMsgInd));
                    testobj.AddTest(_qiTest_Vrect_ref_2, true);
                    double maxval = dRefList.Max();
                    // Validate_Vrect returns -1 for a failed segment; if all three failed, no
                    // position is published.
                    if (maxval <= 0)
                    {
                        testobj.UpdateTestResult(TestResult.Warning);
                        testobj.UpdateTestDesc("Unable to measure Vrect at any position. Verify setup and rerun.");
                        return BRet;
                    }
                    // Ties go to the lowest index: [5.1, 5.3, 5.3] gives position 1.
                    int maxValindx = 0;
                    for (int i = 0; i < dRefList.Count; i++)
                    {
                        if (dRefList[i] == maxval)
                        {
                            maxValindx = i;
                            break;
                        }
                    }
                    QIHelper.MaximumGainPosition = maxValindx;

                    testobj.UpdateTestResult(TestResult.PASS);
                    // The same index serves as the Vrect_ref suffix and as the millimetre figure.
                    testobj.UpdateTestDesc("Position at which maximum Vrect_ref achieved is at Vrect_ref_" + maxValindx.ToString() + " at Zmax_gain " + maxValindx.ToString() + "mm.");
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Warning);
                    testobj.UpdateTestDesc("Expected number of data packet was not found. Verify setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Only logs. If the exception occurs before the position is published,
                // MaximumGainPosition stays -1 and the load-dump test will refuse to run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Supplemental, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return BRet;
        }

        /// <summary>
        /// Needs at least five data packets in [startIndex, endIndex). It walks from the newest
        /// packet backwards and takes the average VRECT over a 2 ms window starting 11 ms before
        /// each packet. Samples equal to -1 are skipped. The walk stops after five valid samples,
        /// and the highest of them is kept. Returns that value rounded to three decimals, or -1 if
        /// there are too few packets or an exception occurs.
        /// </summary>
        public double Validate_Vrect(QIvalidationhelper qiData, QITestResult testobj, int startIndex, int endIndex)
        {
            try
            {
                string formatted_1 = "##.##0";
                double dVrect_max = -1;
                QIMsg dataPktMsg = null;
                List<QIMsg> vrectPackFilter = qiData.qIMsgs.FindAll(x => x.msgType == MsgType.DATA_PACKET && x.iMsgInd >= startIndex && x.iMsgInd < endIndex);
                if (vrectPackFilter.Count > 4)
                {
                    int i = 0;
                    // Walking backwards makes the five samples the latest ones in the segment,
                    // nearest its end.
                    for (int index = vrectPackFilter.Count - 1; index >= 0; index--)
                    {
                        double rect_v = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataParameterType.VRECT, vrectPackFilter[index].dStartTime - 0.011, 0.002, "");
                        if (rect_v != -1)
                        {
                            i++;
                            if (rect_v > dVrect_max)
                            {
                                dVrect_max = rect_v;
                                dataPktMsg = vrectPackFilter[index];
                            }

                            // i counts only valid samples, so invalid readings do not use up the
                            // five-sample limit.
                            if (i == 5)
                                break;
                        }
                    }
                    // A peak of 0 still returns 0 rather than -1. The caller treats any value of 0
                    // or below as a failed position.
                    if ((dVrect_max > 0) && (dataPktMsg != null))
                    {
                        dVrect_max = Math.Round(dVrect_max, 3);
                        // This is the same window that was sampled, so the mapped span matches the
                        // measurement.
                        double startTime_Vrect = dataPktMsg.dStartTime - 0.011;
                        double endTime_Vrect = dataPktMsg.dStartTime - 0.011 + .002;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, dataPktMsg.GlobalPktIndex, (startTime_Vrect), (endTime_Vrect), "Measured maximum VRECT is " + dVrect_max.ToString(formatted_1) + "V at " + StaticHelpers.FormatTime((startTime_Vrect), Units.SECONDS) + ".");
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Warning);
                        testobj.UpdateTestDesc("Unable to measure Vrect. Verify setup and rerun.");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Warning);
                    testobj.UpdateTestDesc("Sufficient data packets are not found. Verify setup and rerun.");
                }
                // The value is rounded before it is returned, so the caller compares rounded peaks
                // when it looks for the maximum.
                return dVrect_max;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Supplemental, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return -1;
        }
        #endregion
        #endregion
    }
}
