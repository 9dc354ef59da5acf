/*
 * Decodes MPP packet payloads from PktByteList into lists of QIMsgElement, each holding a field's
 * raw value, its value as a double, a display string, a byte index and a bit-range label.
 * MPP_MessageDecoder picks a field decoder by msgType and by the IsPTxPkt flag, then appends the
 * results to qIMsg.iMsgElements. Any type it does not handle goes to the V22 decoder, along with
 * the V21 and V20 decoders. Each field decoder checks the byte count first and returns an empty
 * list if the packet is too short. Byte 0 is never read, and this class's dispatcher never calls
 * Cal_Cap.
 */
using System;
using System.Collections.Generic;

using PacketModuleLib.PacketDecoders;
using AppFrameWork;




namespace PacketModuleLib.PacketDecoders.MPP
{
    public class MPPPacketDataDecoderV23
    {
        // Messages not handled here are passed on to the V22 decoder
        public void MPP_MessageDecoder(QIMsg qIMsg, bool IsPTxPkt = false,
                                         MPPPacketDataDecoderV22 mPPPacketDataDecoderV22 = null,
                                            MPPPacketDataDecoderV21 mPPPacketDataDecoderV21 = null,
                                               MPPPacketDataDecoder mPPPacketDataDecoderV20 = null)
        {
            // The flag splits message types into two separate sets, so the same msgType is either
            // decoded here or forwarded depending on which side the packet is flagged as coming
            // from.
            if (IsPTxPkt == false)
            {
                switch (qIMsg.msgType)
                {
                    case MsgType.PRU_MPP_REQUEST_CAL_ENTER:
                        {
                            qIMsg.iMsgElements.AddRange(CAL_ENTER(qIMsg));
                            break;
                        }

                    case MsgType.PTx_MPP_REPORT_MPP_DATA:
                        {
                            qIMsg.iMsgElements.AddRange(ReportPacketDecode(qIMsg));
                            break;
                        }

                    default:
                        {
                            // The V22 decoder is used without a null check, so callers must pass
                            // one whenever a message type can fall through; the default null
                            // argument would throw NullReferenceException here.
                            mPPPacketDataDecoderV22.MPP_MessageDecoder(qIMsg, IsPTxPkt, mPPPacketDataDecoderV21, mPPPacketDataDecoderV20);
                            break;
                        }
                }
            }
            else
            {
                switch (qIMsg.msgType)
                {
                    case MsgType.PRx_MPP_MSG_MPP_STATUS: qIMsg.iMsgElements.AddRange(MSN(qIMsg)); break;
                    default: { mPPPacketDataDecoderV22.MPP_MessageDecoder(qIMsg, IsPTxPkt, mPPPacketDataDecoderV21, mPPPacketDataDecoderV20); break; }
                }
            }
        }

        public List<QIMsgElement> CAL_ENTER(QIMsg msg)
        {
            List<QIMsgElement> list = new List<QIMsgElement>();

            // Count > 2 ensures indices 1 and 2 exist, the only bytes read.
            if (msg.PktByteList.Count > 2)
            {
                string ba = "[7:1]";

                // Example: byte 1 = 0x83 gives Rsrvd = (0x83 >> 1) & 0x7F = 0x41 (65) and Resume =
                // 1.
                byte Rsrvd = (byte)((msg.PktByteList[1] >> 1) & 0x7f);
                list.Add((new QIMsgElement(MsgDecodedEnum.reserved, Rsrvd, (double)Rsrvd, "Reserved: " + Rsrvd.ToString(), ByteInd.s1, ba)));

                ba = "[0:0]";
                byte Resume = (byte)(msg.PktByteList[1] & 0x01);
                string str = "Resume: ";
                // After masking, Resume can only be 0 or 1, so the text always receives one of
                // these two endings.
                if (Resume == 0) str += "Clear calibration points, but retain committed data (alpha, beta)";
                else if (Resume == 1) str += "Retain calibration points and committed data (alpha, beta)";
                list.Add((new QIMsgElement(MsgDecodedEnum.MPP_Resume_Mode, Resume, (double)Resume, str, ByteInd.s1, ba)));

                ba = "[7:0]";
                byte Mode_of_Operation = msg.PktByteList[2];

                list.Add((new QIMsgElement(MsgDecodedEnum.mode, Mode_of_Operation, (double)Mode_of_Operation, "Mode: " + Mode_of_Operation.ToString(), ByteInd.s2, ba)));

            }

            return list;
        }

        public List<QIMsgElement> ReportPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> list = new List<QIMsgElement>();

            // Requires at least six bytes so indices 1 to 5 exist, even though only the PRx
            // identification path reads bytes 2 to 5.
            if (qIMsg.PktByteList.Count > 5)
            {
                string ba = "[7:5]";
                byte temp = qIMsg.PktByteList[1];
                byte status = (byte)((temp >> 5) & (0x7));
                // The top three bits are stored under MPP_RSRVD with the fixed text "0", whatever
                // their value.
                list.Add((new QIMsgElement(MsgDecodedEnum.MPP_RSRVD, (int)status, (double)status, "0", ByteInd.s1, ba)));

                ba = "[4:2]";
                // temp is reused afterwards for the [1:0] field, so both fields come from byte 1.
                temp = qIMsg.PktByteList[1];
                status = (byte)((temp >> 2) & 0x07);
                list.Add((new QIMsgElement(MsgDecodedEnum.reserved, status, status, "Reserved: " + status.ToString(), ByteInd.s1, ba)));

                ba = "[1:0]";
                status = (byte)(temp & 0x03);
                string str = string.Empty;
                // Only value 2 leads to the identifier fields; values 0, 1 and 3 are labelled
                // Reserved under the same enum and add nothing more.
                if(status == 0x02)
                {
                    str = "PRx Identification";
                    list.Add((new QIMsgElement(MsgDecodedEnum.MPP_REPORT_PRx_ID, (int)status, (double)status, str, ByteInd.s1, ba)));

                    ba = "[7:7]";
                    uint reserved = (uint)((qIMsg.PktByteList[2] >> 7) & 0x01);
                    list.Add((new QIMsgElement(MsgDecodedEnum.reserved, (int)reserved, reserved, "Rsvd : "+ reserved.ToString(), ByteInd.s2, ba)));

                    ba = "[6:0]B1 + [7:0]B2 + [7:0]B3 + [7:0]B4";
                    // Builds a 31-bit big-endian value from the low 7 bits of byte 2 and all of
                    // bytes 3 to 5. Example: 0x81, 0x02, 0x03, 0x04 gives 0x01020304 = 16909060.
                    // Because the top bit is cleared, the int cast is never negative.
                    uint device_id = ((((uint)(qIMsg.PktByteList[2] & 0x7F) << 24) | (((uint)qIMsg.PktByteList[3]) << 16) | (((uint)qIMsg.PktByteList[4]) << 8) | (qIMsg.PktByteList[5])));
                    // This element takes a text position label where the others take a ByteInd
                    // value.
                    list.Add((new QIMsgElement(MsgDecodedEnum.receiverBasicIdentifier, (int)device_id, device_id, "Basic Device Identifier : "+ device_id.ToString(), "B1[6:0] - B2[7:0] - B3[7:0] - B4[7:0]", ba)));
                }
                else
                {
                    str = "Reserved";
                    list.Add((new QIMsgElement(MsgDecodedEnum.MPP_REPORT_PRx_ID, (int)status, (double)status, str, ByteInd.s1, ba)));
                }
            }
            return list;
        }

        public List<QIMsgElement> Cal_Cap(QIMsg qi_Msg)
        {
            List<QIMsgElement> list = new List<QIMsgElement>();

            // Count > 4 ensures indices 1 to 4 exist.
            if (qi_Msg.PktByteList.Count > 4)
            {
                //[7:3]
                string ba = "[7:3]";
                byte rsrvd = (byte)((qi_Msg.PktByteList[1] >> 3) & 0x1F);
                list.Add((new QIMsgElement(MsgDecodedEnum.reserved, rsrvd, rsrvd, "Reserved: " + rsrvd.ToString(), ByteInd.s1, ba)));

                ba = "[2:0]";
                byte status = (byte)(qi_Msg.PktByteList[1] & 0x07);
                string str = "Status: ";
                // status is masked to three bits, so cases 0 to 7 cover every value and the
                // default branch is never reached.
                switch (status)
                {
                    case 0: str += "NO_CAL_DATA"; break;
                    case 1: str += "CAL_PHASE_ACTIVE"; break;
                    case 2: str += "PROCESSING_IN_PROGRESS"; break;
                    case 3: str += "SUCCESS_PARTIAL_POWER_UNLOCK"; break;
                    case 4: str += "SUCCESS_FULL_POWER_UNLOCK"; break;
                    case 5: str += "ERR_CAL_PROFILE_REQ_NOT_MET"; break;
                    case 6: str += "ERR_CAL_ABORT"; break;
                    case 7: str += "Reserved"; break;
                    default: break;
                }
                list.Add((new QIMsgElement(MsgDecodedEnum.MPP_CAL_STATUS, status, status, str, ByteInd.s1, ba)));

                ba = "[7:0]";
                byte rsrvd_1 = qi_Msg.PktByteList[2];
                byte rsrvd_2 = qi_Msg.PktByteList[3];
                byte rsrvd_3 = qi_Msg.PktByteList[4];
                // Joins bytes 2 to 4 into a 24-bit big-endian value. For example, 0x01, 0x02, 0x03
                // gives 66051. The result always fits in an int.
                UInt32 r_s_v_d = (uint)(((uint)rsrvd_1 << 16) | ((uint)rsrvd_2 << 8) | ((uint)rsrvd_3 ));
                list.Add((new QIMsgElement(MsgDecodedEnum.reserved, (int)r_s_v_d, r_s_v_d, "Reserved: " + r_s_v_d.ToString(), ByteInd.s28, ba)));
            }
            return list;
        }

        public List<QIMsgElement> MSN(QIMsg msg)
        {
            List<QIMsgElement> list = new List<QIMsgElement>();
            // Only byte 1 is read, so two bytes are enough.
            if (msg.PktByteList.Count > 1)
            {
                string ba = "[7:5]";
                // Shift binds tighter than &, so this reads as (b >> 5) & 7, giving bits 7 to 5.
                byte Rsrvd = (byte)(msg.PktByteList[1]>>5 & 0x7);
                list.Add((new QIMsgElement(MsgDecodedEnum.reserved, Rsrvd, (double)Rsrvd, "Reserved: " + Rsrvd.ToString(), ByteInd.s1, ba)));

                ba = "[4:3]";
                // Example: byte 1 = 0x10 gives (0x10 >> 3) & 3 = 2, which is Low Power Mode. The
                // two-bit mask makes the default case unreachable.
                byte Mag_PwrMode = (byte)((msg.PktByteList[1] >> 3) & 0x03);
                string str = string.Empty;
                switch (Mag_PwrMode)
                {
                    case 0: str = "Reserved"; break;
                    case 1: str = "Nominal Power Mode"; break;
                    case 2: str = "Low Power Mode"; break;
                    case 3: str = "High Power Mode"; break;
                    default: break;
                }
                list.Add((new QIMsgElement(MsgDecodedEnum.Magnetic_PowerMode, Mag_PwrMode, (double)Mag_PwrMode, str, ByteInd.s1, ba)));

                ba = "[2:0]";
                // Bits 2 to 0 reuse the Rsrvd variable and are added as a second reserved element.
                Rsrvd = (byte)(msg.PktByteList[1] & 0x7);
                list.Add((new QIMsgElement(MsgDecodedEnum.reserved, Rsrvd, (double)Rsrvd, "Reserved: " + Rsrvd.ToString(), ByteInd.s1, ba)));
            }
            return list;
        }
    }
}
