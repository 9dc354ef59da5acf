/*
 * Runs MPP sub-test 1 and grades three sub-results from the captured message log: control
 * stabilises, P1 exceeds 1 W, and P2 stays at or below P1 scaled by the ratio of two sampled
 * voltages V2 / V1. ExecuteTestcase puts the captured messages in qIvalidationhelpers, and
 * ValidateTest passes only the first entry to ValidateSubTest. ValidateSubTest walks the log
 * forward with a shared start index StInd: each search begins where the previous match was found
 * and stops at the capture's TestStopInd. VerifyControlStabilizes must run before any voltage is
 * sampled, because it stores the time offset in tOffsetValue, which GetRMSVtgVal uses to place its
 * 1 ms sampling window. The three sub-results are merged into the parent result in a finally
 * block, so early returns and caught exceptions still report them.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    class MPP_PRX_POW_Communication_Stability_with_Tx_Power_drop : TCExecutionAbstract
    {
        /// <summary>
        /// Both assertion fields are copied from the helper's tcParams at the start of each
        /// ValidateSubTest call, and both must pass CheckForAssertionStatus before any other check
        /// runs.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// This offset is decoded from the Authentication_Response packet in
        /// VerifyControlStabilizes. GetRMSVtgVal divides it by 1000 and subtracts it from a packet
        /// time in seconds. It stays 0 until that packet is found and is not reset between calls on
        /// the same instance.
        /// </summary>
        double tOffsetValue = 0;

        /// <summary>
        /// The constructor gets the tester communication object and starts with an empty helper
        /// list, which ExecuteTestcase fills and ValidateTest reads.
        /// </summary>
        public MPP_PRX_POW_Communication_Stability_with_Tx_Power_drop()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool retnResult = false;
            // Start_Service and Stop_Service bracket the run even when the case is not selected.
            // An unselected case adds no helper, and ValidateTest then reports the test as
            // incomplete.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType testCoil = CoilType.MPP_Coil;
                // The wait scales with the number of selected test cases; for example, 3 selected
                // cases wait three times the per-case constant.
                int waitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.FullPropagation, true);
                // This waits on the tester, passing waitTime and the current update count, before
                // the collected messages are read below.
                ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // All messages captured in this run go into a single helper, and only the first
                // list entry is ever validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QIPingResponse, testCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return retnResult;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool retnRes = false;
            // With no helper, the whole test is marked incomplete and no sub-test runs.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This writes the result object's own TestResult back after ValidateSubTest has
                // updated it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return retnRes;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Ret = false;
            // The three sub-results are created before the try, so the finally block can merge
            // them even when validation stops early.
            var itest1 = new QiDataResultsModel.QITestResult("Verify control stabilises", 1);
            var itest2 = new QiDataResultsModel.QITestResult("Verify P1 > 1W", 2);
            var itest3 = new QiDataResultsModel.QITestResult("Verify P2 ≤ P1 x V2 / V1", 3);
            try
            {
                if (QiPktData != null && QiPktData.tcParams != null)
                {
                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                    int StInd = 0;
                    // StInd and SpInd bound every search in the log. StInd moves forward through
                    // ref parameters, while SpInd stays fixed at the capture's stop index.
                    int SpInd = QiPktData.tcParams.TestStopInd;
                    bool result = false;

                    // The 128 kHz assertion is checked first, then the 360 kHz one, and each check
                    // can advance StInd. A failure returns at once, leaving itest2 and itest3 as
                    // they were created.
                    result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                    if (!result)
                        return Ret;
                    result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                    if (!result)
                        return Ret;

                    bool bSt = VerifyControlStabilizes(QiPktData.allmgs, itest1, ref StInd, SpInd);

                    if (bSt)
                    {
                        // The Force_Response_Change assertion marks the end of the P1 phase: its
                        // index becomes the upper bound of the P1 search. Without it, the search
                        // runs to SpInd.
                        var ForceResAssr = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.Force_Response_Change, StInd, SpInd);
                        var ForceResSt = SpInd;
                        if (ForceResAssr != null)
                        {
                            ForceResSt = ForceResAssr.iMsgInd;
                        }

                        bool VoltageSt = true;
                        // GetPRECTTValue advances StInd and reports success through VoltageSt.
                        // When VoltageSt is false, nothing further is recorded or checked.
                        var res2 = ObjComm.obj_MPPhelper.GetPRECTTValue(QiPktData.allmgs, ref StInd, ForceResSt, itest2, true, out VoltageSt);
                        double PCERT1Val = res2.Item1;
                        QIMsg PCER1Pkt = res2.Item2;

                        if (VoltageSt)
                        {
                            testCase.m_MeasurementObj.Add(
                         ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PrectP1Val,
                         PCER1Pkt.dStartTime, PCERT1Val,
                         Measurement_Unit.U_Mil, Measurement_Unit_Prefix.P_Milli));
                            // A P1 below 1 W makes itest2 incomplete rather than failed, and the
                            // flow still goes on to the voltage and P2 steps.
                            ValP1Value(itest2, PCERT1Val);

                            // V1 is sampled around the same packet that gave P1, shifted back by
                            // the stored time offset.
                            double V1 = GetRMSVtgVal(itest2, PCER1Pkt, "V1");
                            testCase.m_MeasurementObj.Add(
                             ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.MeasV1,
                             PCER1Pkt.dStartTime, V1,
                             Measurement_Unit.U_Volt, Measurement_Unit_Prefix.P_Milli));

                            if (ForceResAssr != null)
                            {
                                // Validation after the change starts from the force-response
                                // assertion's index, not from where the P1 search stopped.
                                StInd = ForceResAssr.iMsgInd;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, "Received Force response change assertion at " + StaticHelpers.FormatTime(ForceResAssr.dStartTime));

                                StInd = ForceResAssr.iMsgInd;
                                ValAfterVtgChange(QiPktData, itest3, ref StInd, SpInd, PCERT1Val, V1);
                            }
                            else
                            {
                                // Without the assertion, the P2 comparison never runs and itest3
                                // keeps its initial state.
                                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                                itest2.UpdateTestDesc("[INC]:PTx failed to not to repond to XCE packets.Force response change assertion is missing");
                            }
                        }
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Couldn't capture the Ping Detected Assertions for 128kHz and 360kHz");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the sub-results keep whatever state they
                // had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, (testCase.TestId + " --> ValidateTest()" + ex));
            }
            finally
            {
                // This runs on every exit path, including the early returns after the assertion
                // checks.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QiDataResultsModel.QITestResult>() { itest1, itest2, itest3 });
            }
            return Ret;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        private double GetRMSVtgVal(QiDataResultsModel.QITestResult itest2, QIMsg PLAPkt, string desc)
        {
            // The sampling window starts 3 ms plus the time offset before the packet. For example,
            // an offset of 5 and a packet at 2.000 s give 2.000 - (0.005 + 0.003) = 1.992 s.
            double startTime = PLAPkt.dStartTime - ((tOffsetValue / 1000) + 0.003);
            double v1_rms = ValidateRMS(startTime, itest2, desc);
            return v1_rms;
        }

        private bool VerifyControlStabilizes(List<iMsg> allmgs, QiDataResultsModel.QITestResult itest1, ref int StInd, int SpInd)
        {
            bool bRet = false;

            QIMsg manualCapSt = null;
            QIMsgElement MsgElmt = null;

            // Step one finds an Authentication_Response carrying the time offset. Its decoded
            // value is kept for the later voltage readings, and its index becomes the new StInd.
            manualCapSt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.Authentication_Response, MsgDecodedEnum.QiTimeOffsetTxRT, out MsgElmt, StInd, SpInd);
            if (manualCapSt != null)
            {
                tOffsetValue = MsgElmt.DecodedVal;
                StInd = manualCapSt.iMsgInd;

                // Step two finds an RxConfig packet whose PLA interval field is checked against 0.
                // If this fails, no description is written here and false is returned.
                var RxConfigPkt = ObjComm.obj_MPPhelper.ValidatePacket(allmgs, MsgType.RxConfig, MsgDecodedEnum.PLAIntervalRT, 0, itest1, StInd, SpInd, out bool RxConfigSt);
                if (RxConfigSt)
                {
                    StInd = RxConfigPkt.iMsgInd;
                    // Step three takes the first XCE packet after the RxConfig as entry to the
                    // power transfer phase.
                    var XCEPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.PowerControlRuntimeDataReportRPP2, StInd, SpInd);
                    if (XCEPkt != null)
                    {
                        StInd = XCEPkt.iMsgInd;
                        itest1.UpdateTestDesc("System enterted power transfer phase");

                        // Step four gets the index where control stabilised, or -1. Only a real
                        // index advances StInd and lets the caller continue.
                        int res1 = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, allmgs, itest1, out AssersionMsg assertMsg, SpInd);
                        if (res1 != -1)
                        {
                            StInd = res1;
                            bRet = true;
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                    }

                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc("[INC]:PRx failed to send configuration packet");
            }
            return bRet;

        }

        private void ValAfterVtgChange(QIvalidationhelper QiPktData, QiDataResultsModel.QITestResult itest3, ref int StInd, int SpInd, double PCERT1Val, double V1)
        {
            try
            {
                // The Voltage_Change assertion is searched from the force-response index up to
                // SpInd.
                AssersionMsg VoltageChangeAsser = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.Voltage_Change, StInd, SpInd);

                if (VoltageChangeAsser != null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, VoltageChangeAsser, "");

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, "Received voltage change assertion at " + StaticHelpers.FormatTime(VoltageChangeAsser.dStartTime));
                    StInd = VoltageChangeAsser.iMsgInd;
                    // P2 comes from the first PowerLimitApplied packet, in list order, timed more
                    // than 0.2 s after the voltage change. This search covers the whole list and
                    // ignores StInd and SpInd. For example, an assertion at 3.10 s needs a packet
                    // later than 3.30 s.
                    var BcomPLAPkt = QiPktData.allmgs.Find(x => ((x.dStartTime > VoltageChangeAsser.dStartTime + 0.2) && x.msgType == MsgType.PowerLimitApplied));

                    if (BcomPLAPkt != null)
                    {
                        double P2 = 0;
                        var elemt = ObjComm.obj_MPPhelper.GetQIdecodedElement((BcomPLAPkt as QIMsg).iMsgElements, MsgDecodedEnum.PLALimitDesiredRPut);
                        // If the element is missing, P2 stays 0 and the P2 ≤ P1 x V2 / V1 check
                        // is not run.
                        if (elemt != null)
                            P2 = elemt.DecodedVal;

                        testCase.m_MeasurementObj.Add(
                         ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PrectP2Val,
                         (BcomPLAPkt as QIMsg).dStartTime, P2,
                         Measurement_Unit.U_Mil, Measurement_Unit_Prefix.P_Milli));

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, BcomPLAPkt as QIMsg, "Received PLA packet" + string.Format(" at {0}. P2:{1}W", StaticHelpers.FormatTime(BcomPLAPkt.dStartTime), P2));

                        // V2 is sampled the same way as V1, but relative to the P2 packet.
                        double V2 = GetRMSVtgVal(itest3, (BcomPLAPkt as QIMsg), "V2");

                        testCase.m_MeasurementObj.Add(
                         ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.MeasV2,
                         BcomPLAPkt.dStartTime, V2,
                         Measurement_Unit.U_Volt, Measurement_Unit_Prefix.P_Milli));

                        // A -1 from ValidateRMS fails the >= 0 test, so the comparison is skipped
                        // and itest3 is marked incomplete. A V1 of exactly 0 still passes this
                        // guard.
                        if (elemt != null && V1 >= 0 && V2 >= 0)
                            VerifyP2WithinRange(itest3, V1, V2, PCERT1Val, P2);
                        else
                        {
                            itest3.UpdateTestResult(TestResult.INCOMPLETE);
                            itest3.UpdateTestDesc("[INC]:Couldn't measure P2, V1 or V2, please verify setup and rerun");
                        }
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.INCOMPLETE);
                        itest3.UpdateTestDesc("[INC]:PLA packet was not found, please verify setup and rerun");
                    }
                }
                else
                {
                    itest3.UpdateTestDesc("[INC]:PTx failed to change inverter input voltage.Voltage change assertion is missing");
                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the caller's finally block still
                // merges itest3.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, (testCase.TestId + " --> ValAfterVtgChange()" + ex));
            }
        }

        /// <summary>
        /// Returns -1 when no samples arrive or an exception is thrown; the P2 check is then not
        /// run.
        /// </summary>
        private double ValidateRMS(double startTime, QiDataResultsModel.QITestResult itest, string desc = "")
        {
            double rmsVal = -1;
            try
            {
                // An interval of 0.001 gives a 1 ms window starting at startTime.
                double interval = 0.001;
                var sampleRes = FWAppObj.FWHost.RTDataManager.GetListOfValForGvnInterval(2, startTime, interval);
                List<double> samples = sampleRes.Item1;
                bool isComplete = sampleRes.Item2;
                if (samples != null && samples.Count > 0)
                {
                    // Partial data is still used for the RMS value; the shortfall is only logged.
                    if (!isComplete)
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, "Found partial sample data between " + string.Format("{0} and {1}", startTime, startTime + interval));
                    string sampleVals = string.Join(",", samples);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, "Voltage(" + desc + ") sample values received:" + string.Format("[{0}] between {1} and {2}", sampleVals, startTime, startTime + interval));
                    rmsVal = ObjComm.obj_MPPhelper.getRMSValue(samples);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, string.Format("RMS value:{0}", rmsVal));
                    itest.UpdateTestDesc(string.Format("Measured voltage (rms over >= 1ms) {0} = {1}V at {2}s", desc, rmsVal, startTime));
                }
                else
                {
                    // With no samples, the sub-test becomes incomplete and the method returns -1.
                    itest.UpdateTestDesc(string.Format("[INC]:Couldn't measure voltage (rms over >= 1ms) at {0}s", startTime));
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, (testCase.TestId + "-- > GetADCVoltageValue()" + ex));
            }
            return rmsVal;
        }

        private static void ValP1Value(QiDataResultsModel.QITestResult itest2, double PCERT1Val)
        {
            string resPrefix = "";
            // Exactly 1 W passes, because only values below 1 are rejected. For example, 0.8 gives
            // [INC] and 1.0 gives PASS.
            if (PCERT1Val < 1)
            {
                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                resPrefix = "[INC]:";
            }
            else
            {
                itest2.UpdateTestResult(TestResult.PASS);
            }
            itest2.UpdateTestDesc(string.Format("{0}Expected range:P1 > 1W. Measured P1: {1}W", resPrefix, PCERT1Val));
        }

        private void VerifyP2WithinRange(QiDataResultsModel.QITestResult itest2, double V1, double V2, double PCERT1Val, double PCERT2Val)
        {
            // For example, P1 = 5 W, V1 = 10 V and V2 = 8 V give a limit of 4 W, so P2 = 3.9
            // passes and P2 = 4.2 fails. With V1 = 0 and V2 > 0 the ratio is positive infinity, so
            // any P2 passes. With both voltages at 0 the ratio is NaN, so the comparison is false
            // and the check fails.
            double calVal = PCERT1Val * (V2 / V1);
            string resPrefix = "";
            if (PCERT2Val <= calVal)
            {
                itest2.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                resPrefix = "[FAIL]:";
            }

            itest2.UpdateTestDesc(resPrefix + "Expected range:P2 ≤ P1 x V2 / V1 \nMeasured values " + string.Format("\nP2: {0}W", PCERT2Val) +
                string.Format("\nP1 x V2/V1: {0} \nP1: {1}W \nV1: {2}V V2: {3}V", calVal, PCERT1Val, V1, V2));
        }
    }
}
