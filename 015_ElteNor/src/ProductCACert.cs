/*
 * Parses a certificate held as a byte list, checks its leaf values against a fixed profile, and
 * rebuilds the certificate as PEM text. UpdateCertificateFields is the entry point. It resets
 * state, hashes the raw bytes with SHA-256 and walks every element with BRIVATRAAuthASN1Decoder,
 * queuing the primitive ones; DecodeData then dequeues them in certificate order into the 17
 * templates built by ResetProductCertificate. Each template filled through UpdateFileds is checked
 * by VerifyField, which writes problems to that field's ErrorMessage, while failures of the whole
 * parse go to this class's ErrorMessage. ASN1Parser is a shared cursor that
 * GetCertificateFieldElement reads and GetExpectedAN1Parser moves, so the call order used here
 * matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AppFrameWork;
using TelbeTix;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ElteNor
{
    /// <summary>
    /// An instance can be reused for several certificates. Each UpdateCertificateFields call
    /// replaces every public list with a new one, so references to the old lists keep the previous
    /// certificate's data.
    /// </summary>
    public class ProductCACert
    {
        /// <summary>
        /// Set to the caller's list itself rather than a copy, so the caller's later changes to
        /// that list show up here and in every later re-parse that reads m_RawData.
        /// </summary>
        public List<byte>                           m_RawData = null;
        /// <summary>
        /// Holds the 32-byte SHA-256 digest of the whole input. It stays empty when the 0x30 0x82
        /// header check fails or the list is empty.
        /// </summary>
        public List<byte>                           m_HashData = null;
        /// <summary>
        /// Holds the raw bytes of the first element the decoder stops on after one MoveNext from
        /// offset 0. It is read once, before the field walk begins.
        /// </summary>
        public List<byte>                           tbsCertificate = null;
        /// <summary>
        /// Built at the very end of DecodeData from two elements. It stays empty whenever
        /// DecodeData returns early on a type mismatch or throws.
        /// </summary>
        public List<byte>                           signature = null;
        /// <summary>
        /// Holds 17 templates whose index positions are fixed by ResetProductCertificate.
        /// DecodeData, UpdateFileds and VerifySignatureAlgorithm all address entries by these
        /// numbers.
        /// </summary>
        public List<CertificateFieldElement>        certificateFields = null;
        /// <summary>
        /// Receives the PEM text from UpdateCertificate. It stays empty when any earlier step
        /// throws.
        /// </summary>
        public StringBuilder                        ProductCertificateFile = null;
 
        /// <summary>
        /// Acts as a shared cursor. UpdateCertificateFields and GetExpectedAN1Parser each replace
        /// it with a fresh decoder, and GetCertificateFieldElement copies data from wherever it
        /// currently stands.
        /// </summary>
        private BRIVATRAAuthASN1Decoder                  ASN1Parser = null;
        /// <summary>
        /// Together with iByteStopInd, tracks running byte positions for the labels of child
        /// QIMsgElements. Both start at the caller's iByteStartIndex and advance only inside
        /// UpdateFileds when a message element is supplied.
        /// </summary>
        private int                                 iByteStartInd = 0;
        private int                                 iByteStopInd = 0;
        /// <summary>
        /// Reports failures of the whole parse: a bad header or an exception message. Checks on
        /// individual values go to each field's own ErrorMessage, so an empty string here does not
        /// mean every field passed.
        /// </summary>
        public string ErrorMessage = "";

        /// <summary>
        /// Written only by VerifyValiditynotBefore and read by VerifyValiditynotAfter.
        /// ResetProductCertificate does not clear it, so it keeps the last notBefore that was
        /// verified, or DateTime.MinValue before any.
        /// </summary>
        private DateTime                            iDateTimeStart = DateTime.MinValue;
        /// <summary>
        /// Holds the primitive elements in document order, filled by the walk in
        /// UpdateCertificateFields and drained by DecodeData.
        /// </summary>
        private Queue<CertificateFieldElement>      certificates = null;
        /// <summary>
        /// Calls ResetProductCertificate so that every list is non-null before the first
        /// UpdateCertificateFields call.
        /// </summary>
        public ProductCACert()
        {
            ResetProductCertificate();
        }

        #region ProductCACert
        /// <summary>
        /// Rebuilds the 17 field templates in the exact order DecodeData addresses them: index 0 is
        /// Version, and so on up to index 16, signature_Value. Inserting or reordering a template
        /// shifts every hard-coded index in DecodeData and VerifySignatureAlgorithm. The OID set on
        /// each template is the expected value that the Verify methods compare against.
        /// </summary>
        public void ResetProductCertificate()
        {
            ErrorMessage = "";
            certificates = new Queue<CertificateFieldElement>();
            m_RawData = new List<byte>();
            m_HashData = new List<byte>();
            tbsCertificate = new List<byte>();
            signature = new List<byte>();
            ProductCertificateFile = new StringBuilder();
            certificateFields = new List<CertificateFieldElement>();
            CertificateFieldElement certificateField1 = new CertificateFieldElement();
            certificateField1.FieldName = MsgDecodedEnum.Version;
            certificateField1.DataType = CertificateAsn1Type.INTEGER;
            certificateFields.Add(certificateField1);

            CertificateFieldElement certificateField2 = new CertificateFieldElement();
            certificateField2.FieldName = MsgDecodedEnum.serialNumber;
            certificateField2.DataType = CertificateAsn1Type.INTEGER;
            certificateFields.Add(certificateField2);

            CertificateFieldElement certificateField3 = new CertificateFieldElement();
            certificateField3.FieldName = MsgDecodedEnum.signature;
            certificateField3.OID = "1.2.840.10045.4.3.2";
            certificateField3.DataType = CertificateAsn1Type.OBJECT_IDENTIFIER;
            certificateFields.Add(certificateField3);

            CertificateFieldElement certificateField4 = new CertificateFieldElement();
            certificateField4.FieldName = MsgDecodedEnum.issuer;
            certificateField4.OID = "2.5.4.3";
            certificateField4.DataType = CertificateAsn1Type.PrintableString;
            certificateFields.Add(certificateField4);

            CertificateFieldElement certificateField5 = new CertificateFieldElement();
            certificateField5.FieldName = MsgDecodedEnum.validity_notBefore;
            certificateField5.DataType = CertificateAsn1Type.GeneralizedTime;
            certificateFields.Add(certificateField5);

            CertificateFieldElement certificateField6 = new CertificateFieldElement();
            certificateField6.FieldName = MsgDecodedEnum.validity_notAfter;
            certificateField6.DataType = CertificateAsn1Type.GeneralizedTime;
            certificateFields.Add(certificateField6);

            CertificateFieldElement certificateField7 = new CertificateFieldElement();
            certificateField7.FieldName = MsgDecodedEnum.subject_attribute1;
            certificateField7.OID = "2.5.4.3";
            certificateField7.DataType = CertificateAsn1Type.PrintableString;
            certificateFields.Add(certificateField7);

            CertificateFieldElement certificateField8 = new CertificateFieldElement();
            certificateField8.FieldName = MsgDecodedEnum.subject_attribute2;
            certificateField8.OID = "2.5.4.92";
            // ReceivedOID is preset equal to OID. The OID comparison in VerifySubjectAttribute2
            // therefore passes unless DecodeData overwrites ReceivedOID with what was actually
            // read.
            certificateField8.ReceivedOID = "2.5.4.92";
            certificateField8.DataType = CertificateAsn1Type.OCTET_STRING;
            certificateFields.Add(certificateField8);

            CertificateFieldElement certificateField9 = new CertificateFieldElement();
            certificateField9.FieldName = MsgDecodedEnum.subject_attribute3;
            certificateField9.OID = "0.9.2342.19200300.100.1.1";
            certificateField9.ReceivedOID = "0.9.2342.19200300.100.1.1";
            certificateField9.DataType = CertificateAsn1Type.PrintableString;
            certificateFields.Add(certificateField9);

            CertificateFieldElement certificateField10 = new CertificateFieldElement();
            certificateField10.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_algorithm;
            certificateField10.OID = "1.2.840.10045.2.1";
            certificateField10.DataType = CertificateAsn1Type.OBJECT_IDENTIFIER;
            certificateFields.Add(certificateField10);

            CertificateFieldElement certificateField11 = new CertificateFieldElement();
            certificateField11.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1;
            certificateField11.OID = "1.2.840.10045.3.1.7";
            certificateField11.DataType = CertificateAsn1Type.OBJECT_IDENTIFIER;
            certificateFields.Add(certificateField11);

            CertificateFieldElement certificateField12 = new CertificateFieldElement();
            certificateField12.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey;
            certificateField12.DataType = CertificateAsn1Type.BIT_STRING;
            certificateFields.Add(certificateField12);


            CertificateFieldElement certificateField13 = new CertificateFieldElement();
            certificateField13.FieldName = MsgDecodedEnum.Extension_1;
            certificateField13.OID = "2.23.148.1.2";
            certificateField13.DataType = CertificateAsn1Type.OBJECT_IDENTIFIER;
            certificateFields.Add(certificateField13);

            CertificateFieldElement certificateField14 = new CertificateFieldElement();
            certificateField14.FieldName = MsgDecodedEnum.Extensions_1_critical;
            certificateField14.DataType = CertificateAsn1Type.BOOLEAN;
            certificateFields.Add(certificateField14);

            CertificateFieldElement certificateField15 = new CertificateFieldElement();
            certificateField15.FieldName = MsgDecodedEnum.Extensions_1_extnValue;
            certificateField15.DataType = CertificateAsn1Type.OCTET_STRING;
            certificateFields.Add(certificateField15);

            CertificateFieldElement certificateField16 = new CertificateFieldElement();
            certificateField16.FieldName = MsgDecodedEnum.signature_algorithm;
            certificateField16.OID = "1.2.840.10045.4.3.2";
            certificateField16.DataType = CertificateAsn1Type.BIT_STRING;
            certificateFields.Add(certificateField16);

            CertificateFieldElement certificateField17 = new CertificateFieldElement();
            certificateField17.FieldName = MsgDecodedEnum.signature_Value;
            // No case in VerifyField matches signature_Value, so this field is filled but never
            // checked.
            certificateField17.DataType = CertificateAsn1Type.INTEGER;
            certificateFields.Add(certificateField17);

        }
        /// <summary>
        /// Runs the whole pipeline: reset, header check, hash, element walk, DecodeData, then
        /// UpdateCertificate. When authMsgele is given, each decoded field is also appended to it
        /// as a child element. iByteStartIndex only offsets the byte-range labels on those
        /// children, not where parsing starts in ProductCert.
        /// </summary>
        public void UpdateCertificateFields(List<byte> ProductCert, QIMsgElement authMsgele = null, int iByteStartIndex = 0, bool isQi2 = false)
        {
            ResetProductCertificate();
            this.m_RawData = ProductCert;
            try
            {
                // The certificate must open with 0x30 (SEQUENCE) followed by 0x82 (a long-form
                // length held in the next two bytes). Both bytes are read before the count check
                // on the next line. A list shorter than two bytes therefore throws, and the
                // catch below records the exception message in ErrorMessage.
                if (m_RawData[0] == 0x30 && m_RawData[1] == 0x82)
                {
                    if (ProductCert.Count > 0)
                    {
                        // Start and stop begin equal. UpdateFileds widens the stop position by
                        // each field's payload length before it builds a label.
                        iByteStartInd = iByteStartIndex;
                        iByteStopInd = iByteStartIndex;

                        // The digest covers every byte of the input list, including any bytes
                        // after the certificate's own encoded length.
                        SHA256 _hashSHA256 = SHA256.Create();
                        this.m_HashData.AddRange(_hashSHA256.ComputeHash(this.m_RawData.ToArray()));

                        #region UpdateDecodedData
                        // This first decoder is used only to capture the first element's raw
                        // bytes. A second decoder then starts again from offset 0, so the walk
                        // below also visits that first element.
                        ASN1Parser = new BRIVATRAAuthASN1Decoder(this.m_RawData.ToArray(), 0);
                        ASN1Parser.MoveNext();
                        tbsCertificate = ASN1Parser.GetTagRawData().ToList();
                        ASN1Parser = new BRIVATRAAuthASN1Decoder(this.m_RawData.ToArray(), 0);
                        ASN1Parser.MoveNext();

                        do
                        {
                            // Only these eight primitive tag names are queued. Every other
                            // element, such as SEQUENCE, SET or context-specific tags, is skipped,
                            // which leaves a flat list of leaf values in document order. The
                            // do-while tests the current element before advancing, so the element
                            // reached by the MoveNext above is included.
                            if (ASN1Parser.TagName == CertificateAsn1Type.INTEGER.ToString() ||
                                ASN1Parser.TagName == CertificateAsn1Type.OBJECT_IDENTIFIER.ToString() ||
                                ASN1Parser.TagName == CertificateAsn1Type.GeneralizedTime.ToString() ||
                                ASN1Parser.TagName == CertificateAsn1Type.UTCTIME.ToString() ||
                                ASN1Parser.TagName == CertificateAsn1Type.PrintableString.ToString() ||
                                ASN1Parser.TagName == CertificateAsn1Type.OCTET_STRING.ToString() ||
                                ASN1Parser.TagName == CertificateAsn1Type.BIT_STRING.ToString() ||
                                ASN1Parser.TagName == CertificateAsn1Type.BOOLEAN.ToString())
                            {
                                CertificateAsn1Type tagName;
                                // The tag name has just been matched against these enum names, so
                                // the parse always succeeds. GetCertificateFieldElement then reads
                                // the element at the cursor's current position.
                                Enum.TryParse<CertificateAsn1Type>(ASN1Parser.TagName, out tagName);
                                certificates.Enqueue(GetCertificateFieldElement(tagName));
                            }
                        } while (ASN1Parser.MoveNext());

                        // DecodeData reports field problems only through the fields and returns
                        // normally, so UpdateCertificate still runs after an early return. If
                        // DecodeData throws, for example from Dequeue on an empty queue, the catch
                        // skips UpdateCertificate and ProductCertificateFile stays empty.
                        DecodeData(authMsgele);
                        UpdateCertificate();
                        #endregion
                    }
                }
                else
                {
                    // On this path nothing is hashed, queued or decoded, so every field template
                    // stays unfilled and unverified.
                    ErrorMessage = String.Format("Invalid Manufacturer Certificte, Expected First byte is 0x30 and second one 0x82");
                }

            }
            catch (Exception ex)
            {
                // Exceptions from indexing, decoding, Dequeue, date conversion or X509Certificate2
                // all end up here. Fields filled before the throw keep their data and their check
                // results.
                ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Consumes the queue in a fixed order that mirrors the certificate layout. Each step
        /// dequeues one or two elements, checks their types, and either fills a template through
        /// UpdateFileds or flags that template and returns, which leaves all later templates
        /// unfilled. Queue.Dequeue throws on an empty queue. Without the optional subject
        /// attributes, 19 elements are consumed; with both present, 23 are.
        /// </summary>
        public void DecodeData(QIMsgElement authMsgele)
        {
            // With 13 or fewer queued elements the method does nothing. No field is filled and no
            // error is set anywhere.
            if (certificates.Count > 13)
            {
                //tbsCertificate.version
                #region version: v3 (2)
                CertificateFieldElement r = certificates.Dequeue();
                if (r.DataType != CertificateAsn1Type.INTEGER)
                {
                    // Each mismatch flags only the template for the expected field and stops. The
                    // remaining queued elements are left unconsumed.
                    updateErrorWhileReading(certificateFields[0]);
                    return;
                }
                else
                {
                    UpdateFileds(0, authMsgele, r);
                }
                #endregion

                //tbsCertificate.serialNumber: { received certificate serialNumber}(validate as char[18]  with leading zero )
                r = certificates.Dequeue();
                if (r.DataType != CertificateAsn1Type.INTEGER)
                {
                    updateErrorWhileReading(certificateFields[1]);
                    return;
                }
                else
                {
                    UpdateFileds(1, authMsgele, r);
                }

                // tbsCertificate.signature.algorithm: " OID Value for myCurveName (1 2 840 10045 4 3 2)
                r = certificates.Dequeue();
                if (r.DataType != CertificateAsn1Type.OBJECT_IDENTIFIER)
                {
                    updateErrorWhileReading(certificateFields[2]);
                    return;
                }
                else
                {
                    // ReceivedOID must be set before UpdateFileds, because UpdateFileds runs
                    // VerifyField at once and the OID checks read ReceivedOID.
                    certificateFields[2].ReceivedOID = r.DecodedData;
                    UpdateFileds(2, authMsgele, r);
                }

                // tbsCertificate.issuer: PTMC 

                CertificateFieldElement s = certificates.Dequeue();
                // For the issuer the queue holds an OID element followed by its string value. The
                // error fires only when the first is an OID and the second is not a
                // PrintableString; in every other combination the second element is stored as the
                // issuer value.
                r = certificates.Dequeue();
                if (s.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER && r.DataType != CertificateAsn1Type.PrintableString)
                {
                    updateErrorWhileReading(certificateFields[3]);
                    return;
                }
                else
                {
                    certificateFields[3].ReceivedOID = s.DecodedData;
                    UpdateFileds(3, authMsgele, r);
                }

                //tbsCertificate.validity.notBefore
                r = certificates.Dequeue();
                if (r.DataType != CertificateAsn1Type.UTCTIME && r.DataType != CertificateAsn1Type.GeneralizedTime)
                {
                    updateErrorWhileReading(certificateFields[4]);
                    return;
                }
                else
                {
                    // The template's DataType is overwritten with the received time type so that
                    // VerifyValiditynotBefore picks the matching length rule: 13 bytes for UTCTIME
                    // or 15 for GeneralizedTime.
                    certificateFields[4].DataType = r.DataType;
                    UpdateFileds(4, authMsgele, r);
                }
                //tbsCertificate.validity.notAfter: minimum 1 day after notBefore
                r = certificates.Dequeue();
                if (r.DataType != CertificateAsn1Type.UTCTIME && r.DataType != CertificateAsn1Type.GeneralizedTime)
                {
                    updateErrorWhileReading(certificateFields[5]);
                    return;
                }
                else
                {
                    certificateFields[5].DataType = r.DataType;
                    // Index 4 must be processed before this one, because the notAfter check
                    // measures against the iDateTimeStart that the notBefore check stored.
                    UpdateFileds(5, authMsgele, r);
                }

                // tbsCertificate.subject: PTMC - (2 alpha-numeric characters)


                s = certificates.Dequeue();
                // Uses the same OID-then-value pairing and error condition as the issuer, but
                // targets index 6.
                r = certificates.Dequeue();

                if (s.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER && r.DataType != CertificateAsn1Type.PrintableString)
                {
                    updateErrorWhileReading(certificateFields[6]);
                    return;
                }
                else
                {
                    certificateFields[6].ReceivedOID = s.DecodedData;
                    UpdateFileds(6, authMsgele, r);
                }

                //tbsCertificate.subject.attribute1: 2.5.4.92
                //UID: 00+PTMC+ - + (upto 28 arbitrary characters)
                r = certificates.Dequeue();
                // The optional subject attributes work as a sliding pair. When a pair matches (OID
                // then OCTET_STRING for index 7, or OID then PrintableString for index 8), that
                // template is filled and the next pair is read. When it does not match, the same
                // pair falls through to the next test, and a pair that matches neither reaches the
                // public-key algorithm check below. Templates for absent attributes are never
                // filled or verified.
                s = certificates.Dequeue();
                if (r.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER && s.DataType == CertificateAsn1Type.OCTET_STRING)
                {
                    certificateFields[7].ReceivedOID = r.DecodedData;
                    UpdateFileds(7, authMsgele, s);
                    r = certificates.Dequeue();
                    s = certificates.Dequeue();
                }

                //tbsCertificate.subject.attribute2: " OID Value for id-uid(Attribute Type: 0 9 2342 19200300 100 1 1)
                //UID: UID: Upto 32 arbitrary bytes
                if (r.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER && s.DataType == CertificateAsn1Type.PrintableString)
                {
                    certificateFields[8].ReceivedOID = r.DecodedData;
                    UpdateFileds(8, authMsgele, s);
                    r = certificates.Dequeue();
                    s = certificates.Dequeue();
                }

                // tbsCertificate.subjectPublicKeyInfo.algorithm.algorithm: 1.2.840.10045.2.1
                //tbsCertificate.subjectPublicKeyInfo.algorithm.parameters: 1.2.840.10045.3.1.7
                if (r.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER && s.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER)
                {
                    // This pair must be two OIDs: the algorithm goes to index 9 and its parameter
                    // to index 10. Any other pairing flags index 9 and stops.
                    certificateFields[9].ReceivedOID = r.DecodedData;
                    UpdateFileds(9, authMsgele, r);

                    certificateFields[10].ReceivedOID = s.DecodedData;
                    UpdateFileds(10, authMsgele, s);
                }
                else
                {
                    updateErrorWhileReading(certificateFields[9]);
                    return;
                }

                //tbsCertificate.subjectPublicKeyInfo.subjectPublicKey
                r = certificates.Dequeue();
                if (r.DataType != CertificateAsn1Type.BIT_STRING)
                {
                    updateErrorWhileReading(certificateFields[11]);
                    return;
                }
                else
                {
                    UpdateFileds(11, authMsgele, r);

                }

                //tbsCertificate.subjectPublicKeyInfo.extensions.1.extnID: 2.23.148.1.2
                //tbsCertificate.subjectPublicKeyInfo.extensions.1.critical: true
                //tbsCertificate.subjectPublicKeyInfo.extensions.1.extnValue
                List<byte> context = GetExpectedContaxtAN1Parser(1);
                // The context list holds the raw bytes of every CONTEXT_SPECIFIC element after the
                // first, joined together. Its first byte must be 0xa3.
                r = certificates.Dequeue();
                // Because of the short-circuit, context[0] is read only when r is an OID. An empty
                // context list then throws ArgumentOutOfRangeException instead of flagging index
                // 12.
                if (r.DataType != CertificateAsn1Type.OBJECT_IDENTIFIER || context[0] != 0xa3)
                {
                    updateErrorWhileReading(certificateFields[12]);
                    return;
                }
                else
                {
                    certificateFields[12].ReceivedOID = r.DecodedData;
                    UpdateFileds(12, authMsgele, r);
                }

                r = certificates.Dequeue();
                if (r.DataType != CertificateAsn1Type.BOOLEAN)
                {
                    updateErrorWhileReading(certificateFields[13]);
                    return;
                }
                else
                {
                    UpdateFileds(13, authMsgele, r);
                }

                r = certificates.Dequeue();
                // Two OCTET_STRING elements must follow in a row. Only the first one's data is
                // stored in index 14, and the second is dequeued and discarded.
                s = certificates.Dequeue();
                if (r.DataType != CertificateAsn1Type.OCTET_STRING || s.DataType != CertificateAsn1Type.OCTET_STRING)
                {
                    updateErrorWhileReading(certificateFields[14]);
                    return;
                }
                else
                {
                    UpdateFileds(14, authMsgele, r);
                }

                // 0.signatureAlgorithm: 1 2 840 10045 4 3 2
                r = certificates.Dequeue();
                if (r.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER)
                {
                    // Set before UpdateFileds because VerifySignatureAlgorithm, run inside it,
                    // compares this ReceivedOID with the DecodedData stored at index 2 earlier.
                    certificateFields[15].ReceivedOID = r.DecodedData;
                    UpdateFileds(15, authMsgele, r);
                }
                else
                {
                    updateErrorWhileReading(certificateFields[15]);
                    return;
                }
                //1.signatureValue**
                s = certificates.Dequeue();
                // The element dequeued first goes to s and the next one to r. Only r, which must
                // be an INTEGER, is stored at index 16.
                r = certificates.Dequeue();
                if (r.DataType == CertificateAsn1Type.INTEGER && s.DataType == CertificateAsn1Type.BYTE_Array)
                {
                    UpdateFileds(16, authMsgele, r);
                }
                else
                {
                    updateErrorWhileReading(certificateFields[16]);
                    return;
                }

                // Moves the shared cursor onto the fourth OCTET_STRING in the whole certificate,
                // since the first three matches are skipped. Its raw bytes start the signature
                // list.
                GetExpectedAN1Parser(CertificateAsn1Type.OCTET_STRING, 3);
                signature = ASN1Parser.GetTagRawData().ToList();

                // After two more steps, the raw bytes of the element at that position are
                // appended, so signature holds two elements' raw data back to back.
                ASN1Parser.MoveNext();
                ASN1Parser.MoveNext();
                signature.AddRange(ASN1Parser.GetTagRawData().ToList());
            }
        }

        #endregion

        #region ANS1Parser
        /// <summary>
        /// Rebuilds ASN1Parser from offset 0 and advances it until it stands on the wanted element.
        /// The first icount matches are skipped and the loop stops on the next one. If no stopping
        /// element is found, the cursor stays wherever the last MoveNext left it. Any exception
        /// ends the search without a report.
        /// </summary>
        public void GetExpectedAN1Parser(CertificateAsn1Type asn1Type, int icount, string OID = "")
        {
            try
            {
                ASN1Parser = new BRIVATRAAuthASN1Decoder(this.m_RawData.ToArray(), 0);
                ASN1Parser.MoveNext();
                int isetCount = 0;
                bool isOIDMatches = false;
                do
                {
                    if (OID == "")
                    {
                       
                        // A request for either time type matches elements with either of the two
                        // time tag names tested below, so notBefore and notAfter are counted as
                        // one sequence.
                        if (asn1Type == CertificateAsn1Type.UTCTIME || asn1Type == CertificateAsn1Type.GeneralizedTime)
                        {
                            if (ASN1Parser.TagName == CertificateAsn1Type.UTCTime.ToString() || ASN1Parser.TagName == CertificateAsn1Type.GeneralizedTime.ToString())
                            {
                                // Counting trace with icount 3: the first three matches raise
                                // isetCount to 1, 2 and 3, and the fourth match breaks with the
                                // cursor on it.
                                if (isetCount < icount)
                                    isetCount++;
                                else
                                    break;
                            }
                        }
                        else
                        {
                            if (ASN1Parser.TagName == asn1Type.ToString())
                            {
                                if (isetCount < icount)
                                    isetCount++;
                                else
                                    break;
                            }
                        }
                    }
                    else
                    {
                        if (ASN1Parser.TagName == CertificateAsn1Type.OBJECT_IDENTIFIER.ToString())
                        {
                            // OID payloads are decoded to text with AuthASN1Decoder so they can be
                            // compared against the OID argument.
                            AuthASN1Decoder GetterRaw = new AuthASN1Decoder();
                            CertificateAsn1Type tagName;
                            Enum.TryParse<CertificateAsn1Type>(ASN1Parser.TagName, out tagName);
                            string value = GetterRaw.GetDecodedValue(ASN1Parser.GetPayload(), tagName);
                            // The match is a substring test, so the argument also matches any
                            // decoded OID whose text contains it. The first icount matches are
                            // skipped; the next one sets isOIDMatches.
                            if (value.Contains(OID))
                            {
                                if (isetCount < icount)
                                    isetCount++;
                                else
                                    isOIDMatches = true;
                            }
                        }

                        // Once an OID has matched, isetCount already equals icount, so the first
                        // element of asn1Type at or after it stops the loop. When asn1Type is
                        // OBJECT_IDENTIFIER, that is the matching OID element itself.
                        if (isOIDMatches && ASN1Parser.TagName == asn1Type.ToString())
                        {
                            if (isetCount < icount)
                                isetCount++;
                            else
                                break;
                        }
                    }
                } while (ASN1Parser.MoveNext());
                
            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Walks with its own decoder, so the shared ASN1Parser cursor is left untouched. It skips
        /// the first icount context-specific elements and concatenates the raw bytes of all later
        /// ones. For example, with icount 1 and three such elements, the result is the second
        /// element's bytes followed by the third's. It returns an empty list when there are no more
        /// than icount of them.
        /// </summary>
        public List<byte> GetExpectedContaxtAN1Parser(int icount)
        {
            BRIVATRAAuthASN1Decoder GetterRaw = new BRIVATRAAuthASN1Decoder(this.m_RawData.ToArray(), 0);
            List<byte> rawBytes = new List<byte>();
            GetterRaw.MoveNext();
            int isetCount = 0;
            do
            {
                // The test checks whether the tag name contains this text, not whether it equals
                // it.
                if (GetterRaw.TagName.Contains("CONTEXT_SPECIFIC"))
                {
                    if (isetCount < icount)
                        isetCount++;
                    else
                        rawBytes.AddRange(GetterRaw.GetTagRawData());
                }
            } while (GetterRaw.MoveNext());


            return rawBytes;
        }

        /// <summary>
        /// Copies a decoded element into the template at Fieldindex, runs that field's check, and
        /// optionally records it as a child of authMsgele. The element passed in may differ from
        /// the one whose OID was stored, as with issuer and subject, where the value element is
        /// passed.
        /// </summary>
        public void UpdateFileds(int Fieldindex , QIMsgElement authMsgele , CertificateFieldElement certificateField)
        {
            AuthASN1Decoder GetterRaw = new AuthASN1Decoder();
            // AddRange appends rather than replaces. The templates start empty only because
            // ResetProductCertificate builds new ones for each certificate, so calling this twice
            // for one index would double the bytes.
            certificateFields[Fieldindex].TagRawBytes.AddRange(certificateField.TagRawBytes);
            certificateFields[Fieldindex].TotalBytesLength = certificateFields[Fieldindex].TagRawBytes.Count;
            certificateFields[Fieldindex].Value.AddRange(certificateField.Value);
            certificateFields[Fieldindex].TagHeader.AddRange(certificateField.TagHeader);
            certificateFields[Fieldindex].OffSet = certificateField.OffSet;
            certificateFields[Fieldindex].DecodedData = certificateField.DecodedData;
            // The check runs only after all data is copied, and after any ReceivedOID the caller
            // set, since the Verify methods read both.
            VerifyField(certificateFields[Fieldindex]);


            if (authMsgele != null)
            {
                // Label trace: with start and stop at 10 and a 3-byte payload, stop becomes 12 and
                // the label is "B10_B12". Start then moves to 13 and stop to 13, ready for the
                // next field. Only payload bytes are counted, so tag headers do not advance the
                // positions.
                iByteStopInd = iByteStopInd + ( certificateFields[Fieldindex].Value.Count - 1);
                QIMsgElement childEle = new QIMsgElement(certificateFields[Fieldindex].FieldName, -1, -1, certificateFields[Fieldindex].DecodedData, "B" + iByteStartInd.ToString() + "_B" + iByteStopInd, "[7:0]");
                childEle.PayloadBytes.AddRange(certificateFields[Fieldindex].Value);
                iByteStartInd = iByteStartInd + certificateFields[Fieldindex].Value.Count ;
                iByteStopInd++;

                authMsgele.ChildElement.Add(childEle);
            }

        }

        /// <summary>
        /// Snapshots the element under the shared cursor into a new CertificateFieldElement,
        /// filling raw bytes, payload, header, offset, type and decoded text.
        /// </summary>
        public CertificateFieldElement GetCertificateFieldElement(CertificateAsn1Type asn1Type)
        {
            AuthASN1Decoder GetterRaw = new AuthASN1Decoder();
            CertificateFieldElement certificateField = new CertificateFieldElement();
            // The element's data is copied only when Offset plus TagLength is strictly less than
            // the input length. Otherwise an empty element is returned with DataType left at its
            // default, and DecodeData's type checks see that default.
            if (ASN1Parser.Offset + ASN1Parser.TagLength < this.m_RawData.Count)
            {
                certificateField.TagRawBytes.AddRange(ASN1Parser.GetTagRawData());
                certificateField.TotalBytesLength = certificateField.TagRawBytes.Count;
                certificateField.Value.AddRange(ASN1Parser.GetPayload());
                certificateField.TagHeader.AddRange(ASN1Parser.GetHeader());
                certificateField.OffSet = ASN1Parser.Offset;
                certificateField.DataType = asn1Type;
                certificateField.DecodedData = GetterRaw.GetDecodedValue(ASN1Parser.GetPayload(), asn1Type);
            }

            return certificateField;
        }
        #endregion        

        /// <summary>
        /// Builds a PEM block from the parsed certificate. InsertLineBreaks wraps the Base64 text
        /// at 76 characters. X509Certificate2 throws on bytes it cannot parse, and that exception
        /// is recorded in ErrorMessage by the caller's catch, leaving ProductCertificateFile empty.
        /// </summary>
        private void UpdateCertificate()
        {
            X509Certificate2 cert509 = new X509Certificate2(this.m_RawData.ToArray());
            ProductCertificateFile.AppendLine("-----BEGIN CERTIFICATE-----");
            // The Base64 body comes from the bytes X509Certificate2 exports after parsing
            // m_RawData, not from the list directly.
            ProductCertificateFile.AppendLine(Convert.ToBase64String(cert509.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks)); ;
            ProductCertificateFile.AppendLine("-----END CERTIFICATE-----");
        }

        #region Verification of Parsed Fields
        /// <summary>
        /// Chooses a check by FieldName, and each check writes only to the field's ErrorMessage.
        /// Names without a case, such as signature_Value, pass through with no check.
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
                default:
                    break;
            }
        }
        public void VerifyVersion(CertificateFieldElement field)
        {
            {
                if (field != null)
                {
                    // Passes only a single payload byte equal to 2. Any other length, including
                    // zero, sets the "more bytes" message.
                    if (field.Value?.Count == 1)
                    {
                        if (field.Value[0] != 2)
                            field.ErrorMessage = string.Format("Invalid Version, 0x {0}, Expected 0x02=X.509v3", (field.Value));
                    }
                    else
                        field.ErrorMessage = string.Format("Invalid Version more bytes received, Expected 0x02=X.509v3");
                }
            }
        }
        /// <summary>
        /// Allows at most 9 payload bytes, or 10 when the first byte is 0 and the second is not.
        /// For 9 bytes or fewer, a decoded value of "0", any minus sign, or a leading zero byte is
        /// rejected. For example, 10 bytes starting 0x00 0x80 pass, while 10 bytes starting 0x00
        /// 0x00 set the leading-zero message.
        /// </summary>
        public void VerifySerialNumber(CertificateFieldElement field)
        {
            if (field != null)
            {

                if (field.Value?.Count > 9)
                {
                    if (field.Value?.Count == 10)
                    {
                        if (field.Value[0] != 0)
                            field.ErrorMessage = string.Format("SerialNumber Limited to 9bytes, received {0} bytes, Expected 9bytes", field.Value.Count);
                        else if (field.Value[1] == 0)
                            field.ErrorMessage = string.Format("Invalid SerialNumber Field: Received leading extra 0");
                    }
                    else
                        field.ErrorMessage = string.Format("SerialNumber Limited to 9bytes, received {0} bytes, Expected 9bytes", field.Value.Count);
                }
                else
                {
                    // This test reads the decoded text, not the raw bytes, so how a negative value
                    // is detected depends on AuthASN1Decoder writing a minus sign.
                    if (field.DecodedData == "0" || field.DecodedData.Contains("-"))
                    {
                        field.ErrorMessage = String.Format("SerialNumber must be positive values");
                    }
                    else if (field.Value.Count <= 9 && field.Value[0] == 0)
                    {
                        field.ErrorMessage = string.Format("Invalid SerialNumber Field: Received leading extra 0");
                    }

                }
            }
        }
        /// <summary>
        /// Requires an exact string match on the decoded OID text.
        /// </summary>
        public void VerifySignature(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "1.2.840.10045.4.3.2")
                    field.ErrorMessage = "Invalid Signature, received " + field.DecodedData + ", Expected 1.2.840.10045.4.3.2";
            }
        }
        public void VerifyIssuer(CertificateFieldElement field)
        {
            if (field != null)
            {
                // The OID mismatch assigns the message and the length check appends to it, so one
                // field can carry both messages.
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid Issuer, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                // The issuer value must be exactly 7 payload bytes.
                if (field.Value.Count != 7)
                    field.ErrorMessage += string.Format("Invalid Issuer, received {0}, Expected 7bytes, PTMC-  (two arbitrary alpha-numeric characters).", field.Value.Count);
            }
        }
        /// <summary>
        /// Checks the length for the received time type, then parses the text before the first
        /// space with Convert.ToDateTime and stores it for the notAfter check. Convert.ToDateTime
        /// follows the current culture and throws FormatException on text it cannot read, which
        /// UpdateCertificateFields catches.
        /// </summary>
        public void VerifyValiditynotBefore(CertificateFieldElement field)
        {

            if (field.DataType == CertificateAsn1Type.UTCTIME)
            {
                if (field.Value.Count != 13)
                    field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} bytes, Expected 13bytes", field.Value.Count);
                
                // Replacing spaces and splitting on '#' gives the same pieces as splitting on
                // spaces. Split always returns at least one element, so the length test below
                // always passes.
                var myDateString = field.DecodedData.Replace(' ', '#');
                var date = myDateString.Split('#');
                if (date.Length > 0)
                {
                    iDateTimeStart = Convert.ToDateTime(date[0]);
                }
            }
            else if(field.DataType == CertificateAsn1Type.GeneralizedTime)
            {
                if (field.Value.Count != 15)
                    field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} bytes, Expected 15bytes", field.Value.Count);

                var myDateString = field.DecodedData.Replace(' ', '#');
                var date = myDateString.Split('#');
                if (date.Length > 0)
                {
                    iDateTimeStart = Convert.ToDateTime(date[0]);
                }
            }
            else
            {
                field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} format, Supported UTC/Generalize Format", field.DataType);
            }

            
        }
        /// <summary>
        /// Uses the same length rules and text parsing as notBefore, then requires a positive gap
        /// from iDateTimeStart. A notAfter 12 hours later gives TotalDays 0.5 and passes; an equal
        /// or earlier time gives 0 or less and sets the message.
        /// </summary>
        public void VerifyValiditynotAfter(CertificateFieldElement field)
        {
            
            DateTime myDate = DateTime.Now;
            if (field.DataType == CertificateAsn1Type.UTCTIME)
            {
                if (field.Value.Count != 13)
                    field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} bytes, Expected 13bytes", field.Value.Count);

                var myDateString = field.DecodedData.Replace(' ', '#');
                var date = myDateString.Split('#');
                if (date.Length > 0)
                {
                    myDate = Convert.ToDateTime(date[0]);
                    // Any time-of-day part after the first space has already been dropped, so the
                    // difference is measured between the parsed first tokens only.
                    var value = (myDate - iDateTimeStart).TotalDays;
                    if(value <= 0)
                    {
                        field.ErrorMessage = string.Format("Invalid validity.notAfter, received " + field.DecodedData + " bytes, Expected minimum 1 day after ValiditynotBefore");
                       
                    }
                }
            }
            else if (field.DataType == CertificateAsn1Type.GeneralizedTime)
            {
                if (field.Value.Count != 15)
                    field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} bytes, Expected 15bytes", field.Value.Count);

                var myDateString = field.DecodedData.Replace(' ', '#');
                var date = myDateString.Split('#');
                if (date.Length > 0)
                {
                    myDate = Convert.ToDateTime(date[0]);
                    var value = (myDate - iDateTimeStart).TotalDays;
                    if (value <= 0)
                    {
                        field.ErrorMessage = string.Format("Invalid validity.notAfter, received " + field.DecodedData + " bytes, Expected minimum 1 day after ValiditynotBefore");

                    }
                }
            }
            else
            {
                field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} format, Supported UTC/Generalize Format", field.DataType);
            }


        }
        /// <summary>
        /// Passes only a payload of 1 to 7 bytes. Longer values set the "Expected 7bytes" message,
        /// and null or empty values set the "too short" message.
        /// </summary>
        public void VerifySubject(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value?.Count > 7)
                    field.ErrorMessage = string.Format("Invalid Subject, received {0}, Expected 7bytes string PTMC- + (2 alpha-numeric characters)", field.Value.Count);
                else if ((field.Value == null))
                    field.ErrorMessage = string.Format("Invalid Subject, received Values is too short, Expected 7bytes string PTMC- + (2 alpha-numeric characters)");
                else if ((field.Value.Count <= 0))
                    field.ErrorMessage = string.Format("Invalid Subject, received Values is too short, Expected 7bytes string PTMC- + (2 alpha-numeric characters)");
            }
        }
        /// <summary>
        /// Checks index 6 (subject_attribute1). An OID mismatch assigns the message, and length or
        /// layout problems append to it. Payloads of 7 to 35 bytes need a dash (0x2D) at index 6,
        /// or at index 7 when the first byte is 0. A 37-byte payload needs only a leading 0.
        /// Lengths of exactly 6, exactly 36, and over 37 all fail.
        /// </summary>
        public void VerifySubjectAttribute1(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid subject.attribute1, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                // When Value is null, the lifted comparison is false and the null branch below is
                // reached instead.
                if (field.Value?.Count < 6)
                    field.ErrorMessage +=  string.Format("Invalid subject.attribute1, received {0}, Expected minimum 6 bytes string 00+PTMC+ - + (upto 28 arbitrary characters)", field.Value.Count);
                else if ((field.Value == null))
                    field.ErrorMessage += string.Format("Invalid subject.attribute1, received Values is too short, Expected minimum 6 bytes string 00+PTMC+ - + (upto 28 arbitrary characters)");
                else if ((field.Value.Count <= 0))
                    field.ErrorMessage += string.Format("Invalid subject.attribute1, received Values is too short, Expected minimum 6 bytes string 00+PTMC+ - + (upto 28 arbitrary characters)");
                else if (field.Value.Count > 6 && field.Value.Count < 36)
                {
                    // Trace: for a 9-byte payload whose first byte is nonzero, byte 6 must be the
                    // dash. If the first byte is 0, the dash is expected at byte 7.
                    int iDashPos = 6;
                    if (field.Value[0] == 0 && field.Value.Count > 7)
                        iDashPos = 7;
                    if (field.Value[iDashPos] != 45)
                        field.ErrorMessage += string.Format("Invalid subject.attribute1, received {0} bytes, Expected after 6th byte dash, Eg: 00+PTMC+ - + (upto 28 arbitrary characters)", field.Value.Count);
                }
                else if (field.Value.Count == 37)
                {
                    // At 37 bytes no dash position is checked, only that the first byte is 0.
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
        /// Checks index 7. The payload must be 1 to 32 bytes, and the OID must match the preset
        /// expected value.
        /// </summary>
        public void VerifySubjectAttribute2(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid subject.attribute2, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                if (field.Value?.Count > 32)
                    field.ErrorMessage += string.Format("Invalid subject.attribute2, received {0}, Expected upto 32 arbitrary bytes ", field.Value.Count);
                else if ((field.Value == null))
                    field.ErrorMessage += string.Format("Invalid subject.attribute2, received Values is too short, Expected upto 32 arbitrary bytes");
                else if ((field.Value.Count <= 0))
                    field.ErrorMessage += string.Format("Invalid subject.attribute2, received Values is too short, Expected upto 32 arbitrary bytes");
            }
        }

        /// <summary>
        /// Applies the same OID and 1-to-32-byte rules as VerifySubjectAttribute2, but to index 8.
        /// </summary>
        public void VerifySubjectAttribute3(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid subject.attribute3, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                if (field.Value?.Count > 32)
                    field.ErrorMessage += string.Format("Invalid subject.attribute3, received {0}, Expected upto 32 arbitrary bytes ", field.Value.Count);
                else if ((field.Value == null))
                    field.ErrorMessage += string.Format("Invalid subject.attribute2, received Values is too short, Expected upto 32 arbitrary bytes");
                else if ((field.Value.Count <= 0))
                    field.ErrorMessage += string.Format("Invalid subject.attribute2, received Values is too short, Expected upto 32 arbitrary bytes");
            }
        }

        /// <summary>
        /// Requires the algorithm OID at index 9 to equal the expected text exactly.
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
        /// Requires the parameter OID at index 10 to equal the expected text exactly.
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
        /// Accepts only 34 or 66 payload bytes. A single leading zero byte is skipped before
        /// reading the point-format byte: 0x02 or 0x03 for 34 bytes, 0x04 for 66. For example, a
        /// 66-byte payload starting 0x00 0x04 passes.
        /// </summary>
        public void VerifysubjectPublicKeyInfosubjectPublicKey(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 34)
                {
                    // Only one leading zero is skipped, so a payload starting 0x00 0x00 is judged
                    // by its second byte, which is 0.
                    var value = field.Value[0];
                    if (value == 0)
                        value = field.Value[1];
                    if (value != 0x02 && value != 0x03)
                        field.ErrorMessage = String.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm,Received {0}  In compressed EC point case frst bytes has to start at 0x02 or 0x03", value);
                }
                else if (field.Value.Count == 66)
                {
                    var value = field.Value[0];
                    if (value == 0)
                        value = field.Value[1];
                    if (value != 0x04)
                        field.ErrorMessage = String.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm,Received {0}  In Uncompressed EC point case frst bytes has to start at 0x04.", value);
                }
                else
                    field.ErrorMessage = String.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm, received {0} bytes, Expected CompressedEC: 33bytes, UnCompressedEC: 65bytes, ", field.Value.Count);
            }

        }

        /// <summary>
        /// Requires the extension OID at index 12 to equal the expected text exactly.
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
        /// The BOOLEAN payload must be one byte of 0xFF, so a one-byte 0x01 is rejected even though
        /// it is nonzero.
        /// </summary>
        public void VerifyExtensions1Critical(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 1)
                {
                    if (field.Value[0] != 0xFF)
                        field.ErrorMessage = "Invalid Extensions.1.Critical, received " + field.DecodedData + ", Expected True (0xFF)";
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.1.Critical, received {0} bytes, Expected 1byte True (0xFF)", field.Value.Count);
            }
        }
        /// <summary>
        /// Applies the same one-byte 0xFF rule as VerifyExtensions1Critical, with its own message
        /// text.
        /// </summary>
        public void VerifyExtensions1extnValueCA(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 1)
                {
                    if (field.Value[0] != 0xFF)
                        field.ErrorMessage = "Invalid Extensions.1.extnValue.CA, received " + field.DecodedData + ", Expected True (0xFF)";
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue.CA, received {0} bytes, Expected 1byte True (0xFF)", field.Value.Count);
            }
        }

        /// <summary>
        /// Payloads of 1 to 9 bytes pass, and 10 bytes pass only when the first byte is 0. For
        /// example, 10 bytes starting 0x00 pass, 10 starting 0x01 fail, and an empty payload fails.
        /// </summary>
        public void VerifyExtensions1extnValue(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count <= 0 || field.Value.Count > 9)
                {
                    if (field.Value.Count > 0 && field.Value[0] == 0)
                    {
                        if(field.Value.Count != 10)
                            field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue, received {0} bytes, Expected minimum 1-byte and Maximum 9-bytes", field.Value.Count);
                    }
                    else
                        field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue, received {0} bytes, Expected minimum 1-byte and Maximum 9-bytes", field.Value.Count);
                }
            }
        }
        /// <summary>
        /// Requires the outer signature algorithm to match the one decoded inside the signed part
        /// at index 2. That index must already be filled, which DecodeData's order ensures.
        /// </summary>
        public void VerifySignatureAlgorithm(CertificateFieldElement field)
        {
            if (field != null)
            {
                // The comparison uses index 2's DecodedData, while the message prints index 2's
                // ReceivedOID. DecodeData sets both from the same element.
                if (field.ReceivedOID != certificateFields[2].DecodedData)
                {
                    field.ErrorMessage = "Invalid SignatureAlgorithm w.r.t tbsCertificate, received " + field.ReceivedOID
                        + " bytes, Expected " + certificateFields[2].ReceivedOID+ " as like tbsCertificate ";
                }
                
            }
        }

        /// <summary>
        /// Used by DecodeData when a dequeued element has the wrong type. The enum's FieldName text
        /// is put into the message, and any message the field already had is replaced.
        /// </summary>
        public void updateErrorWhileReading(CertificateFieldElement field)
        {
            field.ErrorMessage = string.Format("Invalid {0}, Error occured while reading Certificate", field.FieldName);
        }
        #endregion

    }
}
