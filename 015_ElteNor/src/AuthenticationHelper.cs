/*
 * Splits the byte payload of each authentication message into labelled fields and appends them, in
 * byte order, to that message's msgElements list. DecodeAuthMessageList walks a list of messages
 * and DecodeAuthMsgElements picks a decoder by message type. Each decoder checks a minimum payload
 * length, then emits one element per bit field or one per multi-byte block, tagged with its byte
 * position and bit range. Certificate payloads are further cut into DER-framed certificates by a
 * small queue-based reader and handed to certificate classes for field decoding. The one shared
 * state is QIHelper.getCertOffset: decoding a GET_CERTIFICATE sets it and decoding a later
 * CERTIFICATE reads it, so the request must be decoded before its response.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelbeTix;
using System.Windows.Forms;
using System.Collections;
using System.Security.Cryptography;

namespace ElteNor
{
    /// <summary>
    /// Holds no instance state. Decoded fields go into the AuthMsg passed in, and the only other
    /// write is the static QIHelper.getCertOffset.
    /// </summary>
    public class AuthenticationHelper
    {
        public AuthenticationHelper()
        {

        }

     

        /// <summary>
        /// Decodes the messages in list order, which matters because a GET_CERTIFICATE earlier in
        /// the list sets the offset used by a later CERTIFICATE. Elements are appended, so decoding
        /// the same message twice duplicates its fields.
        /// </summary>
        public void DecodeAuthMessageList(List<AuthMsg> authMsgs)
        {
            for (int msgcnt = 0; msgcnt < authMsgs.Count; msgcnt++)
            {
                DecodeAuthMsgElements(authMsgs[msgcnt]);
            }
        }

        

        public void DecodeAuthMsgElements(AuthMsg authMsg)
        {
            // A type with no matching case leaves msgElements unchanged.
            switch (authMsg.AuthMsgType)
            {
                case AuthenticationMsgType.GET_DIGESTS:
                    Decode_Get_Digests(authMsg);
                    break;
                case AuthenticationMsgType.DIGESTS :
                    Decode_Digests(authMsg);
                    break;
                case AuthenticationMsgType.GET_CERTIFICATE:
                    Decode_Get_Certificate(authMsg);
                    break;
                case AuthenticationMsgType.CERTIFICATE:
                    Decode_Certificate(authMsg);
                    break;
                case AuthenticationMsgType.CHALLENGE:
                    Decode_CHALLENGE(authMsg);
                    break;
                case AuthenticationMsgType.CHALLENGE_AUTH:
                    Decode_CHALLENGE_Auth(authMsg);
                    break;
                case AuthenticationMsgType.ERROR :
                    Decode_Error(authMsg);
                    break;
                case AuthenticationMsgType.Reserved:
                    Decode_Reserved(authMsg);
                    break;
                case AuthenticationMsgType.KEY_REQUEST:
                    Decode_KeyRequest(authMsg);
                    break;
                case AuthenticationMsgType.KEY_RESPONSE:
                    Decode_KeyResponse(authMsg);
                    break;
                case AuthenticationMsgType.VERIFY_REQUEST:
                    Decode_VerifyRequest(authMsg);
                    break;
                case AuthenticationMsgType.VERIFY_RESPONSE:
                    Decode_VerifyResponse(authMsg);
                    break;
            }
        }

        /// <summary>
        /// Needs at least two payload bytes; shorter payloads add nothing. Byte 0 splits into the
        /// protocol version (high nibble) and the message type code (low nibble). Byte 1 splits
        /// into a reserved nibble and the slot mask. For example, byte 0 = 0x19 gives version 1 and
        /// code 9.
        /// </summary>
        private void Decode_Get_Digests(AuthMsg authMsg)
        {
            
            string strbits="[7:4]";
            if (authMsg.Payload.Count > 1)
            {

                int MsgElementVal = ( authMsg.Payload[0]>> 4 ) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, MsgElementVal, MsgElementVal, "Auth Protocol Ver:" + MsgElementVal.ToString(), ByteInd.B0,strbits));

               
                MsgElementVal = authMsg.Payload[0]  & 0xF;
                 strbits="[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Get_Digests, MsgElementVal, MsgElementVal, "Get_Digests", ByteInd.B0,strbits));

                 strbits="[7:4]" ;
                // Shift binds tighter than & in C#, so this is (Payload[1] >> 4) & 0xF, the high
                // nibble.
                MsgElementVal = authMsg.Payload[1]>> 4 & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, MsgElementVal, MsgElementVal, "Reserved", ByteInd.B1,strbits));

                 strbits="[3:0]";
                MsgElementVal = authMsg.Payload[1]  & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slot_Mask, MsgElementVal, MsgElementVal, "Slot Mask:" + MsgElementVal.ToString(), ByteInd.B1,strbits));

            }

        }

        /// <summary>
        /// Uses the same two-byte header layout as the request, except that byte 1 carries the
        /// populated mask in its high nibble and the returned mask in its low nibble. Every byte
        /// from index 2 to the end goes into one raw Digests_Returned block and is not split into
        /// individual digests.
        /// </summary>
        private void Decode_Digests(AuthMsg authMsg)
        {
           
            string strbits="[7:4]";
            if (authMsg.Payload.Count > 1)
            {

                int MsgElementVal = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, MsgElementVal, MsgElementVal, "Auth Protocol Ver:" + MsgElementVal.ToString(), ByteInd.B0,strbits));

               
                MsgElementVal = authMsg.Payload[0] & 0xF;
                 strbits="[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Digests, MsgElementVal, MsgElementVal, "Digests", ByteInd.B0,strbits));

                 strbits="[7:4]" ;
                MsgElementVal = authMsg.Payload[1] >> 4 & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, MsgElementVal, MsgElementVal, "Slots_Populated_Mask: " + MsgElementVal.ToString(), ByteInd.B1,strbits));

                 strbits="[3:0]";
                MsgElementVal = authMsg.Payload[1] & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slots_Returned_Mask, MsgElementVal, MsgElementVal, "Slots_Returned_Mask:" + MsgElementVal.ToString(), ByteInd.B1, strbits));

            }

             strbits="[7:0]";
            if (authMsg.Payload.Count > 2)
            {
                // Block elements pass -1 for both values and carry their content in PayloadBytes
                // instead.
                QIMsgElement MsgElement = new QIMsgElement(MsgDecodedEnum.Digests_Returned, -1, -1, "Digests_Returned:", "B2_B"+(authMsg.Payload.Count -2).ToString(),strbits);
                // GetRange copies indices 2 through Count-1, that is Count-2 bytes.
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(2, authMsg.Payload.Count - 2));
                authMsg.msgElements.Add(MsgElement);
            }
         
        }

        /// <summary>
        /// Needs at least four bytes. Byte 1 packs OffsetA8 in bits 7:5, LengthA8 in bits 4:2 and
        /// the slot number in bits 1:0; bytes 2 and 3 are whole-byte fields. The offset stored for
        /// the later CERTIFICATE decode is OffsetA8 shifted left 8 plus byte 2. For example,
        /// OffsetA8 = 6 with byte 2 = 0 gives 1536, the threshold Decode_Certificate tests. A
        /// shorter payload leaves getCertOffset at its previous value.
        /// </summary>
        private void Decode_Get_Certificate(AuthMsg authMsg)
        {

            string strbits="[7:4]";
            if (authMsg.Payload.Count > 3)
            {
               
                int MsgElementVal = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, MsgElementVal, MsgElementVal, "Auth Protocol Ver:" + MsgElementVal.ToString(), ByteInd.B0, strbits));


                MsgElementVal = authMsg.Payload[0] & 0xF;
                strbits = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Get_Certificate, MsgElementVal, MsgElementVal, "Get_Certificate", ByteInd.B0, strbits));

                strbits = "[7:5]";
                // Example: byte 1 = 0xB6 (1011 0110) gives OffsetA8 = 5, LengthA8 = 5 and slot 2.
                MsgElementVal = (authMsg.Payload[1] >> 5) & 0x07;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.OffsetA8, MsgElementVal, MsgElementVal, "OffsetA8:" + MsgElementVal.ToString(), ByteInd.B1, strbits));

                strbits = "[4:2]";
                MsgElementVal = (authMsg.Payload[1] >> 2) & 0x07;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.LengthA8, MsgElementVal, MsgElementVal, "LengthA8: " + MsgElementVal.ToString(), ByteInd.B1, strbits));

                strbits = "[1:0]";
                MsgElementVal = authMsg.Payload[1]   & 0x03;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slot_Number, MsgElementVal, MsgElementVal, "Slot No : " + MsgElementVal.ToString(), ByteInd.B1, strbits));

                strbits = "[7:0]";
                MsgElementVal = authMsg.Payload[2] ;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Offset70, MsgElementVal, MsgElementVal, "Offset70: " + MsgElementVal.ToString(), ByteInd.B2, strbits));

                MsgElementVal = authMsg.Payload[3] ;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Length70, MsgElementVal, MsgElementVal, "Length70: " + MsgElementVal.ToString(), ByteInd.B3, strbits));


                //Used in decoding cert response to identify a) mfr chain, b) product unit cert
                QIHelper.getCertOffset = ( ( ( (authMsg.Payload[1] >> 5)&0x07) << 8) + (authMsg.Payload[2]) );

            }

        }

        /// <summary>
        /// Byte 0 is the usual version/type header, and bytes 1 onward are a certificate chain
        /// segment. How the segment is split depends on QIHelper.getCertOffset. Below 1536 it is
        /// read as a 2-byte length, a 32-byte root hash, a manufacturer certificate and, if bytes
        /// remain, a product unit certificate. At 1536 or above, the whole segment is read as one
        /// product unit certificate. A segment that cannot be split is added as a single raw block.
        /// </summary>
        private void Decode_Certificate(AuthMsg authMsg)
        {
            string strbits = "[7:4]";
            // Even a one-byte payload yields the two header fields.
            if (authMsg.Payload.Count > 0)
            {
                int MsgElementVal = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, MsgElementVal, MsgElementVal, "Auth Protocol Ver:" + MsgElementVal.ToString(), ByteInd.B0, strbits));


                MsgElementVal = authMsg.Payload[0] & 0xF;
                strbits = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Certificate, MsgElementVal, MsgElementVal, "Certificate", ByteInd.B0, strbits));

            }
       
            strbits = "[7:0]";
            if (authMsg.Payload.Count > 1)
            {
                // Built for every payload of at least two bytes, so the segment holds at least one
                // byte. It is added to the list only when the segment is not split into parsed
                // parts.
                QIMsgElement MsgElement = new QIMsgElement(MsgDecodedEnum.Certificate_Chain_Segment, -1, -1, "Certificate_Chain_Segment ", "B1_B" + (authMsg.Payload.Count-1).ToString(), strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(1, authMsg.Payload.Count - 1));
                // Count > 1 guarantees at least one byte from GetRange. The chain header read
                // below 1536 needs two bytes, so a shorter segment is shown as one raw block.
                if (MsgElement.PayloadBytes.Count > 1 || QIHelper.getCertOffset >= 1536)
                {
                    
                    if (QIHelper.getCertOffset < 1536)
                    {
                        // Big-endian length from the first two segment bytes; for example, 0x02
                        // 0x58 gives 600.
                        int CertificateLength = MsgElement.PayloadBytes[0] << 8 | MsgElement.PayloadBytes[1];
                        QIMsgElement LengthMsgElement = new QIMsgElement(MsgDecodedEnum.Length, CertificateLength, CertificateLength, "Length ", "B1_B2", strbits);
                        authMsg.msgElements.Add(LengthMsgElement);


                        //Tag and Length as per Table 32
                        Queue<byte> CertificatesRawData = new Queue<byte>();
                        // The length counts its own two bytes, since it is compared with the whole
                        // segment. When the counts differ, the segment is kept as one raw block
                        // after the Length element.
                        if (CertificateLength == MsgElement.PayloadBytes.Count)
                        {
                            MsgElement.PayloadBytes.ForEach(s => CertificatesRawData.Enqueue(s));
                            //Dequeue two entries for Tag-4 and Length-2 to read further fields
                            CertificatesRawData.Dequeue();
                            CertificatesRawData.Dequeue();


                            QIMsgElement RootCertHashisngMsgElement = new QIMsgElement(MsgDecodedEnum.Root_Cert_Hash, -1, -1, "Root Certificate Hash ", "B3_B34", strbits);
                            // These are payload bytes 3 to 34. If fewer than 32 bytes remain,
                            // DequeCertainBytes returns nothing and leaves the queue as it is, so
                            // the hash element is empty and the next read starts where the hash
                            // would have been.
                            RootCertHashisngMsgElement.PayloadBytes.AddRange(DequeCertainBytes(CertificatesRawData, 32));
                            authMsg.msgElements.Add(RootCertHashisngMsgElement);
                            //Manufacturers Certificate
                            List<byte> MfrCertificateRawData = GetCertificateRawData(CertificatesRawData);
                            // The manufacturer certificate starts at payload byte 35, so a
                            // certificate of N bytes ends at byte N + 34. The value 35 is also
                            // passed on as the start index for its field decoding.
                            QIMsgElement MfrCertMsgElement = new QIMsgElement(MsgDecodedEnum.Mfr_Cert, -1, -1, "Manufacturer Certificate ", "B35_B" + (MfrCertificateRawData.Count + 34).ToString(), strbits);
                            MfrCertMsgElement.PayloadBytes.AddRange(MfrCertificateRawData);

                            DecodeCertificate(MfrCertificateRawData, true, MfrCertMsgElement, 35);
                            authMsg.msgElements.Add(MfrCertMsgElement);

                            // Only bytes left after the manufacturer certificate form the product
                            // unit certificate. Its start index is the manufacturer length plus
                            // 35.
                            if (CertificatesRawData.Count > 0)
                            {
                                //Product Unit Certificate
                                List<byte> ProductCertificateRawData = GetCertificateRawData(CertificatesRawData);
                                QIMsgElement ProdCertMsgElement = new QIMsgElement(MsgDecodedEnum.Client_Cert, -1, -1, "Product Unit Certificate ", "B" + (MfrCertificateRawData.Count + 34).ToString() + "_B" + (authMsg.Payload.Count - 1).ToString(), strbits);
                                ProdCertMsgElement.PayloadBytes.AddRange(ProductCertificateRawData.ToArray());

                                DecodeCertificate(ProductCertificateRawData, false, ProdCertMsgElement, MfrCertificateRawData.Count + 35);
                                authMsg.msgElements.Add(ProdCertMsgElement);
                            }
                        }
                        else
                        {
                            authMsg.msgElements.Add(MsgElement);
                        }
                    }
                    else
                    {
                        //Tag and Length as per Table 32
                        Queue<byte> CertificatesRawData = new Queue<byte>();
                        MsgElement.PayloadBytes.ForEach(s => CertificatesRawData.Enqueue(s));
                       
                        // This branch has no length prefix or root hash: the first segment byte is
                        // taken as the certificate's tag, and the start index passed on is 0.
                        List<byte> ProductCertificateRawData = GetCertificateRawData(CertificatesRawData);
                        QIMsgElement ProdCertMsgElement = new QIMsgElement(MsgDecodedEnum.Client_Cert, -1, -1, "Product Unit Certificate ", "B1_B" + (authMsg.Payload.Count -1).ToString(), strbits);
                        ProdCertMsgElement.PayloadBytes.AddRange(ProductCertificateRawData.ToArray());

                        DecodeCertificate(ProductCertificateRawData, false, ProdCertMsgElement, 0);
                        authMsg.msgElements.Add(ProdCertMsgElement);
                    }
                }
                else
                    authMsg.msgElements.Add(MsgElement);
            }
        }

        /// <summary>
        /// Picks the manufacturer or the product certificate class by the flag. That class adds its
        /// decoded fields to the given element and receives the payload position of the
        /// certificate's first byte. A new decoder object is created on each call.
        /// </summary>
        private void DecodeCertificate(List<byte> CertifcateRawdata, bool IsManufacturerCert, QIMsgElement authMsgelement, int iByteStartIndex)
        {
            if (IsManufacturerCert)
            {
                ManufacturerCACert manufacturerCACert = new ManufacturerCACert();
                manufacturerCACert.UpdateCertificateFields(CertifcateRawdata, authMsgelement, iByteStartIndex);
            }
            else
            {
                ProductCACert productCACert = new ProductCACert();
                productCACert.UpdateCertificateFields(CertifcateRawdata, authMsgelement, iByteStartIndex);
            }
        }

        /// <summary>
        /// The header and slot fields need at least two bytes. Byte 1 has six reserved bits above a
        /// two-bit slot number, so 0x03 gives reserved 0 and slot 3. Every byte from index 2 to the
        /// end becomes the Nonce block, whatever its length, under the fixed B2_B17 label.
        /// </summary>
        private void Decode_CHALLENGE(AuthMsg authMsg)
        {
            string strbits = "[7:4]";
            if (authMsg.Payload.Count > 1)
            {

                int MsgElementVal = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, MsgElementVal, MsgElementVal, "Auth Protocol Ver:" + MsgElementVal.ToString(), ByteInd.B0, strbits));


                MsgElementVal = authMsg.Payload[0] & 0xF;
                strbits = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Challenge, MsgElementVal, MsgElementVal, "Challenge", ByteInd.B0, strbits));

                strbits = "[7:2]";
                MsgElementVal = authMsg.Payload[1] >> 2 & 0x3F;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, MsgElementVal, MsgElementVal, "Reserved", ByteInd.B1, strbits));

                strbits = "[1:0]";
                MsgElementVal = authMsg.Payload[1] & 0x03;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slot_Number, MsgElementVal, MsgElementVal, "Slot_Number: " + MsgElementVal.ToString(), ByteInd.B1, strbits));

            }

            if (authMsg.Payload.Count > 2)
            {
                strbits = "[7:0]";
                QIMsgElement MsgElement = new QIMsgElement(MsgDecodedEnum.Nonce, -1, -1, "Nonce", "B2_B17", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(2, authMsg.Payload.Count - 2));
                authMsg.msgElements.Add(MsgElement);
            }

        }

        /// <summary>
        /// The header fields need at least three bytes. Byte 1 holds the maximum protocol version
        /// and the slots-populated mask as nibbles, and byte 2 holds a single hash byte. The r and
        /// s signature elements are always added, even to short payloads, and stay empty unless the
        /// payload reaches their 32-byte ranges.
        /// </summary>
        private void Decode_CHALLENGE_Auth(AuthMsg authMsg)
        {
            string strbits = "[7:4]";
            if (authMsg.Payload.Count > 2)
            {

                int MsgElementVal = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, MsgElementVal, MsgElementVal, "Auth Protocol Ver:" + MsgElementVal.ToString(), ByteInd.B0, strbits));

                MsgElementVal = authMsg.Payload[0] & 0xF;
                strbits = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Challenge_Auth, MsgElementVal, MsgElementVal, "Challenge_Auth", ByteInd.B0, strbits));

                strbits = "[7:4]";
                MsgElementVal = authMsg.Payload[1] >> 4 & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Use_Maximum_Authentication_Protocol_Version, MsgElementVal, MsgElementVal, "Maximum_Authentication_Protocol_Version: " + MsgElementVal.ToString(), ByteInd.B1, strbits));

                strbits = "[3:0]";
                MsgElementVal = authMsg.Payload[1] & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, MsgElementVal, MsgElementVal, "Slots_Populated_Mask:" + MsgElementVal.ToString(), ByteInd.B1, strbits));

                strbits = "[7:0]";
                MsgElementVal = authMsg.Payload[2];
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Cert_Chain_Hash, MsgElementVal, MsgElementVal, "Certificate_Chain_Hash_LSB: " + MsgElementVal.ToString(), ByteInd.B2, strbits));


            }

            strbits = "[7:0]";
            QIMsgElement MsgElement = new QIMsgElement(MsgDecodedEnum.Signature_r_Value, -1, -1, "Signature_r_Value", "B3_B34", strbits);
            // The r element is filled from bytes 3 to 34 only when the payload has at least 36
            // bytes; otherwise it is added with no bytes.
            if (authMsg.Payload.Count > 35)
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(3, 32));
            authMsg.msgElements.Add(MsgElement);
            MsgElement = new QIMsgElement(MsgDecodedEnum.Signature_s_Value, -1, -1, "Signature_s_Value", "B35_B66", strbits);
            // Needs at least 67 bytes, the exact size to reach index 66.
            if (authMsg.Payload.Count > 66)
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(35, 32));
            authMsg.msgElements.Add(MsgElement);
        }

        /// <summary>
        /// Needs at least three bytes: the header in byte 0, then bytes 1 and 2 as whole-byte error
        /// code and error data. Bytes past index 2 are not decoded.
        /// </summary>
        private void Decode_Error(AuthMsg authMsg)
        {
            string strbits = "[7:4]";
            if (authMsg.Payload.Count > 2)
            {

                int MsgElementVal = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, MsgElementVal, MsgElementVal, "Auth Protocol Ver:" + MsgElementVal.ToString(), ByteInd.B0, strbits));


                MsgElementVal = authMsg.Payload[0] & 0xF;
                strbits = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Error, MsgElementVal, MsgElementVal, "Error", ByteInd.B0, strbits));

                strbits = "[7:0]";
                MsgElementVal = authMsg.Payload[1] ;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Error_Code, MsgElementVal, MsgElementVal, "Error_Code: " + MsgElementVal.ToString(), ByteInd.B1, strbits));

                MsgElementVal = authMsg.Payload[2];
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Error_Data, MsgElementVal, MsgElementVal, "Error_Data:" + MsgElementVal.ToString(), ByteInd.B1, strbits));

            }

        }

        /// <summary>
        /// Byte 0 gets the usual header split. Each byte from index 1 on then becomes its own
        /// Reserved element shown in hex, for example 0x0A shows as "Reserved: 0xA" because the X
        /// format does not pad. A one-byte payload adds nothing.
        /// </summary>
        private void Decode_Reserved(AuthMsg authMsg)
        {
            string strbits = "[7:4]";
            if (authMsg.Payload.Count > 1)
            {

                int MsgElementVal = (authMsg.Payload[0] >> 4) & 0xF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, MsgElementVal, MsgElementVal, "Auth Protocol Ver:" + MsgElementVal.ToString(), ByteInd.B0, strbits));


                MsgElementVal = authMsg.Payload[0] & 0xF;
                strbits = "[3:0]";
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, MsgElementVal, MsgElementVal, "Reserved", ByteInd.B0, strbits));

            }
            // Starts at 1 because byte 0 was already split above.
            for (int cnt = 1; cnt < authMsg.Payload.Count; cnt++)
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, authMsg.Payload[cnt], authMsg.Payload[cnt], "Reserved: 0x" + authMsg.Payload[cnt].ToString("X").ToUpper(), ByteInd.B1, strbits));
        }

        /// <summary>
        /// Needs at least five bytes. The entire payload, including any bytes past index 4, goes
        /// into one block.
        /// </summary>
        private void Decode_KeyRequest(AuthMsg authMsg)
        {
            string strbits = "[7:0]";
            if (authMsg.Payload.Count > 4)
            {
                QIMsgElement MsgElement = new QIMsgElement(MsgDecodedEnum.Public_Key_Request, -1, -1, "Public Key Request:", "B0_B4", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload);
                authMsg.msgElements.Add(MsgElement);
            }
        }

        /// <summary>
        /// Uses a fixed 84-byte layout: a 40-byte public key (0-39), a padding byte (40), a 20-byte
        /// r (41-60), a padding byte (61), a 20-byte s (62-81) and a 2-byte status word (82-83).
        /// Shorter payloads add nothing, and bytes past index 83 are ignored.
        /// </summary>
        private void Decode_KeyResponse(AuthMsg authMsg)
        {
            string strbits = "[7:0]";
            if (authMsg.Payload.Count > 83)
            {
                QIMsgElement MsgElement = new QIMsgElement(MsgDecodedEnum.Chip_Public_Key, -1, -1, "Chip Public Key:", "B0_B39", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(0,40));
                authMsg.msgElements.Add(MsgElement);

                int MsgElementVal = authMsg.Payload[40] & 0xFF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Padding, MsgElementVal, MsgElementVal, "Padding:" + MsgElementVal.ToString(), "B40", strbits));

                MsgElement = new QIMsgElement(MsgDecodedEnum.Signature_r_Value, -1, -1, "Signature r Values:", "B41_B60", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(41, 20));
                authMsg.msgElements.Add(MsgElement);


                MsgElementVal = authMsg.Payload[61] & 0xFF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Padding, MsgElementVal, MsgElementVal, "Padding:" + MsgElementVal.ToString(), "B61", strbits));

                MsgElement = new QIMsgElement(MsgDecodedEnum.Signature_s_Value, -1, -1, "Signature s Value:", "B62_B81", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(62, 20));
                authMsg.msgElements.Add(MsgElement);

                MsgElement = new QIMsgElement(MsgDecodedEnum.Status, -1, -1, "Status Word:", "B82_B83", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(82, 2));
                authMsg.msgElements.Add(MsgElement);
            }

        }

        /// <summary>
        /// Needs 21 bytes: a 5-byte request block (0-4) and a 16-byte nonce (5-20). Extra bytes are
        /// ignored.
        /// </summary>
        private void Decode_VerifyRequest(AuthMsg authMsg)
        {
            string strbits = "[7:0]";
            if (authMsg.Payload.Count > 20)
            {
                QIMsgElement MsgElement = new QIMsgElement(MsgDecodedEnum.Key_Verify_Request, -1, -1, "Key Verify Request:", "B0_B4", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(0, 5));
                authMsg.msgElements.Add(MsgElement);

                MsgElement = new QIMsgElement(MsgDecodedEnum.Nonce, -1, -1, "Nonce:", "B5_B20", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(5, 16));
                authMsg.msgElements.Add(MsgElement);

            }
        }

        /// <summary>
        /// Has the signature layout of the key response without the public key: padding in byte 0,
        /// r in 1-20, padding in 21, s in 22-41 and the status word in 42-43, so 44 bytes are
        /// needed.
        /// </summary>
        private void Decode_VerifyResponse(AuthMsg authMsg)
        {
            string strbits = "[7:0]";
            if (authMsg.Payload.Count > 43)
            {

                int MsgElementVal = authMsg.Payload[0] & 0xFF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Padding, MsgElementVal, MsgElementVal, "Padding:" + MsgElementVal.ToString(), "B0", strbits));


                QIMsgElement MsgElement = new QIMsgElement(MsgDecodedEnum.Signature_r_Value, -1, -1, "Signature r Values:", "B1_B20", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(1, 20));
                authMsg.msgElements.Add(MsgElement);
                               
                MsgElementVal = authMsg.Payload[21] & 0xFF;
                authMsg.msgElements.Add(new QIMsgElement(MsgDecodedEnum.Padding, MsgElementVal, MsgElementVal, "Padding:" + MsgElementVal.ToString(), "B21", strbits));

                MsgElement = new QIMsgElement(MsgDecodedEnum.Signature_s_Value, -1, -1, "Signature s Value:", "B22_B41", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(22, 20));
                authMsg.msgElements.Add(MsgElement);
                
                MsgElement = new QIMsgElement(MsgDecodedEnum.Status, -1, -1, "Status Word:", "B42_B43", strbits);
                MsgElement.PayloadBytes.AddRange(authMsg.Payload.GetRange(42, 2));
                authMsg.msgElements.Add(MsgElement);
            }
        }

        /// <summary>
        /// An all-or-nothing read: it takes exactly the requested count from the front of the queue
        /// or, when fewer remain, takes nothing and returns an empty list. This leaves a truncated
        /// certificate's bytes in the queue. A request of 0 returns an empty list.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> localbytearry = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int iCount = 0; iCount < totalDequebytes; iCount++)
                {
                    localbytearry.Add(QueRawdata.Dequeue());
                }
            }
            return localbytearry;
        }
        /// <summary>
        /// Reads one DER-framed item from the front of the queue and returns its bytes, including
        /// the tag and length header. It needs at least three queued bytes; otherwise it returns
        /// empty without consuming anything. Contents are read only for SEQUENCE (0x30) and SET
        /// (0x31) tags with long-form lengths, where 0x82 (130) means two length bytes follow and
        /// 0x81 (129) means one. Any other tag or a short-form length returns just the two header
        /// bytes and leaves the contents queued.
        /// </summary>
        private List<byte> GetCertificateRawData(Queue<byte> CertRawdata)
        {
            List<byte> returnarry =  new List<byte>();

            if (CertRawdata.Count > 2)
            {
                
                int TAG = CertRawdata.Dequeue();
                returnarry.Add((byte) TAG);

                int LengthTAG = CertRawdata.Dequeue();
                returnarry.Add((byte)LengthTAG);

                if ((TAG == 0x30) || (TAG == 0x31))
                {
                    // Count > 1 ensures both length bytes exist; if not, only the tag and the
                    // length marker are returned.
                    if (LengthTAG == 130 && CertRawdata.Count > 1)
                    {
                        byte lengthbyte1 = CertRawdata.Dequeue();
                        byte lengthbyte2 = CertRawdata.Dequeue();
                        returnarry.Add(lengthbyte1);
                        returnarry.Add(lengthbyte2);
                        // Example: 0x30 0x82 0x01 0xF4 gives length 500, so 504 bytes are returned
                        // when 500 remain queued. If fewer remain, only the four header bytes come
                        // back.
                        int certlength = lengthbyte1 << 8 | lengthbyte2;
                        returnarry.AddRange(DequeCertainBytes(CertRawdata, certlength));
                    }
                    else if (LengthTAG == 129)
                    {
                        // At least one byte is still queued here, since three were present before
                        // the tag and length marker were taken.
                        byte lengthbyte1 = CertRawdata.Dequeue();
                        returnarry.Add(lengthbyte1);
                        returnarry.AddRange(DequeCertainBytes(CertRawdata, lengthbyte1));
                    }
                }
            }
            return returnarry;
        }

    }


}
