/*
 * Decodes the payload bytes of a QIMsg into a list of QIMsgElement fields, one element per bit
 * field, each with its raw number, an optionally scaled value, display text and the bit range it
 * came from. MPP_MessageDecoder is the entry point: it picks one decoder from msgType, with the
 * IsPTxPkt flag choosing between the receiver-side and transmitter-side tables, and appends that
 * decoder's result to the message's iMsgElements. Every decoder follows the same pattern: check
 * that PktByteList is long enough, read fields from index 1 onward, map codes to text, and return
 * a new list, which is empty when the packet is too short. The only state touched outside the
 * message is the static QIHelper.isMPPRestrictedmode flag, which the receiver extended
 * identification decoder can set.
 */
using System.Collections.Generic;
using System;
using AppFrameWork;

namespace ElteNor
{
    /// <summary>
    /// Has no fields, so one instance can decode any number of messages in any order; all results
    /// go into the QIMsg passed in or come back as new lists.
    /// </summary>
    public class MPPPacketDataDecoder
    {
        /// <summary>
        /// Function will select pass the packet for decoding
        /// </summary>
        /// <param name="qIMsg"></param>
        public void MPP_MessageDecoder(QIMsg qIMsg,Boolean IsPTxPkt = false)
        {
            // The flag selects which table is searched. A msgType with no match in that table
            // leaves iMsgElements unchanged. Report and Power_Loss_Accounting_Parameters appear in
            // both tables and decode differently depending on the flag, while the auxiliary setup
            // request and response types reach the same decoder either way. Results are appended
            // with AddRange, so decoding the same message twice leaves every element in the list
            // twice.
            if (!IsPTxPkt)
            {
                // PRx Packets list
                if (qIMsg.msgType == MsgType.Cloak) //0xFF1800 End Power 
                    qIMsg.iMsgElements.AddRange(EndOFPowerDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.PID) //Identification
                    qIMsg.iMsgElements.AddRange(IdentificationPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_XID) //Extended Control Error
                    qIMsg.iMsgElements.AddRange(ExtendedControlErrorDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_SRQ) //SRQ
                    qIMsg.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_GRQ) //GRQ
                    qIMsg.iMsgElements.AddRange(GetRequestPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_EDS) //EDS: Enabled Data Streams
                    qIMsg.iMsgElements.AddRange(EnabledDataStreamsPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_SDSR)//SCD: Simultaneous Configuration Stream Response // SDSR
                    qIMsg.iMsgElements.AddRange(Simultaneous_Data_Stream_ResponsePacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_Ping) //P_Ping: Ping
                    qIMsg.iMsgElements.AddRange(Ping_PacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_SADC) //SADC: Simultaneous Auxiliary Data Control//
                    qIMsg.iMsgElements.AddRange(Simultaneous_Auxiliary_Data_Control_PacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Report)//0xFF5800 Report: General report data from MPP
                    qIMsg.iMsgElements.AddRange(ReportPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_PLA_E) //Power Loss Accounting - Extended
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_ExtendedPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_EXID) //Extended Identification - EXID
                    qIMsg.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.P_PowerReceiver) //Extended Power Receiver Capabilities 
                    qIMsg.iMsgElements.AddRange(ExtendedPowerReceiverCapabilitiesPacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Loss_Accounting) //0xFF5801 Power Loss Accounting
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_PacketDecode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Loss_Accounting_Parameters) //0xFF7800 Power Loss Accounting Parameters from PRx
                    qIMsg.iMsgElements.AddRange(PowerLossAccountingParameters_PacketDecode(qIMsg));
                else if ((qIMsg.msgType == MsgType.P_Aux_Setup_Request_09) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_09) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0A) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0A) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0B) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0B) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0C) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0C) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0D) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0D) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0E) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0E))
                    qIMsg.iMsgElements.AddRange(SimultaneousAuxiliaryDataTransportPacketDecode(qIMsg));
            }
            else
            {
                // PTx Packets list
                if (qIMsg.msgType == MsgType.T_EndPower) //PTx End of Power 
                    qIMsg.iMsgElements.AddRange(EndOFPower_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.T_RegulationControlStatus) //PTx Regulation Control Status 
                    qIMsg.iMsgElements.AddRange(RegulationControlStatus_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.T_ChargeStatus) //PTx Charge Status 
                    qIMsg.iMsgElements.AddRange(ChargeStatus_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.T_GRQ) //PTx Get Request 
                    qIMsg.iMsgElements.AddRange(GetRequest_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.T_EDS) //PTx Enabled Data Streams 
                    qIMsg.iMsgElements.AddRange(EnabledDataStreams_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Inverter_Voltage) //0xFF3F00 Inverter Voltage provides inverter voltage 
                    qIMsg.iMsgElements.AddRange(InvertorVoltage_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Simultaneous_Data_Stream_Response) //0xFF3800 Simultaneous Configuration Stream Request
                    qIMsg.iMsgElements.AddRange(SDSR_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.T_KEST) //PTx Estimated_K 
                    qIMsg.iMsgElements.AddRange(Estimated_KEST_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.T_Pong) //PTx Pong
                    qIMsg.iMsgElements.AddRange(Pong_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.T_SADC) //PTx Simultaneous Auxiliary Data Control
                    qIMsg.iMsgElements.AddRange(SADC_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Report) //0xFF5800 Report: General report data from TX
                    qIMsg.iMsgElements.AddRange(Report_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Extended_Power_Transmitter_Identification) //0xFF8F00 PTx Extended Power Transmitter Identification
                    qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_Identification_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Extended_Power_Transmitter_Extended_Capabilities) //0xFF8F10 PTx Extended Capabilities
                    qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(qIMsg));
                else if (qIMsg.msgType == MsgType.Power_Loss_Accounting_Parameters) //0xFF7800 Power Loss Accounting Parameters
                    qIMsg.iMsgElements.AddRange(PowerLossAccounting_Params_PTx_Decode(qIMsg));
                else if ((qIMsg.msgType == MsgType.P_Aux_Setup_Request_09) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_09) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0A) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0A) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0B) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0B) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0C) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0C) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0D) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0D) ||
                        (qIMsg.msgType == MsgType.P_Aux_Setup_Request_0E) || (qIMsg.msgType == MsgType.P_Aux_Setup_Response_0E))
                    qIMsg.iMsgElements.AddRange(SimultaneousAuxiliaryDataTransportPacketDecode(qIMsg));
            }
        }
        #region IdentificationPacketDecode


        /// <summary>
        /// Splits the identification payload into version nibbles, a 16-bit code, an extension
        /// flag, a 20-bit random identifier and an 11-bit reserved tail. Each field is pulled from
        /// bytes 1 to 7 with shifts and masks.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qi_Msg)
        {
            List<QIMsgElement> lst = new List<QIMsgElement>();
            // A packet that fails this length check produces an empty list, so the dispatcher adds
            // nothing for it.
            if (qi_Msg.PktByteList.Count > 8)
            {
                //Major Version Value [7:4]
                string byteIndexString = "[7:4]";
                // Byte 1 holds two four-bit numbers. For example, 0x12 yields a major version of 1
                // and a minor version of 2.
                byte tbyte = qi_Msg.PktByteList[1];
                byte bval = (byte)(((tbyte >> 4) & 0x0F));
                lst.Add(new QIMsgElement(MsgDecodedEnum.MAJORVER, bval, bval, "Major Version: " + bval.ToString(), ByteInd.B1, byteIndexString));

                //Minor Version Value [3:0]
                byteIndexString = "[3:0]";
                bval = (byte)(tbyte & 0x0F);
                lst.Add(new QIMsgElement(MsgDecodedEnum.MINORVER, bval, bval, "Minor Version: " + bval.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[7:0]";
                tbyte = qi_Msg.PktByteList[2];
                bval = qi_Msg.PktByteList[3];
                // Bytes 2 and 3 are joined big-endian, high byte first. Bytes 0x01 and 0x2C give
                // 0x012C, which is 300.
                uint data = (((uint)tbyte << 8) | bval);
                lst.Add(new QIMsgElement(MsgDecodedEnum.PRMC, (int)data, data, "PRMC: " + data.ToString(), ByteInd._3_26, byteIndexString));

                byteIndexString = "[7:7]";
                bval = qi_Msg.PktByteList[4];
                // Only bit 7 of byte 4 is taken here. The low seven bits of the same byte start
                // the random identifier below.
                tbyte = (byte)((bval >> 7) & 0x01);
                lst.Add(new QIMsgElement(MsgDecodedEnum.Ext, tbyte, tbyte, "Ext: " + tbyte.ToString(), ByteInd.B4, byteIndexString));

                byteIndexString = "[6:0]";
                byte t1byte = (byte)(bval & 0x7F);
                // The identifier spans 20 bits: the low seven bits of byte 4 shifted up 13, all of
                // byte 5 shifted up 5, and the top five bits of byte 6. Bytes 0x01, 0x00 and 0x08
                // give (1 << 13) | 0 | 1, which is 8193.
                uint data32 = (((uint)t1byte << 13) | ((uint)qi_Msg.PktByteList[5] << 5) | ((uint)(qi_Msg.PktByteList[6] >> 3) & 0x1F));
                lst.Add(new QIMsgElement(MsgDecodedEnum.P_Report_rid, (int)data32, data32, "Random Identifier: " + data32.ToString(), ByteInd._6_33, byteIndexString));

                byteIndexString = "[7:0]";
                t1byte = (byte)(qi_Msg.PktByteList[6] & 0x07);
                // The three bits of byte 6 left over from the identifier, followed by byte 7, form
                // an 11-bit value from 0 to 2047.
                data = (((uint)t1byte << 8) | (qi_Msg.PktByteList[7]));
                lst.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)data, data, "Reserved: " + data.ToString(), ByteInd._7_38, byteIndexString));

            }
            return lst;
        }

        //0xFF1800 End Power 
        public List<QIMsgElement> EndOFPowerDecode(QIMsg qi_Msg)
        {
            // Reads the end-power reason from the low nibble of byte 1 and keeps the high nibble
            // as a separate element.
            List<QIMsgElement> lst = new List<QIMsgElement>();
            // Only byte 1 is read, so any packet with at least two bytes is decoded.
            if (qi_Msg.PktByteList.Count > 1)
            {
                //[7:4]
                string byteIndexString = "[7:4]"; byte tbyte = qi_Msg.PktByteList[1];
                // Byte 0x1E yields 1 in this upper-nibble element, and its low nibble 0x0E gives
                // the foreign-object reason below.
                byte bval = (byte)((tbyte >> 4) & 0x0F);
                lst.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, bval, bval, bval.ToString(), ByteInd.B1, byteIndexString));
                //[3:0]
                byteIndexString = "[3:0]";
                bval = (byte)(tbyte & 0x0F);
                // The nibble can only be 0 to 15, and the branches below cover every one of those
                // values, so the "Unknown" default is always replaced.
                string erReason = "Unknown";
                if (bval == 0x00)
                    erReason = "Cloak: Generic";
                else if (bval == 0x01)
                    erReason = "Cloak: Forced";
                else if (bval == 0x02)
                    erReason = "Cloak: Thermally Constrained";
                else if (bval == 0x03)
                    erReason = "Cloak: Insufficient Power";
                else if (bval == 0x04)
                    erReason = "Cloak: Coex Mitigation";
                else if (bval == 0x05)
                    erReason = "Cloak: End Of Charge";
                else if (bval == 0x06)
                    erReason = "Cloak: PTx Initiated";
                else if (bval >= 0x07 && bval <= 0x0D)
                    erReason = "Reserved";
                else if (bval == 0x0E)
                    erReason = "Reset: Foreign Object Detected";
                else if (bval == 0x0F)
                    erReason = "Reserved";
                lst.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_3_0, bval, bval, "Reason: " + erReason, ByteInd.B1, byteIndexString));
            }
            return lst;
        }

        //Extended Control Error
        public List<QIMsgElement> ExtendedControlErrorDecode(QIMsg qi_Msg)
        {
            // Produces a single element: the signed control error taken from byte 1.
            List<QIMsgElement> lst = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                //[7:0]
                string byteIndexString = "[7:0]";
                // The byte is read as a two's-complement number by QIHelper. In that encoding 0x7F
                // stands for 127, 0xFF for -1 and 0x80 for -128, so the int result can be negative
                // and is stored that way in both value slots.
                int convByte = QIHelper.ConvertTwosComplementByteToInteger(qi_Msg.PktByteList[1]);
                lst.Add(new QIMsgElement(MsgDecodedEnum.ControlError, convByte, convByte, "Control Error Value: " + convByte.ToString(), ByteInd.B1, byteIndexString));
            }
            return lst;
        }
        #endregion IdentificationPacketDecode

        //SRQ

        /// <summary>
        /// Decodes Specific Request Packet byte array
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            // Byte 1 names the requested item and byte 2 carries its parameter. The first element
            // always describes byte 1, and a second group of elements is added only for the
            // request codes handled below.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            string byteIndexString = "[7:0]";
            // Both bytes 1 and 2 are read, so the packet needs at least three bytes; a shorter
            // packet yields an empty list.
            if (qIMsg.PktByteList.Count > 2)
            {
                byte Hbyte = qIMsg.PktByteList[1];
                byte Lbyte = qIMsg.PktByteList[2];
                // The request name comes from its range in PktBytHDefFields. Codes from
                // Selected_Frequency_Value_Reqst through Cloak_Detect_Ping take the name of the
                // SpecificRequestField_MPP member with that number; a number with no such member
                // prints as plain digits, as enum ToString does.
                if (Hbyte >= (byte)PktBytHDefFields.Reserved_Start && Hbyte <= (byte)PktBytHDefFields.Reserved_End)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST, Hbyte, Hbyte, "Reserved " + "", ByteInd.B1, byteIndexString));
                else if (Hbyte >= (byte)PktBytHDefFields.Selected_Frequency_Value_Reqst && Hbyte <= (byte)PktBytHDefFields.Cloak_Detect_Ping)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST, Hbyte, Hbyte, ((SpecificRequestField_MPP)Hbyte).ToString(), ByteInd.B1, byteIndexString));
                else
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST, Hbyte, Hbyte, "Unknown", ByteInd.B1, byteIndexString));


                // Any request code not matched by this chain adds nothing beyond the name element
                // above.
                if (Hbyte == (byte)PktBytHDefFields.Selected_Frequency_Value_Reqst)
                {
                    byteIndexString = "[7:2]";
                    // The top six bits are reported as reserved. The low two bits select the
                    // frequency.
                    byte x = (byte)(((Lbyte >> 2) & 0x3F));
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved" + x.ToString(), ByteInd.B2, byteIndexString));

                    byteIndexString = "[1:0]";
                    x = (byte)(Lbyte & 0x03);
                    string val = "";
                    // Every two-bit value (0 to 3) is listed, so "Unknown" is never kept; only 1
                    // maps to a named frequency.
                    if (x == 0x01)
                        val = "360 kHz";
                    else if (x == 0x00 || x == 0x02 || x == 0x03)
                        val = "Reserved";
                    else
                        val = "Unknown";

                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SELECTED_FREQ_VALUE_ENUM, x, x, "Frequency Selector Value: " + val, ByteInd.B2, byteIndexString));
                }
                else if (Hbyte == (byte)PktBytHDefFields.Load_Power_Field)
                {
                    byteIndexString = "[7:0]";
                    // The raw byte is kept as the integer, and the value is the byte times 0.1. A
                    // byte of 50 gives a load power of 5.
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.LOAD_POWER, Lbyte, Lbyte * 0.1, "Load Power: " + (Lbyte * 0.1).ToString(), ByteInd.B2, byteIndexString));
                }
                else if (Hbyte == (byte)PktBytHDefFields.Extended_Load_Power)//0XF4- Extended Load POwer
                {
                    byteIndexString = "[7:1]";
                    byte x = (byte)(((Lbyte >> 1) & 0x7F));
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved " + x.ToString(), ByteInd.B2, byteIndexString));
                    byteIndexString = "[1:0]";
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EXTD_LOAD_POWER, Lbyte, Lbyte * 0.1, "Load Power: " + (Lbyte * 0.1).ToString(), ByteInd.B2, byteIndexString));
                }
                else if (Hbyte == (byte)PktBytHDefFields.Cloak_Ping_Delay)
                {
                    byteIndexString = "[7:0]";
                    // The delay is scaled the same way as load power: the raw byte times 0.1.
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.CLOAK_PING_DELAY, Lbyte, (Lbyte * 0.1), "Cloak Ping Delay: " + (Lbyte * 0.1).ToString(), ByteInd.B2, byteIndexString));
                }
                else if (Hbyte == (byte)PktBytHDefFields.Power_Profile_Param)
                {
                    byteIndexString = "[7:1]";
                    byte x = (byte)(((Lbyte >> 1) & 0x7F));
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved", ByteInd.B2, byteIndexString));
                    byteIndexString = "[0:0]";
                    // Only bit 0 carries meaning. Because it can only be 0 or 1, both cases are
                    // named and "Unknown" is never kept.
                    x = (byte)(Lbyte & 0x01);
                    string pro = "Unknown";
                    if (x == 0x00)
                        pro = "Default Profile Selected";
                    else if (x == 0x01)
                        pro = "Low-K power profile";
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PROFILE_PARAM, x, x, pro, ByteInd.B2, byteIndexString));
                }
                else if (Hbyte == (byte)PktBytHDefFields.Cloak_Delay_Response)
                {
                    byteIndexString = "[7:2]";
                    byte x = (byte)(((Lbyte >> 2) & 0x3F));
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved", ByteInd.B2, byteIndexString));
                    byteIndexString = "[1:0]";
                    // The two-bit delay code (0 to 3) is multiplied by 0.1 for the value and text,
                    // while the raw code stays in the integer slot.
                    x = (byte)(Lbyte & 0x03);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.CLOAK_DELAY_RESPONSE, x, x * 0.1, "Cloak Delay: " + (x * 0.1).ToString(), ByteInd.B2, byteIndexString));
                }
                else if (Hbyte == (byte)PktBytHDefFields.Cloak_Detect_Ping)
                {
                    byteIndexString = "[7:4]";
                    byte x = (byte)(((Lbyte >> 4) & 0x0F));
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved", ByteInd.B2, byteIndexString));
                    byteIndexString = "[3:0]";
                    // The low nibble (0 to 15) is scaled by 0.1, giving values from 0 to 1.5,
                    // while the upper nibble is reported as reserved.
                    x = (byte)(Lbyte & 0x0F);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.CLOAK_DETECT_PING, x, x * 0.1, "Cloak Detect Ping Value: " + (x * 0.1).ToString(), ByteInd.B2, byteIndexString));
                }
            }
            return qIMsgElements;
        }


        /// <summary>
        /// Decodes Get Request Packet
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> GetRequestPacketDecode(QIMsg qIMsg)
        {
            // Decodes a receiver's request for a transmitter item. The first element is byte 1;
            // byte 2 splits into three reserved bits and a five-bit item selector.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            string byteIndexString = "[7:0]";
            if (qIMsg.PktByteList.Count > 2)
            {
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, qIMsg.PktByteList[1], qIMsg.PktByteList[1], "0x00", ByteInd.B1, byteIndexString));
                byte x = qIMsg.PktByteList[2];
                byteIndexString = "[7:5]";
                // For byte 0x25, the top three bits give 1 (reserved) and the low five bits give
                // 5, which is "PTx Regulation Control Status".
                byte temp = (byte)((x >> 5) & 0x07);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, temp, temp, "Reserved", ByteInd.B2, byteIndexString));
                byteIndexString = "[4:0]";
                temp = (byte)(x & 0x1F);
                string getReqdField = "Unknown";
                // All 32 five-bit values fall into a listed case or the 0x08 to 0x1F range, so
                // "Unknown" never survives.
                if (temp == 0x00)
                    getReqdField = "PTx Extended Identification";
                else if (temp == 0x01)
                    getReqdField = "Reserved";
                else if (temp == 0x02)
                    getReqdField = "PTx Inverter Voltage";
                else if (temp == 0x03)
                    getReqdField = "PTx Power Loss Accounting";
                else if (temp == 0x04)
                    getReqdField = "PTx Extended Capabilities";
                else if (temp == 0x05)
                    getReqdField = "PTx Regulation Control Status";
                else if (temp == 0x06)
                    getReqdField = "PTx Charge Status";
                else if (temp == 0x07)
                    getReqdField = "PTx Estimated K";
                else if (temp >= 0x08 && temp <= 0x1F)
                    getReqdField = "Reserved";
                 
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.REQUESTED_PARAMETER, temp, temp, "parameter: " + getReqdField, ByteInd.B2, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Decode Enabled Data Streams packets
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> EnabledDataStreamsPacketDecode(QIMsg qIMsg)
        {
            // Treats bytes 1 and 2 as one 16-bit mask of enabled stream numbers and produces a
            // single element whose text lists the stream names.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            string byteIndexString = "[7:0]";
            if (qIMsg.PktByteList.Count > 2)
            {
                byte Fsbyte = qIMsg.PktByteList[1];
               byte Lsbyte = qIMsg.PktByteList[2];
                // For example, 0x00 and 0x04 set bit 2, which is labelled "HID Stream". The value is
                // matched bit by bit, where bit n stands for stream number n. A zero mask is shown
                // as "None".
                UInt32 dataH = (UInt32)Fsbyte << 8 | Lsbyte;
                string Streamstr = "";
                // Bits are checked from 0 upward, and names are joined with ", " in that order. A
                // mask of 0x0005 gives "Configuration Stream, HID Stream". Each set bit from 3 to
                // 15 adds its own "Reserved for further use", so 0x0018 shows that text twice.
                for (int bit = 0; bit < 16; bit++)
                {
                    if ((dataH & (1u << bit)) == 0)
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
                    Streamstr += (Streamstr.Length > 0 ? ", " : "") + name;
                }
                if (Streamstr.Length == 0)
                    Streamstr = "None";
                // The mask is stored whole, both as int and as uint. It always fits an int because
                // it has at most 16 bits.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EDS, (int)dataH, dataH, "Streams Bitmask: " + Streamstr, ByteInd._1_35, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Decodes Simultaneous Data Stream Response(SDSR) packets
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> Simultaneous_Data_Stream_ResponsePacketDecode(QIMsg qIMsg)
        {
            // Simultaneous Data Stream Response. It needs bytes 1 to 3.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            string byteIndexString = "[7:0]";
            if (qIMsg.PktByteList.Count > 3)
            {
                byte bytedata = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, bytedata, bytedata, "00", ByteInd.B1, byteIndexString));

                byteIndexString = "[7:4]";
                bytedata = qIMsg.PktByteList[2];
                // Byte 2 splits into a reserved upper nibble and a stream number in the lower
                // nibble. The lower nibble uses the same three named streams as the
                // enabled-streams mask, where bit n stands for stream n.
                byte x = (byte)((bytedata >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved: " + x.ToString(), ByteInd.B2, byteIndexString));
                
                byteIndexString = "[3:0]";
                x = (byte)(bytedata & 0x0F);
                string Streamstr = "Unknown";
                if (x == 0x00)
                    Streamstr = "Configuration Stream";
                else if (x == 0x01)
                    Streamstr = "Reserved for Qi Authentication";
                else if (x == 0x02)
                    Streamstr = "HID Stream";
                else if (x >= 0x03 && x <= 0x0F)
                    Streamstr = "Reserved for further use";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DATA_STREAM_NO, x, x, "Stream Number: " + Streamstr, ByteInd.B2, byteIndexString));

                byteIndexString = "[7:0]";
                // The response type is read from byte 3.
                bytedata = qIMsg.PktByteList[3];
                Streamstr = "Unknown";
                // Codes 0 to 3 are named and 0x04 to 0xFF are reserved, which covers every byte
                // value, so "Unknown" never remains.
                if (bytedata == 0x00)
                    Streamstr = "ACK";
                else if (bytedata == 0x01)
                    Streamstr = "UNEXPECTED";
                else if (bytedata == 0x02)
                    Streamstr = "ERR_BUSY";
                else if (bytedata == 0x03)
                    Streamstr = "ERR_CRC";
                else if (bytedata >= 0x04 && bytedata <= 0xFF)
                    Streamstr = "RESERVED";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DATA_STREAM_RESPONSE_TYPE, bytedata, bytedata, "Type: " + Streamstr, ByteInd.B3, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// PRx Ping packet decode
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> Ping_PacketDecode(QIMsg qIMsg)
        {
            // Records bytes 1, 2 and 3 whole, one element each, with no bit splitting. Byte 2 is
            // labelled as the ID and byte 3 as the data.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            // All three bytes are read, so at least four bytes are required; fewer give an empty
            // list.
            if (qIMsg.PktByteList.Count > 3)
            {
                //[7:0]
                string byteIndexString = "[7:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, qIMsg.PktByteList[1], qIMsg.PktByteList[1], qIMsg.PktByteList[1].ToString(), ByteInd.B1, byteIndexString));

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.I2C, qIMsg.PktByteList[2], qIMsg.PktByteList[2], "ID: " + qIMsg.PktByteList[2].ToString(), ByteInd.B2, byteIndexString));

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DataValue, qIMsg.PktByteList[3], qIMsg.PktByteList[3], "Data: " + qIMsg.PktByteList[3].ToString(), ByteInd.B3, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This Function decodes the SADC (Simultaneous Auxiliary Data Control)packets
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> Simultaneous_Auxiliary_Data_Control_PacketDecode(QIMsg qIMsg)
        {
            // Reads a control request from byte 1, a stream number from byte 2 and a 16-bit
            // parameter code from bytes 3 and 4. The packet therefore needs at least five bytes.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 4)
            {
                //[7:4]
                string byteIndexString = "[7:4]";
                byte byteData = qIMsg.PktByteList[1];
                // Byte 1 is cut into three pieces: bits 7 to 4, the single bit 3, and the request
                // type in bits 2 to 0.
                byte data = (byte)((byteData >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, data, data, data.ToString(), ByteInd.B1, byteIndexString));

                //[3:3]
                byteIndexString = "[3:3]";
                data = (byte)((byteData >> 3) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, data, data, data.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[2:0]";
                string strReqType = "Unknown";
                data = (byte)(byteData & 0x07);
                // The three-bit request type has eight values, and every one is named or reserved
                // here, so "Unknown" is never kept.
                if (data == 0x00)
                    strReqType = "Reset all incoming and outgoing data transports";
                else if (data == 0x01)
                    strReqType = "Reset incoming and outgoing data transport for stream";
                else if (data == 0x02)
                    strReqType = "Close and abort data transport";
                else if (data == 0x03)
                    strReqType = "Close and complete data transport";
                else if (data == 0x04)
                    strReqType = "Open data transport";
                else if (data == 0x05 || data == 0x06)
                    strReqType = "Reserved";
                else if (data == 0x07)
                    strReqType = "Test Mode: Close and loopback";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST, data, data, "Request Type: " + strReqType, ByteInd.B1, byteIndexString));

                byteIndexString = "[7:4]";

                byteData = qIMsg.PktByteList[2];

                data = (byte)((byteData >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, data, data, "Reserved: " + data.ToString(), ByteInd.B2, byteIndexString));

                //[3:0]
                byteIndexString = "[3:0]";
                data = (byte)(byteData & 0x0F);
                string strStream = "Unknown";
                // Byte 2's low nibble is mapped with the same stream table used by the other
                // stream-aware decoders.
                if (data == 0x00)
                    strStream = "Configuration Stream";
                else if (data == 0x01)
                    strStream = "Reserved for Qi Authentication";
                else if (data == 0x02)
                    strStream = "HID Stream";
                else if (data >= 0x03 && data <= 0x0F)
                    strStream = "Reserved for further use";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DATA_STREAM_NO, data, data, "Stream Number: " + strStream, ByteInd.B2, byteIndexString));

                byteIndexString = "[7:0]";
                strStream = "Reserved";
                byteData = qIMsg.PktByteList[3];
                // Bytes 3 and 4 form a big-endian 16-bit code, and only codes 2, 3 and 4 have
                // names. Bytes 0x00 and 0x03 give 3, the CRC-16 text, whereas 0x01 and 0x03 give
                // 259, which stays "Reserved".
                UInt32 byteData16 = ((UInt32)byteData << 8) | qIMsg.PktByteList[4];
                if (byteData16 == 0x02)
                    strStream = "Abort Reason";
                else if (byteData16 == 0x03)
                    strStream = "CRC-16 computed on the payload";
                else if (byteData16 == 0x04)
                    strStream = "Transfer size in bytes";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.REQUESTED_PARAMETER, (int)byteData16, byteData16, "Parameter: " + strStream, ByteInd._5_29, byteIndexString));
            }
            return qIMsgElements;
        }


        /// <summary>
        /// This function decodes PRx Report
        /// </summary>
        /// <param name="qIMsg"></param>
        
        public List<QIMsgElement> ReportPacketDecode(QIMsg qIMsg)
        {
            // Reads a report whose low five bits of byte 1 choose the layout of bytes 2 to 5. Type
            // 2 is split into identification fields; any other type is shown as one 32-bit number.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string byteIndexString = "[7:5]";
                byte byteData = qIMsg.PktByteList[1];
                // The top three bits of byte 1 become their own element with the fixed text "0";
                // the low five bits select the report type.
                byte data = (byte)(((byteData >> 5) & 0x07));
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, data, data, "0", ByteInd.B1, byteIndexString));

                byteIndexString = "[4:0]";
                data = (byte)(byteData & 0x1F);
                string strRprtType = "Unknown";
                // Every five-bit type other than 2 falls into this branch, and 2 has its own
                // branch below, so "Unknown" is never used.
                if (data <= 0x01 || (data >= 0x03 && data <= 0x1F))
                {
                    strRprtType = "Reserved";
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_Report_Type, data, data, "Report: " + strRprtType, ByteInd.B1, byteIndexString));

                    byteIndexString = "[7:0]";
                    // Bytes 2 to 5 are joined big-endian. Bytes 00 00 01 00 give 256. Under
                    // default unchecked conversion, the int copy of any value at or above
                    // 0x80000000 is negative, while the uint copy keeps the true value.
                    UInt32 byteData32 = (((UInt32)qIMsg.PktByteList[2] << 24) | ((UInt32)qIMsg.PktByteList[3] << 16) | ((UInt32)qIMsg.PktByteList[4] << 8) | qIMsg.PktByteList[5]);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_Report_Data, (int)byteData32, byteData32, "Report Data: " + byteData32.ToString(), ByteInd._5_27, byteIndexString));
                }
                else if (data == 0x02)
                {
                    strRprtType = "Receiver Identification";
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_Report_Type, data, data, "Report: " + strRprtType, ByteInd.B1, byteIndexString));

                    //B2[7:7]        Reserved[B2[7:7]]
                    byteIndexString = "[7:7]";
                    // Bit 7 of byte 2 is reported as reserved. Its low seven bits begin the
                    // identifier.
                    UInt32 x = (((UInt32)qIMsg.PktByteList[2] >> 7) & 0x01);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)x, x, "Rsvd : " + x.ToString(), ByteInd.B2, byteIndexString));

                    //{ B2[6:0],  B3[7:0], B4[7:3] }			RID			        Random identifier. For details see Receiver Identification Packet (ID) in A 1.2.2.9. 
                    byteIndexString = "[6:0] + B2 + B3[7:3]";
                    // Uses the same 20-bit layout as the identification packet, shifted one byte
                    // later. Bytes 2, 3 and 4 of 0x00, 0x01 and 0x08 give 0 | 32 | 1, which is 33.
                    UInt32 rid = (((UInt32)qIMsg.PktByteList[2] & 0x7F) << 13) | ((UInt32)qIMsg.PktByteList[3] << 5) |
                        (((UInt32)qIMsg.PktByteList[4] & 0xF8) >> 3);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_Report_rid, (int)rid, rid, "Random Identifier : " + rid.ToString(), ByteInd._3_28, byteIndexString));

                    byteIndexString = "[2:0] + B4";
                    // The low three bits of byte 4 and all of byte 5 form an 11-bit value from 0
                    // to 2047.
                    UInt32 mfgrsvd = (((UInt32)qIMsg.PktByteList[4] & 0x7) << 8) | (qIMsg.PktByteList[5]);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)mfgrsvd, mfgrsvd, "Mfg Rsvd : " + mfgrsvd.ToString(), ByteInd._7_32, byteIndexString));
                }
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This function decodes PRx Power Loss Accounting packet
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> PowerLossAccounting_PacketDecode(QIMsg qIMsg)
        {
            // Yields a selector, a reserved field and two power readings. Each reading is a
            // big-endian 16-bit count of thousandths of a watt, converted to watts for the value
            // and text.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string byteIndexString = "[7:5]";
                // The top three bits of byte 1 are the selector, and the low five bits of the same
                // byte are reported as reserved.
                UInt32 x = ((UInt32)(qIMsg.PktByteList[1] >> 5) & 0x07);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, (int)x, x, "Selector: " + x.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[4:0]";
                x = ((UInt32)qIMsg.PktByteList[1] & 0x1F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)x, x, "Reserved: " + x.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[7:0]";
                x = (((UInt32)qIMsg.PktByteList[2] << 8) | qIMsg.PktByteList[3]);
                // Dividing by 1000.0 converts the count to watts, and rounding to three places
                // drops binary fraction noise. Bytes 0x13 and 0x88 give 5000, shown as "5W". The
                // largest count, 65535, gives 65.535 W.
                double val1 = Math.Round((x / 1000.0), 3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_LPRX, (int)x, val1, "Estimated Received Power value: " + val1.ToString() + "W", ByteInd._3_26, byteIndexString));

                x = (((UInt32)qIMsg.PktByteList[4] << 8) | qIMsg.PktByteList[5]);
                // The power at the rectifier uses the same scale, taken from bytes 4 and 5.
                double val2 = Math.Round((x / 1000.0), 3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_RECP, (int)x, val2, "Power at Rectifier: " + val2.ToString() + "W", ByteInd._5_32, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This function decodes PRx Power Loss Extended packet
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> PowerLossAccounting_ExtendedPacketDecode(QIMsg qIMsg)
        {
            // Reads four consecutive big-endian 16-bit fields from bytes 1 to 8 and reports each
            // unscaled, the last one as reserved.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                string byteIndexString = "[7:0]";
                // The int and uint slots hold the same number here; no scaling is applied to any
                // of the four fields.
                UInt32 x = (((UInt32)qIMsg.PktByteList[1] << 8) | qIMsg.PktByteList[2]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PLA_ALPHA_FM, (int)x, x, "Alpha FM: " + x.ToString(), ByteInd._1_35, byteIndexString));

                byteIndexString = "[7:0]";
                x = (((UInt32)qIMsg.PktByteList[3] << 8) | qIMsg.PktByteList[4]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PLA_ALPHA_FM_DC, (int)x, x, "Alpha_FM_DC: " + x.ToString(), ByteInd._3_29, byteIndexString));

                byteIndexString = "[7:0]";
                x = (((UInt32)qIMsg.PktByteList[5] << 8) | qIMsg.PktByteList[6]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PLA_G_COIL, (int)x, x, "g_coil_TX: " + x.ToString(), ByteInd._6_36, byteIndexString));

                byteIndexString = "[7:0]";
                x = (((UInt32)qIMsg.PktByteList[7] << 8) | qIMsg.PktByteList[8]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)x, x, "Reserved: " + x.ToString(), ByteInd._8_39, byteIndexString));
            }
            return qIMsgElements;
        }



        /// <summary>
        /// This function Decodes PRx Extended identification Packets
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            // Decodes receiver identification details: a selector byte, a restricted-mode flag, a
            // frequency code, a 12-bit VRECT value, three alpha bytes and reserved bits. Besides
            // returning elements, it may also set the shared restricted-mode flag.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                string byteIndexString = "[7:0]";
                byte x = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_XID_SEL, x, x, "XID Selector: " + x.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[7:7]";
                x = qIMsg.PktByteList[2];
                // Bit 7 of byte 2 sets the static QIHelper.isMPPRestrictedmode flag when it is 1.
                // A 0 leaves the flag as it was, and nothing in this class clears it, so once set
                // it stays set for every message decoded afterwards.
                byte val = (byte)(((x >> 7) & 0x01));
                if (val == 1) //Added as a part of CDD requirement - iPhone 12 pro Max not working when used with "4 Coil MPP"
                    QIHelper.isMPPRestrictedmode = true;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_RestricedMpp, val, val, "Restricted MPP: " + val.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[6:0]";
                x = ((byte)(qIMsg.PktByteList[2] & 0x7F));
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved: " + x.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[7:6]";
                // The top two bits of byte 3 are stored as a raw code from 0 to 3, with no name
                // lookup.
                x = (byte)((qIMsg.PktByteList[3] >> 6) & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_Freq, x, x, "Preferred_Frequency: " + x.ToString(), ByteInd.B3, byteIndexString));

                byteIndexString = "[5:4]";
                x = (byte)((qIMsg.PktByteList[3] >> 4) & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved: " + x.ToString(), ByteInd.B3, byteIndexString));

                byteIndexString = "[3:0] + B3[7:0]";
                byte B3 = (byte)(qIMsg.PktByteList[3] & 0x0F);
                x = qIMsg.PktByteList[4];
                // The low nibble of byte 3 is joined with byte 4 into a 12-bit value, then
                // multiplied by 0.02. Bytes 0x02 and 0x58 give 600, shown as "12". The "#0.##"
                // format keeps at most two decimals and drops trailing zeros. The largest value,
                // 4095, gives 81.9.
                UInt32 val16 = ((UInt32)B3 << 8) | x;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_VRECT, (int)val16, val16 * 0.02, "VRECT: " + (val16 * 0.02).ToString("#0.##"), ByteInd._5_29, byteIndexString));

                byteIndexString = "[7:0]";
                x = qIMsg.PktByteList[5];
                // Bytes 5, 6 and 7 are each stored whole, unscaled, as the three alpha values;
                // byte 8 follows as reserved.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_ALPHA, x, x, "Alpha0 Rx: " + x.ToString(), ByteInd.B5, byteIndexString));

                byteIndexString = "[7:0]";
                x = qIMsg.PktByteList[6];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_ALPHA1, x, x, "Alpha1 Rx: " + x.ToString(), ByteInd.B6, byteIndexString));

                byteIndexString = "[7:0]";
                x = qIMsg.PktByteList[7];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_ALPHAK, x, x, "Alpha-Kth Rx: " + x.ToString(), ByteInd.B7, byteIndexString));

                byteIndexString = "[7:0]";
                x = qIMsg.PktByteList[8];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved: " + x.ToString(), ByteInd.B8, byteIndexString));
            }
            return qIMsgElements;
        }


        /// <summary>
        /// This function decodes PRx Extended Power Receiver Caps packets 
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> ExtendedPowerReceiverCapabilitiesPacketDecode(QIMsg qIMsg)
        {
            // Reads receiver capability bits from bytes 4, 6 and 7, with byte 1 as a selector and
            // the other bytes reserved. Every byte from 1 to 8 produces at least one element.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                string byteIndexString = "[7:0]";
                byte x = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, x, x, "Selector: " + x.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[7:0]";
                // Bytes 2 and 3 form one big-endian 16-bit reserved field.
                uint val32 = (((uint)qIMsg.PktByteList[2] << 8) | qIMsg.PktByteList[3]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)val32, val32, "Reserved: " + val32.ToString(), ByteInd._3_26, byteIndexString));

                byteIndexString = "[7:7]";
                x = qIMsg.PktByteList[4];
                // Bits 7 and 6 of byte 4 are yes/no flags, and each is turned into a full sentence
                // instead of a number.
                byte val = (byte)((x >> 7) & 0x01);
                string strVal = "";
                if (val == 1)
                    strVal = "Device has battery";
                else
                    strVal = "Device don't have battery";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_BATT, val, val, "Battery: " + strVal, ByteInd.B4, byteIndexString));

                byteIndexString = "[6:6]";
                val = (byte)((x >> 6) & 0x01);
                if (val == 1)
                    strVal = "Connected to wired power source";
                else
                    strVal = "Not Connected to wired power source";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Wired, val, val, strVal, ByteInd.B4, byteIndexString));

                byteIndexString = "[5:4]";
                val = (byte)((x >> 4) & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B4, byteIndexString));

                byteIndexString = "[3:0]";
                // The low nibble of byte 4 is stored raw and halved for the value. A nibble of 5
                // shows "2.5", and the range runs from 0 to 7.5.
                val = (byte)(x & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_MIN, val, (val * 0.5), "Minimum charge level: " + (val * 0.5).ToString("#0.##"), ByteInd.B4, byteIndexString));

                val = qIMsg.PktByteList[5];
                byteIndexString = "[7:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B5, byteIndexString));

                x = qIMsg.PktByteList[6];
                // Byte 6 holds three fields: bits 7 to 5 give the number of concurrent streams (0
                // to 7), bits 4 to 2 a raw buffer-size code (0 to 7), and bits 1 to 0 are
                // reserved.
                val = (byte)((x >> 5) & 0x07);
                byteIndexString = "[7:5]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_MC, val, val, "No of concurrent data stream PRx supports: " + val.ToString(), ByteInd.B6, byteIndexString));

                val = (byte)((x >> 2) & 0x07);
                byteIndexString = "[4:2]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_BSize, val, val, "Buffer size: " + val.ToString(), ByteInd.B6, byteIndexString));

                val = (byte)(x & 0x03);
                byteIndexString = "[1:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B6, byteIndexString));

                x = qIMsg.PktByteList[7];
                // Bit 7 of byte 7 is the NFC flag, shown as "Yes" or "No".
                val = (byte)((x >> 7) & 0x01);
                byteIndexString = "[7:7]";
                if (val == 1)
                    strVal = "Yes";
                else
                    strVal = "No";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_NFC, val, val, "Device has NFC Tag: " + strVal, ByteInd.B7, byteIndexString));

                val = (byte)(x & 0x3F);
                byteIndexString = "[6:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B7, byteIndexString));

                x = qIMsg.PktByteList[8];
                val = x;
                byteIndexString = "[7:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B8, byteIndexString));

            }
            return qIMsgElements;
        }


        /// <summary>
        /// This Function Decodes PRx Power Loss Accounting Parameters packets
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> PowerLossAccountingParameters_PacketDecode(QIMsg qIMsg)
        {
            // Reads a reserved byte and then three unscaled big-endian 16-bit coefficients from
            // bytes 2 to 7.
            List<QIMsgElement> lst = new List<QIMsgElement>();
            // The highest index read is 7, so the packet needs at least eight bytes.
            if (qIMsg.PktByteList.Count > 7)
            {
                string byteIndexString = "[7:0]";
                UInt32 x = qIMsg.PktByteList[1];
                lst.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)x, x, "Reserved: " + x.ToString(), ByteInd.B1, byteIndexString));

                x = (((UInt32)qIMsg.PktByteList[2] << 8) | qIMsg.PktByteList[3]);
                lst.Add(new QIMsgElement(MsgDecodedEnum.PLA_ALPHA_FM, (int)x, x, "Alpha FM: " + x.ToString(), ByteInd._3_26, byteIndexString));

                x = (((UInt32)qIMsg.PktByteList[4] << 8) | qIMsg.PktByteList[5]);
                lst.Add(new QIMsgElement(MsgDecodedEnum.PLA_ALPHA_FM_DC, (int)x, x, "Alpha_FM_DC: " + x.ToString(), ByteInd._5_32, byteIndexString));

                x = (((UInt32)qIMsg.PktByteList[6] << 8) | qIMsg.PktByteList[7]);
                lst.Add(new QIMsgElement(MsgDecodedEnum.PLA_G_COIL, (int)x, x, "g_coil_TX: " + x.ToString(), ByteInd._7_38, byteIndexString));
            }
            return lst;
        }
        #region SimultaneousAuxiliaryDataTransportPacketDecode
        /// <summary>
        /// This function decodes Simultaneous Auxiliary Data Transports packets
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns></returns>
        public List<QIMsgElement> SimultaneousAuxiliaryDataTransportPacketDecode(QIMsg qIMsg)
        {
            // Decodes an auxiliary data transport packet: the stream number from byte 1, followed
            // by one element per payload byte. One decoder serves all the setup request and
            // response types in both dispatch tables.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                //[7:4]
                string byteIndexString = "[7:4]";
                byte byteData = qIMsg.PktByteList[1];
                // Shifting a byte right by four already leaves only 0 to 15, so masking with 0xFF
                // keeps that same upper-nibble value.
                byte data = (byte)(((byteData >> 4) & 0xFF));//4-bits are reserved
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, data, data, "Reserved: " + data.ToString(), ByteInd.B1, byteIndexString));

                //[3:0]
                byteIndexString = "[3:0]";
                data = (byte)(byteData & 0x0F);
                string strStream = "Unknown";
                // The stream names here match the other decoders, except that codes 3 to 15 read
                // only "Reserved".
                if (data == 0x00)
                    strStream = "Configuration stream";
                else if (data == 0x01)
                    strStream = "Reserved for Qi Authentication";
                else if (data == 0x02)
                    strStream = "HID Stream";
                else if (data >= 0x03 && data <= 0x0F)
                    strStream = "Reserved";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DATA_STREAM_NO, data, data, strStream, ByteInd.B1, byteIndexString));

                // The loop starts again at byte 1, so the byte split above also appears as a
                // payload element. Each element is tagged with its loop index cast straight to
                // ByteInd.
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    byteData = qIMsg.PktByteList[i];
                    // The "X" format writes uppercase hex without padding, so 0x0A prints as
                    // "Payload: 0xA" and 0xFF as "Payload: 0xFF".
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SDTParameter, byteData, byteData, "Payload: 0x" + byteData.ToString("X").ToUpper(), (ByteInd)i, byteIndexString));
                }
            }
            return qIMsgElements;
        }
        #endregion

        #region PTx Packets
        /// <summary>
        /// This Function decodes PTx PTx_EndPower packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> EndOFPower_PTx_Decode(QIMsg qi_Msg)
        {
            // Decodes the transmitter's end-power reason from the low nibble of byte 1 and keeps
            // the high nibble as a separate element. The reason codes here are a different set
            // from the receiver's list.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string byteIndexString = "[7:4]";
                byte byteData = qi_Msg.PktByteList[1];
                byte data = (byte)(((byteData >> 4) & 0x0F));//4-bits are reserved
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, data, data, data.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[3:0]";
                data = (byte)(byteData & 0x0F);
                // Codes 0 to 4 are named and 5 to 15 are reserved, so every nibble gets a label.
                // Byte 0x03 reads "Insufficient Power".
                string  strFrMode = "Unknown";
                if (data == 0x00)
                    strFrMode = "Generic";
                else if (data == 0x01)
                    strFrMode = "Reserved";
                else if (data == 0x02)
                    strFrMode = "Thermally Constrained";
                else if (data == 0x03)
                    strFrMode = "Insufficient Power";
                else if (data == 0x04)
                    strFrMode = "Coex Mitigation";
                else if (data >= 0x05 && data <= 0x0F)
                    strFrMode = "Reserved";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_3_0, data, data, strFrMode, ByteInd.B1, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This Function decodes PTx Regulation Control Status packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> RegulationControlStatus_PTx_Decode(QIMsg qi_Msg)
        {
            // Decodes the transmitter regulation status from the low nibble of byte 1. The upper
            // nibble is stored raw.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string byteIndexString = "[7:4]";
                byte byteData = qi_Msg.PktByteList[1];
                byte data = (byte)(((byteData >> 4) & 0x0F));//4-bits are reserved
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, data, data, data.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[3:0]";
                data = (byte)(byteData & 0x0F);
                // Codes 0 to 3 have names and 4 to 15 are reserved, which covers every possible
                // nibble.
                string strFrMode = "Unknown";
                if (data == 0x00)
                    strFrMode = "Normal Operation";
                else if (data == 0x01)
                    strFrMode = "Reached maximum allocated power";
                else if (data == 0x02)
                    strFrMode = "System protections enabled";
                else if (data == 0x03)
                    strFrMode = "Reached maximum supported voltage";

                else if (data >= 0x04 && data <= 0x0F)
                    strFrMode = "Reserved";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.TX_REG_CNTRL_STATUS, data, data, strFrMode, ByteInd.B1, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This Function decodes PTx_ChargeStatus packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> ChargeStatus_PTx_Decode(QIMsg qi_Msg)
        {
            // Splits byte 1 into its top bit and a seven-bit charge code. Codes up to 100 are
            // shown as a level number, and 126 and 127 have fixed meanings.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 1)
            {
                string byteIndexString = "[7:7]";
                byte byteData = qi_Msg.PktByteList[1];
                byte data = (byte)(((byteData >> 7) & 0x01));
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, data, data, data.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[6:0]";
                // Byte 0xB2 has a top bit of 1 and a code of 0x32, which is 50, shown as "Battery
                // Charge level: 50". The branches cover all values 0 to 127, so "Unknown" never
                // remains.
                data = (byte)(byteData & 0x7F);
                string strFrMode = "Unknown";
                if (data <= 100)
                    strFrMode = "Battery Charge level: " + data.ToString();
                else if (data >= 101 && data <= 125)
                    strFrMode = "Reserved";
                else if (data == 126)
                    strFrMode = "Battery level is temporarily not available";
                else if (data == 127)
                    strFrMode = "Device does not have a battery";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.TX_CHRGE_STATUS, data, data, strFrMode, ByteInd.B1, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This Function decodes PTx GetRequest packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> GetRequest_PTx_Decode(QIMsg qi_Msg)
        {
            // Decodes a transmitter's request for a receiver item. Byte 1 is stored whole, and
            // byte 2 splits into three reserved bits and a five-bit item selector.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 2)
            {
                string byteIndexString = "[7:0]";
                byte byteData = qi_Msg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, byteData, byteData, byteData.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[7:5]";
                byteData = qi_Msg.PktByteList[2];
                byte data = (byte)(((byteData >> 0x05) & 0x7));
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, data, data, data.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[4:0]";
                // Byte 0x24 gives a selector of 4, "PRx Enabled Data Streams". The remaining
                // branches name 1 to 3 and mark 0 and 5 to 31 as reserved, so every value is
                // covered.
                data = (byte)(byteData & 0x1F);
                string strFrMode = "Unknown";
                if (data == 0x01)
                    strFrMode = "Power Loss Accounting Parameters";
                else if (data == 0x02)
                    strFrMode = "Receiver Identification";
                else if (data == 0x03)
                    strFrMode = "PRx Charge Status";
                else if (data == 0x04)
                    strFrMode = "PRx Enabled Data Streams";
                else if (data == 0x00 || (data >= 0x05 && data <= 0x1F))
                    strFrMode = "Reserved";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.REQUESTED_PARAMETER, data, data, strFrMode, ByteInd.B2, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This Function Decodes PTx EnabledDataStreams packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> EnabledDataStreams_PTx_Decode(QIMsg qi_Msg)
        {
            // Joins bytes 1 and 2 into a 16-bit stream mask and reports it as a single number,
            // without the per-bit names the receiver version produces.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 2)
            {
                string byteIndexString = "[7:0]";
                byte htbyte = qi_Msg.PktByteList[1];
                byte ltbyte = qi_Msg.PktByteList[2];
                // Bytes 0x00 and 0x05 give 5, meaning bits 0 and 2 are set. The text appends the
                // decimal number directly after the label.
                UInt32 data  = (((UInt32)htbyte << 8) | ltbyte);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EDS, (int)data, data, "Supported streams bitmask" + data.ToString(), ByteInd._1_35, byteIndexString));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// This Function decodes PTx InvertorVoltage packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> InvertorVoltage_PTx_Decode(QIMsg qi_Msg)
        {
            // Reads a 14-bit inverter voltage from byte 2's low six bits and byte 3, with byte 1
            // and byte 2's top two bits kept as separate elements.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string byteIndexString = "[7:0]";
                byte byteData = qi_Msg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, byteData, byteData, byteData.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[7:6]";
                byteData = qi_Msg.PktByteList[2];
                byte data =(byte)(((byteData >> 6) & 0x03));//2-bits are reserved
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, data, data, data.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[5:0]";
                data =(byte)(byteData & 0x3F);
                byte lbyte = qi_Msg.PktByteList[3];
                // The six-bit part is shifted up eight and joined with byte 3, giving 0 to 16383,
                // stored unscaled. Bytes 0x41 and 0x00 give 1 << 8, which is 256, because the top
                // two bits of 0x41 are dropped.
                UInt32 finalvalue = (UInt32)((data << 8)|lbyte);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.INVRTR_VOLTG, (int)finalvalue, finalvalue, finalvalue.ToString(), ByteInd._3_26, byteIndexString));
            }             
            return qIMsgElements;
        }



        /// <summary>
        /// This Function decodes PTx SDR packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> SDSR_PTx_Decode(QIMsg qi_Msg)
        {
            // Follows the same byte layout as the receiver's stream response decoder: byte 1
            // whole, a stream number in byte 2's low nibble, and a response type in byte 3. Only
            // the display texts differ.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string byteIndexString = "[7:0]";
                byte byteData = qi_Msg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, byteData, byteData, byteData.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[7:4]";
                byteData = qi_Msg.PktByteList[2];
                byte data = (byte)(((byteData >> 4) & 0x0F));//4-bits are reserved
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, data, data, data.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[3:0]";
                data = (byte)(byteData & 0x0F);
                string strTrnsfrPktTyp = "Unknown";
                // The stream number and the response code below each cover every possible value
                // with a name or "Reserved", so neither text stays "Unknown".
                if(data == 0x00)
                    strTrnsfrPktTyp = "Configuration stream";
                else if (data == 0x01)
                    strTrnsfrPktTyp = "Reserved for Qi Authentication";
                else if (data == 0x02)
                    strTrnsfrPktTyp = "HID Stream";
                else if (data >= 0x03 && data <= 0x0F)
                    strTrnsfrPktTyp = "Reserved";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DATA_STREAM_NO, data, data, strTrnsfrPktTyp, ByteInd.B2, byteIndexString));

                byteIndexString = "[7:0]";
                byteData = qi_Msg.PktByteList[3];
                strTrnsfrPktTyp = "Unknown";
                if (byteData == 0x00)
                    strTrnsfrPktTyp = "ACK";
                else if (byteData == 0x01)
                    strTrnsfrPktTyp = "Unexpected";
                else if (byteData == 0x02)
                    strTrnsfrPktTyp = "ERR_Busy";
                else if (byteData == 0x03)
                    strTrnsfrPktTyp = "ERR_CRC";
                else if (byteData >= 0x04 && byteData <= 0xFF)
                    strTrnsfrPktTyp = "Reserved";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DATA_STREAM_RESPONSE_TYPE, byteData, byteData, strTrnsfrPktTyp, ByteInd.B3, byteIndexString));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// This Function decodes PTx Estimated_K packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> Estimated_KEST_PTx_Decode(QIMsg qi_Msg)
        {
            // Reads the transmitter's estimated K as a 12-bit number made from byte 2's low nibble
            // and byte 3, with byte 1 and the reserved upper nibble as separate elements.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string byteIndexString = "[7:0]";
                byte htbyte = qi_Msg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, htbyte, htbyte, htbyte.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[7:4]";
                htbyte = qi_Msg.PktByteList[2];
                byte data = (byte)(((htbyte >> 4) & 0x0F));//4-bits are reserved
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, data, data, data.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[3:0]";
                data = (byte)(htbyte & 0x0F);
                // Bytes 0x0F and 0xFF give 4095, the largest possible value; the number is stored
                // without scaling.
                UInt32 ltbyte = (UInt32)data << 8 | qi_Msg.PktByteList[3];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.KEST_LSB, (int)ltbyte, ltbyte, "Estimated K value" + ltbyte.ToString(), ByteInd._3_26, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This Function decodes PTx Pong packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> Pong_PTx_Decode(QIMsg qi_Msg)
        {
            // Records bytes 1, 2 and 3 whole, with byte 2 as the pong ID and byte 3 as the data
            // value. This matches the layout the receiver ping decoder reads.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 3)
            {
                string byteIndexString = "[7:0]";
                byte byteData = qi_Msg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, byteData, byteData, byteData.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[7:0]";
                byteData = qi_Msg.PktByteList[2];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PongID, byteData, byteData, byteData.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[7:0]";
                byteData = qi_Msg.PktByteList[3];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DataValue, byteData, byteData, byteData.ToString(), ByteInd.B3, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This Function decodes PTx SADC packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> SADC_PTx_Decode(QIMsg qi_Msg)
        {
            // Follows the same layout as the receiver's auxiliary data control decoder: request
            // type in byte 1, stream number in byte 2, and a 16-bit parameter code in bytes 3 and
            // 4.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 4)
            {
                string byteIndexString = "[7:4]";
                byte byteData = qi_Msg.PktByteList[1];
                byte data = (byte)(((byteData >> 4) & 0x0F));//4-bits are reserved
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, data, data, data.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[3:3]";
                data = (byte)(((byteData >> 3) & 0x01));
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, data, data,  data.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[2:0]";
                data = (byte)(byteData & 0x07);
                // The request type starts empty instead of "Unknown", but all eight three-bit
                // values are named below, so it is always filled.
                string strReqType = "";
                if(data == 0x00)
                    strReqType = "Reset all incoming and outgoing data transports";
                else if (data == 0x01)
                    strReqType = "Reset incoming and outgoing data transport for stream";
                else if (data == 0x02)
                    strReqType = "Close and abort data transport";
                else if (data == 0x03)
                    strReqType = "Close and complete data transport";
                else if (data == 0x04)
                    strReqType = "Open data transport";
                else if (data == 0x05 || data == 0x06)
                    strReqType = "Reserved";
                else if (data == 0x07)
                    strReqType = "Test Mode: Close and loopback";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST, data, data, "Request Type: " + strReqType, ByteInd.B1, byteIndexString));

                byteIndexString = "[7:4]";
                byteData = qi_Msg.PktByteList[2];
                data = (byte)(((byteData >> 4) & 0x0F));//4-bits are reserved
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, data, data, data.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[3:0]";
                data = (byte)(byteData & 0x0F);
                string strstream = "Unknown";
                if (data == 0x00)
                    strstream = "Configuration Stream";
                else if (data == 0x01)
                    strstream = "Reserved for Qi Authentication";
                else if (data == 0x02)
                    strstream = "HID Stream";
                else if (data >= 0x03 && data <= 0x0F)
                    strstream= "Reserved";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DATA_STREAM_NO, data, data, strstream, ByteInd.B2, byteIndexString));

                byteIndexString = "[7:0]";
                strstream = "Unknown";
                byteData = qi_Msg.PktByteList[3];
                // Only codes 2, 3 and 4 are named. The text is the name followed by the number, so
                // 0x0003 reads "CRC-16 computed on the payload 3", and an unlisted code such as 9
                // reads "Unknown 9".
                UInt32 byteData16 = (((UInt32)byteData) << 8 | qi_Msg.PktByteList[4]);
                if (byteData16 == 0x02)
                    strstream = "Abort Reason";
                else if(byteData16 == 0x03)
                    strstream = "CRC-16 computed on the payload";
                else if (byteData16 == 0x04)
                    strstream = "Transfer size in bytes";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.REQUESTED_PARAMETER, (int)byteData16, byteData16, strstream + " " + byteData16.ToString(), ByteInd._5_29, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This Function decodes PTx Report packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> Report_PTx_Decode(QIMsg qi_Msg)
        {
            // Reads a report in which the top three bits of byte 1 are a command, the low five
            // bits a type, and bytes 2 to 5 always one 32-bit data value, whatever the type.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 5)
            {
                string byteIndexString = "[7:5]";
                byte byteData = qi_Msg.PktByteList[1];
                byte data = (byte)(((byteData >> 5) & 0x07));
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_Report_Command, data, data, data.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[4:0]";
                data = (byte)(byteData & 0x1F);
                string strstream = "Unknown";
                // Type 3 reads "Chime Support Parameters", and every other five-bit value reads
                // "Reserved".
                if (data <= 0x02 || (data >= 0x04 && data <= 0x1F))
                    strstream = "Reserved";
                else if (data == 0x03)
                    strstream = "Chime Support Parameters";
                else if (data == 0x04)
                    strstream = "Transfer size in bytes";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_Report_Type, data, data, strstream, ByteInd.B1, byteIndexString));

                byteIndexString = "[7:0]";
                // The bytes are joined big-endian, as in the receiver report. The int copy is
                // negative for values at or above 0x80000000 under default unchecked conversion.
                UInt32 byteData32 = (UInt32)qi_Msg.PktByteList[2] << 24 | (UInt32)qi_Msg.PktByteList[3] << 16 | (UInt32)qi_Msg.PktByteList[4] << 8 | qi_Msg.PktByteList[5];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_Report_Data, (int)byteData32, byteData32, byteData32.ToString(), ByteInd._5_27, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Decodes PTx Extended identification Packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> ExtendedPowerTransmitter_Identification_PTx_Decode(QIMsg qi_Msg)
        {
            // Reads transmitter identification from bytes 1 to 9: a selector nibble, reserved
            // bits, a 20-bit device identifier and a 19-bit reserved tail.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            // Index 9 is the highest read, so at least ten bytes are required.
            if (qi_Msg.PktByteList.Count > 9)
            {
                string byteIndexString = "[7:4]";
                byte x = qi_Msg.PktByteList[1];
                byte val = (byte)((x >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, val, val, val.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[3:0]";
                val = (byte)(x & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B1, byteIndexString));
               
                byteIndexString = "[7:0]";
                // Bytes 2, 3 and 4 are joined big-endian into one 24-bit reserved value.
                uint UpVal = (((UInt32)qi_Msg.PktByteList[2] << 16) | ((UInt32)qi_Msg.PktByteList[3] << 8) | qi_Msg.PktByteList[4]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)UpVal, UpVal, "Reserved: " + UpVal.ToString(), ByteInd._3_28, byteIndexString));

                byteIndexString = "[7:7]";
                x = qi_Msg.PktByteList[5];
                val = (byte)((x >> 7) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B5, byteIndexString));

                byteIndexString = "[6:0] + B5 + B6[7:3]";
                val = (byte)(x & 0x7F);
                string strTemp = "Unknown";
                byte x1 = (byte)((qi_Msg.PktByteList[7] >> 3) & 0x1F);
                // The identifier is built like the receiver's random identifier: the low seven
                // bits of byte 5 shifted up 13, byte 6 shifted up 5, and the top five bits of byte
                // 7. Bytes 0x00, 0x00 and 0xA0 give 0xA0 >> 3, which is 20.
                UInt32 val32 = ((UInt32)val << 13) | ((UInt32)qi_Msg.PktByteList[6] << 5) | x1;
                if (val32 == 1)
                    strTemp = "Stationary";
                else if ((val32 >= 2 && val32 <= 9) || (val32 >= 11 && val32 <= 19) ||
                    (val32 >= 21 && val32 <= 31) || val32 == 0)
                    strTemp = "Reserved";
                else if (val32 == 10)
                    strTemp = "Battery Pack";
                else if (val32 == 20)
                    strTemp = "Phone";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Tx_Id, (int)val32, val32, "Device Identifier" + val32.ToString(), ByteInd._7_37, byteIndexString));

                byteIndexString = "[7:0]";
                byte x2 = (byte)(qi_Msg.PktByteList[7] & 0x07);
                // The three bits of byte 7 not used by the identifier, followed by bytes 8 and 9,
                // form a 19-bit value from 0 to 524287.
                UInt32 val32d = (((UInt32)x2 << 16) | ((UInt32)qi_Msg.PktByteList[8] << 8) | qi_Msg.PktByteList[9]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)val32d, val32d, "Reserved: " + val32d.ToString(), ByteInd._7_40, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This Function decodes PTx ExtPTx_ExtendedCaps packets
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(QIMsg qi_Msg)
        {
            // Reads transmitter capabilities: two 10-bit power values scaled by 0.1, a flag byte
            // with a four-bit limit reason, a byte with buffer and stream counts, and a 16-bit
            // reserved tail.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                string byteIndexString = "[7:4]";
                byte x = qi_Msg.PktByteList[1];
                byte val = (byte)((x >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndOFPower_7_4, val, val, val.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[3:0]";
                val = (byte)(x & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved" + val.ToString(), ByteInd.B1, byteIndexString));

                x = qi_Msg.PktByteList[2];
                val = (byte)((x >> 2) & 0x3F);
                byteIndexString = "[7:2]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved" + val.ToString(), ByteInd.B2, byteIndexString));

                byteIndexString = "[1:0]";
                x = (byte)(qi_Msg.PktByteList[2] & 0x03);
                // The low two bits of byte 2 and all of byte 3 form a 10-bit value from 0 to 1023.
                // Bytes 0x01 and 0x2C give 300, which scales to 30.
                UInt32 val32 = (UInt32)x << 8 | qi_Msg.PktByteList[3];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Potential_Load_Power, (int)val32, (val32 * 0.1), "Potential Load Power value" + (val32 * 0.1).ToString(), ByteInd._3_26, byteIndexString));

                byteIndexString = "[7:2]";
                x = (byte)((qi_Msg.PktByteList[4] >> 2) & 0x3F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, x, x, "Reserved" + x.ToString(), ByteInd.B4, byteIndexString));

                byteIndexString = "[1:0]";
                x = (byte)(qi_Msg.PktByteList[4] & 0x03);
                // The negotiable power uses the same 10-bit layout and 0.1 scale, taken from bytes
                // 4 and 5.
                UInt32 B52 = (UInt32)x << 8 | qi_Msg.PktByteList[5];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Negotiable_Load_Power, (int)B52, (B52 * 0.1), "Negotiable Load Power value" + (B52 * 0.1).ToString(), ByteInd._5_32, byteIndexString));

                byteIndexString = "[7:7]";
                x = qi_Msg.PktByteList[6];
                // Byte 6 is read bit by bit: 7 and 5 are reserved, 6 is the battery flag, 4 is the
                // tether flag, and 3 to 0 hold the limit reason.
                val = (byte)((x >> 7) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B6, byteIndexString));

                byteIndexString = "[6:6]";
                val = (byte)((x >> 6) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_BATT, val, val, "Battery: " + val.ToString(), ByteInd.B6, byteIndexString));

                byteIndexString = "[5:5]";
                val = (byte)((x >> 5) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B6, byteIndexString));

                byteIndexString = "[4:4]";
                val = (byte)((x >> 4) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Wired, val, val, "Tether: " + val.ToString(), ByteInd.B6, byteIndexString));

                byteIndexString = "[3:0]";
                val = (byte)(x & 0x0F);
                string strtemp = "Unknown";
                // Codes 0 to 7 are named and 8 to 15 are reserved, so every nibble gets a label.
                if(val == 0x00)
                    strtemp = "No Limit, Potential Load Power is equal to Negotiable Load Power";
                else if(val == 0x01)
                    strtemp = "Not Authenticated";
                else if(val == 0x02)
                    strtemp = "Foriegn Object Presence";
                else if(val == 0x03)
                    strtemp = "Brown-Out Protection";
                else if(val == 0x04)
                    strtemp = "Over Temperature";
                else if(val == 0x05)
                    strtemp = "Maximum Inverter Voltage Reached";
                else if(val == 0x06)
                    strtemp = "Over Current";
                else if(val == 0x07)
                    strtemp = "Maximum Available Power";
                else if(val >= 0x08 && val <= 0x0F)
                    strtemp = "Reserved";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Limit_Reason, val, val, "Power Limit Reason: " + strtemp.ToString(), ByteInd.B6, byteIndexString));

                x = qi_Msg.PktByteList[7];
                // The bit order in this byte differs from the receiver capabilities byte. Buffer
                // size sits in bits 5 to 3 and the concurrent stream count in bits 2 to 0, whereas
                // the receiver places the stream count in bits 7 to 5.
                val = (byte)((x >> 6) & 0x03);
                byteIndexString = "[7:6]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, "Reserved: " + val.ToString(), ByteInd.B7, byteIndexString));

                val = (byte)((x >> 3) & 0x07);
                byteIndexString = "[5:3]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ExRequestBuffer, val, val, "Buffer Size: " + val.ToString(), ByteInd.B7, byteIndexString));

                val = (byte)(x & 0x07);
                byteIndexString = "[2:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.P_MC, val, val, "Concurrent Data Streams: " + val.ToString(), ByteInd.B7, byteIndexString));

                x = qi_Msg.PktByteList[8];
                val = qi_Msg.PktByteList[9];
                byteIndexString = "[7:0]";
                // Bytes 8 and 9 are joined big-endian into one reserved 16-bit field.
                UInt32 val32b = (((UInt32)x << 8) | val);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)val32b, val32b, "Reserved: " + val32b.ToString(), ByteInd._9_41, byteIndexString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// This function decodes PTx Power Loss Accounting Parameters packet
        /// </summary>
        /// <param name="qi_Msg"></param>
        /// <returns></returns>
        public List<QIMsgElement> PowerLossAccounting_Params_PTx_Decode(QIMsg qi_Msg)
        {
            // Reads the transmitter's loss parameters: byte 1 whole as reserved, then two
            // big-endian 16-bit fields, the first being the unscaled receiver coil value and the
            // second reserved.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            // Index 5 is the highest read, so the packet needs at least six bytes, fewer than the
            // receiver version's check for the same message type.
            if (qi_Msg.PktByteList.Count > 5)
            {
                string byteIndexString = "[7:0]";
                byte x = qi_Msg.PktByteList[1];
                byte val = x;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val, val, val.ToString(), ByteInd.B1, byteIndexString));

                byteIndexString = "[7:0]";
                // Bytes 2 and 3 give the coil value high byte first; 0x01 and 0x00 give 256.
                UInt32 val32 = (((UInt32)qi_Msg.PktByteList[2] << 8) | qi_Msg.PktByteList[3]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PLA_G_COIL_RX, (int)val32, val32, "g_coil_RX: " + val32.ToString(), ByteInd._3_26, byteIndexString));

                val32 = (((UInt32)qi_Msg.PktByteList[4] << 8) | qi_Msg.PktByteList[5]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)val32, val32, "Reserved: " + val32.ToString(), ByteInd._5_32, byteIndexString));


            }
            return qIMsgElements;
        }
        #endregion

    }
}
