/*
 * Runs an MPP power-delivery test in which the receiver load is stepped from an initial current to
 * a new current, then grades the captured message trace. ExecuteTestcase looks up a four-value
 * condition table by sub-test ID, selects the loads, starts the MPP sequence and prompts the user.
 * It then stores the captured messages in qIvalidationhelpers. ValidateTest reads the first stored
 * helper, so execution has to run first. ValidateSubTest either hands the whole check to the
 * MPP_V2_1 class of the same name when VALMEDEX_1 is active, or runs ValidateSubTest_201. That
 * path locates the phases and XCE packets, then checks the ILIM status, Vrect range, Txce_stable
 * time, Vrect_Max or Vrect_Min and Vrect_delta.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Delivery_Requirements;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    /// <summary>
    /// Test Name       :   MPP Vrect_Control.cs
    /// </summary>
    public class MPP_PTX_POW_VRECT_CONTROL : TCExecutionAbstract
    {
        #region "Execution"
        /// <summary>
        /// No pre-execution checks are done; the override is empty.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Drives the tester and records messages between Start_Service and Stop_Service; the
        /// hardware sequence and message capture happen only when the test case is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bReultflag = false;
            // For TestSuite
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            //Validate the test is run or not 
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same MPP coil type is used to start the sequence, to adjust voltage and to
                // tag the stored validation helper.
                CoilType coilType = AppFrameWork.CoilType.CoilType_MPP;
                // The list holds {initial V, initial mA, new V, new mA}; for example, sub-test 2
                // yields {14, 500, 14, 1071}.
                List<int> voltage_loadBasedOnSubTestID = Load_voltageBasedOnSubTestID(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // Load_voltageBasedOnSubTestID returns four entries for every sub-test ID, so this
                // branch is taken for unknown IDs too, with all values zero.
                if (voltage_loadBasedOnSubTestID.Count == 4)
                {
                    //Start sequence for MPP test cases
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, voltage_loadBasedOnSubTestID[1]);
                    // The call above passes true with the initial current (index 1), and this one
                    // passes false with the new-condition current (index 3); for sub-test 2 that
                    // is 500 and then 1071.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, voltage_loadBasedOnSubTestID[3]);
                    // The sub-test ID is passed through so the tester-side sequence matches the
                    // condition table used here and in validation.
                    ObjComm.startTestCase_MPP(0x02, coilType, MPP_TestCase_Phase.All_Phases, false, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                    ObjComm.Pol_UserInteractions(TestAction.StartTestCase, CoilType.CoilType_1, true, true, false);
                    // After the start prompt, the user is asked to adjust the voltage for the MPP
                    // coil before the message wait below.
                    ObjComm.Pol_UserInteractions(TestAction.Adjust_Voltage, coilType, true, true, false);
                    // Messages are collected here, before Getupdatedmsgs reads them for the
                    // validation helper.
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                }
                //Validate Test
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
            }
            // For TestSuite
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // The test outcome is not carried by this return value; it is written into
            // testCase.TestResultObject during validation.
            return bReultflag;
        }
        #endregion

        #region "Validation"

        /// <summary>
        /// Validation is always allowed to proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Grades only the first stored helper. An empty list means ExecuteTestcase skipped the
        /// test because it was not selected, and the whole test is then reported as INCOMPLETE.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retFlag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the object's current TestResult back through UpdateTestResult after
                // ValidateSubTest has added its sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return retFlag;
        }

        /// <summary>
        /// Returns the delegated class's result on the VALMEDEX_1 path; on the sub-test 201 path
        /// the flag stays false and results go only into testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retFlag = false;
            // notals is given a default value so the condition below compiles when the dictionary
            // is null and TryGetValue is never reached.
            Notals notals = default(Notals);
            // When VALMEDEX_1 is configured and active, validation is handed to the MPP_V2_1 version
            // of this test. In that case the sub-test 201 path is never run. A missing valmedex
            // dictionary counts as inactive.
            if ((AppController.projectConfiguration.TesterConfigurationModel.valmedex?.TryGetValue(ValmedexNumber.VALMEDEX_1, out notals) ?? false) && notals.isActive)
            {
                retFlag = ValidateSubTest_Valmedex_703();
            }
            else
            {
                ValidateSubTest_201(testobj, QiPktData);
            }
            return retFlag;
        }

        /// <summary>
        /// Grades the trace in a fixed order. It finds the negotiation phase, then the
        /// power-transfer phase, then checks ILIM at the target load. Next it checks the
        /// initial-condition XCE packet and Vrect, then the new-condition XCE packet and
        /// Txce_stable, and last Vrect_Max or Vrect_Min and Vrect_delta. Each step depends on the
        /// one before it. When a step's message is missing, one INCOMPLETE sub-result explains why
        /// and the later steps are not added.
        /// </summary>
        public void ValidateSubTest_201(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Both values are overwritten by getVrectMinOrMax before use.
            string vrect = "";
            bool isVrectMax = true;

            // Any exception is written to the debug log and swallowed, so testobj keeps only the
            // sub-results added before the failure.
            try
            {
                //subtest start message.
                List<int> voltage_loadBasedOnSubTestID = Load_voltageBasedOnSubTestID(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                getVrectMinOrMax(out vrect, out isVrectMax);
                // The second constructor argument is a fixed number for each sub-result;
                // sub-results 7 and 8 are created later, only once Txce_stable has been measured.
                QITestResult esCom = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish Communication with PTx", 1);
                // The label embeds the table values; for sub-test 0 it reads "Verify initial
                // condition(12V, 50mA)".
                QITestResult initialCond = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + string.Format(" : Verify initial condition({0}V, {1}mA)", voltage_loadBasedOnSubTestID[0], voltage_loadBasedOnSubTestID[1]), 2);
                QITestResult disableILIM = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ILIM loop", 9);
                QITestResult measurVoltage = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Vrect_Rx", 4);
                QITestResult newCondition = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + string.Format(" : Verify new Condition({0}V, {1}mA)", voltage_loadBasedOnSubTestID[2], voltage_loadBasedOnSubTestID[3]), 5);
                QITestResult newCondtion_Float_7154 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Txce_stable, Limit[< 30 seconds]", 6);
                // The format always gives three decimals; for example, 12.3456 prints as "12.346"
                // and 12.3 as "12.300".
                string sResultFormat = "##.##0";
                if (voltage_loadBasedOnSubTestID.Count == 4)
                {
                    //step-1 Check power transfer flow is complete.
                    double measVrect = 0;
                    // These stay 0 unless the initial-condition XCE packet is found, and a zero
                    // measVrect later blocks the Vrect_delta check.
                    double measVout = 0;
                    double measImRx = 0, measlInd = 0, measlRed = 0;
                    // All later searches are anchored to the index of the first message in the
                    // negotiation phase.
                    QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.configurationcontrol, 0);
                    if (qIPhase_Neg != null)
                    {
                        // Finds the first timeout assertion and the first load-ramp-end assertion
                        // after negotiation starts, as the two ways of locating the power-transfer
                        // phase.
                        AssersionMsg XceIdeal_or_timeout = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.FWasst_Timeout);
                        AssersionMsg power_transfer_compleated = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.FWasst_load_ramp_end_mA);

                        QIPhaseControl qIPhase_PT = null;
                        // The timeout assertion is tried first; the load-ramp-end assertion is
                        // used only when that lookup finds no phase.
                        if (XceIdeal_or_timeout != null)
                            qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, XceIdeal_or_timeout, Phase_Type.Power_transfer_Phase);
                        if (qIPhase_PT == null && power_transfer_compleated != null)
                            qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, power_transfer_compleated, Phase_Type.Power_transfer_Phase);

                        if (qIPhase_PT != null)
                        {
                            //initial voltage.
                            int ValTPR_initialVrectVoltage = voltage_loadBasedOnSubTestID[0];
                            // Indexes 0 to 3 follow the table layout, for example {12, 50, 12,
                            // 625} for sub-test 0.
                            int ValTPR_initialLoad_mA = voltage_loadBasedOnSubTestID[1];
                            int ValTPR_newVrectVoltage = voltage_loadBasedOnSubTestID[2];
                            int targetCurr = voltage_loadBasedOnSubTestID[3];

                            //filter the assertion messages from PT phase start.
                            List<AssersionMsg> FWAsserMsgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd);
                            // Only assertions after the start of the power-transfer phase are
                            // searched for the exact initial and target load messages.
                            if (FWAsserMsgs.Count > 0)
                            {
                                //Intial condition filter.
                                AssersionMsg msg_InitialLoadmA = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(FWAsserMsgs, ValTPR_initialLoad_mA);
                                // The ILIM check uses the target-load message. The initial-load
                                // message found above anchors the initial-condition search.
                                AssersionMsg msg_targetLoadmA = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(FWAsserMsgs, targetCurr);

                                if (msg_targetLoadmA != null)
                                {
                                    // IlimStatus 0 at the target load counts as the ILIM loop
                                    // being disabled.
                                    if (msg_targetLoadmA.IlimStatus == 0)
                                    {
                                        disableILIM.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(disableILIM, msg_targetLoadmA, "ILIM loop is disabled.");
                                    }
                                    else
                                    {
                                        // A nonzero ILIM status gives INCOMPLETE, not FAIL, and
                                        // the later steps still run.
                                        disableILIM.UpdateTestResult(TestResult.INCOMPLETE);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(disableILIM, msg_targetLoadmA, "ILIM loop is not disabled.");
                                    }
                                }
                                else
                                {
                                    disableILIM.UpdateTestResult(TestResult.INCOMPLETE);
                                    disableILIM.UpdateTestDesc(string.Format("Target load {0} was not found, verify setup and rerun", targetCurr));
                                }
                                // The ILIM sub-result is added in every branch, before any
                                // condition checks.
                                testobj.AddTest(disableILIM);

                                //Check XCE packet to initial load.
                                if (msg_InitialLoadmA != null)
                                {
                                    // The initial load is taken as applied only when a
                                    // load-ramp-end assertion follows the initial-load message.
                                    AssersionMsg load_ramp_end_mA_initial_load = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_InitialLoadmA.iMsgInd && x.msgType == MsgType.FWasst_load_ramp_end_mA);
                                    if (load_ramp_end_mA_initial_load != null)
                                    {
                                        AssersionMsg XceIdeal_or_Timeout_1 = null, XceIdeal_or_Timeout_2 = null;
                                        // The timeout sequence is searched from the start of the
                                        // negotiation phase, not from the initial-load message.
                                        int negPhaseStartInd = qIPhase_Neg.qIMsgs.First().iMsgInd;
                                        // The first entry of this sequence stands for the initial
                                        // condition settling, and a second entry is required for
                                        // the new condition.
                                        List<AssersionMsg> xceIdealorTimeoutObjs = ObjComm.obj_MPPhelper.GetXceIdeal_or_timeoutSeq(QiPktData.FWassersionMsgs, negPhaseStartInd);
                                        if (xceIdealorTimeoutObjs.Count > 0)
                                        {
                                            XceIdeal_or_Timeout_1 = xceIdealorTimeoutObjs[0];
                                            // Only a Timeout assertion as the first entry counts
                                            // as the initial condition settling; any other type is
                                            // reported as a failed configuration.
                                            if (XceIdeal_or_Timeout_1?.msgType == MsgType.FWasst_Timeout)
                                            {
                                                //Find xceIdel or timeout received after the msg_InitialLoadmA.
                                                QIMsg XcePacket_1 = qIPhase_PT.qIMsgs.FindLast(x => x.iMsgInd < XceIdeal_or_Timeout_1.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                                // XcePacket_1 is the last Extended_Control_Error
                                                // packet in the power-transfer phase before that
                                                // first timeout, taken as the settled
                                                // initial-condition packet.
                                                if (XcePacket_1 != null)
                                                {
                                                    initialCond.UpdateTestResult(TestResult.PASS);
                                                    // The mapped window starts 8 ms before the packet
                                                    // and lasts 3 ms; a packet starting at 5.000 s maps
                                                    // 4.992 to 4.995 s.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(initialCond, XcePacket_1.GlobalPktIndex, XcePacket_1.dStartTime - 0.008, XcePacket_1.dStartTime - 0.008 + 0.003
                                                        , string.Format("Initial condition Vrect_TPR was regulated to {0}V and {1}mA, measured at {2}.", ValTPR_initialVrectVoltage, ValTPR_initialLoad_mA, StaticHelpers.FormatTime(XcePacket_1.dStartTime - 0.008, Units.time_second)));
                                                    testobj.AddTest(initialCond);

                                                    // Gives the stable rectified readings around the XCE
                                                    // packet. measlInd and measlRed are used below as
                                                    // the start and the length of the mapped window.
                                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XcePacket_1.dStartTime, out measVrect, out measVout, out measImRx, out measlInd, out measlRed);
                                                    // The value is rounded to four decimals before
                                                    // comparison so limits are tested on the same
                                                    // precision each time.
                                                    measVrect = Math.Round(measVrect, 4);
                                                    double minLimit;
                                                    double maxLimit;
                                                    // The limits come from the initial table voltage,
                                                    // for example 12 V or 14 V, not from the
                                                    // new-condition voltage.
                                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(ValTPR_initialVrectVoltage, out minLimit, out maxLimit);
                                                    //Validate the initial condition voltage.
                                                    if (measVrect >= minLimit && measVrect <= maxLimit)
                                                    {
                                                        measurVoltage.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(measurVoltage, XcePacket_1.GlobalPktIndex, measlInd, measlInd + measlRed
                                                            , string.Format("Measured Vrect_Rx value is {0}V at {1}", measVrect.ToString(sResultFormat), StaticHelpers.FormatTime(measlInd, Units.time_millisecond)));
                                                        testobj.AddTest(measurVoltage);
                                                    }
                                                    else
                                                    {
                                                        measurVoltage.UpdateTestResult(TestResult.FAIL);
                                                        // A zero or negative reading is treated as no
                                                        // measurement rather than an out-of-range value.
                                                        if (measVrect > 0)
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(measurVoltage, XcePacket_1.GlobalPktIndex, measlInd, measlInd + measlRed, string.Format("Measured Vrect_Rx value is {0}V not in range ", measVrect.ToString(sResultFormat)));
                                                        else
                                                            measurVoltage.UpdateTestDesc("Unable to measure Vrect_Rx");
                                                        testobj.AddTest(measurVoltage);
                                                    }
                                                }
                                                else
                                                {
                                                    initialCond.UpdateTestResult(TestResult.INCOMPLETE);
                                                    initialCond.UpdateTestDesc(string.Format("XCE packet was not found after applying initial condition({0}V, {1}mA). Verify setup and rerun.", ValTPR_initialVrectVoltage, ValTPR_initialLoad_mA));
                                                    testobj.AddTest(initialCond);
                                                }
                                            }
                                            else
                                            {
                                                // The sequence was found but its first entry was not
                                                // a Timeout, so the initial condition is reported as
                                                // not stabilized.
                                                initialCond.UpdateTestResult(TestResult.INCOMPLETE);
                                                initialCond.UpdateTestDesc(string.Format("Initial condition ({0}V, {1}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.", ValTPR_initialVrectVoltage, ValTPR_initialLoad_mA));
                                                testobj.AddTest(initialCond);
                                            }
                                            //Check Txce_stable time.
                                            if (xceIdealorTimeoutObjs.Count > 1 && XceIdeal_or_Timeout_1 != null)
                                            {
                                                // The index-1 entry only gates this step; the value
                                                // is replaced below by the first timeout after the
                                                // new load's ramp end.
                                                XceIdeal_or_Timeout_2 = xceIdealorTimeoutObjs[1];
                                                // The load switch is the first constant-current
                                                // (Current_1X) eload assertion at exactly the target
                                                // current after the first timeout; for sub-test 0
                                                // that is 625 mA.
                                                AssersionMsg msg_2ndmA_InitialLoad = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > XceIdeal_or_Timeout_1.iMsgInd && x.eloadMode == EloadMode.Current_1X && x.EloadValue == targetCurr);
                                                if (msg_2ndmA_InitialLoad != null)
                                                {
                                                    // Requires a load-ramp-end assertion after the
                                                    // switch before looking for the settling timeout.
                                                    AssersionMsg load_ramp_end = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_2ndmA_InitialLoad.iMsgInd && x.msgType == MsgType.FWasst_load_ramp_end_mA);
                                                    if (load_ramp_end != null)
                                                    {
                                                        // The new condition counts as settled only at the
                                                        // first Timeout assertion after that ramp end.
                                                        XceIdeal_or_Timeout_2 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > load_ramp_end.iMsgInd && x.msgType == MsgType.FWasst_Timeout);
                                                        if (XceIdeal_or_Timeout_2?.msgType == MsgType.FWasst_Timeout)
                                                        {
                                                            //Find xceIdel or timeout received after the msg_2ndmA_InitialLoad.
                                                            QIMsg XcePacket_2 = qIPhase_PT.qIMsgs.FindLast(x => x.iMsgInd < XceIdeal_or_Timeout_2.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                                            // XcePacket_2 is the last power-transfer XCE packet
                                                            // before that timeout, chosen the same way as
                                                            // XcePacket_1.
                                                            if (XcePacket_2 != null)
                                                            {
                                                                newCondition.UpdateTestResult(TestResult.PASS);
                                                                // Uses the same window, 8 ms before the packet for 3
                                                                // ms, as the initial-condition mapping.
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newCondition, XcePacket_2.GlobalPktIndex, XcePacket_2.dStartTime - 0.008, XcePacket_2.dStartTime - 0.008 + 0.003
                                                                    , string.Format("Load current was switched to {0}mA at {1}.", targetCurr, StaticHelpers.FormatTime(XcePacket_2.dStartTime - 0.008, Units.time_second)));
                                                                testobj.AddTest(newCondition);

                                                                // Txce_stable runs from the start of the load switch
                                                                // to the end of the settled XCE packet, in seconds;
                                                                // 10.2 − 4.0 = 6.2 s passes the 30 s limit.
                                                                double diff_Time = XcePacket_2.dStopTime - msg_2ndmA_InitialLoad.dStartTime;
                                                                // A negative span means the packet ends before the
                                                                // switch, and Txce_stable is reported as
                                                                // unmeasurable.
                                                                if (diff_Time >= 0)
                                                                {
                                                                    newCondtion_Float_7154.UpdateTestResult(diff_Time < 30 ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newCondtion_Float_7154, msg_2ndmA_InitialLoad.GlobalPktIndex, msg_2ndmA_InitialLoad.dStartTime, XcePacket_2.dStopTime
                                                                        , string.Format("Measured Txce_stable is {0}", StaticHelpers.FormatTime(diff_Time, Units.time_millisecond)));
                                                                    testobj.AddTest(newCondtion_Float_7154);
                                                                    // The Txce_stable value is also stored as a
                                                                    // measurement, keyed by the switch start time.
                                                                    testCase.m_MeasurementObj.Add((MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Power_transfer_to_load_step_change_time_Txce_stable, msg_2ndmA_InitialLoad.dStartTime.ToString(), diff_Time, Measurement_Unit.time, Measurement_Unit_Prefix.millisec)));
                                                                    //Measure Vrect_Max
                                                                    QITestResult qiTestRslt_Vrect_Max = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify " + vrect, 7);
                                                                    // Vrect_delta is the difference between the
                                                                    // initial-condition Vrect and the Vrect_Max or
                                                                    // Vrect_Min measured after the step.
                                                                    QITestResult vrect_deltaResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vrect_delta", 8);
                                                                    // Collects tester-sent XCE packets in the
                                                                    // power-transfer phase after XcePacket_2 that start
                                                                    // within 2 s of its end.
                                                                    List<QIMsg> qiMsgs = qIPhase_PT.qIMsgs.FindAll(x => x.iMsgInd > XcePacket_2.iMsgInd && x.IsTesterMsg && x.dStartTime <= (XcePacket_2.dStopTime + 2) && x.msgType == MsgType.Extended_Control_Error);
                                                                    // An XPTERR packet in the same 2 s window, searched
                                                                    // over all captured messages, makes the Vrect
                                                                    // measurement INCOMPLETE.
                                                                    QIMsg xpterrpkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > XcePacket_2.iMsgInd && x.dStartTime <= (XcePacket_2.dStopTime + 2) && x.msgType == MsgType.XPTERR);
                                                                    if (qiMsgs.Count > 0)
                                                                    {
                                                                        if(xpterrpkt == null)
                                                                        {
                                                                            // Returns the lowest and highest values over the
                                                                            // collected packets, together with the packets that
                                                                            // hold them.
                                                                            ObjComm.obj_MPPhelper.measureMinAndMaxVoltageLimit(qiMsgs, out double min, out double max, out QIMsg minQIMsg, out QIMsg maxQIMsg);
                                                                            var measValue = 0.0;
                                                                            var gPktIndex = 0;
                                                                            // Load-increase sub-tests report the maximum and
                                                                            // load-decrease sub-tests report the minimum, as
                                                                            // chosen by getVrectMinOrMax.
                                                                            if (isVrectMax)
                                                                            {
                                                                                measValue = Math.Round(max, 3);
                                                                                gPktIndex = (int)maxQIMsg.GlobalPktIndex;
                                                                            }
                                                                            else
                                                                            {
                                                                                measValue = Math.Round(min, 3);
                                                                                gPktIndex = (int)minQIMsg.GlobalPktIndex;
                                                                            }
                                                                            // Both the post-step value and the initial-condition
                                                                            // Vrect must be positive, or no delta is computed.
                                                                            if (measValue > 0 && measVrect > 0)
                                                                            {
                                                                                qiTestRslt_Vrect_Max.UpdateTestResult(measValue > 0 ? TestResult.PASS : TestResult.INCOMPLETE);
                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiTestRslt_Vrect_Max, gPktIndex, qiMsgs.First().dStartTime, qiMsgs.First().dStartTime + 2.0, "");
                                                                                qiTestRslt_Vrect_Max.UpdateTestDesc("Measured " + vrect + " is " + measValue.ToString(sResultFormat) + "V.");
                                                                                testobj.AddTest(qiTestRslt_Vrect_Max);
                                                                                // Rounded to three decimals; 12.05 − 11.70 = 0.35
                                                                                // passes, while 12.0 − 12.6 = −0.6 fails.
                                                                                var difference = Math.Round(measVrect - measValue, 3);
                                                                                if (difference < 0.5 && difference > -0.5)
                                                                                {
                                                                                    vrect_deltaResult.UpdateTestResult(TestResult.PASS);
                                                                                }
                                                                                else
                                                                                {
                                                                                    vrect_deltaResult.UpdateTestResult(TestResult.FAIL);
                                                                                }
                                                                                // The delta is mapped from the initial measurement
                                                                                // start to the last packet in the 2 s window, and
                                                                                // the description shows the absolute value.
                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(vrect_deltaResult, qiMsgs.Last().GlobalPktIndex, measlInd, qiMsgs.Last().dStartTime, string.Format("Calculated Vrect_delta value is {0}V, limit |Vrect_delta| < 0.5V.", Math.Abs(difference)));
                                                                                testobj.AddTest(vrect_deltaResult);
                                                                            }
                                                                            else
                                                                            {
                                                                                qiTestRslt_Vrect_Max.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                qiTestRslt_Vrect_Max.UpdateTestDesc("Unable to measure " + vrect);
                                                                                testobj.AddTest(qiTestRslt_Vrect_Max);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // An XPTERR packet inside the 2 s window prevents
                                                                            // the measurement.
                                                                            qiTestRslt_Vrect_Max.UpdateTestDesc("Could not able to measure " + vrect + " for 2 seconds");
                                                                            qiTestRslt_Vrect_Max.UpdateTestResult(TestResult.INCOMPLETE);
                                                                            testobj.AddTest(qiTestRslt_Vrect_Max);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // No tester XCE packet started within 2 s after
                                                                        // XcePacket_2.
                                                                        qiTestRslt_Vrect_Max.UpdateTestDesc("unable to measure " + vrect);
                                                                        qiTestRslt_Vrect_Max.UpdateTestResult(TestResult.INCOMPLETE);
                                                                        testobj.AddTest(qiTestRslt_Vrect_Max);
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    // A negative span between the load switch and the
                                                                    // XCE packet end gives INCOMPLETE, and sub-results 7
                                                                    // and 8 are not created.
                                                                    newCondtion_Float_7154.UpdateTestResult(TestResult.INCOMPLETE);
                                                                    newCondtion_Float_7154.UpdateTestDesc("Unable to measure Txce_stable");
                                                                    testobj.AddTest(newCondtion_Float_7154);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A settling timeout was found but no XCE packet
                                                                // preceded it in the power-transfer phase.
                                                                newCondition.UpdateTestResult(TestResult.INCOMPLETE);
                                                                newCondition.UpdateTestDesc(string.Format("XCE packet was not found after applying new condition({0}V, {1}mA). Verify the setup and rerun.", ValTPR_newVrectVoltage, targetCurr));
                                                                testobj.AddTest(newCondition);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // No Timeout assertion followed the new condition's
                                                            // load-ramp end.
                                                            newCondition.UpdateTestResult(TestResult.INCOMPLETE);
                                                            newCondition.UpdateTestDesc(string.Format("New condition ({0}V, {1}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.", ValTPR_newVrectVoltage, targetCurr));
                                                            testobj.AddTest(newCondition);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The target-current switch was found but no
                                                        // load-ramp-end assertion followed it.
                                                        newCondition.UpdateTestResult(TestResult.INCOMPLETE);
                                                        newCondition.UpdateTestDesc(string.Format("Load ramp did not complete for new condition({0}V, {1}mA). Verify setup and rerun.", ValTPR_newVrectVoltage, targetCurr));
                                                        testobj.AddTest(newCondition);
                                                    }
                                                }
                                                else
                                                {
                                                    // No Current_1X eload assertion at the target
                                                    // current followed the first timeout.
                                                    newCondition.UpdateTestResult(TestResult.INCOMPLETE);
                                                    newCondition.UpdateTestDesc(string.Format("New condition ({0}V, {1}mA) configuration failed. Verify setup and rerun.", ValTPR_newVrectVoltage, targetCurr));
                                                    testobj.AddTest(newCondition);
                                                }
                                            }
                                            else
                                            {
                                                // The timeout sequence has fewer than two entries,
                                                // so the new condition cannot be located.
                                                newCondition.UpdateTestResult(TestResult.INCOMPLETE);
                                                newCondition.UpdateTestDesc(string.Format("New condition ({0}V, {1}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.", ValTPR_newVrectVoltage, targetCurr));
                                                testobj.AddTest(newCondition);
                                            }
                                        }
                                        else
                                        {
                                            // The timeout sequence from negotiation start is
                                            // empty, so neither condition can be graded.
                                            initialCond.UpdateTestResult(TestResult.INCOMPLETE);
                                            initialCond.UpdateTestDesc(string.Format("Initial condition ({0}V, {1}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.", ValTPR_initialVrectVoltage, ValTPR_initialLoad_mA));
                                            testobj.AddTest(initialCond);
                                        }
                                    }
                                    else
                                    {
                                        // The initial-load message was found but no load-ramp-end
                                        // assertion followed it.
                                        initialCond.UpdateTestResult(TestResult.INCOMPLETE);
                                        initialCond.UpdateTestDesc(string.Format("Initial condition load ramp was not complete configuration failed. Verify setup and rerun."));
                                        testobj.AddTest(initialCond);
                                    }
                                }
                                else
                                {
                                    // No exact load message for the initial current was found
                                    // after the power-transfer phase started.
                                    initialCond.UpdateTestResult(TestResult.INCOMPLETE);
                                    initialCond.UpdateTestDesc(string.Format("Initial condition ({0}V, {1}mA) configuration failed. Verify setup and rerun.", ValTPR_initialVrectVoltage, ValTPR_initialLoad_mA));
                                    testobj.AddTest(initialCond);
                                }
                            }
                            else
                            {
                                // No firmware assertions follow the start of the power-transfer
                                // phase.
                                initialCond.UpdateTestResult(TestResult.INCOMPLETE);
                                initialCond.UpdateTestDesc(string.Format("Initial condition ({0}V, {1}mA) configuration failed. Verify setup and rerun.", ValTPR_initialVrectVoltage, ValTPR_initialLoad_mA));
                                testobj.AddTest(initialCond);
                            }
                        }
                        else
                        {
                            // Negotiation was found, but neither assertion led to a power-transfer
                            // phase.
                            esCom.UpdateTestResult(TestResult.INCOMPLETE);
                            esCom.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                            testobj.AddTest(esCom);
                        }
                    }
                    else
                    {
                        // Without a negotiation phase none of the later anchors can be found, so
                        // only the communication sub-result is reported.
                        esCom.UpdateTestResult(TestResult.INCOMPLETE);
                        esCom.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                        testobj.AddTest(esCom);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log entry names ValidateTest, although the exception came from this method.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
        }

        /// <summary>
        /// Builds the MPP_V2_1 test object with this test's case and captured helpers, so it grades
        /// the same messages through its own ValidateTest.
        /// </summary>
        private bool ValidateSubTest_Valmedex_703()
        {
            var obj = new QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Delivery_Requirements.MPP_PTX_POW_VRECT_CONTROL()
            {
                testCase = testCase,
                qIvalidationhelpers = qIvalidationhelpers
            };
            var flag = obj.ValidateTest();
            // Copies the delegate's testCase back so later reads through this object see the
            // instance the delegate holds.
            testCase = obj.testCase;
            return flag;
           
        }

        /// <summary>
        /// Sub-tests 1, 3, 5 and 7 are the ones whose table lowers the load (for example, 625 to 50
        /// mA) and report Vrect_Min; all other IDs report Vrect_Max.
        /// </summary>
        private void getVrectMinOrMax(out string vrectMaxOrMinDesc, out bool isVrectMax)
        {
            if (EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) != 3 && EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) != 5
                && EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) != 7 && EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) != 1)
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
        /// Maps a sub-test ID to {initial V, initial mA, new V, new mA}; ExecuteTestcase and
        /// ValidateSubTest_201 both call it, so the loads selected and the limits graded always
        /// come from the same row.
        /// </summary>
        private List<int> Load_voltageBasedOnSubTestID(int subTestID)
        {
            switch (subTestID)
            {
                case 0:
                    // Sub test Id : 0 in MPP_PTX_POW_VRECT_CONTROL.Vrect
                    // Initial Condition: {12V, 50mA} || New Condition {12V, 625mA}
                    return new List<int> { 12, 50, 12, 625 };
                case 1:
                    // Sub test Id : 1 in MPP_PTX_POW_VRECT_CONTROL.Vrect
                    // Initial Condition: {12V, 625mA} || New Condition {12V, 50mA}
                    return new List<int> { 12, 625, 12, 50 };
                case 2:
                    // Sub test Id : 2 in MPP_PTX_POW_VRECT_CONTROL.Vrect
                    // Initial Condition: {14V, 500mA} || New Condition {14V,1071mA}
                    return new List<int> { 14, 500, 14, 1071 };
                case 3:
                    // Sub test Id : 3 in MPP_PTX_POW_VRECT_CONTROL.Vrect
                    // Initial Condition: {14V, 1071mA} || New Condition {14V, 500mA}
                    return new List<int> { 14, 1071, 14, 500 };
                case 4:
                    // Sub test Id : 4 in MPP_PTX_POW_VRECT_CONTROL.Vrect
                    // Initial Condition: {12V, 50mA} || New Condition {12V, 500mA}
                    return new List<int> { 12, 50, 12, 500 };
                case 5:
                    // Sub test Id : 5 in MPP_PTX_POW_VRECT_CONTROL.Vrect
                    // Initial Condition: {12V, 625mA} || New Condition {12V, 400mA}
                    return new List<int> { 12, 625, 12, 400 };
                case 6:
                    // Sub test Id : 6 in MPP_PTX_POW_VRECT_CONTROL.Vrect
                    // Initial Condition: {14V, 500mA} || New Condition {14V, 700mA}
                    return new List<int> { 14, 500, 14, 700 };
                case 7:
                    // Sub test Id : 7 in MPP_PTX_POW_VRECT_CONTROL.Vrect
                    // Initial Condition: {14V, 1071mA} || New Condition {14V, 900mA}
                    return new List<int> { 14, 1071, 14, 900 };
                default:
                    // Unknown IDs give zeros, so condition labels read "(0V, 0mA)" and the
                    // target-load lookups search for 0 mA.
                    return new List<int> { 0, 0, 0, 0 };
            }
        }

        #endregion
        }
    }
