/*
 * Turns the raw bytes in QIMsg.PktByteList into lists of QIMsgElement entries, each holding a
 * decoded field value, a scaled value, a display string, a byte position and a bit range. Both
 * QIMessageDecoder_V13 overloads choose one decoder from the message's msgType and append that
 * decoder's output to its iMsgElements; a type that matches no branch is left unchanged. Most
 * decoders skip byte 0 and read fields from index 1 on, and the generic byte loops stop before the
 * final byte. MaximumPowerValue and IsMaxPowerUpdatedFromCFG are written by the configuration and
 * specific request decoders and read by both received power decoders, so power scaling depends on
 * which packets this instance decoded earlier. Several decoders also read or write static QIHelper
 * state: spec version, data transport mode and calibration and renegotiation flags.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace ElteNor
{
    /// <summary>
    /// Holds the power reference state shared across calls. Every decoder is public and returns a
    /// fresh list, so decoders can be called directly as well as through the dispatchers.
    /// </summary>
    public class QIPacketDataDecoder_V13
    {
        /// <summary>
        /// Reference power in watts used to scale received power readings. It starts at 5. It is
        /// replaced by the configuration packet's maximum power, by a specific request of type
        /// 0x04, or once by the rectified-power fallback in ReceivedPowerSixteen.
        /// </summary>
        public double MaximumPowerValue = 5d;
        /// <summary>
        /// True once MaximumPowerValue has been set by a configuration packet, a type 0x04 specific
        /// request or the fallback. While it is false, ReceivedPowerSixteen derives the reference
        /// from rectifeiddata once and then sets it true.
        /// </summary>
        public bool IsMaxPowerUpdatedFromCFG = false;
        /// <summary>
        /// Supplies RectifedPower for the ReceivedPowerSixteen fallback. No method here writes to
        /// it, so its reading comes from whatever code holds this instance.
        /// </summary>
        public RectifeidData rectifeiddata;

        /// <summary>
        /// A new instance starts with a 5 W reference and with the rectified-power fallback still
        /// pending, matching the field initializers.
        /// </summary>
        public QIPacketDataDecoder_V13()
        {
            MaximumPowerValue = 5;
            IsMaxPowerUpdatedFromCFG = false;
            rectifeiddata = new RectifeidData();
        }
        /// <summary>
        /// Decodes every message in the list in list order, using the same type-to-decoder chain as
        /// the single-message overload. Results are appended to iMsgElements without clearing it,
        /// so decoding the same message twice leaves duplicate elements. List order matters: a
        /// Configuration message placed before a received power message changes how that later
        /// message is scaled.
        /// </summary>
        public void QIMessageDecoder_V13(List<QIMsg> qIMsgs)
        {
            // Messages are decoded strictly front to back, so state such as the reference power
            // and spec version flows from earlier entries to later ones.
            for (int i = 0; i < qIMsgs.Count; i++)
            {
                // Only the first matching branch runs. SquareBraces_Parameter is decoded as a
                // single signal strength byte, thirteen types share ProprietaryPackets, twenty
                // share Auxiliary_Data_Transport and twenty-one reserved ranges share
                // ReservedDataPacket.
                if (qIMsgs[i].msgType == MsgType.SquareBraces_Parameter) qIMsgs[i].iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.End_Power_Transfer) qIMsgs[i].iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Control_Error) qIMsgs[i].iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Charge_Status) qIMsgs[i].iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.PowerControlHoldoffPacket) qIMsgs[i].iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Configuration) qIMsgs[i].iMsgElements.AddRange(ConfigurationPacketDecode_V13(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.ReceivedPowerEightBits) qIMsgs[i].iMsgElements.AddRange(ReceivedPowerEight(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Identification) qIMsgs[i].iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Ascending_Power_Control_Loop ||
                         qIMsgs[i].msgType == MsgType.Shut_Down_WPT_and_Power_Bank ||
                         qIMsgs[i].msgType == MsgType.Transporter_ON_and_Battery_Charging ||
                         qIMsgs[i].msgType == MsgType.Power_Transmitter_In_Control_Mode ||
                         qIMsgs[i].msgType == MsgType.Transmit_Reactive_Power ||
                         qIMsgs[i].msgType == MsgType.Termination_of_Power_Transmission ||
                         qIMsgs[i].msgType == MsgType.Monitoring_of_Power_Receivers_Depended_Power_Usage ||
                         qIMsgs[i].msgType == MsgType.Transition_to_External_Power_Amplifier ||
                         qIMsgs[i].msgType == MsgType.Descending_Power_Control_Loop ||
                         qIMsgs[i].msgType == MsgType.Remove_Power_From_Power_Receivers_For_Discharging ||
                         qIMsgs[i].msgType == MsgType.Transporter_Off_and_Light_Sleep ||
                         qIMsgs[i].msgType == MsgType.Slow_CP_Based_FOD_No_Longer_Operable ||
                         qIMsgs[i].msgType == MsgType.PTx_Receives_Authentication_on_Behalf_of_PRx) qIMsgs[i].iMsgElements.AddRange(ProprietaryPackets(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.walletpower_identifier || qIMsgs[i].msgType == MsgType.WPID_MSB) qIMsgs[i].iMsgElements.AddRange(WPIDDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Extended_Identification) qIMsgs[i].iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.General_Request) qIMsgs[i].iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Specific_Request) qIMsgs[i].iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.ReceivedPowerFloatingPointBits) qIMsgs[i].iMsgElements.AddRange(ReceivedPowerSixteen(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Renegotiate) qIMsgs[i].iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.FOD_Status) qIMsgs[i].iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Power_Transmitter_Capability) qIMsgs[i].iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Power_Transmitter_Data_Not_Available) qIMsgs[i].iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.PowerTransferIdentificationPacket) qIMsgs[i].iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.SysInfo ||
                         qIMsgs[i].msgType == MsgType.SPPData ||
                         qIMsgs[i].msgType == MsgType.Alert ||
                         qIMsgs[i].msgType == MsgType.HallData ||
                         qIMsgs[i].msgType == MsgType.HALLData ||
                         qIMsgs[i].msgType == MsgType.CoilId ||
                         qIMsgs[i].msgType == MsgType.HallArray ||
                         qIMsgs[i].msgType == MsgType.TempData ||
                         qIMsgs[i].msgType == MsgType.Proximity ||
                         qIMsgs[i].msgType == MsgType.Temperature ||
                         qIMsgs[i].msgType == MsgType.AdaptiveContext ||
                         qIMsgs[i].msgType == MsgType.GenericAccessoryData ||
                         qIMsgs[i].msgType == MsgType.AccessoryID ||
                         qIMsgs[i].msgType == MsgType.XClassData ||
                         qIMsgs[i].msgType == MsgType.AuxiliaryData_1 ||
                         qIMsgs[i].msgType == MsgType.AuxiliaryData_2 ||
                         qIMsgs[i].msgType == MsgType.AuxiliaryData_3 ||
                         qIMsgs[i].msgType == MsgType.AuxiliaryData_4 ||
                         qIMsgs[i].msgType == MsgType.AuxiliaryData_5 ||
                         qIMsgs[i].msgType == MsgType.Reserved) qIMsgs[i].iMsgElements.AddRange(Auxiliary_Data_Transport(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Auxiliary_Data_Transport_control) qIMsgs[i].iMsgElements.AddRange(Auxiliary_Data_control(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Data_Stream_Response) qIMsgs[i].iMsgElements.AddRange(Data_Stream_response(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.MfrReserved_Min || qIMsgs[i].msgType == MsgType.MfrReserved_Max || qIMsgs[i].msgType == MsgType.MfrReserved_1_Min ||
                  qIMsgs[i].msgType == MsgType.MfrReserved_1_Max || qIMsgs[i].msgType == MsgType.MfrReserved_2_Min || qIMsgs[i].msgType == MsgType.MfrReserved_2_Max ||
                  qIMsgs[i].msgType == MsgType.MfrReserved_3_Min || qIMsgs[i].msgType == MsgType.MfrReserved_3_Max || qIMsgs[i].msgType == MsgType.MfrReserved_4_Min ||
                  qIMsgs[i].msgType == MsgType.MfrReserved_4_Max || qIMsgs[i].msgType == MsgType.MfrReserved_5_Min || qIMsgs[i].msgType == MsgType.MfrReserved_5_Max ||
                  qIMsgs[i].msgType == MsgType.MfrReserved_6_Min || qIMsgs[i].msgType == MsgType.MfrReserved_6_Max || qIMsgs[i].msgType == MsgType.MfrReserved_7_Min ||
                  qIMsgs[i].msgType == MsgType.MfrReserved_7_Max || qIMsgs[i].msgType == MsgType.Reserveddata_1 || qIMsgs[i].msgType == MsgType.Reserveddata_2 ||
                  qIMsgs[i].msgType == MsgType.Reserveddata_3 || qIMsgs[i].msgType == MsgType.Reserveddata_4 || qIMsgs[i].msgType == MsgType.Reserveddata)
                    qIMsgs[i].iMsgElements.AddRange(ReservedDataPacket(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Unknown )
                    qIMsgs[i].iMsgElements.AddRange(UnknownPacket(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Power_Transmitter_Extended_Capability)
                    qIMsgs[i].iMsgElements.AddRange(PowerTransmitterExtendedCapabilityPacketDecode(qIMsgs[i]));
            }
        }
        /// <summary>
        /// Decodes one message with the same branches as the list overload. Putting WPID_MSB before
        /// walletpower_identifier in the test makes no difference because both go to WPIDDecode.
        /// </summary>
        public void QIMessageDecoder_V13(QIMsg qIMsgs)
        {
            // A message of a type not listed in any branch gets no elements, and nothing signals
            // that it was skipped.
            if (qIMsgs.msgType == MsgType.SquareBraces_Parameter) qIMsgs.iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.End_Power_Transfer) qIMsgs.iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Control_Error) qIMsgs.iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Charge_Status) qIMsgs.iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.PowerControlHoldoffPacket) qIMsgs.iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Configuration) qIMsgs.iMsgElements.AddRange(ConfigurationPacketDecode_V13(qIMsgs));
            else if (qIMsgs.msgType == MsgType.ReceivedPowerEightBits) qIMsgs.iMsgElements.AddRange(ReceivedPowerEight(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Identification) qIMsgs.iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Ascending_Power_Control_Loop ||
                     qIMsgs.msgType == MsgType.Shut_Down_WPT_and_Power_Bank ||
                     qIMsgs.msgType == MsgType.Transporter_ON_and_Battery_Charging ||
                     qIMsgs.msgType == MsgType.Power_Transmitter_In_Control_Mode ||
                     qIMsgs.msgType == MsgType.Transmit_Reactive_Power ||
                     qIMsgs.msgType == MsgType.Termination_of_Power_Transmission ||
                     qIMsgs.msgType == MsgType.Monitoring_of_Power_Receivers_Depended_Power_Usage ||
                     qIMsgs.msgType == MsgType.Transition_to_External_Power_Amplifier ||
                     qIMsgs.msgType == MsgType.Descending_Power_Control_Loop ||
                     qIMsgs.msgType == MsgType.Remove_Power_From_Power_Receivers_For_Discharging ||
                     qIMsgs.msgType == MsgType.Transporter_Off_and_Light_Sleep ||
                     qIMsgs.msgType == MsgType.Slow_CP_Based_FOD_No_Longer_Operable ||
                     qIMsgs.msgType == MsgType.PTx_Receives_Authentication_on_Behalf_of_PRx) qIMsgs.iMsgElements.AddRange(ProprietaryPackets(qIMsgs));
            else if (qIMsgs.msgType == MsgType.WPID_MSB || qIMsgs.msgType == MsgType.walletpower_identifier) qIMsgs.iMsgElements.AddRange(WPIDDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Extended_Identification) qIMsgs.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.General_Request) qIMsgs.iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Specific_Request) qIMsgs.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.ReceivedPowerFloatingPointBits) qIMsgs.iMsgElements.AddRange(ReceivedPowerSixteen(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Renegotiate) qIMsgs.iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.FOD_Status) qIMsgs.iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Power_Transmitter_Capability) qIMsgs.iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Power_Transmitter_Data_Not_Available) qIMsgs.iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.PowerTransferIdentificationPacket) qIMsgs.iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.SysInfo ||
                     qIMsgs.msgType == MsgType.SPPData ||
                     qIMsgs.msgType == MsgType.Alert ||
                     qIMsgs.msgType == MsgType.HallData ||
                     qIMsgs.msgType == MsgType.HALLData ||
                     qIMsgs.msgType == MsgType.CoilId ||
                     qIMsgs.msgType == MsgType.HallArray ||
                     qIMsgs.msgType == MsgType.TempData ||
                     qIMsgs.msgType == MsgType.Proximity ||
                     qIMsgs.msgType == MsgType.Temperature ||
                     qIMsgs.msgType == MsgType.AdaptiveContext ||
                     qIMsgs.msgType == MsgType.GenericAccessoryData ||
                     qIMsgs.msgType == MsgType.AccessoryID ||
                     qIMsgs.msgType == MsgType.XClassData ||
                     qIMsgs.msgType == MsgType.AuxiliaryData_1 ||
                     qIMsgs.msgType == MsgType.AuxiliaryData_2 ||
                     qIMsgs.msgType == MsgType.AuxiliaryData_3 ||
                     qIMsgs.msgType == MsgType.AuxiliaryData_4 ||
                     qIMsgs.msgType == MsgType.AuxiliaryData_5 ||
                     qIMsgs.msgType == MsgType.Reserved) qIMsgs.iMsgElements.AddRange(Auxiliary_Data_Transport(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Auxiliary_Data_Transport_control) qIMsgs.iMsgElements.AddRange(Auxiliary_Data_control(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Data_Stream_Response) qIMsgs.iMsgElements.AddRange(Data_Stream_response(qIMsgs));
            else if (qIMsgs.msgType == MsgType.MfrReserved_Min || qIMsgs.msgType == MsgType.MfrReserved_Max ||
                qIMsgs.msgType == MsgType.MfrReserved_1_Min || qIMsgs.msgType == MsgType.MfrReserved_1_Max || qIMsgs.msgType == MsgType.MfrReserved_2_Min || qIMsgs.msgType == MsgType.MfrReserved_2_Max ||
                qIMsgs.msgType == MsgType.MfrReserved_3_Min || qIMsgs.msgType == MsgType.MfrReserved_3_Max || qIMsgs.msgType == MsgType.MfrReserved_4_Min ||
                qIMsgs.msgType == MsgType.MfrReserved_4_Max || qIMsgs.msgType == MsgType.MfrReserved_5_Min || qIMsgs.msgType == MsgType.MfrReserved_5_Max ||
                qIMsgs.msgType == MsgType.MfrReserved_6_Min || qIMsgs.msgType == MsgType.MfrReserved_6_Max || qIMsgs.msgType == MsgType.MfrReserved_7_Min ||
                qIMsgs.msgType == MsgType.MfrReserved_7_Max || qIMsgs.msgType == MsgType.Reserveddata_1 || qIMsgs.msgType == MsgType.Reserveddata_2 ||
                qIMsgs.msgType == MsgType.Reserveddata_3 || qIMsgs.msgType == MsgType.Reserveddata_4 || qIMsgs.msgType == MsgType.Reserveddata)
                qIMsgs.iMsgElements.AddRange(ReservedDataPacket(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Unknown)
                qIMsgs.iMsgElements.AddRange(UnknownPacket(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Power_Transmitter_Extended_Capability)
                qIMsgs.iMsgElements.AddRange(PowerTransmitterExtendedCapabilityPacketDecode(qIMsgs));
        }
        /// <summary>
        /// Decodes an auxiliary data transport packet. Outside ADT_Data_Only mode, every byte from
        /// index 1 up to the one before the last becomes a raw "ADT Data" element. In that mode
        /// byte 1 is first split into a protocol version nibble and a message type nibble, and some
        /// types claim further header bytes. nextstartindex then moves past those bytes so the raw
        /// loop lists only what is left. A packet with fewer than two bytes yields an empty list.
        /// </summary>
        public List<QIMsgElement> Auxiliary_Data_Transport(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                // Defaults for the plain case: raw listing starts at byte 1 and each element
                // covers the whole byte.
                string bitmaskrange = "[7:0]";
                int nextstartindex = 1;
                // The branch depends on the static QIHelper.ADCData, so the same bytes decode
                // differently according to the transport mode in effect before this call.
                if (QIHelper.ADCData == ADCDataControl.ADT_Data_Only)
                {
                    // Byte 1 is consumed as a header here, so raw data starts at byte 2 unless a
                    // message type below claims more bytes.
                    bitmaskrange = "[7:4]";
                    nextstartindex = 2;
                    // The high nibble of byte 1 is the protocol version. For example, 0x1A gives
                    // version 1 here and message type 0xA below.
                    int authprotocol = (qIMsg.PktByteList[1] >> 4) & 0x0F;
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_59, authprotocol, authprotocol, "Auth Protocol Ver:" + authprotocol.ToString(), ByteInd.B1, bitmaskrange));
                    bitmaskrange = "[3:0]";
                    // The same local variable is reused for the low nibble, which selects the
                    // message type, 0 to 15.
                    authprotocol = qIMsg.PktByteList[1] & 0x0F;
                    // Types 0, 4 to 6, 8 and 12 to 15 are labelled Reserved and read no further
                    // header bytes, so raw data begins at byte 2.
                    if (authprotocol == 0 || authprotocol >= 4 && authprotocol <= 6 || authprotocol == 8 || authprotocol >= 12 && authprotocol <= 15)
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, authprotocol, authprotocol, "Reserved", ByteInd.B1, bitmaskrange));
                    else if (authprotocol == 1)
                    {
                        // Type 1 reads byte 2 as two 4-bit masks when that byte exists. For
                        // example, 0x3C gives populated mask 3 and returned mask 12.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_52, authprotocol, authprotocol, "Digests", ByteInd.B1, bitmaskrange));
                        // Without byte 2 nothing more is read. nextstartindex stays at 2, and with
                        // a two-byte packet the raw loop's bound of Count - 1 means it adds
                        // nothing.
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            bitmaskrange = "[7:4]";
                            // Byte 2 is now consumed, so raw listing resumes at byte 3.
                            nextstartindex = 3;
                            int slotmask = (byte)((qIMsg.PktByteList[2] >> 4) & 0x0F);

                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_67, slotmask, slotmask, "Slots_Populated_Mask: " + slotmask.ToString(), ByteInd.B2, bitmaskrange));
                            bitmaskrange = "[3:0]";
                            slotmask = (byte)(qIMsg.PktByteList[2] & 0x0F);
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_68, slotmask, slotmask, "Slots_Returned_Mask:" + slotmask.ToString(), ByteInd.B2, bitmaskrange));
                        }
                    }

                    else if (authprotocol == 2) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_53, authprotocol, authprotocol, "Certificate", ByteInd.B1, bitmaskrange));
                    else if (authprotocol == 3)
                    {
                        // Type 3 needs Count > 3 because it consumes bytes 2 and 3. Byte 2's high
                        // nibble is the maximum protocol version and its low nibble the populated
                        // mask, then byte 3 is taken whole as the chain hash byte.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_54, authprotocol, authprotocol, "Challenge_Auth", ByteInd.B1, bitmaskrange));
                        if (qIMsg.PktByteList.Count > 3)
                        {
                            bitmaskrange = "[7:4]";
                            nextstartindex = 4;
                            // For example, byte 2 = 0x21 gives maximum version 2 and populated
                            // mask 1.
                            int slotmask = (byte)((qIMsg.PktByteList[2] >> 4) & 0x0F);
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_75, slotmask, slotmask, "Maximum_Authentication_Protocol_Version: " + slotmask.ToString(), ByteInd.B2, bitmaskrange));
                            bitmaskrange = "[3:0]";
                            int slotmask2 = (byte)(qIMsg.PktByteList[2] & 0x0F);

                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_67, slotmask2, slotmask2, "Slots_Populated_Mask:" + slotmask2.ToString(), ByteInd.B2, bitmaskrange));
                            bitmaskrange = "[7:0]";
                            slotmask = qIMsg.PktByteList[3];

                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_76, slotmask, slotmask, "Certificate_Chain_Hash_LSB: " + slotmask.ToString(), ByteInd.B3, bitmaskrange));
                        }
                    }

                    else if (authprotocol == 7)
                    {
                        // Type 7 reads byte 2 as an error code and byte 3 as error data, both
                        // whole bytes, when at least four bytes exist; raw listing then starts at
                        // byte 4.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_55, authprotocol, authprotocol, "Error", ByteInd.B1, bitmaskrange));
                        if (qIMsg.PktByteList.Count > 3)
                        {
                            bitmaskrange = "[7:0]";
                            nextstartindex = 4;
                            int slotmask = qIMsg.PktByteList[2];
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_82, slotmask, slotmask, "Error_Code: " + slotmask.ToString(), ByteInd.B2, bitmaskrange));
                            int slotmask2 = qIMsg.PktByteList[3];
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_83, slotmask2, slotmask2, "Error_Data:" + slotmask2.ToString(), ByteInd.B2, bitmaskrange));
                        }

                    }
                    else if (authprotocol == 9)
                    {
                        // Type 9 uses byte 2: the high nibble is reported as reserved and the low
                        // nibble as the slot mask. For example, 0x05 gives reserved 0 and mask 5.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_56, authprotocol, authprotocol, "Get_Digests", ByteInd.B1, bitmaskrange));
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            bitmaskrange = "[7:4]";
                            nextstartindex = 3;
                            int slotmask = (byte)((qIMsg.PktByteList[2] >> 4) & 0x0F);
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, slotmask, slotmask, "Reserved", ByteInd.B2, bitmaskrange));
                            bitmaskrange = "[3:0]";
                            int slotmask2 = (byte)(qIMsg.PktByteList[2] & 0x0F);

                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_60, slotmask2, slotmask2, "Slot Mask:" + slotmask2.ToString(), ByteInd.B2, bitmaskrange));
                        }
                    }

                    else if (authprotocol == 10)
                    {
                        // Type 10 needs at least five bytes. Byte 2 is split 3/3/2 bits, so 0xA5
                        // gives OffsetA8 5, LengthA8 1 and slot 1. Bytes 3 and 4 then follow whole
                        // as Offset70 and Length70, and raw listing resumes at byte 5.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_57, authprotocol, authprotocol, "Get_Certificate", ByteInd.B1, bitmaskrange));
                        if (qIMsg.PktByteList.Count > 4)
                        {
                            nextstartindex = 5;
                            bitmaskrange = "[7:5]";
                            int slotmask = (byte)((qIMsg.PktByteList[2] >> 5) & 0x7);
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_61, slotmask, slotmask, "OffsetA8:" + slotmask.ToString(), ByteInd.B2, bitmaskrange));
                            bitmaskrange = "[4:2]";
                            slotmask = (byte)((qIMsg.PktByteList[2] >> 2) & 0x7);
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_62, slotmask, slotmask, "LengthA8: " + slotmask.ToString(), ByteInd.B2, bitmaskrange));
                            bitmaskrange = "[1:0]";
                            slotmask = (byte)(qIMsg.PktByteList[2] & 0x3);
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_63, slotmask, slotmask, "Slot No : " + slotmask.ToString(), ByteInd.B2, bitmaskrange));
                            bitmaskrange = "[7:0]";
                            slotmask = qIMsg.PktByteList[3];
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_64, slotmask, slotmask, "Offset70: " + slotmask.ToString(), ByteInd.B3, bitmaskrange));
                            slotmask = qIMsg.PktByteList[4];
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_65, slotmask, slotmask, "Length70: " + slotmask.ToString(), ByteInd.B4, bitmaskrange));
                        }
                    }
                    else if (authprotocol == 11)
                    {
                        // Type 11 uses byte 2: the top six bits are reserved and the bottom two
                        // are the slot number. For example, 0x07 gives reserved 1 and slot 3.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_58, authprotocol, authprotocol, "Challenge", ByteInd.B1, bitmaskrange));
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            nextstartindex = 3;
                            bitmaskrange = "[7:2]";
                            int slotmask = (qIMsg.PktByteList[2] >> 2) & 0x3F;
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, slotmask, slotmask, "Reserved", ByteInd.B2, bitmaskrange));
                            bitmaskrange = "[1:0]";
                            slotmask = (byte)(qIMsg.PktByteList[2] & 0x3);
                            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_63, slotmask, slotmask, "Slot_Number: " + slotmask.ToString(), ByteInd.B2, bitmaskrange));
                        }
                    }
                }
                // The range is reset because the branches above can leave a narrower range in the
                // variable.
                bitmaskrange = "[7:0]";
                // The loop stops at Count - 1, so the final byte never becomes an ADT Data
                // element. For example, with five bytes and nextstartindex 1 it lists bytes 1 to
                // 3.
                for (int i = nextstartindex; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    // The byte index is cast straight to ByteInd, so index i maps to whichever
                    // ByteInd member has that numeric value.
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_39, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "ADT Data : " + qIMsg.PktByteList[i].ToString(), (ByteInd)i, bitmaskrange));
                }
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes the auxiliary data transport control packet. The top five bits of byte 1 select
        /// a mode name, and its low three bits together with byte 2 form an 11-bit parameter. For
        /// example, bytes 0x13 and 0x20 give selector 2 (ADT_Data_Only) and parameter 3 &lt;&lt; 8
        /// | 0x20 = 800.
        /// </summary>
        public List<QIMsgElement> Auxiliary_Data_control(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:3]";
                byte selreg = qIMsg.PktByteList[1];
                // Five bits, so the selector ranges over 0 to 31.
                int actadtsel = (byte)((selreg >> 3) & 0x1F);
                // Selectors 0, 2 and 5 and the range 16 to 31 get their own names. Values 1, 3, 4
                // and 6 to 15 all fall through to ADC_Response.
                if (actadtsel == 0)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, actadtsel, actadtsel, ADCDataControl.ADC_PTx_Response.ToString(), ByteInd.B1, bitmaskrange));
                else if (actadtsel == 2)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, actadtsel, actadtsel, ADCDataControl.ADT_Data_Only.ToString(), ByteInd.B1, bitmaskrange));
                else if (actadtsel == 5)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, actadtsel, actadtsel, ADCDataControl.Reserved.ToString(), ByteInd.B1, bitmaskrange));
                else if ((actadtsel >= 16) && (actadtsel <= 31))
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, actadtsel, actadtsel, ADCDataControl.Management.ToString(), ByteInd.B1, bitmaskrange));
                else
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, actadtsel, actadtsel, ADCDataControl.ADC_Response.ToString(), ByteInd.B1, bitmaskrange));

                // The parameter is added only when byte 2 exists, so a two-byte packet yields just
                // the selector element.
                if (qIMsg.PktByteList.Count > 2)
                {
                    byte seldata = (byte)(selreg & 0x07);
                    bitmaskrange = "[2:0]";
                    byte data = qIMsg.PktByteList[2];
                    // The low three bits of byte 1 become bits 10 to 8, so the largest parameter
                    // is 0x7FF = 2047.
                    int reqval = (seldata << 8) | data;
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_26, reqval, reqval, "Parameter", ByteInd.Byte_35, bitmaskrange));
                }
            }
            return iMsgElements;
        }
        /// <summary>
        /// Reports byte 1 as one element. 0xFF gets a fixed "no battery" text; any other value is
        /// shown in hex without padding, so 0x05 shows "0x5" and 0x64 shows "0x64".
        /// </summary>
        public List<QIMsgElement> ChargeStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                byte csval = qIMsg.PktByteList[1];
                string chargestat = "Charge Status Value : 0x" + csval.ToString("X");
                if (csval == 0xFF) chargestat = "Charge Status : load does not contain battery";
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_14, csval, csval, chargestat, ByteInd.B0, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes a configuration packet, which needs at least six bytes. A shorter packet gives
        /// an empty list and leaves MaximumPowerValue and the flag untouched. Byte 1 yields power
        /// class and maximum power, byte 2 is reserved, and bytes 3 to 5 are split into bit fields.
        /// </summary>
        public List<QIMsgElement> ConfigurationPacketDecode_V13(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string bitmaskrange = "[7:6]";
                byte data = qIMsg.PktByteList[1];
                // The top two bits give power class 0 to 3. The bottom six bits are maximum power
                // in half-watt steps scaled by 10 to the power of the class. For example, 0x4A
                // gives class 1 and raw 10, so 10 / 2 * 10 = 50 W, while 0x0A gives 5 W. The
                // largest result is 31.5 * 1000 = 31500.
                byte powerclassvalue = (byte)((data >> 6) & 0x03);
                // The flag is set here so that a later ReceivedPowerSixteen keeps this value
                // instead of taking the rectified-power fallback.
                IsMaxPowerUpdatedFromCFG = true;
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_0, powerclassvalue, powerclassvalue, "Power Class :" + powerclassvalue.ToString(), ByteInd.B0, bitmaskrange));
                byte maximumpower = (byte)(data & 0x3F);
                bitmaskrange = "[5:0]";
                // Rounded to two decimals and kept on the instance, so later ReceivedPowerEight
                // and ReceivedPowerSixteen packets are scaled by it.
                MaximumPowerValue = Math.Round(((double)maximumpower / 2) * (Math.Pow(10, powerclassvalue)), 2);
                // The element carries the raw 6-bit field as its first value and the watts figure
                // as its second.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_30, maximumpower, MaximumPowerValue, "Maximum Power Value :" + MaximumPowerValue.ToString() + "W", ByteInd.B0, bitmaskrange));

                bitmaskrange = "[7:0]";
                data = qIMsg.PktByteList[2];
                // Byte 2 is reported whole as reserved, with no check of its value.
                byte reservedspace = data;
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, reservedspace, reservedspace, "Reserved", ByteInd.B2, bitmaskrange));

                bitmaskrange = "[7:7]";
                // Byte 3 becomes six fields: bits 7 and 3 are labelled ZERO, bit 6 Authentication,
                // bit 5 Reserved, bit 4 OutofBand, and bits 2 to 0 Count, which ranges 0 to 7.
                data = qIMsg.PktByteList[3];
                byte protocolvalue = (byte)((data >> 7) & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_3, protocolvalue, protocolvalue, "ZERO", ByteInd.B3, bitmaskrange));
                bitmaskrange = "[6:6]";
                protocolvalue = (byte)((data >> 6) & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_41, protocolvalue, protocolvalue, "Authentication", ByteInd.B3, bitmaskrange));
                bitmaskrange = "[5:5]";
                protocolvalue = (byte)((data >> 5) & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, protocolvalue, protocolvalue, "Reserved", ByteInd.B3, bitmaskrange));
                bitmaskrange = "[4:4]";
                protocolvalue = (byte)((data >> 4) & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_40, protocolvalue, protocolvalue, "OutofBand", ByteInd.B3, bitmaskrange));
                bitmaskrange = "[3:3]";
                protocolvalue = (byte)((data >> 3) & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_3, protocolvalue, protocolvalue, "ZERO", ByteInd.B3, bitmaskrange));
                bitmaskrange = "[2:0]";
                protocolvalue = (byte)(data & 0x07);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_4, protocolvalue, protocolvalue, "Count: " + protocolvalue.ToString(), ByteInd.B3, bitmaskrange));


                bitmaskrange = "[7:3]";
                data = qIMsg.PktByteList[4];
                // The top five bits of byte 4 give the window size in 4 ms units, and the low
                // three bits give the offset in the same unit. For example, 0x2B gives size 5 (20
                // ms) and offset 3 (12 ms).
                byte windowsize = (byte)((data >> 3) & 0x1F);

                // The raw field is the first value and the millisecond figure the second, so
                // consumers can use either.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_5, windowsize, (windowsize * 4), "Window size :" + (windowsize * 4).ToString() + "mSecs", ByteInd.B4, bitmaskrange));

                bitmaskrange = "[2:0]";
                byte windowoffset = (byte)(data & 0x07);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_6, windowoffset, (windowoffset * 4), "Window Offset :" + (windowoffset * 4).ToString() + "mSecs", ByteInd.B3, bitmaskrange));

                bitmaskrange = "[7:7]";
                data = qIMsg.PktByteList[5];
                // Byte 5 holds five fields. Bit 7 is NEG, bit 6 polarity, bits 5 and 4 depth, bits
                // 3 to 1 buffer size and bit 0 Dup. For example, 0x95 gives NEG enabled, polarity
                // positive, depth 1, buffer size 2 and Dup 1.
                byte negotiationstartvalue = (byte)((data >> 7) & 0x01);
                string negotiatestartstring = "";
                if (negotiationstartvalue == 0) negotiatestartstring = "NEG: Disabled";
                else negotiatestartstring = "NEG: Enabled";
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_7, negotiationstartvalue, negotiationstartvalue, negotiatestartstring, ByteInd.B5, bitmaskrange));


                bitmaskrange = "[6:6]";
                negotiationstartvalue = (byte)((data >> 6) & 0x01);
                if (negotiationstartvalue == 0) negotiatestartstring = "Polarity: Positive";
                else negotiatestartstring = "Polarity: Negative";
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_8, negotiationstartvalue, negotiationstartvalue, negotiatestartstring, ByteInd.B5, bitmaskrange));

                bitmaskrange = "[5:4]";
                negotiationstartvalue = (byte)((data >> 4) & 0x3);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_9, negotiationstartvalue, negotiationstartvalue, "Depth: " + negotiationstartvalue.ToString(), ByteInd.B5, bitmaskrange));

                bitmaskrange = "[3:1]";
                negotiationstartvalue = (byte)((data >> 1) & 0x7);
                // Buffer Size is reported as the raw 3-bit code here, whereas
                // PowerTransmitterCapabilityPacketDecode converts its buffer field to a size.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_43, negotiationstartvalue, negotiationstartvalue, "Buffer Size", ByteInd.B5, bitmaskrange));

                bitmaskrange = "[0:0]";
                negotiationstartvalue = (byte)(data & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_42, negotiationstartvalue, negotiationstartvalue, "Dup", ByteInd.B5, bitmaskrange));


            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes a control error packet. The calibration side effect runs before the length
        /// check, so it happens even when the packet is too short to yield an element.
        /// </summary>
        public List<QIMsgElement> ControlErrorPacketDecode(QIMsg qIMsg)
        {
            // The calibration flag is set only when the offline test identifier equals this exact
            // string; for any other test it is left unchanged here.
            if (QIHelper.CurrentTestIDForOfflineLoading == "TD_8_3_1_TEST_PTX_CPX_NEG_S07_QUASALIA_001")
            {
                QIHelper.IsCalibrationPhaseCompleted = true;     
            }

            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                // Byte 1 goes through QIHelper's two's complement conversion, so the element holds
                // a signed number rather than the raw 0 to 255 byte.
                int ctrlerr = QIHelper.ConvertTwosComplementByteToInteger(qIMsg.PktByteList[1]);
                string winaddstr = "Control Error Value : " + ctrlerr.ToString();
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_12, ctrlerr, ctrlerr, winaddstr, ByteInd.B0, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes a data stream response. Byte 1 is compared against the DSR_Response members in
        /// turn; any other value is labelled Unknown. The stored value is always the raw byte, and
        /// only the text differs.
        /// </summary>
        public List<QIMsgElement> Data_Stream_response(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                byte selreg = qIMsg.PktByteList[1];
                if (selreg == (byte)DSR_Response.Recieved_Request)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_38, selreg, selreg, DSR_Response.Recieved_Request.ToString(), ByteInd.B1, bitmaskrange));
                else if (selreg == (byte)DSR_Response.Requested_Packet_Type_Not_Supported)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_38, selreg, selreg, DSR_Response.Requested_Packet_Type_Not_Supported.ToString(), ByteInd.B1, bitmaskrange));
                else if (selreg == (byte)DSR_Response.Request_Rejected)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_38, selreg, selreg, DSR_Response.Request_Rejected.ToString(), ByteInd.B1, bitmaskrange));
                else if (selreg == (int)DSR_Response.Reserved)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_38, selreg, selreg, DSR_Response.Reserved.ToString(), ByteInd.B1, bitmaskrange));
                else
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_38, selreg, selreg, DSR_Response.Unknown.ToString(), ByteInd.B1, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Maps the end power transfer code in byte 1 to a label. Codes 0x07 and 0x09 and
        /// everything above 0x0E are labelled Reserved, and 0x0E depends on the app mode.
        /// </summary>
        public List<QIMsgElement> EndPowerTransferPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                byte endptresponse = qIMsg.PktByteList[1];
                string stren = "";
                if (endptresponse == 0x00) stren += "EPT null";
                else if (endptresponse == 0x01) stren += "Charge Complete";
                else if (endptresponse == 0x02) stren += "Internal fault";
                else if (endptresponse == 0x03) stren += "Over Temperature";
                else if (endptresponse == 0x04) stren += "Over Voltage";
                else if (endptresponse == 0x05) stren += "Over Current";
                else if (endptresponse == 0x06) stren += "Battery Failure";
                else if (endptresponse == 0x07) stren += "Reserved";
                else if (endptresponse == 0x08) stren += "No Response";
                else if (endptresponse == 0x09) stren += "Reserved";
                else if (endptresponse == 0x0a) stren += "Abort Negotiation";
                else if (endptresponse == 0x0b) stren += "Restart Power Transfer";
                else if (endptresponse == 0x0c) stren += "Re-ping";
                else if (endptresponse == 0x0d) stren += "EPT RFID/NFC";
                else if (endptresponse == 0x0e)
                {
                    // 0x0E gets its own label only when the static app mode is
                    // profile_ptx_external_nfc; in every other mode it reads as Reserved.
                    if (QIHelper.QIAppmodeTPT == QIAppMode.profile_ptx_external_nfc) stren += "EPT ptxnfc";
                    else stren += "Reserved";
                }
                else stren += "Reserved";
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_11, endptresponse, endptresponse, stren, ByteInd.B0, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes an extended identification packet, which needs at least nine bytes. Each byte
        /// from index 1 up to the one before the last becomes a two-digit uppercase hex element.
        /// For example, 0x0A shows "0x0A" and 0xB3 shows "0xB3".
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                byte b1 = qIMsg.PktByteList[1];
                byte b2 = qIMsg.PktByteList[2];
                byte b3 = qIMsg.PktByteList[3];
                byte b4 = qIMsg.PktByteList[4];
                byte b5 = qIMsg.PktByteList[5];
                byte b6 = qIMsg.PktByteList[6];
                byte b7 = qIMsg.PktByteList[7];
                byte b8 = qIMsg.PktByteList[8];
                string bitmaskrange = "[7:0]";
                // Packs bytes 1 to 8 into one 64-bit value with byte 1 most significant; the casts
                // to long keep the shifts past 31 bits from wrapping.
                long i = (((long)b1 << 56) | ((long)b2 << 48) | ((long)b3 << 40) | ((long)b4 << 32) | ((long)b5 << 24) | ((long)b6 << 16) | ((long)b7 << 8) | b8);
                for (int j = 1; j < qIMsg.PktByteList.Count - 1; j++)
                {
                    // Values up to 0x0F get a leading zero added by hand because format "X" alone
                    // gives a single digit for them.
                    if (qIMsg.PktByteList[j] <= 0x0F)
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_23, qIMsg.PktByteList[j], qIMsg.PktByteList[j], "0x0" + qIMsg.PktByteList[j].ToString("X").ToUpper(), (ByteInd)j, bitmaskrange));
                    else
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_23, qIMsg.PktByteList[j], qIMsg.PktByteList[j], "0x" + qIMsg.PktByteList[j].ToString("X").ToUpper(), (ByteInd)j, bitmaskrange));
                }
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes a FOD status packet, which needs at least three bytes. Byte 1 splits into six
        /// reserved bits and a 2-bit type, so 0x02 gives reserved 0 and type 2. Byte 2 is reported
        /// whole as support data.
        /// </summary>
        public List<QIMsgElement> FODStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string bitmaskrange = "[7:2]";
                byte fod = qIMsg.PktByteList[1];
                byte fodreserved = (byte)((fod >> 2) & 0x3F);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, fodreserved, fodreserved, "Reserved", ByteInd.B1, bitmaskrange));
                bitmaskrange = "[1:0]";
                byte fodtype = (byte)(fod & 0x03);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_38, fodtype, fodtype, "Type : " + fodtype.ToString(), ByteInd.B1, bitmaskrange));
                bitmaskrange = "[7:0]";
                fod = qIMsg.PktByteList[2];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_47, fod, fod, "FOD Support data" + fod.ToString(), ByteInd.B2, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Reports byte 1 of a general request as a single raw value.
        /// </summary>
        public List<QIMsgElement> GeneralRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                byte requestval = qIMsg.PktByteList[1];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, requestval, requestval, "Request : " + requestval.ToString(), ByteInd.B1, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes an identification packet, which needs at least eight bytes. Byte 1 gives the
        /// version nibbles, bytes 2 and 3 the manufacturer code, and bytes 4 to 7 the Ext flag and
        /// basic device identifier. It also updates the static spec version and may set the
        /// calibration flag, which affects later decoding.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 7)
            {
                string bitmaskrange = "[7:4]";
                byte majorver = qIMsg.PktByteList[1];
                byte qimajorver = (byte)((majorver >> 4) & 0x0f);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_16, qimajorver, qimajorver, "Major version :" + qimajorver.ToString(), ByteInd.B1, bitmaskrange));
                bitmaskrange = "[3:0]";
                byte qiminorver = (byte)(majorver & 0x0f);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_17, qiminorver, qiminorver, "Minor version : " + qiminorver.ToString(), ByteInd.B1, bitmaskrange));
                // Minor versions 0 to 3 set the static spec version that ReceivedPowerEight
                // consults; any other minor value leaves the previous setting in place.
                if (qiminorver == 0x00) QIHelper.QI_Spec_VersionTPT = QISpecVersion.QI_Spec_vFirst;
                else if (qiminorver == 0x01) QIHelper.QI_Spec_VersionTPT = QISpecVersion.QI_Spec_vSecond;
                else if (qiminorver == 0x02) QIHelper.QI_Spec_VersionTPT = QISpecVersion.QI_Spec_vThird;
                else if (qiminorver == 0x03) QIHelper.QI_Spec_VersionTPT = QISpecVersion.QI_Spec_vFourth;

                // The calibration flag is set unless the offline coil type lies strictly between
                // TPR_1E and TPR_2 or above TPR_6, and TPR_THERMAL_5W sets it in every case. The
                // comparisons follow the enum's numeric order, and this code only sets the flag,
                // never clears it.
                if (!((AppFrameWork.FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate > CoilType.TPR_1E && AppFrameWork.FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate < CoilType.TPR_2) ||
                    AppFrameWork.FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate > CoilType.TPR_6) || AppFrameWork.FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate == CoilType.TPR_THERMAL_5W)
                    QIHelper.IsCalibrationPhaseCompleted = true;

                bitmaskrange = "[7:0]";
                majorver = qIMsg.PktByteList[2];
                // Byte 2 is the high byte. For example, 0x00 and 0x4C give code 0x004C, padded to
                // four hex digits.
                int mancode = ((majorver << 8) | qIMsg.PktByteList[3]);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_18, mancode, mancode, "Manufacturer Code : 0x" + mancode.ToString("X").ToUpper().PadLeft(4, '0'), ByteInd.B1_B2, bitmaskrange));
                bitmaskrange = "[7:7]";
                majorver = qIMsg.PktByteList[4];
                // Bit 7 of byte 4 is the Ext flag, and the low seven bits become the top bits of
                // the device identifier.
                byte extbit = (byte)((majorver >> 7) & 0x01);
                byte devid = (byte)(majorver & 0x7F);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_35, extbit, extbit, "Ext : " + extbit.ToString(), ByteInd.Byte_30, bitmaskrange));
                bitmaskrange = "[6:0]";
                byte val1 = qIMsg.PktByteList[5];
                byte val2 = qIMsg.PktByteList[6];
                byte val3 = qIMsg.PktByteList[7];

                // Seven bits plus three whole bytes make a 31-bit value, which stays positive in
                // an int. For example, byte 4 = 0x81 with 0x02, 0x03, 0x04 gives Ext 1 and
                // identifier 0x1020304.
                mancode = ((devid << 24) | (val1 << 16) | (val2 << 8) | val3);
                
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_19, mancode, mancode, "Basic Device Identifier: 0x" + mancode.ToString("X"), ByteInd.Byte_30, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Reports byte 1 unchanged as a hold-off time in milliseconds, with no scaling.
        /// </summary>
        public List<QIMsgElement> PowerControlHoldoffPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                byte holdoffval = qIMsg.PktByteList[1];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_15, holdoffval, holdoffval, "Power Control Hold-off Time : " + holdoffval.ToString() + " milli seconds", ByteInd.B1, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes every proprietary type the same way. Byte 0 is read without a length check, so
        /// the packet must hold at least one byte. That byte is shown in hex, then payload bytes 1
        /// to Count - 2 each follow as hex elements.
        /// </summary>
        public List<QIMsgElement> ProprietaryPackets(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            string bitmaskrange = "[7:0]";
            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_36, qIMsg.PktByteList[0], qIMsg.PktByteList[0], "Proprietary_byte: 0x" + qIMsg.PktByteList[0].ToString("X").ToUpper(), ByteInd.B0, bitmaskrange));
            for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
            {
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_48, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Proprietary_Payload: 0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Scales byte 1 as a fraction of 128 of MaximumPowerValue. For example, 64 with a 5 W
        /// reference gives 2.5 W, and 128 with 15 W gives 15 W. Byte values above 128 give more
        /// than the reference, up to 255/128 of it.
        /// </summary>
        public List<QIMsgElement> ReceivedPowerEight(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                byte receivedpower = qIMsg.PktByteList[1];
                double finalvalue = 0.0;
                // The spec version comes from an earlier IdentificationPacketDecode. Under the
                // first version the element carries the raw byte with a percent label; otherwise
                // it carries watts.
                if (QIHelper.QI_Spec_VersionTPT == QISpecVersion.QI_Spec_vFirst)
                {
                    finalvalue = Math.Round((((double)receivedpower) / 128 * MaximumPowerValue), 2);
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_13, receivedpower, receivedpower, "Received Power Value : " + receivedpower.ToString() + "%", ByteInd.B0, bitmaskrange));
                }
                else
                {
                    finalvalue = Math.Round((((double)receivedpower) / 128 * MaximumPowerValue), 2);
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_13, receivedpower, finalvalue, "Received Power Value : " + finalvalue.ToString() + "W", ByteInd.B0, bitmaskrange));
                }
                // Any received power packet that has byte 1 marks calibration completed, whatever
                // its value.
                QIHelper.IsCalibrationPhaseCompleted = true;
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes the 16-bit received power packet, which needs at least four bytes. Byte 1 gives
        /// five reserved bits and a 3-bit mode. Bytes 2 and 3 give an estimate that is scaled by
        /// the reference power, capped at 15 W, and divided by 32768.
        /// </summary>
        public List<QIMsgElement> ReceivedPowerSixteen(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string bitmaskrange = "[7:3]";
                byte receivedpower = qIMsg.PktByteList[1];
                byte recivedpower_reserve = (byte)((receivedpower >> 3) & 0x1f);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, recivedpower_reserve, recivedpower_reserve, "Reserved", ByteInd.B1, bitmaskrange));

                byte receivedpower2 = (byte)(receivedpower & 0x07);
                bitmaskrange = "[2:0]";

                // Modes 0 to 4 are labelled RP/0 to RP/4; modes 5 to 7 are labelled Reserved.
                if (receivedpower2 == 0) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_24, receivedpower2, receivedpower2, "RP/0 : ", ByteInd.B0, bitmaskrange));
                else if (receivedpower2 == 1) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_24, receivedpower2, receivedpower2, "RP/1 : ", ByteInd.B0, bitmaskrange));
                else if (receivedpower2 == 2) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_24, receivedpower2, receivedpower2, "RP/2 : ", ByteInd.B0, bitmaskrange));
                else if (receivedpower2 == 3) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_24, receivedpower2, receivedpower2, "RP/3 : ", ByteInd.B0, bitmaskrange));
                else if (receivedpower2 == 4) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_24, receivedpower2, receivedpower2, "RP/4 : ", ByteInd.B0, bitmaskrange));
                else iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_24, receivedpower2, receivedpower2, "Reserved", ByteInd.B0, bitmaskrange));
                // Only modes 0 and 4 mark calibration completed.
                if (receivedpower2 == 0 || receivedpower2 == 4) QIHelper.IsCalibrationPhaseCompleted = true;
                bitmaskrange = "[7:0]";
                receivedpower = qIMsg.PktByteList[2];
                // Byte 2 is the high byte. For example, 0x40 and 0x00 give 16384.
                int rp_estimate = (receivedpower << 8) | qIMsg.PktByteList[3];

                // The fallback runs only while no configuration or 0x04 request has set the
                // reference. Readings below 6.5 give 5 W, those between 7 and 8.5 give 8 W, those
                // between 11 and 12.5 give 12 W, and those above 14 give 15 W. Readings in the
                // gaps, such as 10, keep the current value, yet the flag still becomes true, so
                // the fallback is not tried again.
                if (IsMaxPowerUpdatedFromCFG == false)
                {
                    IsMaxPowerUpdatedFromCFG = true;
                    if (rectifeiddata.RectifedPower < 6.5) MaximumPowerValue = 5;
                    else if (rectifeiddata.RectifedPower > 7 && rectifeiddata.RectifedPower < 8.5) MaximumPowerValue = 8;
                    else if (rectifeiddata.RectifedPower > 11 && rectifeiddata.RectifedPower < 12.5) MaximumPowerValue = 12;
                    else if (rectifeiddata.RectifedPower > 14) MaximumPowerValue = 15;
                }
                double maxpowerfinal = MaximumPowerValue;
                // The cap applies only to this local copy; MaximumPowerValue itself keeps a larger
                // figure such as 50 W from a configuration packet.
                if (maxpowerfinal > 15) maxpowerfinal = 15;
                // With a 15 W reference, 16384 / 32768 * 15 = 7.5. The largest estimate, 65535,
                // rounds to 30, twice the cap. Results are rounded to three decimals.
                double rect_power = Math.Round((double)(rp_estimate) / 32768 * maxpowerfinal, 3);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_13, rp_estimate, rect_power, "Estimated Received Power Value : " + rect_power.ToString(), ByteInd.Byte_26, bitmaskrange));


            }
            return iMsgElements;
        }
        /// <summary>
        /// Clears the static renegotiation-completed flag first, so even a packet too short to
        /// decode resets it.
        /// </summary>
        public List<QIMsgElement> RenegotiatePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            QIHelper.IsRenegotiationPhaseCompleted = false;
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                byte recivedpower = qIMsg.PktByteList[1];
                // Byte 1 is reported raw with a Reserved label.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, recivedpower, recivedpower, "Reserved :" + recivedpower.ToString(), ByteInd.B1, bitmaskrange));
            }

            return iMsgElements;
        }
        /// <summary>
        /// Reports byte 1 as a raw signal strength value.
        /// </summary>
        public List<QIMsgElement> SignalStrengthPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                byte sigstrength = qIMsg.PktByteList[1];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_10, sigstrength, sigstrength, "Signal Strength Value : " + sigstrength.ToString(), ByteInd.B1, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes a specific request, which needs at least three bytes. Byte 1 is the request type
        /// and byte 2 its parameter. The decoding depends on the static app mode: profile_base and
        /// profile_ptx_external_nfc share one table with named types up to 0x06, profile_1_3 adds
        /// type 0x07, and any other mode returns an empty list.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                byte byte1 = qIMsg.PktByteList[1];
                byte byte2 = qIMsg.PktByteList[2];
                string bitmaskrange = "[7:0]";

                if (QIHelper.QIAppmodeTPT == QIAppMode.profile_base || QIHelper.QIAppmodeTPT == QIAppMode.profile_ptx_external_nfc)
                {
                    // Types 0 to 6 are named by casting to SpecificRequestField_1_3. 0x07 to 0xEF
                    // are labelled Reserved and 0xF0 and above Proprietary. A second element for
                    // byte 2 then follows for every type.
                    if (byte1 <= 0x06) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, byte1, byte1, ((SpecificRequestField_1_3)byte1).ToString(), ByteInd.B0, bitmaskrange));
                    else if ((byte1 >= 0x07) && (byte1 <= 0xEF)) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, byte1, byte1, "Reserved", ByteInd.B1, bitmaskrange));
                    else if ((byte1 >= 0xF0)) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, byte1, byte1, "Proprietary".ToString(), ByteInd.B1, bitmaskrange));

                    if (byte1 == 0x00) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_27, byte2, byte2, "SRQ/en : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    else if (byte1 == 0x01)
                    {
                        bitmaskrange = "[7:6]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 6) & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_22, byte2, byte2, "Reserved", ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[5:0]";
                        byte2 = (byte)(qIMsg.PktByteList[2] & 0x3f);
                        // The low six bits of byte 2 are in 0.5 W steps, so 0x14 gives 10. The
                        // text uses the DefaultSafeColour.CutOffFormate format.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_28, byte2, (byte2 * 0.5), "Guaranteed Power Value : " + (byte2 * 0.5).ToString(DefaultSafeColour.CutOffFormate), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x02)
                    {
                        bitmaskrange = "[7:0]";
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_29, byte2, byte2, "Received Power Packet Header : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x03)
                    {
                        bitmaskrange = "[7:3]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 3) & 0x1F);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_22, byte2, byte2, "Reserved", ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[2:2]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 2) & 0x01);
                        string polstr = "";
                        if (byte2 == 0) polstr = "Polarity : Default";
                        else polstr = "Polarity : Reserved";
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_8, byte2, byte2, polstr, ByteInd.B1, bitmaskrange));
                        bitmaskrange = "[1:0]";
                        byte2 = (byte)(qIMsg.PktByteList[2] & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_9, byte2, byte2, "Depth : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x04)
                    {
                        bitmaskrange = "[7:6]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 6) & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_22, byte2, byte2, "Reserved", ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[5:0]";
                        byte2 = (byte)(qIMsg.PktByteList[2] & 0x3f);
                        // Type 0x04 replaces the instance reference power with 0.5 W per step and
                        // sets the flag. Later received power packets scale by it and skip the
                        // rectified fallback. For example, 0x1E gives 15 W.
                        MaximumPowerValue = Math.Round(byte2 * 0.5, 2);
                        IsMaxPowerUpdatedFromCFG = true;
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_44, byte2, (byte2 * 0.5), " New Reference power value is :" + (byte2 * 0.5).ToString(DefaultSafeColour.CutOffFormate), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x05)
                    {
                        bitmaskrange = "[7:6]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 6) & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_22, byte2, byte2, "Reserved", ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[5:0]";
                        byte2 = (byte)(qIMsg.PktByteList[2] & 0x3f);
                        // The low six bits of byte 2 are shown as the re-ping value and as
                        // T_reping, which is 0.2 per step. For example, 25 gives 5.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_32, byte2, byte2, "SRQ/Re-Ping value : " + byte2.ToString(DefaultSafeColour.CutOffFormate) + "T_reping : " + (byte2 * 0.2).ToString(DefaultSafeColour.CutOffFormate), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x06)
                    {
                        bitmaskrange = "[7:0]";
                        // Type 0x06 reports byte 2 whole.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, byte2, byte2, " SRQ/RCS : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 > 0x06 && byte1 < 0xF0)
                    {
                        // Types 0x07 to 0xEF in this mode report byte 2 whole as reserved.
                        bitmaskrange = "[7:0]";
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, byte2, byte2, "Reserved : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                    else if ((byte1 >= 0xf0))
                    {
                        bitmaskrange = "[7:0]";
                        // Types 0xF0 and above report byte 2 whole as proprietary.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_36, byte2, byte2, "Proprietary : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                }
                else if (QIHelper.QIAppmodeTPT == QIAppMode.profile_1_3)
                {

                    // In profile_1_3, type 0x07 is also named through the enum, so the reserved
                    // range starts at 0x08.
                    if (byte1 <= 0x07) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, byte1, byte1, ((SpecificRequestField_1_3)byte1).ToString(), ByteInd.B0, bitmaskrange));
                    else if ((byte1 >= 0x08) && (byte1 <= 0xEF)) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, byte1, byte1, "Reserved", ByteInd.B1, bitmaskrange));
                    else if ((byte1 >= 0xF0)) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_25, byte1, byte1, "Proprietary".ToString(), ByteInd.B1, bitmaskrange));

                    if (byte1 == 0x00) iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_27, byte2, byte2, "SRQ/en : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    else if (byte1 == 0x01)
                    {
                        bitmaskrange = "[7:6]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 6) & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_22, byte2, byte2, "Reserved", ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[5:0]";
                        byte2 = (byte)(qIMsg.PktByteList[2] & 0x3f);
                        // Same half-watt scaling as the base mode branch.
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_28, byte2, (byte2 * 0.5), "Guaranteed Power Value : " + (byte2 * 0.5).ToString(DefaultSafeColour.CutOffFormate), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x02)
                    {
                        bitmaskrange = "[7:0]";
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_29, byte2, byte2, "Received Power Packet Header : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x03)
                    {
                        bitmaskrange = "[7:3]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 3) & 0x1F);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_22, byte2, byte2, "Reserved", ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[2:2]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 2) & 0x01);
                        string polstr = "";
                        if (byte2 == 0) polstr = "Polarity : Default";
                        else polstr = "Polarity : Reserved";
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_8, byte2, byte2, polstr, ByteInd.B1, bitmaskrange));
                        bitmaskrange = "[1:0]";
                        byte2 = (byte)(qIMsg.PktByteList[2] & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_9, byte2, byte2, "Depth : " + byte2.ToString(), ByteInd.B2, bitmaskrange));

                    }
                    else if (byte1 == 0x04)
                    {
                        bitmaskrange = "[7:6]";
                        byte2 = (byte)(qIMsg.PktByteList[2] >> 6 & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_22, byte2, byte2, "Reserved", ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[5:0]";
                        byte2 = (byte)(qIMsg.PktByteList[2] & 0x3f);
                        // As in the base mode, type 0x04 overwrites the shared reference power and
                        // stops the rectified fallback.
                        MaximumPowerValue = Math.Round(byte2 * 0.5, 2);
                        IsMaxPowerUpdatedFromCFG = true;
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_44, byte2, (byte2 * 0.5), " New Reference power value is :" + (byte2 * 0.5).ToString(DefaultSafeColour.CutOffFormate), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x05)
                    {
                        bitmaskrange = "[7:6]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 6) & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_22, byte2, byte2, "Reserved", ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[5:0]";
                        byte2 = (byte)(qIMsg.PktByteList[2] & 0x3f);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_32, byte2, byte2, "SRQ/Re-Ping value : " + byte2.ToString(DefaultSafeColour.CutOffFormate) + "T_reping : " + (byte2 * 0.2).ToString(DefaultSafeColour.CutOffFormate), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x06)
                    {
                        bitmaskrange = "[7:0]";
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, byte2, byte2, " SRQ/RCS : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                    else if (byte1 == 0x07)
                    {
                        // Type 0x07 splits byte 2: bits 7 and 6 are reserved, bits 5 to 3 NCYCLES,
                        // bit 2 polarity and bits 1 and 0 depth. For example, 0x19 gives NCYCLES
                        // code 3, polarity 0 and depth 1.
                        bitmaskrange = "[7:6]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 6) & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, byte2, byte2, "Reserved", ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[5:3]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 3) & 0x07);
                        string str = "";
                        // NCYCLES codes 0 to 3 map to 512, 256, 128 and 64; codes 4 to 7 are shown
                        // as the bare code number. The element's value stays the code in every
                        // case.
                        if (byte2 == 0x00) str = "512";
                        else if (byte2 == 0x01) str = "256";
                        else if (byte2 == 0x02) str = "128";
                        else if (byte2 == 0x03) str = "64";
                        else str = byte2.ToString();
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_120, byte2, byte2, "NCYCLES : " + str, ByteInd.B2, bitmaskrange));
                        bitmaskrange = "[2:2]";
                        byte2 = (byte)((qIMsg.PktByteList[2] >> 2) & 0x01);
                        string polstr = "";
                        if (byte2 == 0) polstr = "Polarity : Default";
                        else polstr = "Polarity : Reserved";
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_8, byte2, byte2, polstr, ByteInd.B1, bitmaskrange));
                        bitmaskrange = "[1:0]";
                        byte2 = (byte)(qIMsg.PktByteList[2] & 0x03);
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_9, byte2, byte2, "Depth : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                    else if ((byte1 > 0x08) && (byte1 < 0xF0))
                    {
                        // Types 0x09 to 0xEF report byte 2 whole as reserved.
                        bitmaskrange = "[7:0]";
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, byte2, byte2, "Reserved : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                    else if ((byte1 >= 0xf0))
                    {
                        bitmaskrange = "[7:0]";
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_36, byte2, byte2, "Proprietary : " + byte2.ToString(), ByteInd.B2, bitmaskrange));
                    }
                }
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes a WPID packet, which needs at least four bytes. Bytes 1 to 3 form a 24-bit value
        /// with byte 1 most significant, shown in hex without padding. For example, 0x12, 0x34,
        /// 0x56 gives 0x123456.
        /// </summary>
        public List<QIMsgElement> WPIDDecode (QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string bitmaskrange = "[7:0]"; 
                // Value is considered as 1 Byte
                byte byteValue = qIMsg.PktByteList[1];
                // Type casting it do int 
                int recivedpower = byteValue;
                // Next Byte Value is considered
                byteValue = qIMsg.PktByteList[2];
                // bitshift
                recivedpower = recivedpower << 8;
                recivedpower=recivedpower| byteValue;

                byteValue = qIMsg.PktByteList[3];
                recivedpower = recivedpower << 8;
                recivedpower = recivedpower | byteValue;
                // The 24-bit value fits in an int, so the shifts cannot overflow.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_20, recivedpower, recivedpower, "WPID"+" : "+"0x"+ recivedpower.ToString("X"), ByteInd.Byte_31, bitmaskrange));


                // The CRC is read only when bytes 4 and 5 are present.
                if (qIMsg.PktByteList.Count > 5)
                {
                    // Byte 4 is the high byte of the CRC. For example, 0xAB and 0xCD give 0xABCD.
                    byteValue = qIMsg.PktByteList[4];
                    int crc = byteValue;
                    crc = (crc << 8)|qIMsg.PktByteList[5];
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_21, crc, crc, "CRC"+": "+"0x"+crc.ToString("X"), ByteInd.Byte_32, bitmaskrange));
                }

            }
            return iMsgElements;
        }
        /// <summary>
        /// Reports every byte from index 1 up to the one before the last as a decimal "Reserved
        /// Data" element. A two-byte packet yields nothing, because the loop bound Count - 1 equals
        /// the start index.
        /// </summary>
        public List<QIMsgElement> ReservedDataPacket(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Reserved Data : " + qIMsg.PktByteList[i].ToString(), (ByteInd)i, bitmaskrange));
                }
                return iMsgElements;
            }
            else return iMsgElements;
        }
        /// <summary>
        /// Works like ReservedDataPacket but labels the bytes "Unknown Data"; at least three bytes
        /// are needed for any element.
        /// </summary>
        public List<QIMsgElement> UnknownPacket(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Unknown Data : " + qIMsg.PktByteList[i].ToString(),(ByteInd)i,bitmaskrange));
                }
                return iMsgElements;
            }
            else return iMsgElements;
        }
        /// <summary>
        /// Reports byte 1 whole as a reserved element.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterDataNotAvailablePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitmaskrange = "[7:0]";
                byte ptdvalue = qIMsg.PktByteList[1];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, ptdvalue, ptdvalue, " Reserved ", ByteInd.B0, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes a power transfer identification packet, which needs at least four bytes. Byte 1
        /// gives the major and minor version nibbles and bytes 2 and 3 the manufacturer code, shown
        /// in decimal. For example, 0x00 and 0x4C give "76". Unlike IdentificationPacketDecode, it
        /// changes no static state.
        /// </summary>
        public List<QIMsgElement> PowerTransferIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string bitmaskrange = "[7:4]";
                byte ptdvalue = qIMsg.PktByteList[1];
                byte majorver = (byte)((ptdvalue >> 4) & 0x0f);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_16, majorver, majorver, "Major Version : " + majorver.ToString(), ByteInd.B1, bitmaskrange));
                bitmaskrange = "[3:0]";
                byte minorver = (byte)(ptdvalue & 0x0f);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_17, minorver, minorver, "Minor Version : " + minorver.ToString(), ByteInd.B1, bitmaskrange));

                bitmaskrange = "[7:0]";
                ptdvalue = qIMsg.PktByteList[2];
                int mancode = ((ptdvalue << 8) | qIMsg.PktByteList[3]);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_18, mancode, mancode, "Manufacturer Code : " + mancode.ToString(), ByteInd.Byte_26, bitmaskrange));

            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes a power transmitter capability packet, which needs at least four bytes. Bytes 1
        /// and 2 each split into two reserved bits and a raw 6-bit power field. Byte 3 holds six
        /// flag and size fields, from DUP in bit 7 to NRS in bit 0.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string bitmaskrange = "[7:6]";
                byte pctvalue = qIMsg.PktByteList[1];
                byte pctvalue_res = (byte)((pctvalue >> 6) & 0x03);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_0, pctvalue_res, pctvalue_res, "Reserved" + pctvalue_res.ToString(), ByteInd.B0, bitmaskrange));

                bitmaskrange = "[5:0]";
                pctvalue = qIMsg.PktByteList[1];
                pctvalue_res = (byte)(pctvalue & 0x3F);
                // The 6-bit power field is reported raw, without the 0.5 W scaling used for the
                // specific request power values.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_28, pctvalue_res, pctvalue_res, "Negotiable Load Power : " + pctvalue_res.ToString(), ByteInd.B1, bitmaskrange));

                bitmaskrange = "[7:6]";
                pctvalue = qIMsg.PktByteList[2];
                pctvalue_res = (byte)((pctvalue >> 6) & 0x03);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, pctvalue_res, pctvalue_res, " Reserved " + pctvalue_res.ToString(), ByteInd.B2, bitmaskrange));

                bitmaskrange = "[5:0]";
                pctvalue = qIMsg.PktByteList[2];
                pctvalue_res = (byte)(pctvalue & 0x3F);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_33, pctvalue_res, pctvalue_res, "Potential Load Power : " + pctvalue_res.ToString(), ByteInd.B2, bitmaskrange));

                bitmaskrange = "[7:7]";
                pctvalue = qIMsg.PktByteList[3];
                pctvalue_res = (byte)((pctvalue >> 7) & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_42, pctvalue_res, pctvalue_res, "DUP : " + pctvalue_res.ToString(), ByteInd.B3, bitmaskrange));

                bitmaskrange = "[6:6]";
                pctvalue = qIMsg.PktByteList[3];
                pctvalue_res = (byte)((pctvalue >> 6) & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_41, pctvalue_res, pctvalue_res, "AR : " + pctvalue_res.ToString(), ByteInd.B3, bitmaskrange));

                bitmaskrange = "[5:5]";
                pctvalue = qIMsg.PktByteList[3];
                pctvalue_res = (byte)((pctvalue >> 5) & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_40, pctvalue_res, pctvalue_res, "OB : " + pctvalue_res.ToString(), ByteInd.B3, bitmaskrange));

                bitmaskrange = "[4:2]";
                pctvalue = qIMsg.PktByteList[3];
                pctvalue_res = (byte)((pctvalue >> 2) & 0x07);
                // The buffer size is shown as 16 * 2^n, so code 0 gives 16, code 3 gives 128 and
                // code 7 gives 2048. The element's value stays the raw code.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_43, pctvalue_res, pctvalue_res, "Buffer size : " + (16 * (int)Math.Pow(2, pctvalue_res)).ToString(), ByteInd.B3, bitmaskrange));

                bitmaskrange = "[1:1]";
                pctvalue = qIMsg.PktByteList[3];
                pctvalue_res = (byte)((pctvalue >> 1) & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_20, pctvalue_res, pctvalue_res, "WPID :" + pctvalue_res.ToString(), ByteInd.B2, bitmaskrange));

                bitmaskrange = "[0:0]";
                pctvalue = qIMsg.PktByteList[3];
                pctvalue_res = (byte)(pctvalue & 0x01);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_34, pctvalue_res, pctvalue_res, " NRS : " + pctvalue_res.ToString(), ByteInd.B3, bitmaskrange));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Decodes an extended capability packet, which needs at least four bytes. Bytes 1 and 3
        /// are reserved. Byte 2 holds four reserved bits, then TPS in bit 3, TDE in bit 2 and TDS
        /// in bits 1 and 0. For example, 0x0D gives TPS supported, TDE executed and a single tag
        /// detected.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterExtendedCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string bitmaskrange = "[7:0]";
                byte packetvalue = qIMsg.PktByteList[1];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, packetvalue, packetvalue, "Reserved", ByteInd.B1, bitmaskrange));
                bitmaskrange = "[7:4]";
                packetvalue = qIMsg.PktByteList[2];
                byte extpktvalue = (byte)((packetvalue >> 4) & 0x0F);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, extpktvalue, extpktvalue, "Reserved", ByteInd.B2, bitmaskrange));
                bitmaskrange = "[3:3]";
                packetvalue = qIMsg.PktByteList[2];
                extpktvalue = (byte)((packetvalue >> 3) & 0x01);
                string str = "";
                // A single bit, so the two labels cover every value.
                if (extpktvalue == 1) str = "Supported";
                else if (extpktvalue == 0) str = "Not Supported";
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_117, extpktvalue, extpktvalue, "TPS(" + str + "):" + extpktvalue.ToString(), ByteInd.B2, bitmaskrange));
                bitmaskrange = "[2:2]";
                packetvalue = qIMsg.PktByteList[2];
                extpktvalue = (byte)((packetvalue >> 2) & 0x01);
                str = "";
                if (extpktvalue == 1) str = "Executed";
                else if (extpktvalue == 0) str = "Not Executed";
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_118, extpktvalue, extpktvalue, "TDE(" + str + "):" + extpktvalue.ToString(), ByteInd.B2, bitmaskrange));
                bitmaskrange = "[1:0]";
                packetvalue = qIMsg.PktByteList[2];
                extpktvalue = (byte)(packetvalue & 0x03);
                str = "";
                // TDS code 3 is labelled Reserved; codes 0 to 2 give the tag count text.
                if (extpktvalue == 0) str = "No tag detected";
                else if (extpktvalue == 1) str = "Single tag detected";
                else if (extpktvalue == 2) str = "Multi tags detected";
                else str = "Reserved";
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_119, extpktvalue, extpktvalue, "TDS(" + str + "):" + extpktvalue.ToString(), ByteInd.B2, bitmaskrange));
                bitmaskrange = "[7:0]";
                packetvalue = qIMsg.PktByteList[3];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.message_element_1, packetvalue, packetvalue, "Reserved", ByteInd.B3, bitmaskrange));
            }
            return iMsgElements;
        }
    }
}
