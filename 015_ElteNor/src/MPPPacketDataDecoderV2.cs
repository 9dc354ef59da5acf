/*
 * Turns the payload bytes of a packet held in a QIMsg into decoded field elements. Each element
 * carries an enum tag, the raw number, a plain or scaled value, display text, a byte-position tag
 * and a bit-range label. MPP_MessageDecoder uses the IsPTxPkt flag to pick one of two dispatch
 * tables, picks a decoder from msgType, and appends that decoder's list to qIMsg.iMsgElements.
 * Every decoder builds a new list, reads PktByteList from index 1 upward, and returns an empty
 * list when the packet fails its length check. ExtendedIdentificationPacketDecode also sets the
 * shared flag QIHelper.isMPPRestrictedmode.
 */
using AppFrameWork;
using TelbeTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Windows.Forms;

namespace ElteNor
{
    /// <summary>
    /// Has no fields, so one instance can decode any number of messages in any order. Results land
    /// either in the message passed to MPP_MessageDecoder or in the lists the decoders return. The
    /// one exception is the QIHelper restricted-mode flag set while decoding an extended
    /// identification.
    /// </summary>
    public class MPPPacketDataDecoderV2
    {
        /// <summary>
        /// The caller must set msgType and PktByteList before calling. IsPTxPkt defaults to false,
        /// so a caller that omits it gets the receiver-side table. A msgType with no branch in the
        /// chosen table adds nothing. Because AddRange appends to what is already there, decoding
        /// the same message twice leaves every element in the list twice.
        /// </summary>
        public void MPP_MessageDecoder(QIMsg qIMsg, bool IsPTxPkt = false)
        {
            // Receiver-side table, used only when IsPTxPkt is false. The same msgType can decode
            // differently from its transmitter-side entry; EndOfPower, for example, goes to
            // EndOFPowerDecode here and to EndOFPower_PTx_Decode in the other table.
            if (!IsPTxPkt)  //PRxProtocol packets
            {

                if (qIMsg.msgType == MsgType.EndOfPower)
                {
                    // When the packet is too short, the decoder returns an empty list, so AddRange
                    // adds nothing instead of throwing.
                    qIMsg.iMsgElements.AddRange(EndOFPowerDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Identification)
                {
                    // Identification needs more than eight bytes before anything is decoded; a
                    // shorter packet adds no elements.
                    qIMsg.iMsgElements.AddRange(IdentificationPacketDecode(qIMsg));

                }
                else if (qIMsg.msgType == MsgType.Power_Role_Swap_Request)
                {
                    // Power_Role_Swap_Request goes to PowerRoleSwapRequest_Decode in both tables,
                    // so its reason names are the same whichever side sent the packet.
                    qIMsg.iMsgElements.AddRange(PowerRoleSwapRequest_Decode(qIMsg));

                }
                else if (qIMsg.msgType == MsgType.Extended_Control_Error)
                {
                    qIMsg.iMsgElements.AddRange(ExtendedControlErrorDecode(qIMsg));

                }
                else if (qIMsg.msgType == MsgType.Specific_Request)
                {
                    qIMsg.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsg));

                }
                else if (qIMsg.msgType == MsgType.Get_Request)
                {
                    // Get_Request has a different decoder in each table. This one names
                    // transmitter-side items, while GetRequest_PTx_Decode names receiver-side
                    // items from a different code list.
                    qIMsg.iMsgElements.AddRange(GetRequestPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.EnableDataStreams)
                {
                    // Here the stream bitmask is expanded into stream names. The transmitter-side
                    // entry shows only the number.
                    qIMsg.iMsgElements.AddRange(EnabledDataStreamsPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Simultaneous_Data_Stream_Response)
                {
                    qIMsg.iMsgElements.AddRange(Simultaneous_Data_Stream_ResponsePacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Ping)
                {
                    qIMsg.iMsgElements.AddRange(Ping_PacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Simultaneous_Auxilory_Data_Control)
                {
                    qIMsg.iMsgElements.AddRange(Simultaneous_Auxiliary_Data_Control_PacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Report)
                {
                    // Report uses ReportPacketDecode, which names only one report id. The more
                    // detailed Report_ReceiverIdentification_PacketDecode is not chosen by this
                    // table.
                    qIMsg.iMsgElements.AddRange(ReportPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Power_Loss_Accounting)
                {
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_PacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Power_Loss_Accounting_Extended)
                {
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_ExtendedPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Extended_Identification)
                {
                    // Besides returning elements, this decoder can switch on
                    // QIHelper.isMPPRestrictedmode. Skipping or reordering this call therefore
                    // changes what that flag holds afterwards.
                    qIMsg.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PowerReceiverCapabilities)
                {
                    qIMsg.iMsgElements.AddRange(PowerReceiverCapabilitiesPacketDecode(qIMsg));
                }

            }
            else  //PTx protocol packets
            {
                // Transmitter-side table, used when IsPTxPkt is true. Identification,
                // Specific_Request and Extended_Control_Error have no entry here, so those types
                // add nothing on this side.
                if (qIMsg.msgType == MsgType.EndOfPower)
                {
                    qIMsg.iMsgElements.AddRange(EndOFPower_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Power_Role_Swap_Request)
                {
                    qIMsg.iMsgElements.AddRange(PowerRoleSwapRequest_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PTx_RegulationControlStatus)
                {
                    qIMsg.iMsgElements.AddRange(RegulationControlStatus_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PTx_VoltageControlStatus)
                {
                    qIMsg.iMsgElements.AddRange(VoltageControlStatus_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Charge_Status)
                {
                    qIMsg.iMsgElements.AddRange(ChargeStatus_PTx_Decode(qIMsg));
                }
                //HPx to PPx Communication
                else if (qIMsg.msgType == MsgType.Get_Request)
                {
                    // The requested item is named from the receiver-side list in
                    // GetRequest_PTx_Decode. Values 5 to 31 read "Unknown" there.
                    qIMsg.iMsgElements.AddRange(GetRequest_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.EnableDataStreams)
                {
                    qIMsg.iMsgElements.AddRange(EnabledDataStreams_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PTx_InvertorVoltage)
                {
                    qIMsg.iMsgElements.AddRange(InvertorVoltage_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Simultaneous_Data_Stream_Response)
                {
                    // Uses the transmitter-side stream response decoder, whose text has no "Stream
                    // Number:" or "Type:" prefixes.
                    qIMsg.iMsgElements.AddRange(SDSR_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PTx_EstimatedK)
                {
                    qIMsg.iMsgElements.AddRange(Estimated_KEST_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Pong)
                {
                    qIMsg.iMsgElements.AddRange(Pong_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Simultaneous_Auxilory_Data_Control)
                {
                    qIMsg.iMsgElements.AddRange(SADC_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PTx_Report)
                {
                    // PTx_Report goes to Report_PTx_Decode, which shows the 32-bit data word as a
                    // bare number.
                    qIMsg.iMsgElements.AddRange(Report_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.Extended_Power_Transmitter_Identification)
                {
                    qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_Identification_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.ExtendedPowerTransmitter_ExtendedCaps)
                {
                    qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(qIMsg));
                }
                else if (qIMsg.msgType == MsgType.PowerLossAccounting_Params)
                {
                    // All three of the longest transmitter-side packets (extended identification,
                    // extended capabilities and these parameters) need more than nine bytes.
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_Params_PTx_Decode(qIMsg));
                }
            }
        }
        /// <summary>
        /// Decodes an identification packet. Byte 1 holds the version nibbles, bytes 2–3 a 16-bit
        /// PRMC, and byte 4 the Ext flag and the top of a 20-bit random identifier. The identifier
        /// continues through bytes 5–6, and an 11-bit reserved field spans bytes 6–7.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();

            // Requires more than eight entries in PktByteList even though the highest index read
            // is 7. Anything shorter returns an empty list, so no partial identification is
            // produced.
            if (qi_Msg.PktByteList.Count > 8)
            {
                //Major Version
                string bitField = "[7:4]";
                byte val = qi_Msg.PktByteList[1];
                // Example: byte 1 = 0x21 gives Major 2 from the high nibble here and Minor 1 from
                // the low nibble below. The same val is used for both, so it must not be
                // reassigned in between.
                byte num = (byte)((val >> 4) & 0xF);

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Major, num, num, ("Major Version: " + num.ToString()), ByteInd.B1, bitField));

                //Minor Version
                bitField = "[3:0]";
                num = (byte)(val & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Minor, num, num, ("Minor Version: " + num.ToString()), ByteInd.B1, bitField));

                //PRMC
                bitField = "[7:0]";
                val = qi_Msg.PktByteList[2];
                byte valn = qi_Msg.PktByteList[3];
                // Big-endian: byte 2 is the high byte, so 0x12 0x34 gives 0x1234 = 4660. The byte
                // is promoted to int before the shift, so the high bits are not lost.
                uint num1 = (uint)(val << 8) | valn;
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.PRMC, (int)num1, num1, ("PRMC: " + num1.ToString()), ByteInd.B_26, bitField));

                //Ext
                bitField = "[7:7]";
                valn = qi_Msg.PktByteList[4];
                // Bit 7 of byte 4 is the Ext flag. The low seven bits of the same byte start the
                // random identifier below, which is why valn keeps byte 4 until then.
                val = (byte)((valn >> 7) & 0x1);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.ExtByte, val, val, ("Ext: " + val.ToString()), ByteInd.B4, bitField));

                //Random Identifier
                bitField = "[6:0]";
                byte vals = (byte)(valn & 0x7F);
                // Builds the identifier from three bytes: byte 4's low seven bits shifted up 13,
                // all of byte 5 shifted up 5, and the top five bits of byte 6. Example: bytes
                // 0x01, 0x02, 0x18 give 8192 + 64 + 3 = 8259.
                uint num2 = (uint)(vals << 13) | (uint)(qi_Msg.PktByteList[5] << 5) | (uint)((qi_Msg.PktByteList[6] >> 3) & 0x1F);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Random_Identifier, (int)num2, num2, ("Random Identifier: " + num2.ToString()), ByteInd.B_33, bitField));


                //Reserved
                bitField = "[7:0]";
                // The low three bits of byte 6, not used by the identifier, become the high bits
                // of the reserved field, with byte 7 below them. The range is 0 to 2047.
                valn = (byte)(qi_Msg.PktByteList[6] & 0x7);
                uint num3 = (uint)(valn << 8) | qi_Msg.PktByteList[7];
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)num3, num3, ("Reserved: " + num3.ToString()), ByteInd.B_38, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// Decodes a one-byte end-of-power payload. The high nibble of byte 1 is stored with its
        /// bare number as text. The low nibble is the reason code named in the chain below.
        /// </summary>
        public List<QIMsgElement> EndOFPowerDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string bitField = "[7:4]";
                byte valn = qi_Msg.PktByteList[1];
                byte val = (byte)((valn >> 4) & 0xF);

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[3:0]";
                val = (byte)(valn & 0xF);

                string str = "Unknown";
                // All sixteen nibble values have a branch. Value 14 is tested after the two
                // reserved checks, but it lies outside both, so it still reaches "Reset: Foreign
                // Object Detected".
                if (val == 0)
                    str = "Cloak: Generic";
                else if (val == 1)
                    str = "Cloak: Forced";
                else if (val == 2)
                    str = "Cloak: Thermally Constrained";
                else if (val == 3)
                    str = "Cloak: Insufficient Power";
                else if (val == 4)
                    str = "Cloak: Coex Mitigation";
                else if (val == 5)
                    str = "Cloak: End Of Charge";
                else if (val == 6)
                    str = "Cloak: PTx Initiated";
                else if (val >= 7 && val <= 13)
                    str = "Reserved";
                else if (val == 15)
                    str = "Reserved";
                else if (val == 14)
                    str = "Reset: Foreign Object Detected";

                // Unlike the transmitter-side version, this text is prefixed with "Reason: ".
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_Reason, val, val, ("Reason: " + str), ByteInd.B1, bitField));

            }
            return dataLi;
        }
        /// <summary>
        /// Decodes the power role swap reason from the low nibble of byte 1: 0 Generic, 1 User
        /// Forced, 2 Transmitter Required, 3–15 Reserved. The high nibble is stored as a bare
        /// number. Both dispatch tables call this method.
        /// </summary>
        public List<QIMsgElement> PowerRoleSwapRequest_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string bitField = "[7:4]";
                byte valn = qi_Msg.PktByteList[1];

                byte val = (byte)((valn >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[3:0]";
                val = (byte)(valn & 0xF);
                string str = "Unknown";
                if (val == 0)
                    str = "Generic";
                else if (val == 1)
                    str = "User Forced";
                else if (val == 2)
                    str = "Transmitter Required";
                else if (val >= 3 && val <= 15)
                    str = "Reserved";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.ParameterString, val, val, ("Parameter: " + str), ByteInd.B1, bitField));

            }
            return dataLi;
        }
        public List<QIMsgElement> ExtendedControlErrorDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            // Needs only byte 1. The byte goes through
            // QIHelper.ConvertTwosComplementByteToInteger, and the returned int serves as the raw
            // value, the stored value and the displayed number.
            if (qi_Msg.PktByteList.Count > 1)
            {
                string bitField = "[7:0]";
                int val = QIHelper.ConvertTwosComplementByteToInteger(qi_Msg.PktByteList[1]);

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.ControlError, val, val, ("Control Error Value: " + val.ToString()), ByteInd.B1, bitField));

            }
            return dataLi;
        }
        /// <summary>
        /// Produces an element naming the request id from byte 1. For the ids it knows, it adds one
        /// or two elements decoding byte 2. Id 0xF1 and any id outside 0xF0–0xF8 get only the id
        /// element.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            QIMsgElement qIMsgElement;
            string bitfield = "[7:0]";

            // Needs bytes 1 and 2; with three or fewer entries missing, the list comes back empty.
            if (qIMsg.PktByteList.Count > 2)
            {
                byte id = qIMsg.PktByteList[1];
                byte val = qIMsg.PktByteList[2];

                // Ids 249–252 are labelled Reserved. Ids 240–248 take their text from the name of
                // the SpecificRequestField_MPP value with that number; like any enum, a number
                // without a named member prints as the number itself.
                if (id >= 249 && id <= 252)
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, id, id, "Reserved ", ByteInd.B1, bitfield));
                }
                else if (id >= 240 && id <= 248)
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.GetRequest_ResponseID, id, id, ((SpecificRequestField_MPP)id).ToString(), ByteInd.B1, bitfield));
                }
                else
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.GetRequest_ResponseID, id, id, "Unknown", ByteInd.B1, bitfield));
                }

                // From here the id chooses how byte 2 is split. bitfield is reassigned before each
                // element so every element carries its own bit range.
                if (id == 0xF0)//Frequency Select
                {
                    //reserved
                    bitfield = "[7:2]";
                    byte num1 = (byte)((val >> 2) & 0x3F);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num1, num1, "Reserved", ByteInd.B2, bitfield));

                    //Selector Value
                    bitfield = "[1:0]";
                    // Only the low two bits select the frequency: 0 is 128 kHz, 1 is 360 kHz, and
                    // 2 and 3 are Reserved. The upper six bits were already stored as a separate
                    // reserved element.
                    num1 = (byte)(val & 0x3);
                    string str = "";
                    if (num1 == 0)
                    {
                        str = "128 kHz";
                    }
                    else if (num1 == 1)
                    {
                        str = "360 kHz";
                    }
                    else if (num1 == 2 || num1 == 3)
                    {
                        str = "Reserved";
                    }
                    else
                    {
                        str = "Unknown";
                    }
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Frequency_Selector, num1, num1, "Frequency Selector Value: " + str, ByteInd.B2, bitfield));

                }
                else if (id == 0xF2) // Send Chime
                {
                    //Chime Sent
                    bitfield = "[7:7]";
                    // Bit 7 says whether a chime was sent and chooses which table below names the
                    // seven-bit parameter. Example: 0x83 gives Chime 1 with parameter 3, which
                    // falls in the Reserved range of the chime-sent table.
                    byte num1 = (byte)((val >> 7) & 0x1);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Chime, num1, num1, "Chime: " + ((num1).ToString()), ByteInd.B2, bitfield));

                    //Parameter
                    bitfield = "[6:0]";
                    byte num2 = (byte)(val & 0x7F);
                    string str = "Unknown";
                    // With no chime, 0 means evaluation is still in progress, 1 to 5 name a
                    // reason, 6–123 are reserved and 124–127 are implementation specific. With a
                    // chime, only 0 and 124–127 have their own text.
                    if (num1 == 0)
                    {
                        if (num2 == 0)
                            str = "Chime evaluation in progress";
                        else if (num2 == 1)
                            str = "No Reason";
                        else if (num2 == 2)
                            str = "Bad Alignment";
                        else if (num2 == 3)
                            str = "Underpowered Brick";
                        else if (num2 == 4)
                            str = "Foriegn Object Detected";
                        else if (num2 == 5)
                            str = "Authentication Failure";
                        else if (num2 >= 6 && num2 <= 123)
                            str = "Reserved";
                        else if (num2 >= 124 && num2 <= 127)
                            str = "Implementation Specific No Chime Parameter";
                    }
                    else if (num1 == 1)
                    {
                        if (num2 == 0)
                            str = "No Reason";
                        else if (num2 >= 1 && num2 <= 123)
                            str = "Reserved";
                        else if (num2 >= 124 && num2 <= 127)
                            str = "Implementation Specific Chime Parameter";
                    }

                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ParameterString, num2, num2, "Parameter: " + str, ByteInd.B2, bitfield));
                }
                else if (id == 0xF3)  //Load Power Estimation
                {
                    bitfield = "[7:0]";

                    // Byte 2 is in tenths. The raw byte stays as the int value and is multiplied
                    // by 0.1 for the double and the text, so 50 becomes 5.0 and the maximum 255
                    // becomes 25.5.
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Load_Power, val, val * 0.1, "Load Power: " + (val * 0.1).ToString(), ByteInd.B2, bitfield));
                }
                else if (id == 0xF4)  //Load Power Ethemeral
                {
                    bitfield = "[7:0]";
                    // Same one-byte tenths scaling as id 0xF3, under the same Load_Power tag. The
                    // two can only be told apart by the id element added before them.
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Load_Power, val, val * 0.1, "Load Power: " + (val * 0.1).ToString(), ByteInd.B2, bitfield));
                }
                else if (id == 0xF5) //Cloak Ping Delay
                {
                    bitfield = "[7:0]";
                    // Cloak ping delay uses the whole of byte 2 in tenths, from 0 to 25.5.
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_Delay, val, val * 0.1, "Cloak Ping Delay: " + (val * 0.1).ToString(), ByteInd.B2, bitfield));
                }
                else if (id == 0xF6) //Power Profile
                {
                    //Reserved
                    bitfield = "[7:1]";
                    byte num4 = (byte)((val >> 1) & 0x7F);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num4, num4, "Reserved", ByteInd.B2, bitfield));

                    //Cloak Profile
                    bitfield = "[0:0]";
                    // Bit 0 alone selects the profile: 0 is the default profile and 1 the low-K
                    // power profile. Bits 7 to 1 went into the reserved element above.
                    num4 = (byte)(val & 0x1);
                    string str = "Unknown";
                    if (num4 == 0)
                        str = "Default Profile Selected";
                    else if (num4 == 1)
                        str = "Low-K power profile";

                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PowerProfile, num4, num4, str, ByteInd.B2, bitfield));
                }
                else if (id == 0xF7)//Cloak Sent from PRx
                {
                    //Reserved
                    bitfield = "[7:2]";
                    byte num8 = (byte)((val >> 2) & 0x3F);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num8, num8, "Reserved", ByteInd.B2, bitfield));

                    //Cloak Delay
                    bitfield = "[1:0]";
                    // Only two bits carry this delay, so the scaled value is at most about 0.3,
                    // unlike the full-byte delay under id 0xF5.
                    num8 = (byte)((val) & 0x3);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_Delay, num8, num8 * 0.1, "Cloak Delay: " + (num8 * 0.1).ToString(), ByteInd.B2, bitfield));
                }
                else if (id == 0xF8) //Cloak Detect ping
                {
                    //Reserved
                    bitfield = "[7:4]";
                    byte num9 = (byte)((val >> 4) & 0xF);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num9, num9, "Reserved", ByteInd.B2, bitfield));

                    //Cloak Detection Ping
                    bitfield = "[3:0]";
                    // The low nibble is in tenths, giving 0.0 to 1.5. For example, byte 2 = 0x0A
                    // yields 1.0.
                    num9 = (byte)((val) & 0xF);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_Detect_ping, num9, num9 * 0.1, "Cloak Detect Ping Value: " + (num9 * 0.1).ToString(), ByteInd.B2, bitfield));
                }
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Byte 1 is stored with the fixed text "0x00" whatever it holds. Byte 2 splits into three
        /// reserved bits and a five-bit number naming which transmitter-side item is requested.
        /// </summary>
        public List<QIMsgElement> GetRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 2)
            {
                string bitfield = "[7:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, qIMsg.PktByteList[1], qIMsg.PktByteList[1], "0x00", ByteInd.B1, bitfield));

                byte val = qIMsg.PktByteList[2];
                bitfield = "[7:5]";
                byte num1 = (byte)((val >> 5) & 0x7);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num1, num1, "Reserved", ByteInd.B2, bitfield));

                bitfield = "[4:0]";
                num1 = (byte)((val) & 0x1F);
                string str = "Unknown";
                // Every five-bit value 0–31 has a branch, with 1 and 9–31 reserved, so the text
                // always ends up as one of these names. Example: byte 2 = 0x07 reads "PTx
                // Estimated K".
                if (num1 == 0)
                    str = "PTx Extended Identification";
                else if (num1 == 1)
                    str = "Reserved";
                else if (num1 == 2)
                    str = "PTx Inverter Voltage";
                else if (num1 == 3)
                    str = "PTx Power Loss Accounting";
                else if (num1 == 4)
                    str = "PTx Extended Capabilities";
                else if (num1 == 5)
                    str = "PTx Regulation Control Status";
                else if (num1 == 6)
                    str = "PTx Charge Status";
                else if (num1 == 7)
                    str = "PTx Estimated K";
                else if (num1 == 8)
                    str = "PTx Chime Support Parameters v1";
                else if (num1 >= 9 && num1 <= 31)
                    str = "Reserved";


                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ParameterString, num1, num1, "parameter: " + str, ByteInd.B2, bitfield));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Reads bytes 1 and 2 and produces a single element whose text lists the names of the set
        /// bits.
        /// </summary>
        public List<QIMsgElement> EnabledDataStreamsPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string bitfield = "[7:0]";
                byte val = qIMsg.PktByteList[1];
                byte val1 = qIMsg.PktByteList[2];

                // Two payload bytes are combined big-endian into a bitmask, where bit n stands for
                // stream number n. A zero mask is shown as "None".
                uint num1 = (uint)(val << 8) | val1;
                string str = "";
                // Bits are visited from 0 upward, so names appear lowest bit first. Bytes 0x00
                // 0x05 set bits 0 and 2 and read "Configuration Stream, HID Stream". A bit in the
                // high byte, such as 0x01 0x00, adds "Reserved for further use" once for each set
                // bit.
                for (int bit = 0; bit < 16; bit++)
                {
                    if ((num1 & (1u << bit)) == 0)
                        continue;
                    string name;
                    if (bit == 0)
                        name = "Configuration Stream";
                    else if (bit == 1)
                        name = "Reserved for Qi Authentication";
                    else if (bit == 2)
                        name = "HID Stream";
                    else
                        name = "Reserved for further use";
                    // A separator is added only once a name is already present, so the text never
                    // starts with a comma.
                    str += (str.Length > 0 ? ", " : "") + name;
                }
                if (str.Length == 0)
                    str = "None";

                // The int and uint copies of the mask are equal because the mask never exceeds
                // 65535.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SupportedStreamsBitmask, (int)num1, num1, "Streams Bitmask: " + str, ByteInd.B_35, bitfield));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Decodes a stream response. Byte 1 is stored with the fixed text "00", byte 2 splits into
        /// a reserved nibble and a stream number, and byte 3 is the response type.
        /// </summary>
        public List<QIMsgElement> Simultaneous_Data_Stream_ResponsePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string bitfield = "[7:0]";

                byte num1 = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, num1, num1, "00", ByteInd.B1, bitfield));

                bitfield = "[7:4]";
                num1 = qIMsg.PktByteList[2];
                byte num2 = (byte)((num1 >> 4) & 0xF);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num2, num2, "Reserved: " + num2.ToString(), ByteInd.B2, bitfield));
                bitfield = "[3:0]";
                // Stream numbers 0, 1 and 2 have names and 3–15 are reserved. The element is
                // tagged MsgDecodedEnum.Reserved and is told apart only by its "Stream Number:"
                // text.
                num2 = (byte)(num1 & 0xF);
                string str = "Unknown";
                if (num2 == 0)
                    str = "Configuration Stream";
                else if (num2 == 1)
                    str = "Reserved for Qi Authentication";
                else if (num2 == 2)
                    str = "HID Stream";
                else if (num2 >= 3 && num2 <= 15)
                    str = "Reserved for further use";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num2, num2, "Stream Number: " + str, ByteInd.B2, bitfield));

                num1 = qIMsg.PktByteList[3];
                bitfield = "[7:0]";
                str = "Unknown";
                // Byte 3 values 0–3 are ACK, UNEXPECTED, ERR_BUSY and ERR_CRC, and every value
                // from 4 up is RESERVED, so "Unknown" is always replaced.
                if (num1 == 0)
                    str = "ACK";
                else if (num1 == 1)
                    str = "UNEXPECTED";
                else if (num1 == 2)
                    str = "ERR_BUSY";
                else if (num1 == 3)
                    str = "ERR_CRC";
                else if (num1 >= 4 && num1 <= 255)
                    str = "RESERVED";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.QI_Control_Error, num1, num1, "Type: " + str, ByteInd.B3, bitfield));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Three single-byte fields: byte 1 shown as its number, byte 2 as a packet count and byte
        /// 3 as data. Needs more than three bytes.
        /// </summary>
        public List<QIMsgElement> Ping_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 3)
            {
                string bitfield = "[7:0]";
                byte num1 = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, num1, num1, num1.ToString(), ByteInd.B1, bitfield));

                num1 = qIMsg.PktByteList[2];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Ping_packet_counter, num1, num1, "Packet count: " + num1.ToString(), ByteInd.B2, bitfield));

                num1 = qIMsg.PktByteList[3];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Ping_packet_data, num1, num1, "Data: " + num1.ToString(), ByteInd.B3, bitfield));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Decodes an auxiliary data control request. Byte 1 holds a reserved nibble, one flag bit
        /// and a three-bit request type. Byte 2 holds a reserved nibble and the stream number.
        /// Bytes 3–4 form a 16-bit parameter.
        /// </summary>
        public List<QIMsgElement> Simultaneous_Auxiliary_Data_Control_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 4)
            {
                string bitfield = "[7:4]";
                byte num1 = qIMsg.PktByteList[1];
                byte num2 = (byte)((num1 >> 4) & 0xF);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, num2, num2, num2.ToString(), ByteInd.B1, bitfield));
                bitfield = "[3:3]";


                // Bit 3 of byte 1 is shown only as its number, under the same tag as the nibble
                // above it.
                byte val4 = (byte)((num1 >> 3) & 0x1);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val4, val4, val4.ToString(), ByteInd.B1, bitfield));




                bitfield = "[2:0]";
                string str = "Unknown";
                // The three-bit type covers 0–7 in full: 5 and 6 are reserved and 7 is the
                // loopback test mode.
                val4 = (byte)((num1 & 0x7));
                if (val4 == 0)
                    str = "Reset all incoming and outgoing data transports";
                else if (val4 == 1)
                    str = "Reset incoming and outgoing data transport for stream";
                else if (val4 == 2)
                    str = "Close and abort data transport";
                else if (val4 == 3)
                    str = "Close and complete data transport";
                else if (val4 == 4)
                    str = "Open data transport";
                else if (val4 == 5 || val4 == 6)
                    str = "Reserved";
                else if (val4 == 7)
                    str = "Test Mode: Close and loopback";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.AuxillaryTransfer, val4, val4, ("Request Type: " + str), ByteInd.B1, bitfield));



                bitfield = "[7:4]";
                num1 = qIMsg.PktByteList[2];
                val4 = (byte)((num1 >> 4) & 0xF);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val4, val4, "Reserved: " + val4.ToString(), ByteInd.B2, bitfield));


                bitfield = "[3:0]";
                val4 = (byte)((num1 & 0xF));
                str = "Unknown";
                if (val4 == 0)
                    str = "Configuration Stream";
                else if (val4 == 1)
                    str = "Reserved for Qi Authentication";
                else if (val4 == 2)
                    str = "HID Stream";
                else if (val4 >= 3 && val4 <= 15)
                    str = "Reserved for further use";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val4, val4, ("Stream Number: " + str), ByteInd.B2, bitfield));


                bitfield = "[7:0]";
                str = "Reserved";

                num1 = qIMsg.PktByteList[3];
                byte num3 = qIMsg.PktByteList[4];

                // The parameter is big-endian from bytes 3 and 4, and only 2, 3 and 4 get a name.
                // So 0x00 0x04 reads "Transfer size in bytes" while 0x01 0x04 (260) stays
                // "Reserved". The transmitter-side decoder uses "Unknown" for such values.
                uint num4 = (uint)((num1 << 8) | num3);
                if (num4 == 2)
                    str = "Abort Reason";
                else if (num4 == 3)
                    str = "CRC-16 computed on the payload";
                else if (num4 == 4)
                    str = "Transfer size in bytes";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ParameterString, (int)num4, num4, "Parameter: " + str, ByteInd.B_29, bitfield));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Byte 1 holds three reserved bits and a five-bit report id, of which only 2 is named.
        /// Bytes 2–5 form a 32-bit big-endian data word.
        /// </summary>
        public List<QIMsgElement> ReportPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 5)
            {
                string bitfield = "[7:5]";
                byte num8 = qIMsg.PktByteList[1];
                byte val = (byte)((num8 >> 5) & 0x7);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, "0", ByteInd.B1, bitfield));

                bitfield = "[4:0]";
                val = (byte)((num8) & 0x1f);
                string str = "Unknown";
                // Every id except 2 is caught by this first test, so "Unknown" cannot remain for
                // any five-bit value.
                if (val == 0 || val == 1 || (val >= 3 && val <= 31))
                {
                    str = "Reserved";
                }
                else if (val == 2)
                {
                    str = "Receiver Identification";
                }
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Rep_Identifier, val, val, ("Report: " + str), ByteInd.B1, bitfield));

                bitfield = "[7:0]";
                byte num1 = qIMsg.PktByteList[2];
                byte num2 = qIMsg.PktByteList[3];
                byte num3 = qIMsg.PktByteList[4];
                byte num4 = qIMsg.PktByteList[5];
                // Each byte is shifted as an int. A first byte of 0x80 or more makes that shift
                // negative, but the uint cast keeps the bit pattern, so 0x80 0x00 0x00 0x01 gives
                // 2147483649. The (int) copy passed alongside it then reads -2147483647 in the
                // default unchecked context.
                uint value = (uint)(num1 << 24) | (uint)(num2 << 16) | (uint)(num3 << 8) | num4;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Rep_data, (int)value, value, "Report Data: " + value.ToString(), ByteInd.B_27, bitfield));

            }
            return qIMsgElements;
        }
        //Report_ReceiverIdentification
        public List<QIMsgElement> Report_ReceiverIdentification_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 5)
            {
                string bitfield = "[7:5]";
                byte val = qIMsg.PktByteList[1];
                byte num8 = (byte)((val >> 5) & 0x7);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, num8, num8, "0", ByteInd.B1, bitfield));

                bitfield = "[4:0]";
                num8 = (byte)((val) & 0x1f);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, num8, num8, "2", ByteInd.B1, bitfield));

                bitfield = "[7:7]";
                byte val1 = qIMsg.PktByteList[2];
                byte num1 = (byte)((val1 >> 7) & 0x1);
                // val is reused to keep byte 2's low seven bits for the identifier built below,
                // after val1 has moved on to byte 4.
                val = (byte)((val1) & 0x7f);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, num1, num1, "R: " + num1.ToString(), ByteInd.B2, bitfield));

                bitfield = "[6:0]";
                val1 = qIMsg.PktByteList[4];
                num1 = (byte)((val1 >> 3) & 0x1f);
                byte val2 = qIMsg.PktByteList[3];
                // Example: byte 2 = 0x81, byte 3 = 0x00 and byte 4 = 0x50 give R = 1 and an
                // identifier of (1 << 13) + (0x50 >> 3) = 8192 + 10 = 8202.
                uint num9 = (uint)(val << 13) | (uint)(val2 << 5) | num1;
                val = (byte)((val1) & 0x7);
                byte num2 = qIMsg.PktByteList[5];
                byte num3 = val;
                uint num10 = (uint)(num3 | num2);

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Random_Identifier, (int)num9, num9, "Random Identifier value: " + num9.ToString(), ByteInd.B_28, bitfield));

                bitfield = "[7:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)num10, num10, "Reserved: " + num10.ToString(), ByteInd.B_32, bitfield));

            }
            return qIMsgElements;
        }
        //PowerLossAccounting_PacketDecode
        public List<QIMsgElement> PowerLossAccounting_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 6)
            {
                string bitfield = "[7:0]";

                uint num6 = (uint)(qIMsg.PktByteList[1] << 8) | qIMsg.PktByteList[2];
                // Dividing by 1000.0 rather than 1000 keeps the fraction. Example: bytes 0x04 0xD2
                // are 1234, giving 1.234 W after rounding to three places.
                double val = Math.Round((num6 / 1000.0), 3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Estimated_Power, (int)num6, val, "Estimated Received Power value: " + val.ToString() + "W", ByteInd.B_35, bitfield));

                num6 = (uint)(qIMsg.PktByteList[3] << 8) | qIMsg.PktByteList[4];
                val = Math.Round((num6 / 1000.0), 3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_at_Rectifier, (int)num6, val, "Power at Rectifier: " + val.ToString() + "W", ByteInd.B_29, bitfield));

                num6 = (uint)(qIMsg.PktByteList[5] << 8) | qIMsg.PktByteList[6];
                // The uint product is converted to double. Bytes 0x01 0xF4 (500) give 10000 mV,
                // and the largest raw value 65535 gives 1310700, well inside uint.
                val = (num6 * 20);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Voltage_at_Rectifier, (int)num6, val, "Voltage at Rectifier: " + val.ToString() + "mV", ByteInd.B_36, bitfield));
            }
            return qIMsgElements;
        }
        //PowerLossAccounting_ExtendedPacketDecode
        public List<QIMsgElement> PowerLossAccounting_ExtendedPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 8)
            {
                string bitfield = "[7:0]";

                uint val = (uint)(qIMsg.PktByteList[1] << 8) | qIMsg.PktByteList[2];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM, (int)val, val, "Alpha FM: " + val.ToString(), ByteInd.B_35, bitfield));

                val = (uint)(qIMsg.PktByteList[3] << 8) | qIMsg.PktByteList[4];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM_DC, (int)val, val, "Alpha_FM_DC: " + val.ToString(), ByteInd.B_29, bitfield));

                val = (uint)(qIMsg.PktByteList[5] << 8) | qIMsg.PktByteList[6];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.G_TX_Coil, (int)val, val, "g_coil_TX: " + val.ToString(), ByteInd.B_36, bitfield));

                val = (uint)(qIMsg.PktByteList[7] << 8) | qIMsg.PktByteList[8];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)val, val, "Reserved: " + val.ToString(), ByteInd.B_39, bitfield));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Decodes an extended identification. Byte 1 is the selector; byte 2 holds flag bits and a
        /// family nibble; byte 3 holds frequency fields and the top of a 12-bit rectifier voltage
        /// whose low byte is byte 4. Bytes 5–8 are single-byte fields.
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 8)
            {
                string bitfield = "[7:0]";
                byte val = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.XID_Selector, val, val, "XID Selector: " + val.ToString(), ByteInd.B1, bitfield));

                bitfield = "[7:7]";
                val = qIMsg.PktByteList[2];
                byte num1 = (byte)((val >> 7) & 0x1);
                // The restricted-mode flag in QIHelper is only ever set to true in this class. A
                // later packet with the bit clear does not reset it.
                if (num1 == 1)
                {
                    QIHelper.isMPPRestrictedmode = true;
                }
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.MPP_Restricted, num1, num1, "Restricted MPP: " + num1.ToString(), ByteInd.B2, bitfield));


                bitfield = "[6:6]";
                num1 = (byte)((val >> 6) & 0x1);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, num1, num1, "R: " + num1.ToString(), ByteInd.B2, bitfield));

                bitfield = "[5:5]";
                num1 = (byte)((val >> 5) & 0x1);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Chime, num1, num1, "Chime: " + num1.ToString(), ByteInd.B2, bitfield));

                bitfield = "[4:4]";
                num1 = (byte)((val >> 4) & 0x1);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num1, num1, "Reserved: " + num1.ToString(), ByteInd.B2, bitfield));

                bitfield = "[3:0]";
                num1 = (byte)(val & 0xF);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Family_Collection, num1, num1, "Family Collection: " + num1.ToString(), ByteInd.B2, bitfield));

                bitfield = "[7:6]";
                val = qIMsg.PktByteList[3];
                num1 = (byte)((val >> 6) & 0x3);
                // The preferred frequency is shown as its two-bit number with no name mapping.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Preferred_Frequency, num1, num1, "Preferred Frequency: " + num1.ToString(), ByteInd.B_29, bitfield));

                bitfield = "[5:4]";
                num1 = (byte)((val >> 4) & 0x3);
                string str = "Unknown";
                // Only the two-bit values 0 and 1 have text; 2 and 3 are shown as "Unknown".
                if (num1 == 1)
                    str = "Reserved";
                else if (num1 == 0)
                    str = "360Hz supported";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Frequency_mask, num1, num1, "Frequency Mask: " + str, ByteInd.B_29, bitfield));

                bitfield = "[3:0] + B3[7:0]";
                byte val1 = (byte)(val & 0xF);

                val = qIMsg.PktByteList[4];
                // Twelve bits, with byte 3's low nibble above byte 4. Scaled by 0.02 and printed
                // with at most two decimals, so 0x1 with 0xF4 (500) gives 10, and the highest raw
                // value 4095 gives 81.9.
                uint num5 = (uint)(val1 << 8) | val;


                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Voltage_at_Rectifier, (int)num5, num5 * 0.02, "VRECT: " + ((num5 * 0.02).ToString("#0.##")), ByteInd.B_29, bitfield));

                bitfield = "[7:0]";

                val = qIMsg.PktByteList[5];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha0_Rx, val, val, "Alpha0 Rx: " + val.ToString(), ByteInd.B5, bitfield));

                val = qIMsg.PktByteList[6];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha1_Rx, val, val, "Alpha1 Rx: " + val.ToString(), ByteInd.B6, bitfield));

                val = qIMsg.PktByteList[7];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha_k_Rx, val, val, "Alpha-Kth Rx: " + val.ToString(), ByteInd.B7, bitfield));

                val = qIMsg.PktByteList[8];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B8, bitfield));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Decodes receiver capabilities spread over bytes 1–8 into one element per bit field, most
        /// shown as plain numbers. Needs more than eight bytes.
        /// </summary>
        public List<QIMsgElement> PowerReceiverCapabilitiesPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 8)
            {

                string bitfield = "[7:0]";
                byte val = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, "0: " + val.ToString(), ByteInd.B1, bitfield));

                bitfield = "[7:4]";
                val = qIMsg.PktByteList[2];
                byte num1 = (byte)((val >> 4) & 0xF);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num1, num1, "Reserved: " + num1.ToString(), ByteInd.B2, bitfield));

                bitfield = "[3:0]";
                num1 = (byte)(val & 0xf);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Family_Collection, num1, num1, "MPP Receiver Family Collection: " + num1.ToString(), ByteInd.B2, bitfield));

                bitfield = "[7:0]";
                val = qIMsg.PktByteList[3];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B3, bitfield));

                bitfield = "[7:7]";
                val = qIMsg.PktByteList[4];
                byte val5 = (byte)((val >> 7) & 0x1);
                string str = "";
                // Bit 7 of byte 4 picks the battery text and bit 6 the wired-power text. str is
                // reassigned in both branches before each use, so no text carries over.
                if (val5 == 1)
                    str = "Device has battery";
                else
                    str = "Device don't have battery";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DeviceBattery, val5, val5, "Battery: " + str, ByteInd.B4, bitfield));

                bitfield = "[6:6]";
                val5 = (byte)((val >> 6) & 0x1);
                if (val5 == 1)
                    str = ("Connected to wired power source");
                else
                    str = ("Not Connected to wired power source");
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ConnectTo, val5, val5, str, ByteInd.B4, bitfield));

                bitfield = "[5:4]";
                val = qIMsg.PktByteList[4];
                val5 = (byte)((val >> 4) & 0x3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val5, val5, "Reserved: " + val5.ToString(), ByteInd.B4, bitfield));

                bitfield = "[3:0]";
                val5 = (byte)(val & 0xF);
                // The low nibble counts half steps: 5 gives 2.5 and the top value 15 gives 7.5,
                // printed with at most two decimals.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Minimum_charge_level, val5, val5 * 0.5, "Minimum charge level: " + ((val5 * 0.5).ToString("#0.##")), ByteInd.B4, bitfield));

                bitfield = "[7:6]";
                val = qIMsg.PktByteList[5];
                // From the high bits down, byte 5 holds the reference design, a reserved bit, the
                // preferred frequency, another reserved bit and the frequency mask.
                byte val1 = (byte)((val >> 6) & 0x3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.MPP_Ref_Design, val1, val1, "MPP Ref Design: " + val1.ToString(), ByteInd.B5, bitfield));

                bitfield = "[5:5]";
                val1 = (byte)((val >> 5) & 0x1);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val1, val1, "R: " + val1.ToString(), ByteInd.B5, bitfield));

                bitfield = "[4:3]";
                val1 = (byte)((val >> 3) & 0x7);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Preferred_Frequency, val1, val1, "Preferred Frequency: " + val1.ToString(), ByteInd.B5, bitfield));

                bitfield = "[2:2]";
                val1 = (byte)((val >> 2) & 0x1);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val1, val1, "R: " + val1.ToString(), ByteInd.B5, bitfield));

                bitfield = "[1:0]";
                val1 = (byte)(val & 0x3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Frequency_mask, val1, val1, "Frequecy Mask: " + val1.ToString(), ByteInd.B5, bitfield));

                bitfield = "[7:5]";
                val = qIMsg.PktByteList[6];
                // In byte 6, the top three bits count concurrent data streams and the next three
                // give the buffer size, both shown as raw numbers 0–7.
                val1 = (byte)((val >> 5) & 0x7);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ConcurrentDataStream, val1, val1, "No of concurrent data stream PRx supports: " + val1.ToString(), ByteInd.B6, bitfield));

                bitfield = "[4:2]";
                val1 = (byte)((val >> 2) & 0x7);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DeviceBuffer, val1, val1, "Buffer size: " + val1.ToString(), ByteInd.B6, bitfield));

                bitfield = "[1:0]";
                val1 = (byte)(val & 0x3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val1, val1, "Reserved: " + val1.ToString(), ByteInd.B6, bitfield));

                bitfield = "[7:7]";
                val = qIMsg.PktByteList[7];
                // Bits 7 and 6 of byte 7 each become Yes or No text, and the low six bits are
                // reserved. Byte 8 is stored whole as reserved.
                val1 = (byte)((val >> 7) & 0x1);
                str = "";
                if (val1 == 1)
                    str = "Yes";
                else
                    str = "No";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NFC_Tag, val1, val1, "Device has NFC Tag: " + str, ByteInd.B7, bitfield));

                bitfield = "[6:6]";
                val1 = (byte)((val >> 6) & 0x1);
                str = "";
                if (val1 == 1)
                    str = "Yes";
                else
                    str = "No";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DualRoleSupport, val1, val1, "Dual Role support: " + str, ByteInd.B7, bitfield));

                bitfield = "[5:0]";
                val1 = (byte)((val) & 0x3f);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val1, val1, "Reserved: " + val1.ToString(), ByteInd.B7, bitfield));

                bitfield = "[7:0]";
                val = qIMsg.PktByteList[8];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B8, bitfield));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Transmitter-side end of power. The reason names differ from the receiver table: 1 is
        /// reserved here and there is no foreign-object code. The values 0–15 are all covered, and
        /// unlike EndOFPowerDecode the text has no "Reason:" prefix.
        /// </summary>
        public List<QIMsgElement> EndOFPower_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string bitField = "[7:4]";
                byte valn = qi_Msg.PktByteList[1];
                byte val = (byte)((valn >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[3:0]";

                val = (byte)(valn & 0xF);

                string str = "Unknown";
                if (val == 0)
                    str = "Generic";
                else if (val == 1)
                    str = "Reserved";
                else if (val == 2)
                    str = "Thermally Constrained";
                else if (val == 3)
                    str = "Insufficient Power";
                else if (val == 4)
                    str = "Coex Mitigation";
                else if (val >= 5 && val <= 15)
                    str = "Reserved";

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_Reason, val, val, str, ByteInd.B1, bitField));

            }
            return dataLi;
        }
        /// <summary>
        /// Same layout as PowerRoleSwapRequest_Decode, but value 2 reads "Insufficent power
        /// capabilities" and the text has no prefix.
        /// </summary>
        public List<QIMsgElement> PRSwap_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string bitField = "[7:4]";
                byte valn = qi_Msg.PktByteList[1];
                byte val = (byte)((valn >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[3:0]";
                val = (byte)(valn & 0xF);

                string str = "Unknown";
                if (val == 0)
                    str = "Generic";
                else if (val == 1)
                    str = "User Forced";
                else if (val == 2)
                    str = "Insufficent power capabilities";
                else if (val >= 3 && val <= 15)
                    str = "Reserved";

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.ParameterString, val, val, str, ByteInd.B1, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// The low nibble of byte 1 is a regulation status from 0 to 3, with 4–15 reserved. The
        /// high nibble is stored as a bare number.
        /// </summary>
        public List<QIMsgElement> RegulationControlStatus_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string bitField = "[7:4]";
                byte valn = qi_Msg.PktByteList[1];
                byte val = (byte)((valn >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[3:0]";
                val = (byte)(valn & 0xF);

                string str = "Unknown";
                if (val == 0)
                    str = "Normal Operation";
                else if (val == 1)
                    str = "Reached maximum allocated power";
                else if (val == 2)
                    str = "System protections enabled";
                else if (val == 3)
                    str = "Reached maximum supported voltage";
                else if (val >= 4 && val <= 15)
                    str = "Reserved";

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Control_Error_Parameter, val, val, str, ByteInd.B1, bitField));

            }
            return dataLi;
        }
        /// <summary>
        /// Byte 1 splits into a high nibble, three reserved bits and bit 0. Bit 0 alone says
        /// whether the voltage has reached its maximum, and both of its values have text.
        /// </summary>
        public List<QIMsgElement> VoltageControlStatus_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string bitField = "[7:4]";
                byte valn = qi_Msg.PktByteList[1];
                byte val = (byte)((valn >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[3:1]";
                val = (byte)((valn >> 1) & 0x7);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, val.ToString(), ByteInd.B1, bitField));


                bitField = "[0:0]";

                val = (byte)(valn & 0x1);
                string str = "";
                if (val == 1)
                    str = "Voltage reached maximum level";
                else if (val == 0)
                    str = "Voltage is not reached to the maximum level";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Rec_Qi_Control_Error_Response, val, val, str, ByteInd.B1, bitField));

            }
            return dataLi;
        }
        /// <summary>
        /// Bit 7 of byte 1 is stored as a number, and the low seven bits form the charge status.
        /// 0–100 is shown as a level, 101–125 is reserved, 126 means temporarily unavailable and
        /// 127 means no battery. For example, 0x32 reads level 50.
        /// </summary>
        public List<QIMsgElement> ChargeStatus_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string bitField = "[7:7]";
                byte valn = qi_Msg.PktByteList[1];
                byte val = (byte)((valn >> 7) & 0x1);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[6:0]";

                val = (byte)(valn & 0x7F);
                string str = "Unknown";
                if (val >= 0 && val <= 100)
                    str = "Battery Charge level: " + val.ToString();
                else if (val >= 101 && val <= 125)
                    str = "Reserved";
                else if (val == 126)
                    str = "Battery level is temporarily not available";
                else if (val == 127)
                    str = "Device does not have a battery";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Battery_Level, val, val, str, ByteInd.B1, bitField));

            }
            return dataLi;
        }
        /// <summary>
        /// The low five bits of byte 2 name the receiver-side item requested. Only 0–4 have text,
        /// so 5–31 read "Unknown" rather than Reserved.
        /// </summary>
        public List<QIMsgElement> GetRequest_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 2)
            {
                string bitField = "[7:0]";
                byte valn = qi_Msg.PktByteList[1];
                byte val = (byte)((valn) & 0xFF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[7:5]";
                valn = qi_Msg.PktByteList[2];
                val = (byte)((valn >> 5) & 0x7);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, val.ToString(), ByteInd.B2, bitField));


                bitField = "[4:0]";

                val = (byte)(valn & 0x1F);
                string str = "Unknown";
                if (val == 0)
                    str = "Reserved";
                else if (val == 1)
                    str = "Power Loss Accounting Parameters";
                else if (val == 2)
                    str = "Receiver Identification";
                else if (val == 3)
                    str = "PRx Charge Status";
                else if (val == 4)
                    str = "PRx Enabled Data Streams";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.ParameterString, val, val, str, ByteInd.B2, bitField));

            }
            return dataLi;
        }
        /// <summary>
        /// Combines bytes 1 and 2 big-endian into the stream bitmask, as the receiver-side decoder
        /// does, but shows only the number without stream names; 0x00 0x05 shows 5.
        /// </summary>
        public List<QIMsgElement> EnabledDataStreams_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 2)
            {
                string bitField = "[7:0]";
                byte val = qi_Msg.PktByteList[1];
                byte val1 = qi_Msg.PktByteList[2];

                uint num1 = (uint)(val << 8) | val1;

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.SupportedStreamsBitmask, (int)num1, num1, "Supported streams bitmask" + num1.ToString(), ByteInd.B_35, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// The low six bits of byte 2 and all of byte 3 form a 14-bit inverter voltage, kept
        /// unscaled. Bytes 0x01 0x2C give 300, and the largest value is 16383.
        /// </summary>
        public List<QIMsgElement> InvertorVoltage_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string bitField = "[7:0]";
                byte valn = qi_Msg.PktByteList[1];

                byte val = valn;
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[7:6]";
                valn = qi_Msg.PktByteList[2];
                val = (byte)((valn >> 6) & 0x3);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, val.ToString(), ByteInd.B2, bitField));

                bitField = "[5:0]";
                byte valn2 = (byte)((valn) & 0x3F);
                byte valn1 = qi_Msg.PktByteList[3];
                uint num7 = (uint)(valn2 << 8) | valn1;
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Inverter_Voltage, (int)num7, num7, num7.ToString(), ByteInd.B_26, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// Transmitter-side stream response with the same layout as the receiver-side one. str is
        /// set to "Unknown" only once, but both chains cover every value, so it is always replaced
        /// before use.
        /// </summary>
        public List<QIMsgElement> SDSR_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string bitField = "[7:0]";
                byte val = qi_Msg.PktByteList[1];
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                bitField = "[7:4]";
                val = qi_Msg.PktByteList[2];
                byte num2 = (byte)((val >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num2, num2, num2.ToString(), ByteInd.B2, bitField));

                bitField = "[3:0]";
                num2 = (byte)(val & 0xF);
                string str = "Unknown";
                if (num2 == 0)
                    str = "Configuration stream";
                else if (num2 == 1)
                    str = "Reserved for Qi Authentication";
                else if (num2 == 2)
                    str = "HID Stream";
                else if (num2 >= 3 && num2 <= 15)
                    str = "Reserved";

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, num2, num2, str, ByteInd.B2, bitField));

                val = qi_Msg.PktByteList[3];

                bitField = "[7:0]";
                if (val == 0)
                    str = "ACK";
                else if (val == 1)
                    str = "Unexpected";
                else if (val == 2)
                    str = "ERR_Busy";
                else if (val == 3)
                    str = "ERR_CRC";
                else if (val >= 4 && val <= 255)
                    str = "Reserved";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.QI_Control_Error, val, val, str, ByteInd.B3, bitField));
            }
            return dataLi;
        }

        /// <summary>
        /// The low nibble of byte 2 and all of byte 3 form a 12-bit estimated K, unscaled, from 0
        /// to 4095. The high nibble is stored separately as reserved.
        /// </summary>
        public List<QIMsgElement> Estimated_KEST_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                byte val = qi_Msg.PktByteList[1];

                string bitField = "[7:0]";

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                val = qi_Msg.PktByteList[2];

                bitField = "[7:4]";
                byte val1 = (byte)((val >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val1, val1, val1.ToString(), ByteInd.B2, bitField));

                bitField = "[3:0]";
                val1 = (byte)((val) & 0xF);
                byte val2 = qi_Msg.PktByteList[3];
                uint num5 = (uint)(val1 << 8) | val2;
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Trans_Estimate_K, (int)num5, num5, "Estimated K value" + num5.ToString(), ByteInd.B_26, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// Mirrors the receiver-side ping layout, with the count and data bytes shown as bare
        /// numbers.
        /// </summary>
        public List<QIMsgElement> Pong_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                byte val = qi_Msg.PktByteList[1];

                string bitField = "[7:0]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val, val, val.ToString(), ByteInd.B1, bitField));

                val = qi_Msg.PktByteList[2];

                bitField = "[7:0]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Ping_packet_counter, val, val, val.ToString(), ByteInd.B2, bitField));

                val = qi_Msg.PktByteList[3];

                bitField = "[7:0]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Ping_packet_data, val, val, val.ToString(), ByteInd.B3, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// Same layout as the receiver-side auxiliary data control decoder. Here the parameter text
        /// is "Unknown" for values other than 2, 3 and 4 and is followed by the number, so 0x00
        /// 0x03 reads "CRC-16 computed on the payload 3".
        /// </summary>
        public List<QIMsgElement> SADC_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 4)
            {
                byte val = qi_Msg.PktByteList[1];

                string bitField = "[7:4]";
                byte val7 = (byte)((val >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, val7.ToString(), ByteInd.B1, bitField));

                bitField = "[3:3]";
                val7 = (byte)((val >> 3) & 0x1);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, val7.ToString(), ByteInd.B1, bitField));

                bitField = "[2:0]";
                byte val6 = (byte)(val & 0x7);
                string str = "";
                if (val6 == 0)
                    str = "Reset all incoming and outgoing data transports";
                else if (val6 == 1)
                    str = "Reset incoming and outgoing data transport for stream";
                else if (val6 == 2)
                    str = "Close and abort data transport";
                else if (val6 == 3)
                    str = "Close and complete data transport";
                else if (val6 == 4)
                    str = "Open data transport";
                else if (val6 == 5 || val6 == 6)
                    str = "Reserved";
                else if (val6 == 7)
                    str = "Test Mode: Close and loopback";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.AuxillaryTransfer, val6, val6, ("Request Type: " + str), ByteInd.B1, bitField));

                bitField = "[7:4]";
                val = qi_Msg.PktByteList[2];
                val7 = (byte)((val >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, val7.ToString(), ByteInd.B2, bitField));

                bitField = "[3:0]";
                val7 = (byte)((val) & 0xF);

                str = "Unknown";
                if (val7 == 0)
                    str = "Configuration Stream";
                else if (val7 == 1)
                    str = "Reserved for Qi Authentication";
                else if (val7 == 2)
                    str = "HID Stream";
                else if (val7 >= 3 && val7 <= 15)
                    str = "Reserved";

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, str, ByteInd.B2, bitField));

                bitField = "[7:0]";
                val7 = qi_Msg.PktByteList[3];
                byte val8 = qi_Msg.PktByteList[4];
                uint val9 = (uint)((val7 << 8) | val8);
                str = "Unknown";

                if (val9 == 2)
                    str = "Abort Reason";
                else if (val9 == 3)
                    str = "CRC-16 computed on the payload";
                else if (val9 == 4)
                    str = "Transfer size in bytes";

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.ParameterString, (int)val9, val9, str + " " + val9.ToString(), ByteInd.B_29, bitField));
            }
            return dataLi;
        }

        /// <summary>
        /// The low five bits of byte 1 are the report id, with 3 named for chime support
        /// parameters. Bytes 2–5 form the 32-bit data word, built as in ReportPacketDecode and
        /// shown as a bare number.
        /// </summary>
        public List<QIMsgElement> Report_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 5)
            {
                byte val = qi_Msg.PktByteList[1];

                string bitField = "[7:5]";
                byte val7 = (byte)((val >> 5) & 0x7);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, val7.ToString(), ByteInd.B1, bitField));

                bitField = "[4:0]";
                val7 = (byte)((val) & 0x1f);
                string str = "Unknown";
                if (val7 == 0 || val7 == 1 || val7 == 2 || (val7 >= 4 && val7 <= 31))
                    str = "Reserved";
                else if (val7 == 3)
                    str = "Chime Support Parameters";
                else if (val7 == 4)
                    str = "Transfer size in bytes";

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Rep_Identifier, val7, val7, str, ByteInd.B1, bitField));

                bitField = "[7:0]";

                byte val1 = qi_Msg.PktByteList[2];
                byte val2 = qi_Msg.PktByteList[3];
                byte val3 = qi_Msg.PktByteList[4];
                byte val4 = qi_Msg.PktByteList[5];

                uint value = (uint)((val1 << 24) | (val2 << 16) | (val3 << 8) | val4);

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Rep_data, (int)value, value, value.ToString(), ByteInd.B_27, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// Stores byte 1's three high bits and five low bits as numbers. It then reads two 12-bit
        /// values, each a low nibble followed by the next byte: bytes 2–3 give a computed LLe shown
        /// raw, and bytes 4–5 give an available inverter power in tenths.
        /// </summary>
        public List<QIMsgElement> Report_Chime_supp_param_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 5)
            {
                byte val = qi_Msg.PktByteList[1];

                string bitField = "[7:5]";
                byte val7 = (byte)((val >> 5) & 0x7);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, val7.ToString(), ByteInd.B1, bitField));

                bitField = "[4:0]";
                val7 = (byte)((val) & 0x1f);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, val7.ToString(), ByteInd.B1, bitField));

                bitField = "[7:4]";
                val = qi_Msg.PktByteList[2];
                val7 = (byte)((val >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, val7.ToString(), ByteInd.B2, bitField));

                bitField = "[3:0]";
                val7 = (byte)((val) & 0xF);

                byte val8 = qi_Msg.PktByteList[3];
                uint num9 = (uint)((val7 << 8) | val8);
                bitField = "[7:0]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Chimecomp_LLE, (int)num9, num9, "Computed LLe" + num9.ToString(), ByteInd.B_26, bitField));

                val = qi_Msg.PktByteList[4];

                val7 = (byte)((val >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, val7.ToString(), ByteInd.B2, bitField));

                bitField = "[3:0]";
                val7 = (byte)((val) & 0xF);

                val8 = qi_Msg.PktByteList[5];
                // Example: byte 4 = 0x00 and byte 5 = 0x0A give 10, stored as 1.0 after scaling by
                // 0.1.
                uint num10 = (uint)((val7 << 8) | val8);
                bitField = "[7:0]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Chimecomp_LLE, (int)num10, num10 * 0.1, "Available Inverter Power" + (num10 * 0.1).ToString(), ByteInd.B_32, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// Needs more than nine bytes and reads up to index 9. Byte 1 holds two nibbles; byte 2
        /// holds a five-bit family, a two-bit reference design and a reserved bit; bytes 3–4 are a
        /// reserved word. A 20-bit device identifier and a 19-bit reserved field are packed across
        /// bytes 5–9.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_Identification_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                byte val = qi_Msg.PktByteList[1];

                string bitField = "[7:4]";
                byte val7 = (byte)((val >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, val7.ToString(), ByteInd.B1, bitField));

                bitField = "[3:0]";
                val7 = (byte)((val) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, ("Reserved: " + val7.ToString()), ByteInd.B1, bitField));

                bitField = "[7:3]";
                val = qi_Msg.PktByteList[2];
                val7 = (byte)((val >> 3) & 0x1F);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Family_Collection, val7, val7, "Family Collection: " + val7.ToString(), ByteInd.B2, bitField));

                val7 = (byte)((val >> 1) & 0x3);

                bitField = "[2:1]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reference_Design, val7, val7, "Reference Design: " + val7.ToString(), ByteInd.B2, bitField));

                bitField = "[0:0]";
                val7 = (byte)((val) & 0x1);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, "R: " + val7.ToString(), ByteInd.B2, bitField));

                bitField = "[7:0]";
                val = qi_Msg.PktByteList[3];
                byte val8 = qi_Msg.PktByteList[4];
                uint num9 = (uint)((val << 8) | val8);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)num9, num9, "Reserved: " + num9.ToString(), ByteInd.B_29, bitField));

                bitField = "[7:7]";
                val = qi_Msg.PktByteList[5];
                val7 = (byte)((val >> 7) & 0x1);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, "R: " + val7.ToString(), ByteInd.B5, bitField));

                bitField = "[6:0]";
                val7 = (byte)((val) & 0x7F);
                string str = "Unknown";
                byte val11 = qi_Msg.PktByteList[7];
                byte val12 = (byte)((val11 >> 3) & 0x1F);
                // Byte 5's low seven bits are shifted up 13 and byte 6 up 5, then byte 7's top
                // five bits are added. Bytes 0x00 0x00 0xA0 give 0xA0 >> 3 = 20 (0x14). The
                // element text shows this number after "Device Identifier".
                uint DeviceIdentifier = (uint)((val7 << 13) | (qi_Msg.PktByteList[6] << 5) | (uint)val12);
                if (DeviceIdentifier == 0x01)
                    str = "Stationary";
                else if ((DeviceIdentifier >= 0x02 && DeviceIdentifier <= 0x09) || (DeviceIdentifier >= 0x0B && DeviceIdentifier <= 0x13) || (DeviceIdentifier >= 0x15 && DeviceIdentifier <= 0x1F) || DeviceIdentifier == 0x00)
                    str = "Reserved";
                else if (DeviceIdentifier == 0x0A)
                    str = "Battery Pack";
                else if (DeviceIdentifier == 0x14)
                    str = "Phone";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Device_Identifier, (int)DeviceIdentifier, DeviceIdentifier, "Device Identifier" + DeviceIdentifier.ToString(), ByteInd.B_37, bitField));



                bitField = "[7:0]";
                byte val19 = (byte)(val11 & 0x7);
                // Byte 7's remaining low three bits sit above bytes 8 and 9, giving a 19-bit value
                // from 0 to 524287. It is shown with "Reserved:" text under the Device_Identifier
                // tag.
                uint val20 = (uint)(val19 << 16) | (uint)(qi_Msg.PktByteList[8] << 8) | qi_Msg.PktByteList[9];
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Device_Identifier, (int)val20, val20, "Reserved: " + val20.ToString(), ByteInd.B_40, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// Decodes transmitter extended capabilities from bytes 1–9. These hold two 10-bit load
        /// powers in tenths, a byte of flags with a limit reason, a byte of buffer and stream
        /// counts, and a final reserved word.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                string bitField = "[7:4]";
                byte val = qi_Msg.PktByteList[1];
                byte val7 = (byte)((val >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, val7.ToString(), ByteInd.B1, bitField));

                bitField = "[3:0]";
                val7 = (byte)((val) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, ("Reserved" + val7.ToString()), ByteInd.B1, bitField));

                //Reserved
                val = qi_Msg.PktByteList[2];
                val7 = (byte)((val >> 2) & 0x3F);
                bitField = "[7:2]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, ("Reserved" + val7.ToString()), ByteInd.B2, bitField));

                bitField = "[1:0]";
                val = (byte)(qi_Msg.PktByteList[2] & 0x3);

                // The low two bits of byte 2 sit above byte 3, forming a 10-bit value. Bytes 0x01
                // 0xF4 (500) become 50.0, and the top value 1023 becomes about 102.3.
                uint val12 = (uint)(val << 8) | qi_Msg.PktByteList[3];
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Potential_Load_Power, (int)val12, val12 * 0.1, ("Potential Load Power value" + (val12 * 0.1).ToString()), ByteInd.B_26, bitField));


                //Reserved
                bitField = "[7:2]";
                val = (byte)((qi_Msg.PktByteList[4] >> 2) & 0x3F);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, ("Reserved" + val.ToString()), ByteInd.B4, bitField));

                bitField = "[1:0]";
                val = (byte)(qi_Msg.PktByteList[4] & 0x3);

                // Negotiable load power uses the same 10-bit tenths layout, taken from bytes 4 and
                // 5.
                uint val14 = (uint)(val << 8) | qi_Msg.PktByteList[5];

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Negotiable_load, (int)val14, val14 * 0.1, ("Negotiable Load Power value" + (val14 * 0.1).ToString()), ByteInd.B_32, bitField));



                bitField = "[7:7]";
                val = qi_Msg.PktByteList[6];
                val7 = (byte)((val >> 7) & 0x1);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, ("Reserved: " + val7.ToString()), ByteInd.B6, bitField));

                bitField = "[6:6]";
                val7 = (byte)((val >> 6) & 0x1);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.DeviceBattery, val7, val7, ("Battery: " + val7.ToString()), ByteInd.B6, bitField));

                bitField = "[5:5]";
                val7 = (byte)((val >> 5) & 0x1);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.DualRoleSupport, val7, val7, ("Dual Role Support: " + val7.ToString()), ByteInd.B6, bitField));

                bitField = "[4:4]";
                val7 = (byte)((val >> 4) & 0x1);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.ConnectTo, val7, val7, ("Tether: " + val7.ToString()), ByteInd.B6, bitField));

                bitField = "[3:0]";

                // The low nibble of byte 6 gives the power limit reason, where 0 means no limit.
                // Values 0–7 are named and 8–15 are reserved.
                val7 = (byte)((val) & 0xF);
                string str = "Unknown";

                if (val7 == 0)
                    str = "No Limit, Potential Load Power is equal to Negotiable Load Power";
                else if (val7 == 1)
                    str = "Not Authenticated";
                else if (val7 == 2)
                    str = "Foriegn Object Presence";
                else if (val7 == 3)
                    str = "Brown-Out Protection";
                else if (val7 == 4)
                    str = "Over Temperature";
                else if (val7 == 5)
                    str = "Maximum Inverter Voltage Reached";
                else if (val7 == 6)
                    str = "Over Current";
                else if (val7 == 7)
                    str = "Maximum Available Power";
                else if (val7 >= 8 && val7 <= 15)
                    str = "Reserved";

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Power_Limit_Reason, val7, val7, ("Power Limit Reason: " + str.ToString()), ByteInd.B6, bitField));

                bitField = "[7:6]";
                val = qi_Msg.PktByteList[7];
                val7 = (byte)((val >> 6) & 0x3);

                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, ("Reserved: " + val7.ToString()), ByteInd.B7, bitField));

                bitField = "[5:3]";
                // Byte 7 holds two reserved bits, a three-bit buffer size and a three-bit stream
                // count, each shown raw.
                val7 = (byte)((val >> 3) & 0x7);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Buffer_Size, val7, val7, ("Buffer Size: " + val7.ToString()), ByteInd.B7, bitField));

                bitField = "[2:0]";
                val7 = (byte)((val) & 0x7);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.ConcurrentDataStream, val7, val7, "Concurrent Data Streams: " + val7.ToString(), ByteInd.B7, bitField));

                val = qi_Msg.PktByteList[8];
                bitField = "[7:0]";
                byte val9 = val;
                uint val10 = (uint)(val9 << 8) | qi_Msg.PktByteList[9];
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)val10, val10, ("Reserved: " + val10.ToString()), ByteInd.B_41, bitField));
            }
            return dataLi;
        }
        /// <summary>
        /// Byte 1 splits into two nibbles, and bytes 2–9 are read as four 16-bit big-endian words.
        /// The first is tagged PTx_g_inv and labelled g_coil_RX; the other three are reserved
        /// words, each with its own tag.
        /// </summary>
        public List<QIMsgElement> PowerLossAccounting_Params_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> dataLi = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                string bitField = "[7:4]";
                byte val = qi_Msg.PktByteList[1];
                byte val7 = (byte)((val >> 4) & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Cloak_reservedcode, val7, val7, val7.ToString(), ByteInd.B1, bitField));

                bitField = "[3:0]";
                val7 = (byte)(val & 0xF);
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7, val7, val7.ToString(), ByteInd.B1, bitField));

                uint val8 = (uint)(qi_Msg.PktByteList[2] << 8) | qi_Msg.PktByteList[3];
                bitField = "[7:0]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.PTx_g_inv, (int)val8, val8, "g_coil_RX: " + val8.ToString(), ByteInd.B_26, bitField));

                //Reserved_0
                val8 = (uint)(qi_Msg.PktByteList[4] << 8) | qi_Msg.PktByteList[5];
                bitField = "[7:0]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved_0, (int)val8, val8, "Reserved_0: " + val8.ToString(), ByteInd.B_32, bitField));

                //Reserved_1
                val8 = (uint)(qi_Msg.PktByteList[6] << 8) | qi_Msg.PktByteList[7];
                bitField = "[7:0]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved_1, (int)val8, val8, "Reserved_1 " + val8.ToString(), ByteInd.B_38, bitField));

                //Reserved_2
                val8 = (uint)(qi_Msg.PktByteList[8] << 8) | qi_Msg.PktByteList[9];
                bitField = "[7:0]";
                dataLi.Add(new QIMsgElement(MsgDecodedEnum.Reserved_2, (int)val8, val8, "Reserved_2 " + val8.ToString(), ByteInd.B_41, bitField));
            }
            return dataLi;
        }
    }
}
