/*
 * Drives one MPP power-transfer test through the tester connection and then grades the captured
 * traffic into sub-results. ExecuteTestcase starts the service and, only when the test is
 * selected, starts the MPP case, requests the two power-transfer user actions, waits for messages
 * and stores the capture as a QIvalidationhelper. ValidateTest must run afterwards because it
 * grades only the first stored capture. ValidateSubtest finds the power-transfer phase and then
 * checks four things: the spacing of an XCE/ACK/response sequence, whether the target load is
 * reached after the ramp-end and fixed-load assertions, control stability, and the response timing
 * of the first 100 XCE packets. Each check becomes a QITestResult added to the parent result, and
 * which ones appear depends on how far the nested lookups succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase;
using QiDataModelTPR.MPP_Development;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_10_4_1_MPP_PTX_CPX_POW_XCE_HANDLING_TC1a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one capture per run; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }

        /// <summary>
        /// Fetches the tester connection from QI_TesterCommCfg and starts with an empty capture
        /// list, so calling ValidateTest before ExecuteTestcase reports a rerun.
        /// </summary>
        public TD_1_10_4_1_MPP_PTX_CPX_POW_XCE_HANDLING_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            // Start_Service and Stop_Service bracket the run whether or not the test is selected,
            // so an unselected test opens and closes the service but stores no capture, and later
            // validates as TestRerunRequired.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = CoilType.TX_ETSI_BASE_PRIMARY;
                ObjComm.startTestCase_MPP(1, coil, MPP_TestCase_Phase.In_PowerTransfer, true, true, null, 1);
                ObjComm.Pol_UserInteractions(TestAction.MaintainPower_PowerTransfer, CoilType.RX_ETSI_BASE_SECONDARY);
                ObjComm.Pol_UserInteractions(TestAction.StartCharging_PowerTransfer, coil);
                // Getupdatedmsgs is read only after this wait, so the stored capture is whatever
                // was collected by then.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coil));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;
            // An empty list means ExecuteTestcase stored nothing, either because the test was not
            // selected or because it was not run; that case is reported as a rerun, not as a
            // failure.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestRerunRequired);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            // All sub-results are built up front, but each is added to testobj only on the branch
            // that decides it, so qiTResult1 appears only when the phase is missing.
            QITestResult qiTResult1 = new QITestResult("TD_1_10_4_1 : Verify power transfer phase", 1);
            QITestResult qiTResult2 = new QITestResult("TD_1_10_4_1 : Verify target load", 7);
            QITestResult tintervals = new QITestResult("TD_1_10_4_1 : Verify tinterval", 2);
            QITestResult control_stability = new QITestResult("TD_1_10_4_1 : Verify control stability", 4);
            QITestResult res_xce = new QITestResult("TD_1_10_4_1 : Verify response of XCE packet", 5);
            QITestResult res_tRe = new QITestResult("TD_1_10_4_1 : Verify tResponse", 6);
            try
            {
                #region Verify Power Transfer Phase
                // From here on, packets are read only from the phase's own list qIPhase_PT.qIMsgs.
                QIPhaseControl qIPhase_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.RP_CONTROL_ERROR_PKT);
                if (qIPhase_PT != null)
                {
                    #region Time between XCE
                    List<MsgType> sequence = new List<MsgType>();
                    // Asks for the pattern XCE, ACK, XCE response, ACK, XCE; the first and last
                    // returned messages bound the measured interval.
                    List<QIMsg> qIMsgs = ObjComm.obj_MPPhelper.GetQImsgSequencefromList(qIPhase_PT.qIMsgs, new List<MsgType>()
                       {
                           MsgType.RP_CONTROL_ERROR_PKT,
                           MsgType.ACK_RESPONSE_PACKET,
                           MsgType.RP_XCE_RESPONSE_PACKET,
                           MsgType.ACK_RESPONSE_PACKET,
                           MsgType.RP_CONTROL_ERROR_PKT,
                        }, out sequence);
                    // With two or fewer matched messages, no interval result is added at all.
                    if (qIMsgs.Count > 2)
                    {
                        // dStartTime is in seconds, matching the 1000 ± 100 ms limit in the text.
                        // For example, 0.95 passes, while 1.15 or 0.85 gives TestRerunRequired
                        // rather than FAIL.
                        double txceinterval = qIMsgs.Last().dStartTime - qIMsgs.First().dStartTime;
                        if (txceinterval >= 0.9 && txceinterval <= 1.1)
                            tintervals.UpdateTestResult(TestResult.PASS);
                        else
                            tintervals.UpdateTestResult(TestResult.TestRerunRequired);

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tintervals, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.Last().dStartTime, $"Measured txce_interval is {StaticHelpers.FormatTime(txceinterval, Units.MILLI)}, limit : 1000 ± 100ms.");
                        testobj.AddTest(tintervals);
                    }
                    #endregion

                    //Verify the Target Load
                    sequence = new List<MsgType>();
                    // Takes the first ramp-end assertion anywhere in the capture. The fixed-load
                    // assertion must then come after both this assertion and the phase's first
                    // packet.
                    AssersionMsg loadrampEnd = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.eRampEnd);
                    if (loadrampEnd != null)
                    {
                        AssersionMsg fixedLoad = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd && x.msgType == MsgType.eFixedLoad && x.iMsgInd > loadrampEnd.iMsgInd);
                        if (fixedLoad != null)
                        {
                            // The XCE packet located before the fixed-load assertion sets the
                            // start time for the search for stable rectified values.
                            QIMsg xce_N = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_PT.qIMsgs, fixedLoad);
                            if (xce_N != null)
                            {
                                double ptx_avg = 0, ptx_rect_vol = 0, stableCount_rect = 0,
                               stable_timestamp = 0, stability_time = 0;
                                double mintheoretical_val = 0, max_theoretical_val = 0;


                                //Get all the values after Target Load is reached.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_N.dStartTime, out ptx_avg, out ptx_rect_vol, out stableCount_rect,
                                   out stable_timestamp, out stability_time);

                                // The load counts as reached only when stableCount_rect is
                                // strictly above mintheoretical_val; an equal or lower value asks
                                // for a rerun.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out mintheoretical_val, out max_theoretical_val);

                                qiTResult2.UpdateTestResult(stableCount_rect > mintheoretical_val ? TestResult.PASS : TestResult.TestRerunRequired);
                                // Maps the result to the XCE packet and to the window from
                                // stable_timestamp to stable_timestamp + stability_time.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiTResult2, xce_N.GlobalPktIndex, stable_timestamp, stable_timestamp + stability_time, (qiTResult2.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + $" at {StaticHelpers.FormatTime(stable_timestamp, Units.SECONDS)}");
                            }
                            else
                            {
                                qiTResult2.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                qiTResult2.UpdateTestResult(TestResult.TestRerunRequired);
                            }
                            testobj.AddTest(qiTResult2);

                            // Control stability passes whenever a fixed-load assertion exists. The
                            // lookup below only chooses where the result is mapped, falling back
                            // to the fixed-load assertion itself when no XCE packet precedes it.
                            control_stability.UpdateTestResult(TestResult.PASS);

                            QIMsg xce_NN = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_PT.qIMsgs, fixedLoad);
                            if (xce_NN != null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(control_stability, xce_NN, $"Control stabilized at {StaticHelpers.FormatTime(xce_NN.dStartTime, Units.SECONDS)}.");
                            else
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(control_stability, fixedLoad, $"Control stabilized at {StaticHelpers.FormatTime(fixedLoad.dStartTime, Units.SECONDS)}.");

                            testobj.AddTest(control_stability);

                            #region Verify Tresponse, Xce and ack packet
                            // Every XCE packet in the phase is collected; at least 100 are
                            // required and only the first 100 are judged, so each packet counts as
                            // one percent in the texts below.
                            List<QIMsg> all_xce = qIPhase_PT.qIMsgs.FindAll(x => x.msgType == MsgType.RP_CONTROL_ERROR_PKT);
                            bool test3_msg = true, test3_msg3 = true;
                            int failcount = 0;
                            int cteMsg = 0;
                            if (all_xce.Count >= 100)
                            {
                                List<double> val = new List<double>();
                                for (int index = 0; index < 100; index++)
                                {
                                    // The returned array is read by position. A -1 in [0] counts
                                    // as a missing response. A -1 in [1] together with a measured
                                    // time in [2] counts as a tResponse out of limits. Any
                                    // measured [2] joins the min/max list.
                                    var findXCE = ObjComm.obj_MPPhelper.Verify_tResponse_XCE_HANDLING(qIPhase_PT.qIMsgs, all_xce[index], false);
                                    double xCEResponseDelta = findXCE[1];
                                    // This test comes first, so a packet with an out-of-limit time
                                    // is never also counted as missing.
                                    if (xCEResponseDelta == -1 && findXCE[2] != -1)
                                    {
                                        failcount++;

                                        // Only the first out-of-limit packet is mapped to res_tRe;
                                        // later ones are only counted.
                                        if (test3_msg)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_tRe, all_xce[index].GlobalPktIndex, all_xce[index].dStartTime, all_xce[index].dStopTime, $"Measured Tresponse time between XCE and its response {StaticHelpers.FormatTime(findXCE[2], Units.SECONDS)}.");
                                            test3_msg = false;
                                        }
                                    }
                                    else if (findXCE[0] == -1)
                                    {
                                        cteMsg++;
                                        // Up to five missing responses are tolerated. The sixth
                                        // sets res_xce to rerun, and only that packet is mapped.
                                        if (cteMsg > 5)
                                        {
                                            res_xce.UpdateTestResult(TestResult.TestRerunRequired);
                                            if (test3_msg3)
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_xce, all_xce[index].GlobalPktIndex, all_xce[index].dStartTime, all_xce[index].dStopTime, string.Format("Response for XCE packet was not found {0}. Verify setup and rerun.", all_xce[index].dStartTime));
                                                test3_msg3 = false;
                                            }
                                        }
                                    }
                                    if (findXCE[2] != -1)
                                        val.Add(findXCE[2]);
                                }
                                // res_xce is added only when it was marked for rerun; with five or
                                // fewer missing responses it is left out.
                                if (res_xce.TestResult == TestResult.TestRerunRequired)
                                {
                                    res_xce.UpdateTestDesc($"BSUT did not send {cteMsg} responses for XCE packets. Verify setup and rerun.");
                                    testobj.AddTest(res_xce);
                                }
                                // Fewer than five out-of-limit times pass, whatever cteMsg is. For
                                // example, failcount 3 with cteMsg 2 passes and reports 95% in
                                // limits, while failcount 5 with cteMsg 1 fails and reports 6% not
                                // in limits.
                                res_tRe.UpdateTestResult(failcount < 5 ? TestResult.PASS : TestResult.FAIL);
                                if (res_tRe.TestResult == TestResult.FAIL)
                                    res_tRe.UpdateTestDesc($"Measured {failcount + cteMsg}% Tresponses are not in the limits.");
                                else
                                    res_tRe.UpdateTestDesc($"Measured {100 - (failcount + cteMsg)}% Tresponses are in the limits.");

                                // When any time was measured, a further description gives the
                                // minimum and maximum of val against the 3–10 ms limit.
                                if (val.Count > 0)
                                    res_tRe.UpdateTestDesc($"Measured min Tresponse is {StaticHelpers.FormatTime(val.Min(), Units.SECONDS)}, max Tresponse is {StaticHelpers.FormatTime(val.Max(), Units.SECONDS)}, limit [3ms ~ 10ms].");

                                testobj.AddTest(res_tRe);
                            }
                            else
                            {
                                // With fewer than 100 XCE packets, no timing is judged and res_tRe
                                // is not added.
                                res_xce.UpdateTestResult(TestResult.TestRerunRequired);
                                res_xce.UpdateTestDesc($"Sufficient count of XCE packet was not found. Verify setup and rerun.");
                                testobj.AddTest(res_xce);
                            }
                            #endregion
                        }
                        else
                        {
                            // A ramp end without a later fixed-load assertion fails control
                            // stability instead of asking for a rerun.
                            control_stability.UpdateTestResult(TestResult.FAIL);
                            control_stability.UpdateTestDesc("Tester did not send XCE packet with ±3 as value.");
                            testobj.AddTest(control_stability);
                        }
                    }
                    else
                    {
                        // With no ramp-end assertion at all, no load, interval-independent timing
                        // or stability checks run beyond this one result.
                        control_stability.UpdateTestResult(TestResult.FAIL);
                        control_stability.UpdateTestDesc("Target load was not applied. Verify setup and rerun.");
                        testobj.AddTest(control_stability);
                    }
                }
                else
                {
                    // Without a power-transfer phase, no other sub-result is produced.
                    qiTResult1.UpdateTestResult(TestResult.TestRerunRequired);
                    qiTResult1.UpdateTestDesc("BSUT did not enter power transfer phase at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(qiTResult1);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception ends grading. Sub-results already added to testobj stay, the error
                // goes only to the debug log, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> ValidateSubtest(){ex}");
            }

            return result;
        }
    }
}
