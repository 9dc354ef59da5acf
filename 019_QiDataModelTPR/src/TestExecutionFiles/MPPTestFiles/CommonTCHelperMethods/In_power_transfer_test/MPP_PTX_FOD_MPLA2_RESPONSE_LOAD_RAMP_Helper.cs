/*
 * Checks a captured MPP trace for PTx behaviour across two power-stabilisation sequences and
 * reports three sub-steps into _testobj. ValidateSubTest locates the MPP power transfer phase and
 * asks the shared helper whether power stabilised in sequence 1 and in sequence 2. It then takes
 * the first PLA_2 after the sequence-1 stabilisation message. From that PLA_2 onward it checks
 * that no ping frame appears and that no PLA_2 draws a NAK. Finally it compares that packet's
 * PRECT with the first PLA_2 after sequence 2. All three steps are added in finally, so they are
 * reported even when an exception cuts the checks short.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_RESPONSE_LOAD_RAMP_Helper
    {
        /// <summary>
        /// These four properties must be set before ValidateSubTest.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }
        /// <summary>
        /// Validates the basic functionality of the MPP Srength/Coil Selection Response During Load Ramp as described in MP-A16, MP-A17 and MP-A18 respectively.
        /// </summary>
        public bool ValidateSubTest()
        {
            // All three steps share the early exits: a missing phase, a missing sequence-1
            // stabilisation or a missing PLA_2 marks all three Error with the same text.
            QITestResult teststep1 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify PTx does not remove the Power Signal",1);
            QITestResult teststep2 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify PTx does not reply with NAK to PLA_2 packets ", 2);
            QITestResult teststep3 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify PTx Prect1 is lower than Prect2 ", 3);
            QIPhaseControl MPPpowertransferPhase;
            QIMsg PLA_2Msg_1 = null;
            QIMsg lastPLA_2 = null;
            QIMsg PraceivedNAckAfterPLA = null;
            // Item1 is read as the stabilised flag, and Item3 is the message after which PLA_2
            // packets are searched.
            var powerStabilisesOrNot1 = (false, false,null as QIMsg);
            var powerStabilisesOrNot2 = (false, false, null as QIMsg);
            try
            {
                // Both stabilisation queries use the same phase messages and firmware assertions
                // and differ only in the sequence selector; teststep3 is passed to each.
                MPPpowertransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, StartPowerLevel: 0, EndPowerLevel: 0, MsgType.PLA_1, AltPowerProtocol: AltPowerProtocol.MPP);
                // The PLA_2 search tests the sequence-1 flag before Item3, so a failed
                // stabilisation yields null instead of reading a missing message.
                if (MPPpowertransferPhase != null)
                {
                    // Retrieve power stabilization status and stabilization Msg for two stages
                    powerStabilisesOrNot1  = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(teststep3,
                     MPPpowertransferPhase.qIMsgs, QiPktData.FWassersionMsgs, 
                     XceIdealOrTimeoutSequence.ActivePowerTransferPrect_IdealORTimeout, 
                     false, ElectricalMetrics.none, 
                     false, 
                     true);

                    // Retrieve power stabilization status and stabilization Msg for two stages
                    powerStabilisesOrNot2 = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(teststep3,
                         MPPpowertransferPhase.qIMsgs, QiPktData.FWassersionMsgs,
                         XceIdealOrTimeoutSequence.ActivePowerTransferPrect_IdealORTimeout_Sequence2,
                         false, ElectricalMetrics.none,
                         false,
                         true);
                    // Extract PLA_2 seq 1 if power stabilizes
                    lastPLA_2 = MPPpowertransferPhase.qIMsgs.Find(x => powerStabilisesOrNot1.Item1 && x.iMsgInd > powerStabilisesOrNot1.Item3.iMsgInd && x.msgType == MsgType.Power_Loss_Accounting_2);
                }

                // Checked in this order so the Error text names the first missing prerequisite.
                if (MPPpowertransferPhase == null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep1,TestResult.Error, "Power transfer phase not observed");
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep2, TestResult.Error, "Power transfer phase not observed");
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep3, TestResult.Error, "Power transfer phase not observed");
                }
                else if (!powerStabilisesOrNot1.Item1)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep1, TestResult.Error, "Power transfer not stabilized");
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep2, TestResult.Error, "Power transfer not stabilized");
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep3, TestResult.Error, "Power transfer not stabilized");
                }
                else if (lastPLA_2 == null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep1, TestResult.Error, "PLA_2 packet not found after power stabilization sequence 1" );
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep2, TestResult.Error, "PLA_2 packet not found after power stabilization sequence 1");
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep3, TestResult.Error, "PLA_2 packet not found after power stabilization sequence 1");

                }
                else
                {
                    //10.13.75-000 : Verify PTx doesn’t remove the Power Signal
                    PraceivedNAckAfterPLA = Verify__TR_1_PTxRemovedPowerSignal(QiPktData.qIMsgs, lastPLA_2, teststep1);
                    //10.13.75-000 : Verify PTxreply with NAK to PLA_2 packets
                    verify__TR_2_NAKResponseObservedForPLA_2(lastPLA_2, teststep2, MPPpowertransferPhase);
                    // Only step 3 depends on sequence 2; steps 1 and 2 are already decided.
                    if (!powerStabilisesOrNot2.Item1)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(teststep3, TestResult.Error, "Power transfer not stabilized sequence 2");
                    }
                    else
                    {
                        // Takes the first PLA_2 in the phase after the sequence-2 stabilisation
                        // message.
                        PLA_2Msg_1 = MPPpowertransferPhase.qIMsgs.Find(x => x.iMsgInd > powerStabilisesOrNot2.Item3.iMsgInd && x.msgType == MsgType.Power_Loss_Accounting_2);
                        //10.13.75-000 : Verify PTx Prect1 is lower than Prect2
                        double PRECT1 = lastPLA_2.GetMsgElement(MsgDecodedEnum.PLA_PRECT).DecodedVal;
                        double PRECT2 = PLA_2Msg_1.GetMsgElement(MsgDecodedEnum.PLA_PRECT).DecodedVal;
                        // Strict comparison: Prect1 20 W and Prect2 25 W pass, and equal values
                        // fail.
                        if (PRECT1 < PRECT2)
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(teststep3, TestResult.PASS, $"Prect-1: {PRECT1}W at {StaticHelpers.FormatTime(lastPLA_2.dStartTime)}, Prect-2: {PRECT2}W at {StaticHelpers.FormatTime(PLA_2Msg_1.dStartTime)}, Limit[Prect1 < Prect2]", lastPLA_2, lastPLA_2.dStartTime, PLA_2Msg_1.dStartTime);
                        else
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(teststep3, TestResult.FAIL, $"Prect-1: {PRECT1}W at {StaticHelpers.FormatTime(lastPLA_2.dStartTime)}, Prect-2: {PRECT2}W at {StaticHelpers.FormatTime(PLA_2Msg_1.dStartTime)}, Limit[Prect1 < Prect2]", lastPLA_2, lastPLA_2.dStartTime, PLA_2Msg_1.dStartTime);

                        // Both PRECT readings are stored as measurements keyed by their PLA_2
                        // start times.
                        _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Predicted_power, lastPLA_2.dStartTime.ToString(), PRECT1, Measurement_Unit.Watt));
                        _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Predicted_power2, PLA_2Msg_1.dStartTime.ToString(), PRECT2, Measurement_Unit.Watt));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Stack, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Runs on every path and adds all three steps together.
                _testobj.AddTest(new List<QITestResult> { teststep1, teststep2, teststep3 }, true);
            }
            // Always false; results travel in _testobj.
            return false;
        }


        /// <summary>
        /// Validates the basic functionality of the Send PLA2 response during Load Ramp phase as described in MP-A16, MP-A17 and MP-A18 respectively.
        /// </summary>
        private void verify__TR_2_NAKResponseObservedForPLA_2(QIMsg PLA_2_seq_1,QITestResult itest2,QIPhaseControl MPPpowertransferPhase)
        {
            // Asks the helper for DATA_ACK responses, filtered on ACK_ACK, to PLA_2 packets from
            // the given one to the last message of the phase.
            var PLARSP1 = ObjComm.obj_MPPhelper.TakeAllExpectedresponseForExpectedPackets(MPPpowertransferPhase.qIMsgs, MsgType.Power_Loss_Accounting_2, new List<MsgType> { MsgType.DATA_ACK }, PLA_2_seq_1.iMsgInd, MPPpowertransferPhase.qIMsgs.LastOrDefault().iMsgInd, MsgDecodedEnum.ACK_ACK,false,null,0 );
            // Any returned entry counts as a NAK and fails the step, with the first one mapped.
            if (PLARSP1.Count > 0)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.FAIL, "PTx replied with NAK to PLA_2 packet",PLARSP1.FirstOrDefault());
            }
            else
            {
                // A pass maps the span from the PLA_2 to the stop time of the last phase message.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.PASS, "PTx does not respond with NAK to PLA_2 packets", PLA_2_seq_1, PLA_2_seq_1.dStartTime, MPPpowertransferPhase.qIMsgs.LastOrDefault().dStopTime);
            }
        }
        /// <summary>
        /// Validates the basic functionality of the PT terminates Power Transfer Phase with Error as described in MP-A16, MP-A17 and MP-A18 respectively.
        /// </summary>
        private QIMsg Verify__TR_1_PTxRemovedPowerSignal(List<QIMsg> mssgs, QIMsg PLA_2_seq_1, QITestResult itest)
        {
            // Any PingFrame after the PLA_2, searched in the whole trace rather than the phase,
            // counts as removal of the power signal.
            var removePingMsg = mssgs.Find(x => x.iMsgInd > PLA_2_seq_1.iMsgInd && x.msgType == MsgType.PingFrame);
            if (removePingMsg != null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "PTx removed the power signal", removePingMsg, -1, -1);
            else
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.PASS, "PTx does not remove the Power Signal");
            // Null means no removal was seen; otherwise the first ping after the PLA_2 is
            // returned.
            return removePingMsg;
        }       
    }
}
