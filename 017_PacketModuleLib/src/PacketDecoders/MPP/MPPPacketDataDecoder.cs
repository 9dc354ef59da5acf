/*
 * Turns the payload bytes of one packet, held in QIMsg.PktByteList, into QIMsgElement records.
 * Each record carries a field tag, the raw number, a scaled value, display text, a byte label and
 * a bit-range string. MPP_MessageDecoder picks one decoder from msgType and the direction flag,
 * then appends that decoder's list to qIMsg.iMsgElements. Each decoder builds a fresh list, reads
 * from index 1 upward, and returns an empty list when the packet is shorter than it needs. A few
 * decoders read or set static state in DecodeHelper, FWAppObj.FWHost or AppController, so the same
 * bytes can decode differently depending on earlier packets and the current application mode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using AppFrameWork;
using PacketModuleLib;
using System.IO;
using System.Diagnostics.Eventing.Reader;

namespace PacketModuleLib.PacketDecoders.MPP
{
    /// <summary>
    /// Declares no fields, so an instance carries no per-packet state and can be reused across
    /// packets. Any state that persists between packets lives in the static helpers that individual
    /// decoders read or set.
    /// </summary>
    public class MPPPacketDataDecoder
    {
        /// <summary>
        /// IsPTxPkt selects between two dispatch tables: false for the receiver-side layouts, true
        /// for the transmitter-side ones. Results are appended with AddRange and never replace what
        /// is already there, so decoding the same QIMsg twice doubles its elements. An msgType that
        /// matches no branch in the chosen table leaves iMsgElements untouched.
        /// </summary>
        public void MPP_MessageDecoder(QIMsg qIMsg, bool IsPTxPkt = false)
        {
            // Receiver-side table. Several msgType values (GPH0, GRQ, XDS, SDSR, SADC, Report,
            // PLAReport0) also appear in the transmitter table below with a different decoder.
            // Moving a case between the two tables changes how the same bytes are read.
            if (!IsPTxPkt)
            {
                // In this direction GPH0 is read as a cloak request with a 3-bit reason. In the
                // transmitter table the same type goes to EndOFPower_PTx_Decode, which uses a
                // 4-bit reason field instead.
                if (qIMsg.msgType == MsgType.GPH0)
                {
                    qIMsg.iMsgElements.AddRange(CloakDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.IdPkt)
                {
                    qIMsg.iMsgElements.AddRange(IdentificationPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.XID)
                {
                    qIMsg.iMsgElements.AddRange(ExtendedControlErrorDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.SRQ)
                {
                    qIMsg.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.GRQ)
                {
                    qIMsg.iMsgElements.AddRange(GetRequestPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.XDS)
                {
                    qIMsg.iMsgElements.AddRange(EnabledDataStreamsPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.SDSR)
                {
                    qIMsg.iMsgElements.AddRange(Simultaneous_Data_Stream_ResponsePacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.GPH3)
                {
                    qIMsg.iMsgElements.AddRange(Ping_PacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.SADC)
                {
                    qIMsg.iMsgElements.AddRange(Simultaneous_Auxiliary_Data_Control_PacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Report)
                {
                    qIMsg.iMsgElements.AddRange(ReportPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PLAReport1)
                {
                    // PLAReport1 is routed to the extended power-loss decoder, and PLAReport0
                    // further down goes to PowerLossAccountingParameters_PacketDecode. The two
                    // share a byte layout but differ in the scaled text they print.
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_ExtendedPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.XID2)
                {
                    qIMsg.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.XID3)
                {
                    qIMsg.iMsgElements.AddRange(ExtendedPowerReceiverCapabilitiesPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PLA)
                {
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_PacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PLAReport0)
                {
                    qIMsg.iMsgElements.AddRange(PowerLossAccountingParameters_PacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PLAReport2 || qIMsg.msgType == MsgType.HIDControlData || qIMsg.msgType == MsgType.HIDControlGoticks ||
                       qIMsg.msgType == MsgType.HIDKeyboardData || qIMsg.msgType == MsgType.HIDKeyboardGoticks || qIMsg.msgType == MsgType.HIDRelativePointer ||
                       qIMsg.msgType == MsgType.HIDRelativeGoticks || qIMsg.msgType == MsgType.HIDAbsolutePointer || qIMsg.msgType == MsgType.HIDAbsoluteGoticks ||
                       qIMsg.msgType == MsgType.ADT || qIMsg.msgType == MsgType.ADTGoticks || qIMsg.msgType == MsgType.ADT3)
                {
                    // This list of HID, ADT and PLAReport2 types is repeated word for word in the
                    // transmitter table. Both lead to the same data-transport decoder, so its
                    // output does not depend on IsPTxPkt.
                    qIMsg.iMsgElements.AddRange(SimultaneousAuxiliaryDataTransportPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PRxProp1A || qIMsg.msgType == MsgType.PRxProp1B || qIMsg.msgType == MsgType.PRxProp2A ||
                       qIMsg.msgType == MsgType.PRxProp2B || qIMsg.msgType == MsgType.PRxProp39 || qIMsg.msgType == MsgType.PRxProp49 ||
                       qIMsg.msgType == MsgType.PRxProp59 || qIMsg.msgType == MsgType.PRxProp79 || qIMsg.msgType == MsgType.GPH11)
                {
                    // Proprietary receiver types get no field layout. Their payload is emitted
                    // byte by byte as hex.
                    qIMsg.iMsgElements.AddRange(MPP_ProprietaryPackets(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.EPT)
                {
                    // EPT is the last receiver case. Its text for codes 14 and 15 depends on
                    // static application state read at decode time.
                    qIMsg.iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsg));
                }
            }
            else
            {
                // Transmitter-side table, entered only when the caller passes IsPTxPkt as true.
                if (qIMsg.msgType == MsgType.GPH0)
                {
                    qIMsg.iMsgElements.AddRange(EndOFPower_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.RCS)
                {
                    qIMsg.iMsgElements.AddRange(RegulationControlStatus_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.CSR)
                {
                    qIMsg.iMsgElements.AddRange(ChargeStatus_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.GRQ)
                {
                    qIMsg.iMsgElements.AddRange(GetRequest_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.XDS)
                {
                    qIMsg.iMsgElements.AddRange(EnabledDataStreams_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.IOV)
                {
                    qIMsg.iMsgElements.AddRange(InvertorVoltage_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.SDSR)
                {
                    qIMsg.iMsgElements.AddRange(SDSR_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.EKEST)
                {
                    qIMsg.iMsgElements.AddRange(Estimated_KEST_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.GPH7)
                {
                    qIMsg.iMsgElements.AddRange(Pong_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.SADC)
                {
                    qIMsg.iMsgElements.AddRange(SADC_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Report)
                {
                    qIMsg.iMsgElements.AddRange(Report_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.XID4)
                {
                    qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_Identification_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.XI5)
                {
                    qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PLAReport0)
                {
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_Params_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PLAReport2 || qIMsg.msgType == MsgType.HIDControlData || qIMsg.msgType == MsgType.HIDControlGoticks ||
                       qIMsg.msgType == MsgType.HIDKeyboardData || qIMsg.msgType == MsgType.HIDKeyboardGoticks || qIMsg.msgType == MsgType.HIDRelativePointer ||
                       qIMsg.msgType == MsgType.HIDRelativeGoticks || qIMsg.msgType == MsgType.HIDAbsolutePointer || qIMsg.msgType == MsgType.HIDAbsoluteGoticks ||
                       qIMsg.msgType == MsgType.ADT || qIMsg.msgType == MsgType.ADTGoticks || qIMsg.msgType == MsgType.ADT3)
                {
                    qIMsg.iMsgElements.AddRange(SimultaneousAuxiliaryDataTransportPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.GPH08)
                {
                    // GPH08 is decoded by ErrorStatus, whose text for the same two bits changes
                    // with FWAppObj.FWHost.AppMode.
                    qIMsg.iMsgElements.AddRange(ErrorStatus(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PROP_EPP || qIMsg.msgType == MsgType.PROP_EPPGoticks || qIMsg.msgType == MsgType.PROP_HEPP ||
                       qIMsg.msgType == MsgType.PROP_HEPPGoticks || qIMsg.msgType == MsgType.PROP_IPP || qIMsg.msgType == MsgType.PROP_IPPGoticks ||
                       qIMsg.msgType == MsgType.PROP_SPP || qIMsg.msgType == MsgType.GPHDepE)
                {
                    // Transmitter proprietary types use a byte-by-byte hex dump identical to the
                    // receiver-side one.
                    qIMsg.iMsgElements.AddRange(MPP_PTx_ProprietaryPackets(qIMsg));
                }
            }
        }

        /// <summary>
        /// Reads a version byte, a 16-bit code, an extension flag, a 20-bit random identifier and
        /// manufacturer bits. As a side effect it refreshes DecodeHelper.DecodedSpecmode whenever a
        /// long enough packet arrives.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            // Needs at least 9 bytes, although the highest index read is 7. A packet of 8 bytes or
            // fewer returns an empty list, and the spec-mode refresh below is skipped too.
            if (qi_Msg.PktByteList.Count > 8)
            {
                int majorVersion = 0, minorVersion = 0;
                string byteIndRange = "[7:4]";
                byte v = qi_Msg.PktByteList[1];
                // Byte 1 holds two nibbles. For example, 0x21 gives major 2 here and minor 1
                // below.
                byte temp = (byte) ((v >> 4) & 0x0F);
                majorVersion = temp;
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MajorVersion, temp, temp, "Major Version: " + temp, ByteInd.B1, byteIndRange));

                byteIndRange = "[3:0]";
                temp = (byte) (v & 0x0F);
                minorVersion = temp;
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MinorVersion, temp, temp, "Minor Version: " + temp, ByteInd.B1, byteIndRange));

                // Updates shared static state from the current DecodeHelper.DecodedAppmode. Later
                // decoders that consult the spec mode see the value set here, so the result
                // depends on packets arriving in order.
                DecodeHelper.DecodedSpecmode = AppController.UpdateQiSpecVersionWrtCert(DecodeHelper.DecodedAppmode);
                byteIndRange = "[7:0]";
                v = qi_Msg.PktByteList[2];
                byte v1 = qi_Msg.PktByteList[3];
                // Bytes 2 and 3 form a big-endian 16-bit value. For example, 0x01 and 0x2C give
                // 300.
                uint prmc = (uint) ((v << 8) | v1);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.PRMC, (int) prmc, prmc, "PRMC: " + prmc, ByteInd.B26, byteIndRange));

                byteIndRange = "[7:7]";
                v1 = qi_Msg.PktByteList[4];
                v = (byte) ((v1 >> 7) & 0x01);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Extended, v, v, "Ext: " + v, ByteInd.B33, byteIndRange));

                byteIndRange = "B3[6:0] + B4[7:0] + B5[7:3] ";
                byte temp1 = (byte) (v1 & 0x7F);
                // Joins 7 bits of byte 4, all of byte 5 and the top 5 bits of byte 6 into 20 bits.
                // For example, byte 4 = 0x81, byte 5 = 0x00, byte 6 = 0x08 gives (1<<13)|(0<<5)|1
                // = 8193, while the Ext bit above reads 1 from the same byte 4.
                uint randomIdentifier = (uint) ((temp1 << 13) | (qi_Msg.PktByteList[5] << 5) | ((qi_Msg.PktByteList[6] >> 3) & 0x1F));
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.RandomIdentifier, (int) randomIdentifier, randomIdentifier, "Random Identifier: " + randomIdentifier, "B3[6:0]-B5[7:3]", byteIndRange));

                byteIndRange = "[2:0]";
                // The low 3 bits of byte 6, left over from the random identifier, are reported as
                // one manufacturer field. Byte 7 follows as a second element with the same tag.
                uint upperByte = (byte) (qi_Msg.PktByteList[6] & 0x07);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MfgRsvd, (int) upperByte, upperByte, "Mfg Rsvd: " + upperByte, ByteInd.B6, byteIndRange));

                byteIndRange = "[7:0]";
                uint lowerByte = qi_Msg.PktByteList[7];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MfgRsvd, (int) lowerByte, lowerByte, "Mfg Rsvd: " + lowerByte, "B6", byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Splits byte 1 into a 5-bit reserved field and a 3-bit reason code.
        /// </summary>
        public List<QIMsgElement> CloakDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string byteIndRange = "[7:3]";
                byte v = qi_Msg.PktByteList[1];
                byte v1 = (byte) ((v >> 3) & 0x1F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B1, byteIndRange));

                byteIndRange = "[2:0]";
                v1 = (byte) (v & 0x07);
                string decodedReason = "Unknown";
                // The mask leaves only 0 to 7, so every value gets a label and "Unknown" cannot
                // survive. Only 7 reaches the ">= 7" branch.
                if (v1 == 0)
                    decodedReason = "Cloak: Generic";
                else if (v1 == 1)
                    decodedReason = "Cloak: Forced";
                else if (v1 == 2)
                    decodedReason = "Cloak: Thermally Constrained";
                else if (v1 == 3)
                    decodedReason = "Cloak: Insufficient Power";
                else if (v1 == 4)
                    decodedReason = "Cloak: Coex Mitigation";
                else if (v1 == 5)
                    decodedReason = "Cloak: End Of Charge";
                else if (v1 == 6)
                    decodedReason = "Cloak: PTx Initiated";
                else if (v1 >= 7)
                    decodedReason = "Reserved";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reason, v1, v1, "Reason: " + decodedReason, ByteInd.B1, byteIndRange));
            }
            return decodedData;
        }

        public List<QIMsgElement> ExtendedControlErrorDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string byteIndRange = "[7:0]";
                // Byte 1 is turned into a signed integer by
                // StaticHelpers.ConvertTwosComplementByteToInteger. That integer is both the raw
                // and the display value.
                int v = StaticHelpers.ConvertTwosComplementByteToInteger(qi_Msg.PktByteList[1]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ControlErrorValue, v, v, "Control Error Value: " + v, ByteInd.B1, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 is a request code and byte 2 its parameter. Which parameter layout applies, and
        /// how it is scaled, depends entirely on the code.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            var byteind = "[7:0]";
            var bitind = "";
            // Both bytes are read before any branch runs. Each branch then reuses v for
            // sub-fields, so after the first Add, v no longer holds the request code.
            if (qIMsg.PktByteList.Count > 2)
            {
                byte v = qIMsg.PktByteList[1];
                byte v1 = qIMsg.PktByteList[2];
                // && binds tighter than ||, so this reads as codes 249 to 252, or 241. This test
                // runs before the specific codes below, and none of those overlap it.
                if (v >= 249 && v <= 252 || v == 241)  //undefined field in Spec
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "Reserved", ByteInd.B1, byteind));
                else if (v == 240)
                {
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "Frequency Selection", ByteInd.B1, byteind));
                    bitind = "[7:2]";
                    // For code 240 only the low two bits of byte 2 carry meaning. With a 2-bit
                    // mask every value lands in the 1 or the 0/2/3 branch, so "Unknown" is not
                    // reached.
                    v = (byte) ((v1 >> 2) & 0x3F);
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved: " + v, ByteInd.B2, bitind));
                    bitind = "[1:0]";
                    v = (byte) (v1 & 0x03);
                    string strNoisePingFreq = "";
                    if (v == 1)
                        strNoisePingFreq = "360 kHz";
                    else if (v == 0 || v == 2 || v == 3)
                        strNoisePingFreq = "Reserved";
                    else
                        strNoisePingFreq = "Unknown";
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.FrequencySelector, v, v, "Frequency Selector:" + strNoisePingFreq, ByteInd.B2, bitind));
                }
                else if (v == 243)
                {
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "Extended Power Level Selection", ByteInd.B1, byteind));
                    byteind = "[7:0]";
                    // Load power is byte 2 in tenths of a watt. For example, 50 scales to 5 W, and
                    // the raw byte stays in the second argument.
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.LoadPower, v1, v1 * 0.1, "Load Power: " + v1 * 0.1 + "W", ByteInd.B2, byteind));
                }
                else if (v == 245)
                {
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "Cloak Ping Delay Low", ByteInd.B1, byteind));
                    byteind = "[7:0]";
                    // The low delay uses the whole of byte 2 in tenths of a second. For example,
                    // 25 gives 2.5 S.
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.CloakDelay, v1, v1 * 0.1, "Cloak Ping Delay: " + v1 * 0.1 + " S", ByteInd.B2, byteind));
                }
                else if (v == 246)
                {
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "Power Control Profile", ByteInd.B1, byteind));
                    byteind = "[7:1]";
                    // Bit 0 of byte 2 picks the profile. The upper seven bits are split off first
                    // as a reserved element.
                    v = (byte) ((v1 >> 1) & 0x7F);
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved", ByteInd.B2, byteind));
                    byteind = "[0:0]";
                    v = (byte) (v1 & 0x01);
                    string decodedValue = "Unknown";
                    if (v == 0)
                        decodedValue = "Default Profile Selected";
                    else if (v == 1)
                        decodedValue = "Low-K power profile";
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.PowerControlProfile, v, v, v + "-" + decodedValue, ByteInd.B2, byteind));
                }
                else if (v == 247)
                {
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "Cloak Ping Delay High", ByteInd.B1, byteind));
                    byteind = "[7:2]";
                    v = (byte) ((v1 >> 2) & 0x3F);
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved", ByteInd.B2, byteind));
                    byteind = "[1:0]";
                    v = (byte) (v1 & 0x03);
                    // The high delay uses only bits 1 to 0 of byte 2, so it can reach at most 0.3
                    // S.
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.CloakDelayHigh, v, v * 0.1, "Cloak Delay: " + v * 0.1 + "S", ByteInd.B2, byteind));
                }
                else if (v == 248)
                {
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "Cloak Detect Ping Interval", ByteInd.B1, byteind));
                    byteind = "[7:4]";
                    v = (byte) ((v1 >> 4) & 0x0F);
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved", ByteInd.B2, byteind));
                    byteind = "[3:0]";
                    v = (byte) (v1 & 0x0F);
                    // The ping interval is the low nibble in tenths of a second. For example, 0x0A
                    // gives 1 S.
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.CloakDetectPingValue, v, v * 0.1, "Cloak Detect Ping Value: " + v * 0.1 + "S", ByteInd.B2, byteind));
                }
                else if (v >= 224 && v <= 239)   //vendor specification
                {
                    // Codes 224 to 239 are labelled "MPPProp", and byte 2 is shown as-is.
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "MPPProp", ByteInd.B1, byteind));
                    byteind = "[7:0]";
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.MPPImplementationSpecific, v1, v1, "Implementation Specific " + v1, ByteInd.B2, byteind));
                }
                else if (v == 0 || v == 5)
                {
                    string decodedValue = "";
                    if (v == 0)
                        decodedValue = "End negotiation";
                    else
                        decodedValue = "Re-ping delay";
                    // Codes 0 and 5 share one shape: a label chosen by the code, then byte 2 as a
                    // plain parameter.
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, decodedValue, ByteInd.B1, byteind));
                    byteind = "[7:0]";
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.Parameter, v1, v1, "Parameter: " + v1, ByteInd.B2, byteind));
                }
                else if (v == 160)
                {
                    byteind = "[7:0]";
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "PLA Format selection", ByteInd.B1, byteind));
                    byteind = "[7:2]";
                    v = (byte) ((v1 >> 2) & 0x3F);
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved" + v, ByteInd.B2, byteind));
                    byteind = "[1:0]";
                    v = (byte) (v1 & 0x3);
                    // Code 160 keeps only the low two bits of byte 2 as the identifier. The upper
                    // six bits go out first as a reserved element.
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.PLAIDEnum, v, v, "PLA_ID" + v, ByteInd.B2, byteind));
                }
                else if (v == 7 && FWAppObj.FWHost.IdentificatioPacketVersion >= 2.1)
                {
                    // Code 7 is given its hold-off meaning only when
                    // FWAppObj.FWHost.IdentificatioPacketVersion is at least 2.1. Otherwise it
                    // drops to the "Unknown" branch below.
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "power control hold-off", ByteInd.B1, byteind));
                    byteind = "[7:0]";
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.powercontrolholdofTime, v1, v1, "power control hold-off Time: " + v1 + " ms", ByteInd.B2, byteind));
                }
                else  //none for target, and undefined in Spec
                {
                    // Covers every code not matched above, including 242, 244 and 253 to 255. At
                    // this point bitind is still the empty string it started with.
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v, v, "Unknown", ByteInd.B1, byteind));
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.Parameter, v1, v1, "Parameter: " + v1, ByteInd.B2, bitind));
                }
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 is reserved, and byte 2 splits into 3 reserved bits and a 5-bit request
        /// identifier.
        /// </summary>
        public List<QIMsgElement> GetRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string byteIndRange = "[7:0]";
                byte v = qIMsg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved: " + v, ByteInd.B1, byteIndRange));
                v = qIMsg.PktByteList[2];
                byteIndRange = "[7:5]";
                byte v1 = (byte) ((v >> 5) & 0x07);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B2, byteIndRange));
                byteIndRange = "[4:0]";
                v1 = (byte) (v & 0x1F);
                string decodedReason = "Unknown";
                // Only identifiers 0, 2 to 7, 9, 12 and 16 get names. Every other value from 0 to
                // 31, such as 1, 8 or 17, stays "Unknown".
                if (v1 == 0)
                    decodedReason = "PTx Extended Identification";
                else if (v1 == 2)
                    decodedReason = "PTx Inverter Voltage";
                else if (v1 == 3)
                    decodedReason = "PTx Power Loss Accounting Parameters";
                else if (v1 == 4)
                    decodedReason = "PTx Extended Capabilities";
                else if (v1 == 5)
                    decodedReason = "PTx Regulation Control Status";
                else if (v1 == 6)
                    decodedReason = "PTx Charge Status";
                else if (v1 == 7)
                    decodedReason = "PTx Estimated K";
                else if (v1 == 9)
                    decodedReason = "PTx error Status";
                else if (v1 == 12)
                    decodedReason = "MatedQ Result";
                else if (v1 == 16)
                    decodedReason = "Calibration Capabilities";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Parameter, v1, v1, decodedReason, ByteInd.B2, byteIndRange));
            }
            return decodedData;
        }

        public List<QIMsgElement> EnabledDataStreamsPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string byteIndRange = "[7:0]";
                byte v = qIMsg.PktByteList[1];
                // Bytes 1 and 2 form a big-endian 16-bit value. For example, 0x01 and 0x00 give
                // 256, which falls in the proprietary range.
                uint v1 = (uint) ((v << 8) | qIMsg.PktByteList[2]);
                string decodedValue = String.Empty;
                // Values 0, 3, 129 to 255 and anything above 32768 match no branch, so their
                // display text stays empty.
                if (v1 == 1)
                    decodedValue = "Reserved";
                else if (v1 == 2)
                    decodedValue = "QI Authentication";
                else if (v1 >= 4 && v1 <= 128)
                    decodedValue = "Reserved";
                else if (v1 >= 256 && v1 <= 32768)
                    decodedValue = "Proprietary range";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.EnabledDataStreams, (int) v1, v1, decodedValue, ByteInd.B35, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 is reserved, byte 2 carries a 4-bit stream number and byte 3 a 2-bit response
        /// code. It needs at least 4 bytes.
        /// </summary>
        public List<QIMsgElement> Simultaneous_Data_Stream_ResponsePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string byteIndRange = "[7:0]";
                byte v = qIMsg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved: " + v, ByteInd.B1, byteIndRange));
                byteIndRange = "[7:4]";
                v = qIMsg.PktByteList[2];
                byte v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B2, byteIndRange));
                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                string decodedValue = "Unknown";
                if (v1 == 0)
                    decodedValue = "Reserved";
                else if (v1 == 1)
                    decodedValue = "Qi Authentication";
                else if (v1 >= 2 && v1 <= 7)
                    decodedValue = "Reserved";
                else if (v1 >= 8 && v1 <= 15)
                    decodedValue = "Proprietary range";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.StreamNumber, v1, v1, "Stream Number: " + decodedValue, ByteInd.B2, byteIndRange));
                byteIndRange = "[7:2]";
                v = qIMsg.PktByteList[3];
                v1 = (byte) ((v >> 2) & 0x3F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B3, byteIndRange));
                byteIndRange = "[1:0]";
                v1 = (byte) (v & 0x03);
                // The response code is two bits wide, so one of the four labels always overwrites
                // the stream text that decodedValue held before.
                if (v1 == 0)
                    decodedValue = "ACK";
                else if (v1 == 1)
                    decodedValue = "UNEXPECTED";
                else if (v1 == 2)
                    decodedValue = "ERR_BUSY";
                else if (v1 == 3)
                    decodedValue = "ERR_CRC";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.SDSR, v, v, decodedValue, ByteInd.B3, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Dumps every payload byte from index 1 up to, but not including, the last byte as
        /// upper-case hex. Each position i is cast straight to ByteInd for its label.
        /// </summary>
        public List<QIMsgElement> MPP_ProprietaryPackets(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedPktDataBytes = new List<QIMsgElement>(); //Proprietary_Payload
            string byteIndRange = "[7:0]";
            // The "Count - 1" bound leaves the final byte out. A list of 5 bytes yields indexes 1,
            // 2 and 3, and a list of 2 or fewer yields nothing.
            for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
            {
                decodedPktDataBytes.Add(new QIMsgElement(MsgDecodedEnum.PropPayload, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Proprietary_Payload: 0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd) (i), byteIndRange));
            }
            return decodedPktDataBytes;
        }

        /// <summary>
        /// Bytes 1 to 3 are passed through unscaled, each as a single element. It needs at least 4
        /// bytes.
        /// </summary>
        public List<QIMsgElement> Ping_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string byteIndRange = "[7:0]";
                byte v = qIMsg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v, v, v.ToString(), ByteInd.B1, byteIndRange));
                v = qIMsg.PktByteList[2];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.AdTId, v, v, "ID: " + v, ByteInd.B2, byteIndRange));
                v = qIMsg.PktByteList[3];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Data, v, v, "Data: " + v, ByteInd.B3, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 holds the request type, byte 2 the stream number, and bytes 3 and 4 a 16-bit
        /// parameter. The parameter's label depends on the request type read first.
        /// </summary>
        public List<QIMsgElement> Simultaneous_Auxiliary_Data_Control_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 4)
            {
                string byteIndRange = "[7:3]";
                byte v = qIMsg.PktByteList[1];
                byte v1 = (byte) ((v >> 3) & 0x1F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B1, byteIndRange));
                byteIndRange = "[2:0]";
                string decodedValue = "Unknown";
                // v2 is kept apart from v and v1 because it is needed again at the end to label
                // the parameter. Overwriting it would relabel that field.
                int v2 = (byte) (v & 0x07);
                if (v2 == 0)
                    decodedValue = "Reset all incoming and outgoing data transports";
                else if (v2 == 1)
                    decodedValue = "Reset incoming and outgoing data transport for stream";
                else if (v2 == 2)
                    decodedValue = "Close and abort data transport";
                else if (v2 == 3)
                    decodedValue = "Close and complete data transport";
                else if (v2 == 4)
                    decodedValue = "Open data transport";
                else if (v2 >= 5 && v2 <= 7)
                    decodedValue = "Reserved";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v2, v2, decodedValue, ByteInd.B1, byteIndRange));
                byteIndRange = "[7:4]";
                v = qIMsg.PktByteList[2];
                v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B2, byteIndRange));
                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                decodedValue = "Unknown";
                if (v1 == 0)
                    decodedValue = "Configuration Stream";
                else if (v1 == 1)
                    decodedValue = "Qi Authentication";
                else if (v1 == 2)
                    decodedValue = "HID Stream";
                else if (v1 >= 3 && v1 <= 15)
                    decodedValue = "Reserved for further use";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.StreamNumber, v1, v1, "Stream Number: " + decodedValue, ByteInd.B2, byteIndRange));
                byteIndRange = "[7:0]";
                decodedValue = "Reserved";
                v = qIMsg.PktByteList[3];
                // Bytes 3 and 4 are big-endian. For example, request 4 with 0x01 and 0x00 is shown
                // as a transfer size of 256.
                uint v3 = (uint) ((v << 8) | qIMsg.PktByteList[4]);
                // Only request types 2, 3 and 4 rename the parameter. Types 0, 1 and 5 to 7 keep
                // the "Reserved" label.
                if (v2 == 2)
                    decodedValue = "0";
                else if (v2 == 3)
                    decodedValue = "CRC-16 computed on the payload";
                else if (v2 == 4)
                    decodedValue = "Transfer size in bytes";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Parameter, (int) v3, v3, decodedValue, ByteInd.B29, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// The low two bits of byte 1 pick between two layouts for bytes 2 to 5. Type 2 reads an
        /// identifier and manufacturer bits, and types 0, 1 and 3 read one 32-bit reserved value.
        /// </summary>
        public List<QIMsgElement> ReportPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string byteIndRange = "[7:5]";
                byte v = qIMsg.PktByteList[1];
                byte v1 = (byte) ((v >> 5) & 0x07);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v1, v1, "0", ByteInd.B1, byteIndRange));
                byteIndRange = "[4:2]";
                v = qIMsg.PktByteList[1];
                v1 = (byte) ((v >> 2) & 0x07);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B1, byteIndRange));
                byteIndRange = "[1:0]";
                v1 = (byte) (v & 0x03);
                string decodedValue = "Unknown";
                // Types 0, 1 and 3 share the reserved layout. With a 2-bit field, 2 is the only
                // other value, so "Unknown" is never shown.
                if (v1 == 0 || v1 == 1 || v1 == 3)
                {
                    decodedValue = "Reserved";
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.ReportType, v1, v1, decodedValue, ByteInd.B1, byteIndRange));
                    byteIndRange = "[7:0]";
                    // Bytes 2 to 5 are joined big-endian. When byte 2 is 0x80 or higher, the (int)
                    // cast in the default unchecked context makes the raw argument negative while
                    // the uint value stays positive.
                    uint v2 = (uint) ((qIMsg.PktByteList[2] << 24) | (qIMsg.PktByteList[3] << 16) | (qIMsg.PktByteList[4] << 8) | qIMsg.PktByteList[5]);
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.ReservedValue, (int) v2, v2, v2.ToString(), ByteInd.B27, byteIndRange));
                }
                else if (v1 == 2)
                {
                    decodedValue = "Receiver Identification";
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.ReportType, v1, v1, decodedValue, ByteInd.B1, byteIndRange));
                    byteIndRange = "[7:7]";
                    uint v2 = (uint) ((qIMsg.PktByteList[2] >> 7) & 0x01);
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int) v2, v2, "Rsvd : " + v2, ByteInd.B2, byteIndRange));
                    byteIndRange = "B1[6:0] + B2[7:0] + B3[7:3]";
                    // Joins byte 2 low 7 bits, byte 3 and byte 4 top 5 bits, the same 20-bit
                    // layout as the identification packet shifted by two bytes. For example, 0x00,
                    // 0x01, 0x08 gives 32 + 1 = 33.
                    uint v4 = (uint) ((((qIMsg.PktByteList[2] & 0x7F) << 13) | (qIMsg.PktByteList[3] << 5) | ((qIMsg.PktByteList[4] & 0xF8) >> 3)));
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.RandomIdentifier, (int) v4, v4, "Random Identifier : " + v4, "B1[6:0] - B2[7:0] - B3[7:3]", byteIndRange));
                    byteIndRange = "B3[2:0] + B4[7:0]";
                    // The low 3 bits of byte 4 plus byte 5 make an 11-bit value. For example, 0x07
                    // and 0xFF give 2047.
                    uint v3 = (uint) (((qIMsg.PktByteList[4] & 0x07) << 8) | qIMsg.PktByteList[5]);
                    decodedData.Add(new QIMsgElement(MsgDecodedEnum.MfgRsvd, (int) v3, v3, "Mfg Rsvd : " + v3, "B3[2:0] - B4[7:0]", byteIndRange));
                }
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 holds a 3-bit selector and 5 reserved bits. Bytes 2–3 and 4–5 are two 16-bit
        /// power readings.
        /// </summary>
        public List<QIMsgElement> PowerLossAccounting_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string byteIndRange = "[7:5]";
                // Shifting a byte right by 5 leaves only 3 bits, so no mask is needed here.
                uint f = (uint) (qIMsg.PktByteList[1] >> 5);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, (int) f, f, "Selector: " + f, ByteInd.B1, byteIndRange));

                byteIndRange = "[4:0]";
                f = (uint) (qIMsg.PktByteList[1] & 0x1F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int) f, f, "Reserved: " + f, ByteInd.B2, byteIndRange));

                byteIndRange = "[7:0]";
                f = (uint) ((qIMsg.PktByteList[2] << 8 | qIMsg.PktByteList[3]));
                // The raw count is divided by 1000 and rounded to 3 decimals. For example, 0x13
                // and 0x88 give 5000, shown as 5 W.
                double g = Math.Round((f) / 1000.0, 3);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Power, (int) f, g, "Estimated Received Power value: " + g + "W", ByteInd.B26, byteIndRange));

                f = (uint) ((qIMsg.PktByteList[4] << 8 | qIMsg.PktByteList[5]));
                g = Math.Round((f) / 1000.0, 3);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.PrxPower, (int) f, g, "Power at Rectifier: " + g + "W", ByteInd.B32, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 is reserved, followed by three big-endian 16-bit values. Each is shown signed in
        /// the text, while the raw and value arguments keep the unsigned number.
        /// </summary>
        public List<QIMsgElement> PowerLossAccounting_ExtendedPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 7)
            {
                string byteIndRange = "[7:0]";
                Int16 v16 = qIMsg.PktByteList[1];

                int v = (int) qIMsg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved: " + v16, ByteInd.B1, byteIndRange));
                // Each pair is built twice: cast to Int16 for the text and left as int for the
                // element. For example, 0xFF and 0xFE print -2 but store 65534.
                v16 = (Int16) ((qIMsg.PktByteList[2] << 8) | qIMsg.PktByteList[3]);
                v = (qIMsg.PktByteList[2] << 8) | qIMsg.PktByteList[3];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM, v, v, "Alpha FM: " + v16, ByteInd.B29, byteIndRange));
                v16 = (Int16) ((qIMsg.PktByteList[4] << 8) | qIMsg.PktByteList[5]);
                v = (qIMsg.PktByteList[4] << 8) | qIMsg.PktByteList[5];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM_DC, v, v, "Alpha_FM_DC: " + v16, ByteInd.B36, byteIndRange));
                v16 = (Int16) ((qIMsg.PktByteList[6] << 8) | qIMsg.PktByteList[7]);
                v = (qIMsg.PktByteList[6] << 8) | qIMsg.PktByteList[7];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.g_coil_T, v, v, "g_coil_T: " + v16, ByteInd.B38, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Reads a vendor byte, a restricted flag, manufacturer bits, a 12-bit rectifier voltage,
        /// three alpha bytes and a trailing manufacturer byte. It needs at least 9 bytes.
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                string byteIndRange = "[7:0]";
                byte v = qIMsg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.VendorId, v, v, v.ToString(), ByteInd.B1, byteIndRange));
                byteIndRange = "[7:7]";
                v = qIMsg.PktByteList[2];
                byte v1 = (byte) ((v >> 7) & 0x01);
                if (v1 == 1)
                {
                    // Sets the shared restricted-mode flag whenever bit 7 of byte 2 is 1. This
                    // method only ever sets it to true, so a later packet with the bit clear does
                    // not reset it.
                    DecodeHelper.DecodedisMPPRestrictedmode = true;
                }
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Restricted, v1, v1, "Restricted: " + v1, ByteInd.B2, byteIndRange));
                byteIndRange = "[6:0]";
                v1 = (byte) (qIMsg.PktByteList[2] & 0x7F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MfgRsvd, v1, v1, "Mfg Rsvd: " + v1, ByteInd.B2, byteIndRange));
                byteIndRange = "[7:4]";
                v1 = (byte) ((qIMsg.PktByteList[3] >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MfgRsvd, v1, v1, "Mfg Rsvd: " + v1, ByteInd.B29, byteIndRange));
                byteIndRange = "[3:0]B2 + B3[7:0]";
                v = qIMsg.PktByteList[3];
                byte v2 = (byte) (v & 0x0F);
                v = qIMsg.PktByteList[4];
                uint v3 = (uint) ((v2 << 8) | v);
                // The low nibble of byte 3 and byte 4 form 12 bits scaled by 0.02. For example,
                // 0x01 and 0xF4 give 500, shown as 10.
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.VRECT, (int) v3, v3 * 0.02, "VRECT: " + (v3 * 0.02).ToString("#0.##"), ByteInd.B29, byteIndRange));
                byteIndRange = "[7:0]";
                Int16 v16 = (Int16) (qIMsg.PktByteList[5]);
                v = (qIMsg.PktByteList[5]);
                // The alpha bytes are divided by 100. Widening a byte to Int16 keeps it between 0
                // and 255, so 150 shows as 1.5 and none of them can turn negative.
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Alpha0, v, v / 100.0, "Alpha0 Rx: " + (v16 / 100.0).ToString(), ByteInd.B5, byteIndRange));
                v16 = (Int16) (qIMsg.PktByteList[6]);
                v = (qIMsg.PktByteList[6]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Alpha1, v, v / 100.0, "Alpha1 Rx: " + (v16 / 100.0).ToString(), ByteInd.B6, byteIndRange));
                v = (qIMsg.PktByteList[7]);
                v16 = (Int16) (qIMsg.PktByteList[7]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.AlphaK, v, v / 100.0, "Alpha-Kth Rx: " + (v16 / 100.0).ToString(), ByteInd.B7, byteIndRange));
                v = (qIMsg.PktByteList[8]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MfgRsvd, v, v, "Mfg Rsvd: " + v, ByteInd.B8, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Uses the same bit split as CloakDecode but tags byte 1's upper bits as
        /// ProprietaryAdTControl. Its reason text is the number, a dash and the name without the
        /// "Cloak:" prefix.
        /// </summary>
        public List<QIMsgElement> CloakPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string byteIndRange = "[7:3]";
                byte v = qIMsg.PktByteList[1];
                byte v1 = (byte) ((v >> 3) & 0x1F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v1, v1, "Reserved: " + v1, ByteInd.B1, byteIndRange));
                byteIndRange = "[2:0]";
                v1 = (byte) (v & 0x07);
                string decodedReason = "Unknown";
                if (v1 == 0)
                    decodedReason = "Generic";
                else if (v1 == 1)
                    decodedReason = "Forced";
                else if (v1 == 2)
                    decodedReason = "Thermally Constrained";
                else if (v1 == 3)
                    decodedReason = "Insufficient Power";
                else if (v1 == 4)
                    decodedReason = "Coex Mitigation";
                else if (v1 == 5)
                    decodedReason = "End Of Charge";
                else if (v1 == 6)
                    decodedReason = "PTx Initiated";
                else if (v1 == 7)
                    decodedReason = "Reserved";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reason, v1, v1, v1 + "-" + decodedReason, ByteInd.B1, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Mostly reserved fields. The meaningful parts are a 4-bit minimum charge level in byte 4
        /// and a concurrent-stream count and buffer exponent in byte 6.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerReceiverCapabilitiesPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                string byteIndRange = "[7:0]";
                byte v = qIMsg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved: " + v, ByteInd.B1, byteIndRange));
                byteIndRange = "[7:0]";
                uint v2 = (uint) (qIMsg.PktByteList[2] << 8 | qIMsg.PktByteList[3]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int) v2, v2, "Reserved: " + v2, ByteInd.B26, byteIndRange));
                byteIndRange = "[7:4]";
                v = qIMsg.PktByteList[4];
                byte v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B4, byteIndRange));
                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                // The charge level is counted in half-watt steps. For example, nibble 5 gives 2.5
                // W.
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MinimumChargeLevel, v1, (v1 * 0.5), "Minimum charge level: " + (v1 * 0.5).ToString("#0.##") + "W", ByteInd.B4, byteIndRange));
                v1 = qIMsg.PktByteList[5];
                byteIndRange = "[7:0]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B5, byteIndRange));
                v = qIMsg.PktByteList[6];
                v1 = (byte) ((v >> 5) & 0x07);
                byteIndRange = "[7:5]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ConcurrentDataStreams, v1, v1, "Concurrent data stream PRx supports: " + v1, ByteInd.B6, byteIndRange));
                v1 = (byte) ((v >> 2) & 0x07);
                byteIndRange = "[4:2]";
                // The 3-bit field is an exponent, and the text shows 16 × 2^n. For example, n = 3
                // gives 128 and the largest value, n = 7, gives 2048.
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.BufferSize, v1, v1, "Buffer size: " + (16 * Math.Pow(2, v1)), ByteInd.B6, byteIndRange));
                v1 = (byte) (v & 0x03);
                byteIndRange = "[1:0]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B6, byteIndRange));
                byteIndRange = "[7:0]";
                v = qIMsg.PktByteList[7];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved: " + v, ByteInd.B7, byteIndRange));
                v = qIMsg.PktByteList[8];
                byteIndRange = "[7:0]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MfgRsvd, v, v, "Mfg Rsvd: " + v, ByteInd.B8, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Same byte layout as the extended power-loss decoder. The text adds a scaled form of each
        /// signed value in brackets.
        /// </summary>
        public List<QIMsgElement> PowerLossAccountingParameters_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 7)
            {
                string byteIndRange = "[7:0]";
                Int16 v16 = qIMsg.PktByteList[1];

                int v = qIMsg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, string.Format("Reserved: {0}", v16), ByteInd.B1, byteIndRange));
                v16 = (Int16) ((qIMsg.PktByteList[2] << 8) | qIMsg.PktByteList[3]);
                v = (qIMsg.PktByteList[2] << 8) | qIMsg.PktByteList[3];
                // The signed 16-bit value is multiplied by 0.0005 for the bracketed figure. For
                // example, 0x07 and 0xD0 give 2000, shown as 2000 (1).
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM, v, v, string.Format("Alpha FM: {0} ({1})", v16, v16 * 0.0005), ByteInd.B26, byteIndRange));
                v16 = (Int16) ((qIMsg.PktByteList[4] << 8) | qIMsg.PktByteList[5]);
                v = (qIMsg.PktByteList[4] << 8) | qIMsg.PktByteList[5];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM_DC, v, v, string.Format("Alpha_FM_DC: {0} ({1})", v16, v16 * 0.0005), ByteInd.B32, byteIndRange));
                v16 = (Int16) ((qIMsg.PktByteList[6] << 8) | qIMsg.PktByteList[7]);
                v = (qIMsg.PktByteList[6] << 8) | qIMsg.PktByteList[7];
                // g_coil_T uses a finer 0.0001 step. For example, 0x27 and 0x10 give 10000, shown
                // as 10000 (1).
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.g_coil_T, v, v, string.Format("g_coil_T: {0} ({1})", v16, v16 * 0.0001), ByteInd.B38, byteIndRange));
            }
            return decodedData;

        }

        /// <summary>
        /// Always reports byte 1's reserved nibble and stream number. For stream 1 with more than
        /// two bytes it also reads an authentication header, then dumps the remaining bytes as
        /// data.
        /// </summary>
        public List<QIMsgElement> SimultaneousAuxiliaryDataTransportPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string byteIndRange = "[7:4]";
                byte v = qIMsg.PktByteList[1];
                byte v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B1, byteIndRange));
                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                string decodedValue = "Unknown";
                if (v1 == 0)
                    decodedValue = "Reserved";
                else if (v1 == 1)
                    decodedValue = "Qi Authentication";
                else if (v1 >= 2 && v1 <= 7)
                    decodedValue = "Reserved";
                else if (v1 >= 8 && v1 <= 15)
                    decodedValue = "Proprietary range";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.StreamNumber, v1, v1, "Stream Number: " + decodedValue, ByteInd.B1, byteIndRange));
                // Other stream numbers, or a packet of only two bytes, stop after the stream
                // element and skip the data loop too.
                if (qIMsg.PktByteList.Count > 2 && v1 == 1)
                {

                    string byteindRange = "";
                    // byteIndBalance records the last PktByteList index already decoded, starting
                    // at 1 for byte 1. The data loop at the end starts just past it, so each
                    // header branch must raise it to match what it read.
                    int byteIndBalance = 1;
                    // tempList drops index 0, so tempList[k] is PktByteList[k + 1]. Because the
                    // outer check guarantees at least 3 bytes, tempList[1] below always exists.
                    List<Byte> tempList = qIMsg.PktByteList.GetRange(1, qIMsg.PktByteList.Count - 1);
                    // The header is decoded only while DecodeHelper.DecodedADCData equals
                    // ADCDataControl.ADT. In any other state the balance stays 1, and every byte
                    // from index 2 to the second-last is dumped as data.
                    if (DecodeHelper.DecodedADCData == ADCDataControl.ADT)
                    {
                        byteindRange = "[7:4]";
                        byteIndBalance = 2;
                        int value = (tempList[1] >> 4) & 0x0F;
                        decodedData.Add(new QIMsgElement(MsgDecodedEnum.authProVersion, value, value, "Auth Protocol Ver:" + value, ByteInd.B2, byteindRange));
                        byteindRange = "[3:0]";
                        value = (tempList[1] & 0x0F);
                        // Message types 0, 4 to 6, 8 and 12 to 15 are reserved and read no more
                        // bytes. With the named types 1, 2, 3, 7, 9, 10 and 11, every 4-bit value
                        // is covered.
                        if (value == 0 || value >= 4 && value <= 6 || value == 8 || value >= 12 && value <= 15)
                            decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, value, value, "Reserved", ByteInd.B2, byteindRange));
                        else if (value == 1)
                        {
                            decodedData.Add(new QIMsgElement(MsgDecodedEnum.autDigest, value, value, "Digests", ByteInd.B2, byteindRange));
                            if (tempList.Count > 2)
                            {
                                byteindRange = "[7:4]";
                                // Reading tempList[2] consumes PktByteList[3], so the balance
                                // becomes 3 and data starts at index 4.
                                byteIndBalance = 3;
                                int value1 = (tempList[2] >> 4) & 0x0F;
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.slotsPopulatedMask, value1, value1, "Slots_Populated_Mask: " + value1, ByteInd.B3, byteindRange));
                                byteindRange = "[3:0]";
                                int value2 = (tempList[2] & 0x0F);
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.slotsReturnedMask, value2, value2, "Slots_Returned_Mask:" + value2, ByteInd.B3, byteindRange));
                            }

                        }
                        else if (value == 2)
                            decodedData.Add(new QIMsgElement(MsgDecodedEnum.autCertificates, value, value, "Certificate", ByteInd.B2, byteindRange));
                        else if (value == 3)
                        {
                            decodedData.Add(new QIMsgElement(MsgDecodedEnum.autChallenge_auth, value, value, "Challenge_Auth", ByteInd.B2, byteindRange));
                            // Challenge_Auth reads tempList[2] and [3], which are PktByteList[3]
                            // and [4]. That needs tempList.Count above 3, and the balance becomes
                            // 4.
                            if (tempList.Count > 3)
                            {
                                byteindRange = "[7:4]";
                                byteIndBalance = 4;
                                Int32 value11 = (tempList[2] >> 4) & 0x0F;
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autmaxAuthProVersion, value11, value11, "Maximum_Authentication_Protocol_Version: " + value11, ByteInd.B3, byteindRange));
                                byteindRange = "[3:0]";
                                int value2 = (tempList[2] & 0x0F);
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.slotsPopulatedMask, value2, value2, "Slots_Populated_Mask:" + value2, ByteInd.B3, byteindRange));
                                byteindRange = "[7:0]";
                                value11 = tempList[3];
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autcertificateChainHashLSB, value11, value11, "Certificate_Chain_Hash_LSB: " + value11, ByteInd.B4, byteindRange));
                            }
                        }
                        else if (value == 7)
                        {
                            decodedData.Add(new QIMsgElement(MsgDecodedEnum.autError, value, value, "Error", ByteInd.B2, byteindRange));
                            if (tempList.Count > 3)
                            {
                                byteindRange = "[7:0]";
                                byteIndBalance = 4;
                                int value11 = tempList[2];
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autErrorCode, value11, value11, "Error_Code: " + value11, ByteInd.B3, byteindRange));
                                int value2 = tempList[3];
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autErrorData, value2, value2, "Error_Data:" + value2, ByteInd.B3, byteindRange));

                            }
                        }
                        else if (value == 9)
                        {
                            decodedData.Add(new QIMsgElement(MsgDecodedEnum.autGetDigests, value, value, "Get_Digests", ByteInd.B2, byteindRange));
                            if (tempList.Count > 2)
                            {
                                byteindRange = "[7:4]";
                                byteIndBalance = 3;
                                int value11 = (tempList[2] >> 4) & 0x0F;
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, value11, value11, "Reserved", ByteInd.B3, byteindRange));

                                byteindRange = "[3:0]";
                                int value2 = (tempList[2] & 0x0F);
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autSlotMask, value2, value2, "Slot Mask:" + value2, ByteInd.B3, byteindRange));
                            }
                        }
                        else if (value == 10)
                        {
                            decodedData.Add(new QIMsgElement(MsgDecodedEnum.autGetCertificates, value, value, "Get_Certificate", ByteInd.B2, byteindRange));
                            if (tempList.Count > 4)
                            {
                                // Get_Certificate reads tempList[2] to [4], which are
                                // PktByteList[3] to [5], so the balance is 5. With fewer bytes the
                                // sub-fields are skipped and the balance stays 2.
                                byteIndBalance = 5;
                                byteindRange = "[7:5]";
                                int value1 = (tempList[2] >> 5) & 0x07;
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autOffsetA8, value1, value1, "OffsetA8:" + value1, ByteInd.B3, byteindRange));
                                byteindRange = "[4:2]";
                                value1 = (tempList[2] >> 2) & 0x07;
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autlengthA8, value1, value1, "LengthA8: " + value1, ByteInd.B3, byteindRange));
                                byteindRange = "[1:0]";
                                value1 = (tempList[2] & 0x03);
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autslotNum, value1, value1, "Slot No : " + value1, ByteInd.B3, byteindRange));
                                byteindRange = "[7:0]";
                                value1 = (tempList[3]);
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autoffset70, value1, value1, "Offset70: " + value1, ByteInd.B4, byteindRange));
                                value1 = (tempList[4]);
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autlength70, value1, value1, "Length70: " + value1, ByteInd.B5, byteindRange));
                            }
                        }
                        else if (value == 11)
                        {
                            decodedData.Add(new QIMsgElement(MsgDecodedEnum.autChange, value, value, "Challenge", ByteInd.B2, byteindRange));
                            if (tempList.Count > 2)
                            {
                                byteIndBalance = 3;
                                byteindRange = "[7:2]";
                                int value1 = (tempList[2] >> 2) & 0x3F;
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, value1, value1, "Reserved", ByteInd.B3, byteindRange));
                                byteindRange = "[1:0]";
                                value1 = (tempList[2] & 0x03);
                                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autslotNum, value1, value1, "Slot_Number: " + value1, ByteInd.B3, byteindRange));

                            }
                        }
                    }
                    byteindRange = "[7:0]";
                    // Emits the remaining bytes except the last. For example, a Digests packet of
                    // 8 bytes has balance 3, so indexes 4, 5 and 6 become data elements.
                    for (int i = byteIndBalance + 1; i < qIMsg.PktByteList.Count - 1; i++)
                    {
                        decodedData.Add(new QIMsgElement(MsgDecodedEnum.Data, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "ADT Data : " + qIMsg.PktByteList[i], (ByteInd) (i), byteindRange));
                    }
                }
                return decodedData;
            }
            return decodedData;
        }
        /// <summary>
        /// Maps byte 1 to a reason name. Codes 14 and 15 depend on static state at decode time, so
        /// replaying a capture under another mode can change their text.
        /// </summary>
        public List<QIMsgElement> EndPowerTransferPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string byteIndRange = "[7:0]";
                byte ePT_Code = qIMsg.PktByteList[1];
                string t = "";
                if (ePT_Code == 0)
                    t += "EPT null";
                else if (ePT_Code == 1)
                    t += "Charge Complete";
                else if (ePT_Code == 2)
                    t += "Internal fault";
                else if (ePT_Code == 3)
                    t += "Over Temperature";
                else if (ePT_Code == 4)
                    t += "Over Voltage";
                else if (ePT_Code == 5)
                    t += "Over Current";
                else if (ePT_Code == 6)
                    t += "Battery Failure";
                else if (ePT_Code == 7)
                    t += "Reserved";
                else if (ePT_Code == 8)
                    t += "No Response";
                else if (ePT_Code == 9)
                    t += "Reserved";
                else if (ePT_Code == 10)
                    t += "Abort Negotiation";
                else if (ePT_Code == 11)
                    t += "Restart Power Transfer";
                else if (ePT_Code == 12)
                    t += "Re-ping";
                else if (ePT_Code == 13)
                    t += "EPT RFID/NFC";
                else if (ePT_Code == 14)
                {
                    // Code 14 is named only while DecodeHelper.DecodedAppmode is
                    // QIAppMode.MPPTxNFC.
                    if (DecodeHelper.DecodedAppmode == QIAppMode.MPPTxNFC)
                        t += "EPT ptxnfc";
                    else
                        t += "Reserved";
                }
                else if (ePT_Code == 15)
                {
                    // Code 15 is named only when the firmware host reports an identification
                    // packet version of at least 2.2.
                    if (FWAppObj.FWHost.IdentificatioPacketVersion >= 2.2)
                        t += "PTx initiated EPT";
                    else
                        t += "Reserved";
                }
                else
                    t += "Reserved";

                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Ept, ePT_Code, ePT_Code, t, ByteInd.B1, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Transmitter-side GPH0. The upper nibble of byte 1 is shown raw, and the lower nibble is
        /// a reason code.
        /// </summary>
        public List<QIMsgElement> EndOFPower_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string byteIndRange = "[7:4]";
                byte v = qi_Msg.PktByteList[1];
                byte v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v1, v1, v1.ToString(), ByteInd.B1, byteIndRange));

                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                string decodedReason = "Unknown";
                // Every 4-bit value is covered: 0 and 2 to 4 have names, and 1 and 5 to 15 are
                // reserved.
                if (v1 == 0)
                    decodedReason = "Generic";
                else if (v1 == 1)
                    decodedReason = "Reserved";
                else if (v1 == 2)
                    decodedReason = "Thermally Constrained";
                else if (v1 == 3)
                    decodedReason = "Insufficient Power";
                else if (v1 == 4)
                    decodedReason = "Coex Mitigation";
                else if (v1 >= 5 && v1 <= 15)
                    decodedReason = "Reserved";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reason, v1, v1, decodedReason, ByteInd.B1, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// The low nibble of byte 1 gives the regulation status, with 0 to 4 named and 5 to 15
        /// reserved. The upper nibble is shown raw.
        /// </summary>
        public List<QIMsgElement> RegulationControlStatus_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string byteIndRange = "[7:4]";
                byte v = qi_Msg.PktByteList[1];
                byte v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v1, v1, v1.ToString(), ByteInd.B1, byteIndRange));

                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                string decodedReason = "Unknown";
                if (v1 == 0)
                    decodedReason = "Normal Operation";
                else if (v1 == 1)
                    decodedReason = "Reached maximum allocated power";
                else if (v1 == 2)
                    decodedReason = "System protections enabled";
                else if (v1 == 3)
                    decodedReason = "Reached maximum supported voltage";
                else if (v1 == 4)
                    decodedReason = "Reached minimum supported voltage";
                else if (v1 >= 5 && v1 <= 15)
                    decodedReason = "Reserved";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.RegulationControlStatus, v1, v1, decodedReason, ByteInd.B1, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 splits into 6 reserved bits and a 2-bit status. The text for that status depends
        /// on the application mode.
        /// </summary>
        public List<QIMsgElement> ErrorStatus(QIMsg qiMsg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qiMsg.PktByteList.Count > 1)
            {
                string byteIndRange = "[7:2]";
                byte v = qiMsg.PktByteList[1];
                byte v1 = (byte) ((v >> 2) & 0x3F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, v1.ToString(), ByteInd.B1, byteIndRange));
                byteIndRange = "[1:0]";
                v1 = (byte) (v & 0x03);
                string decodedValue = "Unknown";
                // In MppRx mode the status is shown as its digit. In any other mode only 0 and 1
                // get names, and 2 or 3 read "Unknown".
                if (FWAppObj.FWHost.AppMode == AppModule.MppRx)
                {
                    if (v1 == 0)
                        decodedValue = "0";
                    else if (v1 == 1)
                        decodedValue = "1";
                    else if (v1 == 2)
                        decodedValue = "2";
                    else if (v1 == 3)
                        decodedValue = "3";
                }
                else
                {
                    if (v1 == 0)
                        decodedValue = "No Error";
                    else if (v1 == 1)
                        decodedValue = "Unable to compute k-est (due to digital ping level)";
                }
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.autError, v1, v1, decodedValue, ByteInd.B1, byteIndRange));
            }
            return decodedData;
        }
        /// <summary>
        /// The whole of byte 1 is a battery level.
        /// </summary>
        public List<QIMsgElement> ChargeStatus_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string byteIndRange = "[7:7]";
                byte v = qi_Msg.PktByteList[1];
                byte v1 = (byte) ((v >> 7) & 0x01);

                byteIndRange = "[7:0]";
                v1 = (byte) (v & 0xFF);
                string decodedValue = "Unknown";
                // 0 to 100 is shown as a level, 101 to 125 as reserved, and 254 and 255 get fixed
                // messages. Values 126 to 253 stay "Unknown".
                if (v1 >= 0 && v1 <= 100)
                    decodedValue = "Battery Charge level: " + v1;
                else if (v1 >= 101 && v1 <= 125)
                    decodedValue = "Reserved";
                else if (v1 == 254)
                    decodedValue = "Battery level is temporarily not available";
                else if (v1 == 255)
                    decodedValue = "Device does not have a battery";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Battery_Charge_Level, v1, v1, decodedValue, ByteInd.B1, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Same layout as the receiver-side get request, but with the transmitter's table of
        /// identifiers.
        /// </summary>
        public List<QIMsgElement> GetRequest_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 2)
            {
                string byteIndRange = "[7:0]";
                byte v = qi_Msg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, v.ToString(), ByteInd.B1, byteIndRange));
                v = qi_Msg.PktByteList[2];
                byteIndRange = "[7:5]";
                byte v1 = (byte) ((v >> 5) & 0x07);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, v1.ToString(), ByteInd.B2, byteIndRange));
                byteIndRange = "[4:0]";
                v1 = (byte) (v & 0x1F);
                string decodedReason = "Unknown";
                // The identifier is 5 bits. 1 to 4 are named and 0 and 5 to 31 are reserved, so
                // every value gets a label.
                if (v1 == 1)
                    decodedReason = "Power Loss Accounting Parameters";
                else if (v1 == 2)
                    decodedReason = "PRx Identification";
                else if (v1 == 3)
                    decodedReason = "PRx Charge Status";
                else if (v1 == 4)
                    decodedReason = "PRx Enabled Data Streams";
                else if (v1 == 0 || (v1 >= 5 && v1 <= 31))
                    decodedReason = "Reserved";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Parameter, v1, v1, decodedReason, ByteInd.B2, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Identical to EnabledDataStreamsPacketDecode: bytes 1 and 2 form one big-endian value,
        /// and values outside the listed ranges get empty text.
        /// </summary>
        public List<QIMsgElement> EnabledDataStreams_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 2)
            {
                string byteIndRange = "[7:0]";
                byte v = qi_Msg.PktByteList[1];
                byte v1 = qi_Msg.PktByteList[2];
                uint temp1 = (uint) ((v << 8) | v1);
                string decodedValue = string.Empty;
                if (temp1 == 1)
                    decodedValue = "Reserved";
                else if (temp1 == 2)
                    decodedValue = "QI Authentication";
                else if (temp1 >= 4 && temp1 <= 128)
                    decodedValue = "Reserved";
                else if (temp1 >= 256 && temp1 <= 32768)
                    decodedValue = "Proprietary range";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.EnabledDataStreams, (int) temp1, temp1, decodedValue, ByteInd.B35, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 is shown raw. The low 6 bits of byte 2 and all of byte 3 form a 14-bit inverter
        /// voltage.
        /// </summary>
        public List<QIMsgElement> InvertorVoltage_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string byteIndRange = "[7:0]";
                byte v = qi_Msg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v, v, v.ToString(), ByteInd.B1, byteIndRange));
                byteIndRange = "[7:6]";
                v = qi_Msg.PktByteList[2];
                byte v1 = (byte) ((v >> 6) & 0x03);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, v1.ToString(), ByteInd.B2, byteIndRange));
                byteIndRange = "[5:0]B1 + B2[7:0]";
                v1 = (byte) (v & 0x3F);
                byte v2 = qi_Msg.PktByteList[3];
                // Each step is 0.002 V. For example, 0x09 and 0xC4 give 2500, about 5 V.
                uint v3 = (uint) ((v1 << 8) | v2);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Vinv, (int) v3, v3 * 0.002, "Vinv: " + (v3 * 0.002) + "V", "B1[5:0]-B2", byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Same byte layout as the receiver-side SDSR decoder. Here stream 0 is the configuration
        /// stream, 2 is HID and only 3 to 15 are reserved.
        /// </summary>
        public List<QIMsgElement> SDSR_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string byteIndRange = "[7:0]";
                byte v = qi_Msg.PktByteList[1];
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v, v, v.ToString(), ByteInd.B1, byteIndRange));
                byteIndRange = "[7:4]";
                v = qi_Msg.PktByteList[2];
                byte v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B2, byteIndRange));
                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                string decodedValue = "Unknown";
                if (v1 == 0)
                    decodedValue = "Configuration stream";
                else if (v1 == 1)
                    decodedValue = "Qi Authentication";
                else if (v1 == 2)
                    decodedValue = "HID Stream";
                else if (v1 >= 3 && v1 <= 15)
                    decodedValue = "Reserved";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.StreamNumber, v1, v1, decodedValue, ByteInd.B2, byteIndRange));
                byteIndRange = "[7:2]";
                v = qi_Msg.PktByteList[3];
                v1 = (byte) ((v >> 2) & 0x3F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B3, byteIndRange));
                byteIndRange = "[1:0]";
                v1 = (byte) (v & 0x03);
                if (v1 == 0)
                    decodedValue = "ACK";
                else if (v1 == 1)
                    decodedValue = "UNEXPECTED";
                else if (v1 == 2)
                    decodedValue = "ERR_BUSY";
                else if (v1 == 3)
                    decodedValue = "ERR_CRC";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.SDSR, v, v, decodedValue, ByteInd.B3, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// The low nibble of byte 2 and byte 3 form a 12-bit count, divided by 4095 and rounded to
        /// 4 decimals.
        /// </summary>
        public List<QIMsgElement> Estimated_KEST_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                byte v = qi_Msg.PktByteList[1];
                string byteIndRange = "[7:0]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v, v, v.ToString(), ByteInd.B1, byteIndRange));
                v = qi_Msg.PktByteList[2];
                byteIndRange = "[7:4]";
                byte v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, v1.ToString(), ByteInd.B2, byteIndRange));
                byteIndRange = "[3:0]B1 + B2[7:0]";
                v1 = (byte) (v & 0x0F);
                uint v3 = (uint) ((v1 << 8) | (qi_Msg.PktByteList[3]));
                // For example, 0x0F and 0xFF give 4095, which is 1, and 0x08 and 0x00 give 2048,
                // which is 0.5001.
                double kEst = Math.Round((v3) / 4095.0, 4);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Estimated_KEST, (int) v3, kEst, "Estimated K value:" + kEst, "B1[3:0]-B2", byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Passes bytes 1 to 3 through unscaled, with byte 2 tagged as the response.
        /// </summary>
        public List<QIMsgElement> Pong_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                byte v = qi_Msg.PktByteList[1];
                string byteIndRange = "[7:0]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v, v, v.ToString(), ByteInd.B1, byteIndRange));
                v = qi_Msg.PktByteList[2];
                byteIndRange = "[7:0]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.PongResp, v, v, v.ToString(), ByteInd.B2, byteIndRange));
                v = qi_Msg.PktByteList[3];
                byteIndRange = "[7:0]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Data, v, v, v.ToString(), ByteInd.B3, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Same layout as the receiver-side SADC decoder. Here request 7 means a loopback test, and
        /// the parameter text includes its number.
        /// </summary>
        public List<QIMsgElement> SADC_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 4)
            {
                byte v = qi_Msg.PktByteList[1];
                string byteIndRange = "[7:3]";
                byte v1 = (byte) ((v >> 3) & 0x1F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, v1.ToString(), ByteInd.B1, byteIndRange));
                byteIndRange = "[2:0]";
                int v2 = (byte) (v & 0x07);
                string decodedValue = "";
                if (v2 == 0)
                    decodedValue = "Reset all incoming and outgoing data transports";
                else if (v2 == 1)
                    decodedValue = "Reset incoming and outgoing data transport for stream";
                else if (v2 == 2)
                    decodedValue = "Close and abort data transport";
                else if (v2 == 3)
                    decodedValue = "Close and complete data transport";
                else if (v2 == 4)
                    decodedValue = "Open data transport";
                else if (v2 == 5 || v2 == 6)
                    decodedValue = "Reserved";
                else if (v2 == 7)
                    decodedValue = "Test Mode: Close and loopback";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, v2, v2, "Request Type: " + decodedValue, ByteInd.B1, byteIndRange));
                byteIndRange = "[7:4]";
                v = qi_Msg.PktByteList[2];
                v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, v1.ToString(), ByteInd.B2, byteIndRange));
                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                decodedValue = "Unknown";
                if (v1 == 0)
                    decodedValue = "Configuration Stream";
                else if (v1 == 1)
                    decodedValue = "Qi Authentication";
                else if (v1 == 2)
                    decodedValue = "HID Stream";
                else if (v1 >= 3 && v1 <= 15)
                    decodedValue = "Reserved";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.StreamNumber, v1, v1, decodedValue, ByteInd.B2, byteIndRange));
                byteIndRange = "[7:0]";
                v = qi_Msg.PktByteList[3];
                byte v3 = qi_Msg.PktByteList[4];
                uint v4 = (uint) ((v << 8) | v3);
                decodedValue = "Unknown";
                // The parameter label comes from v2, read from byte 1. For example, request 3 with
                // 0x12 and 0x34 shows "CRC-16 computed on the payload 4660".
                if (v2 == 2)
                    decodedValue = "Abort Reason";
                else if (v2 == 3)
                    decodedValue = "CRC-16 computed on the payload";
                else if (v2 == 4)
                    decodedValue = "Transfer size in bytes";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Parameter, (int) v4, v4, decodedValue + " " + v4, ByteInd.B29, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 holds a 3-bit header and a 5-bit type. Bytes 2 to 5 are always read as one 32-bit
        /// value, whatever the type.
        /// </summary>
        public List<QIMsgElement> Report_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 5)
            {
                byte v = qi_Msg.PktByteList[1];
                string byteIndRange = "[7:5]";
                byte v1 = (byte) ((v >> 5) & 0x07);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ReportHeader, v1, v1, v1.ToString(), ByteInd.B1, byteIndRange));
                byteIndRange = "[4:0]";
                v1 = (byte) (v & 0x1F);
                string decodedValue = "Unknown";
                // Every type except 3 is caught here, and 3 is named as chime support parameters.
                if (v1 >= 0 && v1 <= 2 || (v1 >= 4 && v1 <= 31))
                    decodedValue = "Reserved";
                else if (v1 == 3)
                    decodedValue = "Chime Support Parameters";
                else if (v1 == 4)
                    decodedValue = "Transfer size in bytes";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ReportType, v1, v1, decodedValue, ByteInd.B1, byteIndRange));
                byteIndRange = "[7:0]";
                // Built big-endian from bytes 2 to 5. A first byte of 0x80 or higher turns the raw
                // int argument negative in the default unchecked context.
                uint v2 = (uint) ((qi_Msg.PktByteList[2] << 24) | (qi_Msg.PktByteList[3] << 16) | (qi_Msg.PktByteList[4] << 8) | qi_Msg.PktByteList[5]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ReservedValue, (int) v2, v2, v2.ToString(), ByteInd.B27, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Needs at least 10 bytes. It reads a 24-bit reserved block, a 20-bit device identifier
        /// and a 19-bit manufacturer value.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_Identification_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                byte v = qi_Msg.PktByteList[1];
                string byteIndRange = "[7:4]";
                byte v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v1, v1, v1.ToString(), ByteInd.B1, byteIndRange));
                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B1, byteIndRange));
                byteIndRange = "[7:0]";
                // Bytes 2 to 4 are joined big-endian into one reserved 24-bit value.
                uint v2 = (uint) ((qi_Msg.PktByteList[2] << 16) | (qi_Msg.PktByteList[3] << 8) | qi_Msg.PktByteList[4]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int) v2, v2, "Reserved: " + v2, ByteInd.B28, byteIndRange));
                byteIndRange = "[7:7]";
                v = qi_Msg.PktByteList[5];
                v1 = (byte) ((v >> 7) & 0x01);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B5, byteIndRange));
                byteIndRange = "[6:0] + B5[7:0] + B6[7:3]";
                v1 = (byte) (v & 0x7F);
                string decodedValue = "Unknown";
                byte v3 = (byte) ((qi_Msg.PktByteList[7] >> 3) & 0x1F);
                // Byte 5 low 7 bits, byte 6 and byte 7 top 5 bits make 20 bits. For example, 0x00,
                // 0x01, 0x08 gives 32 + 1 = 33.
                uint v4 = (uint) ((v1 << 13) | (qi_Msg.PktByteList[6] << 5) | v3);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.DeviceIdentification, (int) v4, v4, "Device Identifier: " + v4, "B4-B6[7:3]", byteIndRange));

                byteIndRange = "[7:0]";
                byte v5 = (byte) (qi_Msg.PktByteList[7] & 0x07);
                // The low 3 bits of byte 7 sit above bytes 8 and 9. For example, 0x01, 0x00, 0x05
                // gives 65536 + 5 = 65541.
                uint v6 = (uint) ((v5 << 16) | ((qi_Msg.PktByteList[8] << 8) | qi_Msg.PktByteList[9]));
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.MfgRsvd, (int) v6, v6, "Mfg Rsvd: " + v6, "B6[2:0]-B8", byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Reads two 10-bit load-power values, a limit reason, a buffer exponent, a stream count
        /// and a trailing 16-bit reserved value. It needs at least 10 bytes.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                string byteIndRange = "[7:4]";
                byte v = qi_Msg.PktByteList[1];
                byte v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ProprietaryAdTControl, v1, v1, v1.ToString(), ByteInd.B1, byteIndRange));
                byteIndRange = "[3:0]";
                v1 = (byte) (v & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B1, byteIndRange));
                v = qi_Msg.PktByteList[2];
                v1 = (byte) ((v >> 2) & 0x3F);
                byteIndRange = "[7:2]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B26, byteIndRange));
                byteIndRange = "[1:0]B1+B2";
                v = (byte) ((qi_Msg.PktByteList[2]) & 0x03);
                // The low 2 bits of byte 2 and all of byte 3 make 10 bits, in tenths of a watt.
                // For example, 0x01 and 0x2C give 300, about 30 W.
                uint v2 = (uint) ((v << 8) | qi_Msg.PktByteList[3]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.PotentialLoaPowder, (int) v2, v2 * 0.1, "Potential Load Power value" + (v2 * 0.1) + "W", "B1[1:0]-B2", byteIndRange));
                byteIndRange = "[7:2]";
                v = (byte) ((qi_Msg.PktByteList[4] >> 2) & 0x3F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v, v, "Reserved: " + v, ByteInd.B32, byteIndRange));
                byteIndRange = "[1:0]B3+B4";
                v = (byte) ((qi_Msg.PktByteList[4]) & 0x03);
                // The negotiable load power uses the same 10-bit, tenth-of-a-watt layout from byte
                // 4's low bits and byte 5.
                uint v4 = (uint) ((v << 8) | qi_Msg.PktByteList[5]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.NegotiableLoaPowder, (int) v4, v4 * 0.1, "Negotiable Load Power value" + (v4 * 0.1) + "W", "B3[1:0]-B4", byteIndRange));
                byteIndRange = "[7:7]";
                v = qi_Msg.PktByteList[6];
                byteIndRange = "[7:4]";
                v1 = (byte) ((v >> 4) & 0x0F);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B6, byteIndRange));
                byteIndRange = "[3:0]";
                // The limit reason is masked with 0x07, so only values 0 to 7 reach the text
                // table.
                v1 = (byte) (v & 0x07);
                string decodedValue = "Unknown";
                if (v1 == 0)
                    decodedValue = "No Limit, Potential Load Power is equal to Negotiable Load Power";
                else if (v1 == 1)
                    decodedValue = "Reserved";
                else if (v1 == 2)
                    decodedValue = "Foriegn Object Presence";
                else if (v1 == 3)
                    decodedValue = "Brown-Out Protection";
                else if (v1 == 4)
                    decodedValue = "Over Temperature";
                else if (v1 == 5)
                    decodedValue = "Reserved";
                else if (v1 == 6)
                    decodedValue = "Over Current";
                else if (v1 == 7)
                    decodedValue = "Maximum Available Power";
                else if (v1 >= 8 && v1 <= 15)
                    decodedValue = "Reserved";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.PowerLimitReason, v1, v1, "Power Limit Reason: " + decodedValue, ByteInd.B6, byteIndRange));
                v = qi_Msg.PktByteList[7];
                v1 = (byte) ((v >> 6) & 0x03);
                byteIndRange = "[7:6]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B7, byteIndRange));
                // Byte 7 puts the buffer exponent in bits 5 to 3 and the stream count in bits 2 to
                // 0, the reverse of the receiver capabilities decoder. The buffer text is again 16
                // × 2^n.
                v1 = (byte) ((v >> 3) & 0x07);
                byteIndRange = "[5:3]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Buffer, v1, v1, "Buffer Size: " + (16 * Math.Pow(2, v1)), ByteInd.B7, byteIndRange));
                v1 = (byte) (v & 0x07);
                byteIndRange = "[2:0]";
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.ConcurrentDataStreams, v1, v1, "Concurrent Data Streams: " + v1, ByteInd.B7, byteIndRange));
                v1 = qi_Msg.PktByteList[8];
                byteIndRange = "[7:0]";
                uint v3 = (uint) ((v1 << 8) | qi_Msg.PktByteList[9]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int) v3, v3, "Reserved: " + v3, ByteInd.B41, byteIndRange));
            }
            return decodedData;
        }

        /// <summary>
        /// Byte 1 is reserved. Bytes 2 and 3 give g_coil_R, and bytes 4 and 5 a reserved 16-bit
        /// value.
        /// </summary>
        public List<QIMsgElement> PowerLossAccounting_Params_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> decodedData = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 5)
            {
                string byteIndRange = "[7:0]";
                byte v = qi_Msg.PktByteList[1];
                byte v1 = v;
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, v1, v1, "Reserved: " + v1, ByteInd.B1, byteIndRange));
                byteIndRange = "[7:0]";
                // Built twice: as Int16 for the signed, 0.0001-scaled text and as uint for the
                // element. For example, 0x27 and 0x10 print 10000 (1).
                Int16 v16 = (Int16) ((qi_Msg.PktByteList[2] << 8) | qi_Msg.PktByteList[3]);
                uint v2 = (uint) ((qi_Msg.PktByteList[2] << 8) | qi_Msg.PktByteList[3]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.g_coil_R, (int) v2, v2, string.Format("g_coil_R: {0} ({1})", v16, v16 * 0.0001), ByteInd.B26, byteIndRange));
                v2 = (uint) ((qi_Msg.PktByteList[4] << 8) | qi_Msg.PktByteList[5]);
                decodedData.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int) v2, v2, "Reserved: " + v2, ByteInd.B32, byteIndRange));
            }
            return decodedData;
        }
        /// <summary>
        /// Identical to MPP_ProprietaryPackets. Every byte from index 1 up to the second-last is
        /// emitted as hex, so a list of 2 or fewer bytes gives nothing.
        /// </summary>
        public List<QIMsgElement> MPP_PTx_ProprietaryPackets(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedPktDataBytes = new List<QIMsgElement>(); //Proprietary_Payload
            string byteIndRange = "[7:0]";
            for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
            {
                decodedPktDataBytes.Add(new QIMsgElement(MsgDecodedEnum.PropPayload, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Proprietary_Payload: 0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd) (i), byteIndRange));
            }
            return decodedPktDataBytes;
        }
    }
}
