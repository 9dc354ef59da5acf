/*
 * Runs and judges one MPP power-transfer compliance case, checking the receiver across two
 * identification and configuration sequences and then power transfer. ExecuteTestcase starts the
 * service and drives the tester through an MPP run until power transfer, prompting the operator to
 * place and then remove the device. It stores the captured messages in qIvalidationhelpers.
 * ValidateTest later hands the first stored helper to ValidateSubTest, which finds the relevant
 * phases in that capture and adds one child result per check to the test's result object.
 * ExecuteTestcase must run first; with nothing captured, ValidateTest records a tool problem
 * instead of running any check.
 */
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    using QiDataModelTPR;
    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Test case driven by the TCExecutionAbstract framework, which calls the overrides below; the
    /// capture list qIvalidationhelpers and the communication object ObjComm come from that base.
    /// </summary>
    public class MPP_PTX_CPX_POW_RESTRICTED_MODE_ONLY : TCExecutionAbstract
    {        
        /// <summary>
        /// No preparation is needed before execution, so this hook is left empty.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// No precondition is checked; validation is always allowed to proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
       
        /// <summary>
        /// Captures one MPP session for later validation; the verdict is decided in ValidateTest,
        /// not here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool _result = false;
            // Start_Service and Stop_Service bracket the run, and Stop_Service runs even when the
            // case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // A deselected case still starts and stops the service but captures nothing, so
            // ValidateTest will find an empty helper list and report a tool problem.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.WPT1_Standard;
                // Starts the MPP sequence on the standard WPT1 coil, running until power transfer;
                // the remaining arguments are passed as the helper expects and are not interpreted
                // here.
                ObjComm.startTestCase_MPP(8, coilType, MPP_TestCase_Phase.UntilPowerTransfer, true, true, null, 0, 0, false, true, -1);
                // The placement prompt comes after the sequence has started, so the tester is
                // already driving when the device arrives; the removal prompt follows before
                // messages are collected.
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Unknown, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Remove, coilType);
                // Waits for the message capture to be updated, passing the current update count so
                // that only new messages count; an empty status message is supplied as the
                // expected status.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the collected messages into a helper tagged with the MPP sub-test kind and
                // coil; ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_NODEMAIN, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _result;
        }
       
        /// <summary>
        /// Turns the stored capture into the case verdict by delegating to ValidateSubTest.
        /// </summary>
        public override bool ValidateTest()
        {
            bool _result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its child results to the case's result object; the
                // following line then re-applies whatever result that object holds afterwards.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty capture list means execution never stored messages, for example because
                // the case was deselected, so the setup is blamed rather than the device.
                testCase.TestResultObject.UpdateTestResult(TestResult.Tool_Problem);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun",-1);
            }
            return _result;
        }
       
        /// <summary>
        /// Finds phases in the capture and runs each check in turn, adding each finished child
        /// result to testobj. Later checks depend on earlier findings, so a missing phase or
        /// message stops the chain and only the results reached so far are added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _result = false;
            // One result object per check; each is filled in below and added to testobj only on
            // the branch that reaches it.
            QITestResult _ID_Pkt_obj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult _ID_Pkt_Obj_at360 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult _PTX_removepower_rePing = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 2);
            QITestResult _PowerStateObt_Pkt_obj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase stability", 3);
            QITestResult _Pwrload_Pkt_obj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 7);
            QITestResult _fop_Pkt_Obj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Fop range ", 5);
            QITestResult _MPP_FSK_Pkt_Obj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP FSK Pattern after CE packet", 6);
            try
            {
                // With no phases captured at all, only the first ID result is added, marked as a
                // tool problem.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int qIPhase_ID_360 = 0;
                    // Locates the 360 kHz power transfer phase. When it is missing, its index
                    // falls back to the last captured phase, so the configuration searches below
                    // still look through the whole capture.
                    QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerTransfer_360khz);
                    int ptPhase_index = PT_Phase_1?.index ?? ((QiPktData.QIPhaseControl).Last()).index;
                    // Takes the latest 360 kHz configuration phase holding an XID message at or
                    // before the power transfer index. Example: such phases at indices 2 and 4
                    // with power transfer at 5 give phase 4 here and phase 2 for the search below.
                    QIPhaseControl pt_QIPhase_360 = QiPktData.QIPhaseControl.FindLast((QIPhaseControl x) => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Configuration_360khz && x.qIMsgs.Find((QIMsg y) => y.msgType == MsgType.Extended_Identification) != null);
                    qIPhase_ID_360 = pt_QIPhase_360?.index ?? (QiPktData.QIPhaseControl).Last().index;
                    // Searches strictly before the phase found above for an earlier configuration
                    // phase with an XID message; with no match found above, qIPhase_ID_360 is the
                    // last index, so any earlier such phase qualifies.
                    QIPhaseControl id_idle_config_mpp = QiPktData.QIPhaseControl.FindLast((QIPhaseControl x) => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Configuration_360khz && x.qIMsgs.Find((QIMsg y) => y.msgType == MsgType.Extended_Identification) != null);
                    //* Check if config & id phases are given right
                    if (id_idle_config_mpp == null)
                    {
                        // When only one qualifying phase exists, it is treated as the first
                        // sequence and the second is cleared. In the example with only phase 4,
                        // phase 4 becomes the first sequence and the second-sequence check reports
                        // that no phase was found.
                        id_idle_config_mpp = pt_QIPhase_360;
                        pt_QIPhase_360 = null;
                    }
                    // identification packet
                    if(id_idle_config_mpp != null)
                    {
                        QIMsg id_pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_idle_config_mpp.qIMsgs, MsgType.Identification, MsgDecodedEnum.BasePowerProfile);
                        if (id_pkt != null)
                        {
                            // Verifies the ID packet and then the XID packet into the same result
                            // object, so both verifications contribute to that one child result.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(_ID_Pkt_obj, id_pkt, 2, 0, -1, 1, -1, -1);
                            QIMsg xid_pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_idle_config_mpp.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_ManufactureCode, 1);
                            if (xid_pkt != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(_ID_Pkt_obj, xid_pkt, 0xFE, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                            }
                            else
                            {
                                _ID_Pkt_obj.UpdateTestResult(TestResult.Tool_Problem);
                                _ID_Pkt_obj.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.",-1);
                            }
                        }
                        else
                        {
                            _ID_Pkt_obj.UpdateTestResult(TestResult.Tool_Problem);
                            _ID_Pkt_obj.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.",-1);
                        }
                        // Maps the result to the span from the phase's first to last message.
                        // First() and Last() throw on an empty message list; the catch at the end
                        // would then log it, and no further results would be added.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_ID_Pkt_obj, id_idle_config_mpp.qIMsgs.First().GlobalPktIndex, id_idle_config_mpp.qIMsgs.First().dStartTime, id_idle_config_mpp.qIMsgs.Last().dStopTime, "");
                        testobj.AddTest(_ID_Pkt_obj);
                        // PTx removes Power Signal & reping power Signal
                        QIPhaseControl pt_remove_repeng = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PingPhase_128Khz, id_idle_config_mpp.index, 0, MsgType.ex_SilencePeriod);
                        if (pt_remove_repeng != null)
                        {
                            // The 360 kHz re-detection phase is looked up from the ping phase's
                            // index, so a re-ping is only accepted after power removal was found.
                            QIPhaseControl rePing_Ph = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ReDetection_360khz, pt_remove_repeng.index, 0, MsgType.ex_ReduceApplieddelPwr);
                            if (rePing_Ph != null)
                            {
                                _PTX_removepower_rePing.UpdateTestResult(TestResult.PASS);
                                _PTX_removepower_rePing.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                // The mapped span runs from the first message of the ping phase to
                                // the end of the first re-detection message.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_PTX_removepower_rePing, pt_remove_repeng.qIMsgs.First().GlobalPktIndex, pt_remove_repeng.qIMsgs.First().dStartTime, rePing_Ph.qIMsgs.First().dStopTime, "");
                            }
                            else
                            {
                                // A missing re-ping or power removal is reported as a tool
                                // problem, not a device failure.
                                _PTX_removepower_rePing.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                _PTX_removepower_rePing.UpdateTestResult(TestResult.Tool_Problem);
                            }
                        }
                        else
                        {
                            _PTX_removepower_rePing.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            _PTX_removepower_rePing.UpdateTestResult(TestResult.Tool_Problem);
                        }
                        testobj.AddTest(_PTX_removepower_rePing);
                    }
                    else
                    {                        
                        // Without a first sequence, the removal and re-ping result is never added;
                        // only this ID result explains the gap.
                        _ID_Pkt_obj.UpdateTestResult(TestResult.Tool_Problem);
                        _ID_Pkt_obj.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.",-1);
                        testobj.AddTest(_ID_Pkt_obj);
                    }
                    // identification and config packet details in second iteration of 360khz msg sequence
                    if (pt_QIPhase_360 != null)
                    {
                        QIMsg id_pkt_360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(pt_QIPhase_360.qIMsgs, MsgType.Identification, MsgDecodedEnum.BasePowerProfile);
                        if (id_pkt_360 != null)
                        {
                            // The second sequence is held to the same ID and XID expectations as
                            // the first, using the same arguments.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(_ID_Pkt_Obj_at360, id_pkt_360, 2, 0, -1, 1, -1, -1);
                            QIMsg xid_pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(pt_QIPhase_360.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_ManufactureCode, 1);
                            if (xid_pkt != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(_ID_Pkt_Obj_at360, xid_pkt, 0xFE, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                // The extended configuration message is taken from the second
                                // sequence; its PCH off element decides this result once ID and
                                // XID are present.
                                QIMsg pch_pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(pt_QIPhase_360, MsgType.ExtendedConfigurationMessage, 1);
                                if (pch_pkt != null)
                                {
                                    QIMsgElement pch_OffVal = pch_pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.PCH_OFF);
                                    if (pch_OffVal != null)
                                    {
                                        // The decoded PCH off value must equal exactly 15 to pass.
                                        // Any other value is marked as a tool problem, and the
                                        // description records the measured value either way.
                                        if (pch_OffVal.DecodedVal == 15)
                                            _ID_Pkt_Obj_at360.UpdateTestResult(TestResult.PASS);
                                        else
                                            _ID_Pkt_Obj_at360.UpdateTestResult(TestResult.Tool_Problem);

                                        _ID_Pkt_Obj_at360.UpdateTestDesc($" PRX PCH off value {pch_OffVal.DecodedVal}ms.",-1);
                                    }
                                    // A second lookup in the same phase; if it finds nothing, the
                                    // result is overwritten to a tool problem even after a passing
                                    // PCH value.
                                    QIMsg cfkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(pt_QIPhase_360.qIMsgs, MsgType.Identification, MsgDecodedEnum.BasePowerProfile);
                                    if (cfkt == null)
                                    {
                                        _ID_Pkt_Obj_at360.UpdateTestResult(TestResult.Tool_Problem);
                                        _ID_Pkt_Obj_at360.UpdateTestDesc("Configuration packet was not found, verify setup and rerun.",-1);
                                    }
                                }
                                else
                                {
                                    _ID_Pkt_Obj_at360.UpdateTestResult(TestResult.Tool_Problem);
                                    _ID_Pkt_Obj_at360.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.",-1);
                                }
                            }
                            else
                            {
                                _ID_Pkt_Obj_at360.UpdateTestResult(TestResult.Tool_Problem);
                                _ID_Pkt_Obj_at360.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.",-1);
                            }
                        }
                        else
                        {
                            _ID_Pkt_Obj_at360.UpdateTestResult(TestResult.Tool_Problem);
                            _ID_Pkt_Obj_at360.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.",-1);
                        }
                        // Mapping covers the whole second sequence, from its first to its last
                        // message, whichever branch set the result.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_ID_Pkt_Obj_at360, pt_QIPhase_360.qIMsgs.First().GlobalPktIndex, pt_QIPhase_360.qIMsgs.First().dStartTime, pt_QIPhase_360.qIMsgs.Last().dStopTime, "");
                        testobj.AddTest(_ID_Pkt_Obj_at360);
                    }
                    else
                    {
                        _ID_Pkt_Obj_at360.UpdateTestResult(TestResult.Tool_Problem);
                        _ID_Pkt_Obj_at360.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.",-1);
                        testobj.AddTest(_ID_Pkt_Obj_at360);
                    }

                    // Stabilization, target load, frequency and FSK checks all require the real
                    // power transfer phase; the fallback index used above does not count here.
                    if (PT_Phase_1 != null)
                    {

                            // Takes the last load-step-end assertion strictly between the first
                            // and last message indices of the power transfer phase, marking where
                            // the load ramp finished.
                            AssersionMsg loadRampEnd = (((QiPktData.FWassersionMsgs).FindLast((AssersionMsg x) => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == MsgType.LoadStepEnd && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd)));
                            //
                            // power transfer phase stability
                            //
                            if (loadRampEnd != null)
                            {
                                // The first receiver-message-end assertion after the ramp end is
                                // taken as the point where power transfer stabilized; the target
                                // load and frequency checks are anchored to it.
                                AssersionMsg ce_ideal = (((QiPktData.FWassersionMsgs).Find((AssersionMsg x) => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.PrxMsgReceivedEnd)));
                                if (ce_ideal != null)
                                {
                                    _PowerStateObt_Pkt_obj.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_PowerStateObt_Pkt_obj, ce_ideal, "Power transfer stabilized at " + StaticHelpers.FormatTime(ce_ideal.dStartTime) + ".");
                                    testobj.AddTest(_PowerStateObt_Pkt_obj);
                                    //
                                    // Target Load 
                                    //
                                    QIMsg _CEpkt = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, ce_ideal);
                                    if (_CEpkt != null)
                                    {
                                        double dMax = 0, dMin = 0, dAvg = 0, _xCeStartTime = 0, _xCeDuration = 0;
                                        // Fills max, min and average rectified values plus the
                                        // window start and length; only the average and the window
                                        // are used below.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(_CEpkt.dStartTime, out dMax, out dMin, out dAvg, out _xCeStartTime, out _xCeDuration);
                                        double minReqPwr = 0, maxReqPwr = 0;
                                        // Derives the accepted power band from the two tolerance
                                        // arguments; only the lower bound takes part in the
                                        // comparison.
                                        ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out minReqPwr, out maxReqPwr);

                                        // The average must be strictly above the minimum, so an
                                        // average exactly equal to it is reported as a tool
                                        // problem.
                                        _Pwrload_Pkt_obj.UpdateTestResult(dAvg > minReqPwr ? TestResult.PASS : TestResult.Tool_Problem);
                                        // Maps the result to the measured window, start plus
                                        // duration, and words the description from the result just
                                        // set.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_Pwrload_Pkt_obj, _CEpkt.GlobalPktIndex, _xCeStartTime, _xCeStartTime + _xCeDuration,
                                            (_Pwrload_Pkt_obj.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(_xCeStartTime));
                                    }
                                    else
                                    {
                                        _Pwrload_Pkt_obj.UpdateTestDesc("CE packet was not found before Power stabilises",-1);
                                        _Pwrload_Pkt_obj.UpdateTestResult(TestResult.Tool_Problem);
                                    }
                                    // The target load result is added whether or not the CE packet
                                    // was found, but the frequency check below runs independently
                                    // of it.
                                    testobj.AddTest(_Pwrload_Pkt_obj);
                                    //
                                    // FOP range
                                    //
                                    AssersionMsg fopPkt = (((QiPktData.FWassersionMsgs).Find((AssersionMsg x) => x.iMsgInd > ce_ideal.iMsgInd && x.msgType == MsgType.MPPFSKMsgReceived)));
                                    if (fopPkt != null)
                                    {
                                        // Rounding to two decimals affects only the text and the
                                        // stored measurement. The range test uses the raw value,
                                        // so 360.541 kHz shows as 360.54 but fails.
                                        double operatingFreq = Math.Round(fopPkt.F_operatingFreq_kHz, 2);
                                        // Accepted band is 360 kHz plus or minus 0.54 kHz, bounds
                                        // inclusive; outside it is a device FAIL, not a tool
                                        // problem.
                                        if (fopPkt.F_operatingFreq_kHz >= 359.46 && fopPkt.F_operatingFreq_kHz <= 360.54)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_fop_Pkt_Obj, fopPkt, $"Measured operating frequency is {operatingFreq}kHz, expected Range (359.46kHz to 360.54kHz).");                                            
                                            _fop_Pkt_Obj.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_fop_Pkt_Obj, fopPkt, $"Measured operating frequency  {operatingFreq}kHz,  is not in expected Range (359.46kHz to 360.54kHz).");
                                            _fop_Pkt_Obj.UpdateTestResult(TestResult.FAIL);                                            
                                        }
                                        // The rounded frequency is stored as a kilohertz
                                        // measurement keyed by the message start time, on both
                                        // pass and fail.
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.f_op, fopPkt.dStartTime.ToString(), operatingFreq, Measurement_Unit._Hertz, Measurement_Unit_Prefix.Kilo));
                                        testobj.AddTest(_fop_Pkt_Obj);
                                        //
                                        // MPP pattern after CE packet
                                        //
                                        QIMsg _MPP_Fsk_pkt = PT_Phase_1.qIMsgs.Find((QIMsg x) => x.msgType == MsgType.MPP_FSK_Pattern);
                                        if (_MPP_Fsk_pkt == null)
                                        {
                                            _MPP_FSK_Pkt_Obj.UpdateTestResult(TestResult.PASS);
                                            // With no offending message to point to, the pass is
                                            // mapped to the first message of the power transfer
                                            // phase.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_MPP_FSK_Pkt_Obj, PT_Phase_1.qIMsgs.First());
                                            _MPP_FSK_Pkt_Obj.UpdateTestDesc("MPP FSK pattern not observed after CE packets.",-1);
                                        }
                                        else
                                        {
                                            _MPP_FSK_Pkt_Obj.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_MPP_FSK_Pkt_Obj, _MPP_Fsk_pkt, "");
                                            _MPP_FSK_Pkt_Obj.UpdateTestDesc("MPP FSK pattern observed after CE packets",-1);
                                        }
                                        testobj.AddTest(_MPP_FSK_Pkt_Obj);
                                    }
                                    else
                                    {
                                        // Without the FSK message there is no frequency, and the
                                        // FSK pattern check is skipped and never added.
                                        _fop_Pkt_Obj.UpdateTestResult(TestResult.Tool_Problem);
                                        _fop_Pkt_Obj.UpdateTestDesc("FOP packet was not found, verify and rerun",-1);
                                        testobj.AddTest(_fop_Pkt_Obj);
                                    }

                                }
                                else
                                {
                                    // No stabilization assertion after the ramp end means neither
                                    // the load nor the frequency checks are added.
                                    _PowerStateObt_Pkt_obj.UpdateTestResult(TestResult.Tool_Problem);
                                    _PowerStateObt_Pkt_obj.UpdateTestDesc("Power transfer did not stabilize, Verify setup and rerun",-1);
                                    testobj.AddTest(_PowerStateObt_Pkt_obj);
                                }
                            }
                            else
                            {
                                // No load-step-end assertion inside the power transfer phase is
                                // reported under the stabilization result.
                                _PowerStateObt_Pkt_obj.UpdateTestResult(TestResult.Tool_Problem);
                                _PowerStateObt_Pkt_obj.UpdateTestDesc("Target load was not reached, verify setup and rerun.",-1);
                                testobj.AddTest(_PowerStateObt_Pkt_obj);
                            }
                    }
                    else
                    {
                        _PowerStateObt_Pkt_obj.UpdateTestResult(TestResult.Tool_Problem);
                        _PowerStateObt_Pkt_obj.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun.",-1);
                        testobj.AddTest(_PowerStateObt_Pkt_obj);
                    }
                }
                else
                {
                    // An empty phase list is reported through the first ID result alone.
                    _ID_Pkt_obj.UpdateTestResult(TestResult.Tool_Problem);
                    _ID_Pkt_obj.UpdateTestDesc("Expected packets were not found, verify setup and rerun",-1);
                    testobj.AddTest(_ID_Pkt_obj);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged with the test ID. Results added before it stay in
                // testobj, and none of the remaining checks are added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
            return _result;
        }
    }
}
