/*
 * Runs one MPP power-delivery check on a wireless power transmitter and grades what it captured.
 * ExecuteTestcase starts the service, sets up the MPP sequence on coil 11, removes coil 10,
 * detects coil 11, waits for traffic and stores one snapshot of the captured messages in
 * qIvalidationhelpers. ValidateTest reads only the first snapshot and passes it to
 * ValidateSubTest. ValidateSubTest finds the 128kHz and 360kHz identification phases and the first
 * power-transfer phase, then builds up to ten numbered sub-results covering ID/XID packets,
 * re-ping, target voltage, stability, CE values, received power, load ramp and power-signal
 * retention. ExecuteTestcase must run before ValidateTest, because only ExecuteTestcase adds to
 * the snapshot list.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static QiDataModelTPR.MPP_Helper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Delivery_Requirements
{
    /// <summary>
    /// Test case driven by the TCExecutionAbstract hooks: two pre-checks, capture in
    /// ExecuteTestcase, then grading in ValidateTest and ValidateSubTest.
    /// </summary>
    public class MPP_PTX_POW_RESTRICTED_MODE : TCExecutionAbstract
    {
        #region Events
        /// <summary>
        /// No preparation is needed before execution, so this hook does nothing.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns true, so this class never blocks validation at the pre-validation stage.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Captures one session for coil 11 and stores it for later validation; the grading itself
        /// happens only in ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service is paired with the Stop_Service call below, which runs whether or not
            // the test is selected.
            ObjComm.Start_Service(testCase.TestId);
            {
                // When the test is not selected, nothing is captured and this method adds no
                // snapshot, so ValidateTest takes its no-messages branch unless a snapshot was
                // added elsewhere.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Coil 11 is the receiver under test; the same value is passed to the sequence
                    // setup, the detect action and the stored snapshot, so all three refer to one
                    // coil.
                    CoilType ePRU_toTest = CoilType.eCoil_11;
                    ObjComm.startTestCase_MPP(10, ePRU_toTest, MPP_TestCase_Phase.ePhaseControl_HP_NEX_NIP, true, true);
                    // Coil 10 is removed before coil 11 is detected, so the capture starts from
                    // the detect of the coil under test.
                    ObjComm.Pol_UserInteractions(TestAction.eRemoveDetect, CoilType.eCoil_10, true);
                    //Drop set
                    ObjComm.Pol_UserInteractions(TestAction.eDetect, ePRU_toTest, true);
                    //Detect set
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);

                    // The snapshot is stored with the default subtest value and the tested coil;
                    // ValidateTest reads only element 0 of this list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), ePRU_toTest));

                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            return result;
        }

        /// <summary>
        /// Grades the first stored snapshot, or records a log error when no snapshot exists.
        /// </summary>
        public override bool ValidateTest()
        {
            bool finalresult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-results directly to the test result object passed
                // in.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the object's current result back through UpdateTestResult once all
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // Reached when ExecuteTestcase stored nothing, for example when the test was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.eLogError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return finalresult;
        }

        /// <summary>
        /// Builds and grades ten sub-results from one snapshot, in three steps: the 128kHz
        /// identification and re-ping checks, the 360kHz identification check, then the
        /// power-transfer checks. A sub-result is added to testobj only on the branches that reach
        /// it, so a missing phase early on leaves later sub-results unreported. For example, when
        /// no power-transfer phase carries an XCE packet, only TargetV is added from the
        /// power-transfer step, as a log error.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            // The number after each description orders the sub-results from 1 to 10.
            QITestResult TestResult_128 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult TestResult_360 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult TestResult_reping = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 3);
            QITestResult TestResult_TargetV = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target Voltage and current", 4);
            QITestResult TestResult_Stable = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power transfer stabilize", 5);
            QITestResult TestResult_CEvalue = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CE value set to -1,0,1", 6);
            QITestResult TestResult_Precevied_40CE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Preceived power after 40 CE packets", 7);
            QITestResult TestResult_FinalLoadramp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Increasing target load ", 8);
            QITestResult TestResult_PreceivedMinMax = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PReceived_Min and PReceived_Max", 9);
            QITestResult TestResult_RemoveSignal = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power signal not removed", 10);

            // The last zero after the decimal point forces three decimals, so 11.9 prints as
            // 11.900. This matches the three-place rounding applied to the voltage.
            string formatTwoplaces = "##.##0";
            // Any exception ends grading and is logged in the catch. Sub-results already added to
            // testobj stay there.
            try
            {
                int dPhIndex = 0;
                // The first power-transfer phase containing a PTx XCE packet anchors the 360kHz
                // identification search and all of the power-transfer checks.
                QIPhaseControl NegotiationPhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.ePTx_XCE);
                // With no matching power-transfer phase, the bound becomes the last list position,
                // so the identification search below covers all phases.
                int negoPhaseIndex = NegotiationPhase1 != null ? NegotiationPhase1.index : QiPktData.QIPhaseControl.Count - 1;

                // The 360kHz identification phase is the last identification phase at or before
                // the power-transfer phase that carries an XID packet. If no power-transfer phase was
                // found, the search bound falls back to the last phase index, so every phase is
                // considered.
                QIPhaseControl Identification_Phase360 = QiPktData.QIPhaseControl.FindLast(x => (x.index <= negoPhaseIndex) && x.PhaseType == Phase_Type.eIdenConfigPhase && x.qIMsgs.Find(y => y.msgType == MsgType.eXID_2p) != null);
                // With no 360kHz phase found, dPhIndex also falls back to the last position, so
                // the 128kHz search looks at every phase before it.
                dPhIndex = Identification_Phase360 != null ? Identification_Phase360.index : QiPktData.QIPhaseControl.Count - 1;

                // The 128kHz phase must also carry an XID packet, but its index is strictly below
                // the 360kHz phase. Example: XID-bearing identification phases at indexes 3 and 7,
                // with power transfer at 9, give 360kHz = 7 and 128kHz = 3.
                QIPhaseControl Identification_Phase128 = QiPktData.QIPhaseControl.FindLast(x => (x.index < dPhIndex) && x.PhaseType == Phase_Type.eIdenConfigPhase && x.qIMsgs.Find(y => y.msgType == MsgType.eXID_2p) != null);
                // With only one XID-bearing identification phase, say index 3, both searches land
                // on index 3. That phase is treated as the 128kHz one and the 360kHz check then
                // reports it missing.
                if (Identification_Phase128 == null)
                {
                    Identification_Phase128 = Identification_Phase360; Identification_Phase360 = null;
                }

                if (Identification_Phase128 != null)
                {
                    //Read ID&XID packets.
                    QIMsg Msgid1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Identification_Phase128.qIMsgs, MsgType.eID_2p, MsgDecodedEnum.MsgId_BaseID);
                    if (Msgid1 != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(TestResult_128, Msgid1, -1, -1, -1, 1);
                        QIMsg xid128kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Identification_Phase128.qIMsgs, MsgType.eXID_2p, MsgDecodedEnum.GID_CD, 1);
                        // The XID result and the ID result are written into the same sub-result,
                        // TestResult_128.
                        if (xid128kHz != null) ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(TestResult_128, xid128kHz, 254, 1);
                        else
                        { TestResult_128.UpdateTestResult(TestResult.eLogError); TestResult_128.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun."); }
                    }
                    else
                    { TestResult_128.UpdateTestResult(TestResult.eLogError); TestResult_128.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun."); }
                    // Maps the sub-result to the whole phase, from its first message's start to
                    // its last message's stop. First and Last throw on an empty message list, and
                    // the outer catch then logs it.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_128, Identification_Phase128.qIMsgs.First().GlobalPktIndex, Identification_Phase128.qIMsgs.First().dStartTime, Identification_Phase128.qIMsgs.Last().dStopTime);
                    testobj.AddTest(TestResult_128);

                    //PTx removed PS and re-pings at 360
                    QIPhaseControl Power_signals = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.eSpecificPacket, Identification_Phase128.index, 0, MsgType.eMsgStop);

                    if (Power_signals != null)
                    {
                        // The re-ping search starts at the stop phase's index, so a re-ping counts
                        // only when it follows the power-signal removal.
                        QIPhaseControl RePing_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.eRequestSent, Power_signals.index, 0, MsgType.ePingAfterPinterrupt);
                        if (RePing_Phase != null)
                        {
                            TestResult_reping.UpdateTestResult(TestResult.PASS);
                            TestResult_reping.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                            // The mapped span runs from the start of the stop phase to the end of
                            // the re-ping phase's first message.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_reping, Power_signals.qIMsgs.First().GlobalPktIndex, Power_signals.qIMsgs.First().dStartTime, RePing_Phase.qIMsgs.First().dStopTime);
                        }
                        else
                        {
                            TestResult_reping.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun"); TestResult_reping.UpdateTestResult(TestResult.eLogError);
                        }
                    }
                    else
                    {
                        TestResult_reping.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                        TestResult_reping.UpdateTestResult(TestResult.eLogError);
                    }
                    testobj.AddTest(TestResult_reping);
                }
                else
                {
                    // The re-ping sub-result is not added on this branch, because its search
                    // depends on the 128kHz phase.
                    TestResult_128.UpdateTestResult(TestResult.eLogError); TestResult_128.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                    testobj.AddTest(TestResult_128);
                }

                // Checks the second identification sequence. It passes only when ID, XID and PCH
                // packets are all present and the PCH value matches.
                if (Identification_Phase360 != null)
                {
                    QIMsg Msgid1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Identification_Phase360.qIMsgs, MsgType.eID_2p, MsgDecodedEnum.MsgId_BaseID);
                    if (Msgid1 != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(TestResult_360, Msgid1, -1, -1, -1, 1);
                        QIMsg xid360kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Identification_Phase360.qIMsgs, MsgType.eXID_2p, MsgDecodedEnum.GID_CD, 1);
                        if (xid360kHz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(TestResult_360, xid360kHz, 254, 1);

                            // The PCH packet must come from the same 360kHz identification phase.
                            QIMsg pchPacket = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Identification_Phase360, MsgType.ePCH_x, 1);
                            if (pchPacket != null)
                            {
                                // When the PCH element is missing, the sub-result keeps whatever
                                // the ID and XID verifications set, and no PCH description is
                                // written.
                                QIMsgElement me_pchvalue = pchPacket.iMsgElements.GetMsgElement(MsgDecodedEnum.PCHXValue);
                                if (me_pchvalue != null)
                                {
                                    // Only an exact decoded value of 20 passes, so 19 or 21 gives
                                    // a log error. The value is reported in milliseconds.
                                    if (me_pchvalue.DecodedVal == 20) TestResult_360.UpdateTestResult(TestResult.PASS);
                                    else TestResult_360.UpdateTestResult(TestResult.eLogError);
                                    TestResult_360.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", me_pchvalue.DecodedVal));
                                }
                            }
                            else
                            { TestResult_360.UpdateTestResult(TestResult.eLogError); TestResult_360.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun."); }
                        }
                        else
                        { TestResult_360.UpdateTestResult(TestResult.eLogError); TestResult_360.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun."); }
                    }
                    else
                    { TestResult_360.UpdateTestResult(TestResult.eLogError); TestResult_360.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun."); }
                    // Same phase-wide mapping as for 128kHz, so an empty message list here also
                    // ends in the catch.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_360, Identification_Phase360.qIMsgs.First().GlobalPktIndex, Identification_Phase360.qIMsgs.First().dStartTime, Identification_Phase360.qIMsgs.Last().dStopTime);
                    testobj.AddTest(TestResult_360);
                }
                else
                {
                    TestResult_360.UpdateTestResult(TestResult.eLogError); TestResult_360.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                    testobj.AddTest(TestResult_360);
                }

                // Every power-transfer check needs the first power-transfer phase that contains an
                // XCE packet.
                if (NegotiationPhase1 != null)
                {
                    // Takes the last phase in list order whose index is below the power-transfer
                    // phase, of any type. This is the phase just before power transfer when the
                    // phases are listed by index.
                    QIPhaseControl Ilim_phase = QiPktData.QIPhaseControl.FindLast(x => (x.index < NegotiationPhase1.index));
                    if (Ilim_phase != null)
                    {
                        // This drops every firmware assertion that comes before the phase
                        // preceding power transfer. It keeps only the version messages tied to detect
                        // or remove-detect actions. This narrows the 400mA load search to the
                        // current session, so the initial detect records stay available. The list
                        // is reassigned, so later searches in this method see only the filtered
                        // assertions.
                        QiPktData.FWassersionMsgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > Ilim_phase.qIMsgs.First().iMsgInd || (x.msgType == MsgType.eQIVersionMsg && (x.testAction == TestAction.eDetect || x.testAction == TestAction.eRemoveDetect)));
                        // Looks for the assertion that regulated the load in ILIM mode at exactly
                        // 400mA, in the filtered list.
                        AssersionMsg Msg_Ilim = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 400, EloadMode.eRegulateILIM);
                        if (Msg_Ilim != null)
                        {
                            // The first current-block assertion after power transfer starts marks the
                            // initial rectified-current setup. Both the 40 CE window and the
                            // stable-point search start from it.
                            AssersionMsg init_Irect = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > NegotiationPhase1.qIMsgs.First().iMsgInd && x.msgType == MsgType.eCurrentBlockMsgs);
                            if (init_Irect != null)
                            {
                                // Takes the first ideal-voltage assertion after the current setup;
                                // this point closes the CE window and the stable-point search.
                                AssersionMsg msg_xce_idealLast = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.IdealVoltageMsg && x.iMsgInd > init_Irect.iMsgInd);

                                if (msg_xce_idealLast != null)
                                {
                                    // The stable point is the last XCE packet in the
                                    // power-transfer phase before that ideal-voltage assertion.
                                    QIMsg msgXCE_stable = NegotiationPhase1.qIMsgs.FindLast(x => x.msgType == MsgType.ePTx_XCE && x.iMsgInd < msg_xce_idealLast.iMsgInd);
                                    if (msgXCE_stable != null)
                                    {
                                        // Rectified values are read at the stable XCE packet's
                                        // start time.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgXCE_stable.dStartTime, out double RectifiedVoltage, out double RectifiedCurrent, out double Rectifiedpower,
                                            out double measuredCoilcurrent, out double measuredCoilvoltage);
                                        // Rounding to three places gives the same precision the
                                        // voltage is printed with.
                                        RectifiedVoltage = Math.Round(RectifiedVoltage, 3);

                                        double Target_V = 12;//V
                                        // The pass band around the 12V target comes from the
                                        // helper. The comparison below includes both limits.
                                        ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(Target_V, out double minLimit, out double maxLimit);

                                        TestResult_TargetV.UpdateTestResult((RectifiedVoltage >= minLimit && RectifiedVoltage <= maxLimit) ? TestResult.PASS : TestResult.eLogError);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_TargetV, msgXCE_stable.GlobalPktIndex, measuredCoilcurrent, measuredCoilcurrent + measuredCoilvoltage, "Vrect_Target " + RectifiedVoltage.ToString(formatTwoplaces) + "V found at: " +
                                            StaticHelpers.FormatTime(measuredCoilcurrent, Units.eTenthSecond) + ".");
                                        testobj.AddTest(TestResult_TargetV);

                                        // Stability passes whenever a stable XCE packet exists; no
                                        // values are checked beyond finding it.
                                        TestResult_Stable.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_Stable, msgXCE_stable, "Stable XCE packet found at: " + StaticHelpers.FormatTime(msgXCE_stable.dStartTime, Units.eTenthSecond) + ".");
                                        testobj.AddTest(TestResult_Stable);

                                        // The CE window covers XCE packets after the current setup
                                        // and before the ideal-voltage assertion, both bounds
                                        // exclusive. At least 40 are needed.
                                        List<QIMsg> CE_40packets = NegotiationPhase1.qIMsgs.FindAll(x => x.iMsgInd > init_Irect.iMsgInd && x.msgType == MsgType.ePTx_XCE && x.iMsgInd < msg_xce_idealLast.iMsgInd);
                                        if (CE_40packets.Count >= 40)
                                        {
                                            // The helper may mark the sub-result as a log error.
                                            // Otherwise it is set to PASS, and the returned count
                                            // is not used.
                                            int cnt = ObjComm.obj_MPPhelper.IsconsecutiveXCE(TestResult_CEvalue, out QIMsg start_msg, out QIMsg stop_msg, CE_40packets, 1, 40, true);
                                            if (TestResult_CEvalue.TestResult != TestResult.eLogError) TestResult_CEvalue.UpdateTestResult(TestResult.PASS);
                                            // When the helper returns no start or stop packet, the
                                            // mapping falls back to the first and last packets in
                                            // the window.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_CEvalue, start_msg != null ? start_msg.GlobalPktIndex : CE_40packets.First().GlobalPktIndex, start_msg != null ? start_msg.dStartTime : CE_40packets.First().dStartTime, stop_msg != null ? stop_msg.dStopTime : CE_40packets.Last().dStopTime);

                                            // This is the last RP8 packet before the ideal-voltage
                                            // assertion. It is searched over all session messages,
                                            // not only the power-transfer phase, so an RP8 sent just
                                            // before the phase boundary still counts.
                                            QIMsg me_rp8 = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < msg_xce_idealLast.iMsgInd && x.msgType == MsgType.eReceivedPowerPkt8);
                                            if (me_rp8 != null)
                                            {
                                                double presv = me_rp8.iMsgElements.GetMsgElement(MsgDecodedEnum.Preceived).DecodedVal;
                                                // Inclusive range of 5 to 7.5: a value of 6.2
                                                // passes, while 7.6 gives FAIL rather than a log
                                                // error.
                                                TestResult_Precevied_40CE.UpdateTestResult((presv >= 5 && presv <= 7.5) ? TestResult.PASS : TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_Precevied_40CE, me_rp8, "Measured Preceived power is " + StaticHelpers.FormatPower(presv, Units.eMiliwatts) + ", Limit: [5 ~ 7.5]W");
                                            }
                                            else
                                            {
                                                TestResult_Precevied_40CE.UpdateTestDesc("RP8 packet was not found before  power stabilises"); TestResult_Precevied_40CE.UpdateTestResult(TestResult.eLogError);
                                            }
                                            // Received power is reported only when 40 CE packets
                                            // were found; with fewer, only the CE sub-result is
                                            // added.
                                            testobj.AddTest(TestResult_Precevied_40CE);
                                        }
                                        else
                                        {
                                            TestResult_CEvalue.UpdateTestResult(TestResult.eLogError);
                                            TestResult_CEvalue.UpdateTestDesc("40 CE packet was not found, verify setup and rerun");
                                        }
                                        testobj.AddTest(TestResult_CEvalue);

                                        // The final ramp is the first ILIM-regulated assertion
                                        // after the stable XCE packet, at any current value.
                                        AssersionMsg asIrect_after40XCE = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgXCE_stable.iMsgInd && x.eloadMode == EloadMode.eRegulateILIM);
                                        if (asIrect_after40XCE != null)
                                        {
                                            TestResult_FinalLoadramp.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_FinalLoadramp, asIrect_after40XCE, "Final load ramp at " + StaticHelpers.FormatTime(asIrect_after40XCE.dStartTime, Units.eTenthSecond));
                                            testobj.AddTest(TestResult_FinalLoadramp);

                                            double presvalue = 0;

                                            // Keeps RP8 packets that start after the ramp
                                            // assertion and stop within 120 time units of the
                                            // ramp's stop. Example: ramp stop at 50 keeps packets
                                            // stopping at or before 170.
                                            List<QIMsg> rpMessages = NegotiationPhase1.qIMsgs.FindAll(x => x.iMsgInd > asIrect_after40XCE.iMsgInd && x.msgType == MsgType.eReceivedPowerPkt8 && x.dStopTime <= asIrect_after40XCE.dStopTime + 120);
                                            // Adds " 2mins" to the descriptions only when the RP8
                                            // packets span at least 2 between the first start and
                                            // the last stop; otherwise the text is empty.
                                            string strtime = rpMessages.Count > 0 && rpMessages.Last().dStopTime - rpMessages.First().dStartTime >= 2 ? " 2mins" : "";
                                            QIMsg min_qimgs = null;
                                            QIMsg max_qimgs = null;
                                            int counter = 0;
                                            QIMsg lastpacket = null;

                                            // The first packet seeds both min and max, and counter
                                            // only moves from 0 to 1 for that seeding. Ties keep
                                            // the earlier packet. Any value outside 5 to 7.5 sets
                                            // FAIL, and lastpacket holds the latest such packet.
                                            // Example: 6, 4.8, 7.9 gives min 4.8, max 7.9, FAIL,
                                            // and lastpacket is the 7.9 packet.
                                            foreach (QIMsg item in rpMessages)
                                            {
                                                presvalue = item.iMsgElements.GetMsgElement(MsgDecodedEnum.Preceived).DecodedVal;
                                                if (counter == 0)
                                                {
                                                    min_qimgs = item;
                                                    max_qimgs = item;
                                                    counter++;
                                                }
                                                if (presvalue < min_qimgs.iMsgElements.GetMsgElement(MsgDecodedEnum.Preceived).DecodedVal)
                                                    min_qimgs = item;
                                                if (presvalue > max_qimgs.iMsgElements.GetMsgElement(MsgDecodedEnum.Preceived).DecodedVal)
                                                    max_qimgs = item;

                                                if (presvalue < 5 || presvalue > 7.5)
                                                {
                                                    TestResult_PreceivedMinMax.UpdateTestResult(TestResult.FAIL);
                                                    lastpacket = item;
                                                }
                                            }
                                            if (rpMessages.Count > 0)
                                            {
                                                // PASS is set only if no out-of-range packet already
                                                // set FAIL.
                                                if (TestResult_PreceivedMinMax.TestResult != TestResult.FAIL)
                                                    TestResult_PreceivedMinMax.UpdateTestResult(TestResult.PASS);
                                                double RPmax = max_qimgs.iMsgElements.GetMsgElement(MsgDecodedEnum.Preceived).DecodedVal;
                                                double RPmin = min_qimgs.iMsgElements.GetMsgElement(MsgDecodedEnum.Preceived).DecodedVal;

                                                // The mapped span runs from the earlier to the later
                                                // of the min and max packets' start times.
                                                double startmapping = (min_qimgs.dStartTime < max_qimgs.dStartTime) ? min_qimgs.dStartTime : max_qimgs.dStartTime;
                                                double endmapping = (max_qimgs.dStartTime > min_qimgs.dStartTime) ? max_qimgs.dStartTime : min_qimgs.dStartTime;

                                                // The mapped packet is the latest out-of-range one
                                                // when there is one; otherwise it is the minimum.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_PreceivedMinMax, lastpacket != null ? lastpacket.GlobalPktIndex : min_qimgs.GlobalPktIndex, startmapping, endmapping,
                                                    string.Format("Measured Preceived min {0}W, Limit[>= 5W] and Preceived Max power {1}W, Limit[<= 7.5W]", RPmin, RPmax));

                                                // Both measurements record the packet start time as
                                                // text and the power value in milliwatt units.
                                                testCase.m_MeasurementObj.Add(UpdateMeasurementObj_MPP(MeasurmentType.eRPHeaderTMax, min_qimgs.dStartTime.ToString(), RPmin, Measurement_Unit.Watt, Measurement_Unit_Prefix.Mili));
                                                testCase.m_MeasurementObj.Add(UpdateMeasurementObj_MPP(MeasurmentType.eRPHeaderTMin, max_qimgs.dStartTime.ToString(), RPmax, Measurement_Unit.Watt, Measurement_Unit_Prefix.Mili));
                                            }
                                            else if (rpMessages.Count == 0)
                                            {
                                                TestResult_PreceivedMinMax.UpdateTestDesc("Insufficient RP8 packet found, unable to measure power");
                                                TestResult_PreceivedMinMax.UpdateTestResult(TestResult.FAIL);
                                            }
                                            testobj.AddTest(TestResult_PreceivedMinMax);

                                            //Power signal removal.
                                            QIPhaseControl Power_Signals = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.eSpecificPacket, NegotiationPhase1.index, 0, MsgType.eMsgStop);
                                            // The first log-error assertion in the filtered list
                                            // serves as the fallback end point when no stop phase
                                            // exists.
                                            AssersionMsg lastOberservation = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.eLogError);

                                            // Checked in order: no RP8 gives a log error, then a
                                            // stop phase, then a log-error assertion; with
                                            // neither, the result is PASS.
                                            if (rpMessages.Count == 0)
                                            {
                                                TestResult_RemoveSignal.UpdateTestResult(TestResult.eLogError);
                                                TestResult_RemoveSignal.UpdateTestDesc("RP8 packet was not found after the load ramp, verify setup and rerun");
                                            }
                                            else if (Power_Signals != null)
                                            {
                                                QIMsg reping = Power_Signals.qIMsgs.Find(x => x.msgType == MsgType.eMsgStop);
                                                // Example: first RP8 at 100 and stop at 210 gives
                                                // 110, which is within 120 and so FAIL; a stop at
                                                // 230 gives PASS.
                                                if (reping.dStartTime - rpMessages.First().dStartTime <= 120)
                                                {
                                                    TestResult_RemoveSignal.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_RemoveSignal, reping, "Power signal was removed within 2mins after the load ramp.");
                                                }
                                                else
                                                {
                                                    TestResult_RemoveSignal.UpdateTestResult(TestResult.PASS);
                                                    TestResult_RemoveSignal.UpdateTestDesc(string.Format("Power signal was not removed for {0} after the load ramp.", strtime));
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_RemoveSignal, rpMessages.First().GlobalPktIndex, rpMessages.First().dStartTime, rpMessages.First().dStartTime + 120);
                                                }
                                            }
                                            else if (lastOberservation != null)
                                            {
                                                // Same 120 bound as the stop case, measured from the
                                                // first RP8 to the log-error assertion.
                                                if (lastOberservation.dStartTime - rpMessages.First().dStartTime <= 120)
                                                {
                                                    TestResult_RemoveSignal.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_RemoveSignal, rpMessages.Last(), "Power level was exceeded.");
                                                }
                                                else
                                                {
                                                    TestResult_RemoveSignal.UpdateTestResult(TestResult.PASS);
                                                    TestResult_RemoveSignal.UpdateTestDesc(string.Format("Power signal was not removed for {0} after the load ramp.", strtime));
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_RemoveSignal, rpMessages.First().GlobalPktIndex, rpMessages.First().dStartTime, rpMessages.First().dStartTime + 120);
                                                }
                                            }
                                            else
                                            {
                                                // With neither a stop phase nor a log-error
                                                // assertion, the power signal is taken as kept, and
                                                // the full 120 window is mapped.
                                                TestResult_RemoveSignal.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_RemoveSignal, rpMessages.First().GlobalPktIndex, rpMessages.First().dStartTime, rpMessages.First().dStartTime + 120,
                                                    string.Format("Power signal was not removed for {0} after the load ramp.", strtime));
                                            }

                                            testobj.AddTest(TestResult_RemoveSignal);
                                        }
                                        else
                                        {
                                            // Without a final ramp, the min/max and removal
                                            // sub-results are not added.
                                            TestResult_FinalLoadramp.UpdateTestResult(TestResult.eLogError);
                                            TestResult_FinalLoadramp.UpdateTestDesc("Final load was not configured, Verify setup and rerun.");
                                            testobj.AddTest(TestResult_FinalLoadramp);
                                        }
                                    }
                                    else
                                    {
                                        // No XCE packet comes before the ideal-voltage assertion,
                                        // so the TargetV, CE and later sub-results are not added.
                                        TestResult_Stable.UpdateTestResult(TestResult.eLogError);
                                        TestResult_Stable.UpdateTestDesc("Final Load configuration failed, Verify setup and rerun.");
                                        testobj.AddTest(TestResult_Stable);
                                    }

                                }
                                else
                                {
                                    // Without an ideal-voltage assertion after the current setup,
                                    // no stable point can be found.
                                    TestResult_Stable.UpdateTestResult(TestResult.eLogError);
                                    TestResult_Stable.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun.");
                                    testobj.AddTest(TestResult_Stable);
                                }
                            }
                            else
                            {
                                // No current-block assertion came after power transfer started, so
                                // the initial setup never completed.
                                TestResult_TargetV.UpdateTestResult(TestResult.eLogError);
                                TestResult_TargetV.UpdateTestDesc("Load ramp was not complete for initial configuration, Verify setup and rerun");
                                testobj.AddTest(TestResult_TargetV);
                            }
                        }
                        else
                        {
                            // Without the 400mA ILIM assertion, the TargetV sub-result carries the
                            // failure.
                            TestResult_TargetV.UpdateTestResult(TestResult.eLogError);
                            TestResult_TargetV.UpdateTestDesc("Load was not configured to 400mA");
                            testobj.AddTest(TestResult_TargetV);
                        }
                    }
                    else
                    {
                        // No phase comes before the power-transfer phase, so the assertion filter
                        // has no anchor.
                        TestResult_TargetV.UpdateTestResult(TestResult.eLogError);
                        TestResult_TargetV.UpdateTestDesc("Expected negotiation phase was not found, verify setup and rerun");
                        testobj.AddTest(TestResult_TargetV);
                    }
                }
                else
                {
                    // No power-transfer phase with an XCE packet exists, so only TargetV is
                    // reported for this step.
                    TestResult_TargetV.UpdateTestResult(TestResult.eLogError);
                    TestResult_TargetV.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                    testobj.AddTest(TestResult_TargetV);
                }
            }
            catch (Exception e)
            {
                // Logs the exception with the test id. Sub-results not yet added are lost, and the
                // method returns its default value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eTestProgress, testCase.TestId + " --> ValidateTest()" + e);
            }
            return result;
        }
        #endregion

    }
}
