/*
 * Checks a PTx's reaction to an illegal packet sent during 360kHz MPP negotiation, using captured
 * Qi messages and firmware assertions. The sub-test ID picks which illegal packet type to look
 * for. ValidateSubTest walks the capture in order: the SRQ/freqsel and SRQ/en requests with their
 * ACKs, the 128kHz communication phase with its EPT, the negotiation phase holding the illegal
 * packet, and then the termination. Along the way it stores the illegal packet and the shutdown in
 * instance fields. ValidateTrestartAftIllegal, ValidatefoptAftIllegal and ValidateVrect read those
 * fields, and ValidateVrect also reads the ping stored by ValidateTrestartAftIllegal, so callers
 * must run ValidateSubTest first and ValidateTrestartAftIllegal before ValidateVrect.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_CPX_NEG_ILL_360kHz_MPP_Helper
    {
        /// <summary>
        /// Set by ValidateSubTest once the illegal packet is found. It stays null otherwise, and
        /// the later validators then report NotDone.
        /// </summary>
        QIMsg IllegalPkt = null;
        /// <summary>
        /// The first Shutdown message that starts after the illegal packet ends.
        /// ValidatefoptAftIllegal uses it as its reference point.
        /// </summary>
        QIMsg MsgShutdown = null;
        /// <summary>
        /// The ping found by ValidateTrestartAftIllegal. ValidateVrect uses it to locate the next
        /// Signal_Strength message.
        /// </summary>
        QIMsg pingAftIllegal = null;
        /// <summary>
        /// A field rather than a local, so it keeps its value between ValidateVrect calls when no
        /// ping is available.
        /// </summary>
        QIMsg SignalStrength = null;
        /// <summary>
        /// Compared against voltRegulationVal_mV with &lt;=, so any Voltmatch_Started assertion at
        /// or below 200 mV counts as the coil voltage having dropped.
        /// </summary>
        double coilVoltagedrop = 200;
        /// <summary>
        /// Passed with coilVoltagedrop into Validate_tRestartAftIllegal as the upper coil voltage
        /// bound in mV.
        /// </summary>
        double coilVoltageLimit = 7000;

        public QI_TesterCommCfg ObjComm { get; set; }

        public QIvalidationhelper QiPktData { get; set; }

        public TestCaseDetails _testCase { get; set; }

        public QITestResult _testobj { get; set; }

        /// <summary>
        /// Records each sub-check as a numbered QITestResult on _testobj, from 1 for the frequency
        /// request to 4 for termination timing. Each missing prerequisite adds a NotDone result
        /// with a description and skips the checks nested under it. The returned flag is never set
        /// to true, so outcomes are read from _testobj, not from the return value. isCoilVoltPkpk
        /// is only forwarded to Validate_Tterminate.
        /// </summary>
        public bool ValidateSubTest(bool isCoilVoltPkpk = false)
        {
            bool res = false;
            try
            {

                // For example, sub-test ID 17 maps to MPP_PowerControl_15W. An ID outside 14–27
                // yields InValid, and then no result at all is added.
                MsgType illegalPkt = illegalPacketBasedOnEnum(_testCase.TestCaseEnum.GetSubTestIDFromENUM());

                if (illegalPkt != MsgType.InValid)
                {
                    QITestResult qITestResultPreferedFrequency = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PRx requesting 360kHz operating frequency in SRQ/freqsel packet", 1);

                    QITestResult qitestresultsrqfreqsel = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PRx requesting 360kHz operating frequency in SRQ/en packet", 1);
                    QITestResult qitestresulteptrep = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep packet", 1);
                    QITestResult qitestresultnegphase = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering negotiation phase", 2);

                    QITestResult qitestresultillegal = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify illegal packet " + illegalPkt.GetEnumDescription(true), 3);
                    QITestResult qitestresultTerminate = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of voltage drop from illegal to shutdown packet", 4);

                    // The illegal packet type decides which phase it should appear in.
                    // NonCompliantData makes the method add nothing and return.
                    Phase_Type expectedPhase = ObjComm.obj_MPPhelper.expectedPhaseBasedOnIllegal(illegalPkt);

                    if (expectedPhase != Phase_Type.NonCompliantData)
                    {
                        QIPhaseControl expectedPingphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_360kHz);

                        if (expectedPingphase != null)
                        {
                            // Takes the last SRQFreqSel data packet within the ping phase's
                            // messages. The 240 argument is interpreted inside
                            // GetExpectedLastQIMessage.
                            QIMsg srqfrqsel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(expectedPingphase.qIMsgs, MsgType.DataPkt, MsgDecodedEnum.SRQFreqSel, 240);

                            if (srqfrqsel != null)
                            {
                                QIMsgElement element = srqfrqsel.iMsgElements.GetMsgElement(MsgDecodedEnum.FedPrefFrequency);
                                // A FedPrefFrequency value of 1 is accepted as the 360kHz request.
                                // Any other value ends the chain with the "preferred frequency"
                                // NotDone result.
                                if (element.ParamValue == 1)
                                {
                                    QIMsg srqfrqselrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(expectedPingphase.qIMsgs, srqfrqsel, MsgDecodedEnum.AckPkt);
                                    if (srqfrqselrsp != null)
                                    {
                                        // A response that is not an ACK records NotDone, but
                                        // checking still carries on to the SRQ/en packet.
                                        if (srqfrqselrsp.msgType != MsgType.ACK)
                                        {
                                            qITestResultPreferedFrequency.UpdateTestResult(TestResult.NotDone);
                                            qITestResultPreferedFrequency.UpdateTestDesc("Ack response for SRQ/freqsel packet was not found. Verify setup and rerun.");
                                            _testobj.AddTest(qITestResultPreferedFrequency);
                                        }
                                        // Same lookup as for SRQ/freqsel, with 0 in place of 240.
                                        // What each argument selects is decided by
                                        // GetExpectedLastQIMessage.
                                        QIMsg srqen = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(expectedPingphase.qIMsgs, MsgType.DataPkt, MsgDecodedEnum.SRQFreqSel, 0);
                                        if(srqen != null)
                                        {
                                            QIMsg srqenrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(expectedPingphase.qIMsgs, srqen, MsgDecodedEnum.AckPkt);
                                            if(srqenrsp != null)
                                            {
                                                if (srqenrsp.msgType != MsgType.ACK)
                                                {
                                                    qitestresultsrqfreqsel.UpdateTestResult(TestResult.NotDone);
                                                    qitestresultsrqfreqsel.UpdateTestDesc("Ack response for SRQ/en packet was not found. Verify setup and rerun.");
                                                    _testobj.AddTest(qitestresultsrqfreqsel);
                                                }
                                                // Searches for the 128kHz communication phase
                                                // starting from the ping phase's index. Its outcome
                                                // only affects the EPT result and does not stop the
                                                // checks that follow.
                                                QIPhaseControl communication128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_TPR_CommunicationAt128kHz, expectedPingphase.index);

                                                if (communication128 != null)
                                                {
                                                    QIMsg expectedEPT = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(communication128, MsgType.EndPowerTransferConfiguration, 1);

                                                    if (expectedEPT == null)
                                                    {

                                                        qitestresulteptrep.UpdateTestResult(TestResult.NotDone);
                                                        qitestresulteptrep.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                                                        _testobj.AddTest(qitestresulteptrep);
                                                    }
                                                }
                                                else
                                                {

                                                    qitestresulteptrep.UpdateTestResult(TestResult.NotDone);
                                                    qitestresulteptrep.UpdateTestDesc("128kHz PT phase was not found. Verify setup and rerun.");
                                                    _testobj.AddTest(qitestresulteptrep);
                                                }

                                                // Finds a Ping_360kHz phase after the first one. Its
                                                // index anchors both the illegal-packet search and
                                                // the termination search.
                                                QIPhaseControl negphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_360kHz, expectedPingphase.index);
                                                if(negphase != null)
                                                {

                                                    int index = negphase.index;
                                                    // When the illegal packet is expected in the ping
                                                    // phase itself, the search restarts from the
                                                    // original ping phase index. For example, if
                                                    // expectedPingphase.index is 3 and negphase.index is
                                                    // 7, the search starts at 3 instead of 7.
                                                    if (expectedPhase == Phase_Type.Ping_360kHz)
                                                    {
                                                        index = expectedPingphase.index; 
                                                    }
                                                    // The illegal packet type is passed along so the
                                                    // phase lookup can pick the phase that contains it.
                                                    QIPhaseControl negotiationphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, expectedPhase, index, 0, illegalPkt);
                                                    if(negotiationphase != null)
                                                    {
                                                        

                                                        QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(negotiationphase, illegalPkt, 1);
                                                        // The result is set to PASS before the mapping call
                                                        // adds the packet and its start time to the
                                                        // description.
                                                        qitestresultillegal.UpdateTestResult(TestResult.PASS);

                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qitestresultillegal, Illegal_Pkt, "Tester initiated illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime) + ".");
                                                        // Stored for ValidateTrestartAftIllegal and
                                                        // ValidateVrect.
                                                        IllegalPkt = Illegal_Pkt;
                                                        _testobj.AddTest(qitestresultillegal);

                                                        // Looks for a TerminatePT_ILL_CMDTimeOut phase
                                                        // holding a Shutdown, counted from the second 360kHz
                                                        // ping phase.
                                                        QIPhaseControl TerminationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TerminatePT_ILL_CMDTimeOut, negphase.index,0, MsgType.Shutdown,0);

                                                        if (TerminationPhase != null)
                                                        {

                                                            // List.Find returns the first match in capture
                                                            // order, or null. So these three are the earliest
                                                            // shutdown, coil peak-voltage reading and sub-200 mV
                                                            // voltage-match assertion after the illegal packet.
                                                            // Shutdown and voltage drop are measured from the
                                                            // packet's stop time; the coil reading is measured
                                                            // from its start time.
                                                            MsgShutdown = QiPktData.qIMsgs.Find(x => x.dStartTime > Illegal_Pkt.dStopTime && x.msgType == MsgType.Shutdown);
                                                            QIMsg VoltageCoilPower = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.CoilPwr_VPeak && x.dStartTime > Illegal_Pkt.dStartTime);
                                                            AssersionMsg coilVoltdrop = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Voltmatch_Started && x.dStartTime > Illegal_Pkt.dStopTime && x.voltRegulationVal_mV <= coilVoltagedrop);

                                                            // Any of the three looked-up messages may be null
                                                            // here, and Validate_Tterminate receives them as
                                                            // they are.
                                                            ObjComm.obj_MPPhelper.Validate_Tterminate(qitestresultTerminate, _testCase.m_MeasurementObj, isCoilVoltPkpk, Illegal_Pkt, coilVoltdrop, VoltageCoilPower, MsgShutdown);

                                                            _testobj.AddTest(qitestresultTerminate);
                                                        }
                                                        else
                                                        {

                                                            // This is the only branch that records FAIL rather
                                                            // than NotDone. A missing termination phase means
                                                            // the PTx kept powering after the illegal packet.
                                                            qitestresultTerminate.UpdateTestResult(TestResult.FAIL);

                                                            qitestresultTerminate.UpdateTestDesc("PTx did not remove the power signal after an illegal packet");

                                                            _testobj.AddTest(qitestresultTerminate);
                                                        }


                                                    }
                                                    else
                                                    {
                                                        // The packet type from the sub-test ID was not found
                                                        // in the expected phase. Because of this, IllegalPkt
                                                        // stays null and the later validators report
                                                        // NotDone.
                                                        qitestresultillegal.UpdateTestResult(TestResult.NotDone);
                                                        qitestresultillegal.UpdateTestDesc("Illegal data packet was not found. Verify setup and rerun.");
                                                        _testobj.AddTest(qitestresultillegal);
                                                    }
                                                }
                                                else
                                                {
                                                    qitestresultnegphase.UpdateTestResult(TestResult.NotDone);
                                                    qitestresultnegphase.UpdateTestDesc("PTx did not enter negotiation phase at 360kHz. Verify setup and rerun.");
                                                    _testobj.AddTest(qitestresultnegphase);
                                                }
                                            }
                                            else
                                            {
                                                qitestresultsrqfreqsel.UpdateTestResult(TestResult.NotDone);
                                                qitestresultsrqfreqsel.UpdateTestDesc("Response for SRQ/en packet was not found. Verify setup and rerun.");
                                                _testobj.AddTest(qitestresultsrqfreqsel);
                                            }
                                        }
                                        else
                                        {
                                            qitestresultsrqfreqsel.UpdateTestResult(TestResult.NotDone);
                                            qitestresultsrqfreqsel.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                            _testobj.AddTest(qitestresultsrqfreqsel);
                                        }
                                    }
                                    else
                                    {
                                        qITestResultPreferedFrequency.UpdateTestResult(TestResult.NotDone);
                                        qITestResultPreferedFrequency.UpdateTestDesc("Response for SRQ/freqsel packet was not found. Verify setup and rerun.");
                                        _testobj.AddTest(qITestResultPreferedFrequency);
                                    }
                                }
                                else
                                {
                                    qITestResultPreferedFrequency.UpdateTestResult(TestResult.NotDone);
                                    qITestResultPreferedFrequency.UpdateTestDesc("Preferred frequency was not set to 360kHz in SRQ/freqsel packet. Verify setup and rerun.");
                                    _testobj.AddTest(qITestResultPreferedFrequency);
                                }
                            }
                            else
                            {
                                qITestResultPreferedFrequency.UpdateTestResult(TestResult.NotDone);
                                qITestResultPreferedFrequency.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                                _testobj.AddTest(qITestResultPreferedFrequency);
                            }
                        }
                        else
                        {
                            qITestResultPreferedFrequency.UpdateTestResult(TestResult.NotDone);
                            qITestResultPreferedFrequency.UpdateTestDesc("Negotiation phase sequence was not found. Verify setup and rerun.");
                            _testobj.AddTest(qITestResultPreferedFrequency);

                        }
                    }
                }


            }catch(Exception ex)
            {
                // Logs the test ID and the full exception. Results already added to _testobj
                // before the exception are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.App, _testCase.TestId + " --> ValidateSubtest()" + ex);
            }


            return res;

        }

        /// <summary>
        /// Adds result 5 on every call. Without a stored illegal packet, that result is NotDone.
        /// </summary>
        public void ValidateTrestartAftIllegal()
        {
            QITestResult QITestTrestartAftIllegal = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify trestart_after_illegal", 5);

            if (IllegalPkt != null)
            {

                // Searches the capture for the next valid ping after the illegal packet, using the
                // 0.019 interval argument. The ping is stored in a field because ValidateVrect
                // needs it too.
                pingAftIllegal = ObjComm.obj_MPPhelper.GetNextValidPingWithPingIntervalduration(QiPktData.qIMsgs, IllegalPkt, 0.019);

                // Passes both voltage thresholds so the helper can bracket the restart interval
                // using the firmware assertions.
                ObjComm.obj_MPPhelper.Validate_tRestartAftIllegal(QiPktData.FWassersionMsgs, IllegalPkt, coilVoltagedrop, coilVoltageLimit, QITestTrestartAftIllegal, pingAftIllegal);

            }
            else
            {

                QITestTrestartAftIllegal.UpdateTestResult(TestResult.NotDone);

                QITestTrestartAftIllegal.UpdateTestDesc("Illegal data packet not found, unable to measure trestart_after_illegal");
            }
            _testobj.AddTest(QITestTrestartAftIllegal);
        }

        /// <summary>
        /// Adds result 6 without checking MsgShutdown. Whatever ValidateSubTest left in it,
        /// including null, is passed straight to validatefopDuringRestart.
        /// </summary>
        public void ValidatefoptAftIllegal()
        {
            QITestResult QITestresultfoptAftIllegal = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify operating frequency", 6);

            // Passes 127.5 and 128.5 as the accepted operating-frequency limits during the restart
            // after shutdown.
            ObjComm.obj_MPPhelper.validatefopDuringRestart(MsgShutdown, QITestresultfoptAftIllegal, QiPktData.FWassersionMsgs, 127.5, 128.5);

            _testobj.AddTest(QITestresultfoptAftIllegal);

        }
        
        public void ValidateVrect()
        {
            // Result 7. The 19 and 0.011 values below are handed to VrectMeasurementDuringRestart.
            QITestResult QITestresultVrectDuringRestart = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify VRECT", 7);

            double VRECT = 19;
            // If ValidateSubTest never found the illegal packet, the result is reported as NotDone.
            if (IllegalPkt == null)
            {
                QITestresultVrectDuringRestart.UpdateTestResult(TestResult.NotDone);
                QITestresultVrectDuringRestart.UpdateTestDesc("Illegal data packet not found, unable to measure VRECT");
                _testobj.AddTest(QITestresultVrectDuringRestart);
                return;
            }
            // The same earliest voltage-drop assertion at or below 200 mV after the illegal packet
            // that ValidateSubTest looks up.
            AssersionMsg coilvoltdrop = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Voltmatch_Started && x.dStartTime > IllegalPkt.dStopTime && x.voltRegulationVal_mV <= coilVoltagedrop);
            // Depends on ValidateTrestartAftIllegal having stored a ping. Without one, the
            // previous SignalStrength value is passed instead.
            if (pingAftIllegal != null)
                SignalStrength = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > pingAftIllegal.dStopTime);
            ObjComm.obj_MPPhelper.VrectMeasurementDuringRestart(coilvoltdrop, SignalStrength, QITestresultVrectDuringRestart, VRECT, 0.011);

            _testobj.AddTest(QITestresultVrectDuringRestart);
        }

        /// <summary>
        /// Maps sub-test IDs 14–27 one-to-one onto the message type expected to carry the illegal
        /// packet. Every other ID falls through to InValid.
        /// </summary>
        private MsgType illegalPacketBasedOnEnum(int testCaseID)
        {

            switch (testCaseID)
            {

                // MPP supported packets

                //Illegal DataControl
                case 14:
                    return MsgType.General_Request_DataControl;

                //Illegal CHOICE for Data In Response - Data Control
                case 15:
                    return MsgType.DataControl_ChoiceOneHot;

                //Illegal DataControlPkt - Different than Configuration Data
                case 16:
                    return MsgType.Configuration_DataControl;

                //Illegal MPP/Power/Control - 15W Power Control
                case 17:
                    return MsgType.MPP_PowerControl_15W;

                //Illegal ModeEntry
                case 18:
                    return MsgType.Mode_Entry;

                //Illegal ModeExit
                case 19:
                    return MsgType.Mode_Exit;

                //Illegal MultiPowerSlot
                case 20:
                    return MsgType.Multi_Power_Slot_NFC_device;

                //Illegal PressSignal
                case 21:
                    return MsgType.Press_Signal;

                //Illegal MSM_ServiceRequest
                case 22:
                    return MsgType.MSM_ServiceRequest;

                //Illegal XID packet
                case 23:
                    return MsgType.Idnetification_Packet;


                // MPP Unsupported Packets

                //Illegal signal strength packet
                case 24:
                    return MsgType.Signal_Strength;

                //Illegal FOD
                case 25:
                    return MsgType.MPP_FOD_Status;

                //Illegal General Request
                case 26:
                    return MsgType.General_Request;

                //Illegal TPP packet in MPP negotiation phase
                case 27:
                    return MsgType.TPPConfigurationPkt;


                default:
                    return MsgType.InValid;
            }
        }

    }

}
