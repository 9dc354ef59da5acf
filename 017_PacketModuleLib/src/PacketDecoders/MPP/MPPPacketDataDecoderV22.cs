/*
 * Turns MPP packet payload bytes into lists of QIMsgElement fields, each built from a tag, a raw
 * value, a scaled value, a text, a byte position and a bit-range label. MPP_MessageDecoder uses
 * IsPTxPkt to pick the receiver or transmitter table of message types. It runs the matching
 * decoder over qIMsg.PktByteList and appends the fresh list to qIMsg.iMsgElements. Unlisted types,
 * and Specific Request codes not handled here, go to the V21 decoder along with the V20 one. Each
 * field decoder reads from index 1 on and returns an empty list when its own byte-count check
 * fails. The authentication decoders read the shared DecodeHelper.DecodedADCData, and the extended
 * identification decoder can set DecodedisMPPRestrictedmode.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using static AppFrameWork.DecodeHelper;
using static AppFrameWork.StaticHelpers;



namespace PacketModuleLib.PacketDecoders.MPP
{
    /// <summary>
    /// Holds no fields of its own, so one instance can serve any number of packets. The only
    /// outside state its methods touch is DecodeHelper.DecodedADCData, read by both auxiliary-data
    /// decoders, and DecodedisMPPRestrictedmode, written by ExtendedIdentificationPacketDecode.
    /// </summary>
    public class MPPPacketDataDecoderV22
    {
        /// <summary>
        /// Routes one packet. IsPTxPkt false selects the receiver-to-transmitter table and true
        /// selects the transmitter-to-receiver table. Each case appends a decoder's list with
        /// AddRange, so elements already on the message are kept, and a second call on the same
        /// message adds a second copy. The V21 argument defaults to null but is dereferenced in
        /// both default arms and in the Specific Request fallback, so callers must supply it
        /// whenever those paths can be reached. The V20 decoder is never used here; it is only
        /// forwarded.
        /// </summary>
        public void MPP_MessageDecoder(AppFrameWork.QIMsg qIMsg, bool IsPTxPkt = false, MPPPacketDataDecoderV21 mPPPacketDataDecoderV21 = null, MPPPacketDataDecoder mPPPacketDataDecoderV20 = null)
        {
           
            if (!IsPTxPkt)
            {
                // msgType alone selects the decoder on this side. The packet bytes are not
                // inspected until the chosen method runs.
                switch (qIMsg.msgType)
                {

                    //PRx ─ Specific Request (0x20)
                    case MsgType.SpecificRequest:
                        // Specific Request is the only receiver case that also receives the V21
                        // decoder. Request codes the V22 method does not recognise are decoded by
                        // the V21 method of the same name instead.
                        qIMsg.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsg, mPPPacketDataDecoderV21));
                        break;
                    //PRx ─ Get Request
                    case MsgType.Get_Request:
                        qIMsg.iMsgElements.AddRange(GetRequestPacketDecode(qIMsg));
                        break;
                    //PRx ─ Mated-Q Coefficients
                    case MsgType.Mated_Q_Coeff:
                        qIMsg.iMsgElements.AddRange(Mated_Q_Coeff(qIMsg));
                        break;
                    //PRx ─ Cal Enter (0x2C)
                    case MsgType.CAL_Enter_req:
                        qIMsg.iMsgElements.AddRange(CAL_ENTER(qIMsg));
                        break;
                    //PRx ─ Cal Exit
                    case MsgType.CAL_Exit_req:
                        qIMsg.iMsgElements.AddRange(CAL_EXIT(qIMsg));
                        break;
                    //PRx ─ Cal Capture
                    case MsgType.CAL_Capture_req:
                        qIMsg.iMsgElements.AddRange(CAL_capture(qIMsg));
                        break;
                    //PRx ─ Cal op
                    case MsgType.CAL_Op_req:
                        qIMsg.iMsgElements.AddRange(CAL_op(qIMsg));
                        break;
                    //PRx ─ PLA_2 Packet (0x88)
                    case MsgType.PLA_2:
                        qIMsg.iMsgElements.AddRange(PLA_2(qIMsg));
                        break;
                    //PRx ─ PLA_2 Parameters Packet (0x90)
                    case MsgType.PLAP_2:
                        qIMsg.iMsgElements.AddRange(PLAP_2(qIMsg));
                        break;
                    //PRx ─ Mode Select Request (0x13)
                    case MsgType.Mode_Select_Req:
                        qIMsg.iMsgElements.AddRange(Mode_Select_Request(qIMsg));
                        break;
                    //PRx ─ Simultaneous Auxiliary Data (ADT and FOD) Transport Packets
                    case MsgType.Auth_Request:
                    case MsgType.Auth_Response:
                    case MsgType.Cooling_req:
                    case MsgType.Cooling_rsp:
                    case MsgType.Unknow_Cooling_req:
                    case MsgType.Unknow_Cooling_rsp:
                        qIMsg.iMsgElements.AddRange(SimultaneousAuxiliaryDataTransportPacketDecode(qIMsg));
                        break;
                    //PRx ─ End Power Transfer Packet (0x02)
                    case MsgType.End_Power_Transfer_Req:
                        qIMsg.iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsg));
                        break;
                    //PRx ─  KEST Coefficients (0x50)
                    case MsgType.KEST_Coefficients:
                        qIMsg.iMsgElements.AddRange(KEST_Coefficients(qIMsg));
                        break;
                   
                    //PRx ─  Extended Identification Packet
                    case MsgType.Extended_Id:
                        qIMsg.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsg));
                        break;


                    //Cloak
                    case MsgType.Cloak_MPPTPR:
                        // Cloak_MPPTPR appears in both tables but maps to different methods. Here
                        // it reads a 3-bit reason with eight named values. The transmitter side
                        // calls Cloak, which reads a 4-bit reason with its own list of texts.
                        qIMsg.iMsgElements.AddRange(Cloak_MPPTPR(qIMsg));
                        break;

                    default:
                        //MPP V20 and 21 
                        mPPPacketDataDecoderV21.MPP_MessageDecoder(qIMsg, IsPTxPkt, mPPPacketDataDecoderV20);
                        break;
                }
            }
            else
            {
                switch (qIMsg.msgType)
                {
                    
                    //PTx ─ Extended Power Transmitter Extended Capabilities Packet
                    case MsgType.ExtendedPowerTransmitter_ExtendedCaps_PTx:
                        // The transmitter side mirrors the receiver switch. Each case adds one
                        // decoder's elements, and unlisted types fall through to the V21 decoder
                        // in the default arm below.
                        qIMsg.iMsgElements.
                            AddRange(ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(qIMsg));

                        break;
                    //PTx ─ Mated-Q Result Packet
                    case MsgType.MatedQ_Result:
                        qIMsg.iMsgElements.AddRange(MatedQ_Result(qIMsg));
                        break;
                    //PTx ─ Cal Enter (0x34)
                    case MsgType.Cal_Enter_Rsp:
                        qIMsg.iMsgElements.AddRange(Cal_Enter_resp(qIMsg));
                        break;
                    //PTx ─ Cal Capture Rsp(0x14)
                    case MsgType.Cal_Capture_Rsp:
                        qIMsg.iMsgElements.AddRange(Cal_Capture_Rsp(qIMsg));
                        break;
                    //PTx ─ Cal op RSP
                    case MsgType.Cal_Op_Rsp:
                        qIMsg.iMsgElements.AddRange(Cal_Op_Rsp(qIMsg));
                        break;
                    //PTx ─ Cal Cap (0x43)
                    case MsgType.Cal_Cap:
                        qIMsg.iMsgElements.AddRange(Cal_Cap(qIMsg));
                        break;
                    //PTx ─ PLA_2 Parameters Packet as FSK
                    case MsgType.PLAP_2_FSK:
                        qIMsg.iMsgElements.AddRange(PLAP_2_FSK(qIMsg));
                        break;
                    //PTx ─ Mode Select Status
                    case MsgType.Mode_Select_Stat:
                        qIMsg.iMsgElements.AddRange(Mode_Select_Status(qIMsg));
                        break;
                    //PTx ─ Mode Capability Packet (0x5A)
                    case MsgType.MODECAP:
                        qIMsg.iMsgElements.AddRange(MODECAP(qIMsg));
                        break;
                    //PTx ─ End Power Transfer Request (0x0A)
                    case MsgType.End_Power_Transfer_req:
                        qIMsg.iMsgElements.AddRange(End_Power_Transfer_Request(qIMsg));
                        break;
                    //PTx ─ Datapath Calibration Parameters
                    case MsgType.DPCAL_Param:
                        qIMsg.iMsgElements.AddRange(DPCAL_Param(qIMsg));
                        break;
                    //Cloak
                    case MsgType.Cloak_MPPTPR:
                        // The receiver-side Cloak_MPPTPR method is not used for transmitter
                        // packets. This call goes to Cloak, whose reason field is four bits wide.
                        qIMsg.iMsgElements.AddRange(this.Cloak(qIMsg));
                        break;
                    //PTx ─ Gain Measurement Parameters (0x61)
                    case MsgType.Gain_Parameters:
                        qIMsg.iMsgElements.AddRange(Gain_Measurement_Parameters(qIMsg));
                        break;
                    //PTx ─ Simultaneous Auxiliary Data (ADT and FOD) Transport Packets as FSK
                    case MsgType.Auth_Request_FSK:
                    case MsgType.Auth_Response_FSK:
                    case MsgType.Cooling_req_FSK:
                    case MsgType.Cooling_rsp_FSK:
                    case MsgType.Unknow_Cooling_req_FSK:
                    case MsgType.Unknow_Cooling_rsp_FSK:
                        // These FSK variants use a decoder that matches the receiver one for
                        // stream number and authentication, but reads different fields for cooling
                        // requests and responses and also decodes cooling error messages.
                        qIMsg.iMsgElements.AddRange(SimultaneousAuxiliaryDataTransportPacketDecode_FSK(qIMsg));
                        break;
                    //PTx ─ Mode XCAP
                    case MsgType.MODEXCAP:
                        qIMsg.iMsgElements.AddRange(MODEXCAP(qIMsg));
                        break;
                    //PTx-to-PRx ─ Error Status Packet
                    case MsgType.Error_Stat:
                        qIMsg.iMsgElements.AddRange(Error_Status(qIMsg));
                        break;
                    default:
                        //MPP V20 and 21 
                        mPPPacketDataDecoderV21.MPP_MessageDecoder(qIMsg, IsPTxPkt, mPPPacketDataDecoderV20);
                        break;
                }
            }
        }
        #region PRx 
        /// <summary>
        /// Needs at least three bytes: byte 1 is the request code and byte 2 its parameter. With
        /// fewer bytes nothing is decoded, and the V21 fallback is not called either. The code is
        /// tested against an if/else chain in the order written, so each code reaches exactly one
        /// branch. The final else hands the whole message to the V21 decoder and merges its list.
        /// In several branches spcCode is reused to hold sub-fields of byte 2 after the request
        /// element has been added.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg, MPPPacketDataDecoderV21 v21Decoder)
        {

            var iMsgList = new List<QIMsgElement>();
            // Default bit label for whole-byte fields. Some branches below set their own label in
            // offset before adding the request element.
            string sByteBitInfo = "[7:0]";
            string offset = "";
            if (qIMsg.PktByteList.Count > 2)
            {
                byte spcCode = qIMsg.PktByteList[1];
                byte paramValue = qIMsg.PktByteList[2];
                // Codes 0xF9 to 0xFC and 0xF1 produce only the reserved request element. Their
                // parameter byte is not decoded at all.
                if ((spcCode >= 0xF9 && spcCode <= 0xFC) || spcCode == 0xF1)
                {
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Reserved ", ByteInd.Byte1, sByteBitInfo));
                }
                else if (spcCode == 0xF0)
                {
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Frequency Selection", ByteInd.Byte1, sByteBitInfo));
                    offset = "[7:2]";
                    // Frequency Selection splits byte 2 into six reserved bits and a 2-bit
                    // selector. Example: 0x05 (0000 0101) gives reserved 1 and selector 1.
                    spcCode = (byte)((paramValue & 0xFC) >> 2);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, spcCode, spcCode, "Reserved: " + spcCode, ByteInd.Byte2, offset));
                    offset = "[1:0]";
                    spcCode = (byte)(paramValue & 0x03);
                    string desc = "";
                    // Only selector value 1 names a frequency. Values 0, 2 and 3 are all shown as
                    // Reserved.
                    if (spcCode == 0x01)
                        desc = "360 kHz";
                    else if (spcCode == 0x00 || spcCode == 0x02 || spcCode == 0x03)
                        desc = "Reserved";
                    else
                        desc = "Unknown";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.FrequencySelector, spcCode, spcCode, "Frequency Selector:" + desc, ByteInd.Byte2, offset));

                }
                else if (spcCode == 0xF3)
                {
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Extended Power Level Selection", ByteInd.Byte1, sByteBitInfo));
                    offset = "[7:0]";
                    // The parameter counts tenths of a watt. 0x64 (100) gives 10 W. The unscaled
                    // byte and the scaled double are passed side by side, so consumers can use
                    // either.
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ExtendedLoadPower, paramValue, paramValue * 0.1, "Load Power: " + (paramValue * 0.1).ToString() + "W", ByteInd.Byte2, offset));
                }
                else if (spcCode == 0xF5)
                {
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Cloak Ping Delay Low", ByteInd.Byte1, sByteBitInfo));
                    offset = "[7:0]";
                    // Same 0.1 step, in seconds. A parameter of 50 gives a cloak ping delay of 5
                    // S. The full byte is used, so the range is 0 to 25.5 S.
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CloakPingDelay1, paramValue, paramValue * 0.1, "Cloak Ping Delay: " + (paramValue * 0.1).ToString() + " S", ByteInd.Byte2, offset));

                }
                else if (spcCode == 0xF6)
                {
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Power Control Profile", ByteInd.Byte1, sByteBitInfo));
                    offset = "[7:1]";
                    // Only bit 0 of byte 2 carries the profile choice; bits 7:1 are shifted down
                    // and reported as one reserved number. Example: 0x01 produces the text
                    // '1-Low-K power profile'.
                    spcCode = (byte)((paramValue & 0xFE) >> 1);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, spcCode, spcCode, "Reserved", ByteInd.Byte2, offset));
                    offset = "[0:0]";
                    spcCode = (byte)(paramValue & 0x01);
                    string desc = "Unknown";
                    if (spcCode == 0x00)
                        desc = "Low-K power profile not Selected";
                    else if (spcCode == 0x01)
                        desc = "Low-K power profile";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PowerControlProfile, spcCode, spcCode, $"{spcCode}-" + desc, ByteInd.Byte2, offset));
                }
                else if (spcCode == 0xF7)
                {
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Cloak Ping Delay High", ByteInd.Byte1, sByteBitInfo));
                    offset = "[7:2]";
                    spcCode = (byte)((paramValue & 0xFC) >> 2);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, spcCode, spcCode, "Reserved", ByteInd.Byte2, offset));
                    offset = "[1:0]";
                    spcCode = (byte)(paramValue & 0x03);
                    // Only the low two bits are kept, so this delay is spcCode × 0.1 for spcCode 0
                    // to 3. Example: 0x06 gives reserved 1 and a scaled delay of 0.2.
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CloakPingDelay2, spcCode, spcCode * 0.1, "Cloak Delay: " + (spcCode * 0.1).ToString() + "S", ByteInd.Byte2, offset));
                }

                else if (spcCode == 0xF8)
                {
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Cloak Detect Ping Interval", ByteInd.Byte1, sByteBitInfo));
                    offset = "[7:4]";
                    // The high nibble is reserved, and the low nibble is a ping interval in 0.1 s
                    // steps. Example: 0x0A gives 1 S, and 0x0F, the largest, gives about 1.5 S.
                    spcCode = (byte)((paramValue & 0xF0) >> 4);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, spcCode, spcCode, "Reserved", ByteInd.Byte2, offset));
                    offset = "[3:0]";
                    spcCode = (byte)(paramValue & 0x0F);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.OffsetLoadPowerProt, spcCode, spcCode * 0.1, "Cloak Detect Ping Value: " + (spcCode * 0.1).ToString() + "S", ByteInd.Byte2, offset));
                }
                else if (spcCode >= 0xE0 && spcCode <= 0xEF)
                {

                    // Every code from 0xE0 to 0xEF is handled alike. Byte 2 is shown whole,
                    // unscaled, as an implementation-specific number.
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Proprietary parameter", ByteInd.Byte1, sByteBitInfo));
                    offset = "[7:0]";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ImplementationSpecification, paramValue, paramValue, "Implementation Specification: " + paramValue.ToString(), ByteInd.Byte2, offset));
                }
                else if (spcCode == 0x00 || spcCode == 0x05)
                {
                    string desc = "";
                    // Codes 0x00 and 0x05 share the same layout and differ only in the name. In
                    // both, the parameter byte is shown as a plain number.
                    if (spcCode == 0x00)
                    {
                        desc = "End negotiation";
                    }
                    else
                    {
                        desc = "Re-ping delay";
                    }
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, desc, ByteInd.Byte1, sByteBitInfo));
                    offset = "[7:0]";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Parameter, paramValue, paramValue, "Parameter: " + paramValue.ToString(), ByteInd.Byte2, offset));

                }
                else if (spcCode == 0xA0)
                {
                    offset = "[7:0]";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "PLA Format selection", ByteInd.Byte1, offset));
                    offset = "[7:2]";
                    byte reserved = (byte)((paramValue & 0xFC) >> 2);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, string.Format("Reserved: {0}", reserved), ByteInd.Byte2, offset));
                    offset = "[1:0]";
                    byte select = (byte)(paramValue & 0x03);
                    // Value 0 is appended to the 'PLA_ID: ' prefix, giving 'PLA_ID: PLA'. Values
                    // 1, 2 and 3 replace the whole text with 'RSVD' or 'PLA_2', so the prefix is
                    // dropped for them. Example: 0x02 gives reserved 0 and 'PLA_2'.
                    string desc = "PLA_ID: ";
                    if (select == 0x00)
                        desc += "PLA";
                    else if (select == 0x01 || select == 0x03)
                        desc = "RSVD";
                    else if (select == 0x02)
                        desc = "PLA_2";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PLAID, select, select, desc, ByteInd.Byte2, offset));
                }
                else if (spcCode == 0xA7)
                {
                    offset = "[7:0]";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Version select", ByteInd.Byte1, offset));
                    offset = "[7:4]";
                    // High nibble is the major version and low nibble the minor version. Example:
                    // 0x21 gives Major 2, Minor 1.
                    byte v1 = (byte)((paramValue & 0xF0) >> 4);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.MajorVersion, v1, v1, string.Format("Major Version: {0}", v1), ByteInd.Byte2, offset));
                    offset = "[3:0]";
                    byte v2 = (byte)(paramValue & 0x0F);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.MinorVersion, v2, v2, string.Format("Minor Version: {0}", v2), ByteInd.Byte2, offset));
                }
                else if (spcCode == 0xA1)
                {
                    offset = "[7:0]";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Control Error Calculation Method", ByteInd.Byte1, offset));
                    offset = "[7:2]";
                    byte b76 = (byte)((paramValue & 0xFC) >> 2);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, b76, b76, string.Format("Reserved: {0}", b76), ByteInd.Byte2, offset));
                    offset = "[1:0]";
                    byte b10 = (byte)(paramValue & 0x03);
                    string desc = "CE Calculation Method";
                    // The two if chains test separate values, so every 2-bit value ends with
                    // exactly one text: 0 Uncompensated, 1 and 3 Reserved, 2 Gain Linearization.
                    // The number is then prefixed, as in '2-Gain Linearization'.
                    if (b10 == 0x00)
                        desc = "Uncompensated";
                    else if (b10 == 0x01)
                        desc = "Reserved";
                    if (b10 == 0x02)
                        desc = "Gain Linearization";
                    else if (b10 == 0x03)
                        desc = "Reserved";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CECalculationMethod, b10, b10, $"{b10}-" + desc, ByteInd.Byte2, offset));

                }
                else if (spcCode == 0xA9)
                {
                    offset = "[7:0]";
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequest, spcCode, spcCode, "Control Gain", ByteInd.Byte1, offset));
                    offset = "[7:5]";
                    // Bits 7:5 are GScale and bits 4:0 are a target in steps of 0.05. Example:
                    // 0x2A (001 01010) gives GScale 1 and gtarget 10 × 0.05 = 0.5. The largest
                    // target, 31, gives 1.55.
                    byte g75 = (byte)((paramValue & 0xE0) >> 5);
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.GScaleExponent, g75, g75, string.Format("GScale: {0}", g75), ByteInd.Byte2, offset));
                    offset = "[4:0]";
                    byte gtarget = (byte)(paramValue & 0x1F);
                    double gtargetDec = gtarget * 0.05;
                    iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Gtarget, gtarget, gtargetDec, string.Format("gtarget: {0}", gtargetDec), ByteInd.Byte2, offset));

                }
                else
                {
                    // Codes not handled above, such as 0xF2, 0xF4, 0xFD to 0xFF and most codes
                    // below 0xE0, are decoded entirely by the V21 method, which receives only the
                    // message. Its elements are added to this otherwise empty list.
                    iMsgList.AddRange(v21Decoder.SpecificRequestPacketDecode(qIMsg));
                }
            }


            return iMsgList;
        }
        /// <summary>
        /// Needs three bytes. Byte 1 is wholly reserved, and byte 2 holds three reserved bits above
        /// a 5-bit code that names which transmitter data packet is being requested.
        /// </summary>
        public List<QIMsgElement> GetRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgList = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 2)
            {
                string sByteBitInfo = "[7:0]";
                byte b = 0;
                b = qIMsg.PktByteList[1];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, b, b, "Reserved: " + b.ToString(), ByteInd.Byte1, sByteBitInfo));

                b = qIMsg.PktByteList[2];
                sByteBitInfo = "[7:5]";
                // Example: byte 2 = 0x27 (001 00111) gives reserved 1 and request code 7, 'PTx
                // Estimated K'.
                byte reserved = (byte)((b & 0xE0) >> 5);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, sByteBitInfo));
                sByteBitInfo = "[4:0]";
                byte data = (byte)((b & 0x1F));
                string desc = "Unknown";
                // Codes with no match here (0x01, 0x08, 0x0E and 0x12 to 0x1F) end as 'Reserved'
                // through the final else. The initial 'Unknown' text is therefore always replaced.
                if (data == 0x00)
                    desc = "PTx Extended Identification";
                else if (data == 0x02)
                    desc = "PTx Inverter Voltage";
                else if (data == 0x03)
                    desc = "PTx Power Loss Accounting Parameters";
                else if (data == 0x04)
                    desc = "PTx Extended Capabilities";
                else if (data == 0x05)
                    desc = "PTx Regulation Control Status";
                else if (data == 0x06)
                    desc = "PTx Charge Status";
                else if (data == 0x07)
                    desc = "PTx Estimated K";
                else if (data==0x09)
                    desc = "PTx Error Status";
                else if (data==0x0A)
                    desc = "PTx Power Modes Capabilities";
                else if (data==0x0B)
                    desc = "PTx Power Modes Extended Capabilities";
                else if (data==0x0C)
                    desc = "PTx MatedQ Results";
                else if (data==0x0D)
                    desc = "PTx PLA_2 Parameters";
                else if (data==0x0F)
                    desc = "PTx Gain Measurement Parameters";
                else if (data==0x10)
                    desc = "PTx Calibration Capabilities";
                else if (data==0x11)
                    desc = "PTx dPLoss Calibration Parameters (⍺ and β)";

                else
                    desc = "Reserved";

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Parameter, data, data, desc, ByteInd.Byte2, sByteBitInfo));

            }
            return iMsgList;
        }
        /// <summary>
        /// Needs fourteen bytes, indices 0 to 13. byteIndexer stays 0, so every read is at a fixed
        /// index: byte 1 reserved, g0 in bytes 2–3, g1 in 4–5, d0 in 6–7, then reserved bytes 8–13.
        /// Each coefficient is big-endian, most significant byte first, and scaled by 0.001.
        /// </summary>
        public List<QIMsgElement> Mated_Q_Coeff(QIMsg qi_Msg)
        {
            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 13)
            {
                string sByteBitInfo = "[7:0]";
                int byteCount = qi_Msg.PktByteList.Count;
                int byteIndexer = 0;
                //B0
                byte reserved = (byte)qi_Msg.PktByteList[byteIndexer + 1];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[7:0]";
                byte g0MSB = qi_Msg.PktByteList[byteIndexer + 2];
                byte g0LSB = qi_Msg.PktByteList[byteIndexer + 3];
                // Example: 0x01 then 0xF4 give 0x01F4 = 500, so g0 = 0.5. When bit 15 is set, the
                // raw value is first passed through GetTwosComplement with a 16-bit width and that
                // result gets the same 0.001 scaling. In both cases the element keeps the unsigned
                // raw number as its integer value.
                uint g0Val = (uint)g0MSB << 8 | g0LSB;
                double g0 = 0.0;
                if ((g0Val & 0x8000) != 0)
                {
                    /// signed
                    int signedVal = GetTwosComplement((int)g0Val, 16);

                    g0 = signedVal * 0.001;

                  }
                else
                {
                    g0 = g0Val * 0.001;
                }
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Mated_Q_g0, (int)g0Val, g0, "g0: " + g0.ToString(), ByteInd.Byte26, sByteBitInfo));

                sByteBitInfo = "[7:0]";
                byte g1MSB = qi_Msg.PktByteList[byteIndexer + 4];
                byte g1LSB = qi_Msg.PktByteList[byteIndexer + 5];
                // g1 uses the same big-endian assembly, bit-15 sign test and 0.001 scale as g0, on
                // packet bytes 4 and 5.
                uint g1Val = (uint)g1MSB << 8 | g1LSB;
                double g1 = 0.0;
                if ((g1Val & 0x8000) != 0)
                {
                    /// signed
                    int signedVal = GetTwosComplement((int)g1Val, 16);
                    g1 = signedVal * 0.001;

                  }
                else
                {
                    g1 = g1Val * 0.001;
                }
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Mated_Q_g1, (int)g1Val, g1, "g1: " + g1.ToString(), ByteInd.Byte32, sByteBitInfo));

                sByteBitInfo = "[7:0]";
                byte d0MSB = qi_Msg.PktByteList[byteIndexer + 6];
                byte d0LSB = qi_Msg.PktByteList[byteIndexer + 7];
                // d0 uses the same handling again, on packet bytes 6 and 7, completing the three
                // coefficients.
                uint d0Val = (uint)d0MSB << 8 | d0LSB;
                double d0 = 0.0;
                if ((d0Val & 0x8000) != 0)
                {
                    /// signed
                    int signedVal = GetTwosComplement((int)d0Val, 16);
                    d0 = signedVal * 0.001;

                }
                else
                {
                    d0 = d0Val * 0.001;
                }
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Mated_Q_d0, (int)d0Val, d0, "d0: " + d0.ToString(), ByteInd.Byte38, sByteBitInfo));

                sByteBitInfo = "[7:0]";
                // Bytes 8 through 13 are combined into one int using the ORs and shifts exactly as
                // written, and shown as a single reserved element. Index 13 is the last byte read,
                // which is why the method requires a count above 13.
                int reservedVal = qi_Msg.PktByteList[byteIndexer + 8] << 8 | qi_Msg.PktByteList[byteIndexer + 9]
                    | qi_Msg.PktByteList[byteIndexer + 10] << 24 | qi_Msg.PktByteList[byteIndexer + 11] << 16 | qi_Msg.PktByteList[byteIndexer + 12] << 8 | qi_Msg.PktByteList[byteIndexer + 13];

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reservedVal, reservedVal, "Reserved: " + reservedVal.ToString(), ByteInd.Byte42, sByteBitInfo));


            }

            return iMsgList;
        }
        /// <summary>
        /// Needs three bytes. Bytes 1 and 2 each split into seven reserved bits and one flag: byte
        /// 1 bit 0 chooses whether calibration points are kept on entry, and byte 2 bit 0 is the
        /// mode, shown as a bare 0 or 1. Example: byte 1 = 0x01 keeps both the points and the
        /// committed alpha and beta.
        /// </summary>
        public List<QIMsgElement> CAL_ENTER(QIMsg msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 2)
            {

                string sByteBitInfo = "[7:1]";
                byte reserved = (byte)((msg.PktByteList[1] & 0xFE) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[0:0]";
                byte status = (byte)(msg.PktByteList[1] & 0x01);
                string statusDesc = "Resume: ";
                // A masked single bit is 0 or 1, so the else always means 1, the retain case.
                if (status == 0x00)
                    statusDesc += "Clear calibration points, but retain committed data (alpha, beta)";
                else
                    statusDesc += "Retain calibration points and committed data (alpha, beta)";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Cal_Enter_Resume, status, status, statusDesc, ByteInd.Byte1, sByteBitInfo));

                //B2
                sByteBitInfo = "[7:1]";
                reserved = (byte)((msg.PktByteList[2] & 0xFE) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, sByteBitInfo));
                sByteBitInfo = "[0:0]";
                byte mode = (byte)(msg.PktByteList[2] & 0x01);

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Mode, mode, mode, "Mode: " + mode.ToString(), ByteInd.Byte2, sByteBitInfo));
            }
            return iMsgList;
        }
        /// <summary>
        /// Byte 1 has the same layout as in CAL_ENTER, but bit 0 is a clear flag with the opposite
        /// sense: 0 keeps the points and committed data, and 1 clears them. Byte 2 is reported
        /// whole as reserved.
        /// </summary>
        public List<QIMsgElement> CAL_EXIT(QIMsg msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 2)
            {

                string sByteBitInfo = "[7:1]";
                byte reserved = (byte)((msg.PktByteList[1] & 0xFE) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[0:0]";
                byte status = (byte)(msg.PktByteList[1] & 0x01);
                string statusDesc = "Clear: ";
                if (status == 0x00)
                    statusDesc += "PTx shall exit calibration and retain calibration points and committed data";
                else if (status == 0x01)
                    statusDesc += "PTx shall exit calibration and clear calibration points and committed data";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Calibration_Exit_Record_and_Committed_Data, status, status, statusDesc, ByteInd.Byte1, sByteBitInfo));

                //B2 
                sByteBitInfo = "[7:0]";
                reserved = (byte)((msg.PktByteList[2] & 0xFF));
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, sByteBitInfo));

            }
            return iMsgList;
        }
        /// <summary>
        /// Needs eleven bytes, indices 0 to 10. Byte 1 packs a reserved top bit over a 7-bit
        /// calibration point index (0 to 127), and byte 2 holds a 2-bit operation. Three big-endian
        /// 16-bit quantities and one 12-bit current follow, each divided by 1000 and rounded to
        /// three decimal places.
        /// </summary>
        public List<QIMsgElement> CAL_capture(QIMsg msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 10)
            {

                string sByteBitInfo = "[7:7]";
                byte reserved = (byte)((msg.PktByteList[1] & 0x80) >> 7);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[6:0]";
                // Example: byte 1 = 0x85 (1 0000101) gives reserved 1 and point index 5.
                byte calPtIndx = (byte)(msg.PktByteList[1] & 0x7F);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CalibrationPointIndex, calPtIndx, calPtIndx, "Calibration point index: " + calPtIndx.ToString(), ByteInd.Byte1, sByteBitInfo));

                //B2
                sByteBitInfo = "[7:2]";
                reserved = (byte)((msg.PktByteList[2] & 0xFC) >> 2);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, sByteBitInfo));
                sByteBitInfo = "[1:0]";
                byte op = (byte)(msg.PktByteList[2] & 0x03);
                string opDesc = "Operation: ";
                // Only 1 (clear the point) and 2 (capture at the point) are operations. Values 0
                // and 3 are shown as Reserved.
                if (op == 0x00 || op == 0x03)
                    opDesc += "Reserved";
                else if (op == 0x01)
                    opDesc += "Clear point at the specified index";
                else if (op == 0x02)
                    opDesc += "Capture power parameters at the specified index";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Operattion, op, op, opDesc, ByteInd.Byte2, sByteBitInfo));

                //B3,B4
                sByteBitInfo = "[7:0]";
                byte b3 = msg.PktByteList[3];
                byte b4 = msg.PktByteList[4];
                // RP arrives in thousandths of a watt. 0x13 then 0x88 make 5000, which becomes 5 W
                // after dividing by 1000.
                uint rp = ((uint)b3 << 8) | b4;
                double rpDec = Math.Round((double)rp / 1000.0, 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.RP, (int)rp, rpDec, "RP: " + rpDec.ToString() + "W", ByteInd.Byte29, sByteBitInfo));
                //B5,B6
                sByteBitInfo = "[7:0]";
                byte b5 = msg.PktByteList[5];
                byte b6 = msg.PktByteList[6];
                // PRECT has the same scale. 0x03 then 0xE8 make 1000, which becomes 1 W.
                uint prect = ((uint)b5 << 8) | b6;
                double prectDec = Math.Round((double)prect / 1000.0, 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PRECT, (int)prect, prectDec, "PRECT: " + prectDec.ToString() + "W", ByteInd.Byte36, sByteBitInfo));
                //B7,B8
                sByteBitInfo = "[7:0]";
                byte b7 = msg.PktByteList[7];
                byte b8 = msg.PktByteList[8];
                // VRECT arrives in thousandths of a volt. 0x2E then 0xE0 make 12000, which becomes
                // 12 V.
                uint vrect = ((uint)b7 << 8) | b8;
                double vrectDec = Math.Round((double)vrect / 1000.0, 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.VRECT, (int)vrect, vrectDec, "VRECT: " + vrectDec.ToString() + "V", ByteInd.Byte39, sByteBitInfo));

                //B9
                sByteBitInfo = "[7:4]";
                // Only the high nibble of byte 9 is reserved. Its low nibble becomes the top four
                // bits of IRECT below.
                byte dummy = (byte)((msg.PktByteList[9] & 0xF0) >> 4);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, dummy, dummy, "Reserved: " + dummy.ToString(), ByteInd.Byte9, sByteBitInfo));
                sByteBitInfo = "[3:0]";
                byte b9_3_0 = (byte)(msg.PktByteList[9] & 0x0F);
                //B10
                byte b10 = msg.PktByteList[10];
                // IRECT is 12 bits: the low nibble of byte 9 sits above byte 10. The largest
                // value, 0x0FFF = 4095, becomes 4.095 A. It is labelled '[3:0]' even though it
                // spans two bytes.
                uint irect = ((uint)b9_3_0 << 8) | b10;
                double irectDec = Math.Round((double)irect / 1000.0, 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.IRECT, (int)irect, irectDec, "IRECT: " + irectDec.ToString() + "A", ByteInd.Byte43, sByteBitInfo));

            }
            return iMsgList;
        }
        /// <summary>
        /// Needs three bytes. Only bits 6:5 of byte 1 carry meaning; the rest of byte 1 and all of
        /// byte 2 are reported as reserved. Example: byte 1 = 0x20 gives operation 1, CMT; 0x00
        /// gives INIT; 0x40 and 0x60 give RSVD.
        /// </summary>
        public List<QIMsgElement> CAL_op(QIMsg msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 2)
            {

                string sByteBitInfo = "[7:7]";
                byte reserved = (byte)((msg.PktByteList[1] & 0x80) >> 7);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[6:5]";
                byte op = (byte)((msg.PktByteList[1] & 0x60) >> 5);
                string opDesc = "Operation: ";
                if (op == 0x00)
                    opDesc += "INIT";
                else if (op == 0x01)
                    opDesc += "CMT";
                else if (op == 0x02 || op == 0x03)
                    opDesc += "RSVD";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Operattion, op, op, opDesc, ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[4:0]";
                reserved = (byte)(msg.PktByteList[1] & 0x1F);

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));

                //B2
                sByteBitInfo = "[7:0]";
                reserved = (byte)((msg.PktByteList[2] & 0xff));
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, sByteBitInfo));

            }
            return iMsgList;
        }
        /// <summary>
        /// Needs ten bytes. The fields and scaling match CAL_capture shifted one byte earlier,
        /// since there is no index or operation byte here. Byte 1 is reserved, RP is in bytes 2–3,
        /// PRECT in 4–5 and VRECT in 6–7, all in thousandths rounded to three places. A 12-bit
        /// IRECT comes from the low nibble of byte 8 and byte 9.
        /// </summary>
        public List<QIMsgElement> PLA_2(QIMsg msg)
        {
            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 9)
            {

                string sByteBitInfo = "[7:0]";
                byte reserved = msg.PktByteList[1];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, sByteBitInfo));
                //B2,B3
                sByteBitInfo = "[7:0]";
                byte b2 = msg.PktByteList[2];
                byte b3 = msg.PktByteList[3];
                uint rp = ((uint)b2 << 8) | b3;
                // Example: 0x27 then 0x10 make 10000, which is 10 W for RP after the division by
                // 1000.
                double rpDec = Math.Round((double)rp / 1000.0, 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.RP, (int)rp, rpDec, "RP: " + rpDec.ToString() + "W", ByteInd.Byte26, sByteBitInfo));
                //B4,B5
                sByteBitInfo = "[7:0]";
                byte b4 = msg.PktByteList[4];
                byte b5 = msg.PktByteList[5];
                uint prect = ((uint)b4 << 8) | b5;
                double prectDec = Math.Round((double)prect / 1000.0, 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PRECT, (int)prect, prectDec, "PRECT: " + prectDec.ToString() + "W", ByteInd.Byte32, sByteBitInfo));
                //B6,B7
                sByteBitInfo = "[7:0]";
                byte b6 = msg.PktByteList[6];
                byte b7 = msg.PktByteList[7];
                uint vrect = ((uint)b6 << 8) | b7;
                double vrectDec = Math.Round((double)vrect / 1000.0, 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.VRECT, (int)vrect, vrectDec, "VRECT: " + vrectDec.ToString() + "V", ByteInd.Byte38, sByteBitInfo));
                //B8
                sByteBitInfo = "[7:4]";
                byte dummy = (byte)((msg.PktByteList[8] & 0xF0) >> 4);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, dummy, dummy, "Reserved: " + dummy.ToString(), ByteInd.Byte8, sByteBitInfo));
                sByteBitInfo = "[3:0]";
                byte b8_3_0 = (byte)(msg.PktByteList[8] & 0x0F);

                byte b9 = msg.PktByteList[9];
                // Example: byte 8 = 0x01 and byte 9 = 0xF4 give 0x1F4 = 500, or 0.5 A. The high
                // nibble of byte 8 was already reported as reserved, so it cannot leak into the
                // current.
                uint irect = ((uint)b8_3_0 << 8) | b9;
                double irectDec = Math.Round((double)irect / 1000.0, 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.IRECT, (int)irect, irectDec, "IRECT: " + irectDec.ToString() + "A", ByteInd.Byte41, sByteBitInfo));

            }
            return iMsgList;
        }
        /// <summary>
        /// Needs eleven bytes. After a reserved byte 1 come an unsigned coil value and three signed
        /// coefficients: two 16-bit ones, and one 19-bit one spanning the low three bits of byte 8
        /// plus bytes 9 and 10. The sign of each is taken from the top bit of the field's first
        /// byte, not from the assembled number.
        /// </summary>
        public List<QIMsgElement> PLAP_2(QIMsg msg)
        {


            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 10)
            {

                string sByteBitInfo = "[7:0]";
                byte reserved = msg.PktByteList[1];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, sByteBitInfo));
                //B2,B3
                sByteBitInfo = "[7:0]";
                byte b2 = msg.PktByteList[2];
                byte b3 = msg.PktByteList[3];
                uint gval = ((uint)b2 << 8) | b3;
                // The coil value is unsigned, in steps of 0.00005. 0x4E then 0x20 make 20000,
                // which gives 1.0, and the largest, 65535, gives about 3.28.
                double gdec = gval * 0.00005;
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.G_Coil_T_PLA_2, (int)gval, gdec, "g_Coil_T, PLA2: " + gdec.ToString(), ByteInd.Byte26, sByteBitInfo));
                //B4,B5
                sByteBitInfo = "[7:0]";
                byte b4 = msg.PktByteList[4];
                byte b5 = msg.PktByteList[5];
                uint alphaITX = ((uint)b4 << 8) | b5;
                double alphaITXdec = 0.0;
                // Bit 7 of byte 4 is bit 15 of the 16-bit field, so this test equals checking
                // 0x8000 on alphaITX. When it is set, GetTwosComplement with width 16 supplies the
                // number that is scaled by 0.0001. Positive example: 0x03 then 0xE8 give 1000 and
                // 0.1.
                if ((b4 & 0x80) != 0)
                {
                    /// signed
                    int signedVal = GetTwosComplement((int)alphaITX, 16);
                    alphaITXdec = signedVal * 0.0001;
                 }
                else
                {
                    alphaITXdec = alphaITX * 0.0001;
                }

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM_ITX_PLA_2, (int)alphaITX, alphaITXdec, "Alpha FM ITX, PLA2: " + alphaITXdec.ToString(), ByteInd.Byte32, sByteBitInfo));
                //B6,B7
                sByteBitInfo = "[7:0]";
                byte b6 = msg.PktByteList[6];
                byte b7 = msg.PktByteList[7];
                uint alphaIRECT = ((uint)b6 << 8) | b7;
                double alphaIRECTdec = 0.0;
                // The IRECT coefficient is handled the same way on bytes 6 and 7, with bit 7 of
                // byte 6 as the sign and a 0.0001 scale.
                if ((b6 & 0x80) != 0)
                {
                    /// signed
                    int signedVal = GetTwosComplement((int)alphaIRECT, 16);
                    alphaIRECTdec = signedVal * 0.0001;

                  }
                else
                {
                    alphaIRECTdec = alphaIRECT * 0.0001;
                }
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM_IRECT_PLA_2, (int)alphaIRECT, alphaIRECTdec, "Alpha FM IRECT, PLA2: " + alphaIRECTdec.ToString(), ByteInd.Byte38, sByteBitInfo));

              
                //B8,B9,B10
                sByteBitInfo = "[7:3]";
                byte dummy = (byte)((msg.PktByteList[8] & 0xF8) >> 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, dummy, dummy, "Reserved: " + dummy.ToString(), ByteInd.Byte8, sByteBitInfo));
                sByteBitInfo = "[2:0]";
                byte b8_2_0 = (byte)(msg.PktByteList[8] & 0x07);
                byte b9 = msg.PktByteList[9];
                byte b10 = msg.PktByteList[10];
                // The 19-bit value is byte 8 bits 2:0 shifted left 16, byte 9 shifted left 8, and
                // byte 10. Bit 2 of byte 8 is bit 18, the sign, and it selects GetTwosComplement
                // with width 19. Positive example: 0x00, 0x27, 0x10 make 10000, and 10000 ×
                // 0.000001 gives 0.01.
                uint alphaVRECT = (uint)b8_2_0 << 16 | (uint)b9 << 8 | b10;
                double alphaVRECTdec = 0.0;
                if ((b8_2_0 & 0x04) != 0)
                {
                    /// signed
                    int signedVal = GetTwosComplement((int)alphaVRECT, 19);
                    alphaVRECTdec = signedVal * 0.000001;
                 
                }
                else
                {
                    alphaVRECTdec = alphaVRECT * 0.000001;
                }
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Alpha_FM_VRECT_PLA_2, (int)alphaVRECT, alphaVRECTdec, "Alpha FM VRECT, PLA2: " + alphaVRECTdec.ToString(), ByteInd.Byte44, sByteBitInfo));

            }
            return iMsgList;
        }
        /// <summary>
        /// Needs only two bytes, since every field is in byte 1: preference in bits 7:6, a reserved
        /// bit 5, main mode in bits 4:3, reserved bits 2:1 and the auxiliary flag in bit 0.
        /// Example: 0x49 (01 0 01 00 1) means preserve the contract, Nominal Power Mode, and
        /// auxiliary mode selected.
        /// </summary>
        public List<QIMsgElement> Mode_Select_Request(QIMsg msg)
        {
            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 1)
            {
                string offset = "[7:6]";
                byte pref = (byte)((msg.PktByteList[1] & 0xC0) >> 6);
                string prefDesc = "Preference: ";
                if (pref == 0x00)
                    prefDesc += "No Preference";
                else if (pref == 0x01)
                    prefDesc += "Preserve the power transfer contract";
                else if (pref == 0x02)
                    prefDesc += "Do not preserve the power transfer contract";
                else if (pref == 0x03)
                    prefDesc += "Reserved";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PowerModePreference, pref, pref, prefDesc, ByteInd.Byte1, offset));

                offset = "[5:5]";
                byte reserved = (byte)((msg.PktByteList[1] & 0x20) >> 5);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, offset));
                offset = "[4:3]";
                byte mainMode = (byte)((msg.PktByteList[1] & 0x18) >> 3);
                string mainModeDesc = "Main Mode: ";
                // Main mode numbering is 0 CPM, 1 NPM, 2 LPM, 3 HPM. MODECAP uses the same order
                // when it reports the active main mode.
                if (mainMode == 0x00)
                    mainModeDesc += " Continuous Power Mode";
                else if (mainMode == 0x01)
                    mainModeDesc += "Nominal Power Mode";
                else if (mainMode == 0x02)
                    mainModeDesc += "Low Power Mode";
                else if (mainMode == 0x03)
                    mainModeDesc += "High Power Mode";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.MainMode, mainMode, mainMode, mainModeDesc, ByteInd.Byte1, offset));
                offset = "[2:1]";
                reserved = (byte)((msg.PktByteList[1] & 0x06) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, offset));
                offset = "[0:0]";
                // Any set bit 0 selects the auxiliary mode that belongs to the chosen main mode.
                // The text names gain measurement for CPM, NPM and HPM.
                byte aux = (byte)(msg.PktByteList[1] & 0x01);
                string auxDesc = "Aux: ";
                if (aux == 0x00)
                    auxDesc += "Not Selected";
                else
                    auxDesc += "Corresponding Auxiliary Mode (Gain Measurement for CPM, NPM, HPM)";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Aux, aux, aux, auxDesc, ByteInd.Byte1, offset));
            }
            return iMsgList;
        }
        /// <summary>
        /// Decodes in layers. Byte 1 gives a stream number, byte 2 a protocol version and message
        /// id, and the stream number then picks authentication or cooling decoding of the rest.
        /// With exactly two bytes it returns after the stream number; with fewer it returns an
        /// empty list.
        /// </summary>
        public List<QIMsgElement> SimultaneousAuxiliaryDataTransportPacketDecode(QIMsg qIMsg)
        {

            var iMsgList = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string sByteBitInfo = "[7:4]";
                byte b1 = qIMsg.PktByteList[1];
                byte reserved = (byte)((b1 & 0xF0) >> 4);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[3:0]";
                byte stremNumber = (byte)(b1 & 0x0F);
                string stremNumberDesc = "Unknown";
                // Stream numbers 1 and 2 are named, 0 and 3–7 are reserved, and 8–15 are
                // proprietary. Every 4-bit value therefore gets one of these texts. Example: byte
                // 1 = 0x01 gives 'Stream Number: Qi Authentication'.
                if (stremNumber == 0x00)
                    stremNumberDesc = "Reserved";
                else if (stremNumber == 0x01)
                    stremNumberDesc = "Qi Authentication";
                else if (stremNumber == 0x02)
                    stremNumberDesc = "Cooling Control";
                else if (stremNumber >= 0x03 && stremNumber <= 0x07)
                    stremNumberDesc = "Reserved";
                else if (stremNumber >= 0x08 && stremNumber <= 0x0F)
                    stremNumberDesc = "Proprietary range";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.StreamNumber, stremNumber, stremNumber, "Stream Number: " + stremNumberDesc, ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[7:4]";
                // Byte 2 is read only when the count is above 2.
                if (qIMsg.PktByteList.Count < 3)
                    return iMsgList;
                byte b2 = qIMsg.PktByteList[2];
                byte protcolVersion = (byte)((b2 & 0xF0) >> 4);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ProtocolVersion, protcolVersion, protcolVersion, "Protocol Version: "
                  + protcolVersion.ToString(), ByteInd.Byte2, sByteBitInfo));
                sByteBitInfo = "[3:0]";
                // Example: byte 2 = 0x13 gives protocol version 1 and message id 3. For cooling,
                // the message id picks request or response below.
                byte messageId = (byte)(b2 & 0x0F);

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.MessageID,
                        messageId, messageId, "Message ID: " + messageId.ToString(), ByteInd.Byte2, sByteBitInfo));
                // Stream 1 is authentication. Its header fields are decoded only when the shared
                // DecodedADCData setting equals Decode_Authentication, but the data loop after the
                // header runs either way.
                if (qIMsg.PktByteList.Count > 2 && stremNumber == 0x01)
                {
                    string offest = "";
                    // reseveredIndex holds the last packet index taken by header fields. It starts
                    // at 1, so without header decoding the ADT data begin at index 2. Each branch
                    // below raises it to the last byte that branch reads.
                    int reseveredIndex = 1;
                    // authenticationData drops the first packet byte, so authenticationData[k] is
                    // PktByteList[k + 1]. Its Count checks below are one less than the packet
                    // count; for example, Count > 2 means packet byte 3 exists.
                    List<byte> authenticationData = qIMsg.PktByteList.GetRange(1, qIMsg.PktByteList.Count - 1);
                    if (DecodeHelper.DecodedADCData == ADCDataControl.Decode_Authentication)
                    {
                        offest = "[7:4]";
                        reseveredIndex = 2;
                        // authenticationData[1] is packet byte 2, the byte already shown as
                        // protocol version and message id. Here it is read again under the
                        // authentication names, and reseveredIndex becomes 2.
                        int authProtVer = (authenticationData[1] & 0xF0) >> 4;
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.AuthProtocolVer, authProtVer, authProtVer, "Auth Protocol Ver:" + authProtVer.ToString(), ByteInd.Byte2, offest));
                        offest = "[3:0]";
                        int messsageID = (authenticationData[1] & 0x0F);
                        // Message ids 0, 4–6, 8 and 12–15 are reserved and read nothing further,
                        // leaving the data start at index 3.
                        if (messsageID == 0 || (messsageID >= 4 && messsageID <= 6) || messsageID == 0x08
                            || (messsageID >= 0x0C && messsageID <= 0x0F))
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, messsageID, messsageID, "Reserved", ByteInd.Byte2, offest));
                        else if (messsageID == 0x01)
                        {
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.DigestsMsgId, messsageID, messsageID, "Digests", ByteInd.Byte2, offest));
                            // Digests carries two 4-bit slot masks in the nibbles of packet byte
                            // 3. Reading them moves the data start to index 4.
                            if (authenticationData.Count > 2)
                            {
                                offest = "[7:4]";
                                reseveredIndex = 3;
                                int slotPopulatedMask = (authenticationData[2] & 0xF0) >> 4;
                                iMsgList.
                                    Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, slotPopulatedMask, slotPopulatedMask, "Slots_Populated_Mask: " + slotPopulatedMask.ToString(),
                                    ByteInd.Byte3, offest));
                                offest = "[3:0]";
                                int slotReturnedMask = (authenticationData[2] & 0x0F);
                                iMsgList.
                                    Add(new QIMsgElement(MsgDecodedEnum.Slots_Returned_Mask, slotReturnedMask, slotReturnedMask, "Slots_Returned_Mask:" + slotReturnedMask.ToString(),
                                    ByteInd.Byte3, offest));
                            }
                        }
                        else if (messsageID == 0x02)
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CertificateMsgID, messsageID, messsageID, "Certificate", ByteInd.Byte2, offest));
                        else if (messsageID == 0x03)
                        {
                            // Challenge_Auth needs packet byte 4. Byte 3 holds the maximum
                            // protocol version and the populated-slot mask, and byte 4 the low
                            // byte of the certificate chain hash. maxAuthProtVersion is reused to
                            // hold that hash byte.
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ChallengeAuthMsgID, messsageID, messsageID, "Challenge_Auth", ByteInd.Byte2, offest));
                            if (authenticationData.Count > 3)
                            {
                                offest = "[7:4]";
                                reseveredIndex = 4;
                                int maxAuthProtVersion = (authenticationData[2] & 0xF0) >> 4;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Authentication_Protocol_Version, maxAuthProtVersion, maxAuthProtVersion, "Maximum_Authentication_Protocol_Version: " + maxAuthProtVersion.ToString(), ByteInd.Byte3, offest));
                                offest = "[3:0]";
                                int slotMaskPop = (authenticationData[2] & 0x0F);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, slotMaskPop, slotMaskPop, "Slots_Populated_Mask:" + slotMaskPop.ToString(), ByteInd.Byte3, offest));

                                offest = "[7:0]";
                                maxAuthProtVersion = authenticationData[3];
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Certificate_Chain_Hash_LSB, maxAuthProtVersion, maxAuthProtVersion, "Certificate_Chain_Hash_LSB: " + maxAuthProtVersion.ToString(), ByteInd.Byte4, offest));
                            }
                        }
                        else if (messsageID == 0x07)
                        {
                            // Error needs packet byte 4. Error code and error data are whole bytes
                            // 3 and 4 of the packet, both passed with the Byte3 position as
                            // written.
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ErrorMsgID, messsageID, messsageID, "Error", ByteInd.Byte2, offest));
                            if (authenticationData.Count > 3)
                            {
                                offest = "[7:0]";
                                reseveredIndex = 4;
                                int errorCode = authenticationData[2];
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Error_Code, errorCode, errorCode, "Error_Code: " + errorCode.ToString(), ByteInd.Byte3, offest));
                                int errorData = authenticationData[3];
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Error_Data, errorData, errorData, "Error_Data:" + errorData.ToString(), ByteInd.Byte3, offest));

                            }
                        }
                        else if (messsageID == 0x09)
                        {
                            // Get_Digests reads packet byte 3 as four reserved bits over a 4-bit
                            // slot mask, so data start at index 4.
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.GetDigestsMsgId, messsageID, messsageID, "Get_Digests", ByteInd.Byte2, offest));
                            if (authenticationData.Count > 2)
                            {
                                offest = "[7:4]";
                                reseveredIndex = 3;
                                int reserved1 = (authenticationData[2] & 0xF0) >> 4;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved1, reserved1, "Reserved", ByteInd.Byte3, offest));
                                offest = "[3:0]";
                                int slotMask1 = (authenticationData[2] & 0x0F);
                                iMsgList.
                                    Add(new QIMsgElement(MsgDecodedEnum.SlotMask, slotMask1, slotMask1, "Slot Mask:" + slotMask1.ToString(), ByteInd.Byte3, offest));
                            }
                        }
                        else if (messsageID == 0x0A)
                        {
                            // Get_Certificate needs packet bytes 3 to 5. Byte 3 splits into the
                            // upper offset bits 7:5, the upper length bits 4:2 and the slot number
                            // in bits 1:0. Byte 4 is the low offset byte and byte 5 the low length
                            // byte, and offsetA8 is reused for all five values.
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.GetCertificateMsgId, messsageID, messsageID, "Get_Certificate", ByteInd.Byte2, offest));
                            if (authenticationData.Count > 4)
                            {
                                reseveredIndex = 5;
                                offest = "[7:5]";
                                int offsetA8 = (authenticationData[2] & 0xE0) >> 5;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.OffsetA8, offsetA8, offsetA8,
                                    "OffsetA8:" + offsetA8.ToString(), ByteInd.Byte3, offest));

                                offest = "[4:2]";
                                offsetA8 = (authenticationData[2] & 0x1C) >> 2;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.LengthA8, offsetA8, offsetA8,
                                    "LengthA8: " + offsetA8.ToString(), ByteInd.Byte3, offest));
                                offest = "[1:0]";
                                offsetA8 = (authenticationData[2] & 0x03);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SlotNo, offsetA8, offsetA8,
                                    "Slot No : " + offsetA8.ToString(), ByteInd.Byte3, offest));
                                offest = "[7:0]";
                                offsetA8 = (authenticationData[3]);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Offset70, offsetA8, offsetA8,
                                    "Offset70: " + offsetA8.ToString(), ByteInd.Byte4, offest));

                                offsetA8 = (authenticationData[4]);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Length70, offsetA8, offsetA8,
                                    "Length70: " + offsetA8.ToString(), ByteInd.Byte5, offest));
                            }
                        }
                        else if (messsageID == 0x0B)
                        {
                            // Challenge reads packet byte 3 as six reserved bits and a 2-bit slot
                            // number. Certificate (id 2) adds only its id element, so its data
                            // start stays at index 3.
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ChallengeMsgID, messsageID, messsageID, "Challenge", ByteInd.Byte2, offest));

                            if (authenticationData.Count > 2)
                            {
                                reseveredIndex = 3;
                                offest = "[7:2]";
                                int reservedBits = (authenticationData[2] & 0xFC) >> 2;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reservedBits, reservedBits, "Reserved", ByteInd.Byte3, offest));

                                offest = "[1:0]";
                                reservedBits = (authenticationData[2] & 0x03);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SlotNo, reservedBits, reservedBits,
                                    "Slot_Number: " + reservedBits.ToString(), ByteInd.Byte3, offest));
                            }
                        }

                    }    //7:0 is Data
                    offest = "[7:0]";
                    // Lists every byte after the header as ADT data, stopping before the final
                    // packet byte, which is not listed. Example: count 8 with a Digests header
                    // gives reseveredIndex 3, so indices 4, 5 and 6 are listed and index 7 is not.
                    // Each index is cast to ByteInd for its position.
                    for (int i = reseveredIndex + 1; i < qIMsg.PktByteList.Count - 1; i++)
                    {
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ADT_Data,
                            qIMsg.PktByteList[i], qIMsg.PktByteList[i], "ADT Data : " + qIMsg.PktByteList[i].ToString(), (ByteInd)i, offest));
                    }

                }
                else if (qIMsg.PktByteList.Count > 3 && stremNumber == 0x02)// Cooling
                {
                    if (messageId == 0x01) //Req
                    {
                        sByteBitInfo = "[7:0]";
                        byte reserved3 = (byte)qIMsg.PktByteList[3];
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved3, reserved3, "Reserved: " + reserved3.ToString(), ByteInd.Byte3, sByteBitInfo));
                    }
                    else if (messageId == 0x02) // Res
                    {

                        sByteBitInfo = "[7:4]";
                        byte reserved3 = (byte)((qIMsg.PktByteList[3] & 0xF0) >> 4);
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved3, reserved3, "Reserved: " + reserved3.ToString(), ByteInd.Byte3, sByteBitInfo));
                        sByteBitInfo = "[3:0]";
                        byte coolingLevel = (byte)(qIMsg.PktByteList[3] & 0x0F);
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Potential_Cooling_Level, coolingLevel, coolingLevel, "Cooling level: " + coolingLevel.ToString(), ByteInd.Byte3, sByteBitInfo));
                    }
                }

                return iMsgList;
            }
            else
                return iMsgList;




        }
        /// <summary>
        /// Needs two bytes. Byte 1 holds five reserved bits over a 3-bit reason, and all eight
        /// reason values have a text, so 'Unknown' is always replaced. Example: 0x03 gives 'Reason:
        /// Cloak: Insufficient Power'. The reserved element's text is just the number.
        /// </summary>
        public List<QIMsgElement> Cloak_MPPTPR(QIMsg qi_Msg)
        {


            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 1)
            {



                string sByteBitInfo = "[7:3]";
                byte reserved = qi_Msg.PktByteList[1];
                byte i11_7_3 = (byte)((reserved & 0xF8) >> 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, i11_7_3, i11_7_3, i11_7_3.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[2:0]";

                byte reason = (byte)(reserved & 0x07);
                string desc = "Unknown";
                if (reason == 0x00)
                    desc = "Cloak: Generic";
                else if (reason == 0x01)
                    desc = "Cloak: Forced";
                else if (reason == 0x02)
                    desc = "Cloak: Thermally Constrained";
                else if (reason == 0x03)
                    desc = "Cloak: Insufficient Power";
                else if (reason == 0x04)
                    desc = "Cloak: Coex Mitigation";
                else if (reason == 0x05)
                    desc = "Cloak: End Of Charge";
                else if (reason == 0x06)
                    desc = "Cloak: PTx Initiated";
                else if (reason == 0x07)
                    desc = "Cloak: Foreign Object Detection";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reason, reason, reason, "Reason: " + desc, ByteInd.Byte1, sByteBitInfo));


            }


            return iMsgList;
        }
        /// <summary>
        /// Needs two bytes. Byte 1 is cast straight to EPT_Code, which C# allows for any byte
        /// whether or not a member has that value. The enum's description becomes the text, and an
        /// empty description is replaced by 'Reserved'. The raw byte is used as both the integer
        /// and the decoded value.
        /// </summary>
        public List<QIMsgElement> EndPowerTransferPacketDecode(QIMsg qIMsg)
        {
            var iMsgList = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 1)
            {
                string sB1_7_0_Info = "[7:0]";
                byte b1 = qIMsg.PktByteList[1];

                string desc = "";
                EPT_Code eptCode = (EPT_Code)b1;
                desc += eptCode.GetEnumDescription();

                if (desc == "")
                    desc = "Reserved";

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.EPTCode, b1, b1, desc, ByteInd.Byte1, sB1_7_0_Info));
            }
            else
                return iMsgList;

            return iMsgList;
        }
        /// <summary>
        /// Needs nine bytes, indices 0 to 8: a version byte, a restricted flag with reserved bits,
        /// a 12-bit value spanning bytes 3 and 4, three alpha bytes and a reserved byte. Besides
        /// building the list, it can write the shared DecodedisMPPRestrictedmode flag.
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            var iMsgList = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 8)
            {
                string sByteBitInfo = "[7:0]";
                //extended version
                byte extIndVer = qIMsg.PktByteList[1];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.MppTPRExtVer, extIndVer, extIndVer, "" + extIndVer.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[7:7]";
                //isRestricted
                byte IsMPPRestrictedMode = qIMsg.PktByteList[2];
                byte ismpprestramode = (byte)((IsMPPRestrictedMode & 0x80) >> 7);
                // This method only ever sets the shared flag to true. A packet with the bit clear
                // leaves the flag's existing value untouched.
                if (ismpprestramode == 1)
                    DecodedisMPPRestrictedmode = true;

                iMsgList.Add
                      (new QIMsgElement(MsgDecodedEnum.MppRestricted, ismpprestramode, ismpprestramode,
                          $"Restricted: {ismpprestramode}", ByteInd.Byte2, sByteBitInfo));

                sByteBitInfo = "[6:0]";
                byte MfgRSVD = (byte)(qIMsg.PktByteList[2] & 0x7F);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.MfrRSVD, MfgRSVD, MfgRSVD,
                    $"Mfg Rsvd: {MfgRSVD}", ByteInd.Byte2, sByteBitInfo));

                sByteBitInfo = "[7:4]";
                // The high nibble of byte 3 is reported on its own. The low nibble is reused just
                // below as the top four bits of the 12-bit value.
                byte maxInverterVoltage = (byte)((qIMsg.PktByteList[3] & 0xF0) >> 4);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.MfrRSVD, maxInverterVoltage, maxInverterVoltage,
                    $"Mfg Rsvd: {maxInverterVoltage}", ByteInd.Byte29, sByteBitInfo));

                sByteBitInfo = "[3:0]B2 + B3[7:0]";

                byte exmaxInverterVoltageb2 = qIMsg.PktByteList[3];
                byte exmaxInverterVoltageb2_3_0 = (byte)(exmaxInverterVoltageb2 & 0x0F);

                byte maxInverterVoltage2 = qIMsg.PktByteList[4];

                // Twelve bits: the low nibble of byte 3 above byte 4, in steps of 0.02. Example:
                // 0x02 then 0x58 make 600 and 12, printed with format '#0.##' as '12'. The largest
                // value, 0x0FFF, gives 81.9.
                uint maxInverterVoltage2_11_8_7_0 = (uint)exmaxInverterVoltageb2_3_0 << 8 | maxInverterVoltage2;
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.VRECT, (int)maxInverterVoltage2_11_8_7_0,
                    (maxInverterVoltage2_11_8_7_0 * 0.02), "VRECT: " + ((maxInverterVoltage2_11_8_7_0 * 0.02).ToString("#0.##")), ByteInd.Byte29,
                    sByteBitInfo));

                sByteBitInfo = "[7:0]";
                byte alphaRx0 = qIMsg.PktByteList[5];
                // Bytes 5 and 6 go through ConvertTwosComplementByteToInteger. That result divided
                // by 100.0 is used for both the scaled value and the text, while the raw byte is
                // kept as the integer value.
                int alphaRx0Val = ConvertTwosComplementByteToInteger(qIMsg.PktByteList[5]);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.AlphaRx0,
                   alphaRx0, (alphaRx0Val / 100.0), "Alpha0 Rx: " + (alphaRx0Val / 100.0).ToString(), ByteInd.Byte5, sByteBitInfo));
                alphaRx0 = qIMsg.PktByteList[6];
                alphaRx0Val = ConvertTwosComplementByteToInteger(qIMsg.PktByteList[6]);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.AlphaRx1,
                   alphaRx0, (alphaRx0Val / 100.0), "Alpha1 Rx: " + (alphaRx0Val / 100.0).ToString(), ByteInd.Byte6, sByteBitInfo));
                alphaRx0 = qIMsg.PktByteList[7];
                // Byte 7 is only widened to short, so it stays 0 to 255 with no sign handling. The
                // scaled value passed is this whole number, while the text divides it by 100; for
                // example, 150 is passed as 150 but shown as 1.5.
                short alphaRxDc = (short)(qIMsg.PktByteList[7]);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.AlphaRxDC,
                        alphaRx0, alphaRxDc, "Alpha-Kth Rx: " + (alphaRxDc / 100.0).ToString(), ByteInd.Byte7, sByteBitInfo));

                sByteBitInfo = "[7:0]";
                byte exMfrRSVD = qIMsg.PktByteList[8];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.MfrRSVD, exMfrRSVD, exMfrRSVD,
                    $"Mfg Rsvd: {exMfrRSVD}", ByteInd.Byte8, sByteBitInfo));

            }
            else
                return iMsgList;

            return iMsgList;
        }
        /// <summary>
        /// Needs six bytes: a selector bit in byte 1, two coefficient bytes converted by
        /// ConvertTwosComplementByteToInteger and divided by 100, then two bytes shown unscaled.
        /// With selector 0 the texts name the α0rx_HPM and α1rx_HPM coefficients. Selector 1 marks
        /// them Reserved, though the converted values are still passed.
        /// </summary>
        public List<QIMsgElement> KEST_Coefficients(QIMsg qIMsg)
        {


            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qIMsg.PktByteList.Count > 5)
            {



                string sByteBitInfo = "[7:1]";
                byte reserved = (byte)((qIMsg.PktByteList[1] & 0xFE) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved:" + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[0:0]";
                // The selector is one bit. 0 means the coefficients belong to the high-voltage
                // digital ping, and 1 is reserved.
                byte sel = (byte)(qIMsg.PktByteList[1] & 0x01);
                string desc = "Selector: ";
                if (sel == 0x00)
                    desc += "Kest Coefficients for High Voltage Digital Ping (128_HPM)";
                else if (sel == 0x01)
                    desc += "Reserved";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SelectorHVTx, sel, sel, desc.ToString(), ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[7:0]";
                byte param1 = qIMsg.PktByteList[2];
                int valParam1 = ConvertTwosComplementByteToInteger(qIMsg.PktByteList[2]);
                desc = "Parameter 1: ";
                if (sel == 0x00)
                    desc += $"α0rx_HPM:{(valParam1 / 100.0)}";
                else if (sel == 0x01)
                    desc += "Reserved";
                else
                    desc += $"Undefined";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Kest_Param1, param1, valParam1 / 100.0, desc.ToString(), ByteInd.Byte2, sByteBitInfo));
                sByteBitInfo = "[7:0]";
                byte param2 = qIMsg.PktByteList[3];
                int valParam2 = ConvertTwosComplementByteToInteger(qIMsg.PktByteList[3]);
                desc = "Parameter 2: ";
                if (sel == 0x00)
                    desc += $"α1rx_HPM:{(valParam2 / 100.0)}";
                else if (sel == 0x01)
                    desc += "Reserved";
                else
                    desc += $"Undefined";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Kest_Param2, param2, (valParam2 / 100.0), desc.ToString(), ByteInd.Byte3, sByteBitInfo));
                sByteBitInfo = "[7:0]";
                byte param3 = qIMsg.PktByteList[4];
                // Parameters 3 and 4 carry no scaling or name. The raw byte is used as both the
                // integer and the decoded value, and its number is the whole text.
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Kest_Param3, param3, param3, param3.ToString(), ByteInd.Byte4, sByteBitInfo));
                sByteBitInfo = "[7:0]";
                byte param4 = qIMsg.PktByteList[5];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Kest_Param4, param4, param4, param4.ToString(), ByteInd.Byte5, sByteBitInfo));
            }
            return iMsgList;
        }
        /// <summary>
        /// Transmitter-side cloak decoding. The high nibble of byte 1 is passed with the
        /// SelectorHVTx tag and just its number as text. The low nibble is a 4-bit reason: values
        /// 0, 2, 3, 4 and 5 have names, and 1 and 6 to 15 are Reserved. Example: 0x05 gives 'Power
        /// Mode Change'.
        /// </summary>
        public List<QIMsgElement> Cloak(QIMsg qi_Msg)
        {


            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 1)
            {



                string sByteBitInfo = "[7:4]";
                byte reserved = qi_Msg.PktByteList[1];
                byte i12_7_3 = (byte)((reserved & 0xF0) >> 4);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SelectorHVTx, i12_7_3, i12_7_3, i12_7_3.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[3:0]";

                byte reason = (byte)(reserved & 0x0F);
                string desc = "Unknown";
                if (reason == 0x00)
                    desc = "Generic";
                else if (reason == 0x01)
                    desc = "Reserved";
                else if (reason == 0x02)
                    desc = "Thermally Constrained";
                else if (reason == 0x03)
                    desc = "Insufficient Power";
                else if (reason == 0x04)
                    desc = "Coex Mitigation";
                else if (reason == 0x05)
                    desc = "Power Mode Change";
                else if (reason >= 0x06 && reason <= 0x0F)
                    desc = "Reserved";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reason, reason, reason, desc, ByteInd.Byte1, sByteBitInfo));


            }


            return iMsgList;
        }
        #endregion

        #region PTx
        /// <summary>
        /// Needs ten bytes. Index 1 splits into a selector nibble and a reserved nibble, indices 2
        /// and 4 are reserved, and indices 3 and 5 are load powers in tenths of a watt. Indices 6
        /// and 7 hold bit-packed flags, and indices 8 and 9 form one reserved 16-bit value. hvpSel
        /// and b1 are reused as scratch for each byte.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(QIMsg qi_Msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 9)
            {

                byte b1 = qi_Msg.PktByteList[1];

                string offset = "[7:4]";
                byte hvpSel = (byte)((b1 & 0xF0) >> 4);

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SelectorHVTx, hvpSel, hvpSel,
                                   "Selector: " + hvpSel.ToString(), ByteInd.Byte1, offset));

                offset = "[3:0]";
                hvpSel = (byte)(b1 & 0x0F);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, hvpSel, hvpSel,
                                   "Reserved: " + hvpSel.ToString(), ByteInd.Byte1, offset));
                //Byte 3
                b1 = qi_Msg.PktByteList[2];


                hvpSel = b1;
                offset = "[7:0]";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, hvpSel, hvpSel,
                                   "Reserved: " + hvpSel.ToString(), ByteInd.Byte2, offset));

                //Byte 4
                b1 = qi_Msg.PktByteList[3];


                hvpSel = b1;
                offset = "[7:0]";
                // Example: 0x64 = 100 gives a potential load power of 10 W. Byte 5 uses the same
                // scale for the negotiable power.
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Potential_Load_Power_value, hvpSel, hvpSel * 0.1,
                                   "Potential Load Power value: " + (hvpSel * 0.1).ToString() + "W", ByteInd.Byte3, offset));

                //Byte 5
                b1 = qi_Msg.PktByteList[4];


                hvpSel = b1;
                offset = "[7:0]";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, hvpSel, hvpSel,
                                   "Reserved: " + hvpSel.ToString(), ByteInd.Byte4, offset));

                //Byte 6
                b1 = qi_Msg.PktByteList[5];


                hvpSel = b1;
                offset = "[7:0]";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Negotiable_Load_Power_Val, hvpSel, hvpSel * 0.1,
                                   "Negotiable Load Power value: " + (hvpSel * 0.1).ToString() + "W", ByteInd.Byte5, offset));

                //Byte 7
                b1 = qi_Msg.PktByteList[6];



                offset = "[7:7]";
                byte reserved = (byte)((b1 & 0x80) >> 7);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte6, offset));
                offset = "[6:6]";
                // Example: byte 6 = 0x44 (0 1 00 0100) means calibration is supported and the
                // power limit reason is 4, over temperature.
                byte cal = (byte)((b1 & 0x40) >> 6);
                string calDesc = "CAL: ";
                if (cal == 0x00)
                    calDesc += "PTx does not support Calibration";
                else if (cal == 0x01)
                    calDesc += "PTx supports Calibration";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CAL, cal, cal, calDesc, ByteInd.Byte6, offset));
                offset = "[5:4]";
                reserved = (byte)((b1 & 0x30) >> 4);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte6, offset));
                offset = "[3:0]";
                // Reason 0 means no limit, and 1, 9 and 11 to 15 are reserved. Every 4-bit value
                // gets one of the texts in the chain.
                byte reasonCode = (byte)(b1 & 0x0F);
                string reasonDesc = "Power limit reason: ";
                if (reasonCode == 0x00)
                    reasonDesc += "No Limit";
                else if (reasonCode == 0x01)
                    reasonDesc += "Reserved";
                else if (reasonCode == 0x02)
                    reasonDesc += "Foriegn object presence";
                else if (reasonCode == 0x03)
                    reasonDesc += "Brown-out protection";
                else if (reasonCode == 0x04)
                    reasonDesc += "Over temperature";
                else if (reasonCode == 0x05)
                    reasonDesc += "Maximum Inverter Voltage Reached";
                else if (reasonCode == 0x06)
                    reasonDesc += "Over current";
                else if (reasonCode == 0x07)
                    reasonDesc += "Maximum available power";
                else if (reasonCode == 0x08)
                    reasonDesc += "Active Power Modes";
                else if (reasonCode == 0x09)
                    reasonDesc += "Reserved";
                else if (reasonCode == 0x0A)
                    reasonDesc += "Calibration requirement not met";
                else if (reasonCode >= 0x0B && reasonCode <= 0x0F)
                    reasonDesc += "Reserved";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PowerLimitReason, reasonCode, reasonCode, reasonDesc, ByteInd.Byte6, offset));



                //Byte 8
                b1 = qi_Msg.PktByteList[7];

                offset = "[7:7]";
                byte src = (byte)((b1 & 0x80) >> 7);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SRC, src, src, "SRC: " + src.ToString(), ByteInd.Byte7, offset));

                offset = "[6:6]";
                reserved = (byte)((b1 & 0x40) >> 6);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte7, offset));

                offset = "[5:3]";
                // Buffer size is a 3-bit exponent: the text shows 16 × 2^n, so n = 0 gives 16 and
                // n = 7 gives 2048. The element itself keeps the exponent, not the size.
                byte bufferSize = (byte)((b1 & 0x38) >> 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Buffer_Size, bufferSize, bufferSize,
                    "Buffer Size: " + ((16.00 * Math.Pow(2, bufferSize)).ToString()), ByteInd.Byte7, offset));


                offset = "[2:0]";
                // Example: byte 7 = 0x9A (1 0 011 010) gives SRC 1, buffer exponent 3 (shown as
                // 128) and two concurrent data streams.
                byte dataStreams = (byte)(b1 & 0x07);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ConcurDataStreams, dataStreams, dataStreams,
                    "Concurrent Data Streams: " + dataStreams.ToString(), ByteInd.Byte7, offset));

                //Byte 10

                b1 = qi_Msg.PktByteList[8];


                offset = "[7:0]";
                // Bytes 8 and 9 form one big-endian reserved number. Index 9 is the last read,
                // which is why the count must exceed 9.
                int reserved1 = (b1 << 8) | qi_Msg.PktByteList[9];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved1, reserved1, "Reserved: " + reserved1.ToString(), ByteInd.Byte41, offset));




            }

            return iMsgList;
        }
        /// <summary>
        /// Needs five bytes. Only bits 1:0 of byte 1 carry a result: 0 not able to compute, 1 no
        /// foreign object, 2 foreign object detected, 3 inconclusive. Bytes 2 to 4 are merged
        /// big-endian into one 24-bit reserved number.
        /// </summary>
        public List<QIMsgElement> MatedQ_Result(QIMsg qi_Msg)
        {


            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 4)
            {



                string sByteBitInfo = "[7:2]";
                byte reserved = (byte)((qi_Msg.PktByteList[1] & 0xFC) >> 2);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[1:0]";
                byte fockey = (byte)(qi_Msg.PktByteList[1] & 0x03);
                string desc = "";
                if (fockey == 0x00)
                    desc = "Not able to compute";
                else if (fockey == 0x01)
                    desc = "No Foreign Object";
                else if (fockey == 0x02)
                    desc = "Foreign Object Detected";
                else if (fockey == 0x03)
                    desc = "Inconclusive";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Foreign_Object, fockey, fockey, "Foreign Object: " + desc, ByteInd.Byte1, sByteBitInfo));


                sByteBitInfo = "[7:0]";
                int reservedVal = qi_Msg.PktByteList[2] << 16 | qi_Msg.PktByteList[3] << 8 | qi_Msg.PktByteList[4];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reservedVal, reservedVal, "Reserved: " + reservedVal.ToString(), ByteInd.Byte28, sByteBitInfo));
            }

            return iMsgList;

        }
        /// <summary>
        /// Needs four bytes. Byte 1 holds a 3-bit reason in bits 7:5 (kept in a variable named
        /// reserved), four reserved bits and an accept/reject bit. Byte 2 holds a reserved bit over
        /// a 7-bit count of calibration points, and byte 3 a time in half-minute steps.
        /// </summary>
        public List<QIMsgElement> Cal_Enter_resp(QIMsg qi_Msg)
        {
            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1:0
            if (qi_Msg.PktByteList.Count > 3)
            {
                string sByteBitInfo = "[7:5]";
                // Example: byte 1 = 0xA0 (101 0000 0) gives reason 5, BUSY, with response 0,
                // REJECT. 0x01 gives NO_ERR and ACCEPT.
                byte reserved = (byte)((qi_Msg.PktByteList[1] & 0xE0) >> 5);
                string desc = "Reason: ";
                if (reserved == 0x00)
                    desc += "NO_ERR";
                else if (reserved == 0x01)
                    desc += "PLA_SEL";
                else if (reserved == 0x02)
                    desc += "FOD_REFRESH_SEQ";
                else if (reserved == 0x03)
                    desc += "FO_DETECTED";
                else if (reserved == 0x04)
                    desc += "NOT_IN_PWR_TRF";
                else if (reserved == 0x05)
                    desc += "BUSY";
                else if (reserved == 0x06)
                    desc += "CAL_MODE_NS";
                else if (reserved == 0x07)
                    desc += "RESERVED";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reason, reserved, reserved, desc, ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[4:1]";
                byte reservedVal = (byte)((qi_Msg.PktByteList[1] & 0x1E) >> 1);


                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reservedVal, reservedVal, "Reserved: " + reservedVal.ToString(), ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[0:0]";
                byte response = (byte)(qi_Msg.PktByteList[1] & 0x01);
                string descResp = "Response: ";
                if (response == 0x00)
                    descResp += "REJECT";
                else if (response == 0x01)
                    descResp += "ACCEPT";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Cal_Response, response, response, descResp, ByteInd.Byte1, sByteBitInfo));

                //B2:0
                sByteBitInfo = "[7:7]";

                reservedVal = (byte)((qi_Msg.PktByteList[2] & 0x80) >> 7);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reservedVal, reservedVal, "Reserved: " + reservedVal.ToString(), ByteInd.Byte2, sByteBitInfo));
                sByteBitInfo = "[6:0]";
                byte paramA = (byte)(qi_Msg.PktByteList[2] & 0x7F);
                string val = "Parameter A: ";
                val += $"No.of.Calib points: {paramA}";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Cal_Response_Parameter_A, paramA, paramA, val, ByteInd.Byte2, sByteBitInfo));
                sByteBitInfo = "[7:0]";
                byte paramB = qi_Msg.PktByteList[3];
                // Dividing by 2.0 gives half-minute steps. 15 gives 7.5 min, and 255, the largest,
                // gives 127.5 min.
                double paramC = paramB / 2.0;
                val = $"Parameter B: " + paramC.ToString() + "min";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Cal_Response_Parameter_B, paramB, paramC, val, ByteInd.Byte3, sByteBitInfo));
            }
            return iMsgList;
        }
        /// <summary>
        /// Needs two bytes. Byte 1 splits into five reserved bits and a 3-bit status, where 0 is
        /// RECORDED and 1 to 7 are the named errors, so every value has a text. The element carries
        /// the PLA_2_Extreme_Event_Stat tag, as do the other status decoders in this region.
        /// </summary>
        public List<QIMsgElement> Cal_Capture_Rsp(QIMsg qi_Msg)
        {


            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 1)
            {
                string sByteBitInfo = "[7:3]";
                byte reserved1 = (byte)((qi_Msg.PktByteList[1] & 0xF8) >> 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved1, reserved1, "Reserved: " + reserved1.ToString(), ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[2:0]";
                byte status = (byte)(qi_Msg.PktByteList[1] & 0x07);

                string desc = "Status: ";
                if (status == 0x00)
                    desc += "RECORDED";
                else if (status == 0x01)
                    desc += "ERR_CAL_NOT_ACTIVE";
                else if (status == 0x02)
                    desc += "ERR_CRITICAL_DATA_MISSING";
                else if (status == 0x03)
                    desc += "ERR_PRECT_TOO_HIGH";
                else if (status == 0x04)
                    desc += "ERR_IDX_OUT_OF_RANGE";
                else if (status == 0x05)
                    desc += "ERR_FO_DETECTED";
                else if (status == 0x06)
                    desc += "ERR_BUSY";
                else if (status == 0x07)
                    desc += "ERR_MEAS_LOW_CONF";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PLA_2_Extreme_Event_Stat, status, status, desc, ByteInd.Byte1, sByteBitInfo));
            }

            return iMsgList;

        }
        /// <summary>
        /// Same layout as Cal_Capture_Rsp with a different status list. Values 0 to 4 are named,
        /// and 5 to 7 fall to the final else as RESERVED.
        /// </summary>
        public List<QIMsgElement> Cal_Op_Rsp(QIMsg qi_Msg)
        {


            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 1)
            {

                string sByteBitInfo = "[7:3]";
                byte reserved = (byte)((qi_Msg.PktByteList[1] & 0xF8) >> 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[2:0]";
                byte status = (byte)(qi_Msg.PktByteList[1] & 0x07);
                string desc = "Status: ";
                if (status == 0x00)
                    desc += "ACCEPTED";
                else if (status == 0x01)
                    desc += "ERR_CAL_NOT_ACTIVE";
                else if (status == 0x02)
                    desc += "ERR_MODE_VALIDATION_FAIL";
                else if (status == 0x03)
                    desc += "ERR_BUSY";
                else if (status == 0x04)
                    desc += "PENDING";
                else
                    desc += "RESERVED";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PLA_2_Extreme_Event_Stat, status, status, desc, ByteInd.Byte1, sByteBitInfo));
            }
            return iMsgList;
        }
        /// <summary>
        /// Needs five bytes: byte 1 holds a 3-bit calibration status, byte 2 a mode-0 support bit,
        /// and bytes 3 and 4 a 16-bit reserved value. Example: byte 1 = 0x04 gives
        /// SUCCESS_FULL_POWER_UNLOCK, and byte 2 = 0x01 says mode 0 is supported.
        /// </summary>
        public List<QIMsgElement> Cal_Cap(QIMsg qi_Msg)
        {



            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 4)
            {

                string sByteBitInfo = "[7:3]";
                byte reserved = (byte)((qi_Msg.PktByteList[1] & 0xF8) >> 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[2:0]";
                byte status = (byte)(qi_Msg.PktByteList[1] & 0x07);
                string desc = "Status: ";
                if (status == 0x00)
                    desc += "NO CAL DATA";
                else if (status == 0x01)
                    desc += "CAL_PHASE_ACTIVE";
                else if (status == 0x02)
                    desc += "PROCESSING_IN_PROGRESS";
                else if (status == 0x03)
                    desc += "SUCCESS_PARTIAL_POWER_UNLOCK";
                else if (status == 0x04)
                    desc += "SUCCESS_FULL_POWER_UNLOCK";
                else if (status == 0x05)
                    desc += "ERR_CAL_PROFILE_REQ_NOT_MET";
                else if (status == 0x06)
                    desc += "ERR_CAL_ABORT";
                else if (status == 0x07)
                    desc += "Reserved";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PLA_2_Extreme_Event_Stat, status, status, desc, ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[7:1]";
                byte reserved1 = (byte)((qi_Msg.PktByteList[2] & 0xFE) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved1, reserved1, "Reserved: " + reserved1.ToString(), ByteInd.Byte2, sByteBitInfo));
                sByteBitInfo = "[0:0]";
                byte calModeZero = (byte)(qi_Msg.PktByteList[2] & 0x01);
                string calModeZeroDesc = "CAL_M0: ";
                if (calModeZero == 0x00)
                    calModeZeroDesc += "Calibration Mode 0 is not supported";
                else if (calModeZero == 0x01)
                    calModeZeroDesc += "Calibration Mode 0 is supported";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Cal_Request_Cal_M0, calModeZero, calModeZero, calModeZeroDesc, ByteInd.Byte2, sByteBitInfo));

                sByteBitInfo = "[7:0]";
                byte b3 = qi_Msg.PktByteList[3];


                byte b4 = qi_Msg.PktByteList[4];


                uint reserved1_2 = (uint)b3 << 8 | b4;
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)reserved1_2, reserved1_2, "Reserved: " + reserved1_2.ToString(), ByteInd.Byte29, sByteBitInfo));




            }
            return iMsgList;

        }
        /// <summary>
        /// Transmitter-side counterpart of PLAP_2. It needs ten bytes but decodes only the coil
        /// value in bytes 2 and 3, with the same 0.00005 step; 20000 gives 1.0. Bytes 4 to 9 form
        /// one reserved block.
        /// </summary>
        public List<QIMsgElement> PLAP_2_FSK(QIMsg msg)
        {
            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 9)
            {

                string sByteBitInfo = "[7:0]";
                byte reserved = msg.PktByteList[1];
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));
                //B2,B3
                sByteBitInfo = "[7:0]";
                byte b2 = msg.PktByteList[2];
                byte b3 = msg.PktByteList[3];
                uint gval = ((uint)b2 << 8) | b3;
                double gdec = gval * 0.00005;
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.G_Coil_R_PLA_2, (int)gval, gdec, "g_Coil_R, PLA2: " + gdec.ToString(), ByteInd.Byte26, sByteBitInfo));
                //B4,B5,B6,B7,B8,B9                
                sByteBitInfo = "[7:0]";
                byte b4 = msg.PktByteList[4];
                byte b5 = msg.PktByteList[5];
                byte b6 = msg.PktByteList[6];
                byte b7 = msg.PktByteList[7];
                byte b8 = msg.PktByteList[8];
                byte b9 = msg.PktByteList[9];
                // The six reserved bytes are ORed with the shifts as written, in int arithmetic,
                // then widened to ulong, and the int raw value is the low 32 bits of that. The
                // bytes are also kept in order, b4 to b9, in PayloadBytes, so each remains
                // available apart from the merged number.
                ulong reservedVal = (ulong)((b4 << 8) | b5 | (b6 << 24) | (b7 << 16) | (b8 << 8) | b9);
                List<byte> payload = new List<byte> { b4, b5, b6, b7, b8, b9 };
                int reservedValtrunc = (int)(reservedVal & 0xFFFFFFFF);
                QIMsgElement iMsgElement = new QIMsgElement(MsgDecodedEnum.Reserved, reservedValtrunc, reservedVal, "Reserved: " + reservedVal.ToString(), ByteInd.Byte45, sByteBitInfo);
                iMsgElement.PayloadBytes = payload;
                iMsgList.Add(iMsgElement);

            }
            return iMsgList;
        }

        /// <summary>
        /// Needs three bytes. Byte 1 holds a 2-bit status (SUCCESS, PENDING, FAIL, BUSY) and byte 2
        /// a 2-bit error code (NO_ERR, NOT_SUPPORTED, MODE_SWITCH_FAIL, SESSION_PREF_NS). The
        /// status variable is reused for the error code. Example: 0x01 then 0x02 give PENDING and
        /// MODE_SWITCH_FAIL.
        /// </summary>
        public List<QIMsgElement> Mode_Select_Status(QIMsg msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 2)
            {
                string offset = "[7:2]";
                byte reserved = (byte)((msg.PktByteList[1] & 0xFC) >> 2);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, offset));


                offset = "[1:0]";
                byte status = (byte)(msg.PktByteList[1] & 0x03);
                string statusDesc = "Status: ";
                if (status == 0x00)
                    statusDesc += "SUCCESS";
                else if (status == 0x01)
                    statusDesc += "PENDING";
                else if (status == 0x02)
                    statusDesc += "FAIL";
                else if (status == 0x03)
                    statusDesc += "BUSY";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PLA_2_Extreme_Event_Stat, status, status, statusDesc, ByteInd.Byte1, offset));

                //B2
                offset = "[7:2]";

                reserved = (byte)((msg.PktByteList[2] & 0xFC) >> 2);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, offset));
                offset = "[1:0]";
                status = (byte)(msg.PktByteList[2] & 0x03);
                string error = "Error Code: ";
                if (status == 0x00)
                    error += "NO_ERR";
                else if (status == 0x01)
                    error += "NOT_SUPPORTED";
                else if (status == 0x02)
                    error += "MODE_SWITCH_FAIL";
                else if (status == 0x03)
                    error += "SESSION_PREF_NS";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Error_Code, status, status, error, ByteInd.Byte2, offset));
            }
            return iMsgList;
        }
        /// <summary>
        /// Needs six bytes. Byte 1 reports the active main mode and auxiliary flag, bytes 2 and 3
        /// hold one support bit per power mode and per auxiliary variant, and bytes 4 and 5 form a
        /// reserved 16-bit value. Any set support bit reads 'Supported'.
        /// </summary>
        public List<QIMsgElement> MODECAP(QIMsg msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 5)
            {
                string offset = "[7:5]";
                byte reserved = (byte)((msg.PktByteList[1] & 0xE0) >> 5);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, offset));


                offset = "[4:3]";
                // Bits 4:3 use the same numbering as the main mode in Mode_Select_Request: 0 CPM,
                // 1 NPM, 2 LPM, 3 HPM. Example: 0x10 gives Low Power Mode with the default
                // auxiliary setting.
                byte activeMainMode = (byte)((msg.PktByteList[1] & 0x18) >> 3);
                string activeMainModeDesc = "Active Main Mode: ";
                if (activeMainMode == 0x00)
                    activeMainModeDesc += "Continuous Power Mode";
                else if (activeMainMode == 0x01)
                    activeMainModeDesc += "Nominal Power Mode";
                else if (activeMainMode == 0x02)
                    activeMainModeDesc += "Low Power Mode";
                else if (activeMainMode == 0x03)
                    activeMainModeDesc += "High Power Mode";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Active_Main_Mode, activeMainMode, activeMainMode, activeMainModeDesc, ByteInd.Byte1, offset));


                offset = "[2:1]";
                reserved = (byte)((msg.PktByteList[1] & 0x06) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, offset));
                offset = "[0:0]";
                byte activeAux = (byte)(msg.PktByteList[1] & 0x01);
                string activeAuxDesc = "Active Aux: ";
                if (activeAux == 0x00)
                    activeAuxDesc += "Default";
                else
                    activeAuxDesc += "Auxiliary Mode";

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Active_AUX, activeAux, activeAux, activeAuxDesc, ByteInd.Byte1, offset));
                //B2
                offset = "[7:6]";

                reserved = (byte)((msg.PktByteList[2] & 0xC0) >> 6);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, offset));

                offset = "[5:5]";
                // Byte 2 uses bit 5 for NPMAux, bit 4 for NPM, bit 1 for CPMAux and bit 0 for CPM.
                // Example: 0x33 (00 1 1 00 1 1) marks all four as supported.
                byte NPMAux = (byte)((msg.PktByteList[2] & 0x20) >> 5);
                string NPMAuxDesc = "NPMAux: ";
                if (NPMAux == 0x00)
                    NPMAuxDesc += "Not Supported";
                else
                    NPMAuxDesc += "Supported";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.NPMAux, NPMAux, NPMAux, NPMAuxDesc, ByteInd.Byte2, offset));

                offset = "[4:4]";
                byte NPM = (byte)((msg.PktByteList[2] & 0x10) >> 4);
                string NPMDesc = "NPM: ";
                if (NPM == 0x00)
                    NPMDesc += "Not Supported";
                else
                    NPMDesc += "Supported";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.NPM, NPM, NPM, NPMDesc, ByteInd.Byte2, offset));

                offset = "[3:2]";

                reserved = (byte)((msg.PktByteList[2] & 0x0C) >> 2);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte2, offset));

                offset = "[1:1]";
                byte CPMAux = (byte)((msg.PktByteList[2] & 0x02) >> 1);
                string CPMAuxDesc = "CPMAux: ";
                if (CPMAux == 0x00)
                    CPMAuxDesc += "Not Supported";
                else
                    CPMAuxDesc += "Supported";

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CPMAux, CPMAux, CPMAux, CPMAuxDesc, ByteInd.Byte2, offset));

                offset = "[0:0]";
                byte CPM = (byte)(msg.PktByteList[2] & 0x01);
                string CPMDesc = "CPM: ";
                if (CPM == 0x00)
                    CPMDesc += "Not Supported";
                else
                    CPMDesc += "Supported";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CPM, CPM, CPM, CPMDesc, ByteInd.Byte2, offset));

                //B3
                offset = "[7:6]";

                reserved = (byte)((msg.PktByteList[3] & 0xC0) >> 6);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte3, offset));

                offset = "[5:5]";
                // Byte 3 uses the same positions for HPMAux and HPM, but its bit 0 is LPM and bits
                // 3:1 are reserved. LPM has no auxiliary bit in this packet.
                byte HPMAux = (byte)((msg.PktByteList[3] & 0x20) >> 5);
                string HPMAuxDesc = "HPMAux: ";
                if (HPMAux == 0x00)
                    HPMAuxDesc += "Not Supported";
                else
                    HPMAuxDesc += "Supported";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.HPMAux, HPMAux, HPMAux, HPMAuxDesc, ByteInd.Byte3, offset));

                offset = "[4:4]";
                byte HPM = (byte)((msg.PktByteList[3] & 0x10) >> 4);
                string HPMDesc = "HPM: ";
                if (HPM == 0x00)
                    HPMDesc += "Not Supported";
                else
                    HPMDesc += "Supported";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.HPM, HPM, HPM, HPMDesc, ByteInd.Byte3, offset));
                offset = "[3:1]";

                reserved = (byte)((msg.PktByteList[3] & 0x0E) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte3, offset));

                offset = "[0:0]";
                byte LPM = (byte)(msg.PktByteList[3] & 0x01);
                string LPMDesc = "LPM: ";
                if (LPM == 0x00)
                    LPMDesc += "Not Supported";
                else
                    LPMDesc += "Supported";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.LPM, LPM, LPM, LPMDesc, ByteInd.Byte3, offset));

                offset = "[7:0]";
                byte b4 = msg.PktByteList[4];

                byte b5 = msg.PktByteList[5];

                // Bytes 4 and 5 are joined big-endian into one reserved value. Index 5 is the last
                // read, matching the count check.
                uint reserved4_5 = (uint)b4 << 8 | b5;
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)reserved4_5, reserved4_5, "Reserved: " + reserved4_5.ToString(), ByteInd.Byte32, offset));

            }
            return iMsgList;
        }
        /// <summary>
        /// Needs two bytes. Byte 1 bit 0 is the reason, 0 for a power mode change and 1 reserved,
        /// above seven reserved bits.
        /// </summary>
        public List<QIMsgElement> End_Power_Transfer_Request(QIMsg msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (msg.PktByteList.Count > 1)
            {
                string offset = "[7:1]";
                byte reserved = (byte)((msg.PktByteList[1] & 0xFE) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, offset));
                offset = "[0:0]";
                byte reason = (byte)(msg.PktByteList[1] & 0x01);
                string reasonDesc = "Reason: ";
                if (reason == 0x00)
                    reasonDesc += "Power Mode Change";
                else
                    reasonDesc += "Reserved";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reason, reason, reason, reasonDesc, ByteInd.Byte1, offset));
            }
            return iMsgList;
        }
        /// <summary>
        /// Needs six bytes. Byte 1 carries an invalid flag in bit 0, bytes 2–3 the dPLoss alpha and
        /// bytes 4–5 the beta, both unsigned big-endian. The flag is shown only as its number, with
        /// no meaning attached.
        /// </summary>
        public List<QIMsgElement> DPCAL_Param(QIMsg qi_Msg)
        {


            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 5)
            {

                string sByteBitInfo = "[7:1]";
                byte reserved = (byte)((qi_Msg.PktByteList[1] & 0xFE) >> 1);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[0:0]";
                byte invalid = (byte)(qi_Msg.PktByteList[1] & 0x01);
                string val = "Invalid: ";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Invalid, invalid, invalid, val + invalid.ToString(), ByteInd.Byte1, sByteBitInfo));

                //B3
                sByteBitInfo = "[7:0]";
                byte b3 = qi_Msg.PktByteList[2];
                byte b4 = qi_Msg.PktByteList[3];
                uint cloakPingDelay1_3 = (uint)b3 << 8 | b4;
                // Alpha is in steps of 0.0000002. 5000 gives 0.001, and the largest, 65535, gives
                // about 0.0131.
                double alpha = cloakPingDelay1_3 * 0.0000002;
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.dPLoss_Alpha, (int)cloakPingDelay1_3,
                    alpha, "dPLoss-Alpha: " + alpha.ToString(), ByteInd.Byte26, sByteBitInfo));
                sByteBitInfo = "[7:0]";
                byte b5 = qi_Msg.PktByteList[4];
                byte b6 = qi_Msg.PktByteList[5];

                uint cloakPingDelay1_5 = (uint)b5 << 8 | b6;
                // Beta is in steps of 0.00003. 1000 gives 0.03, and the largest, 65535, gives
                // about 1.97.
                double beta = cloakPingDelay1_5 * 0.00003;
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.dPLoss_Beta, (int)cloakPingDelay1_5,
                    beta, "dPLoss-Beta: " + beta.ToString(), ByteInd.Byte32, sByteBitInfo));

            }

            return iMsgList;


        }
        /// <summary>
        /// Needs seven bytes and decodes three 11-bit gains. Each is the low three bits of one byte
        /// over the whole next byte, divided by 1000: NPM from bytes 1–2, HPM from 3–4, CPM from
        /// 5–6. The top five bits of bytes 1, 3 and 5 are reserved. These elements use a text
        /// position such as 'B0[2:0]-B1' instead of a ByteInd value.
        /// </summary>
        public List<QIMsgElement> Gain_Measurement_Parameters(QIMsg qI_Msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (qI_Msg.PktByteList.Count > 6)
            {
                string sByteBitInfo = "[7:3]";
                byte reserved = (byte)((qI_Msg.PktByteList[1] & 0xF8) >> 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[2:0]B0 + B1[7:0]";
                byte b2 = (byte)(qI_Msg.PktByteList[1] & 0x07);
                byte b3 = qI_Msg.PktByteList[2];

                // Example: 0x03 then 0xE8 make 1000, so G_NPM_CO is 1. The largest, 0x07FF, gives
                // 2.047.
                uint b1 = (uint)b2 << 8 | b3;
                double valb1 = (b1 / 1000.0);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.G_NPM_CO, (int)b1, valb1, "G_NPM_CO: " + valb1.ToString(), "B0[2:0]-B1", sByteBitInfo));

                //B2
                sByteBitInfo = "[7:3]";
                reserved = (byte)((qI_Msg.PktByteList[3] & 0xF8) >> 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte3, sByteBitInfo));
                sByteBitInfo = "[2:0]B2 + B3[7:0]";

                byte b4 = (byte)(qI_Msg.PktByteList[3] & 0x07);
                byte b5 = qI_Msg.PktByteList[4];

                uint b2_3 = (uint)b4 << 8 | b5;
                double b2_3val = (b2_3 / 1000.0);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.G_HPM_CO, (int)b2_3, b2_3val, "G_HPM_CO: " + b2_3val.ToString(), "B2[2:0]-B3", sByteBitInfo));
                //B3
                sByteBitInfo = "[7:3]";

                reserved = (byte)((qI_Msg.PktByteList[5] & 0xF8) >> 3);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte5, sByteBitInfo));
                sByteBitInfo = "[2:0]B4 + B5[7:0]";

                byte b6 = (byte)(qI_Msg.PktByteList[5] & 0x07);
                byte b7 = qI_Msg.PktByteList[6];

                uint b4_5 = (uint)b6 << 8 | b7;
                double b4_5val = (b4_5 / 1000.0);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.G_CPM_CO, (int)b4_5, b4_5val, "G_CPM_CO: " + b4_5val.ToString(), "B4[2:0]-B5", sByteBitInfo));

            }
            return iMsgList;

        }
        /// <summary>
        /// Transmitter-side twin of SimultaneousAuxiliaryDataTransportPacketDecode. Stream number,
        /// protocol version, message id and the whole authentication branch are decoded the same
        /// way; only the cooling branch reads different fields, and it also handles an error
        /// message.
        /// </summary>
        public List<QIMsgElement> SimultaneousAuxiliaryDataTransportPacketDecode_FSK(QIMsg qIMsg)
        {
            var iMsgList = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string sByteBitInfo = "[7:4]";
                byte b1 = qIMsg.PktByteList[1];
                byte reserved = (byte)((b1 & 0xF0) >> 4);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[3:0]";
                byte stremNumber = (byte)(b1 & 0x0F);
                string stremNumberDesc = "Unknown";
                if (stremNumber == 0x00)
                    stremNumberDesc = "Reserved";
                else if (stremNumber == 0x01)
                    stremNumberDesc = "Qi Authentication";
                else if (stremNumber == 0x02)
                    stremNumberDesc = "Cooling Control";
                else if (stremNumber >= 0x03 && stremNumber <= 0x07)
                    stremNumberDesc = "Reserved";
                else if (stremNumber >= 0x08 && stremNumber <= 0x0F)
                    stremNumberDesc = "Proprietary range";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.StreamNumber, stremNumber, stremNumber, "Stream Number: " + stremNumberDesc, ByteInd.Byte1, sByteBitInfo));
                sByteBitInfo = "[7:4]";
                // Same early return as the receiver version: with exactly two bytes, only the
                // reserved nibble and stream number are listed.
                if (qIMsg.PktByteList.Count < 3)
                    return iMsgList;
                byte b2 = qIMsg.PktByteList[2];
                byte protcolVersion = (byte)((b2 & 0xF0) >> 4);
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ProtocolVersion, protcolVersion, protcolVersion, "Protocol Version: "
                  + protcolVersion.ToString(), ByteInd.Byte2, sByteBitInfo));
                sByteBitInfo = "[3:0]";
                byte messageId = (byte)(b2 & 0x0F);

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.MessageID,
                        messageId, messageId, "Message ID: " + messageId.ToString(), ByteInd.Byte2, sByteBitInfo));
                if (qIMsg.PktByteList.Count > 2 && stremNumber == 0x01)
                {
                    string offest = "";
                    int reseveredIndex = 1;
                    // As in the receiver version, authenticationData[k] is PktByteList[k + 1], and
                    // reseveredIndex marks the last header byte before the ADT data loop.
                    List<byte> authenticationData = qIMsg.PktByteList.GetRange(1, qIMsg.PktByteList.Count - 1);
                    if (DecodeHelper.DecodedADCData == ADCDataControl.Decode_Authentication)
                    {
                        offest = "[7:4]";
                        reseveredIndex = 2;
                        int authProtVer = (authenticationData[1] & 0xF0) >> 4;
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.AuthProtocolVer, authProtVer, authProtVer, "Auth Protocol Ver:" + authProtVer.ToString(), ByteInd.Byte2, offest));
                        offest = "[3:0]";
                        int messsageID = (authenticationData[1] & 0x0F);
                        if (messsageID == 0 || (messsageID >= 4 && messsageID <= 6) || messsageID == 0x08
                            || (messsageID >= 0x0C && messsageID <= 0x0F))
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, messsageID, messsageID, "Reserved", ByteInd.Byte2, offest));
                        else if (messsageID == 0x01)
                        {
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.DigestsMsgId, messsageID, messsageID, "Digests", ByteInd.Byte2, offest));
                            if (authenticationData.Count > 2)
                            {
                                offest = "[7:4]";
                                reseveredIndex = 3;
                                int slotPopulatedMask = (authenticationData[2] & 0xF0) >> 4;
                                iMsgList.
                                    Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, slotPopulatedMask, slotPopulatedMask, "Slots_Populated_Mask: " + slotPopulatedMask.ToString(),
                                    ByteInd.Byte3, offest));
                                offest = "[3:0]";
                                int slotReturnedMask = (authenticationData[2] & 0x0F);
                                iMsgList.
                                    Add(new QIMsgElement(MsgDecodedEnum.Slots_Returned_Mask, slotReturnedMask, slotReturnedMask, "Slots_Returned_Mask:" + slotReturnedMask.ToString(),
                                    ByteInd.Byte3, offest));
                            }
                        }
                        else if (messsageID == 0x02)
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CertificateMsgID, messsageID, messsageID, "Certificate", ByteInd.Byte2, offest));
                        else if (messsageID == 0x03)
                        {
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ChallengeAuthMsgID, messsageID, messsageID, "Challenge_Auth", ByteInd.Byte2, offest));
                            if (authenticationData.Count > 3)
                            {
                                offest = "[7:4]";
                                reseveredIndex = 4;
                                int maxAuthProtVersion = (authenticationData[2] & 0xF0) >> 4;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Authentication_Protocol_Version,
                                    maxAuthProtVersion, maxAuthProtVersion, "Maximum_Authentication_Protocol_Version: " + maxAuthProtVersion.ToString(), ByteInd.Byte3, offest));
                                offest = "[3:0]";
                                int slotMaskPop = (authenticationData[2] & 0x0F);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, slotMaskPop, slotMaskPop, "Slots_Populated_Mask:" + slotMaskPop.ToString(), ByteInd.Byte3, offest));

                                offest = "[7:0]";
                                maxAuthProtVersion = authenticationData[3];
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Certificate_Chain_Hash_LSB, maxAuthProtVersion, maxAuthProtVersion, "Certificate_Chain_Hash_LSB: " + maxAuthProtVersion.ToString(), ByteInd.Byte4, offest));
                            }
                        }
                        else if (messsageID == 0x07)
                        {
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ErrorMsgID, messsageID, messsageID, "Error", ByteInd.Byte2, offest));
                            if (authenticationData.Count > 3)
                            {
                                offest = "[7:0]";
                                reseveredIndex = 4;
                                int errorCode = authenticationData[2];
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Error_Code, errorCode, errorCode, "Error_Code: " + errorCode.ToString(), ByteInd.Byte3, offest));
                                int errorData = authenticationData[3];
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Error_Data, errorData, errorData, "Error_Data:" + errorData.ToString(), ByteInd.Byte3, offest));

                            }
                        }
                        else if (messsageID == 0x09)
                        {
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.GetDigestsMsgId, messsageID, messsageID, "Get_Digests", ByteInd.Byte2, offest));
                            if (authenticationData.Count > 2)
                            {
                                offest = "[7:4]";
                                reseveredIndex = 3;
                                int reserved1 = (authenticationData[2] & 0xF0) >> 4;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved1, reserved1, "Reserved", ByteInd.Byte3, offest));
                                offest = "[3:0]";
                                int slotMask1 = (authenticationData[2] & 0x0F);
                                iMsgList.
                                    Add(new QIMsgElement(MsgDecodedEnum.SlotMask, slotMask1, slotMask1, "Slot Mask:" + slotMask1.ToString(), ByteInd.Byte3, offest));
                            }
                        }
                        else if (messsageID == 0x0A)
                        {
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.GetCertificateMsgId, messsageID, messsageID, "Get_Certificate", ByteInd.Byte2, offest));
                            if (authenticationData.Count > 4)
                            {
                                reseveredIndex = 5;
                                offest = "[7:5]";
                                int offsetA8 = (authenticationData[2] & 0xE0) >> 5;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.OffsetA8, offsetA8, offsetA8,
                                    "OffsetA8:" + offsetA8.ToString(), ByteInd.Byte3, offest));

                                offest = "[4:2]";
                                offsetA8 = (authenticationData[2] & 0x1C) >> 2;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.LengthA8, offsetA8, offsetA8,
                                    "LengthA8: " + offsetA8.ToString(), ByteInd.Byte3, offest));
                                offest = "[1:0]";
                                offsetA8 = (authenticationData[2] & 0x03);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SlotNo, offsetA8, offsetA8,
                                    "Slot No : " + offsetA8.ToString(), ByteInd.Byte3, offest));
                                offest = "[7:0]";
                                offsetA8 = (authenticationData[3]);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Offset70, offsetA8, offsetA8,
                                    "Offset70: " + offsetA8.ToString(), ByteInd.Byte4, offest));

                                offsetA8 = (authenticationData[4]);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Length70, offsetA8, offsetA8,
                                    "Length70: " + offsetA8.ToString(), ByteInd.Byte5, offest));
                            }
                        }
                        else if (messsageID == 0x0B)
                        {
                            iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ChallengeMsgID, messsageID, messsageID, "Challenge", ByteInd.Byte2, offest));

                            if (authenticationData.Count > 2)
                            {
                                reseveredIndex = 3;
                                offest = "[7:2]";
                                int reservedBits = (authenticationData[2] & 0xFC) >> 2;
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reservedBits, reservedBits, "Reserved", ByteInd.Byte3, offest));

                                offest = "[1:0]";
                                reservedBits = (authenticationData[2] & 0x03);
                                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.SlotNo, reservedBits, reservedBits,
                                    "Slot_Number: " + reservedBits.ToString(), ByteInd.Byte3, offest));
                            }
                        }
                    }    //7:0 is Data
                    offest = "[7:0]";
                    // Same data loop as the receiver version: from the byte after the header up
                    // to, but not including, the last packet byte.
                    for (int i = reseveredIndex + 1; i < qIMsg.PktByteList.Count - 1; i++)
                    {
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ADT_Data,
                            qIMsg.PktByteList[i], qIMsg.PktByteList[i], "ADT Data : " + qIMsg.PktByteList[i].ToString(), (ByteInd)i, offest));
                    }

                }
                else if (qIMsg.PktByteList.Count > 3 && stremNumber == 0x02)// Cooling
                {
                    // A cooling request carries the maximum cooling level in the high nibble of
                    // byte 3 and the current level in the low nibble. Example: 0x52 means maximum
                    // 5, current 2.
                    if (messageId == 0x01) //Req
                    {
                        sByteBitInfo = "[7:4]";
                        byte coolingLevel = (byte)((qIMsg.PktByteList[3] & 0xF0) >> 4);
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Cooling_Level, coolingLevel, coolingLevel, "Maximum Cooling Level: " + coolingLevel.ToString(), ByteInd.Byte3, sByteBitInfo));
                        sByteBitInfo = "[3:0]";
                        coolingLevel = (byte)(qIMsg.PktByteList[3] & 0x0F);
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Current_Cooling_Level, coolingLevel, coolingLevel, "Current Cooling Level: " + coolingLevel.ToString(), ByteInd.Byte3, sByteBitInfo));
                    }
                    else if (messageId == 0x02) // Res
                    {

                        // In a cooling response only bit 0 of byte 3 matters: 0 is OK and 1 is
                        // ERR.
                        sByteBitInfo = "[7:1]";
                        byte reserved3 = (byte)((qIMsg.PktByteList[3] & 0xFE) >> 1);
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved3, reserved3, "Reserved: " + reserved3.ToString(), ByteInd.Byte3, sByteBitInfo));
                        sByteBitInfo = "[0:0]";
                        byte status = (byte)(qIMsg.PktByteList[3] & 0x01);
                        string statusDesc = "Status: ";
                        if (status == 0x00)
                            statusDesc += "OK";
                        else if (status == 0x01)
                            statusDesc += "ERR";

                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.PLA_2_Extreme_Event_Stat, status, status, statusDesc, ByteInd.Byte3, sByteBitInfo));
                    }
                    else if (messageId == 0x0E && qIMsg.PktByteList.Count > 4) //Err
                    {
                        // Message id 0x0E is an error and also needs packet byte 4. The low nibble
                        // of byte 3 is the error code and the low nibble of byte 4 the error data.
                        // Codes 1 and 2 are named, 3–15 reserved, and 0 leaves just the prefix.
                        // Error data 2 is named, 3–15 reserved, and 0 or 1 leave just the prefix.
                        sByteBitInfo = "[7:4]";
                        byte reserved3 = (byte)((qIMsg.PktByteList[3] & 0xF0) >> 4);
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved3, reserved3, "Reserved: " + reserved3.ToString(), ByteInd.Byte3, sByteBitInfo));

                        sByteBitInfo = "[3:0]";
                        byte errorcode = (byte)(qIMsg.PktByteList[3] & 0x0F);
                        string errorCodeDesc = "Error Code: ";
                        if (errorcode == 0x01)
                            errorCodeDesc += "Invalid Message ID";
                        else if (errorcode == 0x02)
                            errorCodeDesc += "Unsupported Protocol Version";
                        else if (errorcode >= 0x03 && errorcode <= 0x0F)
                            errorCodeDesc += "Reserved";
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Error_Code, errorcode, errorcode, errorCodeDesc, ByteInd.Byte3, sByteBitInfo));

                        sByteBitInfo = "[7:4]";
                        reserved3 = (byte)((qIMsg.PktByteList[4] & 0xF0) >> 4);
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved3, reserved3, "Reserved: " + reserved3.ToString(), ByteInd.Byte4, sByteBitInfo));

                        sByteBitInfo = "[3:0]";
                        byte errordata = (byte)(qIMsg.PktByteList[4] & 0x0F);
                        string errorDataDesc = "Error Data: ";
                        if (errordata == 0x02)
                            errorDataDesc += "Maximum Supported Protocol Version";
                        else if (errordata >= 0x03 && errordata <= 0x0F)
                            errorDataDesc += "Reserved";
                        iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Error_Data, errordata, errordata, errorDataDesc, ByteInd.Byte4, sByteBitInfo));
                    }
                }

                return iMsgList;
            }
            else
                return iMsgList;
        }
        /// <summary>
        /// Needs thirteen bytes, indices 0 to 12, read as four groups of three bytes in the order
        /// CPM, LPM, NPM, HPM. Each group holds two voltage references in tenths of a volt and a
        /// potential load power in tenths of a watt, so every field is one unsigned byte times 0.1.
        /// </summary>
        public List<QIMsgElement> MODEXCAP(QIMsg qi_Msg)
        {


            List<QIMsgElement> iMsgList = new List<QIMsgElement>();


            if (qi_Msg.PktByteList.Count > 12)
            {

                string sByteBitInfo = "[7:0]";
                byte b1 = qi_Msg.PktByteList[1];

                // Example: 0x32 = 50 gives 5 V. The byte range 0 to 255 covers 0 to 25.5 V.
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CPM_Voltage_Ref0, b1, b1 * 0.1,
                    "CPM Voltage Ref0: " + (b1 * 0.1).ToString() + "V", ByteInd.Byte1, sByteBitInfo));

                sByteBitInfo = "[7:0]";
                byte b2 = qi_Msg.PktByteList[2];

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CPM_Voltage_Ref1, b2, b2 * 0.1,
                  "CPM Voltage Ref1: " + (b2 * 0.1).ToString() + "V", ByteInd.Byte2, sByteBitInfo));


                sByteBitInfo = "[7:0]";
                byte b3 = qi_Msg.PktByteList[3];
                string desc = "CPM Potential Load Power: ";
                // position and posPercentage are reused for each mode's load power, and
                // posPercentage holds watts. Example: 0x64 gives 10 W.
                uint position = b3;
                double posPercentage = (position * 0.1);
                desc += posPercentage.ToString() + "W";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.CPM_Potential_Load_Power, (int)position, posPercentage,
                    desc, ByteInd.Byte3, sByteBitInfo));
                //B4
                sByteBitInfo = "[7:0]";
                byte b4 = qi_Msg.PktByteList[4];

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.LPM_Voltage_Ref0, b4, b4 * 0.1,
                    "LPM Voltage Ref0: " + (b4 * 0.1).ToString() + "V", ByteInd.Byte4, sByteBitInfo));
                //B5
                sByteBitInfo = "[7:0]";
                byte b5 = qi_Msg.PktByteList[5];

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.LPM_Voltage_Ref1, b5, b5 * 0.1,
                  "LPM Voltage Ref1: " + (b5 * 0.1).ToString() + "V", ByteInd.Byte5, sByteBitInfo));
                sByteBitInfo = "[7:0]";
                byte b6 = qi_Msg.PktByteList[6];
                string desc1 = "LPM Potential Load Power: ";
                position = b6;
                posPercentage = (position * 0.1);
                desc1 += posPercentage.ToString() + "W";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.LPM_Potential_Load_Power, (int)position, posPercentage,
                    desc1, ByteInd.Byte6, sByteBitInfo));
                //B7
                sByteBitInfo = "[7:0]";
                byte b7 = qi_Msg.PktByteList[7];

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.NPM_Voltage_Ref0, b7, b7 * 0.1,
                    "NPM Voltage Ref0: " + (b7 * 0.1).ToString() + "V", ByteInd.Byte7, sByteBitInfo));
                sByteBitInfo = "[7:0]";
                byte b8 = qi_Msg.PktByteList[8];

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.NPM_Voltage_Ref1, b8, b8 * 0.1,
                  "NPM Voltage Ref1: " + (b8 * 0.1).ToString() + "V", ByteInd.Byte8, sByteBitInfo));
                sByteBitInfo = "[7:0]";

                byte b9 = qi_Msg.PktByteList[9];
                string desc2 = "NPM Potential Load Power: ";
                position = b9;
                posPercentage = (position * 0.1);
                desc2 += posPercentage.ToString() + "W";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.NPM_Potential_Load_Power, (int)position, posPercentage,
                    desc2, ByteInd.Byte9, sByteBitInfo));
                //B10
                sByteBitInfo = "[7:0]";
                byte b10 = qi_Msg.PktByteList[10];

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.HPM_Voltage_Ref0, b10, b10 * 0.1,
                    "HPM Voltage Ref0: " + (b10 * 0.1).ToString() + "V", ByteInd.Byte10, sByteBitInfo));

                //B11
                sByteBitInfo = "[7:0]";
                byte b11 = qi_Msg.PktByteList[11];

                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.HPM_Voltage_Ref1, b11, b11 * 0.1,
                  "HPM Voltage Ref1: " + (b11 * 0.1).ToString() + "V", ByteInd.Byte11, sByteBitInfo));

                sByteBitInfo = "[7:0]";
                byte b12 = qi_Msg.PktByteList[12];
                string desc3 = "HPM Potential Load Power: ";
                position = b12;
                posPercentage = (position * 0.1);
                desc3 += posPercentage.ToString() + "W";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.HPM_Potential_Load_Power, (int)position, posPercentage,
                    desc3, ByteInd.Byte12, sByteBitInfo));
            }
            return iMsgList;
        }
        /// <summary>
        /// Needs two bytes. Byte 1 holds a 3-bit info field, three reserved bits and a 2-bit error
        /// code. All three are taken out first because the text for info depends on the error code.
        /// </summary>
        public List<QIMsgElement> Error_Status(QIMsg qi_msg)
        {

            List<QIMsgElement> iMsgList = new List<QIMsgElement>();
            //B1
            if (qi_msg.PktByteList.Count > 1)
            {
                byte b1 = qi_msg.PktByteList[1];
                byte info = (byte)((b1 & 0xE0) >> 5);
                byte reserved = (byte)((b1 & 0x1C) >> 2);
                byte error = (byte)(b1 & 0x03);
                string offset = "[7:5]";
                string infoDesc = "Info: ";
                // With error 0, only info 0 adds a sentence. With error 1, info 0–2 name the
                // reason Kest could not be computed and 3–7 are reserved. With error 2 or 3, the
                // text stays 'Info: '. Example: 0x41 (010 000 01) gives error 1 with info 2, a
                // measurement error.
                if (error == 0x00)
                {
                    if (info == 0x00)
                        infoDesc += "Info shall be set to '0'";

                }
                if (error == 0x01)
                {
                    if (info == 0x00)
                        infoDesc += "Not able to compute Kest due to digital ping level (128kHz_HB_High)";
                    else if (info == 0x01)
                        infoDesc += "Not able to compute Kest due to missing corresponding ecosystem scaling_coefficients for digital ping level (128_HPM)";
                    else if (info == 0x02)
                        infoDesc += "Not able to compute Kest due to measurement error";
                    else if (info >= 0x03 && info <= 0x07)
                        infoDesc += "Reserved";
                }
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Error_Stat_Info, info, info, infoDesc, ByteInd.Byte1, offset));
                offset = "[4:2]";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved: " + reserved.ToString(), ByteInd.Byte1, offset));
                offset = "[1:0]";
                string errorDesc = "Error: ";
                // The error field is two bits. 0 is no error, 1 means k-est could not be computed,
                // and 2 and 3 are reserved, so every value has a text.
                if (error == 0x00)
                    errorDesc += "No Error";
                else if (error == 0x01)
                    errorDesc += "Unable to compute k-est";
                else if (error == 0x02 || error == 0x03)
                    errorDesc += "Reserved";
                iMsgList.Add(new QIMsgElement(MsgDecodedEnum.ErrorMsgID, error, error, errorDesc, ByteInd.Byte1, offset));
            }
            return iMsgList;
        }
        #endregion
    }
}
