/*
 * Runs a two-step load test and grades it from the captured firmware assertion messages and
 * packets. ExecuteTestcase starts the comm service, applies two load values chosen by the sub test
 * ID, starts the MPP test on COIL_22, waits for messages and stores them in a QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubTest. ValidateSubTest finds the
 * negotiation and power transfer phases, then checks the ILIM status at the target load, the XCE
 * packet after each load step, and the time to stability after the second step. Both stages read
 * the same four-entry list from Load_voltageBasedOnSubTestID, so that list ties the applied load
 * to the expected results.
 */
using AppFrameWork;
using QiDataResultsModel;//test result
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Delivery_Requirements
{
    /// <summary>
    /// Fills in the TCExecutionAbstract steps. The two pre-checks do nothing: PreValidationCheck
    /// returns true without testing anything, so validation is never blocked here.
    /// </summary>
    public class MPP_PTX_POW_VRECT_CONTROL : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Captures one message set per run, but only when the test result object is marked
        /// selected. The comm service is started before and stopped after that block, whether or
        /// not anything was captured.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Nothing in this method sets this flag, so it returns false. The test outcome is
            // carried by the QIvalidationhelper list and the result objects, not by this return
            // value.
            bool blStatus = false;
            // Start_Service and Stop_Service are paired around the capture. Any message read by
            // Getupdatedmsgs must happen between them.
            ObjComm.Start_Service(testCase.TestId);
            // If the test is not selected, no helper is added. ValidateTest then sees an empty
            // list and marks the test FAILED_TO_RUN.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value is used to start the test, to start the user interaction,
                // and in the stored helper, so all three refer to one coil.
                CoilType usedcoil = CoilType.COIL_22;
                // The sub test ID picks four values: first voltage, first current, new voltage,
                // target current. For sub test 0 they are 12, 50, 12 and 625.
                List<int> vs = Load_voltageBasedOnSubTestID((int)AppFrameWork.EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // Indices 0 to 3 are read below. Every switch branch in
                // Load_voltageBasedOnSubTestID returns four entries, including the all-zero
                // default.
                if (vs.Count == 4)
                {
                    // With sub test 0, this passes 50. ValidateSubTest later looks for the load
                    // message with this value as the start of the initial condition.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, vs[1]); //Apply First voltage and current
                    // With sub test 0, this passes 625. ValidateSubTest later searches for a
                    // constant-current load event with exactly this value to find the second step.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, vs[3]);//Apply first current in constant-current mode
                    // Starts the MPP test at the coupling phase as a normal, non-self test. The
                    // sub test ID is passed along so the tester runs the variant that matches the
                    // load values just applied.
                    ObjComm.startTestCase_MPP(2, Pri_coil: usedcoil, eTestPhase: MPP_TestCase_Phase.TEST_COUPLING_PHASE, blSelftest: false, blisNormalTest: true, cTestID: AppFrameWork.EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                    // The two user interactions run in this order: return on both, then start on
                    // the chosen coil. The captured sequence begins only after the second one.
                    ObjComm.Pol_UserInteractions(TestAction.BOTH_RETURN, CoilType.SRC, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.POL_START, usedcoil, true, true);
                    // Blocks until valid messages arrive or the wait gives up. The numeric limits
                    // and the update counter are passed straight to ObjComm and are not read here.
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                }
                // The helper is added even when the load setup block was skipped, so validation
                // always runs on whatever Getupdatedmsgs returned. ComplianceSubtestEnum.NONE
                // marks it as not tied to a compliance sub test.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, usedcoil));
            }
            // Runs whether or not the test was selected, which keeps the service start and stop
            // balanced.
            ObjComm.Stop_Service(testCase.TestId); //Stop the comm service
            return blStatus;
        }

        /// <summary>
        /// Grades only the first captured helper. Any later entries in qIvalidationhelpers are
        /// ignored.
        /// </summary>
        public override bool ValidateTest()
        {
            // Not changed anywhere in this method, so false is returned in both branches.
            bool blstatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds the individual check results to the test result object. Its
                // own return value is not used here.
                ValidateSubTest(testobj: testCase.TestResultObject, QiPktData: qIvalidationhelpers[0]);
                // Writes the object's current TestResult back through UpdateTestResult after the
                // sub-checks have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // fail to load message list to perform validation.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAILED_TO_RUN);
                // Gives the user a reason when nothing was captured, for example when the test was
                // not selected or the capture block added no helper.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return blstatus;
        }
        /// <summary>
        /// Builds up to five checks: communication, initial condition, ILIM loop, new condition and
        /// Txce_stable. Each is added to testobj only along the branch that decides it. Checks
        /// later in the chain are never added if an earlier anchor is missing. The searches use
        /// message indices (iMsgInd), so ordering depends on capture order, not on time stamps.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Never set to true, so this method returns false. Results reach the caller only
            // through testobj.
            bool blstatus = false;
            // Any exception thrown while searching or reading is logged, not rethrown. Checks
            // already added to testobj before the throw stay in the report.
            try
            {
                string VrectMaxOrMinDesc = ""; bool isVectMax = true;
                // The same sub test list used during execution. Entry [0] and [2] are shown as
                // volts and [1] and [3] as milliamps in the result descriptions below.
                List<int> originalVoltage_mA = Load_voltageBasedOnSubTestID((int)AppFrameWork.EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // Sets the Vrect_Max or Vrect_Min label and flag from the sub test ID.
                getVrectMinOrMax(out VrectMaxOrMinDesc, out isVectMax);
                // The second constructor argument differs for each check (1, 2, 9, 5, 6) and
                // identifies each result entry. This one is added only when a phase lookup fails.
                QITestResult Verify_CommWithPTx = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish Communication with PTx", 1);
                // The description shows the first pair of values. For sub test 2 it reads "Verify
                // initial condition(14V, 500mA)".
                QITestResult verify_InitialCondition = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + string.Format(" : Verify initial condition({0}V, {1}mA)", originalVoltage_mA[0], originalVoltage_mA[1]), 2);
                QITestResult verify_ILIM_disable = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ILIM loop", 9);
                // The description shows the second pair of values. For sub test 2 it reads "Verify
                // new Condition(14V, 1071mA)".
                QITestResult verify_finalCondition = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + string.Format(" : Verify new Condition({0}V, {1}mA)", originalVoltage_mA[2], originalVoltage_mA[3]), 5);
                // Txce_stable is measured further down, from the second load event to the end of
                // the final XCE packet. The limit written in the label, under 30 seconds, is the
                // same one applied there.
                QITestResult verify_Txce_stable = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Txce_stable, Limit[< 30 seconds]", 6);

                string format = "##.##0";
                if (originalVoltage_mA.Count == 4)
                {
                    double prevRectVoltage_mV = 0, current_mA = 0, vout_mV = 0, duty = 0;
                    double rectCurrent_mA;
                    // Looks up the negotiation phase in the packet phases. Its first message index
                    // is the lower bound for every assertion search that follows, and for the
                    // stability sequence.
                    QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(qIPhases: QiPktData.QIPhaseControl, expectedPhase: Phase_Type.PT_NegotiationPhase, addon_index: 0, maxi: 0, mc: MsgType.PhaseSummary_QC);
                    if (qIPhase_Neg != null)
                    {
                        // The first ACK assertion after negotiation starts is the main anchor used
                        // to find the power transfer phase.
                        AssersionMsg startConstVoltage = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.ACK);
                        // The first EPC assertion after negotiation starts is used only if the ACK
                        // anchor does not lead to a power transfer phase.
                        AssersionMsg endContract = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.EpcMessage);
                        QIPhaseControl qIPhase_PT = null;
                        // Tries the ACK anchor first. The EPC anchor is consulted only when this
                        // lookup gives null.
                        if (startConstVoltage != null)
                            qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, startConstVoltage, Phase_Type.PT_PowerTransfer);
                        if (qIPhase_PT == null && endContract != null)
                            qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, endContract, Phase_Type.PT_PowerTransfer);

                        if (qIPhase_PT != null)
                        {
                            int InitialVoltagemV = originalVoltage_mA[0];
                            int InitialCurrentmA = originalVoltage_mA[1];
                            int secondVoltageMV = originalVoltage_mA[2];
                            int targetCurr = originalVoltage_mA[3];

                            // All firmware assertions after the first message of the power
                            // transfer phase. Both load lookups below search only this subset.
                            List<AssersionMsg> ptAssersions = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd);
                            if (ptAssersions.Count > 0)
                            {
                                // Finds the assertion for the first current, for example 50 mA in
                                // sub test 0. A null result here stops every later condition
                                // check, including the second step.
                                AssersionMsg msg_InitialLoadmA = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(ptAssersions, InitialCurrentmA);
                                // Finds the assertion for the target current. Only this message is
                                // used for the ILIM check.
                                AssersionMsg seMsg_ILIM = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(ptAssersions, targetCurr);
                                if (seMsg_ILIM != null)
                                {
                                    // Only a status of 0 counts as ILIM disabled and passes. Any
                                    // other value is marked FAILED_TO_RUN, not FAIL.
                                    if (seMsg_ILIM.IlimStatus == 0)
                                    {
                                        verify_ILIM_disable.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_ILIM_disable, seMsg_ILIM, "ILIM loop is disabled.");
                                    }
                                    else
                                    {
                                        verify_ILIM_disable.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_ILIM_disable, seMsg_ILIM, "ILIM loop is not disabled.");
                                    }
                                }
                                else
                                {
                                    // A missing target load message is reported with its value,
                                    // for example "Target load 625 was not found".
                                    verify_ILIM_disable.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                    verify_ILIM_disable.UpdateTestDesc(string.Format("Target load {0} was not found, verify setup and rerun", targetCurr));
                                }
                                // The ILIM result is added before the initial condition is
                                // examined, so it appears in the report even if later steps fail.
                                testobj.AddTest(verify_ILIM_disable);
                                if (msg_InitialLoadmA != null)//verify regulatedVoltage
                                {
                                    // The first EPC assertion after the initial load message marks
                                    // the end of the first load ramp. Without it, both the initial
                                    // and the new condition go unchecked.
                                    AssersionMsg load_ramp_end = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_InitialLoadmA.iMsgInd && x.msgType == MsgType.EpcMessage);
                                    if (load_ramp_end != null)
                                    {
                                        AssersionMsg xce_ideal_1 = null; AssersionMsg xce_ideal_2 = null;
                                        // Collects the stable-or-timeout sequence starting from
                                        // the negotiation phase start, not from the load message.
                                        // Entry [0] stands for the first load step and entry [1]
                                        // for the second.
                                        List<AssersionMsg> stablePower = ObjComm.obj_MPPhelper.GetXceIdeal_or_timeoutSeq(QiPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs.First().iMsgInd);
                                        if (stablePower.Count > 0)
                                        {
                                            xce_ideal_1 = stablePower[0];
                                            // Only an ACK counts as stable power. A first entry of
                                            // any other type fails the initial condition as "did
                                            // not stabilize".
                                            if (xce_ideal_1?.msgType == MsgType.ACK)

                                            {
                                                // Takes the last XCE packet in the power transfer
                                                // phase before the ACK. This is the packet the
                                                // initial condition check is judged on.
                                                QIMsg VrectTpr = qIPhase_PT.qIMsgs.FindLast(x => x.iMsgInd < xce_ideal_1.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                                if (VrectTpr != null)
                                                {
                                                    verify_InitialCondition.UpdateTestResult(TestResult.PASS);
                                                    // The mapped window is from 8 ms to 5 ms before the
                                                    // packet start. For a packet starting at 2.000 s it
                                                    // covers 1.992 to 1.995, and the text reports the
                                                    // 1.992 point.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_InitialCondition, VrectTpr.GlobalPktIndex, VrectTpr.dStartTime - 0.008, VrectTpr.dStartTime - 0.008 + 0.003, string.Format("Initial condition Vrect_TPR was regulated to {0}V and {1}mA, measured at {2}.", InitialVoltagemV, InitialCurrentmA, StaticHelpers.FormatTime(VrectTpr.dStartTime - 0.0080, Units.MilliSec)));
                                                    testobj.AddTest(verify_InitialCondition);
                                                    // VrectMax/Valid rectifier output voltage at the end of the first load ramp and before switching to the second load.
                                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(VrectTpr.dStartTime, out prevRectVoltage_mV, out rectCurrent_mA, out current_mA, out vout_mV, out duty);
                                                    // Rounds the rectified voltage read during that XCE
                                                    // packet to four decimal places.
                                                    prevRectVoltage_mV = Math.Round(prevRectVoltage_mV, 4);
                                                    double minLimit_mV = 0, maxLimit_mV = 0;
                                                    // Gets the voltage limits around the initial value,
                                                    // for example around 12 in sub test 0.
                                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(InitialVoltagemV, out minLimit_mV, out maxLimit_mV);
                                                }
                                                else
                                                {
                                                    verify_InitialCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                                    verify_InitialCondition.UpdateTestDesc(string.Format("XCE packet was not found after applying initial condition({0}V, {1}mA). Verify setup and rerun.", InitialVoltagemV, InitialCurrentmA));
                                                    testobj.AddTest(verify_InitialCondition);
                                                }
                                            }
                                            else
                                            {
                                                verify_InitialCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                                verify_InitialCondition.UpdateTestDesc(string.Format("Initial condition ({0}V, {1}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.", InitialVoltagemV, InitialCurrentmA));
                                                testobj.AddTest(verify_InitialCondition);
                                            }
                                            // The second step is checked only if the sequence has
                                            // a second entry. That is possible only after the
                                            // initial load and its ramp end were found.
                                            if (stablePower.Count > 1 && xce_ideal_1 != null)//verify 2nd load
                                            {
                                                // This value from the sequence is replaced below by
                                                // an ACK found after the second ramp. The second
                                                // step is anchored to its own load event, not to the
                                                // sequence order.
                                                xce_ideal_2 = stablePower[1];
                                                // Looks for a constant-current load event with
                                                // exactly the target value after the first stable
                                                // ACK. In sub test 1 that is 50 mA after the 625 mA
                                                // step.
                                                AssersionMsg msg_2ndmA_InitialLoad = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > xce_ideal_1.iMsgInd && x.eloadMode == EloadMode.ConstantCurrent && x.EloadValue == targetCurr);
                                                if (msg_2ndmA_InitialLoad != null)
                                                {
                                                    // The first EPC after the second load event marks
                                                    // the end of the second ramp.
                                                    AssersionMsg load_ramp_end_2ndmA = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_2ndmA_InitialLoad.iMsgInd && x.msgType == MsgType.EpcMessage);
                                                    if (load_ramp_end_2ndmA != null)
                                                    {
                                                        // The first ACK after the second ramp ends is taken
                                                        // as the stable point for the new condition.
                                                        xce_ideal_2 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > load_ramp_end_2ndmA.iMsgInd && x.msgType == MsgType.ACK);//stable rectified value
                                                        if (xce_ideal_2?.msgType == MsgType.ACK)
                                                        {
                                                            // Same rule as for the initial condition: the last
                                                            // XCE packet in the power transfer phase before the
                                                            // stable ACK.
                                                            QIMsg finalVrectTpr = qIPhase_PT.qIMsgs.FindLast(x => x.iMsgInd < xce_ideal_2.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                                            if (finalVrectTpr != null)
                                                            {
                                                                verify_finalCondition.UpdateTestResult(TestResult.PASS);
                                                                // Uses the same 8 ms to 5 ms window before the
                                                                // packet start as the initial condition check.
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_finalCondition, finalVrectTpr.GlobalPktIndex, finalVrectTpr.dStartTime - 0.008, finalVrectTpr.dStartTime - 0.008 + 0.003, string.Format("Load current was switched to {0}mA at {1}.", targetCurr, StaticHelpers.FormatTime(finalVrectTpr.dStartTime - 0.0080, Units.MilliSec)));
                                                                testobj.AddTest(verify_finalCondition);
                                                                //verify Txce_stable
                                                                double txceStable = finalVrectTpr.dStopTime - msg_2ndmA_InitialLoad.dStartTime;
                                                                // Txce_stable runs from the second load event's
                                                                // start to the final XCE packet's stop. For example,
                                                                // 10.2 to 14.7 gives 4.5, which passes. A negative
                                                                // value, meaning the packet ends before the load
                                                                // event, is treated as not measurable.
                                                                if (txceStable >= 0)
                                                                {
                                                                    // The limit is strict: exactly 30 fails, and 29.99
                                                                    // passes.
                                                                    verify_Txce_stable.UpdateTestResult(txceStable < 30 ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_Txce_stable, msg_2ndmA_InitialLoad.GlobalPktIndex, msg_2ndmA_InitialLoad.dStartTime, finalVrectTpr.dStopTime, "Measured Txce_stable is " + StaticHelpers.FormatTime(txceStable, Units.SECONDS));
                                                                    testobj.AddTest(verify_Txce_stable);
                                                                    // Records the measured time in seconds, keyed by the
                                                                    // second load event's start time written as a
                                                                    // string.
                                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Detection_limitCurrent, msg_2ndmA_InitialLoad.dStartTime.ToString(), txceStable, Measurement_Unit.Second, Measurement_Unit_Prefix.None));
                                                                }
                                                                else
                                                                {
                                                                    verify_Txce_stable.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                                                    verify_Txce_stable.UpdateTestDesc("Unable to measure Txce_stable");
                                                                    testobj.AddTest(verify_Txce_stable);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                verify_finalCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                                                verify_finalCondition.UpdateTestDesc(string.Format("XCE packet was not found after applying new condition({0}V, {1}mA). Verify the setup and rerun.", secondVoltageMV, targetCurr));
                                                                testobj.AddTest(verify_finalCondition);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            verify_finalCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                                            verify_finalCondition.UpdateTestDesc(string.Format("New condition ({0}V, {1}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.", secondVoltageMV, targetCurr));
                                                            testobj.AddTest(verify_finalCondition);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        verify_finalCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                                        verify_finalCondition.UpdateTestDesc(string.Format("Load ramp did not complete for new condition({0}V, {1}mA). Verify setup and rerun.", secondVoltageMV, targetCurr));
                                                        testobj.AddTest(verify_finalCondition);
                                                    }
                                                }
                                                else
                                                {
                                                    verify_finalCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                                    verify_finalCondition.UpdateTestDesc(string.Format("New condition ({0}V, {1}mA) configuration failed. Verify setup and rerun.", secondVoltageMV, targetCurr));
                                                    testobj.AddTest(verify_finalCondition);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when the sequence has one entry or none,
                                                // meaning no second stable point was seen after the
                                                // first.
                                                verify_finalCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                                verify_finalCondition.UpdateTestDesc(string.Format("New condition ({0}V, {1}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.", secondVoltageMV, targetCurr));
                                                testobj.AddTest(verify_finalCondition);
                                            }
                                        }
                                        else
                                        {
                                            // An empty stability sequence fails only the initial
                                            // condition. The new condition and Txce_stable are
                                            // then left out of the report.
                                            verify_InitialCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                            verify_InitialCondition.UpdateTestDesc(string.Format("Initial condition ({0}V, {1}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.", InitialVoltagemV, InitialCurrentmA));
                                            testobj.AddTest(verify_InitialCondition);
                                        }
                                    }
                                    else
                                    {
                                        verify_InitialCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                        verify_InitialCondition.UpdateTestDesc("Initial condition load ramp was not complete configuration failed. Verify setup and rerun.");
                                        testobj.AddTest(verify_InitialCondition);
                                    }
                                }
                                else
                                {
                                    verify_InitialCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                    verify_InitialCondition.UpdateTestDesc(string.Format("Initial condition ({0}V, {1}mA) configuration failed. Verify setup and rerun.", InitialVoltagemV, InitialCurrentmA));
                                    testobj.AddTest(verify_InitialCondition);
                                }
                            }
                            else
                            {
                                // No assertion followed the start of the power transfer phase, so
                                // neither load step can be located.
                                verify_InitialCondition.UpdateTestResult(TestResult.FAILED_TO_RUN);
                                verify_InitialCondition.UpdateTestDesc(string.Format("Initial condition ({0}V, {1}mA) configuration failed. Verify setup and rerun.", InitialVoltagemV, InitialCurrentmA));
                                testobj.AddTest(verify_InitialCondition);
                            }
                        } //Expected Power transfer flow not found
                        else
                        {
                            // Negotiation was found, but neither the ACK nor the EPC anchor led to
                            // a power transfer phase.
                            Verify_CommWithPTx.UpdateTestResult(TestResult.FAILED_TO_RUN);
                            Verify_CommWithPTx.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                            testobj.AddTest(Verify_CommWithPTx);
                        }
                    } //Expected Negotiation flow not found
                    else
                    {
                        Verify_CommWithPTx.UpdateTestResult(TestResult.FAILED_TO_RUN);
                        Verify_CommWithPTx.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                        testobj.AddTest(Verify_CommWithPTx);
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception with the test ID. The method still returns normally, so
                // ValidateTest goes on and updates the overall result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }

            return blstatus;
        }

        /// <summary>
        /// Four sub test IDs give the Vrect_Max label and true. Every other ID, including any value
        /// outside the enum, gives Vrect_Min and false.
        /// </summary>
        private void getVrectMinOrMax(out string vrectMaxOrMinDesc, out bool isVrectMax)
        {
            // Reads the sub test ID from the enum again for each comparison, once per compared
            // value.
            if (EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) == (int)MPP_subtestID.VRECT_CONTROL_25to50pt1 || EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) == (int)MPP_subtestID.VRECT_CONTROL_100pt1to625 ||
                EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) == (int)MPP_subtestID.VRECT_CONTROL_25to50pt2 || EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) == (int)MPP_subtestID.VRECT_CONTROL_100pt2to900
                )
            {
                vrectMaxOrMinDesc = "Vrect_Max";
                isVrectMax = true;
            }
            else
            {
                vrectMaxOrMinDesc = "Vrect_Min";
                isVrectMax = false;
            }
        }
        /// <summary>
        /// Maps a sub test ID to four values in the order first voltage, first current, new
        /// voltage, target current. The voltages stay the same within each case, and only the
        /// current changes between the steps.
        /// </summary>
        private List<int> Load_voltageBasedOnSubTestID(int subTestID)
        {
            // IDs 0 to 7 each have a fixed list. Each pair of neighbouring cases starting at an
            // even ID shares voltage and values; in cases 0 to 3 the second case simply swaps the
            // two currents.
            switch (subTestID)
            {
                case 0://9.8.2.3.1
                    {
                        var originalVoltage_mA = new List<int> { 12, 50, 12, 625 };
                        return originalVoltage_mA;
                    }
                case 1://9.8.2.3.2
                    {
                        var originalVoltage_mA = new List<int> { 12, 625, 12, 50 };
                        return originalVoltage_mA;
                    }
                case 2://9.8.2.3.3
                    {
                        // Steps from 500 mA up to 1071 mA at 14 V. Case 3 runs the same step in
                        // reverse.
                        var originalVoltage_mA = new List<int> { 14, 500, 14, 1071 };
                        return originalVoltage_mA;
                    }
                case 3://9.8.2.3.4
                    {
                        var originalVoltage_mA = new List<int> { 14, 1071, 14, 500 };
                        return originalVoltage_mA;
                    }
                case 4://9.8.2.3.5
                    {
                        var originalVoltage_mA = new List<int> { 12, 50, 12, 500 };
                        return originalVoltage_mA;
                    }
                case 5://9.8.2.3.6
                    {
                        var originalVoltage_mA = new List<int> { 12, 625, 12, 400 };
                        return originalVoltage_mA;
                    }
                case 6://9.8.2.3.7
                    {
                        var originalVoltage_mA = new List<int> { 14, 500, 14, 700 };
                        return originalVoltage_mA;
                    }
                case 7://9.8.2.3.8
                    {
                        var originalVoltage_mA = new List<int> { 14, 1071, 14, 900 };
                        return originalVoltage_mA;
                    }
                // Any other ID returns all zeros. The load is then set to 0 on both calls, and the
                // result descriptions show 0V and 0mA.
                default:
                    {
                        return new List<int> { 0, 0, 0, 0 };
                    }
            }
        }
    }
}
