/*
 * Runs and grades one Vrect-control subtest on the Flex coil. The subtest ID picks a pair of
 * (volts, milliamps) load conditions. ExecuteTestcase drives the tester into power transfer with
 * those loads and stores the captured messages in a helper list. ValidateTest then reads that list
 * and grades the capture by walking the firmware assertion messages in order: negotiation phase,
 * power transfer phase, the initial load and its XCE, the switch to the new load, Txce_stable, the
 * Vrect minimum or maximum over the following XCE packets, and the delta between the two Vrect
 * readings. ExecuteTestcase must run first, because ValidateTest only reads the list it fills.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.StaticHelpers;
using static QiDataResultsModel.QITestResult;

namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// The constructor does not set testCase, so it must be assigned before ExecuteTestcase or
    /// ValidateTest runs. Both methods dereference it without a null check, reading its TestId,
    /// TestCaseEnum and TestResultObject.
    /// </summary>
    public class TD_1_7_2_MPP_PTX_POW_VRECT_CONTROL : iTestCase
    {
        /// <summary>
        /// Holds the tester communication object that the constructor takes from
        /// QI_TesterCommCfg.GetTesterCommCfgObject. Every tester command, message wait and MPP
        /// helper lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Capture buffer: ExecuteTestcase appends one helper per selected run, and ValidateTest
        /// grades only the entry at index 0. A second run without replacing the list is therefore
        /// still graded against the first capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Its TestCaseEnum yields the subtest ID that selects the load conditions and the
        /// Vrect_Min/Max choice. Its TestResultObject collects every sub-result added during
        /// validation.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Starts with an empty capture list. testCase stays null until it is assigned through the
        /// property.
        /// </summary>
        public TD_1_7_2_MPP_PTX_POW_VRECT_CONTROL()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool isExecuted = false;
            // Start_Service and Stop_Service bracket the run for this test ID. Stop_Service is
            // reached whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test skips all tester work and adds nothing to the list, so
            // ValidateTest later reports the whole test as Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The Flex coil is used for the transmitter restart and is stored with the capture
                // passed to QIvalidationhelper.
                var coil = CoilType.Flex;
                // Returns [initial V, initial mA, new V, new mA]; for example, subtest ID 2 gives
                // {14, 500, 14, 1071}. Every ID yields four entries, including unknown ones that
                // get four zeros, so the Count check below passes for all of them.
                List<int> vrect_Condition = Load_voltageBasedOnSubTestID(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                if (vrect_Condition.Count == 4)
                {
                    // Both load currents are passed before startTestCase_MPP: index 1 (initial mA)
                    // with true and index 3 (new mA) with false. ValidateSubtest later searches
                    // the assertion messages for these same two mA values, so the table drives
                    // both the setup and the grading.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, vrect_Condition[1]);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, vrect_Condition[3]);
                    ObjComm.startTestCase_MPP(2, coil, MPP_TestCase_Phase.Power_Transfer_Phase, false, true, null,
                        EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, true, -1);
                    // The Primary transmitter is stopped and the transmitter is restarted with the
                    // Flex coil. waitforvalidMsgs is then called with the current firmware message
                    // update count and an empty StatusMessage.
                    ObjComm.Pol_UserInteractions(TestAction.stopTransmitter, CoilType.Primary);
                    ObjComm.Pol_UserInteractions(TestAction.startTransmitter, coil);
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                }
                // The capture is stored even when it holds nothing usable. ValidateSubtest then
                // reports each missing step as a sub-result instead of this method failing.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.MP_PTX_POW_Vrect_Control, coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isExecuted;
        }

        /// <summary>
        /// Grades the first stored capture. With an empty list (the test was not selected, or
        /// ExecuteTestcase never ran), the whole result is set to Invalid with a rerun hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool isValidated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]); //Flex
                // After ValidateSubtest has added its sub-results, the overall TestResult is
                // passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return isValidated;
        }

        /// <summary>
        /// Builds up to eight numbered sub-results and adds only those that a branch reaches. Most
        /// missing steps add one sub-result describing the gap and skip the steps nested under
        /// them. Any exception is logged and ends grading, and sub-results added before it stay in
        /// place.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isValidated = false;
            string vrectMaxOrMinDesc = "";
            bool isVrectMax = true;
            try
            {
                List<int> vrect_Condition = Load_voltageBasedOnSubTestID(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                // Subtests 1, 3, 5 and 7 verify Vrect_Min and all other IDs verify Vrect_Max. The
                // chosen text is embedded in Test_7's name and its messages.
                getVrectMinOrMax(out vrectMaxOrMinDesc, out isVrectMax);

                // The second constructor argument is the sub-result number: Test_3 (ILIM) is
                // numbered 9, while the others use 1, 2, 4 to 8. Test_2 and Test_5 embed the
                // conditions in their names, so subtest 0 gives "Verify initial condition(12V,
                // 50mA)".
                QiDataResultsModel.QITestResult Test_1 = new QiDataResultsModel.QITestResult("TD_1_7_2 : Establish Communication with BSUT", 1);
                QiDataResultsModel.QITestResult Test_2 = new QiDataResultsModel.QITestResult($"TD_1_7_2 : Verify initial condition({vrect_Condition[0]}V, {vrect_Condition[1]}mA)", 2);
                QiDataResultsModel.QITestResult Test_3 = new QiDataResultsModel.QITestResult("TD_1_7_2 : Verify ILIM loop", 9);
                QiDataResultsModel.QITestResult Test_4 = new QiDataResultsModel.QITestResult("TD_1_7_2 : Measure Vrect_Rx", 4);

                QiDataResultsModel.QITestResult Test_5 = new QiDataResultsModel.QITestResult($"TD_1_7_2 : Verify new Condition({vrect_Condition[2]}V, {vrect_Condition[3]}mA)", 5);
                QiDataResultsModel.QITestResult Test_6 = new QiDataResultsModel.QITestResult("TD_1_7_2 : Verify Txce_stable", 6);
                QiDataResultsModel.QITestResult Test_7 = new QiDataResultsModel.QITestResult($"TD_1_7_2 : Verify {vrectMaxOrMinDesc}", 7);
                QiDataResultsModel.QITestResult Test_8 = new QiDataResultsModel.QITestResult("TD_1_7_2 : Verify Vrect_delta", 8);
                // The "##.##0" format always prints three decimals and no leading zero. For
                // example, 12.3456 prints as "12.346", 9.5 as "9.500" and 0.25 as ".250".
                string stringFormat = "##.##0";

                if (vrect_Condition.Count == 4)
                {
                    // vrect_temp is set only on the path where the initial XCE packet is found;
                    // otherwise it stays 0.0. In that case Test_7 becomes Invalid later, because
                    // that branch needs vrect_temp > 0. timestamp_to_prints also becomes the start
                    // of the Test_8 mapping window.
                    double vrect_temp = 0.0, iload_temp = 0.0, timestamp_to_prints = 0.0, duration_to_prints = 0.0;
                    // The negotiation phase is the anchor: later searches only consider messages
                    // whose iMsgInd comes after the phase's first message. If the phase is
                    // missing, Test_1 is reported Invalid and nothing else is graded.
                    QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase);

                    if (qIPhase_Neg != null)
                    {
                        // Two end-of-negotiation markers are looked up. MinPTx_NegotiationEnds is
                        // tried first to locate the power transfer phase. MaxOfPktsStats_NegoEnd
                        // is tried only when the first gives no phase, either because it is absent
                        // or because the helper returns null for it.
                        var asersion_MinpTx_NegoEnds = QiPktData.FWassersionMsgs
                            .Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == QiDataTypes.AssertionMessageEnum.MinPTx_NegotiationEnds);

                        var asersion_MaxOfPktStats_NegoEnds = QiPktData.FWassersionMsgs
                                .Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == QiDataTypes.AssertionMessageEnum.MaxOfPktsStats_NegoEnd);

                        QIPhaseControl qIPhase_PT = null;

                        //Get Power Transfer Phase
                        if(asersion_MinpTx_NegoEnds != null)
                            qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, asersion_MinpTx_NegoEnds, Phase_Type.Power_transfer_Phase);
                        if (qIPhase_PT == null && asersion_MaxOfPktStats_NegoEnds != null)
                            qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, asersion_MaxOfPktStats_NegoEnds, Phase_Type.Power_transfer_Phase);

                        // Without a power transfer phase, Test_1 is reported Invalid and no other
                        // sub-result is added.
                        if (qIPhase_PT != null)
                        {
                            //Declare required values
                            int intial_vrect = vrect_Condition[0];
                            int initial_targetCurr = vrect_Condition[1];
                            int second_vrect = vrect_Condition[2];
                            int second_targetCurr = vrect_Condition[3];

                            // Collects the assertion messages that come after the first power
                            // transfer message. An empty list reports Test_2 Invalid and skips
                            // ILIM as well.
                            var asserMsgs = QiPktData.FWassersionMsgs
                                .FindAll(x => x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd);
                            if(asserMsgs.Count > 0)
                            {
                                //Find initial load mode to send targetload
                                AssersionMsg msg_InitialLoadmA = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(asserMsgs, initial_targetCurr); 

                                //Get target current msg
                                var assersion_target_TargetCurr = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(asserMsgs, second_targetCurr);

                                //=====================ILIM verification ================================
                                if (assersion_target_TargetCurr != null)
                                {
                                    // ILIM is graded on the message for the new current:
                                    // IlimStatus 0 gives PASS and any other value gives Invalid
                                    // rather than FAIL. Test_3 is added before Test_2 and does not
                                    // depend on the initial-condition steps below.
                                    if (assersion_target_TargetCurr.IlimStatus == 0)
                                    {
                                        Test_3.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_3, assersion_target_TargetCurr, "ILIM loop is disabled.");
                                    }
                                    else
                                    {
                                        Test_3.UpdateTestResult(TestResult.Invalid);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_3, assersion_target_TargetCurr, "ILIM loop is not disabled.");
                                    }
                                    testobj.AddTest(Test_3);
                                }
                                else
                                {
                                    Test_3.UpdateTestResult(TestResult.Invalid);
                                    Test_3.UpdateTestDesc($"Target load {second_targetCurr} was not found, verify setup and rerun");
                                    testobj.AddTest(Test_3);
                                }


                                //=====================Initital condition verification ================================
                                if (msg_InitialLoadmA != null)
                                {
                                    // Finds the first MaxOfPktsStats_NegoEnd after the initial
                                    // load message, searching all firmware assertions rather than
                                    // asserMsgs. Only its presence is checked here, and the
                                    // variable is reused later for the new load.
                                    AssersionMsg load_ramp_end = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_InitialLoadmA.iMsgInd && x.msgType == QiDataTypes.AssertionMessageEnum.MaxOfPktsStats_NegoEnd);

                                    if (load_ramp_end != null)
                                    {
                                        AssersionMsg xce_ideal_1 = null;
                                        AssersionMsg xce_ideal_2 = null;
                                        //Use to get required value
                                        var asserMsg_xce_ideal_Seq = ObjComm.obj_MPPhelper.GetXceIdeal_or_timeoutSeq(QiPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs.First().iMsgInd);
                                        // The sequence is searched from the negotiation start.
                                        // Element 0 is used for the initial condition, and the
                                        // presence of element 1 gates the new-load steps. An empty
                                        // sequence reports Test_2 Invalid and skips Test_4 through
                                        // Test_8.
                                        if (asserMsg_xce_ideal_Seq.Count > 0)
                                        {
                                            // Only a MinPTx_NegotiationEnds first element counts
                                            // as a stabilized initial condition; any other type
                                            // reports Test_2 Invalid. The new-load steps below
                                            // still run in that case, because they need only a
                                            // non-null first element.
                                            xce_ideal_1 = asserMsg_xce_ideal_Seq[0];
                                            //use to print result - start,stop of XCE
                                            if (xce_ideal_1?.msgType == QiDataTypes.AssertionMessageEnum.MinPTx_NegotiationEnds)
                                            {

                                                // The initial XCE is the last XCE of the power
                                                // transfer phase before that marker. FindLast picks
                                                // the closest preceding one rather than the first in
                                                // the phase.
                                                QIMsg XcePacket = qIPhase_PT.qIMsgs
                                                    .FindLast(x => x.iMsgInd < xce_ideal_1.iMsgInd && x.msgType == QiDataTypes.MessageType.XCE);
                                                if (XcePacket != null)
                                                {
                                                    Test_2.UpdateTestResult(TestResult.PASS);
                                                    // The mapping window starts 0.008 before the XCE
                                                    // start time and spans 0.003, and the message prints
                                                    // that same start time. For example, an XCE starting
                                                    // at 5.020 maps to 5.012–5.015.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_2, XcePacket.GlobalPktIndex, XcePacket.dStartTime - 0.008, (XcePacket.dStartTime - 0.008) + 0.003,
                                                        $"Initial condition Vrect_TPR was regulated to {intial_vrect}V and {initial_targetCurr}mA, measured at {StaticHelpers.FormatTime(XcePacket.dStartTime - 0.008, Units.MILLI)}.");
                                                    testobj.AddTest(Test_2);

                                                    //Get Sample Collection 
                                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XcePacket.dStartTime, out vrect_temp, out _, out _, out timestamp_to_prints, out duration_to_prints);

                                                    // The reading is rounded to 4 decimals before the
                                                    // range check. Test_8's delta also uses this rounded
                                                    // value.
                                                    vrect_temp = Math.Round(vrect_temp, 4);

                                                    double vrect_min = 0.0, vrect_max = 0.0;
                                                    // The limits come from the nominal initial voltage
                                                    // (12 or 14 in the table), and both bounds are
                                                    // inclusive. An out-of-range reading is Invalid
                                                    // rather than FAIL, and a reading of 0 or below is
                                                    // reported as not measurable.
                                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(intial_vrect, out vrect_min, out vrect_max);
                                                    if (vrect_temp >= vrect_min && vrect_temp <= vrect_max)
                                                    {
                                                        Test_4.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_4, XcePacket.GlobalPktIndex, timestamp_to_prints, timestamp_to_prints + duration_to_prints,
                                                               $"Measured Vrect_Rx value is { vrect_temp.ToString(stringFormat) }V at { StaticHelpers.FormatTime(timestamp_to_prints, Units.SECONDS) }");
                                                        testobj.AddTest(Test_4);
                                                    }
                                                    else
                                                    {
                                                        Test_4.UpdateTestResult(TestResult.Invalid);
                                                        if (vrect_temp > 0)
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_4, XcePacket.GlobalPktIndex, timestamp_to_prints, timestamp_to_prints + duration_to_prints,
                                                                $"Measured Vrect_Rx value is { vrect_temp.ToString(stringFormat) }V not in range ");
                                                        else
                                                            Test_4.UpdateTestDesc("Unable to measure Vrect_Rx");
                                                        testobj.AddTest(Test_4);
                                                    }
                                                }
                                                else
                                                {
                                                    Test_2.UpdateTestResult(TestResult.Invalid);
                                                    Test_2.UpdateTestDesc($"XCE packet was not found after applying initial condition({intial_vrect}V, {initial_targetCurr}mA). Verify setup and rerun.");
                                                    testobj.AddTest(Test_2);
                                                }
                                            }
                                            else
                                            {
                                                Test_2.UpdateTestResult(TestResult.Invalid);
                                                Test_2.UpdateTestDesc($"Initial condition ({intial_vrect}V, {initial_targetCurr}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.");
                                                testobj.AddTest(Test_2);
                                            }

                                            // The new-load steps need a second sequence element
                                            // and a non-null first one. Otherwise Test_5 is
                                            // reported Invalid as a stabilization failure.
                                            if (asserMsg_xce_ideal_Seq.Count > 1 && xce_ideal_1 != null)
                                            {
                                                // Element 1 is never read after this point, because
                                                // xce_ideal_2 is overwritten below before its first
                                                // use. Only the element's existence matters here.
                                                xce_ideal_2 = asserMsg_xce_ideal_Seq[1];
                                                // Finds the first assertion after the initial marker
                                                // that is in mA mode with EloadValue equal to the
                                                // new current, e.g. 625 for subtest 0. Its start
                                                // time is also where Txce_stable begins.
                                                AssersionMsg msg_2ndmA_InitialLoad = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > xce_ideal_1.iMsgInd
                                                && x.eloadMode == EloadMode.mA && x.EloadValue == second_targetCurr);

                                                if (msg_2ndmA_InitialLoad != null)
                                                {

                                                    // Reuses load_ramp_end for the new load's ramp,
                                                    // searching after the new-load message.
                                                    load_ramp_end = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_2ndmA_InitialLoad.iMsgInd && x.msgType == QiDataTypes.AssertionMessageEnum.MaxOfPktsStats_NegoEnd);

                                                    if (load_ramp_end != null)
                                                    {
                                                        // Takes the first MinPTx_NegotiationEnds after that
                                                        // ramp end. Because Find returns only that type or
                                                        // null, the type check below amounts to a null
                                                        // check.
                                                        xce_ideal_2 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > load_ramp_end.iMsgInd && x.msgType == QiDataTypes.AssertionMessageEnum.MinPTx_NegotiationEnds);

                                                        if (xce_ideal_2?.msgType == QiDataTypes.AssertionMessageEnum.MinPTx_NegotiationEnds)
                                                        {
                                                            // Uses the same closest-preceding rule as the
                                                            // initial XCE. Test_5 also reuses the 0.008/0.003
                                                            // window offsets.
                                                            QIMsg XcePacket_2 = qIPhase_PT.qIMsgs
                                                                .FindLast(x => x.iMsgInd < xce_ideal_2.iMsgInd && x.msgType == QiDataTypes.MessageType.XCE);
                                                            if (XcePacket_2 != null)
                                                            {
                                                                Test_5.UpdateTestResult(TestResult.PASS);
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_5, XcePacket_2.GlobalPktIndex, XcePacket_2.dStartTime - 0.008, (XcePacket_2.dStartTime - 0.008) + 0.003,
                                                                   $"Load current was switched to {second_targetCurr}mA at { StaticHelpers.FormatTime(XcePacket_2.dStartTime - 0.008, Units.MILLI) }.");
                                                                testobj.AddTest(Test_5);

                                                                // Txce_stable runs from the new-load message start
                                                                // to the stop of the new XCE. For example, a load at
                                                                // 40.100 and an XCE stop at 40.125 give 0.025, which
                                                                // is below 30 and so PASS. A negative span sets only
                                                                // a description on Test_6, with no result, and skips
                                                                // Test_7 and Test_8.
                                                                double txce_stable = (XcePacket_2.dStopTime - msg_2ndmA_InitialLoad.dStartTime);
                                                                if (txce_stable >= 0)
                                                                {
                                                                    Test_6.UpdateTestResult(txce_stable < 30 ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_6, msg_2ndmA_InitialLoad.GlobalPktIndex,
                                                                         msg_2ndmA_InitialLoad.dStartTime, XcePacket_2.dStopTime,
                                                                         $"Measured Txce_stable is { StaticHelpers.FormatTime(txce_stable, Units.SECONDS) }");
                                                                    testobj.AddTest(Test_6);

                                                                    // Selects the tester-side XCE packets after the new
                                                                    // XCE that start within 2 of its stop time; these
                                                                    // are the samples for Vrect min/max. For example, an
                                                                    // XCE stop at 40.125 admits packets starting up to
                                                                    // 42.125.
                                                                    var XcePackets = qIPhase_PT.qIMsgs
                                                                        .FindAll(x =>x.iMsgInd > XcePacket_2.iMsgInd
                                                                                && x.IsTesterMsg
                                                                                && x.dStartTime <= XcePacket_2.dStopTime+2
                                                                                && x.msgType == QiDataTypes.MessageType.XCE);

                                                                    // The RPP search shares that window but scans the
                                                                    // whole capture instead of only the power transfer
                                                                    // phase. Any RPP inside the window makes Test_7
                                                                    // Invalid, with the "2 seconds" text below.
                                                                    var Rpp_Packet = QiPktData.qIMsgs
                                                                        .Find(x => x.iMsgInd > XcePacket_2.iMsgInd 
                                                                                && x.dStartTime <= XcePacket_2.dStopTime + 2
                                                                                && x.msgType == QiDataTypes.MessageType.RPP);

                                                                    if (XcePackets.Count > 0)
                                                                    {
                                                                        if (Rpp_Packet is null)
                                                                        {
                                                                            // Yields the minimum and maximum Vrect over the
                                                                            // window packets and the packet where each occurred.
                                                                            // Only the one matching isVrectMax is kept, rounded
                                                                            // to 3 decimals, and its packet supplies the mapping
                                                                            // index.
                                                                            ObjComm.obj_MPPhelper.measureMinAndMaxVoltageLimit(XcePackets, out var vRectMin_value, out var vRectMax_value, out var vRectMin, out var vRectMax);
                                                                            double vRect = 0.0;
                                                                            QIMsg vRect_XceQiMsgs = null;
                                                                            if (isVrectMax) 
                                                                            {
                                                                                vRect = Math.Round(vRectMax_value, 3);
                                                                                vRect_XceQiMsgs = vRectMax;
                                                                            }
                                                                            else 
                                                                            {
                                                                                vRect = Math.Round(vRectMin_value, 3);
                                                                                vRect_XceQiMsgs = vRectMin;
                                                                            }

                                                                            // Both readings must be positive: vRect from the
                                                                            // window and vrect_temp from the initial XCE.
                                                                            // Because vRect > 0 already holds here, Test_7 is
                                                                            // set to PASS in this branch. Its mapping window
                                                                            // spans from the first window packet's start to 2
                                                                            // later.
                                                                            if (vRect > 0 && vrect_temp > 0)
                                                                            {
                                                                                Test_7.UpdateTestResult((vRect > 0 ? TestResult.PASS : TestResult.Invalid));
                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_7, vRect_XceQiMsgs.GlobalPktIndex,
                                                                                     XcePackets.First().dStartTime, XcePackets.First().dStartTime + 2);
                                                                                Test_7.UpdateTestDesc($"Measured {vrectMaxOrMinDesc} is {vRect.ToString(stringFormat)}V.");
                                                                                testobj.AddTest(Test_7);

                                                                                // The delta is the initial reading minus the window
                                                                                // extreme, rounded to 3 decimals, and it must lie
                                                                                // strictly inside ±0.5. For example, 12.1034 −
                                                                                // 11.812 = 0.291 passes, while 12.1 − 12.65 = −0.55
                                                                                // fails. The message prints the absolute value.
                                                                                var vrect_delta = Math.Round(vrect_temp - vRect, 3);
                                                                                if (vrect_delta < 0.5 && vrect_delta > -0.5)
                                                                                    Test_8.UpdateTestResult(TestResult.PASS);
                                                                                else
                                                                                    Test_8.UpdateTestResult(TestResult.FAIL);

                                                                                // The Test_8 window runs from the initial Vrect
                                                                                // timestamp to the start of the last window packet,
                                                                                // so it covers both readings being compared.
                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_8, XcePackets.Last().GlobalPktIndex,
                                                                                    timestamp_to_prints, XcePackets.Last().dStartTime, $"Calculated Vrect_delta value is {Math.Abs(vrect_delta) }V, limit |Vrect_delta| < 0.5V.");
                                                                                testobj.AddTest(Test_8);
                                                                            }
                                                                            else
                                                                            {
                                                                                Test_7.UpdateTestResult(TestResult.Invalid);
                                                                                Test_7.UpdateTestDesc($"Unable to measure {vrectMaxOrMinDesc}");
                                                                                testobj.AddTest(Test_7);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            //Rpps seen, Vrect Max could not be measured
                                                                            Test_7.UpdateTestDesc($"Could not able to measure {vrectMaxOrMinDesc} for 2 seconds");
                                                                            Test_7.UpdateTestResult(TestResult.Invalid);
                                                                            testobj.AddTest(Test_7);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        Test_7.UpdateTestDesc($"unable to measure {vrectMaxOrMinDesc}");
                                                                        Test_7.UpdateTestResult(TestResult.Invalid);
                                                                        testobj.AddTest(Test_7);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    Test_6.UpdateTestDesc("Unable to measure Txce_stable");
                                                                    testobj.AddTest(Test_6);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Test_5.UpdateTestResult(TestResult.Invalid);
                                                                Test_5.UpdateTestDesc($"XCE packet was not found after applying new condition({second_vrect}V, {second_targetCurr}mA). Verify the setup and rerun.");
                                                                testobj.AddTest(Test_5);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Test_5.UpdateTestResult(TestResult.Invalid);
                                                            Test_5.UpdateTestDesc($"New condition ({second_vrect}V, {second_targetCurr}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.");
                                                            testobj.AddTest(Test_5);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Test_5.UpdateTestResult(TestResult.Invalid);
                                                        Test_5.UpdateTestDesc($"Load ramp did not complete for new condition({second_vrect}V, {second_targetCurr}mA). Verify setup and rerun.");
                                                        testobj.AddTest(Test_5);
                                                    }
                                                }
                                                else
                                                {
                                                    Test_5.UpdateTestResult(TestResult.Invalid);
                                                    Test_5.UpdateTestDesc($"New condition ({second_vrect}V, {second_targetCurr}mA) configuration failed. Verify setup and rerun.");
                                                    testobj.AddTest(Test_5);
                                                }
                                            }
                                            else
                                            {
                                                Test_5.UpdateTestResult(TestResult.Invalid);
                                                Test_5.UpdateTestDesc($"New condition ({second_vrect}V, {second_targetCurr}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.");
                                                testobj.AddTest(Test_5);
                                            }
                                        }
                                        else
                                        {
                                            Test_2.UpdateTestResult(TestResult.Invalid);
                                            Test_2.UpdateTestDesc($"Initial condition ({intial_vrect}V, {initial_targetCurr}mA) configuration failed, power transfer did not stabilize. Verify setup and rerun.");
                                            testobj.AddTest(Test_2);
                                        }
                                    }
                                    else
                                    {
                                        Test_2.UpdateTestResult(TestResult.Invalid);
                                        Test_2.UpdateTestDesc("Initial condition load ramp was not complete configuration failed. Verify setup and rerun.");
                                        testobj.AddTest(Test_2);
                                    }
                                }
                                else
                                {
                                    Test_2.UpdateTestResult(TestResult.Invalid);
                                    Test_2.UpdateTestDesc($"Initial condition ({intial_vrect}V, {initial_targetCurr}mA) configuration failed. Verify setup and rerun.");
                                    testobj.AddTest(Test_2);
                                }
                            }
                            else
                            {
                                Test_2.UpdateTestResult(TestResult.Invalid);
                                Test_2.UpdateTestDesc($"Initial condition ({intial_vrect}V, {initial_targetCurr}mA) configuration failed. Verify setup and rerun.");
                                testobj.AddTest(Test_2);
                            }
                        }
                        else
                        {
                            Test_1.UpdateTestResult(TestResult.Invalid);
                            Test_1.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                            testobj.AddTest(Test_1);
                        }
                    }
                    else
                    {
                        Test_1.UpdateTestResult(TestResult.Invalid);
                        Test_1.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                        testobj.AddTest(Test_1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the test ID, the method tag and the exception. No sub-result is added for
                // the step that threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isValidated;
        }

        /// <summary>
        /// Selects whether Vrect_Min or Vrect_Max is verified for the current subtest
        /// </summary>
        /// <param name="vrectMaxOrMinDesc"></param>
        /// <param name="isVrectMax"></param>
        private void getVrectMinOrMax(out string vrectMaxOrMinDesc, out bool isVrectMax)
        {
            // The Vrect_Min IDs 1, 3, 5 and 7 are exactly the table rows where the new current is
            // lower than the initial one (e.g. 625 to 50). The Vrect_Max IDs are the rows where it
            // rises (e.g. 50 to 625). Unknown IDs fall through to Vrect_Max.
            if (EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) == 3
                || EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) == 7
                || EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) == 1
                || EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) == 5)
            {
                vrectMaxOrMinDesc = "Vrect_Min";
                isVrectMax = false;
            }
            else
            {
                vrectMaxOrMinDesc = "Vrect_Max";
                isVrectMax = true;
            }
        }

        /// <summary>
        /// 0: Flex – High-Power (12,50) > (12,625)
        /// 1: Flex – High-Power (12,625) > (12,50)
        /// 2: Flex – High-Voltage (14,500) > (14,1071)
        /// 3: Flex – High-Voltage (14,1071) > (14,500)
        /// 4: Flex – High-Power (12,50) > (12,500)
        /// 5: Flex – High-Power (12,625) > (12,400)
        /// 6: Flex – High-Voltage (14,500) > (14,700)
        /// 7: Flex – High-Voltage (14,1071) > (14,900)
        /// </summary>
        /// <param name="subTestID"></param>
        /// <returns></returns>
        private List<int> Load_voltageBasedOnSubTestID(int subTestID)
        {
            // Each list is [initial V, initial mA, new V, new mA]. Within a row the voltage stays
            // the same and only the current changes.
            switch (subTestID)
            {
                case 0:
                    return new List<int> { 12, 50, 12, 625 };
                case 1:
                    return new List<int> { 12, 625, 12, 50 };
                case 2:
                    return new List<int> { 14, 500, 14, 1071 };
                case 3:
                    return new List<int> { 14, 1071, 14, 500 };
                case 4:
                    return new List<int> { 12, 50, 12, 500 };
                case 5:
                    return new List<int> { 12, 625, 12, 400 };
                case 6:
                    return new List<int> { 14, 500, 14, 700 };
                case 7:
                    return new List<int> { 14, 1071, 14, 900 };
                // Unknown IDs return four zeros rather than failing, so the Count checks pass and
                // the sub-result names read "(0V, 0mA)". Grading then searches for 0 mA load
                // messages.
                default:
                    return new List<int> { 0, 0, 0, 0 };
            }
        }

    }
}
