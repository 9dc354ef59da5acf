/*
 * Checks a recorded Qi message trace against the expected MPP sequence and adds one report entry
 * per checked item to QIHelper.MppReportDataFields, usually as the measured value followed by
 * ",Pass" or ",Fail". The single method visits phases in a fixed order: the first ping phase, the
 * configuration phase after it, a negotiation phase, the power transfer phase, then a second ping
 * phase, a second ID and configuration phase and a second negotiation phase. The configuration,
 * second ping, second ID and configuration, and second negotiation lookups each receive the index
 * of the phase found just before them. A missing packet or response sets testobj to FAIL and the
 * walk continues, while a missing phase or any exception makes the method return false. Some
 * values are read early and used later, such as the reping delay and the power transfer packet, so
 * the order of the blocks matters.
 */
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using System;
using System.Linq;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// testobj only ever receives InProgress and then FAIL from this method; no other outcome
        /// is written here. QIPktData supplies both lists that every check reads: the phase list
        /// (QIPhaseControl) and the assertion messages (FWassersionMsgs), which carry the measured
        /// frequency and duty cycle.
        /// </summary>
        public bool ValidateMPP_Default_Sequence_DataFields_V3(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Assigned only once the try block has run to its end; every early exit returns false
            // directly instead of setting this variable.
            bool Validate_MPP_Success;
            try
            {
                // Set first so the test shows as running; any later FAIL replaces it, and nothing
                // in this method sets it back.
                testobj.UpdateTestResult(TestResult.InProgress);

                QIPhaseControl qiPhase_MPP;
                // Locates the first ping phase. If it is null, the test fails and the method
                // returns false before any other phase is searched, because qiPhase_MPP.index is
                // needed to find the configuration phase.
                qiPhase_MPP = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PPP, 0, 0, MsgType.Ping, 0);
                AssersionMsg assersionMsg = null;

                // Every verdict entry is the value text followed by one of these two suffixes,
                // which gives comma-separated value,verdict text such as "127.5kHz,Pass". A few
                // entries are fixed literals with no suffix at all.
                string ResultmessagePass = ",Pass";
                string ResultmessageFail = ",Fail";

                // Holds the reping delay read in the first negotiation phase so that the second
                // ping phase can compare its measured reping gap against it. The value stays 0
                // when the RePingDelay element is never found, and that shrinks the later pass
                // window to exactly zero.
                double tNEGDelay = 0;
                if (qiPhase_MPP != null)
                {
                    // End of Ping to start of Comm phase
                    QIMsg msgPing1 = qiPhase_MPP.qIMsgs.Find(x => x.msgType == MsgType.Digital_Ping);
                    if (msgPing1 != null)
                    {
                        // Averages the rectified-voltage channel over a 0.002-long window that
                        // starts 0.030 after the Digital_Ping start, in the same time units as
                        // dStartTime.
                        double AvgVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, msgPing1.dStartTime + 0.030, 0.002, "");
                        // A fixed 0.6 is added to the averaged reading before the range check. A
                        // raw average of 4.4 becomes 5.0 and just passes the inclusive 5 to 20.4
                        // range, while 19.9 becomes 20.5 and fails. The reported text includes the
                        // 0.6.
                        AvgVoltage = AvgVoltage + 0.6;
                        if ((AvgVoltage >= 5) && (AvgVoltage <= 20.4))
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PingVloadT300, AvgVoltage.FormatVolt(Units.VOLTS, 3).ToString() + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PingVloadT300, AvgVoltage.FormatVolt(Units.VOLTS, 3).ToString() + ResultmessageFail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Ping at 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    // msgPing1 is dereferenced here even when the branch above found no
                    // Digital_Ping. In that case the lambda throws, the catch records it, and the
                    // method returns false with the remaining fields unfilled.
                    assersionMsg = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.OpTest && !x.MsgDesc.Contains("Depth") && x.iMsgInd > msgPing1.iMsgInd);
                    // The first OpTest assertion in list order that comes after the Digital_Ping
                    // by message index and whose description lacks "Depth". This one assertion
                    // supplies both the duty estimate here and the ping frequency checked below.
                    if (assersionMsg != null)
                    {
                        double tempdutycycle = assersionMsg.dutyCycle;
                        // The lower bound is exclusive and the upper bound is inclusive: 0 fails,
                        // while 0.1 and 50 pass, and 50.1 fails.
                        if ((tempdutycycle > 0) && (tempdutycycle <= 50))
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DutyCycleEstimate, tempdutycycle.ToString() + "%" + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DutyCycleEstimate, tempdutycycle.ToString() + "%" + ResultmessageFail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Start phase duty estimate was not found, Verify setup and rerun", -1);
                    }

                    // Repeats the null test on the same assertion. When that assertion is missing,
                    // testobj therefore receives two separate FAIL descriptions, one for the duty
                    // estimate and one for the frequency.
                    if (assersionMsg != null)
                    {
                        // Inclusive 126 to 129 window. The "###.##" format drops trailing zeros
                        // and rounds to two decimals, so 127.50 prints as "127.5". A zero value
                        // prints as an empty string, which leaves just "kHz" before the verdict.
                        if ((assersionMsg.F_operatingFreq_kHz >= 126) && (assersionMsg.F_operatingFreq_kHz <= 129))
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PingFreq128kHz, assersionMsg.F_operatingFreq_kHz.ToString("###.##") + "kHz" + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PingFreq128kHz, assersionMsg.F_operatingFreq_kHz.ToString("###.##") + "kHz" + ResultmessageFail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Frequency measurment for 128kHz Sequence was not found, verify setup and rerun", -1);
                    }


                    //                //Ext Signalling Support
                    QIMsg extSignalMsg = GetExpectedPacketfromPhase(qiPhase_MPP, MsgType.Ping, 1);
                    if (extSignalMsg != null)
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ExtSignalResponse, "Y" + ResultmessagePass);
                    else
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ExtSignalResponse, "N" + ResultmessageFail);

                    // These three entries are fixed "NA" text with no verdict suffix. They are
                    // added whenever the ping phase exists, whatever the checks above found.
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.BPP_CFG_Mpp_Ver, "NA");       //Qi 2.0 Ver 1.05
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Guaranteed_Power, "NA");    //Qi 2.0 Ver 1.05
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Max_Power, "NA");           //Qi 2.0 Ver 1.05
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Full Mode Sequence not found, Verify Setup rerun", -1);
                    return false;
                }

                // Configuration phase at 128kHz
                QIPhaseControl qiPhase_CFG_1 = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qiPhase_MPP.index, 0, MsgType.Configuration, 0);
                // If no configuration phase is found, the method returns false below, and that
                // also skips every negotiation and power transfer check.
                if (qiPhase_CFG_1 != null)
                {
                    // PowerStability - DutyCycle estimate
                    assersionMsg = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.OpTest && !x.MsgDesc.Contains("Depth") && x.iMsgInd > qiPhase_CFG_1.qIMsgs.Last().iMsgInd);
                    if (assersionMsg != null)
                    {
                        double tempdutycycle = assersionMsg.dutyCycle;
                        // Inclusive 45 to 55 band: 44.9 fails, 45 and 55 pass, and 55.1 fails.
                        if ((tempdutycycle >= 45) && (tempdutycycle <= 55))
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DutyCycleOperating, tempdutycycle.ToString() + "%" + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DutyCycleOperating, tempdutycycle.ToString() + "%" + ResultmessageFail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Final duty estimate was not found, Verify setup and rerun", -1);
                    }

                    // Check for ID packet
                    QIMsg cfgMsg;

                    // Searches the configuration phase's messages for the ID packet. The config
                    // byte, capability byte and Ext element below are all read from this one
                    // message.
                    cfgMsg = GetExpectedQIMessage(qiPhase_CFG_1.qIMsgs, MsgType.Base_Id_Pkt, MsgDecodedEnum.Ext, 1);
                    if (cfgMsg != null)
                    {
                        QIMsgElement configByte = cfgMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.CfgByte);
                        QIMsgElement capByte = cfgMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.CapByte);
                        QIMsgElement xidbit = cfgMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.Ext);

                        // The config and capability bytes pass whenever they are present, whatever
                        // their value. If either element is missing, its entry becomes "NA,Fail",
                        // but testobj's result is not changed.
                        if (configByte != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ConfigByte, configByte.ParamValue.ToString() + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ConfigByte, "NA" + ResultmessageFail);
                        if (capByte != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CapabilityByte, capByte.ParamValue.ToString() + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CapabilityByte, "NA" + ResultmessageFail);
                        // Only a value of exactly 1 passes. A missing Ext element adds no
                        // ExtendedID entry at all and leaves testobj unchanged.
                        if (xidbit != null)
                        {
                            if (xidbit.ParamValue == 1)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ExtendedID, xidbit.ParamValue.ToString() + ResultmessagePass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ExtendedID, xidbit.ParamValue.ToString() + ResultmessageFail);
                        }
                    }
                    else
                    {
                        //nok IDpkt not found for MPP configuration, Raise Validation message and continue
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("ID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    //XID Packet
                    cfgMsg = GetExpectedQIMessage(qiPhase_CFG_1.qIMsgs, MsgType.Ex1_XId_Pkt, MsgDecodedEnum.XIDbase, -1);
                    // Each XID element below gets a ",Pass" entry when it is present and is
                    // skipped when it is absent, so no element here can produce a Fail entry. Only
                    // a missing XID packet marks the test FAIL. The group count is reported from
                    // DecodedVal, while the other XID items use ParamValue.
                    if (cfgMsg != null)
                    {
                        QIMsgElement el;
                        el = cfgMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDbase);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XIDbasePowerClass, el.ParamValue.ToString() + ResultmessagePass);
                        el = cfgMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDsupplier);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XIDbaseManufacturerID, el.ParamValue.ToString() + ResultmessagePass);
                        el = cfgMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDgp_Count);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.GpcountXIDresponse, el.DecodedVal.ToString() + ResultmessagePass);
                        el = cfgMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDdeviceType);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.BPP_DeviceType, el.ParamValue.ToString() + ResultmessagePass); //Qi 2.0 Ver 1.05 TransmitterType - XIDdeviceType renamed to BPP_DeviceType, but still same msg elements
                        el = cfgMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDhw_Version);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HwVerXID, el.ParamValue.ToString() + ResultmessagePass);
                        el = cfgMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDfw_Version);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SwVerXID, el.ParamValue.ToString() + ResultmessagePass);
                    }
                    else
                    {
                        //nok XIDpkt not found for MPP configuration, Raise Validation message and continue
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("XID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
                    }


                    // Start of the configuration phase
                    QIMsg startMsg = qiPhase_CFG_1.qIMsgs.First();
                    if (startMsg != null)
                    {
                        // Samples a 0.001 window that starts 0.002 before the first configuration
                        // message, then applies the same +0.6 offset and 5 to 20.4 rule as the
                        // ping voltage.
                        double AvgVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, startMsg.dStartTime - 0.002, 0.001, "");
                        AvgVoltage = AvgVoltage + 0.6;
                        if ((AvgVoltage >= 5) && (AvgVoltage <= 20.4))
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.StartCfgVloadT500, AvgVoltage.FormatVolt(Units.VOLTS, 3).ToString() + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.StartCfgVloadT500, AvgVoltage.FormatVolt(Units.VOLTS, 3).ToString() + ResultmessageFail);

                        // The configuration-start frequency comes from the first non-Depth OpTest
                        // assertion after the first configuration message. It is held to the same
                        // inclusive 126 to 129 window as the ping frequency.
                        assersionMsg = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.OpTest && !x.MsgDesc.Contains("Depth") && x.iMsgInd > startMsg.iMsgInd);
                        if (assersionMsg != null)
                        {
                            if ((assersionMsg.F_operatingFreq_kHz >= 126) && (assersionMsg.F_operatingFreq_kHz <= 129))
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Conf1Freq128kHz, assersionMsg.F_operatingFreq_kHz.ToString("###.##") + "kHz" + ResultmessagePass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Conf1Freq128kHz, assersionMsg.F_operatingFreq_kHz.ToString("###.##") + "kHz" + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Frequency measurment for Conf1 128kHz Sequence was not found, verify setup and rerun", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Configuration phase Start message was not found, Verify setup and Rerun.", -1);
                    }


                    // This is the same final message that was used above for the operating duty
                    // lookup.
                    QIMsg stopMsg = qiPhase_CFG_1.qIMsgs.Last();
                    if (stopMsg != null)
                    {
                        // Here the 0.001 window starts 0.002 after the last configuration
                        // message's start time. The first ping and the two configuration voltage
                        // checks therefore sample three different moments under one rule.
                        double AvgVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, stopMsg.dStartTime + 0.002, 0.001, "");
                        AvgVoltage = AvgVoltage + 0.6;
                        if ((AvgVoltage >= 5) && (AvgVoltage <= 20.4))
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.StopCfgVloadT10, AvgVoltage.FormatVolt(Units.VOLTS, 3).ToString() + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.StopCfgVloadT10, AvgVoltage.FormatVolt(Units.VOLTS, 3).ToString() + ResultmessageFail);
                    }
                    else
                    {
                        EnumHelper.GetEnumDescription(MPP_ReportDataFields.PT, true);
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Configuration phase Stop message was not found, Verify setup and Rerun.", -1);
                    }

                    //Check for request power Pkt
                    cfgMsg = GetExpectedQIMessage(qiPhase_CFG_1.qIMsgs, MsgType.Configuration, MsgDecodedEnum.Req_Pwr_Pkt, 0);
                    // The request packet is looked up with the argument 0, and its response is
                    // then found within the same phase's messages.
                    if (cfgMsg != null)
                    {
                        // Every GetQImessageResponse call in this method passes the phase's
                        // message list and the request, with ReqPwrAck given for both of its last
                        // two arguments.
                        QIMsg msgRsp = GetQImessageResponse(qiPhase_CFG_1.qIMsgs, cfgMsg, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        // A missing response still produces an "N,Fail" entry but leaves testobj's
                        // result untouched. Only a missing request marks the test FAIL.
                        if (msgRsp != null)
                        {
                            // A CapMppAck_Pkt response is the only passing outcome; a response of
                            // any other type reports "N,Fail".
                            if (msgRsp.msgType == MsgType.CapMppAck_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CapMppAckIn, "Y" + ResultmessagePass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CapMppAckIn, "N" + ResultmessageFail);
                        }
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CapMppAckIn, "N" + ResultmessageFail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Configuration packet was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Configuration Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }


                // Negotiation phase
                QIPhaseControl qiPhase_Neg = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Start_Nego, 0);
                // This lookup passes 0 as the index argument rather than the configuration phase's
                // index, unlike the chained lookups around it. A null result ends the method with
                // false.
                if (qiPhase_Neg != null)
                {
                    QIMsg msgNAK;
                    // Uses the Last variant of the message lookup with the argument 240. The next
                    // two lookups in this phase repeat the same call with 5 and with 0.
                    QIMsg temp = GetExpectedLastQIMessage(qiPhase_Neg.qIMsgs, MsgType.Special_Pkt, MsgDecodedEnum.Special_Mfr_Pkt, 240);
                    if (temp != null)
                    {
                        // Each response is found from the request packet that was just located, so
                        // a missing request skips its response check completely.
                        QIMsg msgrsp = GetQImessageResponse(qiPhase_Neg.qIMsgs, temp, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgrsp != null)
                        {
                            // SPP_Pkt passes and SNP_Pkt fails. A response of any other type adds
                            // no entry and records no failure. Every later ACK/NAK check in this
                            // method uses this same rule.
                            if (msgrsp.msgType == MsgType.SPP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.BPP_SrqSfqAck, "ACK" + ResultmessagePass);
                            else if (msgrsp.msgType == MsgType.SNP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.BPP_SrqSfqAck, "NAK" + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Response message for SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
                    }

                    temp = GetExpectedLastQIMessage(qiPhase_Neg.qIMsgs, MsgType.Special_Pkt, MsgDecodedEnum.Special_Mfr_Pkt, 5);
                    if (temp != null)
                    {
                        // The reping delay is read from the RePingDelay element of this request
                        // packet itself, not from its response.
                        QIMsgElement repElement = temp.iMsgElements.GetMsgElement(MsgDecodedEnum.RePingDelay);
                        if (repElement != null)
                        {
                            // Stored before the range check, so even an out-of-range delay is
                            // carried into the later reping timing check.
                            tNEGDelay = repElement.ParamValue;
                            // Inclusive 0 to 12.6 range: 12.6 passes and 12.7 fails.
                            if ((repElement.ParamValue >= 0) && (repElement.ParamValue <= 12.6))
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NegoRepingDelay, repElement.ParamValue.ToString() + ResultmessagePass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NegoRepingDelay, repElement.ParamValue.ToString() + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("reping delay value was not found, Verify setup and Rerun.", -1);
                        }

                        // The response to this request is judged by the same SPP_Pkt/SNP_Pkt rule
                        // as the first request in this phase.
                        msgNAK = GetQImessageResponse(qiPhase_Neg.qIMsgs, temp, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgNAK != null)
                        {
                            if (msgNAK.msgType == MsgType.SPP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.BPP_SrqRepAck, "ACK" + ResultmessagePass);
                            else if (msgNAK.msgType == MsgType.SNP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.BPP_SrqRepAck, "NAK" + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Response message for SRQ/rep packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("SRQ/rep packet was not found, Verify setup and Rerun.", -1);
                    }

                    // Same lookup as above but with the argument 0. The second negotiation phase
                    // repeats this call against its own messages for its SrqEnMfAck entry.
                    temp = GetExpectedLastQIMessage(qiPhase_Neg.qIMsgs, MsgType.Special_Pkt, MsgDecodedEnum.Special_Mfr_Pkt, 0);
                    if (temp != null)
                    {
                        msgNAK = GetQImessageResponse(qiPhase_Neg.qIMsgs, temp, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgNAK != null)
                        {
                            if (msgNAK.msgType == MsgType.SPP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SrqEnAck, "ACK" + ResultmessagePass);
                            else if (msgNAK.msgType == MsgType.SNP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SrqEnAck, "NAK" + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Response message for SRQ/en packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("SRQ/en packet was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Negotiation Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }

                // Power Transfer - PT
                //PT packet
                QIPhaseControl qiPhase_PT = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Pwr_Tr, 0);
                // Declared outside the if so that the PT packet found here is still available for
                // the reping timing in the next block. It is overwritten in the ID and
                // configuration block, so the timing check has to stay before that block.
                QIMsg imsg = null;
                // The power transfer phase is looked up with index argument 0. A null result
                // returns false, because the second ping phase is found from qiPhase_PT.index.
                if (qiPhase_PT != null)
                {
                    // A missing PT packet only records "N,Fail" and leaves imsg null. The reping
                    // timing check later sees the null and records its own FAIL description.
                    imsg = GetExpectedQIMessage(qiPhase_PT.qIMsgs, MsgType.Pwr_Tr, MsgDecodedEnum.PT, 12);
                    if (imsg != null)
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT, "Y,Pass");
                    else
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT, "N,Fail");
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("PT Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                // Power Transfer - DP

                QIPhaseControl qiPhase_DP1_1 = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PPP, qiPhase_PT.index, 0, MsgType.Ping, 0);
                if (qiPhase_DP1_1 != null)
                {
                    // Detect Packet - Reping
                    QIMsg m = GetExpectedQIMessage(qiPhase_DP1_1.qIMsgs, MsgType.Ping, MsgDecodedEnum.Detecting, -1);
                    // The Detecting ping only decides the Reping entry. The Digital_Ping lookup
                    // below drives the timing, voltage and frequency checks on its own.
                    if (m != null)
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Reping, "Y" + ResultmessagePass);
                    else
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Reping, "N" + ResultmessageFail);

                    // The first Digital_Ping in the second ping phase. When it is missing, the
                    // reping timing, the voltage and both 360kHz frequency checks are all skipped
                    // under one FAIL description.
                    QIMsg pingDetected = qiPhase_DP1_1.qIMsgs.Find(x => x.msgType == MsgType.Digital_Ping);
                    if (pingDetected != null)
                    {
                        // Delay between the end of the PT packet and the detected ping
                        if (imsg != null)
                        {
                            // The expected reping time is tNEGDelay scaled by 0.200, with a 5%
                            // tolerance on each side. With tNEGDelay 10, Delta_reping is 2.0 and
                            // the measured gap passes only from 1.9 to 2.1. With tNEGDelay left at
                            // 0, only a gap of exactly 0 passes.
                            double Delta_reping = tNEGDelay * 0.200;
                            // The measured gap runs from the PT packet's stop time to the start of
                            // the detected Digital_Ping. A Digital_Ping that starts before that
                            // stop time gives a negative value, which fails any window built from
                            // a non-negative delay.
                            double ReportedDuration = pingDetected.dStartTime - imsg.dStopTime;

                            double Delta_reping_plusPercent = Delta_reping + (Delta_reping * 5 / 100);
                            double Delta_reping_minusPercent = Delta_reping - (Delta_reping * 5 / 100);

                            // Both bounds are inclusive. The reported value is formatted through
                            // FormatTime with Units.MILLI whether it passes or fails.
                            if ((ReportedDuration >= Delta_reping_minusPercent) && (ReportedDuration <= Delta_reping_plusPercent))
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DeltaReping, ReportedDuration.FormatTime(Units.MILLI).ToString() + ResultmessagePass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DeltaReping, ReportedDuration.FormatTime(Units.MILLI).ToString() + ResultmessageFail);

                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Reping timing calculation data was not found in sequence, Verify setup and Rerun.", -1);
                        }

                        // Same 0.030 offset, 0.002 window and +0.6 rule as the first ping voltage,
                        // applied here to the second ping.
                        double AvgVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, pingDetected.dStartTime + 0.030, 0.002, "");
                        AvgVoltage = AvgVoltage + 0.6;
                        if ((AvgVoltage >= 5) && (AvgVoltage <= 20.4))
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PingVloadT600, AvgVoltage.FormatVolt(Units.VOLTS, 3).ToString() + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PingVloadT600, AvgVoltage.FormatVolt(Units.VOLTS, 3).ToString() + ResultmessageFail);


                        // Nominal Frequency... DP1 at 360kHz 
                        AssersionMsg msgFreq_360 = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.OpTest && !x.MsgDesc.Contains("Depth") && x.iMsgInd > pingDetected.iMsgInd);
                        // The DP1 frequency comes from the first non-Depth OpTest assertion after
                        // the second ping. Both 360kHz readings are held to the inclusive 358 to
                        // 362 window.
                        if (msgFreq_360 != null)
                        {
                            if ((msgFreq_360.F_operatingFreq_kHz >= 358) && (msgFreq_360.F_operatingFreq_kHz <= 362))
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1_360kHz, msgFreq_360.F_operatingFreq_kHz.ToString("###.##") + "kHz" + ResultmessagePass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1_360kHz, msgFreq_360.F_operatingFreq_kHz.ToString("###.##") + "kHz" + ResultmessageFail);

                            // This search starts after msgFreq_360 rather than after the ping, so
                            // Conf1 always reads an assertion with a higher message index than the
                            // DP1 reading. If DP1 is missing, the Conf1 check does not run.
                            assersionMsg = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.OpTest && !x.MsgDesc.Contains("Depth") && x.iMsgInd > msgFreq_360.iMsgInd);
                            if (assersionMsg != null)
                            {
                                if ((assersionMsg.F_operatingFreq_kHz >= 358) && (assersionMsg.F_operatingFreq_kHz <= 362))
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Conf1_360kHz, assersionMsg.F_operatingFreq_kHz.ToString("###.##") + "kHz" + ResultmessagePass);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Conf1_360kHz, assersionMsg.F_operatingFreq_kHz.ToString("###.##") + "kHz" + ResultmessageFail);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Conf1_360kHz Freq measurement data was not found, Verify setup and Rerun.", -1);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("DP1_360kHz Freq measurement data was not found, Verify setup and Rerun.", -1);
                        }// End of Nominal Frequency... DP1 at 360kHz 
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("DP1_360kHz VRect measurement data was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("DP1 at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }

                // Power Transfer - ID & CFG
                QIPhaseControl qiPhase_ID_CFG = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qiPhase_DP1_1.index, 0, MsgType.Base_Id_Pkt, 0);
                // Chained to the second ping phase by its index. A null result ends the method
                // with false before the second negotiation phase is searched.
                if (qiPhase_ID_CFG != null)
                {
                    // This assignment overwrites imsg, which is why the PT packet has to be used
                    // before this point.
                    imsg = GetExpectedQIMessage(qiPhase_ID_CFG.qIMsgs, MsgType.Configuration, MsgDecodedEnum.Cfg_Mpp_Ver, -1);
                    if (imsg != null)
                    {
                        // Samples 0.002 before the configuration packet's start, with the same
                        // 0.001 window and +0.6 rule as the first configuration-start check.
                        double AvgVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, imsg.dStartTime - 0.002, 0.001, "");
                        AvgVoltage = AvgVoltage + 0.6;
                        if ((AvgVoltage >= 5) && (AvgVoltage <= 20.4))
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CfgVload_360kHz, AvgVoltage.FormatVolt(Units.VOLTS, 3) + ResultmessagePass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CfgVload_360kHz, AvgVoltage.FormatVolt(Units.VOLTS, 3) + ResultmessageFail);

                        QIMsg msgrsp = GetQImessageResponse(qiPhase_ID_CFG.qIMsgs, imsg, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgrsp != null)
                        {
                            // CapMppAck_Pkt is the only passing response type, as in the first
                            // configuration phase.
                            if (msgrsp.msgType == MsgType.CapMppAck_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CapMppAck_360kHz, "Y" + ResultmessagePass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CapMppAck_360kHz, "N" + ResultmessageFail);
                        }
                        else
                        {
                            // Unlike the first configuration phase, a missing response here marks
                            // testobj FAIL and adds no CapMppAck_360kHz entry.
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("MPP ACK response not observed in 360kHz sequence, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Configuration packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // A second XID read with the same present-or-skip rule as the first. Its
                    // entries go to the _360kHz report fields.
                    imsg = GetExpectedQIMessage(qiPhase_ID_CFG.qIMsgs, MsgType.Ex1_XId_Pkt, MsgDecodedEnum.XIDbase, -1);
                    if (imsg != null)
                    {
                        QIMsgElement el;
                        el = imsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDbase);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XIDbasePowerClass_360kHz, el.ParamValue.ToString() + ResultmessagePass);
                        el = imsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDsupplier);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XIDbaseManufacturerID_360kHz, el.ParamValue.ToString() + ResultmessagePass);
                        el = imsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDgp_Count);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.GpcountXIDresponse_360kHz, el.DecodedVal.ToString() + ResultmessagePass);
                        el = imsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDdeviceType);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DeviceType_360kHz, el.ParamValue.ToString() + ResultmessagePass);
                        el = imsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDhw_Version);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HwVerXID_360kHz, el.ParamValue.ToString() + ResultmessagePass);
                        el = imsg.iMsgElements.GetMsgElement(MsgDecodedEnum.XIDfw_Version);
                        if (el != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SwVerXID_360kHz, el.ParamValue.ToString() + ResultmessagePass);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("XID packet in 360kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    // Unlike most checks, a missing PCH packet both adds an "N,Fail" entry and
                    // marks testobj FAIL.
                    imsg = GetExpectedQIMessage(qiPhase_ID_CFG.qIMsgs, MsgType.Power_Control_Hold_off, MsgDecodedEnum.Pch, -1);
                    if (imsg != null)
                    {
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PCH, "Y" + ResultmessagePass);
                    }
                    else         //this should not happen
                    {
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PCH, "N" + ResultmessageFail);
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PCH packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("ID&CFG phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }

                // Power Transfer - Neg
                QIPhaseControl qiPhase_NEG1 = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qiPhase_ID_CFG.index, 0, MsgType.NONE, 0);
                // Chained to the second ID and configuration phase by its index. MsgType.NONE is
                // passed where the other phase lookups give a message type.
                if (qiPhase_NEG1 != null)
                {
                    //XCAP packet
                    imsg = GetExpectedQIMessage(qiPhase_NEG1.qIMsgs, MsgType.Power_Transmitter_Extended_Capability, MsgDecodedEnum.Xcap, -1);
                    // The XCAP request and its response use the same find-request, find-response,
                    // ACK/NAK pattern as the first negotiation phase.
                    if (imsg != null)
                    {
                        QIMsg msgrsp = GetQImessageResponse(qiPhase_NEG1.qIMsgs, imsg, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgrsp != null)
                        {
                            if (msgrsp.msgType == MsgType.SPP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XCAPAck, "ACK" + ResultmessagePass);
                            else if (msgrsp.msgType == MsgType.SNP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XCAPAck, "NAK" + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("XCAP response in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("XCAP in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // PLA Packet
                    imsg = GetExpectedQIMessage(qiPhase_NEG1.qIMsgs, MsgType.Start_Nego, MsgDecodedEnum.Nego_Msg_Req, 3);
                    // The request is looked up with the argument 3. Both the missing-request and
                    // missing-response branches record the same description text.
                    if (imsg != null)
                    {
                        QIMsg msgrsp = GetQImessageResponse(qiPhase_NEG1.qIMsgs, imsg, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgrsp != null)
                        {
                            QIMsgElement el = msgrsp.iMsgElements.GetMsgElement(MsgDecodedEnum.Op_Freq);
                            // C# binds the else below to the inner range test, not to this null
                            // test. A missing Op_Freq element therefore adds no entry and records
                            // no failure. The limit works out to 5000 to 15000 inclusive (1.5 ×
                            // 1000 × 10), so 15000 passes and 15001 fails.
                            if (el != null)
                                if ((el.ParamValue >= 5000) && (el.ParamValue <= 1.5 * 1000 * 10))
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MnOpFreq, el.ParamValue.ToString() + ResultmessagePass);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MnOpFreq, el.ParamValue.ToString() + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // Found directly by message type and manufacturer-defined category rather than
                    // through GetExpectedQIMessage, taking the first match in list order.
                    imsg = qiPhase_NEG1.qIMsgs.Find(x => (x.msgType == MsgType.Fld_PktX) && x.msgCategory == MsgCategory.MSGCAT_MFR_DEFINE);
                    if (imsg != null)
                    {
                        QIMsg msgrsp = GetQImessageResponse(qiPhase_NEG1.qIMsgs, imsg, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgrsp != null)
                        {
                            if (msgrsp.msgType == MsgType.SPP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAPXAck, "ACK" + ResultmessagePass);
                            else if (msgrsp.msgType == MsgType.SNP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAPXAck, "NAK" + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc(" Response for PLAPX packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PLAPX packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // Another Nego_Msg_Req request, this time with the argument 4. Two values from
                    // its response are checked below.
                    imsg = GetExpectedQIMessage(qiPhase_NEG1.qIMsgs, MsgType.Start_Nego, MsgDecodedEnum.Nego_Msg_Req, 4);
                    if (imsg != null)
                    {
                        QIMsg msgrsp = GetQImessageResponse(qiPhase_NEG1.qIMsgs, imsg, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgrsp != null)
                        {
                            QIMsgElement el;
                            el = msgrsp.iMsgElements.GetMsgElement(MsgDecodedEnum.PtPwr);
                            // Because the inner if has its own else, the following else pairs with
                            // this null test. A missing element here does mark testobj FAIL,
                            // unlike the Op_Freq check above. DecodedVal passes from 10.0 to 20.0
                            // inclusive.
                            if (el != null)
                                if ((el.DecodedVal >= 10.0) && (el.DecodedVal <= 20.0))
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MnPP, el.DecodedVal.ToString() + ResultmessagePass);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MnPP, el.DecodedVal.ToString() + ResultmessageFail);
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Potential Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                            }

                            // Same 10.0 to 20.0 inclusive rule, applied to the Pnmax element of
                            // the same response. Both power entries are reported from DecodedVal.
                            el = msgrsp.iMsgElements.GetMsgElement(MsgDecodedEnum.Pnmax);
                            if (el != null)
                                if ((el.DecodedVal >= 10.0) && (el.DecodedVal <= 20.0))
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MnNP, el.DecodedVal.ToString() + ResultmessagePass);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MnNP, el.DecodedVal.ToString() + ResultmessageFail);
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Negotiable Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Response for GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // rp packet - Nego
                    imsg = GetExpectedQIMessage(qiPhase_NEG1.qIMsgs, MsgType.Special_Pkt, MsgDecodedEnum.Special_Mfr_Pkt, 4);
                    // The remaining special-packet checks differ only in their argument (4, 243,
                    // 0) and in the report field they fill.
                    if (imsg != null)
                    {
                        QIMsg msgrsp = GetQImessageResponse(qiPhase_NEG1.qIMsgs, imsg, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgrsp != null)
                        {
                            if (msgrsp.msgType == MsgType.SPP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SrqRpAck, "ACK" + ResultmessagePass);
                            else if (msgrsp.msgType == MsgType.SNP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SrqRpAck, "NAK" + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Response message for SRQ/rp packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("SRQ/rp packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // egpl packet - Nego
                    imsg = GetExpectedQIMessage(qiPhase_NEG1.qIMsgs, MsgType.Special_Pkt, MsgDecodedEnum.Special_Mfr_Pkt, 243);
                    if (imsg != null)
                    {
                        QIMsg msgrsp = GetQImessageResponse(qiPhase_NEG1.qIMsgs, imsg, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgrsp != null)
                        {
                            if (msgrsp.msgType == MsgType.SPP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SrqEgplAck, "ACK" + ResultmessagePass);
                            else if (msgrsp.msgType == MsgType.SNP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SrqEgplAck, "NAK" + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Response message for SRQ/egpl packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("SRQ/egpl packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    //optional
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SrqMnmfAck, "NA");

                    // en packet - Nego
                    imsg = GetExpectedQIMessage(qiPhase_NEG1.qIMsgs, MsgType.Special_Pkt, MsgDecodedEnum.Special_Mfr_Pkt, 0);
                    // Just above, SrqMnmfAck is always added as a bare "NA" with no lookup and no
                    // verdict. This check uses the argument 0 again, like the enable check of the
                    // first negotiation phase, but searches this phase's messages.
                    if (imsg != null)
                    {
                        QIMsg msgrsp = GetQImessageResponse(qiPhase_NEG1.qIMsgs, imsg, MsgDecodedEnum.ReqPwrAck, MsgDecodedEnum.ReqPwrAck);
                        if (msgrsp != null)
                        {
                            if (msgrsp.msgType == MsgType.SPP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SrqEnMfAck, "ACK" + ResultmessagePass);
                            else if (msgrsp.msgType == MsgType.SNP_Pkt)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.SrqEnMfAck, "NAK" + ResultmessageFail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Response message for SRQ/en packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("SRQ/en packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Negotiation phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
            }
            catch (Exception)        //Exception Handling is Mandatory, 
            {
                // Every exception lands here, including null dereferences and an empty-list
                // First() or Last(). Report entries that were already appended stay in
                // QIHelper.MppReportDataFields, so a run that ends here can leave a partial
                // report.
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Validation stopped on an unexpected error, Verify setup and Rerun.", -1);
                return false;
            }
            // Reached only when the try block finishes. So true only means no phase was missing
            // and no exception occurred. Packet-level failures are recorded on testobj, not in
            // this return value.
            Validate_MPP_Success = true; // All packets are found
            return Validate_MPP_Success;
        }
    }

}
