/*
 * Decodes Specific Request packets into labelled fields and passes every other message type to a
 * V13 decoder. QIMessageDecoder_V20 keeps that decoder, then appends the Specific Request elements
 * to the message or delegates. SpecificRequestPacketDecode reads byte 1 as request number N and
 * byte 2 as its parameter, emitting one element for N and then the parameter's bit fields. N = 4
 * also updates shared maximum-power state and N = 0 sets a static DecodeHelper flag.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;


namespace PacketModuleLib.PacketDecoders.C3
{
    public class QiPacketDataDecoder_V20
    {
        /// <summary>
        /// Set on each QIMessageDecoder_V20 call; the N = 4 branch dereferences it, so that call
        /// must come first.
        /// </summary>
        QIPacketDataDecoder_V13 _qIPacketDataDecoder_V13 = null;
        public void QIMessageDecoder_V20(QIMsg qIMsg, QIPacketDataDecoder_V13 qIPacketDataDecoder_V13)
        {
            _qIPacketDataDecoder_V13 = qIPacketDataDecoder_V13;
            // AddRange appends, so existing elements stay and decoding the same message twice
            // doubles them.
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
        /// Called only for N = 0; sets the static DecodeHelper.isSrqEnLogged to true, and nothing
        /// here resets it.
        /// </summary>
        private void forceBppIfNoSrq()
        {
            DecodeHelper.isSrqEnLogged = true;
        }

        /// <summary>
        /// Returns an empty list for packets under three bytes; otherwise the first element
        /// describes byte 1 and the rest describe byte 2.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> specificRequestDescList = new List<QIMsgElement>();
            int iSpecificRequestLen = qIMsg.PktByteList.Count;
            // One bit-range label is reused and reassigned before each element; the N element and
            // the N = 0 parameter keep this whole-byte value.
            String qiBitsforByte = "[7:0]";

            // Byte 0 is not read; N sits in byte 1 and its parameter in byte 2.
            if (iSpecificRequestLen > 2)
            {
                byte specificRequestField_N = qIMsg.PktByteList[1];
                byte specificRequestParameter_H = qIMsg.PktByteList[2];

                // Labels N by range: 0-6 take the SpecificRequestField_1_3 name, 7 gets a hold-off
                // text and value computed from N itself (7 * 10 = 70 ms), 8-239 read Reserved and
                // 240-255 take the SpecificRequestField_240_255 name.
                if (specificRequestField_N >= 0 & specificRequestField_N <= 6) { specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequestN, specificRequestField_N, specificRequestField_N, ((SpecificRequestField_1_3)specificRequestField_N).ToString(), ByteInd.Byte1, qiBitsforByte)); }
                else if (specificRequestField_N == 7) { specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequestN, specificRequestField_N, specificRequestField_N * 10, "Power control hold-off time: " + (specificRequestField_N * 10).ToString() + " ms", ByteInd.Byte1, qiBitsforByte)); }
                else if (specificRequestField_N >= 8 && specificRequestField_N <= 239) { specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequestN, specificRequestField_N, specificRequestField_N, "Reserved", ByteInd.Byte1, qiBitsforByte)); }
                else if (specificRequestField_N >= 240 && specificRequestField_N <= 255) { specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.SpecificRequestN, specificRequestField_N, specificRequestField_N, ((SpecificRequestField_240_255)specificRequestField_N).ToString(), ByteInd.Byte1, qiBitsforByte)); }

                // N = 7 has no case here, so its parameter falls to default and is listed as
                // Reserved.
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
                            // Bits 7:6 then bits 5:0; e.g. 0x4A gives reserved 1 and a raw 10,
                            // which the 0.5 scale turns into 5 W.
                            byte vr1ReservedBits = (byte)((specificRequestParameter_H >> 6) & 0x03);
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, vr1ReservedBits, vr1ReservedBits, "Reserved", ByteInd.Byte2, qiBitsforByte));

                            qiBitsforByte = "[5:0]";

                            // Six bits times 0.5 span 0 to 31.5 W; the element keeps both the raw
                            // count and the watts.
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
                            // Shifting a byte right by 5 leaves three bits, so no mask is needed.
                            // For 0x5E this gives 2, then NCycles 3, polarity 1 (labelled
                            // Reserved) and depth 2.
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
                            // 0x28 gives 40, so the new reference is 20 W; values step by 0.5, so
                            // rounding to two places leaves them as they are.
                            byte newRefValue = (byte)(specificRequestParameter_H & 0x3F);
                            // This branch also changes shared state: the V13 decoder's
                            // MaximumPowerValue, the app-wide MaxPowerSRQ copied from it, and the
                            // IsMaxPowerUpdatedFromCFG flag; the copy must follow this assignment
                            // to see the new value.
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
                            // The text multiplies the 6-bit count by 0.2 and appends ms, so 25
                            // reads 5.
                            byte reqRepingValue = (byte)(specificRequestParameter_H & 0x3F);
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.ReqRepingSrq, reqRepingValue, reqRepingValue, "SRQ/Re-Ping value : " + reqRepingValue.ToString("#0.##") + "T_reping : " + (reqRepingValue * 0.2).ToString("#0.##") + "ms", ByteInd.Byte2, qiBitsforByte));
                        }
                        break;
                    case 6:
                        {
                            qiBitsforByte = "[7:0]";
                            // Reports the whole byte, tagged MsgDecodedEnum.Reserved while the
                            // text names it SRQ/RCS.
                            specificRequestDescList.Add(new QIMsgElement(MsgDecodedEnum.Reserved, specificRequestParameter_H, specificRequestParameter_H, " SRQ/RCS : " + specificRequestParameter_H.ToString(), ByteInd.Byte2, qiBitsforByte));
                        }
                        break;

                    default:
                        {
                            // Reached for 7 through 239 and 240 through 255; as N is a byte, the
                            // two tests cover every value that gets here.
                            if (specificRequestField_N > 6 && specificRequestField_N < 240)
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
            // Never null: callers get an empty list when the length check fails.
            return specificRequestDescList;
        }
    }
}
