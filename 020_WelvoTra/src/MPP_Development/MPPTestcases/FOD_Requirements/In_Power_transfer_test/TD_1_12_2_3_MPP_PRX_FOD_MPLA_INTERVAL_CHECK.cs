/*
 * Runs one MPP test case on the MPP1 coil and grades the receiver's PLA packets on three points:
 * the gap between consecutive packets, the change in reported power between them when both
 * readings are above 7.5 W, and whether control stabilizes. ExecuteTestcase captures the messages,
 * and ValidateTest then grades the first stored capture through ValidateSubtest. Once both
 * assertion checks pass, Verify_PLA_time_interval walks each adjacent pair of PLA packets once.
 * For each pair it times the gap and calls ValidatePrectDelta, which sorts the earlier packet into
 * PRECTPass or PRECTFail. Those two lists then decide the power-delta subresult.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test
{
    public class TD_1_12_2_3_MPP_PRX_FOD_MPLA_INTERVAL_CHECK : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #region Properties

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Filled by ValidatePrectDelta and read after the pair loop; any entry in PRECTFail makes
        /// the power-delta subtest fail, whatever PRECTPass holds.
        /// </summary>
        List<QIMsg> PRECTFail = new List<QIMsg>();
        List<QIMsg> PRECTPass = new List<QIMsg>();
        #endregion

        public TD_1_12_2_3_MPP_PRX_FOD_MPLA_INTERVAL_CHECK()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

            // These are static flags on MPP_Helper, so the change carries over to any later user
            // of the helper.
            MPP_Helper.isMultipleCondition = false;
            MPP_Helper.enableFWAssertion = true;
        }

        public bool ExecuteTestcase()
        {
            bool bret = false;
            ObjComm.Start_Service(testCase.TestId, null);
            {
                // Precondition

                // Step 1
                // Note : Nothing TBD
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coil = CoilType.TPT_MPP1;
                    // The wait scales with the number of selected test cases; for example, two
                    // selected cases double the base constant.
                    int timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                    // Follows the same capture flow as the window-offset test, but passes test
                    // case number 3.
                    ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.ReceiptCount_Validation);
                    ObjComm.waitforvalidMsgs(10, timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                        ComplianceSubtestEnum.Wireless, coil));
                }

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bret;
        }

        public bool ValidateTest()
        {
            bool bret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded, since ExecuteTestcase stores at most one per
                // run.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture, the test is aborted rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_ABORTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bret = false;
            // itesta covers the PLA interval and also carries the assertion outcome, itestb covers
            // the power delta, and itestc covers control stabilization.
            QITestResult itesta = new QITestResult("Verify PLA packet interval, limit [<=2.05]s", 1);
            QITestResult itestb = new QITestResult("Verify when load is above 7.5W PRECT_delta is less than 1W", 2);
            QITestResult itestc = new QITestResult("Verify Control Stabilizes", 3);

            try
            {
                #region Validation


                int start_index1 = 0;
                int stop_index1 = QiPktData.tcParams.TestStopInd;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                //Assertion Validation
                bool bMsgValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itesta, _128kHzAssertion, ref start_index1, "128kHz");
                // start_index1 is passed by ref and can be moved by each assertion check; a failed
                // check returns early, but finally still rolls up all three subresults.
                if (!bMsgValid)
                {
                    return bret;
                }

                bMsgValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itesta, _360kHzAssertion, ref start_index1, "360kHz");
                if (!bMsgValid)
                {
                    return bret;
                }

                // The interval, delta and stabilization checks all start from the index the
                // assertion checks leave behind, bounded by TestStopInd.
                Verify_PLA_time_interval(itesta, itestb, itestc, QiPktData, start_index1, stop_index1);

                #endregion Validation
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                     MethodInfo.GetCurrentMethod().Name +
                    ex.ToString());
            }
            finally
            {
                // Also runs on early return and after a logged exception; the rollup order is
                // itesta, itestc, itestb, which differs from the numbering.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itesta, itestc, itestb });
            }

            return bret;
        }

        private void Verify_PLA_time_interval(QITestResult itesta, QITestResult itestb, QITestResult itestc, QIvalidationhelper qiPktData, int start_index, int spIndex)
        {
            try
            {
                //Find all PLA packets
                List<QIMsg> re3 = qiPktData.qIMsgs.FindAll(x => (x.iMsgInd > start_index) && x.iMsgInd < spIndex && (int)x.msgType == (MsType.PROPRIETARY << 8 | PrMsgType.PLA));
                // The filter keeps PLA packets whose index lies strictly between the two bounds;
                // with fewer than two there is no gap to measure, so the interval subtest is
                // aborted and the delta and stabilization subtests are left untouched.
                if (re3.Count > 1)
                {
                    int fail_count = 0;
                    // Each adjacent pair is checked once, so n packets give n - 1 pairs.
                    for (int i = 0; i < re3.Count - 1; i++)
                    {
                        QIMsg pkt1 = re3[i];
                        QIMsg pkt2 = re3[i + 1];

                        // The gap runs from the end of one packet to the start of the next, not
                        // start to start; for example, a stop at 10.0 s and a next start at 12.1 s
                        // give 2.1 s, which is above 2.05, so the pair fails.
                        double dDif = pkt2.dStartTime - pkt1.dStopTime;
                        if (dDif > 2.05)
                        {
                            itesta.UpdateTestResult(TestResult.TR_FAIL);
                            string str = string.Format("[FAIL] Interval: {0}s, Between PLA Pkt [{1}s ~ {2}s]",
                                dDif, pkt1.dStartTime, pkt2.dStartTime);
                            // Each failing pair is recorded separately, so the result lists every
                            // gap over the limit.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itesta, re3[i].iMsgInd, pkt1.dStartTime, pkt2.dStartTime, str);
                            fail_count++;
                        }

                        // Runs for every pair, whether its gap failed or not, so the power-delta
                        // lists come from the same pairs as the interval check.
                        ValidatePrectDelta(itestb, pkt1, pkt2);
                    }
                    // Pass is set only when no pair failed, and its mapping then spans the first
                    // PLA packet to the last.
                    if (fail_count == 0)
                    {
                        itesta.UpdateTestResult(TestResult.TR_PASS);
                        itesta.UpdateTestDesc("Interval between PLA packets is within limit [<=2.05]s.");
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itesta, re3.First().GlobalPktIndex,
                            re3.First().dStartTime, re3.Last().dStartTime, "");
                    }


                    List<QIMsg> sel = null;
                    // A single failing pair fails the whole delta subtest, even if other pairs
                    // passed.
                    if (PRECTFail.Count > 0)
                    {
                        itestb.UpdateTestResult(TestResult.TR_FAIL);
                        sel = PRECTFail;
                    }
                    else if (PRECTPass.Count > 0)
                    {
                        itestb.UpdateTestResult(TestResult.TR_PASS);
                        itestb.UpdateTestDesc("PRECT_delta is less than 1W");
                        sel = PRECTPass;
                    }

                    // Both lists empty means no pair had both packets above 7.5 W, and that counts
                    // as a pass.
                    if (sel == null)
                    {
                        itestb.UpdateTestResult(TestResult.TR_PASS);
                        itestb.UpdateTestDesc("All Pla packets observed is <= 7.5W");
                    }
                    else
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestb, sel.First().GlobalPktIndex,
                            sel.First().dStartTime, sel.Last().dStartTime, "");

                    AssersionMsg controlAssertion;
                    // Stabilization is checked over all messages from the assertion index onward,
                    // apart from the PLA packets filtered above.
                    ObjComm.obj_MPPhelper.VerifyControlStatbilizes(start_index, qiPktData.allmgs, itestc, out controlAssertion);
                }
                else
                {
                    itesta.UpdateTestResult(TestResult.TR_ABORTED);
                    itesta.UpdateTestDesc("Less than two PLA packets after power stabilized, hence time interval cannot be measured. Verify setup and rerun.");
                }
            }
            catch (Exception ex)
            {
                // An exception here is only logged; each subresult keeps whatever was set before
                // it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                       MethodInfo.GetCurrentMethod().Name +
                       ex.ToString());
            }
        }

        private void ValidatePrectDelta(QITestResult itest, QIMsg pla_start, QIMsg pla_stop)
        {
            try
            {
                double prect_val = ObjComm.obj_MPPhelper.GetQIdecodedElement(pla_start.iMsgElements, MsgDecodedEnum.PRX_PRX_Measured_Power).DecodedVal;
                double prect_val1 = ObjComm.obj_MPPhelper.GetQIdecodedElement(pla_stop.iMsgElements, MsgDecodedEnum.PRX_PRX_Measured_Power).DecodedVal;
                // A pair is judged only when both packets report strictly more than 7.5 W; if
                // either side is 7.5 W or less, the pair is skipped and lands in neither list.
                if (prect_val > 7.5 && prect_val1 > 7.5)
                {
                    // This is an absolute difference, so a drop counts like a rise; for example, 9.0
                    // to 10.1 W gives 1.1, which fails.
                    double diff = Math.Abs(prect_val1 - prect_val);
                    // The pass limit is 1.05 W; for example, 8.0 W followed by 9.0 W gives 1.0 and
                    // passes.
                    if (diff <= 1.05)
                    {
                        //pass 
                        PRECTPass.Add(pla_start);
                    }
                    else
                    {
                        string str0 = string.Format("[FAIL] PLA PRECT: Delta: {0}W, ", diff);
                        string str1 = string.Format("Pkt1: {0}s [{1}W] ", pla_start.dStartTime, prect_val);
                        string str2 = string.Format("Pkt2: {0}s [{1}W]", pla_stop.dStartTime, prect_val1);

                        string finalStr = str0 + str1 + str2;
                        // Each failing pair sets the description with its own delta and the start
                        // times and powers of both packets.
                        itest.UpdateTestDesc(
                            finalStr);
                        // Only the earlier packet of the pair is stored, and the later mapping
                        // spans the first to the last stored packet.
                        PRECTFail.Add(pla_start);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a pair that cannot be decoded lands in
                // neither list and the pair loop carries on.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    MethodInfo.GetCurrentMethod().Name +
                    ex.ToString());
            }
        }

    }
}
