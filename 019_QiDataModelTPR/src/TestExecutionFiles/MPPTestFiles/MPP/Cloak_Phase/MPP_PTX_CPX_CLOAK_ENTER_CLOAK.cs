/*
 * Drives one MPP cloak test run and then checks the captured traffic for it. ExecuteTestcase sets
 * up the tester, selects the coil and cloak reason, and waits for messages. It stores the captured
 * messages in a QIvalidationhelper list. ValidateTest hands the first stored helper to
 * ValidateSubTest. ValidateSubTest checks a nested chain of packets: a service request with a 0.5
 * s cloak delay, an End_Power_Transfer carrying the selected cloak reason, and more than five
 * cloak phases with their timings and voltage levels. At each step a missing piece marks that step
 * SKIPPED and stops the chain. The same sub-test ID feeds cloakReasonBasedOnEnum in both the run
 * and the check, so the configured reason and the expected reason match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using TelroTra;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    /// <summary>
    /// Test case class driven through the TCExecutionAbstract overrides; its shared state is
    /// qIvalidationhelpers, filled by ExecuteTestcase and read by ValidateTest.
    /// </summary>
    public class MPP_PTX_CPX_CLOAK_ENTER_CLOAK : TCExecutionAbstract
    {
        /// <summary>
        /// Needs no preparation before the run, so the body is empty.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Adds no pre-validation rule of its own and always lets validation go ahead.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Runs the cloak scenario between Start_Service and Stop_Service. The setup and capture
        /// only happen when the test is selected. Returns bStatus as initialised, since no step
        /// changes it.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bStatus = false;
            // Start_Service and Stop_Service bracket the run with the same TestId. Stop_Service is
            // reached whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One coil value is used for selection, for starting the MPP case and for the SET
                // interaction, so all three steps act on the same coil.
                CoilType activeCoiltype = CoilType.COIL_TPR_1_AG_MPP;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(activeCoiltype);
                // Only in the QI11 or QI12 DUT host modes is the tester set to a user-defined
                // QI10_DUT version before the MPP case starts.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.QI11_DUT_HOST || LordeLix.QIHelper.QIAppmode == QIAppMode.QI12_DUT_HOST)
                    ObjComm.objTester.ObjTesterAPI.configureUserDefinedVersion(true, QIAppMode.QI10_DUT);

                
                    // Starts the MPP case in Cloak_Phase. The cloak reason is sent afterwards, and
                    // both come before the user interactions and the message wait.
                    ObjComm.startTestCase_MPP(1, activeCoiltype, MPP_TestCase_Phase.Cloak_Phase);

                
                // The sub-test ID taken from the test case enum picks the cloak reason.
                // ValidateSubTest repeats this lookup to know which EOP reason to expect.
                CloakReason cloakReason = cloakReasonBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // The reason goes to the tester as the enum's integer value. The EOP check later
                // compares its ParamValue with this same integer.
                ObjComm.objTester.ObjTesterAPI.setReasonForCloaking((int)cloakReason);

                // Resets with the default coil before setting the active coil. The order is RESET
                // first, then SET.
                ObjComm.Pol_UserInteractions(TestAction.RESET, CoilType.COIL_TPR_5_DEFAULT);

                ObjComm.Pol_UserInteractions(TestAction.SET, activeCoiltype);

                // Blocks until the wait condition on the message update count is met. It passes an
                // empty status message. Validation only sees what has arrived by then.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Keeps one helper per run, built with ComplianceSubtestEnum.NONE and the active
                // coil. ValidateTest reads only index 0.
                qIvalidationhelpers.Add((new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, activeCoiltype)));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;

        }
        /// <summary>
        /// Validates only when a capture exists. With an empty list nothing is added to the result
        /// object, and bStatus stays false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bStatus = false;
            // Guards against validation running without ExecuteTestcase having stored a capture.
            if(qIvalidationhelpers.Count>0 )
             ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

            return bStatus;
        }

        /// <summary>
        /// Adds sub-results to testobj in a fixed chain: SRQ, EOP, a tTerminate/tCloak pair per
        /// cloak sequence, DPL, then CPL per sequence. Each check depends on the one before it. Any
        /// exception is logged and ends the chain, but results already added stay in testobj.
        /// Returns bStatus unchanged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bStatus = false;
            CloakReason cloakReason = cloakReasonBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
            // The second constructor argument numbers each sub-result: 1 SRQ, 2 EOP, 3 sequence
            // count, 4 tTerminate, 5 tCloak, 6 DPL, 7 CPL.
            QITestResult SRQPacket = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/cloakl delay", 1);
            QITestResult EOPPacket = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify EOP packet with Cloak: " + cloakReason.ToString() + " reason", 2);
            QITestResult CloakPhaseSeq = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify 5 Cloak Phase", 3);
            QITestResult tTerm, tCloak;
            QITestResult DPL_meas = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Measure DPL", 6);
            QITestResult CPL_meas;
            try
            {
                // Finds the CAPABILITIES phase that holds the SPC_PROPRIETARY_NEGOTIATION_360
                // message. Its index later bounds the search for the ping phase before cloaking.
                QIPhaseControl nego_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.CAPABILITIES, 0, 0, MsgType.SPC_PROPRIETARY_NEGOTIATION_360);
                if (nego_360 != null)
                {
                    // Takes the last service request in that phase whose SPC_REQUEST_TYPE element
                    // matches the given value.
                    QIMsg SRQ_cloak = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(nego_360.qIMsgs, MsgType.SPC_PROPRIETARY_SERVICE_REQUEST, MsgDecodedEnum.SPC_REQUEST_TYPE, 245);
                    if (SRQ_cloak != null)
                    {
                        var srqtime = SRQ_cloak.iMsgElements.GetMsgElement(MsgDecodedEnum.DELAY_OF_CLOAK_IN_MILLISECONDS);
                        if (srqtime != null)
                        {
                            double time = srqtime.DecodedVal;
                            // The decoded delay is compared exactly with 0.5. The SKIPPED text
                            // calls this 500 ms, so any other value, even a close one, skips the
                            // rest of the chain.
                            if (time == 0.5)
                            {
                                SRQPacket.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SRQPacket, SRQ_cloak, "SRQ/Cloakl packet with 500ms delay configuration was found at " + StaticHelpers.FormatTime(SRQ_cloak.dStartTime));
                                testobj.AddTest(SRQPacket, true);
                                // Only after the SRQ passes does the code look for a Cloak_Phase,
                                // and then for the EOP inside it.
                                QIPhaseControl EOPCloak_Cmd = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase);
                                if (EOPCloak_Cmd != null)
                                {
                                    QIMsg EOP = ObjComm.obj_MPPhelper.GetExpectedQIMessage(EOPCloak_Cmd.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EOP_REASON);
                                    if (EOP != null)
                                    {
                                        var eopReason = EOP.iMsgElements.GetMsgElement(MsgDecodedEnum.EOP_REASON);
                                        // The reason must equal the integer sent in
                                        // ExecuteTestcase. For example, sub-test ID 2 gives OTP,
                                        // so only an EOP whose ParamValue equals
                                        // (int)CloakReason.OTP passes.
                                        if (eopReason != null && eopReason.ParamValue == (int)cloakReason)
                                        {
                                            EOPPacket.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EOPPacket, EOP, "EOP with Cloak:" + cloakReason.ToString() + " reason was found at " + StaticHelpers.FormatTime(EOP.dStartTime));
                                            testobj.AddTest(EOPPacket, true);
                                            // Keeps only Cloak_Phase entries that contain an
                                            // End_Power_Transfer, in capture order. Each entry
                                            // therefore has a TerminateMSG, so later Find calls on
                                            // it do not return null.
                                            var qIPhase_CloakPhase_list = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Cloak_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.End_Power_Transfer) != null);
                                            QIMsg TerminateMSG = null, CloakMSG = null;
                                            // Needs at least six cloak phases with an EOP. With
                                            // exactly six, the first loop makes up to five CPL
                                            // entries (i = 1..5) and the second loop makes five
                                            // tTerminate/tCloak pairs (i = 0..4).
                                            if (qIPhase_CloakPhase_list.Count > 5)
                                            {
                                                // Maps each EOP message to the voltage sampled just
                                                // before it. The CPL checks read this map after DPL
                                                // is known.
                                                var expscab = new Dictionary<QIMsg, double>();
                                                // Starts at 1, so the first cloak phase's EOP never
                                                // gets a CPL sample.
                                                for (int i = 1; i < qIPhase_CloakPhase_list.Count; i++)
                                                {
                                                    TerminateMSG = qIPhase_CloakPhase_list[i].qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer);
                                                    // Entries are added only when some earlier ping
                                                    // phase holds an LP_COIL_FERTOD message. Otherwise
                                                    // that EOP has no CPL entry.
                                                    var ping = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Ping_Phase && x.index < qIPhase_CloakPhase_list[i].index && x.qIMsgs.Find(y => y.msgType == MsgType.LP_COIL_FERTOD) != null);
                                                    if (ping != null)
                                                    {
                                                        var temp = ping.qIMsgs.Find(x => x.msgType == MsgType.LP_COIL_FERTOD);
                                                        // Samples GetAverageValue with a start 10 ms before
                                                        // the EOP start and a 0.002 window argument. A
                                                        // repeated key would make Add throw, and the catch
                                                        // block would then end validation.
                                                        expscab.Add(TerminateMSG, FWAppObj.FWHost.RTDataManager.GetAverageValue(2, TerminateMSG.dStartTime - 0.010, 0.002, ""));
                                                    }
                                                }
                                                // Builds a tTerminate result and a tCloak result for
                                                // each cloak phase except the last one, numbered
                                                // from 1 in their names.
                                                for (int i = 0; i + 1 < qIPhase_CloakPhase_list.Count; i++)
                                                {
                                                    tTerm = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + string.Format(" : Verify tTerminate {0} cloak sequence", i + 1), 4);
                                                    tCloak = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + string.Format(" : Verify tCloak {0} cloak sequence", i + 1), 5);
                                                    TerminateMSG = qIPhase_CloakPhase_list[i].qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer);
                                                    // Finds the response to this phase's EOP by its
                                                    // CHARGE_STATUS_VALUE element. Only a Charge_Status
                                                    // response leads to the timing checks.
                                                    CloakMSG = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_CloakPhase_list[i].qIMsgs, TerminateMSG, MsgDecodedEnum.CHARGE_STATUS_VALUE);
                                                    if (CloakMSG != null && CloakMSG.msgType == MsgType.Charge_Status)
                                                    {
                                                        // Looks for a Power_transfer_Phase holding
                                                        // POWER_TRANSMITTING_STARTING, with this cloak
                                                        // phase's index passed to the search.
                                                        QIPhaseControl tIMsgGap = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhase_CloakPhase_list[i].index, 0, MsgType.POWER_TRANSMITTING_STARTING);
                                                        if (tIMsgGap != null)
                                                        {
                                                            QIMsg TMsg = tIMsgGap.qIMsgs.Find(x => x.msgType == MsgType.POWER_TRANSMITTING_STARTING);
                                                            // tTerminate runs from the end of the Charge_Status
                                                            // response to the start of
                                                            // POWER_TRANSMITTING_STARTING, in seconds.
                                                            var tIMsgGapDelay = TMsg.dStartTime - CloakMSG.dStopTime;
                                                            // Limit is 0.028 s. For example, a gap of 0.025
                                                            // passes and 0.030 fails. The measurement object
                                                            // stores the gap times 1000 with the MILLI prefix.
                                                            tTerm.UpdateTestResult(tIMsgGapDelay <= 0.028 ? TestResult.PASS : TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tTerm, TMsg.GlobalPktIndex, CloakMSG.dStopTime, TMsg.dStartTime, "Measured tTerminate at " + StaticHelpers.FormatTime(TMsg.dStartTime) + " is " + StaticHelpers.FormatTime(tIMsgGapDelay) + ", Limit[ ≤ 28]ms");

                                                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tterminate, CloakMSG.dStopTime.ToString(), tIMsgGapDelay * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));


                                                            // Passes the current cloak phase's index to find the
                                                            // following Cloak_Phase, which tCloak is measured
                                                            // against.
                                                            QIPhaseControl nextCloakPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, qIPhase_CloakPhase_list[i].index);


                                                            if (nextCloakPhase != null)
                                                            {

                                                                // Uses the last ping phase with LP_COIL_FERTOD that
                                                                // comes before the next cloak phase, not the first
                                                                // one after the current one.
                                                                QIPhaseControl nextpingPhase = QiPktData.QIPhaseControl.FindLast(x => x.index < nextCloakPhase.index && x.PhaseType == Phase_Type.Ping_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.LP_COIL_FERTOD) != null);
                                                                if (nextpingPhase != null)
                                                                {
                                                                    QIMsg NextPing = nextpingPhase.qIMsgs.Find(x => x.msgType == MsgType.LP_COIL_FERTOD);
                                                                    // tCloak runs from the end of the Charge_Status
                                                                    // response to the start of that ping's
                                                                    // LP_COIL_FERTOD message.
                                                                    var tCload = NextPing.dStartTime - CloakMSG.dStopTime;
                                                                    // Window is 0.475 to 0.525 s inclusive. For example,
                                                                    // 0.500 passes and 0.530 fails.
                                                                    tCloak.UpdateTestResult(tCload >= 0.475 && tCload <= 0.525 ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tCloak, NextPing.GlobalPktIndex, CloakMSG.dStopTime, NextPing.dStartTime, "Measured tCloak between EOP end time " + StaticHelpers.FormatTime(CloakMSG.dStopTime) + " and next EOP start time " + StaticHelpers.FormatTime(NextPing.dStartTime) + " is " + StaticHelpers.FormatTime(tCload) + ", Limit [475 <=tCloak<= 525]ms");
                                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tcloak, CloakMSG.dStopTime.ToString(), tCload * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));
                                                                }
                                                                else
                                                                {
                                                                    // Without a ping before the next cloak phase, tCloak
                                                                    // is skipped for this sequence. tTerminate keeps its
                                                                    // own result.
                                                                    tCloak.UpdateTestResult(TestResult.SKIPPED);
                                                                    tCloak.UpdateTestDesc(string.Format("{0} PingPhase was not found after cloak Phase sequence was not found, Verify setup and rerun", i + 1));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                tCloak.UpdateTestResult(TestResult.SKIPPED);
                                                                tCloak.UpdateTestDesc(string.Format("{0} cloak Phase sequence was not found, Verify setup and rerun", i + 1));
                                                            }

                                                            // tCloak is added only when the power-transfer phase
                                                            // was found. When tTerminate is skipped at that
                                                            // stage, no tCloak entry appears.
                                                            testobj.AddTest(tCloak, true);
                                                        }
                                                        else
                                                        {
                                                            // No power-transfer phase after this cloak phase
                                                            // means neither timing can be measured. Only
                                                            // tTerminate is reported, as SKIPPED.
                                                            tTerm.UpdateTestResult(TestResult.SKIPPED);
                                                            tTerm.UpdateTestDesc("Detach after EOP/cloak was not found, Verify setup and rerun");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // An SPC_PROPRIETARY_CHARGE_STATUS response skips
                                                        // this sequence with no tTerminate or tCloak entry.
                                                        // Any other non-Charge_Status response, or none,
                                                        // records a skipped tTerminate.
                                                        if (CloakMSG != null && CloakMSG.msgType == MsgType.SPC_PROPRIETARY_CHARGE_STATUS)
                                                            continue;
                                                        tTerm.UpdateTestDesc("response for EOP/Cloak was not found");
                                                        tTerm.UpdateTestResult(TestResult.SKIPPED);
                                                    }
                                                    // Every iteration that reaches here adds tTerminate,
                                                    // whether it passed, failed or was skipped.
                                                    testobj.AddTest(tTerm, true);
                                                }
                                                double actDpl = 0.0;
                                                // DPL comes from the last ping phase before the
                                                // negotiation phase, so it is measured before any
                                                // cloaking.
                                                var preCloakPing = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Ping_Phase && x.index < nego_360.index);
                                                if (preCloakPing != null)
                                                {
                                                    var sdpkt_precloak = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(preCloakPing, MsgType.LP_RECTIFIERVOLTAGE_ROCTEST, 1);
                                                    if (sdpkt_precloak != null)
                                                    {
                                                        // Samples with a start 11 ms before the packet and a
                                                        // 0.002 window argument. The mapping on the next
                                                        // lines reports that same 11 ms to 9 ms window.
                                                        actDpl = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, sdpkt_precloak.dStartTime - 0.011, 0.002, "");
                                                        // Any positive average passes DPL. Zero or below
                                                        // skips DPL, and then no CPL results are made.
                                                        if (actDpl > 0)
                                                        {
                                                            DPL_meas.UpdateTestResult(TestResult.PASS);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(DPL_meas, sdpkt_precloak.GlobalPktIndex, sdpkt_precloak.dStartTime - 0.011, sdpkt_precloak.dStartTime - 0.011 + 0.002, "Measured DPL voltage is " + actDpl.ToString("##.###") + "V");
                                                            testobj.AddTest(DPL_meas, true);
                                                            double meas_cpl = 0.0; int index = 1; var keys = expscab.Keys.ToList();
                                                            // Tolerance is 5% of DPL. For example, DPL 5.0 V
                                                            // gives a tolerance of 0.25 and a CPL range of 4.75
                                                            // to 5.25 V.
                                                            var tolerance = actDpl / 100 * 5;
                                                            foreach (var item in keys)
                                                            {
                                                                if (expscab.TryGetValue(item, out meas_cpl))
                                                                {
                                                                    CPL_meas = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + string.Format(" : Verify CPLs = DPL ± 5% {0} cloak Sequence", index), 7);
                                                                    index++;
                                                                    var meas_valu = expscab[item]; var lower_cap = actDpl - tolerance; var upper_cap = actDpl + tolerance;
                                                                    // Bounds are inclusive. With the example above, a
                                                                    // CPL of 5.20 passes and 5.30 fails. The CPL index
                                                                    // counts only the map entries, not the cloak phase
                                                                    // positions.
                                                                    CPL_meas.UpdateTestResult(meas_valu >= (actDpl - tolerance) && meas_valu <= (actDpl + tolerance) ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CPL_meas, item.GlobalPktIndex, item.dStartTime - 0.011, item.dStartTime - 0.011 + 0.002, string.Format("Measured CPL voltage is {0}V Expected Limit [{1}-{2}]V", meas_valu.ToString("##.###"), Math.Round(lower_cap, 3), Math.Round(upper_cap, 3)));
                                                                    testobj.AddTest(CPL_meas, true);
                                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.CPL, CloakMSG.dStopTime.ToString(), meas_valu, Measurement_Unit.Volt, Measurement_Unit_Prefix.MICRO));
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            DPL_meas.UpdateTestDesc("Unable to messure DPL");
                                                            DPL_meas.UpdateTestResult(TestResult.SKIPPED);
                                                            testobj.AddTest(DPL_meas, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        DPL_meas.UpdateTestResult(TestResult.SKIPPED);
                                                        DPL_meas.UpdateTestDesc("Unable to measure DPL, Signal Data Packet was not found, verify setup and rerun");
                                                    }
                                                }
                                                else
                                                {
                                                    DPL_meas.UpdateTestResult(TestResult.SKIPPED);
                                                    DPL_meas.UpdateTestDesc("Unable to measure DPL, Signal Data Packet was not found, verify setup and rerun");
                                                }
                                            }
                                            else
                                            {
                                                // Five or fewer cloak phases with an EOP skip all
                                                // timing, DPL and CPL checks. The skip is mapped to
                                                // the first cloak EOP.
                                                CloakPhaseSeq.UpdateTestResult(TestResult.SKIPPED);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CloakPhaseSeq, EOP, "Cloak phase EOP packets with expected count was not found, verify setup and rerun");
                                                testobj.AddTest(CloakPhaseSeq, true);
                                            }
                                        }
                                        else
                                        {
                                            // An EOP was found but its reason differs from the
                                            // configured one. The result is SKIPPED, not FAIL.
                                            EOPPacket.UpdateTestResult(TestResult.SKIPPED);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EOPPacket, EOP, "EOP packet doesn't contain the expected reason " + StaticHelpers.FormatTime(EOP.dStartTime) + " ");
                                            testobj.AddTest(EOPPacket, true);
                                        }
                                    }
                                    else
                                    {
                                        EOPPacket.UpdateTestResult(TestResult.SKIPPED);
                                        EOPPacket.UpdateTestDesc("EOP with Cloak reason was not found, verify setup and rerun");
                                        testobj.AddTest(EOPPacket, true);
                                    }
                                }
                                else
                                {
                                    EOPPacket.UpdateTestResult(TestResult.SKIPPED);
                                    EOPPacket.UpdateTestDesc("Cloak phase packets was not found, verify setup and rerun");
                                    testobj.AddTest(EOPPacket, true);
                                }
                            }
                            else
                            {
                                // A delay value other than 0.5 skips the SRQ and everything after
                                // it.
                                SRQPacket.UpdateTestResult(TestResult.SKIPPED);
                                SRQPacket.UpdateTestDesc("Cloak delay low value was not set to 500ms, verify setup and rerun");
                                testobj.AddTest(SRQPacket, true);
                            }
                        }
                        else
                        {
                            SRQPacket.UpdateTestResult(TestResult.SKIPPED);
                            SRQPacket.UpdateTestDesc("SRQ/cloak packet was not found, verify setup and rerun");
                            testobj.AddTest(SRQPacket, true);
                        }
                    }
                    else
                    {
                        SRQPacket.UpdateTestResult(TestResult.SKIPPED);
                        SRQPacket.UpdateTestDesc("SRQ/cloak packet was not found, verify setup and rerun");
                        testobj.AddTest(SRQPacket, true);
                    }
                }
                else
                {
                    // Without the negotiation phase the chain cannot start, so only an SRQ skip is
                    // reported.
                    SRQPacket.UpdateTestResult(TestResult.SKIPPED);
                    SRQPacket.UpdateTestDesc("Expected message sequence was not found, verify setup and rerun");
                    testobj.AddTest(SRQPacket, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged to the debug logger. Sub-results added before the
                // exception stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MIX, "TD_1_10_5_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK --> ValidateSubtest()" + ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Maps the sub-test ID to the cloak reason. IDs 0 to 4 select OCP, OPP, OTP, OVP and
        /// UNDER_VOLTAGE_PROTECTION in that order.
        /// </summary>
        private CloakReason cloakReasonBasedOnEnum(int testCaseID)
        {
            switch (testCaseID)
            {
                case 0: return CloakReason.OCP;
                case 1: return CloakReason.OPP;
                case 2: return CloakReason.OTP;
                case 3: return CloakReason.OVP;
                case 4: return CloakReason.UNDER_VOLTAGE_PROTECTION;
                // Any other ID, including a negative one, falls back to INTERNAL_EVENT.
                default: return CloakReason.INTERNAL_EVENT;
            }
        }
    }
}
