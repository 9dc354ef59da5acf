/*
 * Checks how a power transmitter reacts when the tester sends an illegal data packet during MPP
 * power transfer, then measures the restart that follows. ValidateSubTest builds the packet
 * configuration for the current sub-test and searches the captured phases in order: power
 * transfer, the illegal packet, power removal, then the next ping. Each verification outcome is
 * added to _testobj. It stores the illegal packet, shutdown, ping and signal-strength messages in
 * fields. ValidateTrestartAftIllegal and ValidateVrect read those fields, so ValidateSubTest must
 * run first on the same instance; otherwise both record NotTested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_CPX_POW_ILLEGAL_PACKET_MPP_Helper
    {
        /// <summary>
        /// Set by ValidateSubTest once the illegal packet is found; while null, the two later
        /// validations report NotTested.
        /// </summary>
        private QIMsg IllegalPkt = null;
        /// <summary>
        /// Filled in ValidateSubTest from the first message of the following ping phase, then
        /// overwritten by ValidateTrestartAftIllegal.
        /// </summary>
        private QIMsg pingAftIllegal = null;
        private QIMsg SignalStrength = null;
        private QIMsg MsgShutdown = null;
        /// <summary>
        /// Upper bound in millivolts for voltage assertions: the first assertion at or below this
        /// level after the illegal packet is taken as the point where power was removed.
        /// </summary>
        private double coilVoltagedrop = 200; // 200 mV
        /// <summary>
        /// Passed unchanged to Validate_tRestartAftIllegal together with coilVoltagedrop.
        /// </summary>
        private double coilVoltageLimit = 7000;
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }

        /// <summary>
        /// The flag is passed through to Validate_Tterminate. The returned value is never changed
        /// from false; callers get the outcomes from the results added to _testobj.
        /// </summary>
        public bool ValidateSubTest(bool isCoilVoltPkpk = false)
        {
            bool qiTestRst = false;
            try
            {
                // The first byte of the configuration selects the packet type to look for; a
                // single 0x00 means the sub-test ID matched no configuration.
                var illegalPktBytes = illegalPacketConfigurationBasedOnEnum((int)EnumHelper.GetSubTestIDFromENUM(_testCase.TestCaseEnum));

                // For an unmatched sub-test, no result is added and the method returns false.
                if (illegalPktBytes[0] != 0x00)
                {
                    MsgType expectedMsgType;
                    QITestResult mppFullPhase = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify DUT proceeds to full MPP mode", 1);
                    // 0x81 is the one first byte that is not cast straight to MsgType; it maps to
                    // Invalid_Checksum_Packet.
                    if (illegalPktBytes[0] == 0x81)
                        expectedMsgType = MsgType.Invalid_Checksum_Packet;
                    else
                        expectedMsgType = (MsgType)illegalPktBytes[0];
                    QITestResult mppPkt = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify - " + EnumHelper.GetEnumDescription(expectedMsgType, true) + " illegal data packet", 2);
                    QITestResult switchOff = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify DUT removed power signal", 3);

                    QITestResult powAftIllegal = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true), 3);

                    //find the phase... 9,10,0 and expectedPhase in rev3 =9
                    Phase_Type expectedPhase = ObjComm.obj_MPPhelper.expectedPhaseBasedOnIllegal(expectedMsgType);
                    // When the helper maps the packet type to Phase_Type.IllegalPacket, the whole
                    // check is skipped and no result is recorded.
                    if (expectedPhase != Phase_Type.IllegalPacket) {
                        // Searches from phase index 0 for a power transfer phase containing
                        // PTx_ControlError; its index becomes the lower bound for the illegal
                        // packet search.
                        QIPhaseControl _230Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, 0, 0, MsgType.PTx_ControlError, 0);
                        if (_230Phase != null)
                        {
                            // Starting at _230Phase.index means only an illegal packet after power
                            // transfer began can match.
                            QIPhaseControl illegalPacketPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, expectedPhase, _230Phase.index, 0, expectedMsgType, 0);
                            if (illegalPacketPhase != null)
                            {
                                QIMsg illegalPktMsg = illegalPacketPhase.qIMsgs.Find(x => x.msgType == expectedMsgType);
                                if (illegalPktMsg != null)
                                {
                                    mppPkt.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mppPkt, illegalPktMsg, "");
                                    // Kept for ValidateTrestartAftIllegal and ValidateVrect, which
                                    // time their measurements from this packet.
                                    IllegalPkt = illegalPktMsg;  
                                    _testobj.AddTest(mppPkt, true);

                                    // The power removal phase is searched only after the illegal
                                    // packet's phase, so an earlier switch-down cannot match.
                                    QIPhaseControl switchDownPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerRemoval, illegalPacketPhase.index, 0, MsgType.PTx_SwitchDownCommand, 0);
                                    if (switchDownPhase != null)
                                    {
                                        MsgShutdown = switchDownPhase.qIMsgs.Find(x => x.msgType == MsgType.PTx_SwitchDownCommand);
                                        // Takes the last packet of the expected type that starts
                                        // before the shutdown; timing is measured from the latest
                                        // illegal packet rather than the first. If none exists,
                                        // Last throws and the catch below logs it.
                                        QIMsg illegalPacket = QiPktData.qIMsgs.FindAll(x => x.msgType == expectedMsgType && x.dStartTime < MsgShutdown.dStartTime).Last();
                                        switchOff.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(switchOff, MsgShutdown, "DUT removed power signal after an illegal packet.");
                                        _testobj.AddTest(switchOff, true); 

                                        // First coil power capability report that starts after the
                                        // illegal packet.
                                        QIMsg powProperty = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.PTx_Asserted_COILPWR_Capability && x.dStartTime > illegalPacket.dStartTime);
                                        // First voltage assertion after the illegal packet ends
                                        // whose regulation value is at or below 200 mV. It can be
                                        // null, and it is passed on as found.
                                        AssersionMsg tremove = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PTx_Assertion_Voltage && x.dStartTime > illegalPacket.dStopTime && x.voltRegulationVal_mV <= coilVoltagedrop);
                                        ObjComm.obj_MPPhelper.Validate_Tterminate(powAftIllegal, _testCase.m_MeasurementObj, isCoilVoltPkpk, illegalPacket, tremove, powProperty, MsgShutdown);
                                        
                                        _testobj.AddTest(powAftIllegal, true);
                                        // The ping phase is searched after the switch-down phase,
                                        // so it is the restart ping that follows removal.
                                        QIPhaseControl phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.SSapInitialPing, switchDownPhase.index, 0, MsgType.PTx_DigitalPing, 0);
                                        if(phase!=null)
                                        pingAftIllegal = phase.qIMsgs.First();

                                        // Signal strength must start after pingAftIllegal stops,
                                        // so it is tied to that same restart ping.
                                        QIPhaseControl phase2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.SSapInitialPing, switchDownPhase.index, 0, MsgType.Signal_Strength, 0);
                                        if (phase2 != null)
                                        SignalStrength = phase2.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > pingAftIllegal.dStopTime);
                                    }
                                    else
                                    {
                                        // A missing power removal phase fails the switch-off
                                        // check, and t_terminate is not measured.
                                        switchOff.UpdateTestResult(TestResult.FAIL);
                                        switchOff.UpdateTestDesc("PTx did not remove power signal after an illegal packet", -1);
                                        _testobj.AddTest(switchOff, true);
                                    }
                                }
                                else
                                {
                                    // The packet phase exists but holds no message of the expected
                                    // type, so the result is NotTested rather than FAIL.
                                    mppPkt.UpdateTestResult(TestResult.NotTested);
                                    mppPkt.UpdateTestDesc("Tester did not send illegal packet, verify setup and rerun.", -1);
                                    _testobj.AddTest(mppPkt, true);
                                }
                            }
                            else
                            {
                                mppPkt.UpdateTestResult(TestResult.NotTested);
                                mppPkt.UpdateTestDesc("Tester did not send illegal packet, verify setup and rerun.", -1);
                                _testobj.AddTest(mppPkt, true);
                            }
                        }
                        else
                        {
                            // Without a power transfer phase, only the mppFullPhase result is
                            // recorded; mppPkt and the later checks are never added.
                            mppFullPhase.UpdateTestResult(TestResult.NotTested);
                            mppFullPhase.UpdateTestDesc("PTx did not enter MPP Power transfer phase, verify setup & rerun ", -1);
                            _testobj.AddTest(mppFullPhase, true);
                        }
                    }

                }

            }
            catch (Exception e)
            {
                
                // Any exception ends validation at that step; results already added stay in
                // _testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, _testCase.TestId + " --> ValidateSubtest()" + e?.ToString());


            }
            return qiTestRst;
        }

        /// <summary>
        /// Requires IllegalPkt from ValidateSubTest and always adds exactly one tRestart result.
        /// </summary>
        public void ValidateTrestartAftIllegal()
        {
            QITestResult tRestart = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify trestart_after_illegal", 7);
            if (IllegalPkt != null)
            {
                // 19 / 1000.0 gives 0.019 as a double; written as 19 / 1000 the integer division
                // would give 0.
                pingAftIllegal = ObjComm.obj_MPPhelper.GetNextValidPingWithPingIntervalduration(QiPktData.qIMsgs, IllegalPkt, 19 / 1000.0);
                ObjComm.obj_MPPhelper.Validate_tRestartAftIllegal(QiPktData.FWassersionMsgs, IllegalPkt, coilVoltagedrop, coilVoltageLimit, tRestart, pingAftIllegal);
            }
            else
            {
                tRestart.UpdateTestResult(TestResult.NotTested);
                tRestart.UpdateTestDesc("Illegal data packet not found, unable to measure trestart_after_illegal", -1); 
            }
            _testobj.AddTest(tRestart, true);
        }

        /// <summary>
        /// Measures VRECT during the restart between the voltage drop after the illegal packet and
        /// the next signal strength packet.
        /// </summary>
        public void ValidateVrect()
        {
            QITestResult vRect = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify VRECT", 8);
            // 11 + 8 gives a period of 19.
            double TestPeriod = 11 + 8;  //ping and ID
            // If ValidateSubTest did not find a packet, the result is recorded as not tested.
            if (IllegalPkt == null)
            {
                vRect.UpdateTestResult(TestResult.NotTested);
                vRect.UpdateTestDesc("Illegal data packet not found, unable to measure VRECT", -1);
                _testobj.AddTest(vRect, true);
                return;
            }
            // Same search as in ValidateSubTest: the first assertion after the illegal packet ends
            // whose value is at or below coilVoltagedrop.
            AssersionMsg changeVoltCtrl = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PTx_Assertion_Voltage && x.dStartTime > IllegalPkt.dStopTime && x.voltRegulationVal_mV <= coilVoltagedrop);
            if (pingAftIllegal != null)
                SignalStrength = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > pingAftIllegal.dStopTime);
            ObjComm.obj_MPPhelper.VrectMeasurementDuringRestart(changeVoltCtrl, SignalStrength, vRect, TestPeriod, 0.011);
            _testobj.AddTest(vRect, true);
        }

        /// <summary>
        /// Returns a new list for each call: a fixed byte sequence for each known
        /// Power_Transfer_Illegal_Packet ID, or [0x00] for any other ID.
        /// </summary>
        private List<byte> illegalPacketConfigurationBasedOnEnum(int testCaseID)
        {
            List<byte> guiSettingCfg = new List<byte>();
            if (testCaseID == (int)Power_Transfer_Illegal_Packet.Wrong_SRQ_CFG_Key)
            {
                // illegal packet1 configuration (Length 2)
                guiSettingCfg.Add(0x03);
                guiSettingCfg.Add(0xFF);

            }
            else if (testCaseID == (int)Power_Transfer_Illegal_Packet.Send_Packet_NOT_SENT_In_Negotiation)
            {
                // illegal packet2 configuration (Length 4)
                guiSettingCfg.Add(0x31);
                guiSettingCfg.Add(0xFF);
                guiSettingCfg.Add(0xFF);
                guiSettingCfg.Add(0xFF);

            }
            else if (testCaseID == (int)Power_Transfer_Illegal_Packet.Invalid_Protocol_Version)
            {
                // illegal packet3 configuration (Length 2)
                guiSettingCfg.Add(0x04);
                guiSettingCfg.Add(0xFF);
            }
            else if (testCaseID == (int)Power_Transfer_Illegal_Packet.Invalid_Manufacturer_Code)
            {
                // illegal packet4 configuration (Length 2)
                guiSettingCfg.Add(0x01);
                guiSettingCfg.Add(0xFF);
            }
            else if (testCaseID == (int)Power_Transfer_Illegal_Packet.Invalid_Basic_DeviceID)
            {
                // illegal packet5 configuration (Length 8)
                guiSettingCfg.Add(0x71);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
            }
            else if (testCaseID == (int)Power_Transfer_Illegal_Packet.Invalid_Checksum)
            {
                // illegal packet6 configuration (Length 9)
                guiSettingCfg.Add(0x81);
                guiSettingCfg.Add(0xFE);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
            }
            else if (testCaseID == (int)Power_Transfer_Illegal_Packet.Invalid_COUT_Key)
            {
                // illegal packet7 configuration (Length 2)
                guiSettingCfg.Add(0x06);
                guiSettingCfg.Add(0x10);

            }
            else if (testCaseID == (int)Power_Transfer_Illegal_Packet.Invalid_PID)
            {
                // illegal packet8 configuration (Length 6)
                guiSettingCfg.Add(0x51);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
                guiSettingCfg.Add(0x10);
            }
            else
                guiSettingCfg.Add(0x00);

            return guiSettingCfg;
        }
    }
}
