/*
 * Reads one decoded Qi packet record and turns its 128kHz and 360kHz phases into report entries.
 * The entries go into the shared QIHelper.MppReportDataFields, and status and descriptions go onto
 * the test object. Phases are located with GetExpectedQIphase, and the configuration, re-ping and
 * 360kHz phases are tied to the index of the phase found before them. Packets inside a phase are
 * found with GetExpectedQIMessage or GetExpectedLastQIMessage, and replies to them with
 * GetQImessageResponse. Voltages are averages from FWAppObj.FWHost.RTDataManager, and duty cycle
 * and frequency come from SystemState assertion messages. Two values carry state across phases:
 * the RepPing value from the 128kHz negotiation and the power-transfer packet both feed the later
 * re-ping timing check.
 */
using System;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;
using ElteNor;
using static AppFrameWork.StaticHelpers;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Checks one recorded run in fixed order: 128kHz ping, configuration, negotiation, power
        /// transfer, re-ping at 360kHz, 360kHz ID and configuration, and 360kHz negotiation. A
        /// missing phase returns false at once and leaves the later report fields unset. A missing
        /// packet or measurement inside a phase only marks the result Check, adds a description and
        /// goes on. Any exception marks the result Check and the method returns false.
        /// </summary>
        public bool ValidateMPP_Default_Sequence_DataFields(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            try
            {
                // The run is marked in process before any check. Gaps found later only move it to
                // Check. This method never sets a passing result itself, so a record with no gaps
                // leaves in_process as the only result set here, and success is signalled by the
                // true return.
                testobj.UpdateTestResult(TestResult.in_process);
                // Holds the RepPing value read in the 128kHz negotiation phase for the re-ping
                // timing check in the re-ping phase. It stays 0 when the SRQ/rep packet or its
                // RepPing element is missing. The expected delay and its tolerance are then both
                // 0, so only a gap of exactly zero would pass.
                double CPBitVal = 0;

                // This first phase lookup passes 0 as its third argument. The index of the phase
                // it returns is then passed to the configuration lookup, which ties that search to
                // this phase.
                QIPhaseControl qiPhase_128k = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PingAndCFGFull, 0, 0, MsgType.DataPow640mW, 0);

                // Assigned only in the configuration block, from the first SystemState assertion
                // without "Depth" that follows the configuration start message.
                AssersionMsg mFreq = null;

                // Most report entries are a value text followed by ",Pass" or ",Fail", so the
                // verdict is the part after the last comma. A few entries are a bare "NA" with no
                // verdict at all.
                string MppRptDataFieldPassIndictor = ",Pass";
                string MppRptDataFieldFailIndictor = ",Fail";
                if (qiPhase_128k != null)
                {
                    // List Find returns the first DigitalPing message in the ping phase, or null.
                    // This variable is also read inside the lambda on the SystemState search
                    // below, so that search depends on this lookup.
                    QIMsg msgPing128k = qiPhase_128k.qIMsgs.Find(x => x.msgType == MsgType.DigitalPing);
                    if (msgPing128k != null)
                    {
                        // Averages the rectified voltage channel over a window that starts 0.03
                        // after the ping's start time and spans 0.002, on the same time axis as
                        // the message timestamps.
                        double pVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, msgPing128k.dStartTime + 0.03, 0.002, "");
                        // The 0.6 offset is added before the range test, so both the verdict and
                        // the formatted text include it. For example, a reading of 4.5 becomes 5.1
                        // and passes, while a reading of 19.9 becomes 20.5 and fails.
                        pVrect += 0.6;
                        // Both bounds are inclusive: 5.0 and 20.4 after the offset still pass.
                        if (pVrect >= 5 && pVrect <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CE_VRECT, StaticHelpers.FormatVolt(pVrect, Units.VOLTS, 3).ToString() + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CE_VRECT, StaticHelpers.FormatVolt(pVrect, Units.VOLTS, 3).ToString() + MppRptDataFieldFailIndictor);
                    }
                    else
                    {
                        // A missing ping does not stop validation. The lambda in the next search
                        // then matches nothing, so the duty and 128kHz frequency checks also mark
                        // Check. One missing ping therefore produces three descriptions.
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("Ping at 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    // Takes the first SystemState assertion whose description lacks "Depth" and
                    // whose iMsgInd lies after the ping. The null test inside the lambda makes
                    // every element fail when no ping was found, so Find returns null instead of
                    // reading the index of a null message.
                    AssersionMsg mX_id128k = QIPktData.FWassersionMsgs.Find(x => msgPing128k != null && x.msgType == MsgType.SystemState && !(x.MsgDesc.Contains("Depth")) && x.iMsgInd > msgPing128k.iMsgInd);
                    if (mX_id128k != null)
                    {
                        // The same assertion supplies both this duty value and the 128kHz
                        // frequency checked below, so the two readings come from one state report.
                        double X_dutyPpos = mX_id128k.dutyCycle;
                        // The lower bound is exclusive and the upper bound inclusive. A duty of 0
                        // fails, 50 passes and 50.5 fails. The text uses the default double
                        // formatting followed by "%".
                        if (X_dutyPpos > 0 && X_dutyPpos <= 50)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.X_ID_Res, X_dutyPpos.ToString() + "%" + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.X_ID_Res, X_dutyPpos.ToString() + "%" + MppRptDataFieldFailIndictor);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("Start phase duty estimate was not found, Verify setup and rerun", -1);
                    }

                    // The null test is repeated so that a missing assertion adds a second Check
                    // description, this one naming the frequency measurement.
                    if (mX_id128k != null)
                    {
                        // The pass window is 126 to 129 inclusive. The "###.##" format rounds to
                        // two decimals and drops trailing zeros: 127.456 gives "127.46" and 128.0
                        // gives "128". A value of exactly zero gives an empty string, so the entry
                        // reads "kHz,Fail".
                        if (mX_id128k.F_operatingFreq_kHz >= 126 && mX_id128k.F_operatingFreq_kHz <= 129)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Freq_128k, mX_id128k.F_operatingFreq_kHz.ToString("###.##") + "kHz" + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Freq_128k, mX_id128k.F_operatingFreq_kHz.ToString("###.##") + "kHz" + MppRptDataFieldFailIndictor);

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("Frequency measurment for 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    // Looks for a DataPow640mW packet with value 1 in the ping phase. Its presence
                    // alone gives "Y,Pass". Absence writes "N,Fail" but does not mark the run
                    // Check.
                    QIMsg msgID128k = GetExpectedPacketfromPhase(qiPhase_128k, MsgType.DataPow640mW, 1);
                    if (msgID128k != null)
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_Pass, "Y" + MppRptDataFieldPassIndictor);
                    else
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_Pass, "N" + MppRptDataFieldFailIndictor);

                    // These three ID fields always receive a bare "NA", with no verdict suffix,
                    // whenever the ping phase exists.
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_major_ver, "NA");
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_MfrCode, "NA");
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_minor_ver, "NA");
                }
                else
                {
                    // Without the ping phase the method returns at once. No configuration,
                    // negotiation, power transfer or 360kHz field is written.
                    testobj.UpdateTestResult(TestResult.Check);
                    testobj.UpdateTestDesc("Full Mode Sequence not found, Verify Setup rerun", -1);
                    return false;
                }

                //Searching Configuration Phase
                QIPhaseControl qIPhase_CFG_128k = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qiPhase_128k.index, 0, MsgType.ConfigCap640mW, 0);

                // The configuration lookup passes the ping phase's index and expects
                // ConfigCap640mW. If it finds nothing, the method returns false with every later
                // field unset.
                if (qIPhase_CFG_128k != null)
                {
                    // Last() throws if the configuration phase has no messages. That exception is
                    // caught by the outer catch and the method returns false with the remaining
                    // fields unset. The SystemState search starts after the last configuration
                    // message, so it reads the state reached once configuration has ended.
                    AssersionMsg mX_cfg128k = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.SystemState && !(x.MsgDesc.Contains("Depth")) && x.iMsgInd > qIPhase_CFG_128k.qIMsgs.Last().iMsgInd);
                    if (mX_cfg128k != null)
                    {
                        // The duty cycle read after configuration must lie between 45 and 55
                        // inclusive. For example, 44.9 fails and 55 passes.
                        double X_dutyCfg = mX_cfg128k.dutyCycle;
                        if (X_dutyCfg >= 45 && X_dutyCfg <= 55)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.X_CFG_RES, X_dutyCfg.ToString() + "%" + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.X_CFG_RES, X_dutyCfg.ToString() + "%" + MppRptDataFieldFailIndictor);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("Final duty estimate was not found, Verify setup and rerun", -1);
                    }

                    // The ID packet is the IDFull640mW message whose NegotiatExt element matches
                    // value 1. Three elements are then read from that single packet.
                    QIMsg msgID128k = GetExpectedQIMessage(qIPhase_CFG_128k.qIMsgs, MsgType.IDFull640mW, MsgDecodedEnum.NegotiatExt, 1);
                    if (msgID128k != null)
                    {
                        QIMsgElement msgCPM = msgID128k.iMsgElements.GetMsgElement(MsgDecodedEnum.CPhaseMax);
                        QIMsgElement msgCTX = msgID128k.iMsgElements.GetMsgElement(MsgDecodedEnum.CPOwrMaxCTX);
                        QIMsgElement msgELN = msgID128k.iMsgElements.GetMsgElement(MsgDecodedEnum.NegotiatExt);
                        // For CPM and CTX, presence is the only test: any value passes. An absent
                        // element writes "NA,Fail" but does not mark the run Check.
                        if (msgCPM != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_CPM, msgCPM.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_CPM, "NA" + MppRptDataFieldFailIndictor);

                        if (msgCTX != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_CTX, msgCTX.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_CTX, "NA" + MppRptDataFieldFailIndictor);

                        // If the ELN element is absent, nothing is written and Check is not set.
                        // If present, it passes only when ParamValue equals exactly 1, so a value
                        // of 0 gives "0,Fail".
                        if (msgELN != null)
                        {
                            if (msgELN.ParamValue == 1)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_ELN, msgELN.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_128k_ELN, msgELN.ParamValue.ToString() + MppRptDataFieldFailIndictor);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("ID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    // Each XID element is written only when present, and always with ",Pass". An
                    // absent element adds neither a Fail entry nor a Check, so the report can lack
                    // some of these tags without any other sign.
                    QIMsg msgXID128k = GetExpectedQIMessage(qIPhase_CFG_128k.qIMsgs, MsgType.XIDFull640mW, MsgDecodedEnum.Minor_Version, (-1));
                    if (msgXID128k != null)
                    {
                        QIMsgElement xidMinVersion = msgXID128k.iMsgElements.GetMsgElement(MsgDecodedEnum.Minor_Version);
                        if (xidMinVersion != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XID_128k_Tag44, xidMinVersion.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                        QIMsgElement xidMajVersion = msgXID128k.iMsgElements.GetMsgElement(MsgDecodedEnum.Major_Version);
                        if (xidMajVersion != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XID_128k_Tag45, xidMajVersion.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                        QIMsgElement xidCharCode = msgXID128k.iMsgElements.GetMsgElement(MsgDecodedEnum.CharacterId_Code);
                        // The character code is reported from DecodedVal, while every other XID
                        // element here uses ParamValue.
                        if (xidCharCode != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XID_128k_Tag46, xidCharCode.DecodedVal.ToString() + MppRptDataFieldPassIndictor);
                        QIMsgElement xidRx0 = msgXID128k.iMsgElements.GetMsgElement(MsgDecodedEnum.IdMaxPow);
                        if (xidRx0 != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XID_128k_Tag48, xidRx0.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                        QIMsgElement xidAmpEst = msgXID128k.iMsgElements.GetMsgElement(MsgDecodedEnum.UserLoadPwr);
                        if (xidAmpEst != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XID_128k_Tag49, xidAmpEst.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                        QIMsgElement xidExtAvail = msgXID128k.iMsgElements.GetMsgElement(MsgDecodedEnum.procPwr);
                        if (xidExtAvail != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XID_128k_Tag4A, xidExtAvail.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("XID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    // First() throws on an empty message list, and the outer catch handles that.
                    // The null test covers only a null element stored at the front of the list.
                    QIMsg startMsg = qIPhase_CFG_128k.qIMsgs.First();
                    if (startMsg != null)
                    {
                        // The window starts 0.002 before the start message's start time and spans
                        // 0.002, so it averages the voltage just ahead of the configuration phase.
                        // The same 0.6 offset and 5 to 20.4 window apply as for the ping reading.
                        double VrectCfg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, startMsg.dStartTime - 0.002, 0.002, "");
                        VrectCfg += 0.6;
                        if (VrectCfg >= 5 && VrectCfg <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_VRECT, StaticHelpers.FormatVolt(VrectCfg, Units.VOLTS, 3).ToString() + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_VRECT, StaticHelpers.FormatVolt(VrectCfg, Units.VOLTS, 3).ToString() + MppRptDataFieldFailIndictor);

                        // The configuration frequency is taken from the first non-Depth
                        // SystemState after the start message. It is checked against the same 126
                        // to 129 kHz window as the ping.
                        mFreq = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.SystemState && !(x.MsgDesc.Contains("Depth")) && x.iMsgInd > startMsg.iMsgInd);
                        if (mFreq != null)
                        {
                            if (mFreq.F_operatingFreq_kHz >= 126 && mFreq.F_operatingFreq_kHz <= 129)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_Freq, mFreq.F_operatingFreq_kHz.ToString("###.##") + "kHz" + MppRptDataFieldPassIndictor);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_Freq, mFreq.F_operatingFreq_kHz.ToString("###.##") + "kHz" + MppRptDataFieldFailIndictor);

                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("Frequency measurment for Conf1 128kHz Sequence was not found, verify setup and rerun", -1);
                        }

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("Configuration phase Start message was not found, Verify setup and Rerun.", -1);
                    }

                    // The same list's last message gives the stop reference. Its voltage window
                    // starts 0.002 after that message's stop time, so it measures just after the
                    // phase. The result is reported as CFG_VRECT_Direct.
                    QIMsg stopMsg = qIPhase_CFG_128k.qIMsgs.Last();
                    if (stopMsg != null)
                    {
                        double VrectCfg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, stopMsg.dStopTime + 0.002, 0.002, "");
                        VrectCfg += 0.6;
                        if (VrectCfg >= 5 && VrectCfg <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_VRECT_Direct, StaticHelpers.FormatVolt(VrectCfg, Units.VOLTS, 3).ToString() + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_VRECT_Direct, StaticHelpers.FormatVolt(VrectCfg, Units.VOLTS, 3).ToString() + MppRptDataFieldFailIndictor);
                    }
                    else
                    {
                        EnumHelper.GetEnumDescription(MPP_ReportDataFields.PT, true);
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("Configuration phase Stop message was not found, Verify setup and Rerun.", -1);
                    }

                    // The configuration packet is the ConfigCap640mW message with value 0. Its
                    // reply is then looked up through GetQImessageResponse, keyed on
                    // CepBitDirection.
                    QIMsg configPkt = GetExpectedQIMessage(qIPhase_CFG_128k.qIMsgs, MsgType.ConfigCap640mW, MsgDecodedEnum.Default, 0);
                    if (configPkt != null)
                    {
                        QIMsg cfgACK = GetQImessageResponse(qIPhase_CFG_128k.qIMsgs, configPkt, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (cfgACK != null)
                        {
                            // Only an MPP_ACK reply counts as Y. Any other reply type, or no reply
                            // at all, writes "N,Fail". Unlike most reply checks in this method, a
                            // missing reply here does not mark the run Check.
                            if (cfgACK.msgType == MsgType.MPP_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG, "Y" + MppRptDataFieldPassIndictor);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG, "N" + MppRptDataFieldFailIndictor);
                        }
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG, "N" + MppRptDataFieldFailIndictor);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("Configuration packet was not found, Verify setup and Rerun.", -1);
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Check);
                    testobj.UpdateTestDesc("Configuration Phase sequence was not found, Verify setup and Rerun.", -1);
                    // Returning here leaves every negotiation, power transfer and 360kHz field
                    // unset.
                    return false;
                }

                //Negotiation Phase
                QIPhaseControl qIPhase_Neg_128k = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.GetRequestPTable, 0);
                // This negotiation lookup passes 0 rather than the configuration phase's index, so
                // it is not tied to the configuration phase. The power transfer lookup below also
                // passes 0.
                if (qIPhase_Neg_128k != null)
                {
                    // The three SetRQ lookups in this phase differ only in their value argument:
                    // 240, 5 and 0. Each uses GetExpectedLastQIMessage with -1 as its last
                    // argument.
                    QIMsg neg_msg_1 = GetExpectedLastQIMessage(qIPhase_Neg_128k.qIMsgs, MsgType.SetRQ, MsgDecodedEnum.Non_v1p0, 240, -1);
                    if (neg_msg_1 != null)
                    {
                        QIMsg negPktAck1 = GetQImessageResponse(qIPhase_Neg_128k.qIMsgs, neg_msg_1, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (negPktAck1 != null)
                        {
                            // Only CmdACK610mW or CmdNAK610mW writes an entry. Any other reply
                            // type leaves CLEARANCE_FORCED absent and sets no Check. The
                            // REP_SRQ_RESP and NEG checks, and the 360kHz reply checks, follow the
                            // same rule.
                            if (negPktAck1.msgType == MsgType.CmdACK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CLEARANCE_FORCED, "ACK" + MppRptDataFieldPassIndictor);
                            else if (negPktAck1.msgType == MsgType.CmdNAK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CLEARANCE_FORCED, "NAK" + MppRptDataFieldFailIndictor);

                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("Response message for SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
                    }

                    QIMsg neg_msg_2 = GetExpectedLastQIMessage(qIPhase_Neg_128k.qIMsgs, MsgType.SetRQ, MsgDecodedEnum.Non_v1p0, 5, -1);
                    if (neg_msg_2 != null)
                    {

                        QIMsgElement msgPing = neg_msg_2.iMsgElements.GetMsgElement(MsgDecodedEnum.RepPing);
                        if (msgPing != null)
                        {
                            // The value is stored before the range test, so an out-of-range
                            // RepPing value still drives the later re-ping timing check.
                            CPBitVal = msgPing.ParamValue;
                            // The pass window is 0 to 12.6 inclusive. For example, 10 passes and
                            // 13 fails.
                            if (msgPing.ParamValue >= 0 && msgPing.ParamValue <= 12.6)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REP_SRQ, msgPing.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REP_SRQ, msgPing.ParamValue.ToString() + MppRptDataFieldFailIndictor);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("reping delay value was not found, Verify setup and Rerun.", -1);
                        }

                        // The reply to the SRQ/rep packet is looked up whether or not its RepPing
                        // element was found.
                        QIMsg negPktAck2 = GetQImessageResponse(qIPhase_Neg_128k.qIMsgs, neg_msg_2, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (negPktAck2 != null)
                        {
                            if (negPktAck2.msgType == MsgType.CmdACK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REP_SRQ_RESP, "ACK" + MppRptDataFieldPassIndictor);
                            else if (negPktAck2.msgType == MsgType.CmdNAK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REP_SRQ_RESP, "NAK" + MppRptDataFieldFailIndictor);

                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("Response message for SRQ/rep packet was not found, Verify setup and Rerun.", -1);
                        }

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("SRQ/rep packet was not found, Verify setup and Rerun.", -1);
                    }

                    // Value 0 selects this SetRQ packet. Its ACK or NAK reply fills the NEG field.
                    QIMsg negPkt = GetExpectedLastQIMessage(qIPhase_Neg_128k.qIMsgs, MsgType.SetRQ, MsgDecodedEnum.Non_v1p0, (0), -1);
                    if (negPkt != null)
                    {
                        QIMsg negPktAck = GetQImessageResponse(qIPhase_Neg_128k.qIMsgs, negPkt, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (negPktAck != null)
                        {
                            if (negPktAck.msgType == MsgType.CmdACK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEG, "ACK" + MppRptDataFieldPassIndictor);
                            else if (negPktAck.msgType == MsgType.CmdNAK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEG, "NAK" + MppRptDataFieldFailIndictor);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("Response message for SRQ/en packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("SRQ/en packet was not found, Verify setup and Rerun.", -1);
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Check);
                    testobj.UpdateTestDesc("Negotiation Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }

                //Power Transfer Phase
                QIPhaseControl qiPT_Phase = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error, 0);

                // Declared outside the block so the re-ping check can read its stop time. It stays
                // null when the power transfer phase has no Control_Error packet whose SystemState
                // element matches 12.
                QIMsg msgRPPkt = null;
                if (qiPT_Phase != null)
                {
                    msgRPPkt = GetExpectedQIMessage(qiPT_Phase.qIMsgs, MsgType.Control_Error, MsgDecodedEnum.SystemState, 12);
                    // These literals produce the same text as the suffix variables. A missing
                    // packet sets no Check here, but the re-ping timing check later reports Check
                    // because of it.
                    if (msgRPPkt != null)
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT, "Y,Pass");
                    else
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT, "N,Fail");
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Check);
                    testobj.UpdateTestDesc("PT Phase sequence was not found, Verify setup and Rerun.", -1);
                    // Without a power transfer phase the method returns before any re-ping or
                    // 360kHz field is written.
                    return false;
                }

                //Repiing Phase
                QIPhaseControl qiPingPhase = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PingAndCFGFull, qiPT_Phase.index, 0, MsgType.DataPow640mW, 0);

                // The re-ping lookup passes the power transfer phase's index where the first ping
                // lookup passed 0, which ties this search to that phase rather than to the start
                // of the record.
                if (qiPingPhase != null)
                {
                    // A DataPow640mW packet matched on ExchDirection with -1 decides ID_360k_Pass.
                    // Absence writes "N,Fail" and sets no Check.
                    QIMsg msgPingDetected = GetExpectedQIMessage(qiPingPhase.qIMsgs, MsgType.DataPow640mW, MsgDecodedEnum.ExchDirection, -1);

                    if (msgPingDetected != null)
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_360k_Pass, "Y" + MppRptDataFieldPassIndictor);
                    else
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_360k_Pass, "N" + MppRptDataFieldFailIndictor);

                    // The start time of this DigitalPing is the reference for the timing check,
                    // the voltage reading and the first 360kHz frequency search. If it is absent,
                    // none of those fields is written and one Check description is added.
                    QIMsg pingDetected = qiPingPhase.qIMsgs.Find(x => x.msgType == MsgType.DigitalPing);
                    if (pingDetected != null)
                    {
                        if (msgRPPkt != null)
                        {
                            // The expected delay is the RepPing value times 0.2, and the tolerance
                            // is 5 percent of that.
                            double theoreticalReping = CPBitVal * 0.2;
                            double toleranceRP = (theoreticalReping * 5) / 100;
                            // The measured gap runs from the power transfer packet's stop time to
                            // the re-ping's start time.
                            double diffRepiing = pingDetected.dStartTime - msgRPPkt.dStopTime;
                            // For example, a CPBitVal of 10 gives an expected delay of 2.0 and a
                            // tolerance of 0.1. Gaps from 1.9 to 2.1 pass and 2.2 fails. The
                            // measured gap is formatted through FormatTime with the MILLI unit.
                            if (diffRepiing >= theoreticalReping - toleranceRP && diffRepiing <= theoreticalReping + toleranceRP)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_REP, StaticHelpers.FormatTime(diffRepiing, Units.MILLI).ToString() + MppRptDataFieldPassIndictor);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_REP, StaticHelpers.FormatTime(diffRepiing, Units.MILLI).ToString() + MppRptDataFieldFailIndictor);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("Reping timing calculation data was not found in sequence, Verify setup and Rerun.", -1);
                        }



                        // The window starts 0.01 after the ping start and spans 0.005. Unlike the
                        // other voltage readings, no 0.6 is added here, so the raw average is
                        // compared with 5 to 20.4.
                        double Vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, pingDetected.dStartTime + 0.01, 0.005, "");

                        if (Vrect >= 5 && Vrect <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_RES_VRECT, StaticHelpers.FormatVolt(Vrect, Units.VOLTS, 3).ToString() + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_RES_VRECT, StaticHelpers.FormatVolt(Vrect, Units.VOLTS, 3).ToString() + MppRptDataFieldFailIndictor);

                        // The first non-Depth SystemState after the re-ping must lie between 358
                        // and 362 kHz inclusive, and is written to CONF_IDCFG.
                        AssersionMsg msgFreq_360 = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.SystemState && !(x.MsgDesc.Contains("Depth")) && x.iMsgInd > pingDetected.iMsgInd);
                        if (msgFreq_360 != null)
                        {
                            if (msgFreq_360.F_operatingFreq_kHz >= 358 && msgFreq_360.F_operatingFreq_kHz <= 362)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CONF_IDCFG, msgFreq_360.F_operatingFreq_kHz.ToString("###.##") + "kHz" + MppRptDataFieldPassIndictor);
                            }
                            else
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CONF_IDCFG, msgFreq_360.F_operatingFreq_kHz.ToString("###.##") + "kHz" + MppRptDataFieldFailIndictor);
                            }

                            // The search starts after the previous assertion's iMsgInd, so the DP1
                            // reading comes from a later assertion than the CONF_IDCFG reading.
                            // The same 358 to 362 window applies.
                            AssersionMsg msgx_360 = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.SystemState && !(x.MsgDesc.Contains("Depth")) && x.iMsgInd > msgFreq_360.iMsgInd);
                            if (msgx_360 != null)
                            {
                                if (msgx_360.F_operatingFreq_kHz >= 358 && msgx_360.F_operatingFreq_kHz <= 362)
                                {
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1, msgx_360.F_operatingFreq_kHz.ToString("###.##") + "kHz" + MppRptDataFieldPassIndictor);
                                }
                                else
                                {
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1, msgx_360.F_operatingFreq_kHz.ToString("###.##") + "kHz" + MppRptDataFieldFailIndictor);
                                }
                            }
                            else
                            {
                                // Reached when only a single SystemState assertion follows the
                                // re-ping.
                                testobj.UpdateTestResult(TestResult.Check);
                                testobj.UpdateTestDesc("Conf1_360kHz Freq measurement data was not found, Verify setup and Rerun.", -1);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("DP1_360kHz Freq measurement data was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        // Reached when the re-ping phase holds no DigitalPing message.
                        testobj.UpdateTestDesc("DP1_360kHz VRect measurement data was not found, Verify setup and Rerun.", -1);
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Check);
                    testobj.UpdateTestDesc("DP1 at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    // Returning here leaves every 360kHz identification, configuration and
                    // negotiation field unset.
                    return false;
                }

                //Identification & Configuration Phase
                QIPhaseControl qiIDCFG_Phase_360k = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qiPingPhase.index, 0, MsgType.IDFull640mW, 0);
                // This lookup passes the re-ping phase's index and expects IDFull640mW.
                if (qiIDCFG_Phase_360k != null)
                {
                    // The 360kHz configuration packet is a ConfigCap640mW message matched on
                    // CfgPowerClass with -1.
                    QIMsg msgConfig_1 = GetExpectedQIMessage(qiIDCFG_Phase_360k.qIMsgs, MsgType.ConfigCap640mW, MsgDecodedEnum.CfgPowerClass, -1);

                    if (msgConfig_1 != null)
                    {
                        // The window starts 0.002 before the packet's start time but spans only
                        // 0.001, half the span of the 128kHz configuration reading. The same 0.6
                        // offset and 5 to 20.4 range apply.
                        double VrectCfg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, msgConfig_1.dStartTime - 0.002, 0.001, "");
                        VrectCfg += 0.6;
                        if (VrectCfg >= 5 && VrectCfg <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CONF_IDCFG_RES_VRECT, StaticHelpers.FormatVolt(VrectCfg, Units.VOLTS, 3) + MppRptDataFieldPassIndictor);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CONF_IDCFG_RES_VRECT, StaticHelpers.FormatVolt(VrectCfg, Units.VOLTS, 3) + MppRptDataFieldFailIndictor);

                        QIMsg configPkt = GetQImessageResponse(qiIDCFG_Phase_360k.qIMsgs, msgConfig_1, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (configPkt != null)
                        {
                            // An MPP_ACK reply writes Y, and any other reply type writes "N,Fail".
                            // A missing reply sets Check without writing an entry, unlike the
                            // 128kHz configuration check, which writes "N,Fail" and sets no Check.
                            if (configPkt.msgType == MsgType.MPP_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_ID_CFG_NOTPRESENT, "Y" + MppRptDataFieldPassIndictor);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_ID_CFG_NOTPRESENT, "N" + MppRptDataFieldFailIndictor);

                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("MPP ACK response not observed in 360kHz sequence, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("Configuration packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // Follows the same rule as the 128kHz XID check: each element is written only
                    // when present, always with ",Pass", and absence sets no Check.
                    QIMsg msgXIDPkt_360k = GetExpectedQIMessage(qiIDCFG_Phase_360k.qIMsgs, MsgType.XIDFull640mW, MsgDecodedEnum.Minor_Version, -1);
                    if (msgXIDPkt_360k != null)
                    {
                        QIMsgElement xidMinVersion = msgXIDPkt_360k.iMsgElements.GetMsgElement(MsgDecodedEnum.Minor_Version);
                        if (xidMinVersion != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_XID_Tag44_VERMIN_QX0, xidMinVersion.ParamValue.ToString() + MppRptDataFieldPassIndictor);

                        QIMsgElement xidMajVersion = msgXIDPkt_360k.iMsgElements.GetMsgElement(MsgDecodedEnum.Major_Version);
                        if (xidMajVersion != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_XID_Tag45_VERMAJ_QX1, xidMajVersion.ParamValue.ToString() + MppRptDataFieldPassIndictor);

                        QIMsgElement xidCharCode = msgXIDPkt_360k.iMsgElements.GetMsgElement(MsgDecodedEnum.CharacterId_Code);
                        if (xidCharCode != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_XID_Tag46_CHAR_Qos, xidCharCode.DecodedVal.ToString() + MppRptDataFieldPassIndictor);

                        QIMsgElement xidRx0 = msgXIDPkt_360k.iMsgElements.GetMsgElement(MsgDecodedEnum.IdMaxPow);
                        if (xidRx0 != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_XID_Tag48_IDMAXPOW_RX0, xidRx0.ParamValue.ToString() + MppRptDataFieldPassIndictor);

                        QIMsgElement xidAmpEst = msgXIDPkt_360k.iMsgElements.GetMsgElement(MsgDecodedEnum.UserLoadPwr);
                        if (xidAmpEst != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_XID_Tag49_LDAEST_RX1, xidAmpEst.ParamValue.ToString() + MppRptDataFieldPassIndictor);

                        QIMsgElement xidExtAvail = msgXIDPkt_360k.iMsgElements.GetMsgElement(MsgDecodedEnum.procPwr);
                        if (xidExtAvail != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_XID_Tag4A_EXTAVAIL_RX2, xidExtAvail.ParamValue.ToString() + MppRptDataFieldPassIndictor);

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("XID packet in 360kHz Sequence was not found, verify setup and rerun", -1);
                    }
                    // The PCH check looks for a PP0_360mW packet matched on MsgEoDIntTol36 with
                    // -1. It is the only packet check in this method that both writes "N,Fail" and
                    // sets Check when the packet is missing.
                    QIMsg msgPCHPkt = GetExpectedQIMessage(qiIDCFG_Phase_360k.qIMsgs, MsgType.PP0_360mW, MsgDecodedEnum.MsgEoDIntTol36, -1);
                    if (msgPCHPkt != null)
                    {
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HOST_RES_PCH_FFS, "Y" + MppRptDataFieldPassIndictor);
                    }
                    else
                    {
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HOST_RES_PCH_FFS, "N" + MppRptDataFieldFailIndictor);
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("PCH packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }


                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Check);
                    testobj.UpdateTestDesc("ID&CFG phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    // Returning here leaves the 360kHz negotiation fields unset.
                    return false;
                }

                //Negotiation Phase
                QIPhaseControl qiNeg_Phase_360k = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qiIDCFG_Phase_360k.index, 0, MsgType.Default, 0);
                // This lookup passes the 360kHz identification phase's index, with MsgType.Default
                // as the expected type. The packet lookups inside it use GetExpectedQIMessage,
                // where the 128kHz negotiation used GetExpectedLastQIMessage.
                if (qiNeg_Phase_360k != null)
                {
                    // The XCAP request is the NegotiationStart packet matched on CepBitXcap with
                    // -1. Its ACK or NAK reply fills NEG_RES_XCAP.
                    QIMsg msgXCAPPkt = GetExpectedQIMessage(qiNeg_Phase_360k.qIMsgs, MsgType.NegotiationStart, MsgDecodedEnum.CepBitXcap, (-1));
                    if (msgXCAPPkt != null)
                    {
                        QIMsg cfgXCAPACK = GetQImessageResponse(qiNeg_Phase_360k.qIMsgs, msgXCAPPkt, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (cfgXCAPACK != null)
                        {
                            if (cfgXCAPACK.msgType == MsgType.CmdACK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEG_RES_XCAP, "ACK" + MppRptDataFieldPassIndictor);
                            else if (cfgXCAPACK.msgType == MsgType.CmdNAK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEG_RES_XCAP, "NAK" + MppRptDataFieldFailIndictor);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("XCAP response in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("XCAP in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // A GetRequestPTable packet with value 3 is selected here. The figure checked
                    // is the MultiDev_Prs element of its reply, not of the request itself.
                    QIMsg msgPLAPPkt = GetExpectedQIMessage(qiNeg_Phase_360k.qIMsgs, MsgType.GetRequestPTable, MsgDecodedEnum.GetHstAvlPwr, 3);
                    if (msgPLAPPkt != null)
                    {
                        QIMsg cfgPLAPPktACK = GetQImessageResponse(qiNeg_Phase_360k.qIMsgs, msgPLAPPkt, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (cfgPLAPPktACK != null)
                        {
                            QIMsgElement msgPLAPElement = cfgPLAPPktACK.iMsgElements.GetMsgElement(MsgDecodedEnum.MultiDev_Prs);
                            if (msgPLAPElement != null)
                            {
                                // The window is 5000 to 15000 inclusive, so 15000 passes and 15001
                                // fails. If the reply lacks the element, nothing is written and
                                // Check is not set.
                                if (msgPLAPElement.ParamValue >= 5000 && msgPLAPElement.ParamValue <= 15000)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_GETREQPWRAVL_PLAP, msgPLAPElement.ParamValue.ToString() + MppRptDataFieldPassIndictor);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_GETREQPWRAVL_PLAP, msgPLAPElement.ParamValue.ToString() + MppRptDataFieldFailIndictor);
                            }
                        }
                        else
                        {
                            // A missing reply and a missing request add the same description, so
                            // the text alone cannot tell the two cases apart.
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // The PLAPRequest packet is matched on NxtRev640mW with -1. Its ACK or NAK
                    // reply fills HST_RES_REP_PLAPREQ.
                    QIMsg msgPLAPPktX = GetExpectedQIMessage(qiNeg_Phase_360k.qIMsgs, MsgType.PLAPRequest, MsgDecodedEnum.NxtRev640mW, (-1));
                    if (msgPLAPPktX != null)
                    {
                        QIMsg cfgPLAPPktACKX = GetQImessageResponse(qiNeg_Phase_360k.qIMsgs, msgPLAPPktX, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (cfgPLAPPktACKX != null)
                        {
                            if (cfgPLAPPktACKX.msgType == MsgType.CmdACK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_REP_PLAPREQ, "ACK" + MppRptDataFieldPassIndictor);
                            else if (cfgPLAPPktACKX.msgType == MsgType.CmdNAK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_REP_PLAPREQ, "NAK" + MppRptDataFieldFailIndictor);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc(" Response for PLAPX packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("PLAPX packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // A GetRequestPTable packet with value 4 is selected here. Both of its reply's
                    // elements are checked on their own.
                    QIMsg msgNEGPkt_3 = GetExpectedQIMessage(qiNeg_Phase_360k.qIMsgs, MsgType.GetRequestPTable, MsgDecodedEnum.GetHstAvlPwr, (4));
                    if (msgNEGPkt_3 != null)
                    {
                        QIMsg cfgNEGPkt_3Ack = GetQImessageResponse(qiNeg_Phase_360k.qIMsgs, msgNEGPkt_3, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (cfgNEGPkt_3Ack != null)
                        {
                            QIMsgElement msgPLAPElement = cfgNEGPkt_3Ack.iMsgElements.GetMsgElement(MsgDecodedEnum.PotentialLoad);
                            QIMsgElement msgnegoPLAPElement = cfgNEGPkt_3Ack.iMsgElements.GetMsgElement(MsgDecodedEnum.negotiaBleLoad);

                            if (msgPLAPElement != null)
                            {
                                // DecodedVal must lie between 10 and 20 inclusive. The two
                                // elements are checked separately, so one can pass while the other
                                // is missing and sets Check.
                                if (msgPLAPElement.DecodedVal >= 10 && msgPLAPElement.DecodedVal <= 20)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_GETREQXCAP_PLPMAX, msgPLAPElement.DecodedVal.ToString() + MppRptDataFieldPassIndictor);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_GETREQXCAP_PLPMAX, msgPLAPElement.DecodedVal.ToString() + MppRptDataFieldFailIndictor);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Check);
                                testobj.UpdateTestDesc("Potential Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                            }

                            if (msgnegoPLAPElement != null)
                            {
                                if (msgnegoPLAPElement.DecodedVal >= 10 && msgnegoPLAPElement.DecodedVal <= 20)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_GETREQXCAP_NEGPLD, msgnegoPLAPElement.DecodedVal.ToString() + MppRptDataFieldPassIndictor);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_GETREQXCAP_NEGPLD, msgnegoPLAPElement.DecodedVal.ToString() + MppRptDataFieldFailIndictor);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Check);
                                testobj.UpdateTestDesc("Negotiable Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("Response for GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // Value 4 selects this SetRQ packet. Its ACK or NAK reply fills
                    // REP_SRQ_RP_360K.
                    QIMsg msgNEGPkt_4 = GetExpectedQIMessage(qiNeg_Phase_360k.qIMsgs, MsgType.SetRQ, MsgDecodedEnum.Non_v1p0, (4));
                    if (msgNEGPkt_4 != null)
                    {
                        QIMsg cfgNEGPktAck = GetQImessageResponse(qiNeg_Phase_360k.qIMsgs, msgNEGPkt_4, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (cfgNEGPktAck != null)
                        {
                            if (cfgNEGPktAck.msgType == MsgType.CmdACK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REP_SRQ_RP_360K, "ACK" + MppRptDataFieldPassIndictor);
                            else if (cfgNEGPktAck.msgType == MsgType.CmdNAK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REP_SRQ_RP_360K, "NAK" + MppRptDataFieldFailIndictor);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("Response message for SRQ/rp packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("SRQ/rp packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // Value 243 selects this SetRQ packet. Its reply fills HST_RES_SRQ_EGPL.
                    QIMsg msgNEGPkt_egpl = GetExpectedQIMessage(qiNeg_Phase_360k.qIMsgs, MsgType.SetRQ, MsgDecodedEnum.Non_v1p0, (243));
                    if (msgNEGPkt_egpl != null)
                    {
                        QIMsg cfgNEGPktACK = GetQImessageResponse(qiNeg_Phase_360k.qIMsgs, msgNEGPkt_egpl, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (cfgNEGPktACK != null)
                        {
                            if (cfgNEGPktACK.msgType == MsgType.CmdACK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_SRQ_EGPL, "ACK" + MppRptDataFieldPassIndictor);
                            else if (cfgNEGPktACK.msgType == MsgType.CmdNAK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HST_RES_SRQ_EGPL, "NAK" + MppRptDataFieldFailIndictor);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("Response message for SRQ/egpl packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("SRQ/egpl packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // Always written as a bare "NA" with no verdict whenever the 360kHz
                    // negotiation phase exists.
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HOST_RES_SRQ_APT, "NA");

                    // Value 0 selects this SetRQ packet. Its ACK or NAK reply fills
                    // HOST_RES_SRQ_NEG.
                    QIMsg msgNEGPkt_5 = GetExpectedQIMessage(qiNeg_Phase_360k.qIMsgs, MsgType.SetRQ, MsgDecodedEnum.Non_v1p0, 0);
                    if (msgNEGPkt_5 != null)
                    {
                        QIMsg cfgNEGPktACK = GetQImessageResponse(qiNeg_Phase_360k.qIMsgs, msgNEGPkt_5, MsgDecodedEnum.CepBitDirection, MsgDecodedEnum.CepBitDirection, -1, MsgType.Default);
                        if (cfgNEGPktACK != null)
                        {
                            if (cfgNEGPktACK.msgType == MsgType.CmdACK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HOST_RES_SRQ_NEG, "ACK" + MppRptDataFieldPassIndictor);
                            else if (cfgNEGPktACK.msgType == MsgType.CmdNAK610mW)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HOST_RES_SRQ_NEG, "NAK" + MppRptDataFieldFailIndictor);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Check);
                            testobj.UpdateTestDesc("Response message for SRQ/en packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Check);
                        testobj.UpdateTestDesc("SRQ/en packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Check);
                    testobj.UpdateTestDesc("Negotiation phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    // Returning here follows every 128kHz and re-ping entry having already been
                    // written. Only the 360kHz negotiation entries are missing.
                    return false;
                }
            }
            catch (System.Exception)
            {
                // Any exception, such as First() or Last() on an empty message list, lands here.
                // Entries written before the failure stay in MppReportDataFields, and only a
                // generic description is added.
                testobj.UpdateTestResult(TestResult.Check);
                testobj.UpdateTestDesc("Validation stopped on an unexpected error, Verify setup and Rerun.", -1);
                return false;
            }
            // This is reached only on normal completion. The explicit early returns and any
            // caught exception give false.
            return true;
        }
    }

}
