/*
 * Grades a captured trace in which an illegal packet appears around the negotiation phase, adding
 * results to _testobj. ValidateSubTest picks the packet type from the subtest ID and asks
 * obj_MPPhelper which phase should hold it. It locates that phase relative to a negotiation phase,
 * checks that a shutdown follows, and passes the timings to Validate_Tterminate. It stores the
 * illegal packet and the shutdown message in fields that the other three methods read, so it must
 * run first. ValidateTrestartAftIllegal then sets the ping that ValidateVrect uses to find the
 * signal-strength packet.
 */
using System;
using QiDataResultsModel;
using AppFrameWork;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_CPX_NEG_ILL_128kHz_MPP_Helper
    {
        /// <summary>
        /// Set only when the illegal packet's phase is found. While it is null,
        /// ValidateTrestartAftIllegal and ValidateVrect record Invalid.
        /// </summary>
        QIMsg IllegalPkt = null;
        /// <summary>
        /// First IPP_SDP__SHUTDOWN anywhere in the trace after the illegal packet ends.
        /// ValidatefoptAftIllegal passes it on even when it is null.
        /// </summary>
        QIMsg MsgShutdown = null;
        /// <summary>
        /// Assigned only in ValidateTrestartAftIllegal. Until then, ValidateVrect finds no
        /// signal-strength packet.
        /// </summary>
        QIMsg pingAftIllegal = null;
        QIMsg SignalStrength = null;
        /// <summary>
        /// Millivolt threshold compared with voltRegulationVal_mV; a value at or below 200 counts
        /// as the power having dropped.
        /// </summary>
        double coilVoltagedrop = 200;
        double coilVoltageLimit = 7000;

        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }

        /// <summary>
        /// Results are added in order as checks are reached. A missing negotiation phase or illegal
        /// packet adds one Invalid result and ends the chain. Nothing is recorded when the subtest
        /// ID is unmapped or expectedPhaseBasedOnIllegal returns UNDEF, and exceptions are only
        /// logged.
        /// </summary>
        public bool ValidateSubTest(bool isCoilVoltPkpk = false)
        {
            bool fop = false;
            try
            {
                var illegal_packet = illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(_testCase.TestCaseEnum));
                if (illegal_packet != MsgType.UNDEF)
                {
                    // Negotiationphase is added only when the negotiation phase is missing and is
                    // never set to PASS.
                    QITestResult Negotiationphase = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering negotiation phase", 1);
                    QITestResult illegalpkt = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify illegal packet - " + illegal_packet.GetEnumDescription(true), 2);
                    QITestResult pinginterval = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : PTx removed power signal and proceed to ping phase", 3);
                    // The phase is chosen by obj_MPPhelper rather than by a local table as in the
                    // cloak-exit helper.
                    var expectedphase = ObjComm.obj_MPPhelper.expectedPhaseBasedOnIllegal(illegal_packet);

                    if (expectedphase != Phase_Type.UNDEF)
                    {
                        // Takes the first negotiation phase from index 0, with MsgType.UNDEF
                        // passed as the packet filter.
                        var qiphasePacket = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.UNDEF, 0);
                        if (qiphasePacket != null)
                        {
                            // Chooses where the illegal-packet search starts. It starts at 0 when
                            // the packet belongs to the negotiation phase itself. For 128 kHz ping
                            // or calibration, it starts at the last negotiation phase holding that
                            // packet type. Otherwise it starts at the first negotiation phase.
                            // E.g. with negotiation phases at indexes 3 and 9, the packet only in
                            // 9, and calibration expected, the search starts at 9.
                            int index = qiphasePacket.index;
                            if (expectedphase == Phase_Type.Negotiation_phase)
                                index = 0;
                            else if (expectedphase == Phase_Type.PPhase_128 || expectedphase == Phase_Type.Calibration_Phase)
                            {
                                // If no negotiation phase holds the packet, index keeps the first
                                // negotiation phase's value.
                                var qi = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Negotiation_phase && x.qIMsgs.Find(y => y.msgType == illegal_packet) != null);
                                if (qi != null)
                                    index = qi.index;
                            }
                            var cloakqiphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, expectedphase, index, 0, illegal_packet, 0);

                            if (cloakqiphase != null)
                            {
                                // The packet is taken from the found phase via
                                // GetExpectedPacketfromPhase with argument 1. The packet result is
                                // set to PASS as soon as the phase is found, with no check of the
                                // packet's contents.
                                QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(cloakqiphase, illegal_packet, 1);
                                illegalpkt.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(illegalpkt, Illegal_Pkt, $"Tester initiated illegal packet at {StaticHelpers.FormatTime(Illegal_Pkt.dStartTime, Units.MILLI)}.");
                                // Stored for the later methods; its times anchor every search
                                // below.
                                IllegalPkt = Illegal_Pkt;
                                _testobj.AddTest(illegalpkt, true);

                                // The shutdown phase is searched from the first negotiation
                                // phase's index, not from the phase holding the illegal packet.
                                var shutdowntime = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Shutdown, qiphasePacket.index, 0, MsgType.IPP_SDP__SHUTDOWN, 0);

                                if (shutdowntime != null)
                                {
                                    // Found by time over all messages rather than taken from
                                    // shutdowntime.
                                    MsgShutdown = QiPktData.qIMsgs.Find(x => x.dStartTime > Illegal_Pkt.dStopTime && x.msgType == MsgType.IPP_SDP__SHUTDOWN);
                                    // First reset after the illegal packet starts, and first
                                    // before-reset assertion after it ends with a regulated
                                    // voltage at or below coilVoltagedrop.
                                    var msgRestart = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.MSG_RESET_WITH_ROUTING && x.dStartTime > Illegal_Pkt.dStartTime);
                                    var Measuredvoltdrop = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSER_BEFORERST && x.dStartTime > Illegal_Pkt.dStopTime && x.voltRegulationVal_mV <= coilVoltagedrop);
                                    // The returned value is not inspected, and this branch sets no
                                    // result on pinginterval itself before adding it.
                                    ObjComm.obj_MPPhelper.Validate_Tterminate(pinginterval, _testCase.m_MeasurementObj, isCoilVoltPkpk, Illegal_Pkt, Measuredvoltdrop, msgRestart, MsgShutdown);
                                    _testobj.AddTest(pinginterval, true);
                                }
                                else
                                {
                                    // With no shutdown phase, the power-removal result is FAIL;
                                    // t_terminate is not measured.
                                    pinginterval.UpdateTestResult(TestResult.FAIL);
                                    pinginterval.UpdateTestDesc("PTx did not remove the power signal after an illegal packet");
                                    _testobj.AddTest(pinginterval, true);
                                }
                            }
                            else
                            {
                                illegalpkt.UpdateTestResult(TestResult.Invalid);
                                illegalpkt.UpdateTestDesc("Illegal data packet was not found. Verify setup and rerun.");
                                _testobj.AddTest(illegalpkt, true);
                            }
                        }
                        else
                        {
                            // Reported as Invalid, so no packet or shutdown checks are run.
                            Negotiationphase.UpdateTestResult(TestResult.Invalid);
                            Negotiationphase.UpdateTestDesc("Negotiation phase sequence was not found. Verify setup and rerun.");
                            _testobj.AddTest(Negotiationphase, true);
                        }
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{_testCase.TestId}" + " --> ValidateSubtest()" + ex); }
            return fop;
        }

        /// <summary>
        /// Adds result 4 in every case, as Invalid when ValidateSubTest stored no illegal packet.
        /// </summary>
        public void ValidateTrestartAftIllegal()
        {
            QITestResult trestrtaftilldata = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify trestart_after_illegal", 4);
            if (IllegalPkt != null)
            {
                // This is the only assignment of pingAftIllegal, so ValidateVrect must run after
                // this method to find a signal-strength packet.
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
        /// Runs without checking MsgShutdown and passes it with the 127.5 and 128.5 limits to
        /// validatefopDuringRestart. It therefore needs ValidateSubTest to have run first.
        /// </summary>
        public void ValidatefoptAftIllegal()
        {
            QITestResult fopAftIlldata = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify operating frequency", 5);
            ObjComm.obj_MPPhelper.validatefopDuringRestart(MsgShutdown, fopAftIlldata, QiPktData.FWassersionMsgs, 127.5, 128.5);
            _testobj.AddTest(fopAftIlldata, true);
        }

        public void ValidateVrect()
        {
            QITestResult vrect = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify VRECT", 6);
            // Both tterminate (19) and 0.011 are passed unchanged to
            // VrectMeasurementDuringRestart.
            double tterminate = 19;
            // This search runs before the IllegalPkt check, so SignalStrength can change even when
            // VRECT ends up Invalid.
            if (pingAftIllegal != null)
                SignalStrength = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.SIG_STR && x.dStartTime > pingAftIllegal.dStopTime);
            // If ValidateSubTest found no illegal packet, VRECT is recorded as Invalid, not measured.
            if (IllegalPkt == null)
            {
                vrect.UpdateTestResult(TestResult.Invalid);
                vrect.UpdateTestDesc("Illegal data packet not found, unable to measure VRECT");
                _testobj.AddTest(vrect, true);
                return;
            }
            // Same query as the voltage-drop search in ValidateSubTest; a null result is passed on
            // as is.
            var msgClk_Exit = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSER_BEFORERST && x.dStartTime > IllegalPkt.dStopTime && x.voltRegulationVal_mV <= coilVoltagedrop);
            ObjComm.obj_MPPhelper.VrectMeasurementDuringRestart(msgClk_Exit, SignalStrength, vrect, tterminate, 0.011);
            _testobj.AddTest(vrect, true);
        }

        /// <summary>
        /// Maps the subtest number to the packet type under test. The order of IP_CLK_EX_CLK_SUB01
        /// to SUB13 differs from the cloak-exit helper's mapping.
        /// </summary>
        MsgType illegalPacketBasedOnEnum(int testCaseID)
        {
            switch (testCaseID)
            {
                // A subtest ID of 0 selects SIG_STR instead of falling through to UNDEF, so
                // ValidateSubTest goes on to the phase lookup.
                case 0: return MsgType.SIG_STR;
                //IllegalPacket_01 
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB01: return MsgType.CPX_DATA_PKT;
                //IllegalPacket_02
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB02: return MsgType.IPP_SDP__SETUP;
                //IllegalPacket_03
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB03: return MsgType.IPP__CKD;

                //IllegalPacket_04
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB04: return MsgType.LP_DATA_PKT;
                //IllegalPacket_05
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB05: return MsgType.NEGO_DATA_PKT;
                //IllegalPacket_06
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB06: return MsgType.IPP_SDP__IDENT;

                //IllegalPacket_07
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB07: return MsgType.RPP__CFG;
                //IllegalPacket_08
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB08: return MsgType.RPP__DAT;
                //IllegalPacket_09
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB09: return MsgType.RPPX_DAT;
                //IllegalPacket_10
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB10: return MsgType.UHB_DATA_PKT;

                //IllegalPacket_11
                case (int)IllegalPktEnum.IP_CLK_EX_CLK_SUB11: return MsgType.IPP_SDP__UHBX_DATA_PKT;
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
