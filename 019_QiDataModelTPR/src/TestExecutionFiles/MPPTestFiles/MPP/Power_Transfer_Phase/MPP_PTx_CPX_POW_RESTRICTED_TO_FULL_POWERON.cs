/*
 * Runs one MPP power-transfer test and scores it. ExecuteTestcase starts the capture service and
 * starts the test case on the TX_I coil. It then drives a calibration step and a QPP user
 * interaction, waits for messages, and stores the captured set as a validation helper.
 * ValidateTest passes the first stored helper to ValidateSubTest. That method walks the captured
 * phases in protocol order (identification sequences, power transfer, renegotiation, negotiation)
 * and records up to ten subtests on the test's result object. The qIvalidationhelpers list is the
 * only state linking the two calls, so ExecuteTestcase must run first; later subtests are nested
 * under earlier findings, so a missing phase or packet stops every check below it.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    /// <summary>
    /// Only the test-specific execution and scoring are defined here; ObjComm, testCase,
    /// qIvalidationhelpers and FWAppObj are not declared in this class and are reached through
    /// TCExecutionAbstract.
    /// </summary>
    public class MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWERON : TCExecutionAbstract
    {
        /// <summary>
        /// Does nothing, so no preparation runs before ExecuteTestcase for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Reports the test as ready to validate unconditionally; no condition is checked.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        // Executetest case
        public override bool ExecuteTestcase()
        {
            // Nothing in this method changes the flag, so the return value is false whether or not
            // capture succeeds; results travel through qIvalidationhelpers instead.
            bool functionReturnValue = false;

            // The service is started on every call, even for a deselected test, and the matching
            // Stop_Service below runs on both paths.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // For a deselected test nothing is captured and no helper is added, so a later
            // ValidateTest call takes its empty-list FAIL branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The transmitter coil is chosen once and reused for the test-case start, the QPP
                // interaction and the helper, so all three refer to the same coil.
                var pTx = CoilType.TX_I;

                // Passes the same enum name for the test number and the phase, with no payload
                // data, the remove-power-signal flag off and test phase switching on.
                ObjComm.startTestCase_MPP(MPP_TestCaseNumber.QPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWERON, pTx, MPP_TestCase_Phase.QPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWERON,
                    true, true, Data: null, 0, 0, RemPwrSign: false, enbTstPhaseSwitching: true, phaseId: -1);
                // The calibration step targets the RX_I coil, unlike the other calls in this
                // method, and runs before the QPP interaction.
                ObjComm.Pol_UserInteractions(TestAction.Calibration_InductiveCoilId, CoilType.RX_I, true, true);

                ObjComm.Pol_UserInteractions(TestAction.QPP, pTx, true, true);
                // The helper on the next line reads messages right after this wait returns, so the
                // wait has to come first. The current value of ObjComm.iFWmsupdateCount is passed
                // in with the two numeric arguments.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount);
                // Snapshots the captured messages into a helper tagged with
                // ComplianceSubtestEnum.Ignore and the TX coil; ValidateTest only ever reads index
                // 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Ignore, pTx));
            }

            // Runs on both the selected and the deselected path, pairing with the unconditional
            // Start_Service above.
            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }

        // Validate test case
        public override bool ValidateTest()
        {
            // Not changed below; the verdict is written to testCase.TestResultObject rather than
            // returned.
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is scored; ValidateSubTest adds each subtest it
                // reaches to the result object.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current result, so the overall verdict is
                // whatever state subtest scoring left on it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list, for example after a deselected run, is reported as FAIL
                // rather than skipped.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc(string.Format("Could not capture complete message, verify setup and rerun."));
            }
            return functionReturnValue;
        }

        #region Validate_SubTests

        /// <summary>
        /// Scores one capture against ten subtests by finding phases in order. Each later phase
        /// search is handed the index of the phase found before it, so the search order follows the
        /// expected sequence. The first step is identification at two frequencies, then removal and
        /// reping, then power transfer, renegotiation and negotiation. Subtests are built up front
        /// but are added to testobj only when their branch is reached, so a subtest whose
        /// precondition is missing never appears in the report.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool functionReturnValue = false;

            //Subtest
            QITestResult subTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            // Each subtest name is prefixed with the spec test ID; the second constructor argument
            // is passed as written, and several pairs share a value (two and three, four and five,
            // nine and ten).
            QITestResult subTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult subTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 2);
            QITestResult subTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 3);
            QITestResult subTest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tresponse", 3);
            QITestResult subTest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 7);
            QITestResult subTest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FSK pattern and renego packet", 4);
            QITestResult subTest8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR packet and it's response", 5);
            QITestResult subTest9 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power signal removal", 6);
            QITestResult subTest10 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Uro expected to remain above 7V (pk-pk)", 6);
            // Locals are declared without values and set only on the branches that use them.
            // firstIdentificationPacket, identificationPacket and XIDPacket are later reused for
            // packets of other types during the negotiation checks.
            QIPhaseControl qIPhase_ID_360;
            QIPhaseControl qIPhase_ID_128;
            QIMsg firstIdentification;
            QIMsg firstXID;
            int qIPhase_ID_360_Index;
            QIPhaseControl opState3_1;
            QIPhaseControl powerRemovedPhase;
            QIPhaseControl repingPhase;
            QIMsg firstIdentificationPacket;
            QIMsg firstXIDPacket;
            QIMsg pchPacket;
            QIMsgElement powerControlholdOff;
            QIMsg identificationPacket;
            QIMsg XIDPacket;
            double minVoltage, maxVoltage, energy, timestamp;
            double minLimit, maxLimit;
            bool isFailed;
            List<double> tResVal;
            QIPhaseControl renegoPhase;
            QIPhaseControl PT_Phase_1;
            int ptPhase_index;
            AssersionMsg loadRampEnd, xceIdeal;
            // Any exception below is caught and only logged, so subtests already added remain in
            // testobj and the rest are never recorded.
            try
            {
                // When the capture holds no phases at all, only subTest1 is recorded, as FAIL.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    // Finds the power-transfer phase that contains a Control_Error message. This
                    // phase bounds the identification searches and gates subtests four to ten.
                    PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error);
                    // Without a power-transfer phase, the last captured phase index is used
                    // instead, so the identification search spans the whole capture.
                    ptPhase_index = PT_Phase_1?.index ?? QiPktData.QIPhaseControl.Last().index;
                    // The 360 kHz sequence is the last OP_STATE_3 phase at or before the
                    // power-transfer index that holds a QPP_CTRL_XID message. Example: XID phases
                    // at indices 2 and 6 with power transfer at 8 select index 6.
                    qIPhase_ID_360 = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.OP_STATE_3 && x.qIMsgs.Find(
                        y => y.msgType == MsgType.QPP_CTRL_XID) != null);

                    // If nothing matched, the last phase index becomes the bound for the next
                    // search. That widens it to nearly the whole capture, including phases after
                    // the power-transfer phase.
                    qIPhase_ID_360_Index = qIPhase_ID_360?.index ?? QiPktData.QIPhaseControl.Last().index;
                    // The 128 kHz sequence is the last matching OP_STATE_3 phase strictly before
                    // the 360 kHz one; in the example above that is index 2.
                    qIPhase_ID_128 = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360_Index && x.PhaseType == Phase_Type.OP_STATE_3 && x.qIMsgs.Find(
                        y => y.msgType == MsgType.QPP_CTRL_XID) != null);
                    // With a single matching phase, that phase is treated as the 128 kHz sequence
                    // and the 360 kHz one is reported missing. Example: XID only at index 2 first
                    // gives 360 = 2; no earlier match exists, so 128 becomes 2 and 360 becomes
                    // null.
                    if (qIPhase_ID_128 == null)
                    {
                        qIPhase_ID_128 = qIPhase_ID_360;
                        qIPhase_ID_360 = null;
                    }
                    // Null only when no OP_STATE_3 phase with an XID was found; then subTest1
                    // fails with the identification-phase description and subTest3 is never added.
                    if (qIPhase_ID_128 != null)
                    {
                        // Identification is checked first and the XID with selector 1 second; a
                        // missing identification packet skips the XID check entirely.
                        firstIdentificationPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_128.qIMsgs, MsgType.Identification);
                        if (firstIdentificationPacket != null)
                        {
                            // No explicit PASS is written for subTest1 on this path, so its result
                            // is left to the two verify helpers it is handed, with the numeric
                            // arguments forwarded as is.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subTest1, firstIdentificationPacket, 2, 0, -1, 1);
                            firstXIDPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_128.qIMsgs, MsgType.QPP_CTRL_XID, MsgDecodedEnum.D_QPP_XID_Selector, 1);
                            if (firstXIDPacket != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subTest1, firstXIDPacket, 254, 1);
                            else
                            {
                                subTest1.UpdateTestResult(TestResult.FAIL);
                                subTest1.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            subTest1.UpdateTestResult(TestResult.FAIL);
                            subTest1.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }

                        // Maps subTest1 to the whole 128 kHz phase, from its first message's start
                        // to its last message's stop. An empty message list makes First() throw
                        // here, which ends scoring through the catch.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest1, qIPhase_ID_128.qIMsgs.First().GlobalPktIndex, qIPhase_ID_128.qIMsgs.First().dStartTime, qIPhase_ID_128.qIMsgs.Last().dStopTime, "");
                        testobj.AddTest(subTest1);

                        // The removal search is given the 128 kHz phase index and the reping
                        // search the removal phase index, so removal and reping must appear in
                        // that order after the first identification.
                        powerRemovedPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.OP_STATE_2, qIPhase_ID_128.index, 0, MsgType.AST_PTX_PS_REMOVED);
                        if (powerRemovedPhase != null)
                        {
                            repingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, powerRemovedPhase.index, 0, MsgType.AST_PTX_PING_START);
                            if (repingPhase != null)
                            {
                                // subTest3 passes only when both the power removal and the
                                // following ping were found.
                                subTest3.UpdateTestResult(TestResult.PASS);
                                subTest3.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                // The mapped span runs from the removal phase's first message
                                // start to the ping phase's first message stop.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest3, powerRemovedPhase.qIMsgs.First().GlobalPktIndex, powerRemovedPhase.qIMsgs.First().dStartTime, repingPhase.qIMsgs.First().dStopTime, "");
                            }
                            else
                            {
                                subTest3.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                subTest3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            subTest3.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            subTest3.UpdateTestResult(TestResult.FAIL);
                        }
                        testobj.AddTest(subTest3);
                    }
                    else
                    {
                        subTest1.UpdateTestResult(TestResult.FAIL);
                        subTest1.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(subTest1);
                    }

                    // Scored independently of the 128 kHz result. This is null either when nothing
                    // matched or when its only match was moved to the 128 kHz slot above.
                    if (qIPhase_ID_360 != null)
                    {
                        firstIdentification = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_360.qIMsgs, MsgType.Identification);
                        if (firstIdentification != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subTest2, firstIdentification, 2, 0, -1, 1);
                            firstXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_360.qIMsgs, MsgType.QPP_CTRL_XID, MsgDecodedEnum.D_QPP_XID_Selector, 1);
                            if (firstXID != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subTest2, firstXID, 254, 1);
                                // Once the identification and XID checks have run, the PCH packet
                                // from the same phase decides the subtest.
                                pchPacket = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhase_ID_360, MsgType.RPP_PWR_CTRL_PCH);
                                if (pchPacket != null)
                                {
                                    powerControlholdOff = pchPacket.iMsgElements.GetMsgElement(MsgDecodedEnum.D_RPP_PCH_Pch);
                                    // If the packet exists but has no PCH element, nothing is
                                    // written here and subTest2 keeps whatever the verify helpers
                                    // left on it.
                                    if (powerControlholdOff != null)
                                    {
                                        // Exact equality with 20 is required. A decoded 20 passes,
                                        // while 25 fails with the description " PRX PCH off value
                                        // 25ms.".
                                        if (powerControlholdOff.DecodedVal == 20)
                                            subTest2.UpdateTestResult(TestResult.PASS);
                                        else subTest2.UpdateTestResult(TestResult.FAIL);
                                        subTest2.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", powerControlholdOff.DecodedVal));
                                    }
                                }
                                else
                                {
                                    subTest2.UpdateTestResult(TestResult.FAIL);
                                    subTest2.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                subTest2.UpdateTestResult(TestResult.FAIL);
                                subTest2.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            subTest2.UpdateTestResult(TestResult.FAIL);
                            subTest2.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                        // The mapping covers the whole 360 kHz phase regardless of which check
                        // above failed.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest2, qIPhase_ID_360.qIMsgs.First().GlobalPktIndex, qIPhase_ID_360.qIMsgs.First().dStartTime, qIPhase_ID_360.qIMsgs.Last().dStopTime, "");
                        testobj.AddTest(subTest2);
                    }
                    else
                    {
                        subTest2.UpdateTestResult(TestResult.FAIL);
                        subTest2.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(subTest2);
                    }


                    // Subtests four to ten all depend on the power-transfer phase; without it only
                    // subTest4 is recorded, as FAIL.
                    if (PT_Phase_1 != null)
                    {

                        // Takes the last load-ramp-start assertion whose index lies strictly
                        // between the first and last message indices of the power-transfer phase,
                        // so assertions at the boundary messages are excluded.
                        loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd &&
                        x.msgType == MsgType.AST_PTX_LOAD_RAMP_START && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);
                        if (loadRampEnd != null)
                        {
                            // Takes the first stable-power assertion after the load-ramp start.
                            // This search has no upper bound, so the assertion may lie past the
                            // end of the power-transfer phase.
                            xceIdeal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd &&
                            x.msgType == MsgType.AST_PTX_POW_STABLE_DET);
                            if (xceIdeal != null)
                            {
                                // subTest4 passes as soon as stable power is found; the
                                // description gives the assertion time in milliseconds.
                                subTest4.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest4, xceIdeal,
                                    $"Power transfer stabilized at {StaticHelpers.FormatTime(xceIdeal.dStartTime, Units.Milli_sec)}.");
                                testobj.AddTest(subTest4);

                                // The control-error packet is located against the stable-power
                                // assertion, and the target-load measurement starts from that
                                // packet's start time.
                                QIMsg CE = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, xceIdeal);
                                if (CE != null)
                                {
                                    energy = 0;
                                    timestamp = 0;
                                    // Only energy and timestamp are set beforehand; every value
                                    // used by the target-load check comes back through the out
                                    // parameters.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(CE.dStartTime, out minVoltage, out maxVoltage, out energy, out timestamp, out double duration);

                                    // The limits come from the helper given two arguments of 5;
                                    // the check below compares energy against minLimit.
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out minLimit, out maxLimit);

                                    // Strictly greater is required, so an energy exactly equal to
                                    // minLimit fails.
                                    subTest6.UpdateTestResult(energy > minLimit ? TestResult.PASS : TestResult.FAIL);
                                    // The mapped span runs from timestamp to timestamp + duration,
                                    // both as returned by the measurement helper.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest6, CE.GlobalPktIndex, timestamp, timestamp + duration, (subTest6.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") +
                                        $" at {StaticHelpers.FormatTime(timestamp, Units.Milli_sec)}");
                                }
                                else
                                {
                                    subTest6.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    subTest6.UpdateTestResult(TestResult.FAIL);
                                }
                                testobj.AddTest(subTest6);

                                // Only control errors in the power-transfer phase whose message
                                // index precedes the stable-power assertion are timed.
                                List<QIMsg> controlError = PT_Phase_1.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.iMsgInd < xceIdeal.iMsgInd);
                                // When none precede it, subtests five to ten are not evaluated,
                                // and the else branch below sets subTest4 to FAIL with a
                                // control-error description.
                                if (controlError.Count > 0)
                                {
                                    isFailed = false;
                                    List<double> responseCEStopValues = new List<double>();
                                    // Stops at the first control error whose response is missing
                                    // or out of limits, so later ones are not checked and only
                                    // that one is mapped.
                                    foreach (QIMsg item in controlError)
                                    {
                                        // The returned list is read by position. [0] == -1 means
                                        // no response was found; [1] == -1 is treated as a failed
                                        // response; [2] holds the measured response time.
                                        tResVal = ObjComm.obj_MPPhelper.Verify_tResponse_XCE_HANDLING(PT_Phase_1.qIMsgs, item, false);
                                        if (tResVal[0] == -1)
                                        {
                                            subTest5.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest5, item, "Expected response for control error was not found");
                                            isFailed = true;
                                            break;
                                        }
                                        else if (tResVal[1] == -1)
                                        {
                                            subTest5.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest5, item, $"Measured T_response is {StaticHelpers.FormatTime(tResVal[2], Units.Milli_sec)}");
                                            isFailed = true;
                                            break;
                                        }
                                        else
                                        {
                                            // Example: three passing control errors measured at 4,
                                            // 6 and 5 give min 4 and max 6 in the description
                                            // below.
                                            responseCEStopValues.Add(tResVal[2]);
                                        }
                                    }
                                    // The collected list is non-empty whenever the loop finishes
                                    // without failing, because controlError has at least one entry
                                    // on this branch.
                                    if (!isFailed && responseCEStopValues.Count > 0)
                                    {
                                        subTest5.UpdateTestResult(TestResult.PASS);
                                        // The 3 ms to 10 ms limit appears only in the description
                                        // text; the pass or fail decision comes from the helper's
                                        // [1] value.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest5, controlError.First().GlobalPktIndex, controlError.First().dStartTime, controlError.Last().dStartTime,
                                            $"Measured min Tresponse is {StaticHelpers.FormatTime(responseCEStopValues.Min(), Units.Milli_sec)}, max Tresponse is {StaticHelpers.FormatTime(responseCEStopValues.Max(), Units.Milli_sec)}, limit [3ms ~ 10ms].");
                                    }
                                    testobj.AddTest(subTest5);

                                    // Renegotiation is an OP_STATE_0 phase with an RPP_CRTL_PNEG
                                    // message, searched from the power-transfer phase index.
                                    renegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.OP_STATE_0, PT_Phase_1.index, 0, MsgType.RPP_CRTL_PNEG);
                                    if (renegoPhase != null)
                                    {
                                        firstIdentificationPacket = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(renegoPhase, MsgType.RPP_CRTL_PNEG);
                                        // The response is looked up in the full capture's message
                                        // list, not just the renegotiation phase, and must be an
                                        // ACK for subTest7 to pass.
                                        identificationPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, firstIdentificationPacket, MsgDecodedEnum.D_DATA_RATE);
                                        if (identificationPacket != null && identificationPacket.msgType == MsgType.ACK)
                                        {
                                            subTest7.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest7, identificationPacket, "");
                                            testobj.AddTest(subTest7);

                                            // The negotiation phase is searched from the
                                            // renegotiation phase index, with no message type
                                            // filter.
                                            opState3_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, renegoPhase.index, 0);
                                            if (opState3_1 != null)
                                            {
                                                // subTest8 is a chain of request and response checks
                                                // in this phase. ECAP must get an ACK; the last GET
                                                // with identifier 4 an Extended_Identification; the
                                                // last GET with identifier 3 a PLAP; the last PLAP
                                                // with level 0 an ACK; the last Specific_Request
                                                // with submessage 0 an ACK. The first broken link
                                                // fails subTest8 with its own description and skips
                                                // subtests nine and ten.
                                                firstIdentificationPacket = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(opState3_1, MsgType.QPP_CTRL_ECAP);
                                                if (firstIdentificationPacket != null)
                                                {
                                                    identificationPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(opState3_1.qIMsgs, firstIdentificationPacket, MsgDecodedEnum.D_DATA_RATE);
                                                    if (identificationPacket != null && identificationPacket.msgType == MsgType.ACK)
                                                    {
                                                        // Takes the last GET with identifier 4 in the phase,
                                                        // so earlier repeats of the same request are
                                                        // ignored.
                                                        identificationPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(opState3_1.qIMsgs, MsgType.RPP_PWR_CTRL_GET, MsgDecodedEnum.D_RPP_GET_Identifier, 4);
                                                        if (identificationPacket != null)
                                                        {
                                                            XIDPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(opState3_1.qIMsgs, identificationPacket, MsgDecodedEnum.D_DATA_RATE);
                                                            if (XIDPacket != null && XIDPacket.msgType == MsgType.Extended_Identification)
                                                            {
                                                                identificationPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(opState3_1.qIMsgs, MsgType.RPP_PWR_CTRL_GET, MsgDecodedEnum.D_RPP_GET_Identifier, 3);
                                                                if (identificationPacket != null)
                                                                {
                                                                    XIDPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(opState3_1.qIMsgs, identificationPacket, MsgDecodedEnum.D_DATA_RATE);
                                                                    if (XIDPacket != null && XIDPacket.msgType == MsgType.QPP_CTRL_PLAP)
                                                                    {
                                                                        // The PLAP search is given the message index of the
                                                                        // PLAP response found just above as an extra
                                                                        // argument.
                                                                        firstIdentificationPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(opState3_1.qIMsgs, MsgType.QPP_CTRL_PLAP, MsgDecodedEnum.D_QPP_PLAP_Level, 0, XIDPacket.iMsgInd);
                                                                        if (firstIdentificationPacket != null)
                                                                        {
                                                                            identificationPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(opState3_1.qIMsgs, firstIdentificationPacket, MsgDecodedEnum.D_DATA_RATE);
                                                                            if (identificationPacket != null && identificationPacket.msgType == MsgType.ACK)
                                                                            {
                                                                                // Called SRQ/en in the descriptions; its message
                                                                                // index is also the lower bound for the Uro
                                                                                // assertions below.
                                                                                QIMsg SRQ_en = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(opState3_1.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.D_RPP_SRQ_SubMessage, 0);
                                                                                if (SRQ_en != null)
                                                                                {
                                                                                    identificationPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(opState3_1.qIMsgs, SRQ_en, MsgDecodedEnum.D_DATA_RATE);
                                                                                    // The null-conditional check fails both a missing
                                                                                    // response and a non-ACK one, with a separate
                                                                                    // description for each.
                                                                                    if (identificationPacket?.msgType == MsgType.ACK)
                                                                                    {
                                                                                        subTest8.UpdateTestResult(TestResult.PASS);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        subTest8.UpdateTestResult(TestResult.FAIL);
                                                                                        subTest8.UpdateTestDesc(identificationPacket == null ? "SRQ/en packet response was not found" : "Expected Ack response for SRQ/en packet was not found verify setup and rerun");
                                                                                    }
                                                                                    // On both outcomes, subTest8 is mapped to the
                                                                                    // request packet and added once here.
                                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest8, SRQ_en, "");
                                                                                    testobj.AddTest(subTest8);

                                                                                    // Looks for a power removal after the negotiation
                                                                                    // phase; finding one marks subTest9 NOT_EXECUTED
                                                                                    // rather than FAIL.
                                                                                    QIPhaseControl noLongerRegulatesPowerPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.OP_STATE_2, opState3_1.index, 0, MsgType.AST_PTX_PS_REMOVED);
                                                                                    if (noLongerRegulatesPowerPhase == null)
                                                                                    {
                                                                                        // With no removal, the restricted power transfer
                                                                                        // phase after negotiation decides subTest9. If it is
                                                                                        // found, subTest9 passes; if it is missing, subTest9
                                                                                        // is NOT_EXECUTED and mapped to the last negotiation
                                                                                        // message.
                                                                                        QIPhaseControl restrictedPwrTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.RESTRICTED_POWER_TRANSFER, opState3_1.index, 0, MsgType.MPP_RESTRICTED_PT);
                                                                                        if (restrictedPwrTransferPhase != null)
                                                                                        {
                                                                                            subTest9.UpdateTestResult(TestResult.PASS);
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest9, restrictedPwrTransferPhase.qIMsgs.First());
                                                                                            subTest9.UpdateTestDesc($"Restricted to Full MPP mode without removing Power signal");
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            subTest9.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest9, opState3_1.qIMsgs.Last());
                                                                                            subTest9.UpdateTestDesc($"MPP Power Transfer phase was not found ");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        subTest9.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                                        subTest9.UpdateTestDesc($"Power signal removed");
                                                                                    }
                                                                                    testobj.AddTest(subTest9);

                                                                                    // Collects every Uro assertion after the SRQ/en
                                                                                    // request, through the rest of the capture.
                                                                                    List<AssersionMsg> uroOn = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > SRQ_en.iMsgInd &&
                                                                                        x.msgType == MsgType.AST_ON_URO_10mV);
                                                                                    if (uroOn.Count > 0)
                                                                                    {
                                                                                        double tempVolt = 0;
                                                                                        foreach (var l in uroOn)
                                                                                        {
                                                                                            // rmsVoltage is divided by 1000 before the 7 V
                                                                                            // comparison. For example, 7500 gives 7.5 and the
                                                                                            // loop continues, while 6800 gives 6.8 and ends the
                                                                                            // loop.
                                                                                            tempVolt = l.rmsVoltage / 1000.0;
                                                                                            //Assert for Uro Value
                                                                                            if (tempVolt < 7.0)
                                                                                            {
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest10, l, $"Observed Uro is {tempVolt}V lessthan 7V(PK-PK)");
                                                                                                // A low reading sets NOT_EXECUTED rather than FAIL.
                                                                                                // This is the loop's only result change, and the
                                                                                                // check below reads it as the low-reading flag.
                                                                                                subTest10.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                                                                break;
                                                                                            }
                                                                                        }
                                                                                        if (subTest10.TestResult != TestResult.NOT_EXECUTED)
                                                                                        {
                                                                                            subTest10.UpdateTestResult(TestResult.PASS);
                                                                                            // The PASS description quotes the first assertion's
                                                                                            // value, not the lowest reading seen.
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest10, uroOn[0], $"Observed Uro is {uroOn.FirstOrDefault().rmsVoltage / 1000.0}V above 7V(Pk-Pk)");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // Having no Uro assertion after the request is a
                                                                                        // FAIL, unlike a low reading, which gives
                                                                                        // NOT_EXECUTED.
                                                                                        subTest10.UpdateTestDesc("Could not able to measure Uro");
                                                                                        subTest10.UpdateTestResult(TestResult.FAIL);
                                                                                    }

                                                                                    testobj.AddTest(subTest10);
                                                                                }
                                                                                else
                                                                                {
                                                                                    subTest8.UpdateTestResult(TestResult.FAIL);
                                                                                    subTest8.UpdateTestDesc("SRQ/en packet was not found, verify setup and rerun");
                                                                                    testobj.AddTest(subTest8);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                subTest8.UpdateTestResult(TestResult.FAIL);
                                                                                subTest8.UpdateTestDesc("PLAP packet response was not found, verify setup and rerun");
                                                                                testobj.AddTest(subTest8);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            subTest8.UpdateTestResult(TestResult.FAIL);
                                                                            subTest8.UpdateTestDesc("PLAP packet was not found, verify setup and rerun");
                                                                            testobj.AddTest(subTest8);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        subTest8.UpdateTestResult(TestResult.FAIL);
                                                                        subTest8.UpdateTestDesc("GET[PLAP] packet response was not found, verify setup and rerun.");
                                                                        testobj.AddTest(subTest8);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    subTest8.UpdateTestResult(TestResult.FAIL);
                                                                    subTest8.UpdateTestDesc("GET[PLAP] packet was not found, verify setup and rerun.");
                                                                    testobj.AddTest(subTest8);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                subTest8.UpdateTestResult(TestResult.FAIL);
                                                                subTest8.UpdateTestDesc("GET[ECAP] packet response was not found, verify setup and rerun.");
                                                                testobj.AddTest(subTest8);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            subTest8.UpdateTestResult(TestResult.FAIL);
                                                            subTest8.UpdateTestDesc("GET[ECAP] packet was not found, verify setup and rerun.");
                                                            testobj.AddTest(subTest8);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        subTest8.UpdateTestResult(TestResult.FAIL);
                                                        subTest8.UpdateTestDesc("ACK response was not found for TPR ECAP packet, verify setup and rerun.");
                                                        testobj.AddTest(subTest8);
                                                    }
                                                }
                                                else
                                                {
                                                    subTest8.UpdateTestResult(TestResult.FAIL);
                                                    subTest8.UpdateTestDesc("ECAP packet was not found, verify setup and rerun.");
                                                    testobj.AddTest(subTest8);
                                                }
                                            }
                                            else
                                            {
                                                subTest8.UpdateTestResult(TestResult.FAIL);
                                                subTest8.UpdateTestDesc("Negotiation phase was not found, verify setup and rerun.");
                                                testobj.AddTest(subTest8);
                                            }
                                        }
                                        else
                                        {
                                            subTest7.UpdateTestResult(TestResult.FAIL);
                                            subTest7.UpdateTestDesc("Renego response packet was not found, verify setup and rerun.");
                                            testobj.AddTest(subTest7);
                                        }
                                    }
                                    else
                                    {
                                        subTest7.UpdateTestResult(TestResult.FAIL);
                                        subTest7.UpdateTestDesc("Renegotiation phase was not found, verify setup and rerun.");
                                        testobj.AddTest(subTest7);
                                    }
                                }
                                else
                                {
                                    subTest4.UpdateTestResult(TestResult.FAIL);
                                    subTest4.UpdateTestDesc("Control error packet not found in 360kHz Sequence");
                                    testobj.AddTest(subTest4);
                                }
                            }
                            else
                            {
                                subTest4.UpdateTestResult(TestResult.FAIL);
                                subTest4.UpdateTestDesc("Power transfer was not stabilized, Verify setup and rerun");
                                testobj.AddTest(subTest4);
                            }
                        }
                        else
                        {
                            subTest4.UpdateTestResult(TestResult.FAIL);
                            subTest4.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(subTest4);
                        }
                    }
                    else
                    {
                        subTest4.UpdateTestResult(TestResult.FAIL);
                        subTest4.UpdateTestDesc("Tester did not enter power transfer phase, verify setup and rerun.");
                        testobj.AddTest(subTest4);
                    }
                }
                else
                {
                    // Reached only when the capture holds no phases at all.
                    subTest1.UpdateTestResult(TestResult.FAIL);
                    subTest1.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(subTest1);
                }
            }
            catch (Exception ex)
            {
                // The exception text is logged with the test ID and nothing is set on testobj, so
                // the overall result reflects only subtests added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
            return functionReturnValue;
        }
        #endregion
    }
}
