/*
 * Decodes the payload bytes of authentication messages into labelled fields. DecodeAuthMessageList
 * passes each message to DecodeAuthMsgElements, which picks one decoder by AuthMsgType. Each
 * decoder checks the payload length, slices bit fields or byte ranges, and appends QIMsgElement
 * entries to msgElements without clearing it, so decoding a message twice appends its fields
 * twice. GET_CERTIFICATE decoding stores an offset in the static QIHelper.getCertOffset, and
 * CERTIFICATE decoding reads it, so a request must be decoded before the response it should steer.
 * Certificate chains are cut into a root hash and certificates using their ASN.1 DER length
 * prefixes.
 */
using System.Collections.Generic;
using System.Linq;

namespace TeldeVio
{
    /// <summary>
    /// Keeps no instance state; the only state carried from one message to the next is the static
    /// QIHelper.getCertOffset.
    /// </summary>
    public class AuthenticationHelper
    {
        public AuthenticationHelper()
        {
        }

        /// <summary>
        /// Decodes in list order, which matters because a CERTIFICATE message uses the offset left
        /// by the last GET_CERTIFICATE decoded before it. A null list throws, since Count is read
        /// directly.
        /// </summary>
        public void DecodeAuthMessageList(List<AuthMsg> authMsgs)
        {
            for (int Index = 0; Index < authMsgs.Count; Index++)
            {
                DecodeAuthMsgElements(authMsgs[Index]);
            }
        }

        /// <summary>
        /// Exactly one decoder runs per message. A type with no branch here, such as NONE, adds no
        /// elements. Every decoder checks the payload length before indexing it.
        /// </summary>
        public void DecodeAuthMsgElements(AuthMsg authMsg)
        {


            if (authMsg.AuthMsgType == AuthenticationMsgType.GET_DIGESTS)
                Decode_Get_Digests(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.DIGESTS)
                Decode_Digests(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE)
                Decode_Get_Certificate(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.CERTIFICATE)
                Decode_Certificate(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.CHALLENGE)
                Decode_CHALLENGE(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.CHALLENGE_AUTH)
                Decode_CHALLENGE_Auth(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.ERROR)
                Decode_Error(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.Reserved)
                Decode_Reserved(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.KEY_REQUEST)
                Decode_KeyRequest(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.KEY_RESPONSE)
                Decode_KeyResponse(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.VERIFY_REQUEST)
                Decode_VerifyRequest(authMsg);
            else if (authMsg.AuthMsgType == AuthenticationMsgType.VERIFY_RESPONSE)
                Decode_VerifyResponse(authMsg);


        }

        private void Decode_Get_Digests(AuthMsg authMsg)
        {

            // Needs at least two bytes; a shorter payload adds nothing. Byte 0 has the protocol
            // version in its high nibble and the Get_Digests code in its low nibble, so 0x19 gives
            // version 1 and code 9. Byte 1 has a reserved nibble above a four-bit slot mask.
            if (authMsg.Payload.Count > 1)//Byte-0
            {

                string strLabel_Bit = "[7:4]";
                int value = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, value, value, "Auth Protocol Ver:" + value.ToString(), ByteInd.B0, strLabel_Bit));
                value = (authMsg.Payload[0] & 0x0F);
                strLabel_Bit = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Get_Digests, value, value, "Get_Digests", ByteInd.B0, strLabel_Bit));

                strLabel_Bit = "[7:4]";//Byte-1
                int reserved = (authMsg.Payload[1] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved, reserved, "Reserved", ByteInd.B1, strLabel_Bit));
                strLabel_Bit = "[3:0]";
                int slotMask = authMsg.Payload[1] & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slot_Mask, slotMask, slotMask, "Slot Mask:" + slotMask.ToString(), ByteInd.B1, strLabel_Bit));
            }
        }

        private void Decode_Digests(AuthMsg authMsg)
        {
            string strLabel_Bit = "[7:4]";

            // Uses the same two-byte header as Get_Digests, except that byte 1 carries the
            // populated slots mask in its high nibble and the returned slots mask in its low
            // nibble.
            if (authMsg.Payload.Count > 1)//Byte-0
            {
                int value = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, value, value, "Auth Protocol Ver:" + value.ToString(), ByteInd.B0, strLabel_Bit));
                value = (authMsg.Payload[0] & 0x0F);
                strLabel_Bit = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Digests, value, value, "Digests", ByteInd.B0, strLabel_Bit));
                strLabel_Bit = "[7:4]";//Byte-1
                int _Slots_Populated_Mask = (authMsg.Payload[1] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, _Slots_Populated_Mask, _Slots_Populated_Mask, "Slots_Populated_Mask: " + _Slots_Populated_Mask.ToString(), ByteInd.B1, strLabel_Bit));
                strLabel_Bit = "[3:0]";
                int _Slots_Returned_Mask = authMsg.Payload[1] & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slots_Returned_Mask, _Slots_Returned_Mask, _Slots_Returned_Mask, "Slots_Returned_Mask:" + _Slots_Returned_Mask.ToString(), ByteInd.B1, strLabel_Bit));
            }

            strLabel_Bit = "[7:0]";
            // Every byte after the header goes into one Digests_Returned element whose numeric
            // values are -1; the data sits in PayloadBytes. With 34 payload bytes, 32 bytes from
            // index 2 are copied and the label reads B2_B32.
            if (authMsg.Payload.Count > 2)//Byte-2
            {
                QIMsgElement msg = new QIMsgElement(MsgDecodedEnum.Digests_Returned, -1, -1, "Digests_Returned:", "B2_B" + (authMsg.Payload.Count - 2).ToString(), strLabel_Bit);
                msg.PayloadBytes.AddRange(authMsg.Payload.GetRange(2, authMsg.Payload.Count - 2));
                authMsg.msgElements.Add(msg);
            }
        }


        private void Decode_Get_Certificate(AuthMsg authMsg)
        {
            string strLabel_Bit = "[7:4]";


            // Fields are read only when all four bytes are present, so a three-byte payload adds
            // nothing and leaves getCertOffset unchanged.
            if (authMsg.Payload.Count > 3)//Byte-0-1-2-3
            {
                int value = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, value, value, "Auth Protocol Ver:" + value.ToString(), ByteInd.B0, strLabel_Bit));
                value = (authMsg.Payload[0] & 0x0F);
                strLabel_Bit = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Get_Certificate, value, value, "Get_Certificate", ByteInd.B0, strLabel_Bit));

                // Byte 1 packs three fields: bits 7:5 are the top bits of the offset, bits 4:2 the
                // LengthA8 field, and bits 1:0 the slot number. Bytes 2 and 3 give Offset70 and
                // Length70. The local _OffsetA8 is reused for each of these fields in turn.
                strLabel_Bit = "[7:5]";
                int _OffsetA8 = (authMsg.Payload[1] >> 5) & 0x07;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.OffsetA8, _OffsetA8, _OffsetA8, "OffsetA8:" + _OffsetA8.ToString(), ByteInd.B1, strLabel_Bit));
                strLabel_Bit = "[4:2]";
                _OffsetA8 = (authMsg.Payload[1] >> 2) & 0x07;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.LengthA8, _OffsetA8, _OffsetA8, "LengthA8: " + _OffsetA8.ToString(), ByteInd.B1, strLabel_Bit));
                strLabel_Bit = "[1:0]";
                _OffsetA8 = authMsg.Payload[1] & 0x03;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slot_Number, _OffsetA8, _OffsetA8, "Slot No : " + _OffsetA8.ToString(), ByteInd.B1, strLabel_Bit));
                strLabel_Bit = "[7:0]";
                _OffsetA8 = authMsg.Payload[2];
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Offset70, _OffsetA8, _OffsetA8, "Offset70: " + _OffsetA8.ToString(), ByteInd.B2, strLabel_Bit));
                _OffsetA8 = authMsg.Payload[3];
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Length70, _OffsetA8, _OffsetA8, "Length70: " + _OffsetA8.ToString(), ByteInd.B3, strLabel_Bit));

                // Joins the three offset bits with byte 2 into an 11-bit offset from 0 to 2047;
                // byte 1 = 0xA1 and byte 2 = 0x10 give (5 << 8) | 16 = 1296. The static value
                // outlives this call and decides how the next CERTIFICATE payload is split.
                QIHelper.getCertOffset = (((authMsg.Payload[1] >> 5) & 0x07) << 8) | authMsg.Payload[2];
            }

        }

        private void Decode_Certificate(AuthMsg authMsg)
        {
            string strLabel_Bit = "[7:4]";


            // Byte 0 is the header and is decoded whenever the payload is non-empty; the segment
            // from byte 1 on is handled below.
            if (authMsg.Payload.Count > 0)//Byte-0
            {
                int value = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, value, value, "Auth Protocol Ver:" + value.ToString(), ByteInd.B0, strLabel_Bit));
                value = (authMsg.Payload[0] & 0x0F);
                strLabel_Bit = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Certificate, value, value, "Certificate", ByteInd.B0, strLabel_Bit));


            }

            strLabel_Bit = "[7:0]";
            if (authMsg.Payload.Count > 1)//Byte-1-end
            {
                // Collects every byte after the header. This raw segment is added to msgElements
                // only when it cannot be split into certificates; otherwise the split parts are
                // added instead.
                QIMsgElement msg = new QIMsgElement(MsgDecodedEnum.Certificate_Chain_Segment, -1, -1, "Certificate_Chain_Segment ", "B1_B" + (authMsg.Payload.Count - 1).ToString(), strLabel_Bit);
                msg.PayloadBytes.AddRange(authMsg.Payload.GetRange(1, authMsg.Payload.Count - 1));
                if (msg.PayloadBytes.Count > 0)
                {
                    // Offsets below 1536 take this branch, where the first two segment bytes are
                    // read as the chain length. At 1536 or above, the whole segment is read as one
                    // product unit certificate with no length prefix.
                    if (QIHelper.getCertOffset < 1536)
                    {
                        // The payload bytes hold the chain length big-endian, e.g. 0x01 0x20 gives
                        // 288. If only one byte follows the opcode, the length is taken as -1.
                        int Certifacte_Length = msg.PayloadBytes.Count > 1 ? (msg.PayloadBytes[0] << 8) | msg.PayloadBytes[1] : -1;
                        QIMsgElement msgLength = new QIMsgElement(MsgDecodedEnum.Length, Certifacte_Length, Certifacte_Length, "Length ", "B1_B2", strLabel_Bit);
                        authMsg.msgElements.Add(msgLength);
                        //fetching Certificates
                        Queue<byte> CertificatesRawData = new Queue<byte>();
                        // The chain is split only when the stated length equals the number of
                        // segment bytes, which counts the two length bytes themselves. Any other
                        // length keeps the segment raw.
                        if (Certifacte_Length == msg.PayloadBytes.Count)
                        {
                            msg.PayloadBytes.ForEach(x => CertificatesRawData.Enqueue(x));
                            // Drops the two length bytes already reported, so the queue now starts
                            // at the root hash.
                            CertificatesRawData.Dequeue(); CertificatesRawData.Dequeue();
                            //Root Certificate
                            QIMsgElement msgRootCert = new QIMsgElement(MsgDecodedEnum.Root_Certificate_Hash, -1, -1, "Root Certificate Hash ", "B3_B34", strLabel_Bit);
                            // Takes the 32-byte root hash. If fewer than 32 bytes remain, the
                            // element stays empty and nothing is consumed.
                            msgRootCert.PayloadBytes.AddRange(DequeCertainBytes(CertificatesRawData, 32));
                            authMsg.msgElements.Add(msgRootCert);
                            //Certificate
                            List<byte> ManufacturerCertData = GetCertificateRawData(CertificatesRawData);
                            // The manufacturer certificate starts at payload index 35: one header
                            // byte, two length bytes and 32 hash bytes. Its label ends at its byte
                            // count plus 34, so a 300-byte certificate gives B35_B334.
                            QIMsgElement msgManufacturerCert = new QIMsgElement(MsgDecodedEnum.Manufacturer_CA_Certificate, -1, -1, "Manufacturer Certificate ", "B35_B" + (ManufacturerCertData.Count + 34).ToString(), strLabel_Bit);
                            msgManufacturerCert.PayloadBytes.AddRange(ManufacturerCertData);
                            DecodeCertificate(ManufacturerCertData, true, msgManufacturerCert, 35);
                            authMsg.msgElements.Add(msgManufacturerCert);
                            // Whatever remains is read as a single product unit certificate; any
                            // bytes after that certificate are not decoded.
                            if (CertificatesRawData.Count > 0)
                            {
                                List<byte> ProductUnitCertData = GetCertificateRawData(CertificatesRawData);
                                QIMsgElement msgProductUnitCert = new QIMsgElement(MsgDecodedEnum.Product_Unit_CA_Certificate, -1, -1, "Product Unit Certificate ", "B" + (ManufacturerCertData.Count + 34).ToString() + "_B" + (authMsg.Payload.Count - 1).ToString(), strLabel_Bit);
                                msgProductUnitCert.PayloadBytes.AddRange(ProductUnitCertData.ToArray());
                                // The product unit certificate follows the manufacturer
                                // certificate in the payload, so its start index is the
                                // manufacturer byte count plus 35.
                                DecodeCertificate(ProductUnitCertData, false, msgProductUnitCert, ManufacturerCertData.Count + 35);
                                authMsg.msgElements.Add(msgProductUnitCert);
                            }
                        }
                        else
                        {
                            authMsg.msgElements.Add(msg);
                        }
                    }
                    else
                    {
                        // No length prefix or root hash is read here: the queue starts directly at
                        // a certificate tag, and the start index passed on is 0.
                        Queue<byte> CertificatesRawData = new Queue<byte>();
                        msg.PayloadBytes.ForEach(x => CertificatesRawData.Enqueue(x));
                        List<byte> ProductUnitCertData = GetCertificateRawData(CertificatesRawData);
                        QIMsgElement msgProductUnitCert = new QIMsgElement(MsgDecodedEnum.Product_Unit_CA_Certificate, -1, -1, "Product Unit Certificate ", "B1_B" + (authMsg.Payload.Count - 1).ToString(), strLabel_Bit);
                        msgProductUnitCert.PayloadBytes.AddRange(ProductUnitCertData.ToArray());
                        DecodeCertificate(ProductUnitCertData, false, msgProductUnitCert, 0);
                        authMsg.msgElements.Add(msgProductUnitCert);
                    }
                }
                else
                    authMsg.msgElements.Add(msg);
            }

        }

        /// <summary>
        /// Routes the bytes to ManufacturerCACert or ProductCACert according to the flag. Each
        /// receives the raw bytes, the element to fill and the payload index of the certificate's
        /// first byte. The callers compute that index as 35, the manufacturer length plus 35, or 0.
        /// </summary>
        private void DecodeCertificate(List<byte> CertifcateRawdata, bool IsManufacturerCert, QIMsgElement authMsgelement, int iByteStartIndex)
        {

            if (IsManufacturerCert == true)
            {
                ManufacturerCACert mcert = new ManufacturerCACert();
                mcert.UpdateCertificateFields(CertifcateRawdata, authMsgelement, iByteStartIndex);

            }
            else
            {
                ProductCACert Pcert = new ProductCACert();
                Pcert.UpdateCertificateFields(CertifcateRawdata, authMsgelement, iByteStartIndex);
            }
        }
        private void Decode_CHALLENGE(AuthMsg authMsg)
        {

            string strLabel_Bit = "[7:4]";


            // Needs two header bytes. Byte 1 has six reserved bits above a two-bit slot number, so
            // 0x03 gives slot 3.
            if (authMsg.Payload.Count > 1)//Byte-0
            {
                int value = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, value, value, "Auth Protocol Ver:" + value.ToString(), ByteInd.B0, strLabel_Bit));
                value = (authMsg.Payload[0] & 0x0F);
                strLabel_Bit = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Challenge, value, value, "Challenge", ByteInd.B0, strLabel_Bit));
                strLabel_Bit = "[7:2]";
                int Reserved = (authMsg.Payload[1] >> 2) & 0x3F;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, Reserved, Reserved, "Reserved", ByteInd.B1, strLabel_Bit));
                strLabel_Bit = "[1:0]";
                int SlotNo = authMsg.Payload[1] & 0x03;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slot_Number, SlotNo, SlotNo, "Slot_Number: " + SlotNo.ToString(), ByteInd.B1, strLabel_Bit));
            }

            // All bytes from index 2 on go into the nonce, however many there are; the label is
            // always B2_B17.
            if (authMsg.Payload.Count > 2)//Byte-2-17
            {
                strLabel_Bit = "[7:0]";
                QIMsgElement msg = new QIMsgElement(MsgDecodedEnum.Nonce, -1, -1, "Nonce", "B2_B17", strLabel_Bit);
                msg.PayloadBytes.AddRange(authMsg.Payload.GetRange(2, authMsg.Payload.Count - 2));
                authMsg.msgElements.Add(msg);
            }
        }

        private void Decode_CHALLENGE_Auth(AuthMsg authMsg)
        {

            string strLabel_Bit = "[7:4]";


            // Header fields need three bytes. Byte 1 holds the maximum protocol version and the
            // populated slots mask; byte 2 holds the low byte of the certificate chain hash.
            if (authMsg.Payload.Count > 2)//Byte-0-1-2
            {
                int value = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, value, value, "Auth Protocol Ver:" + value.ToString(), ByteInd.B0, strLabel_Bit));
                value = (authMsg.Payload[0] & 0x0F);
                strLabel_Bit = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Challenge_Auth, value, value, "Challenge_Auth", ByteInd.B0, strLabel_Bit));

                strLabel_Bit = "[7:4]";
                int MaxAuthProtocalVer = (authMsg.Payload[1] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Authentication_Protocol_Version, MaxAuthProtocalVer, MaxAuthProtocalVer, "Maximum_Authentication_Protocol_Version: " + MaxAuthProtocalVer.ToString(), ByteInd.B1, strLabel_Bit));
                strLabel_Bit = "[3:0]";
                int Slot_Masked = (authMsg.Payload[1] & 0x0F);
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, Slot_Masked, Slot_Masked, "Slots_Populated_Mask:" + Slot_Masked.ToString(), ByteInd.B1, strLabel_Bit));
                strLabel_Bit = "[7:0]";
                int CertChainHash = authMsg.Payload[2];
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Certificate_Chain_Hash_LSB, CertChainHash, CertChainHash, "Certificate_Chain_Hash_LSB: " + CertChainHash.ToString(), ByteInd.B2, strLabel_Bit));
            }
            strLabel_Bit = "[7:0]";

            // The r and s elements are added even for short payloads, in which case their
            // PayloadBytes stay empty. r takes bytes 3 to 34 only when the payload has at least 36
            // bytes; s takes bytes 35 to 66 only when it has at least 67.
            QIMsgElement msgr = new QIMsgElement(MsgDecodedEnum.Signature_r_Value, -1, -1, "Signature_r_Value", "B3_B34", strLabel_Bit);
            if (authMsg.Payload.Count > 35)
                msgr.PayloadBytes.AddRange(authMsg.Payload.GetRange(3, 32));
            authMsg.msgElements.Add(msgr);

            QIMsgElement msgs = new QIMsgElement(MsgDecodedEnum.Signature_s_Value, -1, -1, "Signature_s_Value", "B35_B66", strLabel_Bit);
            if (authMsg.Payload.Count > 66)
                msgs.PayloadBytes.AddRange(authMsg.Payload.GetRange(35, 32));
            authMsg.msgElements.Add(msgs);

        }

        private void Decode_Error(AuthMsg authMsg)
        {

            string strLabel_Bit = "[7:4]";
            // Needs three bytes: the header, an error code byte and an error data byte. With
            // fewer, nothing is added.
            if (authMsg.Payload.Count > 2)//Byte-0:1:2
            {
                int value = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, value, value, "Auth Protocol Ver:" + value.ToString(), ByteInd.B0, strLabel_Bit));
                value = (authMsg.Payload[0] & 0x0F);
                strLabel_Bit = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Error, value, value, "Error", ByteInd.B0, strLabel_Bit));
                strLabel_Bit = "[7:0]";
                int Error_Code = authMsg.Payload[1];
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Error_Code, Error_Code, Error_Code, "Error_Code: " + Error_Code.ToString(), ByteInd.B1, strLabel_Bit));
                int _Error_Data = authMsg.Payload[2];
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Error_Data, _Error_Data, _Error_Data, "Error_Data:" + _Error_Data.ToString(), ByteInd.B1, strLabel_Bit));
            }

        }

        private void Decode_Reserved(AuthMsg authMsg)
        {
            string strLabel_Bit = "[7:4]";



            if (authMsg.Payload.Count > 1)//Byte-0:1
            {
                int value = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, value, value, "Auth Protocol Ver:" + value.ToString(), ByteInd.B0, strLabel_Bit));
                value = (authMsg.Payload[0] & 0x0F);
                strLabel_Bit = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, value, value, "Reserved", ByteInd.B0, strLabel_Bit));
            }

            // Each byte after byte 0 becomes its own Reserved element, with hex text that has no
            // leading zero, so 0x0A shows as Reserved: 0xA. A one-byte payload yields no elements
            // at all, because the header also needs two bytes.
            for (int i = 1; i < authMsg.Payload.Count; i++)
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)authMsg.Payload[i], authMsg.Payload[i], "Reserved: 0x" + authMsg.Payload[i].ToString("X").ToUpper(), ByteInd.B1, strLabel_Bit));
        }

        private void Decode_KeyRequest(AuthMsg authMsg)
        {
            string strLabel_Bit = "[7:0]";

            // Needs at least five bytes; the element then receives the whole payload, however
            // long.
            if (authMsg.Payload.Count > 4)
            {
                QIMsgElement msg = new QIMsgElement(MsgDecodedEnum.Public_Key_Request, -1, -1, "Public Key Request:", "B0_B4", strLabel_Bit);
                msg.PayloadBytes.AddRange(authMsg.Payload);
                authMsg.msgElements.Add(msg);
            }
        }

        private void Decode_KeyResponse(AuthMsg authMsg)
        {
            string strLabel_Bit = "[7:0]";//40-41-60-61-81-82-83

            // Uses a fixed layout that needs at least 84 bytes: 40 key bytes, padding at 40, 20 r
            // bytes at 41, padding at 61, 20 s bytes at 62 and a two-byte status word at 82. Bytes
            // past index 83 are ignored, and a shorter payload adds nothing.
            if (authMsg.Payload.Count > 83)
            {
                QIMsgElement msgPK = new QIMsgElement(MsgDecodedEnum.Chip_Public_Key, -1, -1, "Chip Public Key:", "B0_B39", strLabel_Bit);
                msgPK.PayloadBytes.AddRange(authMsg.Payload.GetRange(0, 40));
                authMsg.msgElements.Add(msgPK);

                int value = authMsg.Payload[40] & 0xFF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Padding, value, value, "Padding:" + value.ToString(), "B40", strLabel_Bit));

                QIMsgElement msgr = new QIMsgElement(MsgDecodedEnum.Signature_r_Value, -1, -1, "Signature r Values:", "B41_B60", strLabel_Bit);
                msgr.PayloadBytes.AddRange(authMsg.Payload.GetRange(41, 20));
                authMsg.msgElements.Add(msgr);

                value = authMsg.Payload[61] & 0xFF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Padding, value, value, "Padding:" + value.ToString(), "B61", strLabel_Bit));

                QIMsgElement msgs = new QIMsgElement(MsgDecodedEnum.Signature_s_Value, -1, -1, "Signature s Value:", "B62_B81", strLabel_Bit);
                msgs.PayloadBytes.AddRange(authMsg.Payload.GetRange(62, 20));
                authMsg.msgElements.Add(msgs);

                QIMsgElement msgsts = new QIMsgElement(MsgDecodedEnum.Status_Word, -1, -1, "Status Word:", "B82_B83", strLabel_Bit);
                msgsts.PayloadBytes.AddRange(authMsg.Payload.GetRange(82, 2));
                authMsg.msgElements.Add(msgsts);

            }
        }

        private void Decode_VerifyRequest(AuthMsg authMsg)
        {
            string strLabel_Bit = "[7:0]";//5,20
            // Needs at least 21 bytes: five request bytes, then a 16-byte nonce at index 5.
            // Anything after index 20 is ignored.
            if (authMsg.Payload.Count > 20)
            {
                QIMsgElement msg1 = new QIMsgElement(MsgDecodedEnum.Key_Verify_Request, -1, -1, "Key Verify Request:", "B0_B4", strLabel_Bit);
                msg1.PayloadBytes.AddRange(authMsg.Payload.GetRange(0, 5));
                authMsg.msgElements.Add(msg1);

                QIMsgElement msg2 = new QIMsgElement(MsgDecodedEnum.Nonce, -1, -1, "Nonce:", "B5_B20", strLabel_Bit);
                msg2.PayloadBytes.AddRange(authMsg.Payload.GetRange(5, 16));
                authMsg.msgElements.Add(msg2);
            }
        }

        private void Decode_VerifyResponse(AuthMsg authMsg)
        {
            string strLabel_Bit = "[7:0]";//41,42,43

            // Same signature layout as a key response without the 40-byte key, so 44 bytes are
            // needed: padding at 0, r at 1 to 20, padding at 21, s at 22 to 41 and the status word
            // at 42 and 43.
            if (authMsg.Payload.Count > 43)
            {
                int value = authMsg.Payload[0] & 0xFF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Padding, value, value, "Padding:" + value.ToString(), "B0", strLabel_Bit));

                QIMsgElement msgr = new QIMsgElement(MsgDecodedEnum.Signature_r_Value, -1, -1, "Signature r Values:", "B1_B20", strLabel_Bit);
                msgr.PayloadBytes.AddRange(authMsg.Payload.GetRange(1, 20));
                authMsg.msgElements.Add(msgr);

                value = authMsg.Payload[21] & 0xFF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Padding, value, value, "Padding:" + value.ToString(), "B21", strLabel_Bit));

                QIMsgElement msgs = new QIMsgElement(MsgDecodedEnum.Signature_s_Value, -1, -1, "Signature s Value:", "B22_B41", strLabel_Bit);
                msgs.PayloadBytes.AddRange(authMsg.Payload.GetRange(22, 20));
                authMsg.msgElements.Add(msgs);

                QIMsgElement msgsts = new QIMsgElement(MsgDecodedEnum.Status_Word, -1, -1, "Status Word:", "B42_B43", strLabel_Bit);
                msgsts.PayloadBytes.AddRange(authMsg.Payload.GetRange(42, 2));
                authMsg.msgElements.Add(msgsts);

            }
        }
        #region Private methods
        /// <summary>
        /// All or nothing: when fewer than totalDequebytes bytes are queued, it returns an empty
        /// list and leaves the queue as it was. A count of 0 also returns an empty list.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> DequedBytes = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    DequedBytes.Add(QueRawdata.Dequeue());
                }
            }
            return DequedBytes;
        }
        /// <summary>
        /// Reads one DER element whose tag is 0x30 or 0x31 and whose length is in long form. With
        /// 0x82, two length bytes follow big-endian, e.g. 0x01 0x0A is 266, so 270 bytes come back
        /// in all; with 0x81, one length byte follows. Any other tag or length form returns only
        /// the two bytes already read. With fewer than three bytes queued, it returns an empty list
        /// and consumes nothing.
        /// </summary>
        private List<byte> GetCertificateRawData(Queue<byte> CertRawdata)
        {
            //                                              byte 0: 0x30 or 0x31
            //                                              byte 1: Length in bytes
            //                                              byte-n: Remaining bytes of a certificate 
            List<byte> CertificateRawData = new List<byte>();
            if (CertRawdata.Count > 2)
            {
                int curByte = CertRawdata.Dequeue(); CertificateRawData.Add((byte)curByte);

                int nNextByte = CertRawdata.Dequeue(); CertificateRawData.Add((byte)nNextByte);
                if (curByte == 0x30 || curByte == 0x31)
                {
                    if (nNextByte == 0x82 && CertRawdata.Count > 1)
                    {
                        // Both length bytes are read only when at least two remain in the queue.
                        byte nNextByte1 = CertRawdata.Dequeue(); byte nNextByte2 = CertRawdata.Dequeue();
                        CertificateRawData.Add(nNextByte1); CertificateRawData.Add(nNextByte2);
                        int iCertLengthInBytes = (nNextByte1 << 8) | nNextByte2;
                        // If fewer content bytes remain than the length states, nothing more is
                        // added, so only the four header bytes come back, and they are already
                        // gone from the queue.
                        CertificateRawData.AddRange(DequeCertainBytes(CertRawdata, iCertLengthInBytes));
                    }
                    else if (nNextByte == 0x81)
                    {
                        byte nNextByte1 = CertRawdata.Dequeue(); CertificateRawData.Add(nNextByte1);
                        CertificateRawData.AddRange(DequeCertainBytes(CertRawdata, nNextByte1));
                    }
                }
            }
            return CertificateRawData;
        }
        #endregion


    }
}
