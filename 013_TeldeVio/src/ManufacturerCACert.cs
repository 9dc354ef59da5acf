/*
 * Parses a DER-encoded manufacturer CA certificate into a fixed list of expected fields, checks
 * each field against hard-coded rules and records error text per field. UpdateCertificateFields is
 * the entry point. It resets state, hashes the raw bytes with SHA-256, walks every tag with the
 * decoder and queues the primitive ones in order. DecodeData then consumes that queue in a fixed
 * sequence, copying each entry into its indexed template and running its check through
 * UpdateFileds and VerifyField. When a message element is passed, each field is also appended to
 * it as a child with a running byte-range label, and a PEM text copy is built at the end.
 */
using TelbeTix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
namespace TeldeVio
{
    /// <summary>
    /// Holds the parse state for one certificate. Every call to UpdateCertificateFields first
    /// resets it, so an instance handles one certificate at a time and the results of the previous
    /// call are discarded.
    /// </summary>
    public class ManufacturerCACert
    {

        /// <summary>
        /// This is the same list object the caller passed to UpdateCertificateFields, not a copy.
        /// It is the source for hashing, for every decoder rebuilt in this class and for the PEM
        /// export.
        /// </summary>
        public List<byte> m_RawData = null;
        /// <summary>
        /// The 32-byte SHA-256 digest of the whole raw certificate, including header and signature.
        /// </summary>
        public List<byte> m_HashData = null;
        /// <summary>
        /// The raw bytes, header included, of the tag the decoder stands on after its first step,
        /// taken before the field walk.
        /// </summary>
        public List<byte> tbsCertificate = null;
        /// <summary>
        /// Filled at the end of DecodeData from the fourth OCTETSTRING tag and the tag two steps
        /// after it.
        /// </summary>
        public List<byte> signature = null;

        /// <summary>
        /// Nineteen templates in a fixed order. DecodeData addresses them by index 0 to 18, so
        /// inserting or reordering entries in ResetManufacturereCert shifts every check onto the
        /// wrong field.
        /// </summary>
        public List<CertificateFieldElement> certificateFields = null;
        /// <summary>
        /// PEM text of the certificate, built by UpdateCertificate. It stays empty if parsing fails
        /// before that step.
        /// </summary>
        public StringBuilder ManufacturerCertificateFile = null;
        /// <summary>
        /// Rebuilt from m_RawData whenever a fresh walk is needed. GetExpectedAN1Parser leaves it
        /// positioned for the caller to read the current tag.
        /// </summary>
        BRIVATRAAuthASN1Decoder ASN1Parser = null;
        /// <summary>
        /// Running byte labels for child elements. UpdateFileds advances both counters; the worked
        /// example is there.
        /// </summary>
        int iByteStartInd = 0;
        int iByteStopInd = 0;
        /// <summary>
        /// Error for the whole certificate. Problems with single fields go into each template's own
        /// ErrorMessage instead.
        /// </summary>
        public String ErrorMessage = "";
        /// <summary>
        /// The parsed notBefore value. VerifyValiditynotBefore writes it and VerifyValiditynotAfter
        /// reads it, so notBefore must be verified first. The reset does not clear it.
        /// </summary>
        DateTime iDateTimeStart = DateTime.MinValue;
        /// <summary>
        /// A flat list of leaf values in document order. The walk produces it and DecodeData
        /// consumes it from the front.
        /// </summary>
        Queue<CertificateFieldElement> certificates = null;
        /// <summary>
        /// Builds the empty collections and the templates, so fields can be read before any
        /// certificate is parsed.
        /// </summary>
        public ManufacturerCACert()
        {
            ResetManufacturereCert();
        }
        /// <summary>
        /// Replaces every collection with a new one and rebuilds the templates, which drops
        /// ReceivedOID, DecodedData and ErrorMessage from the old ones. The byte counters and
        /// iDateTimeStart are left as they are.
        /// </summary>
        public void ResetManufacturereCert()
        {
            ErrorMessage = "";
            certificates = new Queue<CertificateFieldElement>();
            m_RawData = new List<byte>();
            m_HashData = new List<byte>();
            tbsCertificate = new List<byte>();
            signature = new List<byte>();
            ManufacturerCertificateFile = new StringBuilder();
            certificateFields = new List<CertificateFieldElement>();

            CertificateFieldElement fieldTmp;
            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.Version;
            fieldTmp.DataType = CertificateAsn1Type.INTEGER;
            // ValidFieldData is descriptive text. None of the Verify methods here read it; they
            // compare against their own literals or against OID.
            fieldTmp.ValidFieldData = "2";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.serialNumber;
            fieldTmp.DataType = CertificateAsn1Type.INTEGER;
            fieldTmp.ValidFieldData = "10bytes";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.signature;
            fieldTmp.OID = "1.2.840.10045.4.3.2";
            fieldTmp.DataType = CertificateAsn1Type.OBJECT_IDENTIFIER;
            fieldTmp.ValidFieldData = "1.2.840.10045.4.3.2";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.issuer;
            // VerifyIssuer compares this OID with ReceivedOID, which DecodeData fills from the OID
            // entry that comes before the issuer string.
            fieldTmp.OID = "2.5.4.3";
            fieldTmp.DataType = CertificateAsn1Type.UTF8String;
            fieldTmp.ValidFieldData = "2.5.4.3&WPCCA";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.validity_notBefore;
            // A default type only. DecodeData overwrites it with the time type actually received.
            fieldTmp.DataType = CertificateAsn1Type.GeneralizedTime;
            fieldTmp.ValidFieldData = "01.01.2000 00:00:00";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.validity_notAfter;
            fieldTmp.DataType = CertificateAsn1Type.GeneralizedTime;
            fieldTmp.ValidFieldData = "31.12.9999 11:59:59";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.subject;
            fieldTmp.OID = "2.5.4.3";
            fieldTmp.ValidFieldData = "2.5.4.3&7bytes";
            fieldTmp.DataType = CertificateAsn1Type.UTF8String;
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_algorithm;
            fieldTmp.OID = "1.2.840.10045.2.1";
            fieldTmp.ValidFieldData = "1.2.840.10045.2.1";
            fieldTmp.DataType = CertificateAsn1Type.OBJECT_IDENTIFIER;
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1;
            fieldTmp.OID = "1.2.840.10045.3.1.7";
            fieldTmp.ValidFieldData = "1.2.840.10045.3.1.7";
            fieldTmp.DataType = CertificateAsn1Type.OBJECT_IDENTIFIER;
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey;
            // This template has no OID. VerifysubjectPublicKeyInfosubjectPublicKey checks only the
            // payload length and the first point byte.
            fieldTmp.DataType = CertificateAsn1Type.BITSTRING;
            fieldTmp.ValidFieldData = "";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.Extension_1;
            fieldTmp.OID = "2.5.29.19";
            fieldTmp.ValidFieldData = "2.5.29.19";
            fieldTmp.DataType = CertificateAsn1Type.OBJECT_IDENTIFIER;
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.Extensions_1_critical;
            fieldTmp.DataType = CertificateAsn1Type.BOOLEAN;
            fieldTmp.ValidFieldData = "Trur/False";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.Extensions_1_extnValue_cA;
            fieldTmp.DataType = CertificateAsn1Type.BOOLEAN;
            fieldTmp.ValidFieldData = "Trur/False";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.Extensions_1_extnValue_path_LenConstraint;
            fieldTmp.DataType = CertificateAsn1Type.INTEGER;
            fieldTmp.ValidFieldData = "0";
            certificateFields.Add(fieldTmp);


            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.Extension_2;
            fieldTmp.OID = "2.23.148.1.1";
            fieldTmp.ValidFieldData = "2.23.148.1.1";
            fieldTmp.DataType = CertificateAsn1Type.OBJECT_IDENTIFIER;
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.Extensions_2_critical;
            fieldTmp.DataType = CertificateAsn1Type.BOOLEAN;
            fieldTmp.ValidFieldData = "Trur/False";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.Extensions_2_extnValue;
            fieldTmp.DataType = CertificateAsn1Type.OCTETSTRING;
            fieldTmp.ValidFieldData = "4bytes";
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            fieldTmp.FieldName = MsgDecodedEnum.signature_algorithm;
            fieldTmp.OID = "1.2.840.10045.4.3.2";
            // VerifySignatureAlgorithm compares this template's received OID with the decoded OID
            // of the signature field at index 2, not with the OID set here.
            fieldTmp.DataType = CertificateAsn1Type.BITSTRING;
            certificateFields.Add(fieldTmp);

            fieldTmp = new CertificateFieldElement();
            // The last template, index 18. VerifyField has no case for it, so it collects bytes
            // but is never checked.
            fieldTmp.FieldName = MsgDecodedEnum.signature_Value;
            fieldTmp.DataType = CertificateAsn1Type.INTEGER;
            certificateFields.Add(fieldTmp);
        }

        /// <summary>
        /// Entry point. iByteStartIndex seeds both byte counters used to label the child elements
        /// appended to authMsgele. Any exception from parsing, decoding or PEM export ends in the
        /// catch below and is written to ErrorMessage. Field results recorded before the exception
        /// stay in certificateFields.
        /// </summary>
        public void UpdateCertificateFields(List<byte> ManfacCert, QIMsgElement authMsgele = null, int iByteStartIndex = 0)
        {
            // Resetting first keeps the queue, templates and error text of an earlier certificate
            // from leaking into this one.
            ResetManufacturereCert();
            // This stores a reference to the caller's list, so any later change the caller makes
            // to that list shows through m_RawData.
            m_RawData = ManfacCert;
            try
            {
                // 0x30 is the DER SEQUENCE tag, and 0x82 means the length is held in the next two
                // bytes. Only certificates with 256 to 65535 content bytes pass, so a short-form
                // or one-byte length is rejected. Input shorter than two bytes throws here and
                // lands in the catch.
                if (m_RawData[0] == 0x30 && m_RawData[1] == 0x82)
                {
                    if (ManfacCert.Count > 0)
                    {
                        iByteStartInd = iByteStartIndex;
                        iByteStopInd = iByteStartIndex;
                        // The hash covers all of m_RawData, not only tbsCertificate.
                        SHA256 sHA256 = SHA256.Create();
                        m_HashData.AddRange(sHA256.ComputeHash(m_RawData.ToArray()));
                        // A separate decoder is used for tbsCertificate so that the field walk
                        // below can start again from the beginning.
                        ASN1Parser = new BRIVATRAAuthASN1Decoder(ManfacCert.ToArray());
                        ASN1Parser.MoveNext();
                        tbsCertificate = ASN1Parser.GetTagRawData().ToList<byte>();

                        // A fresh decoder from the start, because the one above has already been
                        // advanced.
                        ASN1Parser = new BRIVATRAAuthASN1Decoder(m_RawData.ToArray());
                        ASN1Parser.MoveNext();

                        do
                        {
                            // Only these primitive types are queued. SEQUENCE, SET, NULL and any
                            // other tag are passed over, so DecodeData sees only leaf values, in
                            // the order they appear.
                            if (ASN1Parser.TagName == CertificateAsn1Type.INTEGER.ToString()
                                || ASN1Parser.TagName == CertificateAsn1Type.OBJECT_IDENTIFIER.ToString()
                                || ASN1Parser.TagName == CertificateAsn1Type.UTCTime.ToString()
                                || ASN1Parser.TagName == CertificateAsn1Type.GeneralizedTime.ToString()
                                || ASN1Parser.TagName == CertificateAsn1Type.UTF8String.ToString()
                                || ASN1Parser.TagName == CertificateAsn1Type.OCTETSTRING.ToString()
                                || ASN1Parser.TagName == CertificateAsn1Type.BITSTRING.ToString()
                                || ASN1Parser.TagName == CertificateAsn1Type.BOOLEAN.ToString()
                                )
                            {
                                CertificateAsn1Type asn1Type;
                                // The tag name already equals one of the listed enum names, so the
                                // parse succeeds and its return value is not needed.
                                Enum.TryParse(ASN1Parser.TagName, out asn1Type);
                                // The element is built from the decoder's current position, so
                                // this must run before the next MoveNext.
                                certificates.Enqueue(GetCertificateFieldElement(asn1Type));

                            }
                        } while (ASN1Parser.MoveNext());

                        // Decoding must come before building the PEM copy. If the X509Certificate2
                        // constructor in UpdateCertificate throws, the exception is caught below and
                        // stored in ErrorMessage, after the field results have already been recorded.
                        DecodeData(authMsgele);
                        UpdateCertificate();
                    }
                }
                else
                    ErrorMessage = "Invalid Manufacturer Certificte, Expected First byte is 0x30 and second one 0x82";
            }
            catch (Exception ex)
            {
                // Only ex.Message is kept. Any errors already set on single fields remain.
                ErrorMessage = "Invalid Manufacturer Certificte, Error occured while reading Certificate: " + ex.Message;
            }
        }
        /// <summary>
        /// Consumes the queue strictly in certificate order and fills templates 0 to 18. It stops
        /// at the first entry whose type does not match, after marking that template through
        /// updateErrorWhileReading; fields before the stop keep their results and later ones stay
        /// empty. With 13 or fewer entries nothing happens and no error is set. If the queue runs
        /// out after that point, Dequeue throws InvalidOperationException, which
        /// UpdateCertificateFields catches.
        /// </summary>
        public void DecodeData(QIMsgElement authMsgele)
        {
            if (certificates.Count > 13)
            {
                CertificateFieldElement certificateTmp;
                certificateTmp = certificates.Dequeue();
                // Template 0 is filled only if the first leaf is an INTEGER.
                if (certificateTmp.DataType != CertificateAsn1Type.INTEGER)
                {
                    updateErrorWhileReading(certificateFields[0]);
                    return;
                }

                UpdateFileds(0, authMsgele, certificateTmp);
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.INTEGER)
                {
                    updateErrorWhileReading(certificateFields[1]);
                    return;
                }
                UpdateFileds(1, authMsgele, certificateTmp);
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.OBJECT_IDENTIFIER)
                {
                    updateErrorWhileReading(certificateFields[2]);
                    return;
                }
                // ReceivedOID is set before UpdateFileds because VerifyField runs inside
                // UpdateFileds, and some checks read ReceivedOID.
                certificateFields[2].ReceivedOID = certificateTmp.DecodedData;
                UpdateFileds(2, authMsgele, certificateTmp);
                // The issuer arrives as an OID entry followed by its string value: the OID goes to
                // ReceivedOID and the string becomes the field data. This check fails only when
                // the first entry is an OID and the second is not a UTF8String, so a first entry
                // that is not an OID goes on to VerifyIssuer.
                CertificateFieldElement tmpCertificateField = certificates.Dequeue();
                certificateTmp = certificates.Dequeue();
                if (tmpCertificateField.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER && certificateTmp.DataType != CertificateAsn1Type.UTF8String)
                {
                    updateErrorWhileReading(certificateFields[3]);
                    return;
                }
                certificateFields[3].ReceivedOID = tmpCertificateField.DecodedData;
                UpdateFileds(3, authMsgele, certificateTmp);
                certificateTmp = certificates.Dequeue();
                // Either time encoding is accepted.
                if (certificateTmp.DataType != CertificateAsn1Type.UTCTime && certificateTmp.DataType != CertificateAsn1Type.GeneralizedTime)
                {
                    updateErrorWhileReading(certificateFields[4]);
                    return;
                }
                // The template type is overwritten with the received type so that
                // VerifyValiditynotBefore applies the matching 13-byte or 15-byte length rule.
                certificateFields[4].DataType = certificateTmp.DataType;
                UpdateFileds(4, authMsgele, certificateTmp);
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.UTCTime && certificateTmp.DataType != CertificateAsn1Type.GeneralizedTime)
                {
                    updateErrorWhileReading(certificateFields[5]);
                    return;
                }
                certificateFields[5].DataType = certificateTmp.DataType;
                UpdateFileds(5, authMsgele, certificateTmp);

                // The same OID-then-string pairing as the issuer.
                tmpCertificateField = certificates.Dequeue();
                certificateTmp = certificates.Dequeue();
                if (tmpCertificateField.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER && certificateTmp.DataType != CertificateAsn1Type.UTF8String)
                {
                    updateErrorWhileReading(certificateFields[6]);
                    return;
                }
                certificateFields[6].ReceivedOID = tmpCertificateField.DecodedData;
                UpdateFileds(6, authMsgele, certificateTmp);


                // Two OIDs in a row fill templates 7 and 8. If either one is not an OID, only
                // template 7 is marked.
                certificateTmp = certificates.Dequeue();
                tmpCertificateField = certificates.Dequeue();
                if (certificateTmp.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER && tmpCertificateField.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER)
                {
                    certificateFields[7].ReceivedOID = certificateTmp.DecodedData;
                    UpdateFileds(7, authMsgele, certificateTmp);
                    certificateFields[8].ReceivedOID = tmpCertificateField.DecodedData;
                    UpdateFileds(8, authMsgele, tmpCertificateField);
                }
                else
                {
                    updateErrorWhileReading(certificateFields[7]);
                    return;
                }
                // The key data must be a BITSTRING.
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.BITSTRING)
                {
                    updateErrorWhileReading(certificateFields[9]);
                    return;
                }
                UpdateFileds(9, authMsgele, certificateTmp);
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.OBJECT_IDENTIFIER)
                {
                    updateErrorWhileReading(certificateFields[10]);
                    return;
                }
                certificateFields[10].ReceivedOID = certificateTmp.DecodedData;
                UpdateFileds(10, authMsgele, certificateTmp);
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.BOOLEAN)
                {
                    updateErrorWhileReading(certificateFields[11]);
                    return;
                }
                UpdateFileds(11, authMsgele, certificateTmp);
                // The entry after the critical flag is consumed without a check. The cA flag is
                // the entry after it.
                certificateTmp = certificates.Dequeue();
                tmpCertificateField = certificates.Dequeue();
                if (tmpCertificateField.DataType != CertificateAsn1Type.BOOLEAN)
                {
                    updateErrorWhileReading(certificateFields[12]);
                    return;
                }
                UpdateFileds(12, authMsgele, tmpCertificateField);
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.INTEGER)
                {
                    updateErrorWhileReading(certificateFields[13]);
                    return;
                }
                UpdateFileds(13, authMsgele, certificateTmp);
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.OBJECT_IDENTIFIER)
                {
                    updateErrorWhileReading(certificateFields[14]);
                    return;
                }
                certificateFields[14].ReceivedOID = certificateTmp.DecodedData;
                UpdateFileds(14, authMsgele, certificateTmp);
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.BOOLEAN)
                {
                    updateErrorWhileReading(certificateFields[15]);
                    return;
                }
                UpdateFileds(15, authMsgele, certificateTmp);
                // Both entries must be OCTETSTRINGs. Only the first is passed to template 16, and
                // the second is consumed unchecked. A type mismatch here marks template 15.
                certificateTmp = certificates.Dequeue();
                tmpCertificateField = certificates.Dequeue();
                if (certificateTmp.DataType != CertificateAsn1Type.OCTETSTRING || tmpCertificateField.DataType != CertificateAsn1Type.OCTETSTRING)
                {
                    updateErrorWhileReading(certificateFields[15]);
                    return;
                }
                UpdateFileds(16, authMsgele, certificateTmp);
                // The outer signature algorithm OID goes to template 17, where it is compared with
                // template 2.
                certificateTmp = certificates.Dequeue();
                if (certificateTmp.DataType == CertificateAsn1Type.OBJECT_IDENTIFIER)
                {
                    certificateFields[17].ReceivedOID = certificateTmp.DecodedData;
                    UpdateFileds(17, authMsgele, certificateTmp);
                }
                else
                {
                    updateErrorWhileReading(certificateFields[15]);
                    return;
                }
                // Expects an entry typed NULL followed by an INTEGER, and the INTEGER is stored in
                // template 18.
                certificateTmp = certificates.Dequeue();
                tmpCertificateField = certificates.Dequeue();
                if (tmpCertificateField.DataType == CertificateAsn1Type.INTEGER && certificateTmp.DataType == CertificateAsn1Type.NULL)
                {
                    UpdateFileds(18, authMsgele, tmpCertificateField);
                }
                else
                {
                    updateErrorWhileReading(certificateFields[18]);
                    return;
                }


                // Positions the decoder on the fourth OCTETSTRING tag of the certificate, as
                // traced in GetExpectedAN1Parser. That tag's raw bytes start signature. The
                // decoder then moves two tags on and appends that tag's raw bytes as well.
                GetExpectedAN1Parser(CertificateAsn1Type.OCTETSTRING, 3);
                signature = ASN1Parser.GetTagRawData().ToList<byte>();
                ASN1Parser.MoveNext();
                ASN1Parser.MoveNext();
                signature.AddRange(ASN1Parser.GetTagRawData());
            }
        }
        /// <summary>
        /// Rebuilds the decoder from m_RawData and walks it until it stands on the wanted tag,
        /// leaving it there for the caller. Without an OID, it stops on the match that follows
        /// icount earlier matches of asn1Type. For icount 3, the first three matches raise i to 1,
        /// 2 and 3, and the fourth breaks, so the decoder is on the fourth. With too few matches
        /// the loop ends when MoveNext returns false. Any exception is caught and ignored.
        /// </summary>
        public void GetExpectedAN1Parser(CertificateAsn1Type asn1Type, int icount, string OID = "")
        {
            try
            {
                ASN1Parser = new BRIVATRAAuthASN1Decoder(m_RawData.ToArray());
                ASN1Parser.MoveNext();
                int i = 0;
                bool bFoundOID = false;
                do
                {
                    if (OID == "")
                    {
                        // UTCTime and GeneralizedTime count as one type, so a time index works
                        // whichever encoding each validity date uses.
                        if (asn1Type == CertificateAsn1Type.GeneralizedTime || asn1Type == CertificateAsn1Type.UTCTime)
                        {
                            if (ASN1Parser.TagName == CertificateAsn1Type.UTCTime.ToString() || ASN1Parser.TagName == CertificateAsn1Type.GeneralizedTime.ToString())
                            {
                                if (i >= icount)
                                    break;
                                i++;
                            }
                        }
                        else if (ASN1Parser.TagName == asn1Type.ToString())
                        {
                            if (i >= icount)
                                break;
                            i++;
                        }
                    }
                    else
                    {
                        // With an OID, counting first applies to OID tags whose decoded text
                        // contains OID. This is a substring test, so a longer OID that contains it
                        // also matches. After icount such tags have been skipped, bFoundOID is
                        // set.
                        if (ASN1Parser.TagName == CertificateAsn1Type.OBJECT_IDENTIFIER.ToString())
                        {
                            AuthASN1Decoder tmpT = new AuthASN1Decoder();
                            CertificateAsn1Type asn1Type1;
                            Enum.TryParse(ASN1Parser.TagName, out asn1Type1);
                            string receivedData = tmpT.GetDecodedValue(ASN1Parser.GetPayload(),
                                asn1Type1);
                            if (receivedData.Contains(OID))
                            {
                                if (i >= icount)
                                    bFoundOID = true;
                                else i++;
                            }
                        }
                        // This also runs on the tag that set bFoundOID, where i already equals
                        // icount. So the first tag of asn1Type from there on breaks the walk, and
                        // if asn1Type is OBJECT_IDENTIFIER that is the matching OID tag itself.
                        if (bFoundOID && ASN1Parser.TagName == asn1Type.ToString())
                        {
                            if (i >= icount)
                                break;
                            i++;
                        }
                    }
                } while (ASN1Parser.MoveNext());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Copies the queued entry's bytes, header, offset and decoded text onto template
        /// Fieldindex, runs its check, and optionally adds a labeled child. AddRange appends, so
        /// calling this twice for the same index without a reset concatenates the bytes.
        /// TotalBytesLength is taken from the accumulated TagRawBytes.
        /// </summary>
        public void UpdateFileds(int Fieldindex, QIMsgElement authMsgele, CertificateFieldElement certificateField)
        {
            AuthASN1Decoder tmpT = new AuthASN1Decoder();
            certificateFields[Fieldindex].TagRawBytes.AddRange(certificateField.TagRawBytes);
            certificateFields[Fieldindex].TotalBytesLength = certificateFields[Fieldindex].TagRawBytes.Count;
            certificateFields[Fieldindex].Value.AddRange(certificateField.Value);
            certificateFields[Fieldindex].TagHeader.AddRange(certificateField.TagHeader);
            certificateFields[Fieldindex].OffSet = certificateField.OffSet;
            certificateFields[Fieldindex].DecodedData = certificateField.DecodedData;
            VerifyField(certificateFields[Fieldindex]);
            if (authMsgele != null)
            {
                // Labels count payload bytes only; headers are excluded. Starting at 0, a 1-byte
                // payload gives stop 0 and the label B0_B0, then start 1 and stop 1. A following
                // 10-byte payload gives stop 10 and the label B1_B10, then start 11 and stop 11.
                // An empty payload gives a stop one below start for its label.
                iByteStopInd += (certificateFields[Fieldindex].Value.Count - 1);
                var authMsgTmp = new QIMsgElement(certificateFields[Fieldindex].FieldName, -1, -1,
                             certificateFields[Fieldindex].DecodedData, "B" + iByteStartInd.ToString() + "_B" + iByteStopInd.ToString(), "[7:0]");
                // The child carries the payload only, without the tag header.
                authMsgTmp.PayloadBytes.AddRange(certificateFields[Fieldindex].Value);
                iByteStartInd += certificateFields[Fieldindex].Value.Count;
                iByteStopInd += 1;
                authMsgele.ChildElement.Add(authMsgTmp);
            }

        }
        /// <summary>
        /// Takes a snapshot of the decoder's current tag as a field element. It is filled only when
        /// Offset plus TagLength is below the data length; otherwise the element comes back with
        /// its defaults. For example, 500 raw bytes and a tag with Offset 480 and TagLength 20 give
        /// 500, which is not below 500, so nothing is copied.
        /// </summary>
        public CertificateFieldElement GetCertificateFieldElement(CertificateAsn1Type asn1Type)
        {
            AuthASN1Decoder tmpT = new AuthASN1Decoder();
            CertificateFieldElement tmpCertificateField = new CertificateFieldElement();
            if (ASN1Parser.Offset + ASN1Parser.TagLength < m_RawData.Count)
            {
                tmpCertificateField.TagRawBytes.AddRange(ASN1Parser.GetTagRawData());
                tmpCertificateField.TotalBytesLength = tmpCertificateField.TagRawBytes.Count;
                tmpCertificateField.Value.AddRange(ASN1Parser.GetPayload());
                tmpCertificateField.TagHeader.AddRange(ASN1Parser.GetHeader());
                tmpCertificateField.OffSet = ASN1Parser.Offset;
                tmpCertificateField.DataType = asn1Type;
                // AuthASN1Decoder turns the payload into text for the given type. The checks and
                // the OID pairing in DecodeData compare these strings.
                tmpCertificateField.DecodedData = tmpT.GetDecodedValue(ASN1Parser.GetPayload(), asn1Type);
            }
            return tmpCertificateField;
        }
        public bool VerifyCertificateSignature()
        {
            bool bResult = false;
            return bResult;
        }
        /// <summary>
        /// The X509Certificate2 constructor parses m_RawData and throws a CryptographicException on
        /// bytes it cannot read. Export with Cert returns the DER bytes, which are wrapped here in
        /// PEM markers with the Base64 text broken into 76-character lines.
        /// </summary>
        private void UpdateCertificate()
        {
            X509Certificate2 certificate = new X509Certificate2(m_RawData.ToArray());
            ManufacturerCertificateFile.AppendLine("-----BEGIN CERTIFICATE-----");
            ManufacturerCertificateFile.AppendLine(Convert.ToBase64String(certificate.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks));
            ManufacturerCertificateFile.AppendLine("-----END CERTIFICATE-----");
        }
        /// <summary>
        /// Dispatches on FieldName to the check for that template. Each check writes only the
        /// field's ErrorMessage and leaves it as it was when the value passes. signature_Value has
        /// no case and is never checked.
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
                case MsgDecodedEnum.subject:
                    VerifySubject(field);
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
                case MsgDecodedEnum.Extensions_1_extnValue_cA:
                    VerifyExtensions1extnValueCA(field);
                    break;
                case MsgDecodedEnum.Extensions_1_extnValue_path_LenConstraint:
                    VerifyExtensions1extnValuepathLenContraint(field);
                    break;
                case MsgDecodedEnum.Extension_2:
                    VerifyExtensions2(field);
                    break;
                case MsgDecodedEnum.Extensions_2_critical:
                    VerifyExtensions2Critical(field);
                    break;
                case MsgDecodedEnum.Extensions_2_extnValue:
                    VerifyExtensions2extnValue(field);
                    break;
                case MsgDecodedEnum.signature_algorithm:
                    VerifySignatureAlgorithm(field);
                    break;
            }


        }
        /// <summary>
        /// The payload must be exactly one byte equal to 0x02. A null Value list or any other
        /// length gives the message about extra bytes.
        /// </summary>
        public void VerifyVersion(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value != null && field.Value.Count == 1)
                {
                    if (field.Value[0] != 0x02)
                        field.ErrorMessage = string.Format("Invalid Version, 0x {0}, Expected 0x02=X.509v3", field.Value[0]);
                }
                else
                    field.ErrorMessage = string.Format("Invalid Version more bytes received, Expected 0x02=X.509v3");
            }
        }
        /// <summary>
        /// Over 9 bytes, only a 10-byte value whose first byte is 0 and second byte nonzero passes,
        /// such as 00 80 followed by eight bytes. 00 00 followed by more bytes counts as a
        /// redundant leading zero, while 01 followed by nine bytes, or any 11-byte value, exceeds
        /// the limit. Up to 9 bytes, a decoded value of "0" or one containing '-' is rejected, and
        /// so is a leading zero byte.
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
                            field.ErrorMessage = "Invalid SerialNumber Field: Received leading extra 0";
                    }
                    else
                        field.ErrorMessage = string.Format("SerialNumber Limited to 9bytes, received {0} bytes, Expected 9bytes", field.Value.Count);
                }
                else
                {
                    if (field.DecodedData == "0" || field.DecodedData.Contains("-"))
                    {
                        field.ErrorMessage = "SerialNumber must be positive values";
                    }
                    else if (field.Value.Count <= 9 && field.Value[0] == 0)
                        field.ErrorMessage = "Invalid SerialNumber Field: Received leading extra 0";
                }
            }
        }
        /// <summary>
        /// Compares the decoded OID text with the literal.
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
        /// Runs two independent checks. The OID message is assigned and the name message is
        /// appended after it, so both can show together. The name passes when it contains the
        /// literal anywhere, so any prefix or suffix is accepted.
        /// </summary>
        public void VerifyIssuer(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid Issuer, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                if (field.DecodedData.Contains("WPCCA") == false)
                    field.ErrorMessage += "Invalid Issuer, received " + field.DecodedData + ", Expected WPCCA + (One Character suffix)";
            }
        }
        /// <summary>
        /// A UTCTime payload must be 13 bytes and a GeneralizedTime payload 15, matching their
        /// fixed DER forms YYMMDDHHMMSSZ and YYYYMMDDHHMMSSZ. The decoded text is split at spaces,
        /// and only the first token is parsed with Convert.ToDateTime under the current culture. A
        /// length error does not stop that parse, and any other type is rejected with a format
        /// message.
        /// </summary>
        public void VerifyValiditynotBefore(CertificateFieldElement field)
        {

            if (field.DataType == CertificateAsn1Type.UTCTime)
            {
                if (field.Value.Count != 13)
                    field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} bytes, Expected 13bytes", field.Value.Count);

                var refinedDate = field.DecodedData.Replace(' ', '#');
                string[] subs = refinedDate.Split('#');
                if (subs.Length != 0)
                {
                    // Text that Convert.ToDateTime cannot read throws a FormatException, which
                    // reaches the catch in UpdateCertificateFields.
                    iDateTimeStart = Convert.ToDateTime(subs[0]);
                }
            }
            else if (field.DataType == CertificateAsn1Type.GeneralizedTime)
            {
                if (field.Value.Count != 15)
                    field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} bytes, Expected 15bytes", field.Value.Count);

                var refinedDate = field.DecodedData.Replace(' ', '#');
                string[] subs = refinedDate.Split('#');
                if (subs.Length != 0)
                {
                    iDateTimeStart = Convert.ToDateTime(subs[0]);
                }
            }
            else
            {
                field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} format, Supported UTC/Generalize Format", field.DataType);
            }
        }


        /// <summary>
        /// Uses the same length rules as notBefore. The parsed first token is compared with
        /// iDateTimeStart and must be a positive number of days later. If both first tokens hold
        /// dates only, both values fall at midnight: a notAfter on the same calendar day gives 0
        /// days and is rejected, while the next day gives 1 and passes.
        /// </summary>
        public void VerifyValiditynotAfter(CertificateFieldElement field)
        {

            DateTime dateTime = DateTime.Now;
            if (field.DataType == CertificateAsn1Type.UTCTime)
            {
                if (field.Value.Count != 13)
                    field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} bytes, Expected 13bytes", field.Value.Count);
                var refinedDate = field.DecodedData.Replace(' ', '#');
                string[] subs = refinedDate.Split('#');
                if (subs.Length != 0)
                {
                    dateTime = Convert.ToDateTime(subs[0]);
                    double date_diff_in_days = (dateTime - iDateTimeStart).TotalDays;
                    if (date_diff_in_days <= 0)
                    {
                        field.ErrorMessage = "Invalid validity.notAfter, received " + field.DecodedData + " bytes, Expected minimum 1 day after ValiditynotBefore";
                    }
                }
            }
            else if (field.DataType == CertificateAsn1Type.GeneralizedTime)
            {
                if (field.Value.Count != 15)
                    field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} bytes, Expected 15bytes", field.Value.Count);
                var refinedDate = field.DecodedData.Replace(' ', '#');
                string[] subs = refinedDate.Split('#');
                if (subs.Length != 0)
                {
                    dateTime = Convert.ToDateTime(subs[0]);
                    double date_diff_in_days = (dateTime - iDateTimeStart).TotalDays;
                    if (date_diff_in_days <= 0)
                    {
                        field.ErrorMessage = "Invalid validity.notAfter, received " + field.DecodedData + " bytes, Expected minimum 1 day after ValiditynotBefore";
                    }
                }
            }
            else
            {
                field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} format, Supported UTC/Generalize Format", field.DataType);
            }
        }
        /// <summary>
        /// An OID mismatch is assigned and later messages are appended. With a null Value, the
        /// lifted comparison null &lt; 7 is false, so execution reaches the null branch. From 7
        /// bytes up, the byte at index 4 must be '-', or the byte at index 5 when the first byte is
        /// 0 and there are more than 7 bytes. For example, 7 bytes with '-' at index 4 pass, and 8
        /// bytes starting with 0 need the dash at index 5.
        /// </summary>
        public void VerifySubject(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid subject, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                if (field.Value?.Count < 7)
                    field.ErrorMessage += string.Format("Invalid subject, received {0}, Expected minimum 7 bytes string PTMC- + (2 alpha-numeric characters)", field.Value.Count);
                else if (field.Value == null)
                    field.ErrorMessage += "Invalid subject, received Values is too short, Expected minimum 7 bytes string PTMC- + (2 alpha-numeric characters)";
                else if (field.Value.Count <= 0)
                    field.ErrorMessage += "Invalid subject, received Values is too short, Expected minimum 7 bytes string PTMC- + (2 alpha-numeric characters)";
                else if (field.Value.Count > 6)
                {
                    int index = 4;
                    if (field.Value[0] == 00 && field.Value.Count > 7)
                        index = 5;
                    if (field.Value[index] != '-')
                        field.ErrorMessage += string.Format("Invalid subject, received {0} bytes, Expected after 5th byte dash, Eg: PTMC- + (2 alpha-numeric characters)", field.Value.Count);
                }
            }
        }
        /// <summary>
        /// The decoded OID text must equal the literal exactly.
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
        /// This checks the second algorithm OID the same way, against its own literal.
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
        /// A BIT STRING payload starts with an unused-bits byte, so 34 bytes hold a 33-byte
        /// compressed point and 66 bytes a 65-byte uncompressed one. When the first byte is 0, the
        /// next byte is taken as the point prefix: it must be 0x02 or 0x03 for 34 bytes, and 0x04
        /// for 66. Any other length is rejected.
        /// </summary>
        public void VerifysubjectPublicKeyInfosubjectPublicKey(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 34)
                {
                    int i = field.Value[0];
                    if (i == 0)
                        i = field.Value[1];
                    if (i != 0x02 && i != 0x03)
                        field.ErrorMessage = string.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm,Received {0}  In compressed EC point case frst bytes has to start at 0x02 or 0x03", i);
                }
                else if (field.Value.Count == 66)
                {
                    int i = field.Value[0];
                    if (i == 0)
                        i = field.Value[1];
                    if (i != 0x04)
                        field.ErrorMessage = string.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm,Received {0}  In Uncompressed EC point case frst bytes has to start at 0x04.", i);
                }
                else
                    field.ErrorMessage = string.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm, received {0} bytes, Expected CompressedEC: 33bytes, UnCompressedEC: 65bytes, ", field.Value.Count);
            }
        }
        /// <summary>
        /// The decoded OID text must equal the literal exactly.
        /// </summary>
        public void VerifyExtensions1(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "2.5.29.19")
                    field.ErrorMessage = "Invalid Extensions.1, received " + field.DecodedData + ", Expected 2.5.29.19";
            }
        }
        /// <summary>
        /// DER encodes BOOLEAN true as the single byte 0xFF. Any other byte fails, including other
        /// nonzero values, and so does any length other than 1.
        /// </summary>
        public void VerifyExtensions1Critical(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value != null && field.Value.Count == 1)
                {
                    if (field.Value[0] != 0xFF)
                        field.ErrorMessage = "Invalid Extensions.1.Critical, received " + field.DecodedData + ", Expected True (0xFF)";
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.1.Critical, received {0} bytes, Expected 1byte True (0xFF)", field.Value.Count);
            }
        }
        /// <summary>
        /// The same single-byte 0xFF rule, applied to the cA flag.
        /// </summary>
        public void VerifyExtensions1extnValueCA(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value != null && field.Value.Count == 1)
                {
                    if (field.Value[0] != 0xFF)
                        field.ErrorMessage = "Invalid Extensions.1.extnValue.CA, received " + field.DecodedData + ", Expected True (0xFF)";
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue.CA, received {0} bytes, Expected 1byte True (0xFF)", field.Value.Count);
            }
        }
        /// <summary>
        /// The payload must be one byte equal to 0.
        /// </summary>
        public void VerifyExtensions1extnValuepathLenContraint(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value != null && field.Value.Count == 1)
                {
                    if (field.Value[0] != 0)
                        field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue.pathLenConstraint, received {0}, Expected (0)", field.Value[0]);
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue.pathLenConstraint, received {0}, Expected (0)", field.Value);
            }
        }
        /// <summary>
        /// The decoded OID text must equal the literal exactly.
        /// </summary>
        public void VerifyExtensions2(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "2.23.148.1.1")
                    field.ErrorMessage = "Invalid Extensions2, received " + field.DecodedData + ", Expected 2.23.148.1.1";
            }
        }
        /// <summary>
        /// The same single-byte 0xFF rule as for the first extension's critical flag.
        /// </summary>
        public void VerifyExtensions2Critical(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value != null && field.Value.Count == 1)
                {
                    if (field.Value[0] != 0xFF)
                        field.ErrorMessage = "Invalid Extensions.2.Critical, received " + field.DecodedData + ", Expected True (0xFF)";
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.2.Critical, received {0} bytes, Expected 1byte True (0xFF)", field.Value.Count);
            }
        }
        /// <summary>
        /// Accepts 4 to 6 bytes and checks only the last four, which must be 00 00 00 01, so up to
        /// two leading bytes of any value pass. For example, 04 04 00 00 00 01 passes and 00 00 00
        /// 02 fails.
        /// </summary>
        public void VerifyExtensions2extnValue(CertificateFieldElement field)
        {
            if (field != null)
            {
                if ((field.Value.Count >= 4) && field.Value.Count <= 6)
                {
                    if (field.Value[field.Value.Count - 4] != 0 || field.Value[field.Value.Count - 3] != 0 || field.Value[field.Value.Count - 2] != 0 ||
                        field.Value[field.Value.Count - 1] != 1)
                        field.ErrorMessage = string.Format("Invalid Extensions.2.extnValue, received {0}, Expected 4 octets (bytes) 00 00 00 01", field.Value.Count);
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.2.extnValue, received {0}, Expected 4 octets (bytes)", field.Value.Count);
            }
        }
        /// <summary>
        /// Compares template 17's ReceivedOID with template 2's DecodedData. DecodeData sets both
        /// from decoded OID text, so identical OIDs pass. The message quotes template 2's
        /// ReceivedOID, which DecodeData sets to the same text.
        /// </summary>
        public void VerifySignatureAlgorithm(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != certificateFields[2].DecodedData)
                {
                    field.ErrorMessage = "Invalid SignatureAlgorithm w.r.t tbsCertificate, received " + field.ReceivedOID + " bytes, Expected " + certificateFields[2].ReceivedOID + " as like tbsCertificate ";
                }
            }
        }
        /// <summary>
        /// Assigns rather than appends a message naming the enum field, so any earlier text on that
        /// template is replaced.
        /// </summary>
        public void updateErrorWhileReading(CertificateFieldElement field)
        {
            field.ErrorMessage = string.Format("Invalid {0}, Error occured while reading Certificate", field.FieldName);
        }
    }
}
