/*
 * Turns the payload bytes of a received message into labelled fields and appends them to that
 * message's element list. MPP_MessageDecoder picks one decoder from the message type and the PTx
 * flag. Each decoder checks the byte count, reads PktByteList from index 1 upward, and cuts bit
 * fields out with shifts and masks. It builds one QIMsgElement per field, holding the raw value
 * twice, a display string, a byte-position tag and a bit-range string. The class has no fields, so
 * calls share no state. The only visible effect is the AddRange on the passed message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrmWrk;

namespace TeldeVio
{
    /// <summary>
    /// Stateless decoder class. Each public method can also be called on its own with any QIMsg,
    /// and it returns a new list instead of touching the message. Only MPP_MessageDecoder writes
    /// into qIMsg.iMsgElements. Byte tags such as ByteInd.B0 always refer to PktByteList[1], so
    /// each tag is one lower than the list index it labels.
    /// </summary>
    public class MPPPacketDataDecoder
    {
        /// <summary>
        /// Dispatches on qIMsg.msgType within the table chosen by IsPTxPkt, and only the first
        /// branch whose type matches runs. A type with no branch appends nothing. The decoded
        /// elements are appended with AddRange, so earlier elements stay, and decoding the same
        /// message twice adds a second copy of every field. qIMsg and its iMsgElements list must
        /// both exist, or the access throws.
        /// </summary>
        public void MPP_MessageDecoder(QIMsg qIMsg, bool IsPTxPkt = false)
        {
            // Default path, taken when IsPTxPkt is false. End_Of_Power here goes to
            // EndOFPowerDecode, whose reason table and text prefix differ from the PTx one.
            // Power_Role_Swap_Request uses the same PowerRoleSwapRequest_Decode in both paths.
            if (IsPTxPkt == false)
            {
                // The conditions are tested top to bottom, and the first equality that holds
                // decides the decoder. Reordering lines can therefore change which decoder a type
                // reaches.
                if(qIMsg.msgType == MsgType.End_Of_Power)
                    qIMsg.iMsgElements.AddRange(EndOFPowerDecode(qIMsg));
                else if(qIMsg.msgType == MsgType.Identification)
                    qIMsg.iMsgElements.AddRange(IdentificationPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Role_Swap_Request)
                    qIMsg.iMsgElements.AddRange(PowerRoleSwapRequest_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Extended_Control_Error)
                    qIMsg.iMsgElements.AddRange(ExtendedControlErrorDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Specific_Request)
                    qIMsg.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Get_Request)
                    qIMsg.iMsgElements.AddRange(GetRequestPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Enabled_Data_Streams)
                    qIMsg.iMsgElements.AddRange(EnabledDataStreamsPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Simultaneous_Data_Stream_Response)
                    qIMsg.iMsgElements.AddRange(Simultaneous_Data_Stream_ResponsePacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Simultaneous_Data_Stream_Response)
                    qIMsg.iMsgElements.AddRange(Ping_PacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Simultaneous_Auxilory_Data_Control)
                    qIMsg.iMsgElements.AddRange(Simultaneous_Auxiliary_Data_Control_PacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Report)
                    qIMsg.iMsgElements.AddRange(ReportPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Report)
                    qIMsg.iMsgElements.AddRange(Report_ReceiverIdentification_PacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Loss_Accounting_Extended)
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_PacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Loss_Accounting_Parameters_Extended)
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_ExtendedPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Qi_Extended_Identification)
                    qIMsg.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Extended_Received_Capabilities)
                    qIMsg.iMsgElements.AddRange(PowerReceiverCapabilitiesPacketDecode(qIMsg));

            }
            else
            {
                // Path for packets flagged as PTx. Charge_Status, Inverter_Voltage and Pong appear
                // only in this chain, so such packets decode to nothing unless IsPTxPkt is true.
                if (qIMsg.msgType == MsgType.End_Of_Power)
                    qIMsg.iMsgElements.AddRange(EndOFPower_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Role_Swap_Request)
                    qIMsg.iMsgElements.AddRange(PowerRoleSwapRequest_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Role_Swap_Request)
                    qIMsg.iMsgElements.AddRange(RegulationControlStatus_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Role_Swap_Request)
                    qIMsg.iMsgElements.AddRange(VoltageControlStatus_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Charge_Status)
                    qIMsg.iMsgElements.AddRange(ChargeStatus_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Get_Request)
                    qIMsg.iMsgElements.AddRange(GetRequest_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Enabled_Data_Streams)
                    qIMsg.iMsgElements.AddRange(EnabledDataStreams_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Inverter_Voltage)
                    qIMsg.iMsgElements.AddRange(InvertorVoltage_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Simultaneous_Data_Stream_Response)
                    qIMsg.iMsgElements.AddRange(SDSR_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Inverter_Voltage)
                    qIMsg.iMsgElements.AddRange(Estimated_KEST_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Pong)
                    qIMsg.iMsgElements.AddRange(Pong_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Simultaneous_Auxilory_Data_Control)
                    qIMsg.iMsgElements.AddRange(SADC_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Report)
                    qIMsg.iMsgElements.AddRange(Report_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Qi_Extended_Identification)
                    qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_Identification_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Role_Swap_Request)
                    qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Loss_Accounting_Parameters_Extended)
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_Params_PTx_Decode(qIMsg));

            }
        }

        #region MPP_DecoderPkt_PRx
        /// <summary>
        /// Decodes seven payload bytes, from list index 1 through 7, into version nibbles, a 16-bit
        /// value, a flag bit, a 20-bit identifier and an 11-bit reserved field. Count &gt; 7
        /// guarantees index 7 exists. Shorter packets yield an empty list rather than a partial
        /// one.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            // The guard is the only bounds check. Every index read below must stay at or under 7,
            // or a short packet would throw ArgumentOutOfRangeException.
            if (qi_Msg.PktByteList.Count > 7)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qi_Msg.PktByteList[1];
                // The high nibble of the first payload byte is the major version and the low
                // nibble is the minor. For example 0x21 gives major 2 and minor 1.
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Major_Version, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Minor_Version, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[7:0]";
                pktByte = qi_Msg.PktByteList[2];
                byte pktByte2 = qi_Msg.PktByteList[3];
                // Big-endian combine of list bytes 2 and 3. For example 0x01 and 0x2C give 256 +
                // 44 = 300.
                int intVal = ((int)pktByte << 8) | pktByte2;
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PRMC, intVal, intVal, intVal.ToString(), ByteInd.B1_B2, ParameterIndex));

                ParameterIndex = "[7:7]";
                pktByte = qi_Msg.PktByteList[4];
                // Only the top bit of list byte 4 is the flag. Its low seven bits become the top
                // of the identifier below.
                bitVal = (byte)((pktByte >> 7) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Ext, bitVal, bitVal, bitVal.ToString(), ByteInd.B3, ParameterIndex));

                ParameterIndex = "[6:0]";
                byte pktByte3 = (byte)((pktByte) & 0x7F);
                // The identifier is built from the low 7 bits of list byte 4 at positions 19..13,
                // all of byte 5 at positions 12..5, and the top 5 bits of byte 6 at positions
                // 4..0. For example bytes 0x01, 0x00 and 0x08 give 8192 | 0 | 1 = 8193.
                intVal = ((int)pktByte3 << 13) | ((int)qi_Msg.PktByteList[5] << 5) | ((qi_Msg.PktByteList[6] >> 3) & 0x1F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Random_Identifier, intVal, intVal, intVal.ToString(), ByteInd.B3_B5, ParameterIndex));

                // The low three bits of list byte 6 become bits 10..8 of an 11-bit value,
                // completed by byte 7. ParameterIndex is not reassigned here, so this element
                // carries the same bit-range string as the identifier.
                pktByte = (byte)((qi_Msg.PktByteList[6]) & 0x07);
                intVal = ((int)pktByte << 8) | (qi_Msg.PktByteList[7]);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, intVal, intVal, intVal.ToString(), ByteInd.B5_B6, ParameterIndex));
            }

            // The list is empty when the guard failed, so the caller's AddRange then adds nothing.
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs at least two bytes, because only list index 1 is read. The high nibble is passed
        /// through as a NONE element with its number as text. The low nibble becomes a reason
        /// element whose text is prefixed with "Reason: ".
        /// </summary>
        public List<QIMsgElement> EndOFPowerDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qi_Msg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                string reasonVal = "Unknown";
                // Every 4-bit value from 0 to 15 falls into one branch, so the "Unknown" start
                // value is always replaced. For example byte 0x3E gives a high nibble of 3 and
                // reason 14, which is the foreign-object text.
                if (bitVal == 0) reasonVal = "Cloak: Generic";
                else if (bitVal == 1) reasonVal = "Cloak: Forced";
                else if (bitVal == 2) reasonVal = "Cloak: Thermally Constrained";
                else if (bitVal == 3) reasonVal = "Cloak: Insufficient Power";
                else if (bitVal == 4) reasonVal = "Cloak: Coex Mitigation";
                else if (bitVal == 5) reasonVal = "Cloak: End Of Charge";
                else if (bitVal == 6) reasonVal = "Cloak: PTx Initiated";
                else if (bitVal >= 7 && bitVal <= 13) reasonVal = "Reserved";
                else if (bitVal == 14) reasonVal = "Reset: Foreign Object Detected";
                else if (bitVal == 15) reasonVal = "Reserved";
                // The raw nibble is kept in both value slots, so consumers can act on the number
                // without parsing the text.
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reason, bitVal, bitVal, "Reason: " + reasonVal, ByteInd.B0, ParameterIndex));
            }

            return iQIMsgElements;
        }
    /// <summary>
    /// Shared by both dispatch paths. It splits list byte 1 into a passthrough high nibble and a
    /// low-nibble parameter. Values 0 to 2 have names and 3 to 15 show "Reserved", so every nibble
    /// is labelled.
    /// </summary>
    public List<QIMsgElement> PowerRoleSwapRequest_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qi_Msg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                string parameterVal = "Unknown";
                if (bitVal == 0) parameterVal = "Generic";
                else if (bitVal == 1) parameterVal = "User Forced";
                else if (bitVal == 2) parameterVal = "Transmitter Required";
                else if (bitVal >= 3 && bitVal <= 15) parameterVal = "Reserved";
                // The text is prefixed with "Parameter: ". For example byte 0x01 gives "Parameter:
                // User Forced".
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.parameter, bitVal, bitVal, "Parameter: " + parameterVal, ByteInd.B0, ParameterIndex));
            }

            return iQIMsgElements;
        }

        /// <summary>
        /// Emits list byte 1 whole as one field. A C# byte is unsigned, so the value and text
        /// always lie between 0 and 255. No signed reading is applied.
        /// </summary>
        public List<QIMsgElement> ExtendedControlErrorDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte = qi_Msg.PktByteList[1];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Control_Error_Value, pktByte, pktByte, "Control Error Value: " +pktByte.ToString(), ByteInd.B0, ParameterIndex));
            }
            return iQIMsgElements;
        }


        /// <summary>
        /// Reads a request code from list byte 1 and a parameter from byte 2. It always emits the
        /// code element first. For codes 240, 242 and 243 through 248 it then adds the decoded
        /// parameter elements, while any other code gets no parameter element. At least three bytes
        /// are required.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            string ParameterIndex = "[7:0]";
            if(qIMsg.PktByteList.Count > 2)
            {
                byte pktByte = qIMsg.PktByteList[1];
                byte pktByte2 = qIMsg.PktByteList[2];
                // The range 249..252 is tested first. The text "Reserved " keeps its trailing
                // space.
                if(pktByte >= 249 && pktByte <= 252)
                   iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, pktByte, pktByte, "Reserved ", ByteInd.B0, ParameterIndex));
                else if (pktByte >= 240 && pktByte <= 248)
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, pktByte, pktByte, ((SpecificRequestField_MPP)pktByte).ToString(), ByteInd.B0, ParameterIndex));
                else
                   iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, pktByte, pktByte, "Unknown", ByteInd.B0, ParameterIndex));

                // For code 240 the low two bits of the parameter byte select a frequency. For
                // example 0x01 gives "360 kHz", and 2 or 3 give "Reserved".
                if (pktByte == 240)
                {
                    ParameterIndex = "[7:2]";
                    byte tPktByte = (byte)((pktByte2 >> 2) & 0x3F);
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, tPktByte, tPktByte, "Reserved", ByteInd.B1, ParameterIndex));

                    ParameterIndex = "[1:0]";
                    tPktByte = (byte)((pktByte2) & 0x03);
                    string parameterVal = "";
                    if (tPktByte == 0) parameterVal = "128 kHz";
                    else if (tPktByte == 1) parameterVal = "360 kHz";
                    else if (tPktByte == 2 || tPktByte == 3) parameterVal = "Reserved";
                    else parameterVal = "Unknown";
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Frequency_Selector, tPktByte, tPktByte, "Frequency Selector Value: " + parameterVal, ByteInd.B1, ParameterIndex));

                }
                else if (pktByte == 242)
                {
                    // For code 242 the top bit of the parameter byte is the chime flag. It also
                    // picks which table names the low seven bits, so the flag must be extracted
                    // before the table lookup.
                    ParameterIndex = "[7:7]";
                    byte tPktByte = (byte)((pktByte2 >> 7) & 0x01);
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Chime, tPktByte, tPktByte, "Chime: " + tPktByte.ToString(), ByteInd.B1, ParameterIndex));

                    ParameterIndex = "[6:0]";
                    byte tPktByte2 = (byte)((pktByte2) & 0x7F);
                    string parameterVal = "Unknown";
                    // With the flag clear, values 0 to 5 have names, 6 to 123 are reserved and 124
                    // to 127 are implementation specific. For example 0x02 gives "Bad Alignment".
                    // With the flag set, only 0 has a name, so 0x80 gives "No Reason".
                    if (tPktByte == 0)
                    {
                        if (tPktByte2 == 0) parameterVal = "Chime evaluation in progress";
                        else if (tPktByte2 == 1) parameterVal = "No Reason";
                        else if (tPktByte2 == 2) parameterVal = "Bad Alignment";
                        else if (tPktByte2 == 3) parameterVal = "Underpowered Brick";
                        else if (tPktByte2 == 4) parameterVal = "Foriegn Object Detected";
                        else if (tPktByte2 == 5) parameterVal = "Authentication Failure";
                        else if (tPktByte2 >= 6 && tPktByte2 <= 123) parameterVal = "Reserved";
                        else if (tPktByte2 >= 124 && tPktByte2 <= 127) parameterVal = "Implementation Specific No Chime Parameter";
                    }
                    else if (tPktByte == 1)
                    {
                        if (tPktByte2 == 0) parameterVal = "No Reason";
                        else if (tPktByte2 >= 1 && tPktByte2 <= 123) parameterVal = "Reserved";
                        else if (tPktByte2 >= 124 && tPktByte2 <= 127) parameterVal = "Implementation Specific Chime Parameter";
                    }

                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.parameter, tPktByte2, tPktByte2, "Parameter: " + parameterVal, ByteInd.B1, ParameterIndex));

                }
                else if (pktByte == 243)
                {
                    ParameterIndex = "[7:0]";
                    // The raw byte goes into the element as an int and as a double. Only the text
                    // is scaled by 0.1, so for example 25 displays as "Load Power: 2.5".
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Load_Power_low, (int)pktByte2, (double)pktByte2, "Load Power: "+(pktByte2 * 0.1).ToString(), ByteInd.B1, ParameterIndex));
                }
                else if (pktByte == 244)
                {
                    ParameterIndex = "[7:0]";
                    // Same 0.1 text scaling as code 243, under the high-load enum member. The byte
                    // is widened implicitly for the second value slot.
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Load_Power_High, (int)pktByte2, pktByte2, "Load Power: "+(pktByte2 * 0.1).ToString(), ByteInd.B1, ParameterIndex));
                }
                else if (pktByte == 245)
                {
                    ParameterIndex = "[7:0]";
                    // Code 245 uses the same 0.1 text scaling on the whole parameter byte.
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_Ping_Delay_Value_Low, (int)pktByte2, pktByte2, "Cloak Ping Delay: "+(pktByte2 * 0.1).ToString(), ByteInd.B1, ParameterIndex));
                }
                else if (pktByte == 246)
                {
                    // Code 246 marks bits 7..1 as reserved, and bit 0 alone picks the profile
                    // text. For example 0x01 gives "Low-K power profile".
                    ParameterIndex = "[7:1]";
                    byte tPktByte = (byte)((pktByte2 >> 1) & 0x7F);
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, tPktByte, tPktByte, "Reserved", ByteInd.B1, ParameterIndex));

                    ParameterIndex = "[0:0]";
                    tPktByte = (byte)((pktByte2) & 0x01);
                    string parameterVal = "Unknown";
                    if (tPktByte == 0) parameterVal = "Default Profile Selected";
                    else if (tPktByte == 1) parameterVal = "Low-K power profile";
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Profile, tPktByte, tPktByte, parameterVal, ByteInd.B1, ParameterIndex));

                }
                else if (pktByte == 247)
                {
                    // Code 247 keeps only the low two bits and scales them by 0.1 in the text. The
                    // displayed value is therefore at most a few tenths; for example 2 shows
                    // "Cloak Delay: 0.2".
                    ParameterIndex = "[7:2]";
                    byte tPktByte = (byte)((pktByte2 >> 2) & 0x3F);
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, tPktByte, tPktByte, "Reserved", ByteInd.B1, ParameterIndex));

                    ParameterIndex = "[1:0]";
                    tPktByte = (byte)((pktByte2) & 0x03);
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_Delay, tPktByte, tPktByte, "Cloak Delay: "+(tPktByte * 0.1).ToString(), ByteInd.B1, ParameterIndex));

                }
                else if (pktByte == 248)
                {
                    // Code 248 multiplies the low nibble by 100 with integer arithmetic. For
                    // example a parameter byte of 0x05 shows "Cloak Detect Ping Value: 500", and
                    // the maximum nibble 15 shows 1500.
                    ParameterIndex = "[7:4]";
                    byte tPktByte = (byte)((pktByte2 >> 4) & 0x0F);
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, tPktByte, tPktByte, "Reserved", ByteInd.B1, ParameterIndex));

                    ParameterIndex = "[3:0]";
                    tPktByte = (byte)((pktByte2) & 0x0F);                    
                    iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Cloak_Detect_Ping_Value, tPktByte, tPktByte, "Cloak Detect Ping Value: "+(tPktByte*100).ToString(), ByteInd.B1, ParameterIndex));
                }
            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs three bytes. List byte 1 is stored with its real value, but its text is the fixed
        /// string "0x00". List byte 2 splits into three reserved bits and a 5-bit selector naming
        /// the requested item.
        /// </summary>
        public List<QIMsgElement> GetRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string ParameterIndex = "[7:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, qIMsg.PktByteList[1], qIMsg.PktByteList[1], "0x00", ByteInd.B0, ParameterIndex));

                byte pktByte = qIMsg.PktByteList[2];
                ParameterIndex = "[7:5]";
                byte bitVal = (byte)((pktByte >> 5) & 0x07);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved", ByteInd.B1, ParameterIndex));

                ParameterIndex = "[4:0]";
                bitVal = (byte)((pktByte) & 0x1F);
                string parameterVal = "Unknown";
                // All 32 selector values are covered. Values 0 and 2 to 8 have names, and 1 and 9
                // to 31 read "Reserved". For example byte 0x26 has low bits 6, which gives
                // "parameter: PTx Charge Status".
                if (bitVal == 0) parameterVal = "PTx Extended Identification";
                else if (bitVal == 1) parameterVal = "Reserved";
                else if (bitVal == 2) parameterVal = "PTx Inverter Voltage";
                else if (bitVal == 3) parameterVal = "PTx Power Loss Accounting";
                else if (bitVal == 4) parameterVal = "PTx Extended Capabilities";
                else if (bitVal == 5) parameterVal = "PTx Regulation Control Status";
                else if (bitVal == 6) parameterVal = "PTx Charge Status";
                else if (bitVal == 7) parameterVal = "PTx Estimated K";
                else if (bitVal == 8) parameterVal = "PTx Chime Support Parameters v1";
                else if (bitVal >= 9 && bitVal <= 31) parameterVal = "Reserved";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.parameter, bitVal, bitVal, "parameter: " + parameterVal, ByteInd.B1, ParameterIndex));
            }

            return iQIMsgElements;
        }

        /// <summary>
        /// Two bytes are combined big-endian into a 16-bit bitmask, where bit n stands for stream
        /// number n. For example 0x00 and 0x04 set bit 2, which is "HID Stream". A zero mask is
        /// shown as "None".
        /// </summary>
        public List<QIMsgElement> EnabledDataStreamsPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte = qIMsg.PktByteList[1];
                // The first payload byte is the high half of the mask, so the byte order on the
                // wire maps straight onto the bit numbers used below.
                UInt32 intVal = ((UInt32)pktByte << 8) | qIMsg.PktByteList[2];
                string parameterVal = "";
                // Scans bits from low to high, so names appear in ascending bit order joined by ",
                // ". Every bit from 3 upward maps to the same text, so a mask of 0x0018 lists
                // "Reserved for further use" twice.
                for (int bit = 0; bit < 16; bit++)
                {
                    if ((intVal & (1u << bit)) == 0) continue;
                    string name;
                    if (bit == 0) name = "Configuration Stream";
                    else if (bit == 1) name = "Reserved for Qi Authentication";
                    else if (bit == 2) name = "HID Stream";
                    else name = "Reserved for further use";
                    parameterVal += (parameterVal.Length > 0 ? ", " : "") + name;
                }
                if (parameterVal.Length == 0) parameterVal = "None";
                // The mask is stored as both an int and a uint. The text shows the names, not the
                // number.
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Streams_Bitmask, (int)intVal, intVal, ("Streams Bitmask: " + parameterVal), ByteInd.B0_B1, ParameterIndex));
            }

            return iQIMsgElements;
        }

        /// <summary>
        /// Needs four bytes. List byte 1 is stored raw with the fixed text "00". Byte 2 gives a
        /// reserved nibble and a stream number, and byte 3 gives the response type. The three reads
        /// depend on the Count &gt; 3 guard.
        /// </summary>
        public List<QIMsgElement> Simultaneous_Data_Stream_ResponsePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte = qIMsg.PktByteList[1];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, pktByte, pktByte, "00", ByteInd.B0, ParameterIndex));

                ParameterIndex = "[7:4]";
                pktByte = qIMsg.PktByteList[2];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved: " + bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                string stringVal = "Unknown";
                // The low nibble is always 0 to 15, so it always gets a name. For example 0x02
                // gives "Stream Number: HID Stream".
                if (bitVal == 0) stringVal = "Configuration Stream";
                else if (bitVal == 1) stringVal = "Reserved for Qi Authentication";
                else if (bitVal == 2) stringVal = "HID Stream";
                else if (bitVal >= 3 && bitVal <= 15) stringVal = "Reserved for further use";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Stream_Number, (int)bitVal, bitVal, ("Stream Number: " + stringVal), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[7:0]";
                pktByte = qIMsg.PktByteList[3];
                stringVal = "Unknown";
                // Every byte value falls into one branch, since 4 to 255 read "RESERVED". For
                // example 3 gives "Type: ERR_CRC".
                if (pktByte == 0) stringVal = "ACK";
                else if (pktByte == 1) stringVal = "UNEXPECTED";
                else if (pktByte == 2) stringVal = "ERR_BUSY";
                else if (pktByte == 3) stringVal = "ERR_CRC";
                else if (pktByte >= 4 && pktByte <= 255) stringVal = "RESERVED";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Type, pktByte, pktByte, "Type: " + stringVal, ByteInd.B2, ParameterIndex));

            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Emits list bytes 1, 2 and 3 unchanged as three 8-bit fields: a passthrough byte, a
        /// counter and a data byte. All three share the "[7:0]" range string. It needs four bytes.
        /// </summary>
        public List<QIMsgElement> Ping_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte = qIMsg.PktByteList[1];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, pktByte, pktByte, pktByte.ToString(), ByteInd.B0, ParameterIndex));

                pktByte = qIMsg.PktByteList[2];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Counter, pktByte, pktByte, "Packet count: " + pktByte.ToString(), ByteInd.B1, ParameterIndex));

                pktByte = qIMsg.PktByteList[3];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Data, pktByte, pktByte, "Data: " + pktByte.ToString(), ByteInd.B2, ParameterIndex));
            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs five bytes. List byte 1 carries a 4-bit field, a single bit and a 3-bit request
        /// type. Byte 2 carries a reserved nibble and a stream number. Bytes 3 and 4 form a 16-bit
        /// big-endian parameter code.
        /// </summary>
        public List<QIMsgElement> Simultaneous_Auxiliary_Data_Control_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 4)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qIMsg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[3:3]";
                bitVal = (byte)((pktByte >> 3) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[2:0]";
                string stringVal = "Unknown";
                bitVal = (byte)((pktByte) & 0x07);
                // All eight 3-bit values have a name. For example byte 0x04 has a low field of 4,
                // which gives "Request Type: Open data transport".
                if (bitVal == 0) stringVal = "Reset all incoming and outgoing data transports";
                else if (bitVal == 1) stringVal = "Reset incoming and outgoing data transport for stream";
                else if (bitVal == 2) stringVal = "Close and abort data transport";
                else if (bitVal == 3) stringVal = "Close and complete data transport";
                else if (bitVal == 4) stringVal = "Open data transport";
                else if (bitVal == 5 || bitVal == 6) stringVal = "Reserved";
                else if (bitVal == 7) stringVal = "Test Mode: Close and loopback";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, bitVal, bitVal, "Request Type: " + stringVal, ByteInd.B0, ParameterIndex));

                ParameterIndex = "[7:4]";
                pktByte = qIMsg.PktByteList[2];
                bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved: " + bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                stringVal = "Unknown";
                if (bitVal == 0) stringVal = "Configuration Stream";
                else if (bitVal == 1) stringVal = "Reserved for Qi Authentication";
                else if (bitVal == 2) stringVal = "HID Stream";
                else if (bitVal >= 3 && bitVal <= 15) stringVal = "Reserved for further use";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Stream_Number, bitVal, bitVal, ("Stream Number: " + stringVal), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[7:0]";
                stringVal = "Reserved";
                pktByte = qIMsg.PktByteList[3];
                // Only codes 2, 3 and 4 get names. Every other 16-bit value keeps the "Reserved"
                // start text, so for example bytes 0x00 and 0x04 give "Parameter: Transfer size in
                // bytes". The number itself is not shown in the text.
                UInt32 intVal = ((UInt32)pktByte << 8) | qIMsg.PktByteList[4];
                if (intVal == 2) stringVal = "Abort Reason";
                else if (intVal == 3) stringVal = "CRC-16 computed on the payload";
                else if (intVal == 4) stringVal = "Transfer size in bytes";

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.parameter, (int)intVal, intVal, ("Parameter: " + stringVal), ByteInd.B2_B3, ParameterIndex));

            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs six bytes. List byte 1 splits into a top 3-bit field, shown as a fixed "0", and a
        /// 5-bit report id. Bytes 2 to 5 form one 32-bit big-endian data word.
        /// </summary>
        public List<QIMsgElement> ReportPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string ParameterIndex = "[7:5]";
                byte pktByte = qIMsg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 5) & 0x07);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, "0", ByteInd.B0, ParameterIndex));

                ParameterIndex = "[4:0]";
                bitVal = (byte)((pktByte) & 0x1F);
                string parameterVal = "Unknown";
                // Only report id 2 gets a name. Every other 5-bit value matches the first
                // condition and reads "Reserved".
                if (bitVal <= 1 || (bitVal >= 3 && bitVal <= 31)) parameterVal = "Reserved";
                else if (bitVal == 2) parameterVal = "Receiver Identification";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Report_ID, bitVal, bitVal, "Report: " + parameterVal, ByteInd.B0, ParameterIndex));
                ParameterIndex = "[7:0]";
                // The most significant byte comes first. For example 0x00, 0x00, 0x01 and 0x00
                // give 256.
                UInt32 intVal = ((UInt32)qIMsg.PktByteList[2] << 24) | ((UInt32)qIMsg.PktByteList[3] << 16) | ((UInt32)qIMsg.PktByteList[4] << 8) | qIMsg.PktByteList[5];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Report_Data, (int)intVal, intVal, "Report Data: " + intVal.ToString(), ByteInd.B1_B4, ParameterIndex));

            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs six bytes. The two fields of list byte 1 are stored with the fixed texts "0" and
        /// "2" whatever their values. Byte 2 gives an R bit and the top seven identifier bits. Byte
        /// 3 is the middle of the identifier, and byte 4 is split between the identifier and a
        /// reserved field that also uses byte 5.
        /// </summary>
        public List<QIMsgElement> Report_ReceiverIdentification_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string ParameterIndex = "[7:5]";
                byte pktByte = qIMsg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 5) & 0x07);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, "0", ByteInd.B0, ParameterIndex));

                ParameterIndex = "[4:0]";
                bitVal = (byte)((pktByte) & 0x1F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, "2", ByteInd.B0, ParameterIndex));

                ParameterIndex = "[7:7]";
                byte pktByte7 = qIMsg.PktByteList[2];
                byte bitVal1 = (byte)((pktByte7 >> 7) & 0x01);
                // Both parts of list byte 2 are taken here. bitVal2 holds the low seven bits for
                // the identifier built below.
                byte bitVal2 = (byte)((pktByte7) & 0x7F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal1, bitVal1, "R: " + bitVal1.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[6:0]";
                // List byte 4 supplies the top five bits for the identifier and, later, the low
                // three bits for the reserved field.
                byte pktByte6 = qIMsg.PktByteList[4];
                bitVal1 = (byte)((pktByte6 >> 3) & 0x1f);

                // Combines the low 7 bits of B1 shifted by 13, B2 shifted by 5, and the top 5 bits
                // of B3. For example B1=0x00, B2=0x01, B3=0x18 gives 32|3 = 35.
                UInt32 intVal = ((UInt32)bitVal2 << 13) | ((UInt32)qIMsg.PktByteList[3] << 5) | bitVal1;
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Random_Identifier, (int)intVal, intVal, "Random Identifier value: " + intVal.ToString(), ByteInd.B1_B3, ParameterIndex));

                ParameterIndex = "[7:0]";
                byte pktByte5 = (byte)((pktByte6) & 0x07);
                // ORs the low three bits of list byte 4 with byte 5 directly, with no shift. For
                // example 0x05 and 0x10 give 0x15, which is 21.
                Int32 intVal2 = pktByte5 | qIMsg.PktByteList[5];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, intVal2, intVal2, "Reserved: " + intVal2.ToString(), ByteInd.B3_B4, ParameterIndex));

            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Reads three 16-bit big-endian values from list bytes 1–2, 3–4 and 5–6, so it needs seven
        /// bytes. No scaling is applied, and each text shows the raw integer. For example 0x13 and
        /// 0x88 give 5000.
        /// </summary>
        public List<QIMsgElement> PowerLossAccounting_PacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 6)
            {
                string ParameterIndex = "[7:0]";
                int intVal = ((int)qIMsg.PktByteList[1] << 8) | qIMsg.PktByteList[2];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, intVal, intVal, "Estimated Received Power value: " + intVal.ToString(), ByteInd.B0_B1, ParameterIndex));

                intVal = ((int)qIMsg.PktByteList[3] << 8) | qIMsg.PktByteList[4];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PRECT, intVal, intVal, "Power at Rectifier: " + intVal.ToString(), ByteInd.B2_B3, ParameterIndex));

                intVal = ((int)qIMsg.PktByteList[5] << 8) | qIMsg.PktByteList[6];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.VRECT, intVal, intVal, "Vrect: " + intVal.ToString(), ByteInd.B4_B5, ParameterIndex));

            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Same pattern as the previous method with four big-endian pairs from list bytes 1 to 8,
        /// so it needs nine bytes. The fourth pair is emitted as a reserved field.
        /// </summary>
        public List<QIMsgElement> PowerLossAccounting_ExtendedPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                string ParameterIndex = "[7:0]";
                int intVal = ((int)qIMsg.PktByteList[1] << 8) | qIMsg.PktByteList[2];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM, intVal, intVal, "Alpha FM: " + intVal.ToString(), ByteInd.B0_B1, ParameterIndex));

                intVal = ((int)qIMsg.PktByteList[3] << 8) | qIMsg.PktByteList[4];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM_DC, intVal, intVal, "Alpha_FM_DC: " + intVal.ToString(), ByteInd.B2_B3, ParameterIndex));

                intVal = ((int)qIMsg.PktByteList[5] << 8) | qIMsg.PktByteList[6];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.g_coil_TX, intVal, intVal, "g_coil_TX: " + intVal.ToString(), ByteInd.B4_B5, ParameterIndex));

                intVal = ((int)qIMsg.PktByteList[7] << 8) | qIMsg.PktByteList[8];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, intVal, intVal, "Reserved: " + intVal.ToString(), ByteInd.B6_B7, ParameterIndex));


            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs nine bytes. It emits the selector byte, five flag or reserved fields from list
        /// byte 2, the fields of byte 3 together with a 12-bit value spanning bytes 3 and 4, and
        /// then bytes 5 to 8 as single 8-bit values.
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count >8)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte = qIMsg.PktByteList[1];
                byte bitVal = (byte)((pktByte) & 0xFF);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.XID_Selector, bitVal, bitVal, "XID Selector: "+bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[7:7]";
                pktByte = qIMsg.PktByteList[2];
                // Bits 7, 6, 5 and 4 of list byte 2 each become one element, and the low nibble
                // becomes another reserved element.
                bitVal = (byte)((pktByte >> 7) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Restricted, bitVal, bitVal, "Restricted MPP: " + bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[6:6]";
                bitVal = (byte)((pktByte >> 6) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, "R: " + bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[5:5]";
                bitVal = (byte)((pktByte >> 5) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Chime, bitVal, bitVal, "Chime: " + bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[4:4]";
                bitVal = (byte)((pktByte >> 4) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved: " + bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte ) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved: " + bitVal.ToString(), ByteInd.B1, ParameterIndex));

                pktByte = qIMsg.PktByteList[3];
                ParameterIndex = "[7:6]";
                bitVal = (byte)((pktByte >> 6) & 0x03);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Preferred_Frequency, bitVal, bitVal, "Preferred Frequency: " + bitVal.ToString(), ByteInd.B2, ParameterIndex));

              
                ParameterIndex = "[5:4]";
                // Only mask values 0 and 1 get a name, so 2 and 3 display "Frequency Mask:
                // Unknown".
                bitVal = (byte)((pktByte >> 4) & 0x03);
                string stringVal = "Unknown";
                if (bitVal == 1) stringVal = "Reserved";
                else if (bitVal == 0) stringVal = "360Hz supported";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Freq_Mask, bitVal, bitVal, "Frequency Mask: " + stringVal, ByteInd.B2, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                // The low nibble of list byte 3 must be taken into bitVal before pktByte is
                // overwritten with byte 4. Swapping these two lines would build the 12-bit value
                // from the wrong byte.
                pktByte = qIMsg.PktByteList[4];
                // The low nibble of B2 is shifted left by 8 and OR-ed with B3, forming a 12-bit
                // value. The display multiplies by 0.02 and shows at
                // most two decimals. For example a nibble of 0 and B3=250 shows "5".
                int intVal = (bitVal << 8) | (pktByte);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.VRECT, intVal, intVal, "VRECT: " + (intVal * 0.02).ToString("#0.##"), ByteInd.B2_B3, ParameterIndex));

                ParameterIndex = "[7:0]";
                pktByte = qIMsg.PktByteList[5];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha0_Rx, pktByte, pktByte, "Alpha0 Rx: " + pktByte.ToString(), ByteInd.B4, ParameterIndex));

                pktByte = qIMsg.PktByteList[6];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha1_Rx, pktByte, pktByte, "Alpha1 Rx: " + pktByte.ToString(), ByteInd.B5, ParameterIndex));

                pktByte = qIMsg.PktByteList[7];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Alpha_k_Rx, pktByte, pktByte, "Alpha-Kth Rx: " + pktByte.ToString(), ByteInd.B6, ParameterIndex));

                pktByte = qIMsg.PktByteList[8];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, pktByte, pktByte, "Reserved: " + pktByte.ToString(), ByteInd.B7, ParameterIndex));
            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs nine bytes. Each of list bytes 1 to 8 is split into its bit fields: a family
        /// nibble, battery and tethered flags, a minimum charge level, frequency fields, data
        /// stream counts, and NFC and dual-role flags. Each field becomes its own element, and
        /// reserved bits are emitted as well.
        /// </summary>
        public List<QIMsgElement> PowerReceiverCapabilitiesPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte = qIMsg.PktByteList[1];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, pktByte, pktByte, "0: " + pktByte.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[7:4]";
                pktByte = qIMsg.PktByteList[2];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved: " + bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Family_Collection, bitVal, bitVal, "MPP Receiver Family Collection: " + bitVal.ToString(), ByteInd.B1, ParameterIndex));

                pktByte = qIMsg.PktByteList[3];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, pktByte, pktByte, "Reserved: " + bitVal.ToString(), ByteInd.B2, ParameterIndex));

                ParameterIndex = "[7:7]";
                pktByte = qIMsg.PktByteList[4];
                bitVal = (byte)((pktByte >> 7) & 0x01);
                string stringVal = "";
                // Bit 7 of list byte 4 picks one of two fixed texts, so no value is left
                // unlabelled.
                if (bitVal == 1) stringVal = "Device has battery";
                else stringVal = "Device don't have battery";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Battery, bitVal, bitVal, "Battery: " + stringVal, ByteInd.B3, ParameterIndex));

                ParameterIndex = "[6:6]";
                bitVal = (byte)((pktByte >> 6) & 0x01);
                if (bitVal == 1) stringVal = "Connected to wired power source";
                else stringVal = "Not Connected to wired power source";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Tethered, bitVal, bitVal,stringVal, ByteInd.B3, ParameterIndex));

                ParameterIndex = "[5:4]";
                bitVal = (byte)((pktByte >> 4) & 0x03);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved: " + bitVal.ToString(), ByteInd.B3, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                // The low nibble is multiplied by 0.5 and formatted with "#0.##". For example 5
                // shows "2.5" and 15 shows "7.5", while the raw nibble stays in both value slots.
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.MinimumChargingPowerLevel, bitVal, (int)bitVal, "Minimum charge level: " + (bitVal * 0.5).ToString("#0.##"), ByteInd.B3, ParameterIndex));

                pktByte = qIMsg.PktByteList[5];
                ParameterIndex = "[7:6]";
                bitVal = (byte)((pktByte >> 6) & 0x03);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.MPP_Ref_Design, bitVal, bitVal, "MPP Ref Design: " + bitVal.ToString(), ByteInd.B4, ParameterIndex));

                ParameterIndex = "[5:5]";
                bitVal = (byte)((pktByte >> 5) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, "R: " + bitVal.ToString(), ByteInd.B4, ParameterIndex));

                ParameterIndex = "[4:3]";
                bitVal = (byte)((pktByte >> 3) & 0x07);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Preferred_Frequency, bitVal, bitVal, "Preferred Frequency: " + bitVal.ToString(), ByteInd.B4, ParameterIndex));

                ParameterIndex = "[2:2]";
                bitVal = (byte)((pktByte >> 2) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, "R: " + bitVal.ToString(), ByteInd.B4, ParameterIndex));

                ParameterIndex = "[0:1]";
                bitVal = (byte)((pktByte) & 0x03);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Freq_Mask, bitVal, bitVal, "Frequecy Mask: " + bitVal.ToString(), ByteInd.B4, ParameterIndex));

                pktByte = qIMsg.PktByteList[6];
                // The top three bits of list byte 5 are shown as a plain count with no lookup. For
                // example 0x60 shows 3.
                bitVal = (byte)((pktByte >> 5) & 0x07);
                ParameterIndex = "[7:5]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Concurrent_Data_Streams, bitVal, bitVal, "No of concurrent data stream PRx supports: " +bitVal.ToString(), ByteInd.B5, ParameterIndex));

                bitVal = (byte)((pktByte >> 2) & 0x07);
                ParameterIndex = "[4:2]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DataStream_BufferSize, bitVal, bitVal, "Buffer size: " + bitVal.ToString(), ByteInd.B5, ParameterIndex));

                bitVal = (byte)((pktByte) & 0x03);
                ParameterIndex = "[1:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal,"Reserved: " + bitVal.ToString(), ByteInd.B5, ParameterIndex));

                pktByte = qIMsg.PktByteList[7];
                // Bits 7 and 6 of list byte 7 each map to "Yes" or "No". The remaining six bits
                // are emitted as reserved.
                bitVal = (byte)((pktByte >> 7) & 0x01);
                ParameterIndex = "[7:7]";
                if (bitVal == 1) stringVal = "Yes";
                else stringVal = "No";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NFC_Tag, bitVal, bitVal, "Device has NFC Tag: " + stringVal, ByteInd.B6, ParameterIndex));

                bitVal = (byte)((pktByte >> 6) & 0x01);
                ParameterIndex = "[6:6]";
                if (bitVal == 1) stringVal = "Yes";
                else stringVal = "No";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Dual_Role, bitVal, bitVal, "Dual Role support: "  +stringVal, ByteInd.B6, ParameterIndex));

                bitVal = (byte)((pktByte) & 0x3F);
                ParameterIndex = "[5:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved: " + bitVal.ToString(), ByteInd.B6, ParameterIndex));

                pktByte = qIMsg.PktByteList[8];
                ParameterIndex = "[7:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, pktByte, pktByte, "Reserved: " + pktByte.ToString(), ByteInd.B7, ParameterIndex));

            }
            return iQIMsgElements;
        }

        #endregion


        #region MPP_DecoderPkt_PTx
        /// <summary>
        /// Same layout as EndOFPowerDecode, but with its own reason table and no "Reason: " prefix.
        /// Values 0 to 4 have names, and 1 and 5 to 15 read "Reserved". Every nibble is labelled,
        /// and at least two bytes are needed.
        /// </summary>
        public List<QIMsgElement> EndOFPower_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qi_Msg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                string riasonVal = "Unknown";
                if (bitVal == 0) riasonVal = "Generic";
                else if (bitVal == 1) riasonVal = "Reserved";
                else if (bitVal == 2) riasonVal = "Thermally Constrained";
                else if (bitVal == 3) riasonVal = "Insufficient Power";
                else if (bitVal == 4) riasonVal = "Coex Mitigation";
                else if (bitVal >= 5 && bitVal <= 15) riasonVal = "Reserved";

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reason, bitVal, bitVal, riasonVal, ByteInd.B0, ParameterIndex));
            }
            return iQIMsgElements;
        }


        /// <summary>
        /// Splits list byte 1 like PowerRoleSwapRequest_Decode. The value-2 text differs and no
        /// prefix is added. All sixteen nibble values are labelled.
        /// </summary>
        public List<QIMsgElement> PRSwap_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qi_Msg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);

                string parameterVal = "Unknown";
                if (bitVal == 0) parameterVal = "Generic";
                else if (bitVal == 1) parameterVal = "User Forced";
                else if (bitVal == 2) parameterVal = "Insufficent power capabilities";
                else if (bitVal >= 3 && bitVal <= 15) parameterVal = "Reserved";

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.parameter, bitVal, bitVal, parameterVal, ByteInd.B0, ParameterIndex));
            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Reads a status from the low nibble of list byte 1. Values 0 to 3 have names and 4 to 15
        /// read "Reserved". For example 0x01 gives "Reached maximum allocated power".
        /// </summary>
        public List<QIMsgElement> RegulationControlStatus_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qi_Msg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                string parameterVal = "Unknown";
                if (bitVal == 0) parameterVal = "Normal Operation";
                else if (bitVal == 1) parameterVal = "Reached maximum allocated power";
                else if (bitVal == 2) parameterVal = "System protections enabled";
                else if (bitVal == 3) parameterVal = "Reached maximum supported voltage";
                else if (bitVal >= 4 && bitVal <= 15) parameterVal = "Reserved";

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Status, bitVal, bitVal, parameterVal, ByteInd.B0, ParameterIndex));
            }
            return iQIMsgElements;

        }

        /// <summary>
        /// Splits list byte 1 into a high nibble, three reserved bits 3..1, and bit 0 as the
        /// maximum-voltage flag. For example 0x01 gives "Voltage reached maximum level", and 0x00
        /// gives the not-reached text.
        /// </summary>
        public List<QIMsgElement> VoltageControlStatus_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qi_Msg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                bitVal = (byte)((pktByte >> 1) & 0x07);
                ParameterIndex = "[3:1]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                bitVal = (byte)((pktByte) & 0x01);
                string parameterVal = "";
                ParameterIndex = "[0:0]";
                if (bitVal == 1) parameterVal = "Voltage reached maximum level";
                else if (bitVal == 0) parameterVal = "Voltage is not reached to the maximum level";

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Max, bitVal, bitVal, parameterVal, ByteInd.B0, ParameterIndex));
            }
            return iQIMsgElements;

        }

        /// <summary>
        /// The top bit of list byte 1 is passed through. The low seven bits carry the charge
        /// status, where 0 to 100 is a level, 101 to 125 are reserved, and 126 and 127 are special
        /// cases. For example 0x4B gives "Battery Charge level: 75".
        /// </summary>
        public List<QIMsgElement> ChargeStatus_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string ParameterIndex = "[7:7]";
                byte pktByte = qi_Msg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 7) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                bitVal = (byte)((pktByte) & 0x7F);
                ParameterIndex = "[6:0]";
                string parameterVal = "Unknown";
                if (bitVal >= 0 && bitVal <= 100) parameterVal = "Battery Charge level: " + bitVal.ToString();
                else if (bitVal >= 101 && bitVal <= 125) parameterVal = "Reserved";
                else if (bitVal == 126) parameterVal = "Battery level is temporarily not available";
                else if (bitVal == 127) parameterVal = "Device does not have a battery";

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Charger_Status_Value, bitVal, bitVal, parameterVal, ByteInd.B0, ParameterIndex));
            }

            return iQIMsgElements;
        }

        /// <summary>
        /// Needs three bytes. The selector in the low five bits of list byte 2 names values 0 to 4
        /// only, so 5 to 31 display "Unknown". For example 0x03 gives "PRx Charge Status".
        /// </summary>
        public List<QIMsgElement> GetRequest_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 2)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte = qi_Msg.PktByteList[1];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, pktByte, pktByte, pktByte.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[7:5]";
                pktByte = qi_Msg.PktByteList[2];
                byte bitVal = (byte)((pktByte >> 5) & 0x07);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[4:0]";

                bitVal = (byte)((pktByte) & 0x1F);
                string parameterVal = "Unknown";
                if (bitVal == 0) parameterVal = "Reserved";
                else if (bitVal == 1) parameterVal = "Power Loss Accounting Parameters";
                else if (bitVal == 2) parameterVal = "Receiver Identification";
                else if (bitVal == 3) parameterVal = "PRx Charge Status";
                else if (bitVal == 4) parameterVal = "PRx Enabled Data Streams";

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.parameter, bitVal, bitVal, parameterVal, ByteInd.B1, ParameterIndex));

            }
            return iQIMsgElements;
        }


        /// <summary>
        /// Stores the big-endian 16-bit mask from list bytes 1 and 2 without expanding it into
        /// names. The label and number are joined with no separator, so 0x00 and 0x04 display
        /// "Supported streams bitmask4".
        /// </summary>
        public List<QIMsgElement> EnabledDataStreams_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 2)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte1 = qi_Msg.PktByteList[1];
                byte pktByte2 = qi_Msg.PktByteList[2];

                UInt32 intVal = ((UInt32)pktByte1 << 8) | pktByte2;
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Streams_Bitmask, (int)intVal, intVal, "Supported streams bitmask" + intVal.ToString(), ByteInd.B0_B1, ParameterIndex));

            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs four bytes. List byte 1 is passed through, the top two bits of byte 2 are
        /// reserved, and the remaining bits with byte 3 form the voltage value shown as a bare
        /// number.
        /// </summary>
        public List<QIMsgElement> InvertorVoltage_PTx_Decode(QIMsg qi_Msg)
        {

            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte = qi_Msg.PktByteList[1];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, pktByte, pktByte, pktByte.ToString(), ByteInd.B0, ParameterIndex));
             
                
                ParameterIndex = "[7:6]";
                pktByte = qi_Msg.PktByteList[2];
                byte bitVal = (byte)((pktByte >> 6) & 0x03);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));
               
                ParameterIndex = "[5:0]";
                bitVal = (byte)((pktByte) & 0x3F);
                byte pktByte3 = qi_Msg.PktByteList[3];
                // The low 6 bits of B1 are shifted by 8 and OR-ed with B2, forming a 14-bit
                // value. For example a 6-bit value of 2 and B2=10 give 512|10 =
                // 522. No unit scaling is applied.
                UInt32 intVal = ((UInt32)bitVal << 8) | pktByte3;
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Vinv, (int)intVal, intVal, intVal.ToString(), ByteInd.B1_B2, ParameterIndex));
                
            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Same layout as Simultaneous_Data_Stream_ResponsePacketDecode, but the texts carry no
        /// label prefix. It needs four bytes.
        /// </summary>
        public List<QIMsgElement> SDSR_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string ParameterIndex = "[7:0]";
                byte pktByte = qi_Msg.PktByteList[1];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, pktByte, pktByte, pktByte.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[7:4]";
                pktByte = qi_Msg.PktByteList[2];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                string parameterVal = "Unknown";
                if (bitVal == 0) parameterVal = "Configuration stream";
                else if (bitVal == 1) parameterVal = "Reserved for Qi Authentication";
                else if (bitVal == 2) parameterVal = "HID Stream";
                else if (bitVal >= 3 && bitVal <= 15) parameterVal = "Reserved";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Stream_Number, bitVal, bitVal, parameterVal, ByteInd.B1, ParameterIndex));


                ParameterIndex = "[7:0]";
                pktByte = qi_Msg.PktByteList[3];
                // parameterVal is not reset before this chain. Every byte value 0 to 255 hits one
                // branch, though, so the stream text is always overwritten.
                if (pktByte == 0) parameterVal = "ACK";
                else if (pktByte == 1) parameterVal = "Unexpected";
                else if (pktByte == 2) parameterVal = "ERR_Busy";
                else if (pktByte == 3) parameterVal = "ERR_CRC";
                else if (pktByte >= 4 && pktByte <= 255) parameterVal = "Reserved";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Type, pktByte, pktByte, parameterVal, ByteInd.B2, ParameterIndex));
            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Estimated K. The low nibble of B1 is shifted by 8 and OR-ed with B2, forming a 12-bit
        /// value. For example a nibble of 1 and B2=0x05 give 0x105, which is
        /// 261.
        /// </summary>
        public List<QIMsgElement> Estimated_KEST_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            // The guard ensures list index 3 exists, since the 12-bit value takes its low byte
            // from there.
            if (qi_Msg.PktByteList.Count > 3)
            {
                byte pktByte = qi_Msg.PktByteList[1];
                string ParameterIndex = "[7:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, pktByte, pktByte, pktByte.ToString(), ByteInd.B0, ParameterIndex));
                pktByte = qi_Msg.PktByteList[2];
                ParameterIndex = "[7:4]";
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));
                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                UInt32 intVal = ((UInt32)bitVal << 8) | qi_Msg.PktByteList[3];
                // The label and number are joined with no space, so 261 displays "Estimated K
                // value261".
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Estimated_K_Value, (int)intVal, intVal, "Estimated K value" + intVal.ToString(), ByteInd.B1_B2, ParameterIndex));
            }
            return iQIMsgElements;
        }


        /// <summary>
        /// Emits list bytes 1, 2 and 3 unchanged as a passthrough byte, a counter and a data byte.
        /// Each text is only the number. It needs four bytes.
        /// </summary>
        public List<QIMsgElement> Pong_PTx_Decode(QIMsg qi_Msg)
        {

            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                byte pktByte = qi_Msg.PktByteList[1];
                string ParameterIndex = "[7:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, pktByte, pktByte, pktByte.ToString(), ByteInd.B0, ParameterIndex));
                pktByte = qi_Msg.PktByteList[2];
                ParameterIndex = "[7:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Counter, pktByte, pktByte, pktByte.ToString(), ByteInd.B1, ParameterIndex));
                pktByte = qi_Msg.PktByteList[3];
                ParameterIndex = "[7:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Data, pktByte, pktByte, pktByte.ToString(), ByteInd.B2, ParameterIndex));

            }
            return iQIMsgElements;
        }


        /// <summary>
        /// Same field layout as Simultaneous_Auxiliary_Data_Control_PacketDecode. Here the
        /// parameter text appends the numeric code and unnamed codes read "Unknown". For example
        /// bytes 0x00 and 0x03 give "CRC-16 computed on the payload 3".
        /// </summary>
        public List<QIMsgElement> SADC_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 4)
            {
                byte pktByte = qi_Msg.PktByteList[1];
                string ParameterIndex = "[7:4]";
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));
                ParameterIndex = "[3:3]";
                bitVal = (byte)((pktByte >> 3) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));
                ParameterIndex = "[2:0]";
                bitVal = (byte)((pktByte) & 0x07);
                string parameterVal = "";
                // parameterVal starts empty, but all eight 3-bit values have a branch, so the
                // request text is never blank.
                if (bitVal == 0) parameterVal = "Reset all incoming and outgoing data transports";
                else if (bitVal == 1) parameterVal = "Reset incoming and outgoing data transport for stream";
                else if (bitVal == 2) parameterVal = "Close and abort data transport";
                else if (bitVal == 3) parameterVal = "Close and complete data transport";
                else if (bitVal == 4) parameterVal = "Open data transport";
                else if (bitVal == 5 || bitVal == 6) parameterVal = "Reserved";
                else if (bitVal == 7) parameterVal = "Test Mode: Close and loopback";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, bitVal, bitVal, "Request Type: " + parameterVal, ByteInd.B0, ParameterIndex));
                ParameterIndex = "[7:4]";
                pktByte = qi_Msg.PktByteList[2];
                bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));
                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                parameterVal = "Unknown";
                if (bitVal == 0) parameterVal = "Configuration Stream";
                else if (bitVal == 1) parameterVal = "Reserved for Qi Authentication";
                else if (bitVal == 2) parameterVal = "HID Stream";
                else if (bitVal >= 3 && bitVal <= 15) parameterVal = "Reserved";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Stream_Number, bitVal, bitVal, parameterVal, ByteInd.B1, ParameterIndex));

                ParameterIndex = "[7:0]";
                pktByte = qi_Msg.PktByteList[3];
                byte pktByte2 = qi_Msg.PktByteList[4];
                UInt32 intVal = ((UInt32)pktByte << 8) | pktByte2;
                parameterVal = "Unknown";
                if (intVal == 2) parameterVal = "Abort Reason";
                else if (intVal == 3) parameterVal = "CRC-16 computed on the payload";
                else if (intVal == 4) parameterVal = "Transfer size in bytes";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.parameter, (int)intVal, intVal, parameterVal + " " + intVal.ToString(), ByteInd.B2_B3, ParameterIndex));
            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs six bytes. List byte 1 gives a 3-bit field and a 5-bit report id, and bytes 2 to 5
        /// give a 32-bit big-endian data word shown as a bare number.
        /// </summary>
        public List<QIMsgElement> Report_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 5)
            {
                byte pktByte = qi_Msg.PktByteList[1];
                string ParameterIndex = "[7:5]";
                byte bitVal = (byte)((pktByte >> 5) & 0x07);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[4:0]";
                bitVal = (byte)((pktByte) & 0x1F);
                string parameterVal = "Unknown";
                // The first condition takes 0 to 2 and 4 to 31, so 3 is the only id that gets a
                // name.
                if ((bitVal >= 0 && bitVal <= 2) || (bitVal >= 4 && bitVal <= 31)) parameterVal = "Reserved";
                else if (bitVal == 3) parameterVal = "Chime Support Parameters";
                else if (bitVal == 4) parameterVal = "Transfer size in bytes";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Report_ID, bitVal, bitVal, parameterVal, ByteInd.B0, ParameterIndex));
                ParameterIndex = "[7:0]";
                UInt32 intVal = ((UInt32)qi_Msg.PktByteList[2] << 24) | ((UInt32)qi_Msg.PktByteList[3] << 16) | ((UInt32)qi_Msg.PktByteList[4] << 8) | qi_Msg.PktByteList[5];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Report_Data, (int)intVal, intVal, intVal.ToString(), ByteInd.B1_B4, ParameterIndex));
            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs six bytes. List byte 1 is split into two passthrough fields. Bytes 2–3 and 4–5
        /// each yield a reserved nibble and a combined value built from the low nibble and the next
        /// byte.
        /// </summary>
        public List<QIMsgElement> Report_Chime_supp_param_PTx_Decode(QIMsg qi_Msg)
        {

            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 5)
            {
                byte pktByte = qi_Msg.PktByteList[1];
                string ParameterIndex = "[7:5]";
                byte bitVal = (byte)((pktByte >> 5) & 0x07);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));
                ParameterIndex = "[4:0]";
                bitVal = (byte)((pktByte) & 0x1F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));
                ParameterIndex = "[7:4]";
                pktByte = qi_Msg.PktByteList[2];
                bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));
                bitVal = (byte)((pktByte) & 0x0F);
                // The nibble is shifted by only 4 before OR-ing in the full next byte. For example
                // a nibble of 1 and byte 0x05 give 0x10 | 0x05 = 0x15, which is 21.
                UInt32 intVal = ((UInt32)bitVal << 4) | qi_Msg.PktByteList[3];
                ParameterIndex = "[7:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.LLE, (int)intVal, intVal, "Computed LLe" + intVal.ToString(), ByteInd.B1_B2, ParameterIndex));
                pktByte = qi_Msg.PktByteList[4];
                bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));
                bitVal = (byte)((pktByte) & 0x0F);
                // Same combination as the value above, taken from list bytes 4 and 5. For example
                // a nibble of 2 and byte 0x01 give 0x21, which is 33.
                UInt32 intVal2 = ((UInt32)bitVal << 4) | qi_Msg.PktByteList[5];
                ParameterIndex = "[7:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.LLE, (int)intVal2, intVal2, "Available Inverter Power" + intVal2.ToString(), ByteInd.B3_B4, ParameterIndex));
            }
            return iQIMsgElements;
        }

        /// <summary>
        /// Needs ten bytes, because list index 9 is read. Byte 1 gives two nibbles, byte 2 gives a
        /// family code, a design code and a bit, and bytes 3–4 give a reserved word. Bytes 5 to 7
        /// hold a flag and a 20-bit device identifier, and the rest of byte 7 with bytes 8 and 9
        /// forms a 19-bit reserved value.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_Identification_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                byte pktByte = qi_Msg.PktByteList[1];
                string ParameterIndex = "[7:4]";
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));
                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

               ParameterIndex = "[7:3]";
                pktByte = qi_Msg.PktByteList[2];
                // Bits 7..3 of list byte 2 are the family code, bits 2..1 the design code and bit
                // 0 a single flag. For example 0x0B gives 1, 1 and 1.
                bitVal = (byte)((pktByte >> 3) & 0x1F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Family_Collection, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));
                bitVal = (byte)((pktByte >> 1) & 0x03);
                ParameterIndex = "[2:1]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reference_Design, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));
                ParameterIndex = "[0:0]";
                bitVal = (byte)((pktByte) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B1, ParameterIndex));

                ParameterIndex = "[7:0]";
                pktByte = qi_Msg.PktByteList[3];
                UInt32 intVal = ((UInt32)pktByte << 8) | qi_Msg.PktByteList[4];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)intVal, intVal, intVal.ToString(), ByteInd.B2_B3, ParameterIndex));

                ParameterIndex = "[7:7]";
                pktByte = qi_Msg.PktByteList[5];

                bitVal = (byte)((pktByte >> 7) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B4, ParameterIndex));
                ParameterIndex = "[6:0]";
                bitVal = (byte)((pktByte) & 0x7F);
                string parameterVal = "Unknown";
                byte bitVal1 = (byte)((qi_Msg.PktByteList[7] >> 3) & 0x1F);

                // The 20-bit identifier uses the same packing as the receiver's random identifier.
                // For example bytes 0x00, 0x00 and 0xA0 give 0xA0 >> 3 = 20, which displays
                // "Phone". Values 1, 10 and 20 have names, the rest of 0 to 31 read "Reserved",
                // and anything above 31 stays "Unknown".
                UInt32 intVal2 = ((UInt32)bitVal << 13) | ((UInt32)qi_Msg.PktByteList[6] << 5) | bitVal1;
                if (intVal2 == 1) parameterVal = "Stationary";
                else if (intVal2 >= 2 && intVal2 <= 9 || intVal2 >= 11 && intVal2 <= 19 || intVal2 >= 21 && intVal2 <= 31 || intVal2 == 0) parameterVal = "Reserved";
                else if (intVal2 == 10) parameterVal = "Battery Pack";
                else if (intVal2 == 20) parameterVal = "Phone";

                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Device_Identifier, (int)intVal2, intVal2, parameterVal, ByteInd.B4_B6, ParameterIndex));

                ParameterIndex = "[7:0]";
                bitVal1 = (byte)((qi_Msg.PktByteList[7]) & 0x07);
                // The low three bits of list byte 7 become bits 18..16, above bytes 8 and 9. For
                // example 0x01, 0x00 and 0x02 give 65538.
                UInt32 intVal3 = ((UInt32)bitVal1 << 16) | (((UInt32)qi_Msg.PktByteList[8] << 8) | qi_Msg.PktByteList[9]);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Device_Identifier, (int)intVal3, intVal3, "Reserved: " + intVal3.ToString(), ByteInd.B6_B8, ParameterIndex));
            }

            return iQIMsgElements;
        }

        /// <summary>
        /// Needs ten bytes. It decodes two 10-bit power values, each scaled by 0.1 in its text,
        /// then a flag byte with a power-limit reason, a byte with buffer size and concurrent
        /// stream count, and a final 16-bit reserved word.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qi_Msg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved" + bitVal.ToString(), ByteInd.B0, ParameterIndex));

                pktByte = qi_Msg.PktByteList[2];
                // The reserved top six bits of list byte 2 are taken first. Its low two bits are
                // then re-read from the list for the power value below.
                bitVal = (byte)((pktByte >> 2) & 0x3F);
                ParameterIndex = "[7:2]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved" + bitVal.ToString(), ByteInd.B1, ParameterIndex));
                ParameterIndex = "[1:0]";
                byte pktByte2 = (byte)((qi_Msg.PktByteList[2]) & 0x03);
                // The low two bits of B1 are shifted by 8 and OR-ed with B2, then scaled by
                // 0.1. For example bits=1 and B2=0x10 give 0x110, which is 272, displayed as "27.2". No
                // space separates the label from the number.
                UInt32 intVal = ((UInt32)pktByte2 << 8) | qi_Msg.PktByteList[3];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Potential_Load_Power, (int)intVal, intVal, "Potential Load Power value" + (intVal * 0.1).ToString(), ByteInd.B1_B2, ParameterIndex));

                ParameterIndex = "[7:2]";
                pktByte = (byte)((qi_Msg.PktByteList[4] >> 2) & 0x3F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, pktByte, pktByte, "Reserved" + pktByte.ToString(), ByteInd.B3, ParameterIndex));
                ParameterIndex = "[1:0]";
                pktByte2 = (byte)((qi_Msg.PktByteList[4]) & 0x03);
                UInt32 intVal2 = ((UInt32)pktByte2 << 8) | qi_Msg.PktByteList[5];
                // Same scaling as the potential value. For example bits 0 and byte 0x64 give 100,
                // which displays "Negotiable Load Power value10".
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Negotiable_Load_Power, (int)intVal2, intVal2, "Negotiable Load Power value" + (intVal2 * 0.1).ToString(), ByteInd.B3_B4, ParameterIndex));
                ParameterIndex = "[7:7]";
                pktByte = qi_Msg.PktByteList[6];

                // Bits 7 to 4 of list byte 6 each become a separate flag element, printed as 0 or
                // 1 after its label.
                bitVal = (byte)((pktByte >> 7) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved: " + bitVal.ToString(), ByteInd.B5, ParameterIndex));
                ParameterIndex = "[6:6]";
                bitVal = (byte)((pktByte >> 6) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Battery, bitVal, bitVal, "Battery: " + bitVal.ToString(), ByteInd.B5, ParameterIndex));
                ParameterIndex = "[5:5]";
                bitVal = (byte)((pktByte >> 5) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Dual_Role, bitVal, bitVal, "Dual Role Support: " + bitVal.ToString(), ByteInd.B5, ParameterIndex));
                ParameterIndex = "[4:4]";
                bitVal = (byte)((pktByte >> 4) & 0x01);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Tethered, bitVal, bitVal, "Tethered: " + bitVal.ToString(), ByteInd.B5, ParameterIndex));

                ParameterIndex = "[3:0]";
                // The mask 0x07 keeps three bits, so the reason is always 0 to 7 and each value
                // hits a named branch. For example 0x45 gives "Maximum Inverter Voltage Reached".
                bitVal = (byte)((pktByte) & 0x07);
                string parameterVal = "Unknown";
                if (bitVal == 0) parameterVal = "No Limit, Potential Load Power is equal to Negotiable Load Power";
                else if (bitVal == 1) parameterVal = "Not Authenticated";
                else if (bitVal == 2) parameterVal = "Foriegn Object Presence";
                else if (bitVal == 3) parameterVal = "Brown-Out Protection";
                else if (bitVal == 4) parameterVal = "Over Temperature";
                else if (bitVal == 5) parameterVal = "Maximum Inverter Voltage Reached";
                else if (bitVal == 6) parameterVal = "Over Current";
                else if (bitVal == 7) parameterVal = "Maximum Available Power";
                else if (bitVal >= 8 && bitVal <= 15) parameterVal = "Reserved";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Limit_Reason, bitVal, bitVal, "Power Limit Reason: " + parameterVal.ToString(), ByteInd.B5, ParameterIndex));
                pktByte = qi_Msg.PktByteList[7];
                bitVal = (byte)((pktByte >> 6) & 0x03);
                ParameterIndex = "[7:6]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, "Reserved: " + bitVal.ToString(), ByteInd.B6, ParameterIndex));
                // Bits 5..3 are the buffer size and bits 2..0 the concurrent stream count. For
                // example 0x1A gives buffer 3 and streams 2.
                bitVal = (byte)((pktByte >> 3) & 0x07);
                ParameterIndex = "[5:3]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Buffer_Size, bitVal, bitVal, "Buffer Size: " + bitVal.ToString(), ByteInd.B6, ParameterIndex));
                bitVal = (byte)((pktByte) & 0x07);
                ParameterIndex = "[2:0]";
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Concurrent_Data_Streams, bitVal, bitVal, "Concurrent Data Streams: " + bitVal.ToString(), ByteInd.B6, ParameterIndex));


                pktByte = qi_Msg.PktByteList[8];
                ParameterIndex = "[7:0]";
                UInt32 intVal3 = ((UInt32)pktByte << 8) | qi_Msg.PktByteList[9];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)intVal3, intVal3, "Reserved: " + intVal3.ToString(), ByteInd.B7_B8, ParameterIndex));

            }

            return iQIMsgElements;
        }
     
        /// <summary>
        /// Needs ten bytes. List byte 1 gives two nibbles, then four 16-bit big-endian words follow
        /// from bytes 2–3, 4–5, 6–7 and 8–9. Only the first word is named. ParameterIndex is not
        /// reassigned after "[3:0]", so all four words carry that range string.
        /// </summary>
        public List<QIMsgElement> PowerLossAccounting_Params_PTx_Decode(QIMsg qi_Msg)
        {
            List<QIMsgElement> iQIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                string ParameterIndex = "[7:4]";
                byte pktByte = qi_Msg.PktByteList[1];
                byte bitVal = (byte)((pktByte >> 4) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NONE, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                ParameterIndex = "[3:0]";
                bitVal = (byte)((pktByte) & 0x0F);
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, bitVal, bitVal, bitVal.ToString(), ByteInd.B0, ParameterIndex));

                // Big-endian combine with no scaling. For example 0x03 and 0xE8 give 1000, shown
                // as a bare number.
                UInt32 intVal = ((UInt32)qi_Msg.PktByteList[2] << 8) | qi_Msg.PktByteList[3];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.g_coil_RX, (int)intVal, intVal, intVal.ToString(), ByteInd.B1_B2, ParameterIndex));

                intVal = ((UInt32)qi_Msg.PktByteList[4] << 8) | qi_Msg.PktByteList[5];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)intVal, intVal, intVal.ToString(), ByteInd.B3_B4, ParameterIndex));

                intVal = ((UInt32)qi_Msg.PktByteList[6] << 8) | qi_Msg.PktByteList[7];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)intVal, intVal, intVal.ToString(), ByteInd.B5_B6, ParameterIndex));

                intVal = ((UInt32)qi_Msg.PktByteList[8] << 8) | qi_Msg.PktByteList[9];
                iQIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)intVal, intVal, intVal.ToString(), ByteInd.B7_B8, ParameterIndex));


            }

            return iQIMsgElements;
        }

        #endregion
    }


}
