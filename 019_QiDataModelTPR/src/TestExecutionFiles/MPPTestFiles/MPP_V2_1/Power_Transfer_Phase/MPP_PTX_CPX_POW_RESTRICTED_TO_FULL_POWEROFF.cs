/*
 * Runs one MPP power-transfer compliance case and then judges the traffic it captured.
 * ExecuteTestcase brackets the capture with Start_Service and Stop_Service. Inside, it starts the
 * case on the CTX coil, stops WPC mode on the PRX coil, applies field on the CTX coil, waits for
 * messages and stores them as one QIvalidationhelper. ValidateTest must run after that capture. It
 * hands the first helper to ValidateSubTest, which locates the identification, power-removal,
 * ping, power-transfer and re-ping phases in order of their indexes. It adds one sub-result per
 * check to the test result object, marking missing tester-side data INCONCLUSIVE.
 */
using AppFrameWork;
using PelvoTec;
using LordeLix;
using Newtonsoft.Json.Linq;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Transfer_Phase
{
    //Mpp.PTX.CPX.Pow.RESTRICTED_TO_FULL.POWEROFF
    public class MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWEROFF : TCExecutionAbstract
    {
        /// <summary>
        /// Does nothing: this case needs no preparation before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always returns true, so validation is never blocked at this stage.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Drives the hardware sequence and collects the captured messages for ValidateTest. The
        /// value returned is false on every path; the outcome is carried only by what gets added to
        /// qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // The service is started and stopped for the test id whether or not the case is
            // selected, so both calls stay paired on every path.
            ObjComm.Start_Service(testCase.TestId);

            // Only a selected case captures data; an unselected case adds no helper, and
            // ValidateTest then reports INCONCLUSIVE if the list is empty.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType tcCoilType = CoilType.Primary_Ctx;
                // Starts the MPP case on the CTX coil in the power transfer phase; the numeric and
                // flag arguments are passed exactly as the test sequence requires.
                ObjComm.startTestCase_MPP(11, tcCoilType, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 0, 0, false, true);
                // The PRX coil's WPC mode and communication are stopped before the CTX coil gets
                // field, so only the CTX coil is talking when the capture begins.
                ObjComm.Pol_UserInteractions(TestAction.StopWPCModeandCommunication, CoilType.Primary_Prx,true,true);
                ObjComm.Pol_UserInteractions(TestAction.ApplyFieldAndWPCModeandCommunication, tcCoilType, true, true);
                // Blocks until valid messages arrive, using the two delay constants, the
                // framework's current update count and an empty status message as the starting
                // point.
                ObjComm.waitforvalidMsgs(Constants.RESPONSE_DELAY_10S, Constants.RESPONSE_DELAY_300S, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Wraps everything captured so far as sub-test one for the CTX coil; ValidateTest
                // reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._SubTestOne,tcCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return blRetVal;
        }

        /// <summary>
        /// Turns the first captured helper into sub-results, or marks the whole case INCONCLUSIVE
        /// when nothing was captured. Returns false on every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-results onto TestResultObject; afterwards the
                // object's own TestResult is passed back through UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase added no helper, for example when the case was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }

            return blRetVal;
        }

        /// <summary>
        /// Walks the captured phases in index order and checks seven steps: identification at the
        /// first sequence, power removal and re-ping, identification at the second sequence,
        /// stability, target load, EPT/RST, and re-ping timing. Each check creates and adds its own
        /// QITestResult. A missing phase ends that branch with INCONCLUSIVE, or FAIL where the
        /// power transmitter itself did not act. Any exception is logged and swallowed.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            // The eight sub-results are created up front; each is added to testobj only on the
            // branch that fills it in. The second constructor argument is passed as given.
            QITestResult _QITestResult_SubIDXID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult _QITestResult_Sub360IDXID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult _QITestResult_SubRemovePowerSignalReping = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 2);
            QITestResult _QITestResult_SubPowStability = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer stability", 3);
            QITestResult _QITestResult_SubTargetLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 7);
            // Used only when no CE packet precedes the power-ideal assertion.
            QITestResult _QITestResult_SubAckRespPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase MPP_ACK response", 3);
            QITestResult _QITestResult_SubEPTRSTPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/RST packet", 4);
            QITestResult _QITestResult_SubReping = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify removing power signal and re-ping", 5);
            try
            {
                // With no phases at all, only the first identification sub-result is reported, as
                // INCONCLUSIVE.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int qIPhase_ID_360 = 0;
                    // The power-transfer phase is the one containing a CE packet; its index bounds
                    // the search for identification phases below.
                    var ptTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerTrasferPhase, ExpectedmsginPhase: MsgType.M_CE);
                    // Without a power-transfer phase, the last phase's index is used, so the
                    // identification search covers the whole capture.
                    int ptPhase_index = ptTransferPhase != null ? ptTransferPhase.index : QiPktData.QIPhaseControl.Last().index;
                    // The later identification sequence is the last identification phase at or
                    // before the power-transfer index that contains an extended identification
                    // (XID) packet.
                    var qiId360 = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase &&
                    x.qIMsgs.Find(y => y.msgType == MsgType.M_MPP_ExtendedIndentificationPacket) != null);
                    qIPhase_ID_360 = qiId360 != null ? qiId360.index : QiPktData.QIPhaseControl.Last().index;
                    // The earlier sequence is the last such phase strictly before the later one.
                    // For example, with XID phases at indexes 2 and 9 and power transfer at 12,
                    // the later sequence is 9 and the earlier one is 2.
                    var QIPhase_ID_128 = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase &&
                    x.qIMsgs.Find(y => y.msgType == MsgType.M_MPP_ExtendedIndentificationPacket) != null);
                    // With only one XID phase, it is treated as the earlier sequence and the later
                    // one is cleared, so the 360kHz check later reports INCONCLUSIVE.
                    if (QIPhase_ID_128 == null)
                    {
                        QIPhase_ID_128 = qiId360;
                        qiId360 = null;
                    }
                    if (QIPhase_ID_128 != null)
                    {
                        // The identification packet is located by its decoded waveform-modulation
                        // element.
                        var qImsg_ID_Pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhase_ID_128.qIMsgs, MsgType.M_fdp_identificationPAcket, MsgDecodedEnum.ASKWaveformModulation);
                        if (qImsg_ID_Pkt != null)
                        {
                            // Verification writes its verdict straight into the sub-result; the
                            // literal arguments are the expected values passed through unchanged.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(_QITestResult_SubIDXID, qImsg_ID_Pkt, -1, -1, -1, 1, -1, -1);
                            // The XID packet is required before its contents are verified; if it
                            // is absent, the sub-result becomes INCONCLUSIVE instead.
                            var eIDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhase_ID_128.qIMsgs, MsgType.M_MPP_ExtendedIndentificationPacket, MsgDecodedEnum.ASKMaxTransferDuration, 1);
                            if (eIDPkt != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(_QITestResult_SubIDXID, eIDPkt, 254, 1);
                            }
                            else
                            {
                                _QITestResult_SubIDXID.UpdateTestResult(TestResult.INCONCLUSIVE);
                                _QITestResult_SubIDXID.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            _QITestResult_SubIDXID.UpdateTestResult(TestResult.INCONCLUSIVE);
                            _QITestResult_SubIDXID.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }
                        // Runs whatever the packet checks returned. It maps the sub-result to the
                        // phase's first packet and to the span from the first start to the last
                        // stop. The phase cannot be empty, because it was chosen for containing an
                        // XID packet.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_QITestResult_SubIDXID, QIPhase_ID_128.qIMsgs.First().GlobalPktIndex,QIPhase_ID_128.qIMsgs.First().dStartTime, QIPhase_ID_128.qIMsgs.Last().dStopTime);

                        testobj.AddTest(_QITestResult_SubIDXID, true);
                        // Searches only after the earlier identification phase for a power-removal
                        // phase that holds the remove-power-signal-restart message.
                        var qiPowerTransfer = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_ReceiverRemovePowerSignalRestart, QIPhase_ID_128.index, ExpectedmsginPhase: MsgType.M_ssdp_Mpp_Mpp_ReceiverRemovePowerSignalRestart);
                        if (qiPowerTransfer != null)
                        {
                            // A ping phase with an SRP packet must follow the removal phase; only
                            // then does the removal-and-reping check pass.
                            var rePingphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, qiPowerTransfer.index, ExpectedmsginPhase: MsgType.M_SRP);
                            if (rePingphase != null)
                            {
                                _QITestResult_SubRemovePowerSignalReping.UpdateTestResult(TestResult.PASS);
                                _QITestResult_SubRemovePowerSignalReping.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                // The mapped window runs from the removal phase's first packet
                                // start to the re-ping phase's first packet stop.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_QITestResult_SubRemovePowerSignalReping, qiPowerTransfer.qIMsgs.First().GlobalPktIndex, qiPowerTransfer.qIMsgs.First().dStartTime, rePingphase.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                _QITestResult_SubRemovePowerSignalReping.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                _QITestResult_SubRemovePowerSignalReping.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                        }
                        else
                        {
                            _QITestResult_SubRemovePowerSignalReping.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            _QITestResult_SubRemovePowerSignalReping.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                        testobj.AddTest(_QITestResult_SubRemovePowerSignalReping, true);
                    }
                    else
                    {
                        // No XID phase at all means neither sequence can be checked; the
                        // removal-and-reping result is not added on this path.
                        _QITestResult_SubIDXID.UpdateTestResult(TestResult.INCONCLUSIVE);
                        _QITestResult_SubIDXID.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(_QITestResult_SubIDXID, true);
                    }

                    if (qiId360 != null)
                    {
                        // The later sequence gets the same identification and XID checks as the
                        // earlier one, recorded in its own sub-result.
                        var qImsg_360_ID_Pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiId360.qIMsgs, MsgType.M_fdp_identificationPAcket, MsgDecodedEnum.ASKWaveformModulation);
                        if (qImsg_360_ID_Pkt != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(_QITestResult_Sub360IDXID, qImsg_360_ID_Pkt, -1, -1, -1, 1, -1, -1);
                            var eIDPkt360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiId360.qIMsgs, MsgType.M_MPP_ExtendedIndentificationPacket, MsgDecodedEnum.ASKMaxTransferDuration, 1);
                            if (eIDPkt360 != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(_QITestResult_Sub360IDXID, eIDPkt360, 254, 1);

                                // After the XID check, the completion (CCP) packet of this phase
                                // supplies the PRX PCH off time.
                                var QIPhase_ID360_CompletionTxr = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qiId360, MsgType.M_ccp, 1);
                                if (QIPhase_ID360_CompletionTxr != null)
                                {
                                    var pchMsgElem = QIPhase_ID360_CompletionTxr.iMsgElements.GetMsgElement(MsgDecodedEnum.PRX_PCH_OFF_Time);
                                    if (pchMsgElem != null)
                                    {
                                        // A decoded value of 20 passes and anything else is
                                        // INCONCLUSIVE. For example, 20 gives PASS with the text "
                                        // PRX PCH off value 20ms.", and 25 gives INCONCLUSIVE. If
                                        // the element is missing, the result set by the verify
                                        // calls is kept.
                                        if (pchMsgElem.DecodedVal == 20)
                                        {
                                            _QITestResult_Sub360IDXID.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            _QITestResult_Sub360IDXID.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        }
                                        _QITestResult_Sub360IDXID.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", pchMsgElem.DecodedVal));
                                    }

                                }
                                else
                                {
                                    _QITestResult_Sub360IDXID.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    _QITestResult_Sub360IDXID.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                _QITestResult_Sub360IDXID.UpdateTestResult(TestResult.INCONCLUSIVE);
                                _QITestResult_Sub360IDXID.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            _QITestResult_Sub360IDXID.UpdateTestResult(TestResult.INCONCLUSIVE);
                            _QITestResult_Sub360IDXID.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                        // Safe to take First and Last here: this phase was selected for containing
                        // an XID packet, so its message list is not empty.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_QITestResult_Sub360IDXID, qiId360.qIMsgs.First().GlobalPktIndex, qiId360.qIMsgs.First().dStartTime, qiId360.qIMsgs.Last().dStopTime);
                        testobj.AddTest(_QITestResult_Sub360IDXID, true);
                    }
                    else
                    {
                        _QITestResult_Sub360IDXID.UpdateTestResult(TestResult.INCONCLUSIVE);
                        _QITestResult_Sub360IDXID.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(_QITestResult_Sub360IDXID, true);
                    }


                    if (ptTransferPhase != null)
                    {
                        // Finds the last Load_Ramp_End assertion whose message index lies strictly
                        // between the first and last packets of the power-transfer phase.
                        var loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > ptTransferPhase.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End && x.iMsgInd < ptTransferPhase.qIMsgs.Last().iMsgInd);
                        if (loadRampEnd != null)
                        {
                            // The power-ideal assertion is the first one after the ramp end; its
                            // search is not bounded by the end of the phase.
                            var idealPhase = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.PTX_POWERIDEAL);

                            if (idealPhase != null)
                            {
                                // Reaching power-ideal is enough for stability to pass; the
                                // mapping text carries the formatted time of that assertion.
                                _QITestResult_SubPowStability.UpdateTestResult(TestResult.PASS);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_QITestResult_SubPowStability, idealPhase, "Power stabilized at " + StaticHelpers.FormatTime(idealPhase.dStartTime, Units.SECONDS) + ".");

                                testobj.AddTest(_QITestResult_SubPowStability, true);


                                // The target-load check is anchored on the CE packet that precedes
                                // the power-ideal assertion.
                                var ce_Ideal = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(ptTransferPhase.qIMsgs, idealPhase);
                                if (ce_Ideal != null)
                                {
                                    double minRxPower = 0;double perStabilized = 0;
                                    // Of these outputs, only the minimum received power, the
                                    // stabilisation start and the stable duration are used below.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(ce_Ideal.dStartTime, out double runningPrxPower, out double prxPower, out minRxPower, out perStabilized, out double stableTime);
                                    // Both tolerance arguments are 5; only the lower threshold is
                                    // compared.
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double minTreshold, out double maxTreshold);
                                    // The comparison is strict, so a minimum power exactly equal
                                    // to the threshold gives INCONCLUSIVE, not PASS.
                                    _QITestResult_SubTargetLoad.UpdateTestResult(minRxPower > minTreshold ? TestResult.PASS : TestResult.INCONCLUSIVE);
                                    // Maps the result to the window from the stabilisation start
                                    // to that start plus the stable time, with text matching the
                                    // verdict.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_QITestResult_SubTargetLoad, ce_Ideal.GlobalPktIndex, perStabilized, perStabilized + stableTime, (_QITestResult_SubTargetLoad.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(perStabilized, Units.SECONDS));
                                }
                                else
                                {
                                    _QITestResult_SubTargetLoad.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    _QITestResult_SubTargetLoad.UpdateTestResult(TestResult.INCONCLUSIVE);
                                }
                                testobj.AddTest(_QITestResult_SubTargetLoad, true);
                                // CE packets are counted only up to the power-ideal assertion's
                                // index. With none found, the EPT/RST and re-ping checks are
                                // skipped and the ACK sub-result is reported instead.
                                var qIMsg_CE = ptTransferPhase.qIMsgs.FindAll(x => x.iMsgInd < idealPhase.iMsgInd && x.msgType == MsgType.M_CE);
                                if (qIMsg_CE.Count > 0)
                                {
                                    // Searches after the power-transfer phase for a re-ping phase
                                    // that carries the FOD good-result packet the tester sends.
                                    var rempoingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.REPinghPhase, ptTransferPhase.index, ExpectedmsginPhase: MsgType.M_fod_Mpp_FODGoodResultPacket);
                                    if (rempoingPhase != null)
                                    {
                                        var QI_59 = rempoingPhase.qIMsgs.Find(x => x.msgType == MsgType.M_fod_Mpp_FODGoodResultPacket);
                                        // The good-result packet's type element must decode to 11
                                        // for the EPT/RST step to count as sent.
                                        if (QI_59.iMsgElements.GetMsgElement(MsgDecodedEnum.GoodresultPacketType).DecodedVal == 11)
                                        {
                                            _QITestResult_SubEPTRSTPacket.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_QITestResult_SubEPTRSTPacket, QI_59, "Tester sent EPT/rst packet.");
                                            testobj.AddTest(_QITestResult_SubEPTRSTPacket, true);
                                            // After the EPT/RST packet, the power transmitter must
                                            // enter a removal phase holding the restart message.
                                            var qipowertransferphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_ReceiverRemovePowerSignalRestart, rempoingPhase.index, ExpectedmsginPhase: MsgType.M_ssdp_Mpp_Mpp_ReceiverRemovePowerSignalRestart);
                                            if (qipowertransferphase != null)
                                            {
                                                var qi_76 = qipowertransferphase.qIMsgs.Find(x => x.msgType == MsgType.M_ssdp_Mpp_Mpp_ReceiverRemovePowerSignalRestart);
                                                // A ping phase with an SRP packet must follow that
                                                // removal phase before the timing is judged.
                                                var reping128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, qipowertransferphase.index, ExpectedmsginPhase: MsgType.M_SRP);
                                                if (reping128 != null)
                                                {
                                                    var qi_128 = reping128.qIMsgs.Find(x => x.msgType == MsgType.M_SRP);

                                                    // The interval in seconds runs from the EPT/RST
                                                    // packet's stop to the restart message's start. For
                                                    // example, 5.100 s to 5.120 s gives 0.020, which
                                                    // passes; 0.030 would fail the 0.028 limit.
                                                    var t72 = qi_76.dStartTime - QI_59.dStopTime;
                                                    _QITestResult_SubReping.UpdateTestResult(t72 <= 0.028 ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_QITestResult_SubReping, QI_59.GlobalPktIndex, QI_59.dStopTime, qi_76.dStartTime, "Power transmitter has initiated re-ping after removing power signal, Measured Tterminate is " + StaticHelpers.FormatTime(t72, Units.SECONDS));
                                                    // The same interval is recorded as a measurement in
                                                    // milliseconds, so 0.020 s is stored as 20 with the
                                                    // milli prefix.
                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.PTReping, QI_59.dStopTime.ToString(), t72 * 1000, Measurement_Unit.time, Measurement_Unit_Prefix.milli));
                                                }
                                                else
                                                {
                                                    // A missing re-ping or removal is FAIL rather than
                                                    // INCONCLUSIVE, because the tester has already sent
                                                    // its packet and only the power transmitter failed
                                                    // to respond.
                                                    _QITestResult_SubReping.UpdateTestResult(TestResult.FAIL);
                                                    _QITestResult_SubReping.UpdateTestDesc("PTx did not attempt to re-ping after tester sent EPT/rst packet.");
                                                }
                                            }
                                            else
                                            {
                                                _QITestResult_SubReping.UpdateTestResult(TestResult.FAIL);
                                                _QITestResult_SubReping.UpdateTestDesc("PTx did not detach");
                                            }
                                            testobj.AddTest(_QITestResult_SubReping, true);
                                        }
                                        else
                                        {
                                            // The packet was found but its type did not match, so
                                            // this is treated like a missing EPT/RST:
                                            // INCONCLUSIVE, and no re-ping result is added.
                                            _QITestResult_SubEPTRSTPacket.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            _QITestResult_SubEPTRSTPacket.UpdateTestDesc("Tester unable to send EPT/rst packet, verify setup and rerun.");
                                            testobj.AddTest(_QITestResult_SubEPTRSTPacket, true);
                                        }
                                    }
                                    else
                                    {
                                        _QITestResult_SubEPTRSTPacket.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        _QITestResult_SubEPTRSTPacket.UpdateTestDesc("Tester unable to send EPT/rst packet, verify setup and rerun.");
                                        testobj.AddTest(_QITestResult_SubEPTRSTPacket, true);
                                    }
                                }
                                else
                                {
                                    _QITestResult_SubAckRespPT.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    _QITestResult_SubAckRespPT.UpdateTestDesc("CE packets were not found, verify setup and rerun.");
                                    testobj.AddTest(_QITestResult_SubAckRespPT, true);
                                }
                            }
                            else
                            {
                                // A ramp end without a following power-ideal assertion is reported
                                // as instability; target load and later steps are not added.
                                _QITestResult_SubPowStability.UpdateTestResult(TestResult.INCONCLUSIVE);
                                _QITestResult_SubPowStability.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.");
                                testobj.AddTest(_QITestResult_SubPowStability, true);
                            }
                        }
                        else
                        {
                            // Without a Load_Ramp_End inside the phase, the stability sub-result
                            // carries the target-load message.
                            _QITestResult_SubPowStability.UpdateTestResult(TestResult.INCONCLUSIVE);
                            _QITestResult_SubPowStability.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(_QITestResult_SubPowStability, true);
                        }
                    }
                    else
                    {
                        // With no power-transfer phase, none of the stability, load, EPT/RST or
                        // re-ping results are evaluated.
                        _QITestResult_SubPowStability.UpdateTestResult(TestResult.INCONCLUSIVE);
                        _QITestResult_SubPowStability.UpdateTestDesc("PTx did not enter power transfer phase, verify setup and rerun.");
                        testobj.AddTest(_QITestResult_SubPowStability, true);
                    }
                }
                else
                {
                    _QITestResult_SubIDXID.UpdateTestResult(TestResult.INCONCLUSIVE);
                    _QITestResult_SubIDXID.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(_QITestResult_SubIDXID, true);
                }

            }
            catch (Exception err)
            {
                // Sub-results added before the exception stay on testobj; the error is only
                // written to the debug log together with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + err);
            }
            // Returns false on every path; the verdicts live in the sub-results added to testobj.
            return (bRetVal);
        }
    }
}
