/*
 * Runs one MPP power-transfer test case and grades it. ExecuteTestcase drives the tester through
 * starting the case, placing the device and clicking, then stores the decoded messages in a
 * QIvalidationhelper. ValidateTest later passes the first stored helper to ValidateSubtest.
 * ValidateSubtest walks the captured phase list to find the power-transfer phase and the
 * identification phases before it, and writes subtests T1 to T8 onto the shared test result
 * object. ExecuteTestcase must run first, because the helper list it fills is the only input that
 * validation reads; an empty list marks the whole test Error.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    #region TD_1_10_4_11 MPP PTX CPX Power restricted to full power off
    /// <summary>
    /// Implements iTestCase, so a caller sets testCase, calls ExecuteTestcase and then ValidateTest
    /// on the same instance.
    /// </summary>
    public class TD_1_10_4_11_MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWEROFF : iTestCase
    {
        #region Declaration
        /// <summary>
        /// Backing field for ObjComm, which is used for every tester action and every packet
        /// lookup, including the obj_MPPhelper search and verify helpers.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before either Execute or Validate runs; both read TestId and
        /// TestResultObject from it without a null check.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Written by ExecuteTestcase and read by ValidateTest, which only ever uses element 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Constructor
        public TD_1_10_4_11_MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWEROFF()
        {
            // The comm object is fetched at construction, so ObjComm is usable before
            // ExecuteTestcase. The list starts empty so that ValidateTest can tell when no capture
            // was stored.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Execute
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Start_Service and Stop_Service bracket the run and both take the test id. Stop runs
            // even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case drives nothing and adds no helper, so a later ValidateTest
            // reports Error for it.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType FWCoilId = CoilType.MPP_Coil_J0350076;
                // Starts the MPP case on the tester with the enum value cast to int, the firmware
                // coil and the power-transfer phase, before any user interaction is requested.
                ObjComm.startTestCase_MPP((int)MPP_TestCase.MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWEROFF, FWCoilId, MPP_TestCase_Phase.Power_Transfer_Phase, true, true);
                // The order matters: the device is placed on TX1 first, then the button is clicked
                // for the firmware coil.
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, CoilType.TX1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ClickButton, FWCoilId, true, true);
                // Waits on the tester with the current firmware update count and an empty status
                // message, so that the Getupdatedmsgs call on the next line reads messages
                // captured during this run.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Exactly one helper is added per selected run, tagged Nosubtest with the coil
                // used, which is why validation reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Nosubtest, FWCoilId));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // The verdict is carried in testCase.TestResultObject, not in this return value, which
            // stays false.
            return ret;
        }
        #endregion
        #region Validation
        public bool ValidateTest()
        {
            bool ret = false;
            // Only the first helper is graded; any further entries are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the object's current TestResult back through UpdateTestResult once the
                // subtests have been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return ret;
        }
        /// <summary>
        /// Builds eight named QITestResult subtests and adds to testobj each one the phase chain
        /// reaches. When an earlier phase is missing, one Error entry is added and every later
        /// check that depends on it is skipped. Exceptions are logged, and subtests already added
        /// stay on testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            try
            {
                QITestResult T1 = new QITestResult("TD_1_10_4_11 : Verify ID and XID packets at 128kHz sequence", 1);
                QITestResult T2 = new QITestResult("TD_1_10_4_11 : Verify ID and XID packets at 360kHz sequence", 2);
                QITestResult T3 = new QITestResult("TD_1_10_4_11 : Verify PTX remove power signal and reping at 360KHz", 2);
                QITestResult T4 = new QITestResult("TD_1_10_4_11 : Verify power transfer stability", 3);
                QITestResult T5 = new QITestResult("TD_1_10_4_11 : Verify target load", 7);
                QITestResult T6 = new QITestResult("TD_1_10_4_11 : Verify power transfer phase MPP_ACK response", 3);
                QITestResult T7 = new QITestResult("TD_1_10_4_11 : Verify EPT/RST packet", 4);
                QITestResult T8 = new QITestResult("TD_1_10_4_11 : Verify removing power signal and re-ping", 5);
                // With no phases captured, only T1 is recorded, as Error.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int qIPhase_ID_360 = 0;
                    // Looks for a power-transfer phase, searching from index 0, keyed on a
                    // Control_Error message. If none is found, ptPhase_index falls back to the
                    // last phase, so the identification searches below still cover the whole list.
                    var PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error);
                    var ptPhase_index = PT_Phase_1 != null ? PT_Phase_1.index : QiPktData.QIPhaseControl.Last().index;
#pragma warning disable CS0618
                    // The 360kHz identification phase is taken as the last identification phase,
                    // at or before the power-transfer phase, that holds an eFSK message.
                    QIPhaseControl Ident_Phase_360 = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.eFSK) != null);
#pragma warning restore CS0618
                    // When no such phase exists, the bound becomes the last phase index, so the
                    // 128kHz search below still looks before the end of the list.
                    qIPhase_ID_360 = Ident_Phase_360 != null ? Ident_Phase_360.index : QiPktData.QIPhaseControl.Last().index;
#pragma warning disable CS0618
                    // The 128kHz phase must sit strictly before the 360kHz one. For example, with
                    // eFSK identification phases at indexes 2 and 5 and power transfer at 7, 360
                    // maps to 5 and 128 maps to 2.
                    QIPhaseControl Ident_Phase_128 = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.eFSK) != null);
#pragma warning restore CS0618
                    // If only one identification phase matched (say index 5 alone), it is graded
                    // as the 128kHz sequence and the 360kHz one is cleared. T2 then reports that
                    // phase as not found.
                    if (Ident_Phase_128 == null) { Ident_Phase_128 = Ident_Phase_360; Ident_Phase_360 = null; }
                    if (Ident_Phase_128 != null)
                    {
                        // Identification is graded first; XID is looked up and verified only when
                        // an identification packet exists, and both results go into T1.
                        QIMsg Identification = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Ident_Phase_128.qIMsgs, MsgType.Identification, MsgDecodedEnum.Device_Category, -1);
                        if (Identification != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(T1, Identification, (int)MsgDecodedVal.PTX_Data, 0);
                            QIMsg XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Ident_Phase_128.qIMsgs, MsgType.eFSK, MsgDecodedEnum.MPP_XID_Category, 1);
                            if (XID != null) ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(T1, XID, MsgDecodedVal.MPP_Ext_Category_Extended, 1);
                            else
                            {
                                T1.UpdateTestResult(TestResult.Error);
                                T1.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            T1.UpdateTestResult(TestResult.Error);
                            T1.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }
                        // T1 is mapped to the span from the phase's first message start to its
                        // last message stop. First and Last throw on an empty message list, and
                        // the outer catch logs that.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(T1, Ident_Phase_128.qIMsgs.First().GlobalPktIndex, Ident_Phase_128.qIMsgs.First().dStartTime, Ident_Phase_128.qIMsgs.Last().dStopTime);
                        testobj.AddTest(T1);

                        // Power removal is a TerminateRemoveGUI phase holding tst_mpp after the
                        // 128kHz identification. The re-ping is a Selection phase holding mpp_eot
                        // after that removal; T3 passes only when both are found in this order.
                        var Ident_Phase_128_rep_start = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TerminateRemoveGUI, Ident_Phase_128.index, 0, MsgType.tst_mpp);
                        if (Ident_Phase_128_rep_start != null)
                        {
                            var Ident_phase_128_re_ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Selection_Phase, Ident_Phase_128_rep_start.index, 0, MsgType.mpp_eot);
                            if (Ident_phase_128_re_ping != null)
                            {
                                T3.UpdateTestResult(TestResult.PASS);
                                T3.UpdateTestDesc("PTx removed Power signal and reping at 360KHz");
                                // T3 spans from the start of the removal phase's first message to
                                // the stop of the re-ping phase's first message.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(T3, Ident_Phase_128_rep_start.qIMsgs.First().GlobalPktIndex, Ident_Phase_128_rep_start.qIMsgs.First().dStartTime, Ident_phase_128_re_ping.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                T3.UpdateTestDesc("PTx is failed to reping in 360KHz, verify setup and rerun");
                                T3.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            T3.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            T3.UpdateTestResult(TestResult.Error);
                        }
                        testobj.AddTest(T3);
                    }
                    else
                    {
                        T1.UpdateTestResult(TestResult.Error);
                        T1.UpdateTestDesc("BSUT did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(T1);
                    }

                    // The 360kHz checks run independently of the 128kHz result, so T2 is added
                    // whether or not T1 passed.
                    if (Ident_Phase_360 != null)
                    {
                        QIMsg Identification = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Ident_Phase_360.qIMsgs, MsgType.Identification, MsgDecodedEnum.Device_Category, -1);
                        if (Identification != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(T2, Identification, (int)MsgDecodedVal.PTX_Data, 0);
                            QIMsg XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Ident_Phase_360.qIMsgs, MsgType.eFSK, MsgDecodedEnum.MPP_XID_Category, 1);
                            if (XID != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(T2, XID, MsgDecodedVal.MPP_Ext_Category_Extended, 1);
                                // The Power_Control_Hold_off packet is searched only inside the
                                // 360kHz identification phase, and only after XID was found.
                                var PCH = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Ident_Phase_360, MsgType.Power_Control_Hold_off);
                                if (PCH != null)
                                {
                                    // The hold-off value is read from the
                                    // Operating_Frequency_Ping_Offset_value element. A decoded
                                    // value of exactly 20 passes, and the description reports it
                                    // in ms.
                                    var timeout = PCH.iMsgElements.GetMsgElement(MsgDecodedEnum.Operating_Frequency_Ping_Offset_value);
                                    // If the element is absent, T2 keeps whatever the
                                    // identification and XID verifications set, and no description
                                    // is added.
                                    if (timeout != null)
                                    {
                                        if (timeout.DecodedVal == 20) T2.UpdateTestResult(TestResult.PASS);
                                        else T2.UpdateTestResult(TestResult.Error);
                                        T2.UpdateTestDesc($" PRX PCH off value {timeout.DecodedVal}ms.");
                                    }
                                }
                                else { T2.UpdateTestResult(TestResult.Error); T2.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun."); }
                            }
                            else
                            {
                                T2.UpdateTestResult(TestResult.Error);
                                T2.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            T2.UpdateTestResult(TestResult.Error);
                            T2.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                        // T2 is mapped over the whole 360kHz phase span regardless of its outcome.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(T2, Ident_Phase_360.qIMsgs.First().GlobalPktIndex, Ident_Phase_360.qIMsgs.First().dStartTime, Ident_Phase_360.qIMsgs.Last().dStopTime);
                        testobj.AddTest(T2);
                    }
                    else
                    {
                        T2.UpdateTestResult(TestResult.Error);
                        T2.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(T2);
                    }
                    if (PT_Phase_1 != null)
                    {
                        // The end of the load ramp is the last VRectFixedAssert firmware assertion
                        // whose message index lies strictly between the first and last message
                        // indexes of the power-transfer phase.
                        var loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == MsgType.VRectFixedAssert && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);
                        if (loadRampEnd != null)
                        {
                            // Stability is the first CEidealAssert after the ramp end; this search
                            // is not bounded by the end of the power-transfer phase.
                            var ce_ideal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.CEidealAssert );
                            if (ce_ideal != null)
                            {
                                T4.UpdateTestResult(TestResult.PASS);
                                // T4 is mapped to the ideal-assertion message itself, and its
                                // stabilization time is formatted in seconds.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(T4, ce_ideal, "Power stabilized at " + StaticHelpers.FormatTime(ce_ideal.dStartTime, Units.SECONDS) + ".");
                                testobj.AddTest(T4);

                                // The load point is the CE packet in the power-transfer phase that
                                // precedes the ideal assertion; the rectified-value reading starts
                                // from its start time.
                                var loadpkt = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, ce_ideal);
                                if (loadpkt != null)
                                {
                                    var PrectMax = 0.0; var starttime = 0.0;
                                    // Of the outputs, only PrectMax, starttime and dStableTime
                                    // feed T5; the vrect values are read but not compared.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(loadpkt.dStartTime, out double vrectMax, out double vrectMin, out PrectMax, out starttime, out double dStableTime, "");
                                    // Pmin and Pmax come from the helper's tolerance calculation
                                    // for the given arguments; only Pmin is used below.
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5.0, 5, out double Pmin, out double Pmax);
                                    // T5 passes only when the peak rectified power is strictly
                                    // greater than Pmin; a value equal to Pmin is Error.
                                    T5.UpdateTestResult(PrectMax > Pmin ? TestResult.PASS : TestResult.Error);
                                    // The mapped window runs from starttime to starttime plus
                                    // dStableTime, and the text follows the verdict just set.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(T5, loadpkt.GlobalPktIndex, starttime, starttime + dStableTime, (T5.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(starttime, Units.SECONDS));
                                }
                                else
                                {
                                    T5.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    T5.UpdateTestResult(TestResult.Error);
                                }
                                testobj.AddTest(T5);

                                // Only Control_Error packets in the power-transfer phase before
                                // the ideal assertion count. When there are none, T6 is added as
                                // Error and the EPT and re-ping checks are skipped.
                                var CEpkts = PT_Phase_1.qIMsgs.FindAll(x => x.iMsgInd < ce_ideal.iMsgInd && x.msgType == MsgType.Control_Error);
                                if (CEpkts.Count > 0)
                                {
                                    // The EPT/rst must appear in a Termination phase after the
                                    // power-transfer phase, keyed on an st_mpp message.
                                    var Post_ccm_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Termination, PT_Phase_1.index, 0, MsgType.st_mpp);
                                    if (Post_ccm_phase != null)
                                    {
                                        var EPTpkt = Post_ccm_phase.qIMsgs.Find(x => x.msgType == MsgType.st_mpp);
                                        // T7 passes only when the st_mpp packet's
                                        // Termination_Reason decodes to 11; any other value is
                                        // treated the same as a missing termination phase.
                                        if (EPTpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Termination_Reason).DecodedVal == 11)
                                        {
                                            T7.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(T7, EPTpkt, "Tester sent EPT/rst packet.");
                                            testobj.AddTest(T7);
                                            // After a passing EPT, detachment is a
                                            // TerminateRemoveGUI phase with tst_mpp that follows
                                            // the termination phase. A Selection phase with
                                            // mpp_eot after it is the re-ping.
                                            var Idletermination_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TerminateRemoveGUI, Post_ccm_phase.index, 0, MsgType.tst_mpp);
                                            if (Idletermination_phase != null)
                                            {
                                                var Idletermination_tst = Idletermination_phase.qIMsgs.Find(x => x.msgType == MsgType.tst_mpp);
                                                var reping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Selection_Phase, Idletermination_phase.index, 0, MsgType.mpp_eot);
                                                if (reping != null)
                                                {
                                                    var rep = reping.qIMsgs.Find(x => x.msgType == MsgType.mpp_eot);
                                                    // Tterminate is the gap from the EPT packet's stop
                                                    // to the tst_mpp start. For example, a stop at
                                                    // 10.000 and a start at 10.020 give 0.020, which
                                                    // passes against 0.028; a start at 10.030 gives
                                                    // 0.030.
                                                    double Tterminate = Idletermination_tst.dStartTime - EPTpkt.dStopTime;
                                                    // Results in this branch that fall outside the
                                                    // limit, or lack a detach or re-ping, are recorded
                                                    // as NotTested rather than Error.
                                                    T8.UpdateTestResult(Tterminate <= 0.028 ? TestResult.PASS : TestResult.NotTested);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(T8, EPTpkt.GlobalPktIndex, EPTpkt.dStopTime, Idletermination_tst.dStartTime, "Power transmitter has initiated re-ping after removing power signal, Measured Tterminate is " + StaticHelpers.FormatTime(Tterminate, Units.SECONDS));
                                                }
                                                else
                                                {
                                                    T8.UpdateTestResult(TestResult.NotTested);
                                                    T8.UpdateTestDesc("BSUT did not attempt to re-ping after tester sent EPT/rst packet.");
                                                }

                                            }
                                            else
                                            {
                                                T8.UpdateTestResult(TestResult.NotTested);
                                                T8.UpdateTestDesc("BSUT did not detach");
                                            }
                                            // T8 is added only on the path where T7 passed.
                                            testobj.AddTest(T8);
                                        }
                                        else
                                        {
                                            T7.UpdateTestResult(TestResult.Error);
                                            T7.UpdateTestDesc("Tester unable to send EPT/rst packet, verify setup and rerun.");
                                            testobj.AddTest(T7);
                                        }
                                    }
                                    else
                                    {
                                        T7.UpdateTestResult(TestResult.Error);
                                        T7.UpdateTestDesc("Tester unable to send EPT/rst packet, verify setup and rerun.");
                                        testobj.AddTest(T7);
                                    }
                                }
                                else
                                {
                                    T6.UpdateTestResult(TestResult.Error);
                                    T6.UpdateTestDesc("CE packets were not found, verify setup and rerun.");
                                    testobj.AddTest(T6);
                                }

                            }
                            else
                            {
                                T4.UpdateTestResult(TestResult.Error);
                                T4.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.");
                                testobj.AddTest(T4);
                            }
                        }
                        else
                        {
                            T4.UpdateTestResult(TestResult.Error);
                            T4.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(T4);
                        }
                    }
                    else
                    {
                        T4.UpdateTestResult(TestResult.Error);
                        T4.UpdateTestDesc("BSUT did not enter power transfer phase, verify setup and rerun.");
                        testobj.AddTest(T4);
                    }
                }
                else
                {
                    T1.UpdateTestResult(TestResult.Error);
                    T1.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(T1);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the grading, such as a First call on an empty list, is logged
                // with the test id. Subtests added before the throw remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            // As with the other methods, the grade lives in the subtests on testobj; this return
            // value stays false.
            return ret;
        }
        #endregion
    }
    #endregion
}
