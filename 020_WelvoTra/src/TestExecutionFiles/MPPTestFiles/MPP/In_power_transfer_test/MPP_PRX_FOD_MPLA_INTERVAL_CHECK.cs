/*
 * Captures receiver messages from the tester and checks the PLA packets that follow both assertion
 * stages. Each gap between adjacent PLA packets must be at most 2.05 s. When both packets are
 * above 7.5 W, the FOD received-power estimate may change by at most 1.05 W between them, and
 * control must stabilize. ExecuteTestcase stores one QIvalidationhelper for a selected case, and
 * ValidateTest hands the first one to ValidateSubTest, which runs the assertion checks and then
 * Verify_PLA_time_interval. That method calls ValidatePrectDelta for each pair, and the two share
 * the instance lists below. Only maxInterval is cleared after use, so the other lists keep their
 * entries if the same instance validates again.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PRX_FOD_MPLA_INTERVAL_CHECK : TCExecutionAbstract
    {
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;

        /// <summary>
        /// PRECTFail and PRECTPass hold the first packet of each pair above 7.5 W, split by the
        /// delta limit. PRECTDELTA holds every such delta, and minPair and maxPair hold the pair
        /// with the smallest and the largest delta.
        /// </summary>
        private List<QIMsg> PRECTFail = new List<QIMsg>();
        private List<QIMsg> PRECTPass = new List<QIMsg>();
        private List<double> PRECTDELTA = new List<double>() ;
        private List<QIMsg> minPair = new List<QIMsg>();
        private List<QIMsg> maxPair = new List<QIMsg>();

        /// <summary>
        /// These hold every gap between adjacent PLA packets and the pair with the largest gap,
        /// filled in Verify_PLA_time_interval.
        /// </summary>
        private List<QIMsg> maxPairInterval = new List<QIMsg>();
        private List<double> maxInterval = new List<double>();

        public MPP_PRX_FOD_MPLA_INTERVAL_CHECK()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = false;
        }
        public override void PreExecutionCheck()
        {
        }
        public override bool  ExecuteTestcase()
        {
            bool bReturnStatus = false;

            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilTtype = AppFrameWork.CoilType._v2_TestMPPPass_FSK;

                int waitTimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPLA_CHECK_25W);

                ObjComm.waitforvalidMsgs(10, waitTimeInSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_PRX_FOD_MPLA_PARAM_CHECK, coilTtype));
            }
           

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return bReturnStatus;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool bReturnStatus = false;

            // Only the first captured helper is validated; ExecuteTestcase adds at most one, and
            // only for a selected case.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);


                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bReturnStatus;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturnStatus = false;

            // These three sub-results go to UpdateMainTestRes in the order itest, itest2, itest1,
            // and all three are reported even if an assertion check returns early.
            QITestResult itest = new QITestResult("Verify PLA packet interval, limit [<=2.05]s", 1);
            QITestResult itest1 = new QITestResult("Verify when load is above 7.5W PRECT_delta is less than 1W", 2);
            QITestResult itest2 = new QITestResult("Verify Control Stabilizes", 3);

            try
            {
                int start_index = 0;
                int stop_index = QiPktData.tcParams.TestStopInd;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                //Validate the assertion stage
                bool ret_res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest, _128kHzAssertion, ref start_index, "128kHz", true);
                if (!ret_res)
                    return bReturnStatus;
                ret_res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest, _360kHzAssertion, ref start_index, "360kHz", true);
                if (!ret_res)
                    return bReturnStatus;

                // start_index here is the value the assertion checks left, so PLA packets before
                // it are ignored.
                this.Verify_PLA_time_interval(itest, itest1, itest2,  QiPktData, start_index, stop_index);
               
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + Ex);
            }

            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest, itest2, itest1 });
            }
            return bReturnStatus;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }

       
        private void Verify_PLA_time_interval(QITestResult itesta, QITestResult itestb , QITestResult itestc, QIvalidationhelper qiPktData, int start_index,int spIndex)
        {
            try
            {
                //collect the list of PLA packets
                List<QIMsg> SelData = qiPktData.qIMsgs.FindAll(x => x.iMsgInd > start_index && x.iMsgInd < spIndex && x.msgType == MsgType.Power_Levels_Accepted__PLA_);

                //validate interval , max and min
                if (SelData.Count > 1)
                {
                    // The bounds are strict, so packets exactly at start_index or spIndex are
                    // excluded; with n PLA packets there are n-1 adjacent pairs.
                    int failctr = 0;
                    for (int i = 0; i < SelData.Count - 1; i++)
                    {
                        QIMsg pla_pkt_1 = SelData[i];
                        QIMsg pla_pkt_2 = SelData[i + 1];

                        // The gap runs from the end of one packet to the start of the next: a stop
                        // at 10.20 s and a next start at 12.30 s give 2.10 s, which exceeds 2.05
                        // and fails.
                        double intervalSeconds = pla_pkt_2.dStartTime - pla_pkt_1.dStopTime;
                      
                        // The value is added before Max is taken, so the comparison holds for a
                        // new maximum or a tie, and the latest such pair wins; for gaps 1.0, 1.5,
                        // 1.5 the third pair is kept. The largest gap is later reported multiplied
                        // by 1000.
                        maxInterval.Add(intervalSeconds);
                        if (intervalSeconds >= maxInterval.Max())
                        {
                            maxPairInterval = new List<QIMsg>() { pla_pkt_1, pla_pkt_2 };
                        }
                        // Every pair over the limit marks FAIL and gets its own mapping, and
                        // failctr decides below whether PASS is set.
                        if (intervalSeconds > 2.05)
                        {
                            itesta.UpdateTestResult(TestResult.FAIL);
                            string sres = string.Format("[FAIL] Interval: {0}s, Between PLA Pkt [{1}s ~ {2}s]", intervalSeconds, pla_pkt_1.dStartTime, pla_pkt_2.dStartTime);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itesta, SelData[i].iMsgInd, pla_pkt_1.dStartTime, pla_pkt_2.dStartTime, sres);
                            failctr++;
                        }

                        //Validate PRECT delta for load > 7.5W
                        ValidatePrectDelta(itestb, pla_pkt_1, pla_pkt_2);
                    }

                    //add measurements for MPLAs : Max, Min and Max interval
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.MPLA_MAX_INTERVAL_AFTER_INITIAL_MPLA, maxPairInterval.First().dStopTime, System.Linq.Enumerable.Max(maxInterval) * 1000, Measurement_Unit.MILLISECONDS, Measurement_Unit_Prefix.MICRO));
                    // PRECTDELTA has entries only if some pair had both packets above 7.5 W. The
                    // first such delta always sets maxPair, so First() has a pair to read.
                    if (PRECTDELTA.Count > 0)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.MPLA_MAX_DELTA_OF_PRECT, maxPair.First().dStopTime, PRECTDELTA.Max(), Measurement_Unit.Watt, Measurement_Unit_Prefix.MILLI));

                    //reset the measurements
                    maxInterval.Clear();

                    // PASS is set only when no pair exceeded 2.05 s, and the mapping then spans
                    // the first to the last PLA packet.
                    if (failctr == 0)
                    {
                        itesta.UpdateTestResult(TestResult.PASS);
                        itesta.UpdateTestDesc("Interval between PLA packets is within limit [<=2.05]s.", -1);

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itesta, SelData.First().GlobalPktIndex, SelData.First().dStartTime, SelData.Last().dStartTime, "");

                    }


                    //PRECT_delta is less than 1W , if all values are less than pass ,if alteast one is faile
                    List<QIMsg> final_pair_list = null;
                    // One failing pair makes the result FAIL even if others passed. When neither
                    // list has entries, no pair had both packets above 7.5 W, and the result is
                    // PASS with that note.
                    if (PRECTFail.Count > 0)
                    {
                        itestb.UpdateTestResult(TestResult.FAIL);
                        final_pair_list = PRECTFail;
                    }
                    else if (PRECTPass.Count > 0)
                    {
                        itestb.UpdateTestResult(TestResult.PASS);
                        itestb.UpdateTestDesc("PRECT_delta is less than 1W", -1);
                        final_pair_list = PRECTPass;
                    }
                    if (final_pair_list == null)
                    {
                        itestb.UpdateTestResult(TestResult.PASS);
                        itestb.UpdateTestDesc("All Pla packets observed is <= 7.5W", -1);
                    }
                    else
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestb, final_pair_list.First().GlobalPktIndex, final_pair_list.First().dStartTime, final_pair_list.Last().dStartTime, "");

                    //Always added, because else no data will not be displayed when all pairs pass           
                    if (PRECTDELTA.Count > 0)
                        itestb.UpdateTestDesc(string.Format("Measured Min PRECT_delta: {0}W at {1}s \n", PRECTDELTA.Min(), minPair.First().dStartTime) +
                            string.Format("Measured Max PRECT_delta: {0}W at {1}s", PRECTDELTA.Max(), maxPair.First().dStartTime), -1);



                    //verify control state
                    AssersionMsg controlStateChangeDurAFterPLA;
                    // Control stabilization is checked over all messages from start_index, and the
                    // outcome is written into itestc.
                    ObjComm.obj_MPPhelper.VerifyControlStatbilizes(start_index, qiPktData.allmgs, itestc, out controlStateChangeDurAFterPLA);

                }
                else
                {
                    // Only itesta is set to Aborted here; itestb and itestc keep their initial
                    // state.
                    itesta.UpdateTestResult(TestResult.Aborted);
                    itesta.UpdateTestDesc("Less than two PLA packets after power stabilized, hence time interval cannot be measured. Verify setup and rerun.", -1);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + Ex);
            }
        }


        /// <summary>
        /// Handles one adjacent PLA pair, and only when the FOD received-power estimate of both
        /// packets exceeds 7.5 W; a pair at or below that is skipped entirely. A delta up to 1.05 W
        /// passes, while 9.0 W to 10.2 W gives 1.2 W and fails with a description naming both
        /// packets.
        /// </summary>
        private void ValidatePrectDelta(QITestResult itest, QIMsg pla_start, QIMsg pla_stop)
        {
            try
            {
                double dPrecentIni = ObjComm.obj_MPPhelper.GetQIdecodedElement(pla_start.iMsgElements, MsgDecodedEnum.Received_power_estimate_using_FOD).DecodedVal;
                double dPrecentFinal = ObjComm.obj_MPPhelper.GetQIdecodedElement(pla_stop.iMsgElements, MsgDecodedEnum.Received_power_estimate_using_FOD).DecodedVal;

                if(dPrecentIni > 7.5 && dPrecentFinal > 7.5)
                {
                    // The delta is absolute, so a drop in received power counts like a rise; for
                    // example, going from 9 W to 8 W gives 1 W.
                    double dPrecentDelta = Math.Abs(dPrecentFinal - dPrecentIni);

                    PRECTDELTA.Add(dPrecentDelta);

                    // Min and Max are taken after the current delta is added, so the tests below
                    // hold when it is a new extreme or ties one. For deltas 0.4 then 0.2, the
                    // second call sets minPair to the second pair and leaves maxPair on the first.
                    double dpMin = PRECTDELTA.Min();
                    double dpMax = PRECTDELTA.Max();

                    if (dPrecentDelta <= 1.05)
                    {
                        PRECTPass.Add(pla_start);
                    }
                    else
                    {
                        string sres = string.Format("[FAIL] PLA PRECT: Delta: {0}W, ", dPrecentDelta) +
                                      string.Format("Pkt1: {0}s [{1}W] ", pla_start.dStartTime, dPrecentIni) +
                                      string.Format( "Pkt2: {0}s [{1}W]", pla_stop.dStartTime, dPrecentFinal);

                        itest.UpdateTestDesc(sres, -1);
                        PRECTFail.Add(pla_start);
                    }

                    if(dPrecentDelta <= dpMin)
                    {
                        dpMin = Math.Min(dpMin, dPrecentDelta);
                        minPair = new List<QIMsg>() { pla_start, pla_stop };
                    }
                    if (dPrecentDelta >= dpMax)
                    {
                        dpMax = Math.Max(dpMax, dPrecentDelta);
                        maxPair = new List<QIMsg>() { pla_start, pla_stop };
                    }
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + Ex);
            }
        }
    }
}
