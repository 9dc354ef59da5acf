/*
 * Runs one MPP power-transmitter test that measures how long the transmitter takes to shut down
 * after a renegotiation, and judges the captured Qi traffic. ExecuteTestcase power-cycles the
 * tester on a 128 coil and stores one snapshot of decoded messages in qIvalidationhelpers.
 * ValidateTest passes the first snapshot to ValidateSubTest. ValidateSubTest walks the phase list
 * in order: the 128kHz and 360kHz identification sequences, power transfer and target load,
 * renegotiation, the capability exchange, and finally the time from the last renegotiate packet to
 * the shutdown message. Each step adds its own sub-result to the test result object, and most
 * later steps are only evaluated when the earlier anchors were found.
 */
using System;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Transfer_Phase
{
    /// <summary>
    /// Test case driven by the framework through TCExecutionAbstract: execution first fills
    /// qIvalidationhelpers, then validation reads them back, so ValidateTest must run after
    /// ExecuteTestcase on the same instance.
    /// </summary>
    public class MPP_PTX_CPX_POW_TNEGTRANSITION_TIMEOUT : TCExecutionAbstract
    {
        #region Public Functions

        /// <summary>
        /// Needs no preparation before execution, so the override does nothing.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            // Validation is never blocked by a precondition here.
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is started for this test id whether or not the case is selected, and is
            // stopped at the end of the method on both paths.
            ObjComm.Start_Service(testCase.TestId);

            // This function checks the capability of the PTx. if it is selected
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilSelected = CoilType.Coil_128_MPP_Tx_WPT1;

                // Configures the tester for an MPP run on the chosen coil in the PTA test phase
                // before any power cycling happens.
                ObjComm.startTestCase_MPP(10, coilSelected, MPP_TestCase_Phase.PTATestPhase, true, true);
                // Powering off with no coil and then back on with the selected coil makes the
                // capture begin from a fresh ping, so the identification phases appear in the
                // snapshot.
                ObjComm.Pol_UserInteractions(TestAction.UserAction_WPCQiPowerOff, CoilType.Coil_NULL, true);
                ObjComm.Pol_UserInteractions(TestAction.UserAction_WPCQiPowerOn, coilSelected, true);
                ObjComm.waitforvalidMsgs(10); // Wait for 10 QI negotations
                // Takes a snapshot of the messages decoded so far, with no compliance subtest
                // assigned; only this one helper is added, and ValidateTest reads only index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoneAssigned, coilSelected));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // The outcome is carried by the captured helper, not by this flag, which is returned
            // as initialised.
            return retVal;
        }

        /// <summary>
        /// Turns the captured snapshot into the final verdict, or marks the test inconclusive when
        /// nothing was captured.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            // The list is empty when the case was not selected during execution, so that case ends
            // up inconclusive here.
            if (this.qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // ValidateSubTest has already written its sub-results into the same object; its
                // resulting TestResult is passed back through UpdateTestResult to finalise it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }

            // The verdict is stored on the test result object; the returned flag keeps its initial
            // value.
            return retVal;
        }


        /// <summary>
        /// Validates one captured snapshot and adds a sub-result to testobj for each check reached.
        /// Searches rely on phase index order: the PTA phase bounds the identification search, the
        /// detach phase bounds the renegotiation search, and the renegotiation phase starts the
        /// negotiation search.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                // All eight sub-results are built up front, but a sub-result appears in the report
                // only when its branch calls testobj.AddTest, so unreached checks are simply
                // absent.
                QITestResult test_ID_128kHz = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
               
                QITestResult test_ID_360kHz = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);

                QITestResult test_PTx_Rem_Power_52h = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 2);

                QITestResult test_Pwr_Trnsfr_Phase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer Phase", 4);

                QITestResult test_Target_Load = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 8);
                
                QITestResult test_PTx_Rendo = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify renegotiation phase", 5);
                
                QITestResult test_PTx_Ext_Renego_CAPS = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ECAP,PLAP,GET[ECAP], GET[PLAP] and their responses", 7);

                QITestResult test_PTx_NegoTrnstionTO = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify sum of Tnegtransitiontimeout and Tterminate", 8);
                // With no phases captured, only the 128kHz identification result is reported, as
                // inconclusive.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int qIPhase_ID_360 = 0;
                    // The PTA phase located by the helper, keyed on Control_Error, anchors every
                    // later search. It is null when the transmitter never reached it, which skips
                    // the whole power-transfer branch further down.
                    QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PhaseType_PTA, 0, 0, MsgType.Control_Error, 0);

                    // Without a PTA phase the last phase index is used, so the 360kHz
                    // identification search below still covers the whole capture. That search
                    // takes the last RP phase at or before this index that holds an XID packet.
                    int ptPhase_index = PT_Phase_1?.index ?? QiPktData.QIPhaseControl.Last().index;
                    //Find XID packet in 360kHz
                    QIPhaseControl qIPhase_ID_360kHz = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.PhaseType_RP
                                                 && x.qIMsgs.Find(x1 => x1.msgType == MsgType.Extended_Identification) != null);
                    // This index becomes the exclusive upper bound for the 128kHz search; it also
                    // falls back to the last phase index when no 360kHz candidate exists.
                    qIPhase_ID_360 = qIPhase_ID_360kHz?.index ?? QiPktData.QIPhaseControl.Last().index;

                    //Find XID packet in 128kHz
                    QIPhaseControl qIPhase_ID_128 = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.PhaseType_RP
                                                 && x.qIMsgs.Find(x1 => x1.msgType == MsgType.Extended_Identification) != null);
                    // The 128kHz search took the last RP phase with XID strictly before the 360kHz
                    // one. For example, with XID phases at indices 3 and 9 and the PTA phase at
                    // 12, phase 9 becomes 360kHz and phase 3 becomes 128kHz. With only phase 9
                    // present, nothing lies below 9, so phase 9 is treated as the 128kHz sequence
                    // and the 360kHz check reports it missing.
                    if (qIPhase_ID_128 == null)
                    {
                        qIPhase_ID_128 = qIPhase_ID_360kHz;
                        qIPhase_ID_360kHz = null;
                    }

                    //Get 128kHz Identification phase message and validate ID and XID paket
                    if (qIPhase_ID_128 != null)
                    {
                        // The ping packet carrying Major_Version is taken as the identification
                        // packet; if it is missing, the XID packet is not looked for.
                        QIMsg qIPing = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_128.qIMsgs, MsgType.Ping, MsgDecodedEnum.Major_Version, -1);
                        if (qIPing != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(test_ID_128kHz, qIPing);

                            QIMsg QIXid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_128.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Restricted, 1);
                            if (QIXid != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test_ID_128kHz, QIXid, 254);
                            else
                            {
                                test_ID_128kHz.UpdateTestResult(TestResult.INCONCLUSIVE);
                                test_ID_128kHz.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            test_ID_128kHz.UpdateTestResult(TestResult.INCONCLUSIVE);
                            test_ID_128kHz.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }

                        // The report window spans from the first message start to the last message
                        // stop of the phase. First() and Last() throw on an empty message list,
                        // and that exception ends validation in the catch below.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_ID_128kHz, qIPhase_ID_128.qIMsgs.First().GlobalPktIndex, qIPhase_ID_128.qIMsgs.First().dStartTime, qIPhase_ID_128.qIMsgs.Last().dStopTime);
                        // The 128kHz identification result is added here, after the mapping,
                        // whatever its verdict.
                        testobj.AddTest(test_ID_128kHz);
                        //Take Determine phase of 128kHz
                        QIPhaseControl detphase128kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PhaseType_DET, qIPhase_ID_128.index, 0, MsgType.Shutdown, 0);
                        // The DET phase found after the 128kHz identification phase and keyed on
                        // Shutdown shows that power was removed. A Response phase keyed on
                        // Ping_Detected after that DET phase shows the reping. This result is only
                        // reported when a 128kHz phase exists.
                        if (detphase128kHz != null)
                        {
                            //Find Ping response phase in 128kHz sequence
                            QIPhaseControl pResponse128kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PhaseType_Response, detphase128kHz.index, 0, MsgType.Ping_Detected, 0);
                            if (pResponse128kHz != null)
                            {
                                test_PTx_Rem_Power_52h.UpdateTestResult(TestResult.PASS);
                                test_PTx_Rem_Power_52h.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                // The window runs from the first DET message start to the first
                                // response message stop, covering the gap between removal and
                                // reping.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_PTx_Rem_Power_52h, detphase128kHz.qIMsgs.First().GlobalPktIndex, detphase128kHz.qIMsgs.First().dStartTime, pResponse128kHz.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                // A DET phase without a following response is reported as
                                // inconclusive rather than failed.
                                test_PTx_Rem_Power_52h.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                test_PTx_Rem_Power_52h.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                        }
                        else
                        {
                            test_PTx_Rem_Power_52h.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            test_PTx_Rem_Power_52h.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                        testobj.AddTest(test_PTx_Rem_Power_52h);
                    }
                    else
                    {
                        // Without any identification phase, neither the 128kHz check nor the power
                        // removal check can run, so only this inconclusive result is added.
                        test_ID_128kHz.UpdateTestResult(TestResult.INCONCLUSIVE);
                        test_ID_128kHz.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(test_ID_128kHz);
                    }
                    //Get 360Khz Identification phase message and validate ID and XID paket
                    if (qIPhase_ID_360kHz != null)
                    {
                        // Same ID and XID checks as the 128kHz sequence, followed by a Power
                        // Control Hold-off check that only the 360kHz sequence receives.
                        QIMsg qIPing = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_360kHz.qIMsgs, MsgType.Ping, MsgDecodedEnum.Major_Version, -1);
                        if (qIPing != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(test_ID_360kHz, qIPing);

                            QIMsg QIXid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_360kHz.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Restricted, 1);
                            if (QIXid != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test_ID_360kHz, QIXid, 254);

                                //Validate PCH packet in 360 kHz sequecnce
                                QIMsg pch_360 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhase_ID_360kHz, MsgType.Power_Control_Hold_off, 1);
                                // The PCH packet is looked up inside the 360kHz identification
                                // phase itself.
                                if (pch_360 != null)
                                {
                                    // If the hold-off element is missing, this block sets nothing,
                                    // and the sub-result keeps whatever the ID and XID
                                    // verification left on it.
                                    QIMsgElement pchOffTime = pch_360.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Control_Hold_Off_Time);
                                    if (pchOffTime != null)
                                    {
                                        // Only a decoded hold-off of exactly 20 passes; any other
                                        // value, for example 15 or 25, makes it inconclusive, and
                                        // the description reports the value either way.
                                        if (pchOffTime.DecodedVal == 20)
                                            test_ID_360kHz.UpdateTestResult(TestResult.PASS);
                                        else
                                            test_ID_360kHz.UpdateTestResult(TestResult.INCONCLUSIVE);

                                        test_ID_360kHz.UpdateTestDesc($" PRX PCH off value {pchOffTime.DecodedVal}ms.");
                                    }
                                }
                                else
                                {
                                    test_ID_360kHz.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    test_ID_360kHz.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                test_ID_360kHz.UpdateTestResult(TestResult.INCONCLUSIVE);
                                test_ID_360kHz.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            test_ID_360kHz.UpdateTestResult(TestResult.INCONCLUSIVE);
                            test_ID_360kHz.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }

                        // Mapped and added even when the ping or XID packet was missing, so the
                        // inconclusive reason is tied to the phase's time range.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_ID_360kHz, qIPhase_ID_360kHz.qIMsgs.First().GlobalPktIndex, qIPhase_ID_360kHz.qIMsgs.First().dStartTime, qIPhase_ID_360kHz.qIMsgs.Last().dStopTime);
                        testobj.AddTest(test_ID_360kHz);
                    }
                    else
                    {
                        test_ID_360kHz.UpdateTestResult(TestResult.INCONCLUSIVE);
                        test_ID_360kHz.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(test_ID_360kHz);
                    }

                    // Everything below needs the PTA phase: power stabilisation, target load,
                    // renegotiation, the capability exchange and the timeout measurement.
                    if (PT_Phase_1 != null)
                    {
                        // Picks the latest Load_Ramp_End firmware assertion whose message index
                        // lies strictly between the first and last messages of the PTA phase.
                        AssersionMsg loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd
                                                          && x.msgType == MsgType.Load_Ramp_End
                                                          && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);

                        if (loadRampEnd != null)
                        {
                            // The first MPP_XCEV_Ideal assertion after the load ramp end marks
                            // stabilised output. The search is not bounded by the end of the PTA
                            // phase.
                            AssersionMsg outPutPowerEnd = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd
                                                                                   && x.msgType == MsgType.MPP_XCEV_Ideal);
                            //Validate Pt rectified power stablized or not
                            if (outPutPowerEnd != null)
                            {
                                test_Pwr_Trnsfr_Phase.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_Pwr_Trnsfr_Phase, outPutPowerEnd, "Power transfer stabilized at " + StaticHelpers.FormatTime(outPutPowerEnd.dStartTime) + ".");
                                testobj.AddTest(test_Pwr_Trnsfr_Phase);

                                // Takes the CE packet in the PTA phase that precedes the
                                // stabilisation assertion; its start time seeds the
                                // rectified-power lookup.
                                QIMsg packet = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, outPutPowerEnd);
                                if (packet != null)
                                {
                                    double RectObserved = 0.0, xceTime = 0.0;
                                    double startTime, stopTime, ToleranceAllowed = 0.0, RectExpectedmW = 0.0;
                                    // Returns the observed rectified value, plus the time and
                                    // duration of the XCE window that is later used as the report
                                    // window.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(packet.dStartTime,
                                                       out startTime, out stopTime, out RectObserved, out xceTime,
                                                       out double xceDuration, "");

                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out ToleranceAllowed, out RectExpectedmW);
                                    // Passes only when the observed rectified value is strictly
                                    // above the allowed tolerance from the helper; an equal value
                                    // is inconclusive.
                                    test_Target_Load.UpdateTestResult(RectObserved > ToleranceAllowed ? TestResult.PASS : TestResult.INCONCLUSIVE);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_Target_Load, packet.GlobalPktIndex, xceTime, xceTime + xceDuration, ((test_Target_Load.TestResult == TestResult.PASS) ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(xceTime));
                                }
                                else
                                {
                                    test_Target_Load.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    test_Target_Load.UpdateTestResult(TestResult.INCONCLUSIVE);
                                }
                                // The target-load result is added on both branches, immediately
                                // after the stabilisation result.
                                testobj.AddTest(test_Target_Load);

                                //Remove power signal and reping
                                int detach_index = QiPktData.QIPhaseControl[QiPktData.QIPhaseControl.Count - 1].index;
                                // By default the renegotiation search runs up to the last phase. A
                                // Shutdown DET phase after the PTA phase narrows it, and that same
                                // detach phase later gates the timeout measurement.
                                QIPhaseControl detachphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PhaseType_DET, PT_Phase_1.index, extmsgtype: MsgType.Shutdown);
                                if (detachphase != null)
                                    detach_index = detachphase.index;

                                //Find renegotiation phase (5)
                                QIPhaseControl renegotiationphase = QiPktData.QIPhaseControl.FindLast(x => x.index < detach_index && x.PhaseType == Phase_Type.PhaseType_ReNego);
                                // FindLast picks the renegotiation phase closest to the detach, so
                                // an earlier renegotiation in the capture is ignored.
                                if (renegotiationphase != null)
                                {
                                    // The last PRx packet of the renegotiation phase is the
                                    // renegotiate request; its stop time is where the timeout
                                    // measurement starts.
                                    QIMsg QIRenego = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(renegotiationphase.qIMsgs, MsgType.PRx, MsgDecodedEnum.Reserved);
                                    if (QIRenego != null)
                                    {
                                        // The response is searched across all captured messages,
                                        // not only inside the renegotiation phase.
                                        QIMsg QRenoResponseMSG = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, QIRenego, MsgDecodedEnum.OpenMessage);
                                        if (QRenoResponseMSG != null)
                                        {
                                            test_PTx_Rendo.UpdateTestResult(TestResult.PASS);
                                            // The final verdict depends on the response type: ACK
                                            // passes, and any other response is reported as
                                            // unexpected and inconclusive.
                                            test_PTx_Rendo.UpdateTestResult((QRenoResponseMSG.msgType == MsgType.ACK) ? TestResult.PASS : TestResult.INCONCLUSIVE);
                                            string responseText = (test_PTx_Rendo.TestResult == TestResult.PASS ? "ACK" : "Unexpected");
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_PTx_Rendo, QRenoResponseMSG, responseText + " reponse for renegotiate packet found at " + StaticHelpers.FormatTime(QRenoResponseMSG.dStartTime));
                                            testobj.AddTest(test_PTx_Rendo);

                                            //Find Negociation phase (7)
                                            QIPhaseControl negotiationphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, renegotiationphase.index, extmsgtype: MsgType.Get_Request);
                                            // The negotiation phase must come after the
                                            // renegotiation phase and is keyed on a Get_Request
                                            // packet.
                                            if (negotiationphase != null)
                                            {
                                                // The capability exchange is checked as a chain:
                                                // receiver ECAP, its ACK, the first GET and its
                                                // extended capabilities response, then the second
                                                // GET and its PLAP response. The first missing link
                                                // ends the chain with a specific inconclusive
                                                // description, and the result is added once on every
                                                // path.
                                                QIMsg TxCAP = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(negotiationphase, MsgType.Extended_Power_Receiver_Capabilities, 1);
                                                if (TxCAP != null)
                                                {
                                                    //Validate Response for ECAP Packet
                                                    QIMsg PrxECAPRes = ObjComm.obj_MPPhelper.GetQImessageResponse(negotiationphase.qIMsgs, TxCAP, MsgDecodedEnum.OpenMessage);
                                                    if (PrxECAPRes != null && PrxECAPRes.msgType == MsgType.ACK)
                                                    {
                                                        //Find GET[ECAP] Packet
                                                        QIMsg qReqMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negotiationphase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.EXA_ValArr, 4);
                                                        // The last GET request whose EXA value array matches
                                                        // 4 is used; the PLAP request below is matched the
                                                        // same way with 3.
                                                        if (qReqMsg != null)
                                                        {
                                                            //Find response for GET[ECAP] Packet
                                                            QIMsg qPTXResMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(negotiationphase.qIMsgs, qReqMsg, MsgDecodedEnum.OpenMessage);
                                                            if (qPTXResMsg != null && qPTXResMsg.msgType == MsgType.Extended_Power_Transmitter_Extended_Capabilities)
                                                            {

                                                                //Find GET[PLAP] Packet
                                                                QIMsg qReqPLAPMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negotiationphase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.EXA_ValArr, 3);
                                                                if (qReqPLAPMsg != null)
                                                                {
                                                                    //Find response for GET[PLAP] Packet
                                                                    QIMsg qPTXPLAPResMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(negotiationphase.qIMsgs, qReqPLAPMsg, MsgDecodedEnum.OpenMessage);
                                                                    if (qPTXPLAPResMsg != null && qPTXPLAPResMsg.msgType == MsgType.Power_Loss_Accounting_Parameters)
                                                                        test_PTx_Ext_Renego_CAPS.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                    {
                                                                        test_PTx_Ext_Renego_CAPS.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                                        test_PTx_Ext_Renego_CAPS.UpdateTestDesc("GET[PLAP] packet response was not found. Verify setup and rerun.");
                                                                    }
                                                                    // The report is anchored on the PLAP response when
                                                                    // present, otherwise on its request.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_PTx_Ext_Renego_CAPS, qPTXPLAPResMsg ?? qReqPLAPMsg, "");
                                                                    testobj.AddTest(test_PTx_Ext_Renego_CAPS);
                                                                }
                                                                else
                                                                {
                                                                    test_PTx_Ext_Renego_CAPS.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                                    test_PTx_Ext_Renego_CAPS.UpdateTestDesc("GET[PLAP] packet was not found, verify setup and rerun.");
                                                                    testobj.AddTest(test_PTx_Ext_Renego_CAPS);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                test_PTx_Ext_Renego_CAPS.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                                test_PTx_Ext_Renego_CAPS.UpdateTestDesc("GET[ECAP] packet response was not found, verify setup and rerun.");
                                                                testobj.AddTest(test_PTx_Ext_Renego_CAPS);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            test_PTx_Ext_Renego_CAPS.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                            test_PTx_Ext_Renego_CAPS.UpdateTestDesc("GET[ECAP] packet was not found, verify setup and rerun.");
                                                            testobj.AddTest(test_PTx_Ext_Renego_CAPS);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        test_PTx_Ext_Renego_CAPS.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                        test_PTx_Ext_Renego_CAPS.UpdateTestDesc("ACK response was not found for TPR ECAP packet, verify setup and rerun.");
                                                        testobj.AddTest(test_PTx_Ext_Renego_CAPS);
                                                    }
                                                    //Validate PTx back to power transfer phase within Tnegtransition Allowed
                                                    if (detachphase != null)
                                                    {
                                                        //Validate PTX P phase don't find
                                                        QIPhaseControl PT_Phase_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, negotiationphase.index, 0, MsgType.PT, 0);
                                                        // A new MPP power transfer phase after negotiation
                                                        // means the transmitter resumed power instead of
                                                        // timing out, which is a FAIL. Only when none is
                                                        // found is the shutdown timing measured.
                                                        if (PT_Phase_2 == null)
                                                        {
                                                            var detachmsg = detachphase.qIMsgs.Find(x => x.msgType == MsgType.Shutdown);
                                                            // Times are in seconds, as shown by the ×1000
                                                            // conversion and the millisecond limits. For
                                                            // example, a renegotiate stop at 10.500 and a
                                                            // shutdown stop at 12.400 give 1.900.
                                                            double diffTime = detachmsg.dStopTime - QIRenego.dStopTime;
                                                            // Both bounds are inclusive: 1.800 and 2.028 pass,
                                                            // while 1.799 or 2.029 fail.
                                                            if (diffTime >= 1.8 && diffTime <= 2.028)
                                                                test_PTx_NegoTrnstionTO.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                test_PTx_NegoTrnstionTO.UpdateTestResult(TestResult.FAIL);

                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_PTx_NegoTrnstionTO, QIRenego.GlobalPktIndex, QIRenego.dStopTime, detachmsg.dStopTime, " Measured Tnegtransitiontimeout + Tterminate is " + StaticHelpers.FormatTime(diffTime) + ", Limit [1800ms ~ 2028ms].");
                                                            // The measured sum is also recorded in milliseconds,
                                                            // keyed by the renegotiate stop time, so 1.900 s is
                                                            // stored as 1900.
                                                            this.testCase.m_MeasurementObj.Add(
                                                                MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_PTX_Tnego_Transition_Time, QIRenego.dStopTime.ToString(), diffTime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));


                                                        }
                                                        else
                                                        {
                                                            // A transmitter that returned to power transfer
                                                            // fails outright, and no timing value is recorded.
                                                            test_PTx_NegoTrnstionTO.UpdateTestResult(TestResult.FAIL);
                                                            test_PTx_NegoTrnstionTO.UpdateTestDesc("MPP power transfer phase was found. Verify setup and rerun.");
                                                        }
                                                        testobj.AddTest(test_PTx_NegoTrnstionTO);
                                                    }
                                                    else
                                                    {
                                                        // A missing detach is a FAIL, not inconclusive,
                                                        // because no shutdown after negotiation is itself a
                                                        // timeout failure for this check.
                                                        test_PTx_NegoTrnstionTO.UpdateTestResult(TestResult.FAIL);
                                                        test_PTx_NegoTrnstionTO.UpdateTestDesc("Detach was not observed after negotiation phase, verify setup and rerun.");
                                                        testobj.AddTest(test_PTx_NegoTrnstionTO);
                                                    }
                                                }
                                                else
                                                {
                                                    // With no ECAP packet, the capability result is
                                                    // inconclusive and the timeout check is never
                                                    // reached, so its result is not reported.
                                                    test_PTx_Ext_Renego_CAPS.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                    test_PTx_Ext_Renego_CAPS.UpdateTestDesc("ECAP packet was not found. Verify setup and rerun.");
                                                    testobj.AddTest(test_PTx_Ext_Renego_CAPS);
                                                }
                                            }
                                            else
                                            {
                                                test_PTx_Ext_Renego_CAPS.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                test_PTx_Ext_Renego_CAPS.UpdateTestDesc("Negotiation phase was not found, verify setup and rerun.");
                                                testobj.AddTest(test_PTx_Ext_Renego_CAPS);
                                            }
                                        }
                                        else
                                        {
                                            // When no response is found, the negotiation,
                                            // capability and timeout checks are all skipped.
                                            test_PTx_Rendo.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            test_PTx_Rendo.UpdateTestDesc("Renego response packet was not found, verify setup and rerun.");
                                            testobj.AddTest(test_PTx_Rendo);
                                        }
                                    }
                                    else
                                    {
                                        test_PTx_Rendo.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        test_PTx_Rendo.UpdateTestDesc("Renego packet was not found, verify setup and rerun.");
                                        testobj.AddTest(test_PTx_Rendo);
                                    }
                                }
                                else
                                {
                                    test_PTx_Rendo.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    test_PTx_Rendo.UpdateTestDesc("Renegotiation phase was not found, verify setup and rerun.");
                                    testobj.AddTest(test_PTx_Rendo);
                                }
                            }
                            else
                            {
                                // Stabilisation not being observed skips the target-load,
                                // renegotiation and timeout checks.
                                test_Pwr_Trnsfr_Phase.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.");
                                test_Pwr_Trnsfr_Phase.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testobj.AddTest(test_Pwr_Trnsfr_Phase);
                            }
                        }
                        else
                        {
                            test_Pwr_Trnsfr_Phase.UpdateTestResult(TestResult.INCONCLUSIVE);
                            test_Pwr_Trnsfr_Phase.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(test_Pwr_Trnsfr_Phase);
                        }
                    }
                    else
                    {
                        test_Pwr_Trnsfr_Phase.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun.");
                        test_Pwr_Trnsfr_Phase.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.AddTest(test_Pwr_Trnsfr_Phase);
                    }
                }
                else
                {
                    // This is the only result reported when the snapshot holds no phases at all.
                    test_ID_128kHz.UpdateTestResult(TestResult.INCONCLUSIVE);
                    test_ID_128kHz.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(test_ID_128kHz);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation here: sub-results already added stay on testobj,
                // later checks are not reported, and only the debug log records the error.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + $" --> ValidateSubtest()" + ex);
            }
            // The verdict lives in testobj; the returned flag is never changed from its initial
            // value.
            return retVal;
        }
        #endregion
    }
}
