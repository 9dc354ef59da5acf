/*
 * Grades a captured trace that contains an illegal packet sent after the cloak phase, adding one
 * QITestResult per check to _testobj. ValidateSubTest maps the subtest ID to a packet type. It
 * then walks the phase list in QiPktData in order: 360 kHz power transfer, cloak, the phase
 * expected to hold the packet, shutdown, and a 128 kHz ping. Along the way it checks t_terminate
 * and the ping's operating frequency. It stores the illegal packet and the first ping in fields,
 * so ValidateTrestartAftIllegal and ValidateVrect must run after it. ValidateTrestartAftIllegal
 * replaces the stored ping, and ValidateVrect uses whichever ping is stored when it runs.
 */
using System;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_MPP_Helper
    {
        /// <summary>
        /// Set by ValidateSubTest once the illegal packet is found and stays null otherwise. While
        /// it is null, ValidateTrestartAftIllegal and ValidateVrect record Invalid instead of
        /// measuring.
        /// </summary>
        QIMsg IllegalPkt = null;
        /// <summary>
        /// First IPP_SDP__SHUTDOWN message inside the shutdown phase that follows the illegal
        /// packet's phase; it is handed to Validate_Tterminate.
        /// </summary>
        QIMsg shutdown = null;
        /// <summary>
        /// First message of the 128 kHz ping phase after shutdown, set by ValidateSubTest.
        /// ValidateTrestartAftIllegal overwrites it with the ping returned by
        /// GetNextValidPingWithPingIntervalduration, and ValidateVrect searches after whichever
        /// value is here at that moment.
        /// </summary>
        QIMsg pingAftIllegal = null;
        /// <summary>
        /// First SIG_STR packet after pingAftIllegal ends. It is assigned only in ValidateVrect and
        /// keeps its earlier value when pingAftIllegal is null.
        /// </summary>
        QIMsg SignalStrength = null;
        /// <summary>
        /// Compared with voltRegulationVal_mV, so it is in millivolts. A before-reset assertion
        /// counts as the power drop only at or below 200, e.g. 150 qualifies and 250 does not.
        /// </summary>
        double coilVoltagedrop = 200;
        /// <summary>
        /// Passed together with coilVoltagedrop to Validate_tRestartAftIllegal.
        /// </summary>
        double coilVoltageLimit = 7000;

        /// <summary>
        /// All four properties must be set before any Validate method runs. ValidateSubTest catches
        /// and only logs a null dereference, but the other methods have no catch.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }


        /// <summary>
        /// Results are added only for checks that are reached. A missing phase or packet adds one
        /// Invalid or FAIL result and ends the chain, so later results such as the FOP range are
        /// absent rather than failed. isCoilVoltPkpk is only forwarded to Validate_Tterminate.
        /// </summary>
        public bool ValidateSubTest(bool isCoilVoltPkpk = false)
        {
            bool fop = false;
            try
            {
                // An unmapped subtest ID yields UNDEF, which skips every check and adds nothing to
                // _testobj.
                var illegal_packet = illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(_testCase.TestCaseEnum));
                if (illegal_packet != MsgType.UNDEF)
                {
                    // All six results are built up front, but only the ones reached are added.
                    // PtxPhase is added only when the 360 kHz phase is missing and is never set to
                    // PASS.
                    QITestResult PtxPhase = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                    QITestResult TXcloakphase = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Cloak Phase", 2);
                    QITestResult illegalpkt = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Illegal Packet - " + illegal_packet.GetEnumDescription(true), 3);
                    QITestResult DturtLimit = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify " + MeasurementType_C3_TPR.t_terminate.GetEnumDescription(true), 4);
                    QITestResult pingaftDutrt = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify 128kHz ping phase after " + MeasurementType_C3_TPR.t_terminate.GetEnumDescription(true), 5);
                    QITestResult foprange = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify FOP Range", 6);
                    var illegalpacket = illegal_packet;
                    // Every packet type illegalPacketBasedOnEnum returns has an entry in
                    // PhaseBasedOnIllegalPacket, so expectedphase is never UNDEF here.
                    var expectedphase = PhaseBasedOnIllegalPacket(illegalpacket);

                    // Looks for a 360 kHz power transfer phase holding an IPP_SDP__UHBX_DATA_PKT,
                    // starting from index 0. Only whether it exists matters.
                    var expectedQIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PPhase_360, 0, 0, MsgType.IPP_SDP__UHBX_DATA_PKT, 0);

                    if (expectedQIPhase != null)
                    {
                        // Also searched from index 0 rather than from the 360 kHz phase's index,
                        // so the cloak phase is not required to come after it.
                        var qiphaseCloak = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.CloakProtection, 0, 0, MsgType.CLOAK_DATA_PKT, 0);
                        if (qiphaseCloak != null)
                        {
                            TXcloakphase.UpdateTestResult(TestResult.PASS);
                            _testobj.AddTest(TXcloakphase, true);

                            // The cloak phase's index is passed as the starting point for finding
                            // the phase that should carry the illegal packet.
                            var cloakqiphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, expectedphase, qiphaseCloak.index, 0, illegal_packet, 0);
                            // Looked up over the whole assertion list regardless of time. Its
                            // message index later bounds the frequency search, and its absence
                            // fails the cloak-phase result.
                            var clockexitMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSER_CLOK_EXIT);

                            if (cloakqiphase != null)
                            {
                                // Only the first matching packet in that phase is graded and
                                // stored.
                                var IllegalPktlist = cloakqiphase.qIMsgs.FindAll(x => x.msgType == illegal_packet);
                                if (IllegalPktlist.Count > 0)
                                {
                                    // For LP_DATA_PKT, the first data byte must decode to 255. Any
                                    // other value fails the packet check, but the packet is still
                                    // stored and the chain continues.
                                    if (IllegalPktlist[0].msgType == MsgType.LP_DATA_PKT)
                                    {
                                        var DSR = IllegalPktlist[0].iMsgElements.GetMsgElement(MsgDecodedEnum.PKT_FLD_LP_DATA_PKT_DATA_0);
                                        if (DSR.DecodedVal != 255)
                                        {
                                            illegalpkt.UpdateTestDesc("Illegal packet DSR not configured with ack");
                                            illegalpkt.UpdateTestResult(TestResult.FAIL);
                                        }
                                        else
                                            illegalpkt.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                        illegalpkt.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(illegalpkt, IllegalPktlist.First(), $"{IllegalPktlist.First().msgType} at {StaticHelpers.FormatTime(IllegalPktlist.First().dStartTime, Units.SECONDS)}");
                                    // Stored for ValidateTrestartAftIllegal and ValidateVrect. Its
                                    // start and stop times anchor the restart and voltage-drop
                                    // searches below.
                                    IllegalPkt = IllegalPktlist[0];
                                    _testobj.AddTest(illegalpkt, true);


                                    // Without a cloak-exit assertion, the shutdown, t_terminate,
                                    // ping and FOP checks are all skipped and the cloak-phase
                                    // result is updated to FAIL.
                                    if (clockexitMsg != null)
                                    {
                                        // The shutdown phase is searched starting from the index
                                        // of the phase that holds the illegal packet.
                                        var shutdowntime = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Shutdown, cloakqiphase.index, 0, MsgType.IPP_SDP__SHUTDOWN, 0);
                                        if (shutdowntime != null)
                                        {
                                            shutdown = shutdowntime.qIMsgs.Find(x => x.msgType == MsgType.IPP_SDP__SHUTDOWN);
                                            // First reset message that starts after the illegal
                                            // packet begins.
                                            var msgRestart = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.MSG_RESET_WITH_ROUTING && x.dStartTime > IllegalPkt.dStartTime);
                                            // First before-reset assertion that starts after the
                                            // illegal packet ends with a regulated voltage at or
                                            // below coilVoltagedrop. Along with the reset and
                                            // shutdown messages, it feeds Validate_Tterminate.
                                            var Measuredvoltdrop = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSER_BEFORERST && x.dStartTime > IllegalPkt.dStopTime && x.voltRegulationVal_mV <= coilVoltagedrop);
                                            double tterminateVal = ObjComm.obj_MPPhelper.Validate_Tterminate(DturtLimit, _testCase.m_MeasurementObj, isCoilVoltPkpk, IllegalPkt, Measuredvoltdrop, msgRestart, shutdown);
                                            // A return of -1 means the power was never removed and
                                            // becomes FAIL. For any other value this method does
                                            // not change DturtLimit before adding it.
                                            if (tterminateVal == -1)
                                            {
                                                DturtLimit.UpdateTestResult(TestResult.FAIL);
                                                DturtLimit.UpdateTestDesc($"PTx did not remove the power signal after {IllegalPkt.msgType.GetEnumDescription(true)} packet");
                                            }
                                            _testobj.AddTest(DturtLimit, true);

                                            // The 128 kHz ping phase is searched from the shutdown
                                            // phase's index and must contain a PPM_STR message.
                                            // Its first message becomes pingAftIllegal.
                                            var pingphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PPhase_128, shutdowntime.index, 0, MsgType.PPM_STR, 0);
                                            if (pingphase != null)
                                            {
                                                pingaftDutrt.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pingaftDutrt, pingphase.qIMsgs.First(), "");
                                                pingAftIllegal = pingphase.qIMsgs.First();
                                                _testobj.AddTest(pingaftDutrt, true);

                                                // First 128 kHz assertion whose message index is
                                                // greater than the cloak-exit assertion's; it is
                                                // ordered by index, not by time.
                                                var mesfopmsg = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > clockexitMsg.iMsgInd && x.msgType == MsgType.ASSER_128KHZ);
                                                if (mesfopmsg != null)
                                                {
                                                    // The value is rounded to one decimal before a
                                                    // strict comparison. 127.56 becomes 127.6 and
                                                    // passes, while 128.46 becomes 128.5 and fails
                                                    // because both bounds are exclusive.
                                                    double foverr = Math.Round(mesfopmsg.F_operatingFreq_kHz, 1);
                                                    foprange.UpdateTestResult(foverr > 127.5 && foverr < 128.5 ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(foprange, mesfopmsg, $"Measured FOP {foverr}kHz Expected limit[127.5 < FOP < 128.5]kHz");
                                                }
                                                else
                                                {
                                                    // Missing frequency data is reported as Invalid
                                                    // rather than FAIL, because there is no measurement
                                                    // to grade.
                                                    foprange.UpdateTestResult(TestResult.Invalid);
                                                    foprange.UpdateTestDesc("Frequency data not found, verify the setup and rerun");
                                                }
                                                _testobj.AddTest(foprange, true);

                                            }
                                            else
                                            {
                                                // With no ping phase after shutdown, the FOP result
                                                // is never added.
                                                pingaftDutrt.UpdateTestDesc($"Ping phase after {MeasurementType_C3_TPR.t_terminate.GetEnumDescription(true)} was not found");
                                                pingaftDutrt.UpdateTestResult(TestResult.FAIL);
                                                _testobj.AddTest(pingaftDutrt, true);
                                            }
                                        }
                                        else
                                        {
                                            // No shutdown phase follows the illegal packet, so
                                            // only DturtLimit is added, as FAIL. The ping and FOP
                                            // results are absent.
                                            DturtLimit.UpdateTestResult(TestResult.FAIL);
                                            DturtLimit.UpdateTestDesc("PTx failed to detach after sending Illegal packet");
                                            _testobj.AddTest(DturtLimit, true);
                                        }
                                    }
                                    else
                                    {
                                        TXcloakphase.UpdateTestResult(TestResult.FAIL);
                                        TXcloakphase.UpdateTestDesc("PTx is failed to enter into ping phase after sending Illegal packet");
                                        _testobj.AddTest(TXcloakphase, true);
                                    }
                                }
                                else
                                {
                                    // The expected phase exists but holds no packet of the illegal
                                    // type. This is reported as Invalid, a setup problem, not as a
                                    // device FAIL.
                                    illegalpkt.UpdateTestResult(TestResult.Invalid);
                                    illegalpkt.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, verify setup and rerun");
                                    _testobj.AddTest(illegalpkt, true);
                                }
                            }
                            else
                            {
                                // Same Invalid outcome when the expected phase itself is not found
                                // from the cloak phase onward.
                                illegalpkt.UpdateTestResult(TestResult.Invalid);
                                illegalpkt.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, verify setup and rerun");
                                _testobj.AddTest(illegalpkt, true);
                            }
                        }
                        else
                        {
                            // No cloak phase anywhere in the trace, so nothing after it is
                            // checked.
                            TXcloakphase.UpdateTestResult(TestResult.Invalid);
                            TXcloakphase.UpdateTestDesc("Cloak phase sequence was not found, verify setup and rerun");
                            _testobj.AddTest(TXcloakphase, true);
                        }
                    }
                    else
                    {
                        // No 360 kHz phase holding the data packet, so only PtxPhase is recorded.
                        PtxPhase.UpdateTestResult(TestResult.Invalid);
                        PtxPhase.UpdateTestDesc("360kHz sequence PTphase was not found, verify setup and rerun");
                        _testobj.AddTest(PtxPhase, true);
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + ex); }
            return fop;
        }

        /// <summary>
        /// Depends on IllegalPkt from ValidateSubTest. The trestart_after_illegal result is added
        /// in every case, as Invalid when no packet was stored.
        /// </summary>
        public void ValidateTrestartAftIllegal()
        {
            QITestResult trestrtaftilldata = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify trestart_after_illegal", 7);
            if (IllegalPkt != null)
            {
                // Replaces the ping stored by ValidateSubTest with the one found after the illegal
                // packet, using the 0.019 argument. ValidateVrect uses this replacement if it runs
                // afterwards.
                pingAftIllegal = ObjComm.obj_MPPhelper.GetNextValidPingWithPingIntervalduration(QiPktData.qIMsgs, IllegalPkt, 0.019);
                ObjComm.obj_MPPhelper.Validate_tRestartAftIllegal(QiPktData.FWassersionMsgs, IllegalPkt, coilVoltagedrop, coilVoltageLimit, trestrtaftilldata, pingAftIllegal);
            }
            else
            {
                trestrtaftilldata.UpdateTestResult(TestResult.Invalid);
                trestrtaftilldata.UpdateTestDesc("Illegal data packet not found, unable to measure trestart_after_illegal");
            }
            _testobj.AddTest(trestrtaftilldata, true);
        }

        /// <summary>
        /// Must run after ValidateSubTest has set IllegalPkt. If it is null, this records Invalid
        /// instead of measuring.
        /// </summary>
        public void ValidateVrect()
        {
            QITestResult vrect = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify VRECT", 8);
            // Both tterminate (19) and 0.011 are passed unchanged to
            // VrectMeasurementDuringRestart.
            double tterminate = 19;
            if (IllegalPkt == null)
            {
                vrect.UpdateTestResult(TestResult.Invalid);
                vrect.UpdateTestDesc("Illegal data packet not found, unable to measure VRECT");
                _testobj.AddTest(vrect, true);
                return;
            }
            // Same query as the voltage-drop search in ValidateSubTest. The result may be null and
            // is passed on as is.
            var msgClk_Exit = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSER_BEFORERST && x.dStartTime > IllegalPkt.dStopTime && x.voltRegulationVal_mV <= coilVoltagedrop);
            // Without a stored ping, the signal-strength search is skipped and SignalStrength
            // keeps its prior value, which is null unless ValidateVrect ran before.
            if (pingAftIllegal != null)
                SignalStrength = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.SIG_STR && x.dStartTime > pingAftIllegal.dStopTime);

            ObjComm.obj_MPPhelper.VrectMeasurementDuringRestart(msgClk_Exit, SignalStrength, vrect, tterminate, 0.011);
            _testobj.AddTest(vrect, true);
        }

        /// <summary>
        /// Maps the illegal packet type to the phase where ValidateSubTest expects to find it. Most
        /// types map to 360 kHz power transfer; UHBX_REC_UHB_DATA_PKT maps to cloak exit; setup,
        /// RPP data and UHB packets map to calibration; IPP__CKD maps to jamming detection.
        /// UHBX_DATA_PKT is listed although illegalPacketBasedOnEnum never returns it, and unlisted
        /// types give UNDEF.
        /// </summary>
        private Phase_Type PhaseBasedOnIllegalPacket(MsgType illegalPacket)
        {
            if (illegalPacket == MsgType.CPX_DATA_PKT ||
                illegalPacket == MsgType.IPP_SDP__UHBX_DATA_PKT ||
                illegalPacket == MsgType.LP_DATA_PKT ||
                illegalPacket == MsgType.NEGO_DATA_PKT ||
                illegalPacket == MsgType.RPP__CFG ||
                illegalPacket == MsgType.IPP_SDP__IDENT ||
                illegalPacket == MsgType.UHBX_DATA_PKT ||
                illegalPacket == MsgType.IPP__CKD_BL)
                return Phase_Type.PPhase_360;
            else if (illegalPacket == MsgType.UHBX_REC_UHB_DATA_PKT)
                return Phase_Type.ClkExitPhase;
            else if (illegalPacket == MsgType.IPP_SDP__SETUP || illegalPacket == MsgType.RPP__DAT || illegalPacket == MsgType.RPPX_DAT || illegalPacket == MsgType.UHB_DATA_PKT)
                return Phase_Type.Calibration_Phase;
            else if (illegalPacket == MsgType.IPP__CKD)
                return Phase_Type.JammingDetection;
            else
                return Phase_Type.UNDEF;
        }

        /// <summary>
        /// Maps the subtest number from the test case enum to the packet under test, one type per
        /// IP_CLK_EX_CLK_SUB01 to SUB13. The order differs from
        /// MPP_PTX_CPX_NEG_ILL_128kHz_MPP_Helper, so the same number selects a different packet
        /// there.
        /// </summary>
        MsgType illegalPacketBasedOnEnum(int testCaseID)
        {
            switch (testCaseID)
            {
                //IllegalPacket_01 
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB01: return MsgType.IPP_SDP__UHBX_DATA_PKT;
                //IllegalPacket_02
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB02: return MsgType.CPX_DATA_PKT;
                //IllegalPacket_03
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB03: return MsgType.IPP_SDP__SETUP;

                //IllegalPacket_04
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB04: return MsgType.IPP__CKD;
                //IllegalPacket_05
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB05: return MsgType.LP_DATA_PKT;
                //IllegalPacket_06
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB06: return MsgType.NEGO_DATA_PKT;

                //IllegalPacket_07
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB07: return MsgType.IPP_SDP__IDENT;
                //IllegalPacket_08
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB08: return MsgType.RPP__CFG;
                //IllegalPacket_09
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB09: return MsgType.RPP__DAT;
                //IllegalPacket_10
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB10: return MsgType.RPPX_DAT;

                //IllegalPacket_11
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB11: return MsgType.UHB_DATA_PKT;
                //IllegalPacket_12
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB12: return MsgType.UHBX_REC_UHB_DATA_PKT;
                //IllegalPacket_13
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB13: return MsgType.IPP__CKD_BL;
                // Any other number gives UNDEF, and ValidateSubTest then records nothing.
                default: return MsgType.UNDEF;
            }
        }

    }
}
