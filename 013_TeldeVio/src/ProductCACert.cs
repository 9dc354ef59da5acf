/*
 * Parses a DER-encoded product certificate, checks each field against a fixed profile, and
 * produces per-field error messages, a SHA-256 hash of the input and a PEM text.
 * UpdateCertificateFields clears all state, walks the input with the ASN.1 decoder and queues
 * every primitive element in encounter order. DecodeData then dequeues those elements in
 * certificate order and matches each one, by fixed index, to a slot in the certificateFields
 * template list. UpdateFileds copies a matched element into its slot and runs VerifyField, which
 * hands it to the Verify method that writes that slot's ErrorMessage; it can also add a child
 * QIMsgElement with a running byte range. A structural mismatch marks the expected slot and stops
 * decoding, and any exception during a parse is stored in the object's ErrorMessage.
 */
using TelbeTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
namespace TeldeVio
{
    /// <summary>
    /// Holds the results of one parse at a time. Each parse assigns new lists to the public fields,
    /// so references a caller took earlier still hold the previous parse's data.
    /// </summary>
    public class ProductCACert
    {
        /// <summary>
        /// The input bytes as passed to UpdateCertificateFields. This is the caller's list itself,
        /// so the caller's later edits show through here.
        /// </summary>
        public List<byte> m_RawData = null;
        /// <summary>
        /// SHA-256 of the whole input, signature included, so it holds 32 bytes after a parse that
        /// gets past the header check.
        /// </summary>
        public List<byte> m_HashData = null;
        /// <summary>
        /// Raw bytes of the first element the decoder reports, captured before field decoding.
        /// </summary>
        public List<byte> tbsCertificate = null;
        /// <summary>
        /// Filled at the end of DecodeData from two elements found by repositioning ASN1Parser;
        /// stays empty when decoding stops early.
        /// </summary>
        public List<byte> signature = null;
        /// <summary>
        /// Seventeen template slots in a fixed order; DecodeData and VerifySignatureAlgorithm
        /// address them by index, so reordering the Add calls in ResetProductCertificate breaks the
        /// mapping.
        /// </summary>
        public List<CertificateFieldElement> certificateFields = null;
        /// <summary>
        /// Shared cursor: GetCertificateFieldElement reads whatever element it currently points at,
        /// and GetExpectedAN1Parser moves it to a new position.
        /// </summary>
        private BRIVATRAAuthASN1Decoder ASN1Parser = null;
        /// <summary>
        /// Running start and stop positions used only to label the child QIMsgElements made by
        /// UpdateFileds; both begin at the iByteStartIndex argument.
        /// </summary>
        private int iByteStartInd = 0;
        private int iByteStopInd = 0;
        /// <summary>
        /// Filled by UpdateCertificate with a PEM block; stays empty if decoding throws first.
        /// </summary>
        public StringBuilder ProductCertificateFile = null;
        /// <summary>
        /// Whole-parse error text: a bad header or an exception message. Per-field problems go to
        /// each slot's own ErrorMessage instead.
        /// </summary>
        public string ErrorMessage = "";
        /// <summary>
        /// Written by VerifyValiditynotBefore and read by VerifyValiditynotAfter, so notBefore must
        /// be verified first; ResetProductCertificate leaves it unchanged.
        /// </summary>
        private DateTime iDateTimeStart = DateTime.MinValue;
        /// <summary>
        /// Filled by the element walk in UpdateCertificateFields and drained, front to back, by
        /// DecodeData.
        /// </summary>
        private Queue<CertificateFieldElement> certificates = null;
        /// <summary>
        /// Resetting here means certificateFields already holds all seventeen empty template slots
        /// before any parse.
        /// </summary>
        public ProductCACert()
        {
            ResetProductCertificate();
        }
        /// <summary>
        /// Replaces every collection with a new one and rebuilds the template slots with their
        /// expected OIDs and data types; the verifiers compare against these expectations.
        /// </summary>
        public void ResetProductCertificate()
        {
            ErrorMessage = "";
            certificates = new Queue<CertificateFieldElement>();
            m_RawData = new List<byte>();
            m_HashData = new List<byte>();
            tbsCertificate = new List<byte>();
            signature = new List<byte>();
            ProductCertificateFile = new StringBuilder();//like ProductCert.crt to add with prefix and postfix lines
            certificateFields = new List<CertificateFieldElement>();
            // Each slot gets a fresh CertificateFieldElement; reusing one instance would make all
            // slots share the same lists and values.
            CertificateFieldElement iCertifcateField = new CertificateFieldElement();

            iCertifcateField.FieldName = MsgDecodedEnum.Version;
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_INT;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.serialNumber;
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_INT;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.signature;
            iCertifcateField.OID = "1.2.840.10045.4.3.2";
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_OID;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.issuer;
            iCertifcateField.OID = "2.5.4.3";
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_UTF8;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.validity_notBefore;
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_GENERALIZEDTIME;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.validity_notAfter;
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_GENERALIZEDTIME;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.subject_attribute1;
            iCertifcateField.OID = "2.5.4.3";
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_UTF8;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.subject_attribute2;
            iCertifcateField.OID = "2.5.4.92";
            // ReceivedOID is preset equal to OID for this optional attribute and the next, so a
            // slot left unfilled still shows matching OIDs.
            iCertifcateField.ReceivedOID = "2.5.4.92";
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_OCTET;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.subject_attribute3;
            iCertifcateField.OID = "0.9.2342.19200300.100.1.1";
            iCertifcateField.ReceivedOID = "0.9.2342.19200300.100.1.1";
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_UTF8;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_algorithm;
            iCertifcateField.OID = "1.2.840.10045.2.1";
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_OID;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1;
            iCertifcateField.OID = "1.2.840.10045.3.1.7";
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_OID;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey;
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_BIT_STR;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.Extension_1;
            iCertifcateField.OID = "2.23.148.1.2";
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_OID;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.Extensions_1_critical;
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_BOOL;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.Extensions_1_extnValue;
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_OCTET;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.signature_algorithm;
            iCertifcateField.OID = "1.2.840.10045.4.3.2";
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_BIT_STR;
            certificateFields.Add(iCertifcateField);

            iCertifcateField = new CertificateFieldElement();
            iCertifcateField.FieldName = MsgDecodedEnum.signature_Value;
            iCertifcateField.DataType = CertificateAsn1Type.ASN1_INT;
            certificateFields.Add(iCertifcateField);

        }

        /// <summary>
        /// Entry point: parses the certificate bytes, fills the template slots, and, when
        /// authMsgele is given, appends one child per decoded field, labelled with byte ranges
        /// counted from iByteStartIndex.
        /// </summary>
        public void UpdateCertificateFields(List<byte> ProductCert, QIMsgElement authMsgele = null, int iByteStartIndex = 0)
        {
            ResetProductCertificate();
            // Assignment after the reset, so the reset's empty m_RawData is replaced by the
            // caller's list.
            m_RawData = ProductCert;
            try
            {
                // A DER certificate is a SEQUENCE (0x30) whose length takes two following bytes
                // (0x82). Input shorter than two bytes throws here, and the catch records the
                // exception message in ErrorMessage.
                if (m_RawData[0] == 0x30 && m_RawData[1] == 0x82)
                {
                    // Any input that gets this far already has at least two bytes.
                    if (ProductCert.Count > 0)
                    {
                        iByteStartInd = iByteStartIndex;
                        iByteStopInd = iByteStartIndex;
                        // The hash covers every input byte, not only the tbsCertificate part.
                        using (SHA256 sha256Hash = SHA256.Create())
                        {
                            m_HashData.AddRange(sha256Hash.ComputeHash(m_RawData.ToArray()));
                        }
                        // This first decoder is used only to capture tbsCertificate; a second one
                        // starts again from offset 0 because this one has already moved.
                        ASN1Parser = new BRIVATRAAuthASN1Decoder(m_RawData.ToArray(), 0);
                        ASN1Parser.MoveNext();
                        tbsCertificate = ASN1Parser.GetTagRawData().ToList();
                        ASN1Parser = new BRIVATRAAuthASN1Decoder(m_RawData.ToArray(), 0);
                        ASN1Parser.MoveNext();
                        // Only the eight primitive types listed become queue entries. SEQUENCE,
                        // SET, context-specific and other tags are walked past, so the queue is a
                        // flat list of leaf values in document order.
                        do
                        {
                            if ((ASN1Parser.TagName == CertificateAsn1Type.ASN1_INT.ToString()) ||
                                (ASN1Parser.TagName == CertificateAsn1Type.ASN1_OID.ToString()) ||
                                (ASN1Parser.TagName == CertificateAsn1Type.ASN1_PRINTABLE.ToString()) ||
                                (ASN1Parser.TagName == CertificateAsn1Type.ASN1_GENERALIZEDTIME.ToString()) ||
                                (ASN1Parser.TagName == CertificateAsn1Type.ASN1_UTF8.ToString()) ||
                                (ASN1Parser.TagName == CertificateAsn1Type.ASN1_OCTET.ToString()) ||
                                (ASN1Parser.TagName == CertificateAsn1Type.ASN1_BIT_STR.ToString()) ||
                                (ASN1Parser.TagName == CertificateAsn1Type.ASN1_BOOL.ToString())
                                )
                            {
                                // TagName has just matched one of the enum names, so this parse
                                // succeeds and gives the matching enum value.
                                Enum.TryParse(ASN1Parser.TagName, out CertificateAsn1Type passing2Enum);
                                certificates.Enqueue(GetCertificateFieldElement(passing2Enum));
                            }
                        }
                        while (ASN1Parser.MoveNext());
                        // Field decoding must run before the PEM is built. If the X509Certificate2
                        // constructor throws on bad data, the exception reaches the catch, which
                        // records it in ErrorMessage, and fields already decoded are kept.
                        DecodeData(authMsgele);
                        // Builds the PEM text after all field checks, even when DecodeData stopped
                        // early on a mismatch.
                        UpdateCertificate();
                    }
                }
                else
                {
                    // Also reached for a SEQUENCE whose length uses a different form, for example
                    // first bytes 0x30 0x81.
                    ErrorMessage = "Invalid Manufacturer Certificte, Expected First byte is 0x30 and second one 0x82";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }
        public void DecodeData(QIMsgElement authMsgele)
        {
            // Fewer than fourteen queued elements skips all field decoding and leaves every slot
            // empty. More than fourteen dequeues can follow, and if the queue runs out,
            // Queue.Dequeue throws InvalidOperationException, which the caller's catch stores.
            if (certificates.Count > 13)
            {
                // decoding version 0x02
                var iCertifcateField = certificates.Dequeue();
                // On a type mismatch only this slot is marked, and the return leaves every later
                // slot empty.
                if (iCertifcateField.DataType != CertificateAsn1Type.ASN1_INT)
                {
                    updateErrorWhileReading(certificateFields[0]);
                    return;
                }
                // Index 0 is the Version slot, so VerifyVersion runs on this element.
                UpdateFileds(0, authMsgele, iCertifcateField);

                // decoding Serial number 0x02
                iCertifcateField = certificates.Dequeue();
                if (iCertifcateField.DataType != CertificateAsn1Type.ASN1_INT)
                {
                    updateErrorWhileReading(certificateFields[1]);
                    return;
                }
                UpdateFileds(1, authMsgele, iCertifcateField);
                // decoding signature 0x06
                iCertifcateField = certificates.Dequeue();
                if (iCertifcateField.DataType != CertificateAsn1Type.ASN1_OID)
                {
                    updateErrorWhileReading(certificateFields[2]);
                    return;
                }
                // ReceivedOID is set before UpdateFileds runs the verifier; slot 15's error text
                // later reads it.
                certificateFields[2].ReceivedOID = iCertifcateField.DecodedData;
                UpdateFileds(2, authMsgele, iCertifcateField);

                // decoding Issuer 0x06
                var iCertifcateField1 = certificates.Dequeue();
                // Issuer is read as an OID element followed by its value. The check fails only
                // when the first is an OID and the second is not UTF8; any other pair is accepted
                // as is.
                iCertifcateField = certificates.Dequeue();
                if ((iCertifcateField1.DataType == CertificateAsn1Type.ASN1_OID) &&
                (iCertifcateField.DataType != CertificateAsn1Type.ASN1_UTF8))
                {
                    updateErrorWhileReading(certificateFields[3]);
                    return;
                }
                // Must come before UpdateFileds, because VerifyIssuer compares this ReceivedOID
                // with the expected OID.
                certificateFields[3].ReceivedOID = iCertifcateField1.DecodedData;
                UpdateFileds(3, authMsgele, iCertifcateField);

                // decoding ValidityNotBefore UTCTIME Or GENERALIZEDTIME
                iCertifcateField = certificates.Dequeue();
                if (((iCertifcateField.DataType != CertificateAsn1Type.ASN1_PRINTABLE)) &&
                (iCertifcateField.DataType != CertificateAsn1Type.ASN1_GENERALIZEDTIME))
                {
                    updateErrorWhileReading(certificateFields[4]);
                    return;
                }
                // The received type is copied into the slot before verification, because
                // VerifyValiditynotBefore picks the expected length (13 or 15) from the slot's
                // DataType.
                certificateFields[4].DataType = iCertifcateField.DataType;
                UpdateFileds(4, authMsgele, iCertifcateField);

                // decoding ValidityNotAfter UTCTIME Or GENERALIZEDTIME
                iCertifcateField = certificates.Dequeue();
                if (((iCertifcateField.DataType != CertificateAsn1Type.ASN1_PRINTABLE)) &&
                (iCertifcateField.DataType != CertificateAsn1Type.ASN1_GENERALIZEDTIME))
                {
                    updateErrorWhileReading(certificateFields[5]);
                    return;
                }
                certificateFields[5].DataType = iCertifcateField.DataType;
                // Runs after slot 4, so the start date that VerifyValiditynotAfter compares
                // against is already set.
                UpdateFileds(5, authMsgele, iCertifcateField);

                // decoding SubjectTag OID //6.Subject.attribute1=OID      //06[OID]
                iCertifcateField1 = certificates.Dequeue();
                // Same OID-then-value pairing and acceptance rule as the issuer.
                iCertifcateField = certificates.Dequeue();
                if ((iCertifcateField1.DataType == CertificateAsn1Type.ASN1_OID) &&
                (iCertifcateField.DataType != CertificateAsn1Type.ASN1_UTF8))
                {
                    updateErrorWhileReading(certificateFields[6]);
                    return;
                }
                certificateFields[6].ReceivedOID = iCertifcateField1.DecodedData;
                UpdateFileds(6, authMsgele, iCertifcateField);

                // decoding attribute2=OID     //06[OID] [OCTET]
                iCertifcateField1 = certificates.Dequeue();
                // attribute2 is optional. When this pair is not OID plus OCTET it is kept and
                // tested below as attribute3, and slot 7 stays empty and unverified.
                iCertifcateField = certificates.Dequeue();
                if ((iCertifcateField1.DataType == CertificateAsn1Type.ASN1_OID) &&
                    (iCertifcateField.DataType == CertificateAsn1Type.ASN1_OCTET))
                {
                    certificateFields[7].ReceivedOID = iCertifcateField1.DecodedData;
                    UpdateFileds(7, authMsgele, iCertifcateField);
                    iCertifcateField1 = certificates.Dequeue();
                    iCertifcateField = certificates.Dequeue();
                }

                // decoding attribute3=OID     //06[OID] [UTF8String]
                if ((iCertifcateField1.DataType == CertificateAsn1Type.ASN1_OID) &&
                    (iCertifcateField.DataType == CertificateAsn1Type.ASN1_UTF8))
                {
                    // attribute3 is optional as well; when absent, the same pair falls through to
                    // the public-key algorithm test.
                    certificateFields[8].ReceivedOID = iCertifcateField1.DecodedData;
                    UpdateFileds(8, authMsgele, iCertifcateField);
                    iCertifcateField1 = certificates.Dequeue();
                    iCertifcateField = certificates.Dequeue();
                }
                // decoding subjectPublicKeyinfo=OID     //06[OID]//06[OID]
                if ((iCertifcateField1.DataType == CertificateAsn1Type.ASN1_OID) &&
                    (iCertifcateField.DataType == CertificateAsn1Type.ASN1_OID))
                {
                    // Slot 9 takes the first OID of the pair and slot 10 the second; the
                    // public-key algorithm pair is required, unlike the two optional attributes.
                    certificateFields[9].ReceivedOID = iCertifcateField1.DecodedData;
                    UpdateFileds(9, authMsgele, iCertifcateField1);
                    certificateFields[10].ReceivedOID = iCertifcateField.DecodedData;
                    UpdateFileds(10, authMsgele, iCertifcateField);
                }
                else
                {
                    updateErrorWhileReading(certificateFields[9]);
                    return;
                }
                // decoding SubjectPublicKey=OID     //03[BIT STRING]
                iCertifcateField = certificates.Dequeue();
                if (iCertifcateField.DataType != CertificateAsn1Type.ASN1_BIT_STR)
                {
                    updateErrorWhileReading(certificateFields[11]);
                    return;
                }
                UpdateFileds(11, authMsgele, iCertifcateField);
                // Raw bytes of every context-specific element after the first one. Its first byte
                // is tested below for 0xA3, the DER tag for a constructed context-specific [3],
                // which X.509 uses for extensions. An empty result makes the index throw, and the
                // caller's catch stores it.
                List<byte> path22 = GetExpectedContaxtAN1Parser(1);

                // decoding /Extensions/Extension/     //06[OID]  [03][04][OCTET]
                iCertifcateField = certificates.Dequeue();
                // The extension OID and the presence of the [3] wrapper are checked together;
                // either failing marks slot 12.
                if ((iCertifcateField.DataType != CertificateAsn1Type.ASN1_OID) ||
                 (path22[0] != 0xA3))
                {
                    updateErrorWhileReading(certificateFields[12]);
                    return;
                }
                certificateFields[12].ReceivedOID = iCertifcateField.DecodedData;
                UpdateFileds(12, authMsgele, iCertifcateField);

                //[BOOL] default is FALSE, Missing boolean is FALSE. Is on Certificate will only come if TRUE
                iCertifcateField = certificates.Dequeue();
                // The critical flag is required here: an extension without an explicit BOOLEAN
                // fails at this point.
                if (iCertifcateField.DataType != CertificateAsn1Type.ASN1_BOOL)
                {
                    updateErrorWhileReading(certificateFields[13]);
                    return;
                }
                UpdateFileds(13, authMsgele, iCertifcateField);
                // Two OCTET STRING elements in a row are required. Slot 14 takes the first, and
                // the second is only checked for its type.
                iCertifcateField1 = certificates.Dequeue();
                iCertifcateField = certificates.Dequeue();
                if ((iCertifcateField1.DataType != CertificateAsn1Type.ASN1_OCTET) ||
                    (iCertifcateField.DataType != CertificateAsn1Type.ASN1_OCTET))
                {
                    updateErrorWhileReading(certificateFields[14]);
                    return;
                }
                UpdateFileds(14, authMsgele, iCertifcateField1);

                // decoding SubjectSignatureAlgorithmTag OID ().
                iCertifcateField = certificates.Dequeue();
                // Slot 15's ReceivedOID is set before UpdateFileds, because
                // VerifySignatureAlgorithm compares it with slot 2's decoded OID.
                if (iCertifcateField.DataType == CertificateAsn1Type.ASN1_OID)
                {
                    certificateFields[15].ReceivedOID = iCertifcateField.DecodedData;
                    UpdateFileds(15, authMsgele, iCertifcateField);
                }
                else
                {
                    updateErrorWhileReading(certificateFields[15]);
                    return;
                }
                // This pair is the untyped element described below and the INTEGER that follows
                // it.
                iCertifcateField1 = certificates.Dequeue();
                iCertifcateField = certificates.Dequeue();
                // decoding SubjectSignatureTag: the signature BIT STRING ends the data, so
                // GetCertificateFieldElement leaves it untyped (NULL); the INTEGER after it is r.
                if ((iCertifcateField.DataType == CertificateAsn1Type.ASN1_INT) &&
                    (iCertifcateField1.DataType == CertificateAsn1Type.NULL))
                {
                    // VerifyField has no case for signature_Value, so this slot is copied but
                    // never checked.
                    UpdateFileds(16, authMsgele, iCertifcateField);
                }
                else
                {
                    updateErrorWhileReading(certificateFields[16]);
                    return;
                }
                // Moves ASN1Parser from the start to the fourth element tagged as OCTET, skipping
                // three. If fewer exist, the cursor is left where the walk ended.
                GetExpectedAN1Parser(CertificateAsn1Type.ASN1_OCTET, 3, "");
                // The signature bytes are that element's raw data plus the raw data of the element
                // two steps further on.
                signature = ASN1Parser.GetTagRawData().ToList();
                ASN1Parser.MoveNext();
                ASN1Parser.MoveNext();
                signature.AddRange(ASN1Parser.GetTagRawData().ToList());
            }
        }
        /// <summary>
        /// Repositions the shared ASN1Parser rather than returning a value. Without OID, it stops
        /// on the (icount+1)-th element of asn1Type; with OID, it counts OID matches first, then
        /// element types.
        /// </summary>
        public void GetExpectedAN1Parser(CertificateAsn1Type asn1Type, int icount, string OID = "")
        {
            // Any exception in the walk is swallowed, and ASN1Parser stays wherever it stopped;
            // callers get no signal.
            try
            {
                // Always restarts from offset 0, so earlier positions of ASN1Parser do not matter.
                ASN1Parser = new BRIVATRAAuthASN1Decoder(m_RawData.ToArray(), 0);
                ASN1Parser.MoveNext();
                int ini = 0;
                bool bMatch = false;
                do
                {
                    if (OID == "")
                    {
                        // For either time type, elements tagged UTCTime or GeneralizedTime both
                        // count, so the two time encodings are interchangeable here.
                        if ((asn1Type == CertificateAsn1Type.ASN1_PRINTABLE) || (asn1Type == CertificateAsn1Type.ASN1_GENERALIZEDTIME))
                        {
                            if ((ASN1Parser.TagName == "UTCTime") || (ASN1Parser.TagName == "GeneralizedTime"))
                            {
                                // With icount 3, the first three matches raise ini to 3 and the
                                // fourth breaks with the cursor on it.
                                if (ini < icount)
                                {
                                    ini++;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (ASN1Parser.TagName == asn1Type.ToString())
                            {
                                if (ini < icount)
                                {
                                    ini++;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                    }
                    else
                    {
                        if (ASN1Parser.TagName == CertificateAsn1Type.ASN1_OID.ToString())
                        {
                            var bDecoder = new AuthASN1Decoder();
                            Enum.TryParse(ASN1Parser.TagName, out CertificateAsn1Type passing2Enum);
                            String ReceivedOID = bDecoder.GetDecodedValue(ASN1Parser.GetPayload(), passing2Enum);

                            // Matches when the decoded OID contains the given text as a substring,
                            // not only on exact equality.
                            if (ReceivedOID.Contains(OID))
                            {
                                if (ini < icount)
                                    ini++;
                                else
                                    bMatch = true;
                            }
                        }
                        // The same ini counter serves both stages. Once the OID stage reaches
                        // icount, the first element of asn1Type after it stops the walk at once;
                        // that element may be the matching OID itself when asn1Type is ASN1_OID.
                        if (bMatch)
                        {
                            if (ASN1Parser.TagName == asn1Type.ToString())
                            {
                                if (ini < icount)
                                {
                                    ini++;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                } while (ASN1Parser.MoveNext());
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the concatenated raw bytes of every context-specific element after skipping the
        /// first icount. With icount 1 and three such elements, the last two are joined; with just
        /// one, the list is empty. It uses its own decoder, so ASN1Parser is not moved.
        /// </summary>
        public List<byte> GetExpectedContaxtAN1Parser(int icount)
        {
            BRIVATRAAuthASN1Decoder newASN1Parser = new BRIVATRAAuthASN1Decoder(m_RawData.ToArray(), 0);
            List<byte> path2 = new List<byte>();
            newASN1Parser.MoveNext();
            int ini = 0;
            do
            {
                // Tags are recognised by the text CONTEXT_SPECIFIC anywhere in the decoder's tag
                // name.
                if (newASN1Parser.TagName.Contains("CONTEXT_SPECIFIC"))
                {
                    if (ini < icount)
                    {
                        ini++;
                    }
                    else
                    {
                        path2.AddRange(newASN1Parser.GetTagRawData());
                    }
                }
            } while (newASN1Parser.MoveNext());
            return path2;
        }
        /// <summary>
        /// Merges a decoded element into template slot Fieldindex, verifies it, and optionally
        /// reports it under authMsgele. Slots are fresh after each reset, so the AddRange calls
        /// fill each slot once per parse.
        /// </summary>
        public void UpdateFileds(int Fieldindex, QIMsgElement authMsgele, CertificateFieldElement certificateField)
        {
            AuthASN1Decoder bDecoder = new AuthASN1Decoder();
            certificateFields[Fieldindex].TagRawBytes.AddRange(certificateField.TagRawBytes);
            // Length is taken after the append, so it equals the number of raw tag bytes copied
            // in.
            certificateFields[Fieldindex].TotalBytesLength = certificateFields[Fieldindex].TagRawBytes.Count;
            certificateFields[Fieldindex].Value.AddRange(certificateField.Value);
            certificateFields[Fieldindex].TagHeader.AddRange(certificateField.TagHeader);
            certificateFields[Fieldindex].OffSet = certificateField.OffSet;
            certificateFields[Fieldindex].DecodedData = certificateField.DecodedData;
            // Verification runs only after all copies, because the verifiers read Value,
            // DecodedData and the ReceivedOID set by the caller.
            VerifyField(certificateFields[Fieldindex]);
            if (authMsgele != null)
            {
                // Labels are a running count of payload bytes, not positions in the input. With
                // start 10, a 1-byte version gives "B10_B10" and moves both indices to 11; a
                // 9-byte serial then gives "B11_B19" and moves both to 20. An empty value gives
                // "B20_B19" and changes nothing.
                iByteStopInd = iByteStopInd + certificateFields[Fieldindex].Value.Count - 1;
                var authMsgele1 = new QIMsgElement(certificateFields[Fieldindex].FieldName, -1, -1, certificateFields[Fieldindex].DecodedData, "B" + iByteStartInd + "_B" + iByteStopInd, "[7:0]");
                authMsgele1.PayloadBytes.AddRange(certificateFields[Fieldindex].Value);
                iByteStartInd = iByteStartInd + certificateFields[Fieldindex].Value.Count;
                iByteStopInd++;
                authMsgele.ChildElement.Add(authMsgele1);
            }
        }
        /// <summary>
        /// Copies the element ASN1Parser is currently on into a new CertificateFieldElement,
        /// including its payload decoded to text for asn1Type.
        /// </summary>
        public CertificateFieldElement GetCertificateFieldElement(CertificateAsn1Type asn1Type)
        {
            AuthASN1Decoder bDecoder = new AuthASN1Decoder();
            CertificateFieldElement iCertFieldEle = new CertificateFieldElement();
            // An element that reaches the end of the input is not copied, and the returned element
            // keeps its default, untyped state.
            if (ASN1Parser.Offset + ASN1Parser.TagLength < m_RawData.Count)
            {
                iCertFieldEle.TagRawBytes.AddRange(ASN1Parser.GetTagRawData());
                iCertFieldEle.TotalBytesLength = iCertFieldEle.TagRawBytes.Count;
                iCertFieldEle.Value.AddRange(ASN1Parser.GetPayload());
                iCertFieldEle.TagHeader.AddRange(ASN1Parser.GetHeader());
                iCertFieldEle.OffSet = ASN1Parser.Offset;
                iCertFieldEle.DataType = asn1Type;
                iCertFieldEle.DecodedData = bDecoder.GetDecodedValue(ASN1Parser.GetPayload(), asn1Type);
            }
            return iCertFieldEle;
        }
        /// <summary>
        /// Needs the whole input to parse as an X509Certificate2; invalid data throws and the
        /// caller's catch stores the message.
        /// </summary>
        private void UpdateCertificate()
        {
            X509Certificate2 productCert = new X509Certificate2(m_RawData.ToArray());
            ProductCertificateFile.AppendLine("-----BEGIN CERTIFICATE-----");
            // Base64 of the exported DER with line breaks every 76 characters, framed by the PEM
            // marker lines.
            ProductCertificateFile.AppendLine(Convert.ToBase64String(productCert.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks));
            ProductCertificateFile.AppendLine("-----END CERTIFICATE-----");
        }
        /// <summary>
        /// Dispatches on the slot's FieldName; signature_Value has no case, so it receives no
        /// check.
        /// </summary>
        public void VerifyField(CertificateFieldElement field)
        {
            switch (field.FieldName)
            {
                case MsgDecodedEnum.Version:
                    VerifyVersion(field);
                    break;

                case MsgDecodedEnum.serialNumber:
                    VerifySerialNumber(field);
                    break;

                case MsgDecodedEnum.signature:
                    VerifySignature(field);
                    break;

                case MsgDecodedEnum.issuer:
                    VerifyIssuer(field);
                    break;
                case MsgDecodedEnum.validity_notBefore:
                    VerifyValiditynotBefore(field);
                    break;
                case MsgDecodedEnum.validity_notAfter:
                    VerifyValiditynotAfter(field);
                    break;
                case MsgDecodedEnum.subject_attribute1:
                    VerifySubjectAttribute1(field);
                    break;
                case MsgDecodedEnum.subject_attribute2:
                    VerifySubjectAttribute2(field);
                    break;
                case MsgDecodedEnum.subject_attribute3:
                    VerifySubjectAttribute3(field);
                    break;
                case MsgDecodedEnum.subjectPublic_KeyInfo_algorithm:
                    VerifysubjectPublicKeyInfo1(field);
                    break;
                case MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1:
                    VerifysubjectPublicKeyInfo2(field);
                    break;
                case MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey:
                    VerifysubjectPublicKeyInfosubjectPublicKey(field);
                    break;
                case MsgDecodedEnum.Extension_1:
                    VerifyExtensions1(field);
                    break;
                case MsgDecodedEnum.Extensions_1_critical:
                    VerifyExtensions1Critical(field);
                    break;
                case MsgDecodedEnum.Extensions_1_extnValue:
                    VerifyExtensions1extnValue(field);
                    break;
                case MsgDecodedEnum.signature_algorithm:
                    VerifySignatureAlgorithm(field);
                    break;
            }
        }

        /// <summary>
        /// Accepts only a single value byte equal to 2. A missing or longer value gets the "more
        /// bytes" message.
        /// </summary>
        public void VerifyVersion(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value?.Count == 1)
                {
                    if (field.Value[0] != 2)
                        field.ErrorMessage = string.Format("Invalid Version, 0x {0}, Expected 0x02=X.509v3", field.Value[0].ToString("X2"));
                }
                else
                    field.ErrorMessage = "Invalid Version more bytes received, Expected 0x02=X.509v3";
            }
        }
        /// <summary>
        /// Allows at most 9 value bytes. A 10th byte is accepted only as a leading 0x00 whose
        /// following byte is non-zero. With 9 or fewer bytes, a leading 0x00 is an error unless the
        /// next byte has its high bit set, and so are a zero value and a negative value.
        /// </summary>
        public void VerifySerialNumber(CertificateFieldElement field)
        {
            if (field != null)
            {
                // A 10-byte value is allowed only with a 0x00 first byte and a non-zero second
                // byte: 00 85 … passes, while 00 00 … is rejected as a leading extra zero.
                if (field.Value?.Count > 9)
                {
                    if (field.Value?.Count == 10)
                    {
                        if (field.Value[0] != 0)
                            field.ErrorMessage = string.Format("SerialNumber Limited to 9bytes, received {0} bytes, Expected 9bytes", field.Value.Count);
                        else if (field.Value[1] == 0)
                            field.ErrorMessage = "Invalid SerialNumber Field: Received leading extra 0";
                    }
                    else
                        field.ErrorMessage = string.Format("SerialNumber Limited to 9bytes, received {0} bytes, Expected 9bytes", field.Value.Count);
                }
                else
                {
                    // The sign and zero tests use the decoder's text, so they work only as far as
                    // that text shows "0" or a minus sign.
                    if (field.DecodedData == "0" || field.DecodedData.Contains("-"))
                    {
                        field.ErrorMessage = "SerialNumber must be positive values";
                    }
                    else if (field.Value.Count <= 9 && field.Value.Count > 1 && field.Value[0] == 0 && field.Value[1] < 0x80)
                    {
                        field.ErrorMessage = "Invalid SerialNumber Field: Received leading extra 0";
                    }
                }
            }
        }
        /// <summary>
        /// Compares the decoded OID text with the fixed expected OID; ReceivedOID plays no part
        /// here.
        /// </summary>
        public void VerifySignature(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "1.2.840.10045.4.3.2")
                    field.ErrorMessage = "Invalid Signature, received " + field.DecodedData + ", Expected 1.2.840.10045.4.3.2";
            }
        }
        /// <summary>
        /// The OID message is assigned and the length message appended, so both can appear in one
        /// ErrorMessage.
        /// </summary>
        public void VerifyIssuer(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid Issuer, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                if (field.Value.Count != 7)
                    field.ErrorMessage += string.Format("Invalid Issuer, received {0}, Expected 7bytes, PTMC-  (two arbitrary alpha-numeric characters).", field.Value.Count);
            }
        }
        public void VerifyValiditynotBefore(CertificateFieldElement field)
        {
            // Expected length depends on the encoding: 13 value bytes for the PRINTABLE-typed
            // time, 15 for GeneralizedTime.
            if (field.DataType == CertificateAsn1Type.ASN1_PRINTABLE)//UTCTime
            {
                if (field.Value.Count != 13)
                    field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} bytes, Expected 13bytes", field.Value.Count);
                // Only the text before the first space (or '#') is parsed. If the decoded text
                // holds a date and a time separated by a space, only the date part is kept.
                // Convert.ToDateTime uses the current culture, and a FormatException reaches the
                // parse's catch.
                var mvStrValue = field.DecodedData.Replace(' ', '#');
                string[] mvParts = mvStrValue.Split('#');
                if (mvParts.Length > 0)
                {
                    iDateTimeStart = Convert.ToDateTime(mvParts[0]);
                }
            }
            else if (field.DataType == CertificateAsn1Type.ASN1_GENERALIZEDTIME)
            {
                if (field.Value.Count != 15)
                    field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} bytes, Expected 15bytes", field.Value.Count);
                var mvStrValue = field.DecodedData.Replace(' ', '#');
                string[] mvParts = mvStrValue.Split('#');
                if (mvParts.Length > 0)
                {
                    iDateTimeStart = Convert.ToDateTime(mvParts[0]);
                }
            }
            else
            {
                field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} format, Supported UTC/Generalize Format", field.DataType);
            }
        }
        /// <summary>
        /// The DateTime.Now start value only applies until a time is parsed below.
        /// </summary>
        public void VerifyValiditynotAfter(CertificateFieldElement field)
        {
            DateTime iDateTimeAfter = DateTime.Now;
            if (field.DataType == CertificateAsn1Type.ASN1_PRINTABLE)//UTCTime
            {
                if (field.Value.Count != 13)
                    field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} bytes, Expected 13bytes", field.Value.Count);
                var mvStrValue = field.DecodedData.Replace(' ', '#');
                string[] mvParts = mvStrValue.Split('#');
                if (mvParts.Length > 0)
                {
                    iDateTimeAfter = Convert.ToDateTime(mvParts[0]);
                    // The comparison uses the start date stored by VerifyValiditynotBefore. Equal
                    // or earlier values fail; any positive TotalDays passes, and with date-only
                    // text that means the next calendar day or later.
                    if ((iDateTimeAfter - iDateTimeStart).TotalDays <= 0)
                    {
                        field.ErrorMessage = "Invalid validity.notAfter, received " + field.DecodedData + " bytes, Expected minimum 1 day after ValiditynotBefore";
                        return;
                    }
                }
            }
            else if (field.DataType == CertificateAsn1Type.ASN1_GENERALIZEDTIME)
            {
                if (field.Value.Count != 15)
                    field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} bytes, Expected 15bytes", field.Value.Count);
                var mvStrValue = field.DecodedData.Replace(' ', '#');
                string[] mvParts = mvStrValue.Split('#');
                if (mvParts.Length > 0)
                {
                    iDateTimeAfter = Convert.ToDateTime(mvParts[0]);
                    if ((iDateTimeAfter - iDateTimeStart).TotalDays <= 0)
                    {
                        field.ErrorMessage = "Invalid validity.notAfter, received " + field.DecodedData + " bytes, Expected minimum 1 day after ValiditynotBefore";
                        return;
                    }
                }
            }
            else
            {
                field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} format, Supported UTC/Generalize Format", field.DataType);
            }
        }
        public void VerifySubject(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value?.Count > 7)
                    field.ErrorMessage = string.Format("Invalid Subject, received {0}, Expected 7bytes string PTMC- + (2 alpha-numeric characters)", field.Value.Count);
                else if (field.Value == null)
                    field.ErrorMessage = "Invalid Subject, received Values is too short, Expected 7bytes string PTMC- + (2 alpha-numeric characters)";
                else if (field.Value.Count <= 0)
                    field.ErrorMessage = "Invalid Subject, received Values is too short, Expected 7bytes string PTMC- + (2 alpha-numeric characters)";
            }
        }
        /// <summary>
        /// The OID mismatch message is assigned and the length messages appended. Counts of 7 to 35
        /// need a dash (0x2D) at index 6, or at index 7 when the first byte is 0x00. A count of 37
        /// needs a leading 0x00, and counts 6, 36 and above 37 fail.
        /// </summary>
        public void VerifySubjectAttribute1(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid subject.attribute1, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                if (field.Value?.Count < 6)
                    field.ErrorMessage += string.Format("Invalid subject.attribute1, received {0}, Expected minimum 6 bytes string 00+PTMC+ - + (upto 28 arbitrary characters)", field.Value.Count);
                else if (field.Value == null)
                    field.ErrorMessage += "Invalid subject.attribute1, received Values is too short, Expected minimum 6 bytes string 00+PTMC+ - + (upto 28 arbitrary characters)";
                else if (field.Value.Count <= 0)
                    field.ErrorMessage += "Invalid subject.attribute1, received Values is too short, Expected minimum 6 bytes string 00+PTMC+ - + (upto 28 arbitrary characters)";
                else if (field.Value.Count > 6 && field.Value.Count < 36)
                {
                    int iPos = 6;
                    // For example, a 12-byte value starting with 0x00 must have the dash at index
                    // 7; without the leading zero, at index 6.
                    if (field.Value[0] == 0 && field.Value.Count > 7) iPos = 7;
                    if (field.Value[iPos] != 45)//2D
                        field.ErrorMessage += string.Format("Invalid subject.attribute1, received {0} bytes, Expected after 6th byte dash, Eg: 00+PTMC+ - + (upto 28 arbitrary characters)", field.Value.Count);
                }
                else if (field.Value.Count == 37)
                {
                    if (field.Value[0] != 0)
                        field.ErrorMessage += string.Format("Invalid subject.attribute1, received {0} bytes, Expected after 6th byte dash, Eg: 00+PTMC+ - + (upto 28 arbitrary characters)", field.Value.Count);
                }
                else
                {
                    field.ErrorMessage += string.Format("Invalid subject.attribute1, received {0} bytes, Expected after 6th byte dash, Eg: 00+PTMC+ - + (upto 28 arbitrary characters)", field.Value.Count);
                }
            }
        }
        /// <summary>
        /// Accepts from 1 to 32 value bytes, after the OID check.
        /// </summary>
        public void VerifySubjectAttribute2(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid subject.attribute2, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                if (field.Value?.Count > 32)
                    field.ErrorMessage += string.Format("Invalid subject.attribute2, received {0}, Expected upto 32 arbitrary bytes ", field.Value.Count);
                else if (field.Value == null)
                    field.ErrorMessage += "Invalid subject.attribute2, received Values is too short, Expected upto 32 arbitrary bytes";
                else if (field.Value.Count <= 0)
                    field.ErrorMessage += "Invalid subject.attribute2, received Values is too short, Expected upto 32 arbitrary bytes";
            }
        }
        /// <summary>
        /// Same 1-to-32-byte rule as attribute2.
        /// </summary>
        public void VerifySubjectAttribute3(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid subject.attribute3, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                if (field.Value?.Count > 32)
                    field.ErrorMessage += string.Format("Invalid subject.attribute3, received {0}, Expected upto 32 arbitrary bytes ", field.Value.Count);
                else if (field.Value == null)
                    field.ErrorMessage += "Invalid subject.attribute2, received Values is too short, Expected upto 32 arbitrary bytes";
                else if (field.Value.Count <= 0)
                    field.ErrorMessage += "Invalid subject.attribute2, received Values is too short, Expected upto 32 arbitrary bytes";
            }
        }
        /// <summary>
        /// Exact text match of the first public-key algorithm OID.
        /// </summary>
        public void VerifysubjectPublicKeyInfo1(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "1.2.840.10045.2.1")
                    field.ErrorMessage = "Invalid subjectPublicKeyInfo.algorithm, received " + field.DecodedData + ", Expected 1.2.840.10045.2.1";
            }
        }
        /// <summary>
        /// Exact text match of the second public-key algorithm OID.
        /// </summary>
        public void VerifysubjectPublicKeyInfo2(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "1.2.840.10045.3.1.7")
                    field.ErrorMessage = "Invalid subjectPublicKeyInfo.algorithm, received " + field.DecodedData + ", Expected 1.2.840.10045.3.1.7";
            }
        }
        /// <summary>
        /// The BIT STRING payload starts with its unused-bits byte, so a 33-byte compressed point
        /// gives 34 bytes and a 65-byte uncompressed point gives 66. A leading 0x00 is skipped to
        /// reach the point's prefix byte.
        /// </summary>
        public void VerifysubjectPublicKeyInfosubjectPublicKey(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 34)//compressed EC
                {
                    int start = field.Value[0];
                    if (start == 0)
                        start = field.Value[1];
                    // Compressed points must start with 0x02 or 0x03; uncompressed points, below,
                    // with 0x04.
                    if (start != 0x02 && start != 0x03)
                        field.ErrorMessage = string.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm,Received {0} " +
                            " In compressed EC point case frst bytes has to start at 0x02 or 0x03", start);
                }
                else if (field.Value.Count == 66)//uncompressed EC
                {
                    int start = field.Value[0];
                    if (start == 0)
                        start = field.Value[1];
                    if (start != 0x04)
                        field.ErrorMessage = string.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm,Received {0} " +
                            " In Uncompressed EC point case frst bytes has to start at 0x04.", start);
                }
                else
                    field.ErrorMessage = string.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm, received {0} bytes, Expected CompressedEC: 33bytes, UnCompressedEC: 65bytes, ", field.Value.Count);
            }
        }
        /// <summary>
        /// Exact text match of the extension OID.
        /// </summary>
        public void VerifyExtensions1(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "2.23.148.1.2")
                    field.ErrorMessage = "Invalid Extensions.1, received " + field.DecodedData + ", Expected 2.23.148.1.2";
            }
        }
        /// <summary>
        /// Needs exactly one byte equal to 0xFF, the DER encoding of TRUE.
        /// </summary>
        public void VerifyExtensions1Critical(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 1)
                {
                    if (field.Value[0] != 255)
                        field.ErrorMessage = "Invalid Extensions.1.Critical, received " + field.DecodedData + ", Expected True (0xFF)";
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.1.Critical, received {0} bytes, Expected 1byte True (0xFF)", field.Value.Count);
            }
        }
        public void VerifyExtensions1extnValueCA(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 1)
                {
                    if (field.Value[0] != 255)
                        field.ErrorMessage = "Invalid Extensions.1.extnValue.CA, received " + field.DecodedData + ", Expected True (0xFF)";
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue.CA, received {0} bytes, Expected 1byte True (0xFF)", field.Value.Count);
            }
        }
        /// <summary>
        /// Accepts 1 to 9 bytes, or exactly 10 when the first byte is 0x00. For example, 0 bytes
        /// fails and 10 bytes starting 0x00 passes.
        /// </summary>
        public void VerifyExtensions1extnValue(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count <= 0 || field.Value.Count > 9)
                {
                    if (field.Value.Count > 0 && field.Value[0] == 0)
                    {
                        if (field.Value.Count != 10)
                            field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue, received {0} bytes, Expected minimum 1-byte and Maximum 9-bytes", field.Value.Count);
                    }
                    else
                        field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue, received {0} bytes, Expected minimum 1-byte and Maximum 9-bytes", field.Value.Count);
                }
            }
        }
        public void VerifySignatureAlgorithm(CertificateFieldElement field)
        {
            if (field != null)
            {
                // Relies on slot 2 already holding the tbsCertificate signature OID, which
                // DecodeData fills much earlier in the same parse.
                if (field.ReceivedOID != certificateFields[2].DecodedData)
                {
                    field.ErrorMessage = "Invalid SignatureAlgorithm w.r.t tbsCertificate, received " + field.ReceivedOID + " bytes, Expected " + certificateFields[2].ReceivedOID + " as like tbsCertificate ";
                }
            }
        }
        /// <summary>
        /// Overwrites any earlier message on the slot and names the field by its enum text.
        /// </summary>
        public void updateErrorWhileReading(CertificateFieldElement field)
        {
            field.ErrorMessage = string.Format("Invalid {0}, Error occured while reading Certificate", field.FieldName);
        }
    }
}
