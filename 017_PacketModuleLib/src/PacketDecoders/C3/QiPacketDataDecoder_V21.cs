/*
 * Decodes Specific Request packets like the V20 decoder, delegating other message types to a V13
 * decoder, except that N = 7 is named from SpecificRequestField_1_3 and its parameter byte is
 * decoded as a hold-off time. QIMessageDecoder_V21 stores the V13 decoder and then either appends
 * the decoded elements to the message or hands the message over. SpecificRequestPacketDecode turns
 * byte 1 (N) and byte 2 (parameter) into one element for N followed by the parameter's fields, and
 * N = 4 rewrites maximum-power values held outside this class.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace PacketModuleLib.PacketDecoders.C3
{
    public class QiPacketDataDecoder_V21
    {
        /// <summary>
        /// Assigned by QIMessageDecoder_V21 on every call and read only by the N = 4 branch, so
        /// QIMessageDecoder_V21 must run before that branch is reached.
        /// </summary>
        QIPacketDataDecoder_V13 _qIPacketDataDecoder_V13 = null;
        public void QIMessageDecoder_V21(QIMsg qIMsg, QIPacketDataDecoder_V13 qIPacketDataDecoder_V13)
        {
            _qIPacketDataDecoder_V13 = qIPacketDataDecoder_V13;
            // Specific Requests are decoded here and appended after any elements already on the
            // message; other types go straight to the V13 decoder.
            switch (qIMsg.msgType)
            {
                case MsgType.SpecificRequest:
                    qIMsg.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsg));
                    break;
                default:
                    qIPacketDataDecoder_V13.QIMessageDecoder_V13(qIMsg);
                    break;
            }
        }

        /// <summary>
        /// Only the N = 0 branch calls this, after its element is added; the effect is the static
        /// DecodeHelper.isSrqEnLogged becoming true.
        /// </summary>
        private void forceBppIfNoSrq()
        {
            DecodeHelper.isSrqEnLogged = true;
        }
        /// <summary>
        /// Gives an empty list unless the packet has at least three bytes; a valid packet always
        /// yields the N element first, then one to four parameter elements.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> specificRequestDescList = new List<QIMsgElement>();
            int iSpecificRequestLen = qIMsg.PktByteList.Count;
            // Shared bit-range label, reassigned before each element; the N element and the N = 0
            // and N = 2 parameters use the whole byte.
            String qiBitsforByte = "[7:0]";
            if (iSpecificRequestLen > 2)
            {
                byte specificRequestField_N = qIMsg.PktByteList[1];
                byte specificRequestParameter_H = qIMsg.PktByteList[2];

                // N from 0 to 7 is named by SpecificRequestField_1_3, 8-239 by Reserved and
                // 240-255 by SpecificRequestField_240_255; the three ranges cover every byte
                // value.
                if (specificRequestField_N >= 0 & specificRequestField_N <= 7) { specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequestN, specificRequestField_N, specificRequestField_N, ((SpecificRequestField_1_3)specificRequestField_N).ToString(), ByteInd.Byte1, qiBitsforByte)); }
                else if (specificRequestField_N >= 8 && specificRequestField_N <= 239) { specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequestN, specificRequestField_N, specificRequestField_N, "Reserved", ByteInd.Byte1, qiBitsforByte)); }
                else if (specificRequestField_N >= 240 && specificRequestField_N <= 255) { specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequestN, specificRequestField_N, specificRequestField_N, ((SpecificRequestField_240_255)specificRequestField_N).ToString(), ByteInd.Byte1, qiBitsforByte)); }

                switch (specificRequestField_N)
                {
                    case 0:
                        {
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.SrqEnabling, specificRequestParameter_H, specificRequestParameter_H, "SRQ/en : " + specificRequestParameter_H.ToString(), ByteInd.Byte2, qiBitsforByte));
                            forceBppIfNoSrq();
                        }
                        break;
                    case 1:
                        {
                            qiBitsforByte = "[7:6]";
                            // Splits the parameter into reserved bits 7:6 and a 6-bit count; 0x4A
                            // gives 1 and 10, shown as 5 W after the 0.5 scale.
                            byte vr1ReservedBits = (byte)((specificRequestParameter_H >> 6) & 0x03);
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, vr1ReservedBits, vr1ReservedBits, "Reserved", ByteInd.Byte2, qiBitsforByte));

                            qiBitsforByte = "[5:0]";

                            byte guranteedPwrValue = (byte)(specificRequestParameter_H & 0x3F);
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.GuranteedPowerValue, guranteedPwrValue, guranteedPwrValue * 0.5, string.Format("Guaranteed Power Value: {0:#0.##}W", guranteedPwrValue * 0.5), ByteInd.Byte2, qiBitsforByte));
                        }
                        break;
                    case 2:
                        {
                            qiBitsforByte = "[7:0]";
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.ReceivedPowerPktHeader, specificRequestParameter_H, specificRequestParameter_H, "Received Power Packet Header : " + specificRequestParameter_H.ToString(), ByteInd.Byte2, qiBitsforByte));
                        }

                        break;
                    case 3:
                        {
                            qiBitsforByte = "[7:5]";
                            // The byte shift alone leaves bits 7:5; then come two NCycles bits,
                            // one polarity bit where only 0 is named, and two depth bits. 0xFF
                            // gives 7, 3, 1 and 3.
                            byte vr4ReservedBits = (byte)((specificRequestParameter_H >> 5));
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, vr4ReservedBits, vr4ReservedBits, "Reserved", ByteInd.Byte2, qiBitsforByte));

                            qiBitsforByte = "[4:3]";
                            byte nCycles = (byte)((specificRequestParameter_H >> 3) & 0x03);
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.NCycles, nCycles, nCycles, "NCycles", ByteInd.Byte2, qiBitsforByte));

                            qiBitsforByte = "[2:2]";
                            byte polarity = (byte)((specificRequestParameter_H >> 2) & 0x01);
                            string szPolarity = "";
                            if (polarity == 0) { szPolarity = "Polarity : Default"; }
                            else { szPolarity = "Polarity : Reserved"; }
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Polarity, polarity, polarity, szPolarity, ByteInd.Byte2, qiBitsforByte));

                            qiBitsforByte = "[1:0]";

                            byte indicationDepth = (byte)(specificRequestParameter_H & 0x03);
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.indicationDepth, indicationDepth, indicationDepth, "Depth : " + indicationDepth.ToString(), ByteInd.Byte2, qiBitsforByte));
                        }
                        break;
                    case 4:
                        {
                            qiBitsforByte = "[7:6]";
                            byte vr5ReservedBits = (byte)((specificRequestParameter_H >> 6) & 0x03);
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, vr5ReservedBits, vr5ReservedBits, "Reserved", ByteInd.Byte2, qiBitsforByte));

                            qiBitsforByte = "[5:0]";

                            // The 6-bit value steps by 0.5 W, e.g. 63 gives 31.5 W, the largest
                            // value, which rounding to two places leaves intact.
                            byte newRefValue = (byte)(specificRequestParameter_H & 0x3F);

                            // Stores the new reference in the V13 decoder, then copies it to
                            // AppController.MaxPowerInfo.MaxPowerSRQ and flags
                            // IsMaxPowerUpdatedFromCFG; the copy reads the field, so it has to
                            // stay after this assignment.
                            _qIPacketDataDecoder_V13.MaximumPowerValue = Math.Round(newRefValue * 0.5, 2);
                            AppFrameWork.AppController.MaxPowerInfo.MaxPowerSRQ = _qIPacketDataDecoder_V13.MaximumPowerValue;
                            _qIPacketDataDecoder_V13.IsMaxPowerUpdatedFromCFG = true;
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.NewRefPower, newRefValue, newRefValue * 0.5, string.Format("New Reference power value is :{0:#0.##}W", (newRefValue * 0.5)), ByteInd.Byte2, qiBitsforByte));
                        }
                        break;
                    case 5:
                        {
                            qiBitsforByte = "[7:6]";
                            byte vr2ReservedBits = (byte)((specificRequestParameter_H >> 6) & 0x03);
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, vr2ReservedBits, vr2ReservedBits, "Reserved", ByteInd.Byte2, qiBitsforByte));

                            qiBitsforByte = "[5:0]";

                            // The text multiplies the 6-bit count by 0.2 and ends it with s, so 25
                            // reads 5s.
                            byte reqRepingValue = (byte)(specificRequestParameter_H & 0x3F);
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.ReqRepingSrq, reqRepingValue, reqRepingValue, "SRQ/Re-Ping value : " + reqRepingValue.ToString("#0.##") + "T_reping : " + (reqRepingValue * 0.2).ToString("#0.##") + "s", ByteInd.Byte2, qiBitsforByte));
                        }
                        break;
                    case 6:
                        {
                            qiBitsforByte = "[7:0]";
                            // The whole byte is reported as SRQ/RCS under the Reserved tag,
                            // without a bit split.
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, specificRequestParameter_H, specificRequestParameter_H, " SRQ/RCS : " + specificRequestParameter_H.ToString(), ByteInd.Byte2, qiBitsforByte));
                        }
                        break;
                    case 7:
                        {
                            qiBitsforByte = "[7:0]";
                            // The raw parameter byte is the hold-off time in ms with no scaling,
                            // so 0x32 reads 50 ms; the value field holds the same number.
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.SrqPowerHoldOffTime, specificRequestParameter_H, specificRequestParameter_H, "Power control hold-off time: " + specificRequestParameter_H.ToString() + " ms", ByteInd.Byte2, qiBitsforByte));
                        }
                        break;
                    default:
                        {
                            // Only N of 8 and above reaches here: 8-239 are listed as Reserved and
                            // 240-255 as Proprietary, both as the raw byte.
                            if (specificRequestField_N > 7 && specificRequestField_N < 240)
                            {
                                qiBitsforByte = "[7:0]";
                                specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, specificRequestParameter_H, specificRequestParameter_H, "Reserved : " + specificRequestParameter_H.ToString(), ByteInd.Byte2, qiBitsforByte));
                            }
                            else if (specificRequestField_N >= 240 && specificRequestField_N <= 255)
                            {
                                qiBitsforByte = "[7:0]";
                                specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Proprietary, specificRequestParameter_H, specificRequestParameter_H, "Proprietary : " + specificRequestParameter_H.ToString(), ByteInd.Byte2, qiBitsforByte));
                            }
                        }
                        break;
                }
            }
            // An empty list, never null, when the packet is under three bytes.
            return specificRequestDescList;
        }
    }
}
