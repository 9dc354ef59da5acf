/*
 * Parses one DER-encoded certificate, checks each field against a fixed profile, and keeps the raw
 * bytes, a SHA-256 hash, the decoded fields and a PEM rendering. UpdateCertificateFields resets
 * all state, hashes the input and walks it with the ASN.1 decoder. GetCertificateFieldElement
 * queues each primitive leaf. DecodeData then dequeues the leaves in fixed certificate order and
 * hands each one to UpdateFileds, which copies it into an indexed template and runs VerifyField's
 * per-field check. The decoder cursor ASN1Parser is shared state, and so is the notBefore date,
 * which must be stored before notAfter is checked. The signature algorithm check needs index 2 to
 * be filled first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AppFrameWork;
using TelbeTix;


namespace ElteNor
{
    /// <summary>
    /// Holds one certificate at a time. Each UpdateCertificateFields call replaces every
    /// collection, so results from an earlier call do not survive a later one, and readers should
    /// take what they need before parsing the next certificate.
    /// </summary>
    public class ManufacturerCACert
    {
        /// <summary>
        /// This is the same list object the caller passed to UpdateCertificateFields, not a copy,
        /// so later changes the caller makes show up here. Every re-walk in this class, including
        /// GetExpectedAN1Parser and UpdateCertificate, starts again from these bytes.
        /// </summary>
        public List<byte> m_RawData = null;
        /// <summary>
        /// SHA-256 digest of the whole input list: 32 bytes after the hashing step has run, and
        /// empty right after a reset or when the header check rejects the input.
        /// </summary>
        public List<byte> m_HashData = null;
        /// <summary>
        /// Raw bytes, header plus payload, of the first element the decoder reaches in the
        /// certificate.
        /// </summary>
        public List<byte> tbsCertificate = null;
        /// <summary>
        /// Filled only at the very end of DecodeData from two raw elements located by a fresh walk.
        /// It stays empty when decoding stops at any earlier field.
        /// </summary>
        public List<byte> signature = null;
        /// <summary>
        /// Nineteen templates addressed by fixed index, from 0 (version) to 18 (signature value).
        /// DecodeData and VerifySignatureAlgorithm use these indexes directly, so inserting or
        /// reordering entries in ResetManufacturereCert shifts every index used below.
        /// </summary>
        public List<CertificateFieldElement> certificateFields = null; 
        /// <summary>
        /// PEM text written by UpdateCertificate. It stays empty if parsing throws before that
        /// step.
        /// </summary>
        public StringBuilder ManufacturerCertificateFile = null;
        /// <summary>
        /// Shared decoder cursor. UpdateCertificateFields and GetExpectedAN1Parser replace it with
        /// a fresh decoder, and GetCertificateFieldElement reads whatever element it currently
        /// points at.
        /// </summary>
        private BRIVATRAAuthASN1Decoder ASN1Parser = null;
        /// <summary>
        /// Running start and stop byte numbers for the child entries UpdateFileds adds. Both
        /// restart at the caller's iByteStartIndex for each certificate.
        /// </summary>
        private int iByteStartInd = 0;
        private int iByteStopInd = 0;
        /// <summary>
        /// Whole-certificate error only. Problems with single fields are written to each template's
        /// own ErrorMessage instead.
        /// </summary>
        public string ErrorMessage = "";
        /// <summary>
        /// Start date written by VerifyValiditynotBefore and read by VerifyValiditynotAfter, so
        /// notBefore must be verified first. ResetManufacturereCert does not clear it.
        /// </summary>
        private DateTime iDateTimeStart = DateTime.MinValue;
        /// <summary>
        /// Flat, document-ordered list of primitive leaves, filled by the scan in
        /// UpdateCertificateFields and drained by DecodeData.
        /// </summary>
        private Queue<CertificateFieldElement> certificates = null;

        /// <summary>
        /// Runs the reset so that every list, the queue and the templates exist before any other
        /// member is used.
        /// </summary>
        public ManufacturerCACert()
        {
            ResetManufacturereCert();
        }

        /// <summary>
        /// Swaps in fresh empty collections and rebuilds the 19 templates. Each template carries
        /// the expected OID, where one applies, which the Verify methods compare with ReceivedOID.
        /// DecodeData matches types on the received leaves, not on a template's DataType, and it
        /// overwrites DataType on the two validity templates.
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
            // Index 0. VerifyVersion accepts only a payload that is the single byte 2.
            CertificateFieldElement temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.Version;
            temp.DataType = CertificateAsn1Type.INTEGER;
            temp.ValidFieldData = "2";
            certificateFields.Add(temp);

            // Index 1. VerifySerialNumber checks its length, its sign and any leading zero byte.
            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.serialNumber;
            temp.DataType = CertificateAsn1Type.INTEGER;
            temp.ValidFieldData = "10bytes";
            certificateFields.Add(temp);

            // Index 2. Its decoded OID is also the reference that VerifySignatureAlgorithm
            // compares index 17 against.
            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.signature;
            temp.OID = "1.2.840.10045.4.3.2";
            temp.DataType = CertificateAsn1Type.OID;
            temp.ValidFieldData = "1.2.840.10045.4.3.2";
            certificateFields.Add(temp);

            // Index 3. The OID here is the X.500 commonName attribute type; it is compared with
            // the OID that precedes the issuer name, which DecodeData stores in ReceivedOID.
            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.issuer;
            temp.OID = "2.5.4.3";
            temp.DataType = CertificateAsn1Type.UTF8String;
            temp.ValidFieldData = "2.5.4.3&WPCCA";
            certificateFields.Add(temp);

            // Indexes 4 and 5. DecodeData replaces DataType with the received UTCTime or
            // GeneralizedTime, because the verify methods pick the expected payload length from
            // it.
            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.validity_notBefore;
            temp.DataType = CertificateAsn1Type.GeneralizedTime;
            temp.ValidFieldData = "01.01.2000 00:00:00";
            certificateFields.Add(temp);

            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.validity_notAfter;
            temp.DataType = CertificateAsn1Type.GeneralizedTime;
            temp.ValidFieldData = "31.12.9999 11:59:59";
            certificateFields.Add(temp);

            temp = new CertificateFieldElement();
            // Index 6. It is checked in the same way as the issuer, but with a dash-position rule
            // in place of a text match.
            temp.FieldName = MsgDecodedEnum.subject;
            temp.OID = "2.5.4.3";
            temp.ValidFieldData = "2.5.4.3&7bytes";
            temp.DataType = CertificateAsn1Type.UTF8String;
            certificateFields.Add(temp);


            // Indexes 7 and 8 take two OIDs that appear one after the other in the public key
            // algorithm. Both must be OID leaves, or DecodeData stops with the error on index 7.
            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_algorithm;
            temp.OID = "1.2.840.10045.2.1";
            temp.ValidFieldData = "1.2.840.10045.2.1";
            temp.DataType = CertificateAsn1Type.OID;
            certificateFields.Add(temp);


            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1;
            temp.OID = "1.2.840.10045.3.1.7";
            temp.ValidFieldData = "1.2.840.10045.3.1.7";
            temp.DataType = CertificateAsn1Type.OID;
            certificateFields.Add(temp);

            // Index 9. The public key BIT STRING, whose payload must be 34 or 66 bytes.
            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey;
            temp.DataType = CertificateAsn1Type.BIT_STRING;
            temp.ValidFieldData = "";
            certificateFields.Add(temp);

            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.Extension_1;
            temp.OID = "2.5.29.19";
            temp.ValidFieldData = "2.5.29.19";
            temp.DataType = CertificateAsn1Type.OID;
            certificateFields.Add(temp);

            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.Extensions_1_critical;
            temp.DataType = CertificateAsn1Type.BOOLEAN;
            temp.ValidFieldData = "Trur/False";
            certificateFields.Add(temp);

            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.Extensions_1_extnValue_cA;
            temp.DataType = CertificateAsn1Type.BOOLEAN;
            temp.ValidFieldData = "Trur/False";
            certificateFields.Add(temp);

            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.Extensions_1_extnValue_path_LenConstraint;
            temp.DataType = CertificateAsn1Type.INTEGER;
            temp.ValidFieldData = "0";
            certificateFields.Add(temp);

            // Index 14. Indexes 15 and 16 hold this extension's critical flag and value.
            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.Extension_2;
            temp.OID = "2.23.148.1.1";
            temp.ValidFieldData = "2.23.148.1.1";
            temp.DataType = CertificateAsn1Type.OID;
            certificateFields.Add(temp);

            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.Extensions_2_critical;
            temp.DataType = CertificateAsn1Type.BOOLEAN;
            temp.ValidFieldData = "Trur/False";
            certificateFields.Add(temp);

            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.Extensions_2_extnValue;
            temp.DataType = CertificateAsn1Type.OCTET_STRING;
            temp.ValidFieldData = "4bytes";
            certificateFields.Add(temp);  

            // Index 17. The signature algorithm OID that follows the signed part;
            // VerifySignatureAlgorithm requires it to match index 2.
            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.signature_algorithm;
            temp.OID = "1.2.840.10045.4.3.2";
            temp.DataType = CertificateAsn1Type.BIT_STRING;
            certificateFields.Add(temp);

            // Index 18. It receives the INTEGER taken after the NULL that follows index 17.
            // VerifyField has no case for this name, so no content check runs on it.
            temp = new CertificateFieldElement();
            temp.FieldName = MsgDecodedEnum.signature_Value;
            temp.DataType = CertificateAsn1Type.INTEGER;
            certificateFields.Add(temp);
        }

        /// <summary>
        /// Entry point. It resets, hashes the input, queues the leaves, decodes them into the
        /// templates and builds the PEM text, in that order. When authMsgele is non-null, one child
        /// entry per decoded field is appended to it, with byte numbers counted from
        /// iByteStartIndex. Any exception ends the call with ErrorMessage set, skips the later
        /// steps, and keeps whatever earlier steps had filled.
        /// </summary>
        public void UpdateCertificateFields(List<byte> ManfacCert, QIMsgElement authMsgele = null,int iByteStartIndex = 0, bool isQi2 = false)
        {
            ResetManufacturereCert();
            // Reset has just allocated a fresh list, which this replaces with the caller's own
            // list.
            m_RawData = ManfacCert;
            try
            {
                // Only a SEQUENCE tag (0x30) followed by the two-byte long-form length marker
                // (0x82) is accepted. Input shorter than two bytes throws here, and the
                // catch below records it in ErrorMessage.
                if (m_RawData[0] == 0x30 && m_RawData[1] == 0x82)
                {
                    if (ManfacCert.Count > 0)
                    {
                        // Stop starts equal to start; UpdateFileds advances both as each field's
                        // payload is labelled.
                        iByteStartInd = iByteStartIndex;
                        iByteStopInd = iByteStartIndex;
                        // The hash covers the full input list as given, not just the signed part.
                        SHA256 hash = SHA256.Create();
                        m_HashData.AddRange(hash.ComputeHash(m_RawData.ToArray()));

                        /************  ManfacCert  *******************/
                        ASN1Parser = new BRIVATRAAuthASN1Decoder(ManfacCert.ToArray(), 0);
                        // One step from the start puts the decoder on its first element, and that
                        // element's raw bytes become tbsCertificate.
                        ASN1Parser.MoveNext();
                        tbsCertificate = ASN1Parser.GetTagRawData().ToList();

                        // A second decoder over the same bytes walks the whole certificate for the
                        // leaf scan. It stays in ASN1Parser, which GetCertificateFieldElement
                        // reads on each step.
                        ASN1Parser = new BRIVATRAAuthASN1Decoder(m_RawData.ToArray(), 0);
                        ASN1Parser.MoveNext();
                        // Visits every element the decoder yields. Only the eight listed primitive
                        // types are queued, in document order; any other tag name, such as a
                        // container or NULL, is passed over, so DecodeData sees a flat list of
                        // leaves.
                        do
                        {
                            if (ASN1Parser.TagName == CertificateAsn1Type.INTEGER.ToString() || ASN1Parser.TagName == CertificateAsn1Type.OID.ToString() || 
                                ASN1Parser.TagName == CertificateAsn1Type.GeneralizedTime.ToString() || ASN1Parser.TagName == CertificateAsn1Type.UTCTime.ToString() || 
                                ASN1Parser.TagName == CertificateAsn1Type.UTF8String.ToString() || ASN1Parser.TagName == CertificateAsn1Type.OCTET_STRING.ToString() || 
                                ASN1Parser.TagName == CertificateAsn1Type.BIT_STRING.ToString() || ASN1Parser.TagName == CertificateAsn1Type.BOOLEAN.ToString())
                            {
                                CertificateAsn1Type IAtype;
                                // TagName has just matched one of these enum names, so this parse
                                // succeeds and IAtype is that type.
                                Enum.TryParse(ASN1Parser.TagName, out IAtype);
                                // This reads the element the decoder is on now, so it must run
                                // before the next MoveNext in the loop condition.
                                certificates.Enqueue(GetCertificateFieldElement(IAtype));
                            }
                        } while (ASN1Parser.MoveNext());

                        // UpdateCertificate runs after DecodeData. If X509Certificate2 rejects the
                        // bytes, it throws, the PEM text stays empty, and the catch below
                        // records it in ErrorMessage.
                        DecodeData(authMsgele);
                        // DecodeData returns normally when it stops at a mismatched field, so the
                        // PEM text is still produced in that case. A certificate that fails the
                        // field checks can therefore still yield PEM output.
                        UpdateCertificate();
                    }
                }
                else
                    ErrorMessage = "Invalid Manufacturer Certificte, Expected First byte is 0x30 and second one 0x82";
            }catch(Exception ex)
            {
                // The exception text goes after a fixed prefix. Partial results, such as the hash
                // and any templates already filled, are kept.
                ErrorMessage = "Invalid Manufacturer Certificte, Error occured while reading Certificate: " + ex.Message;
            }
        }

        /// <summary>
        /// This walks the queued leaf elements in fixed certificate order and fills
        /// certificateFields by index, from 0 (version) through 18 (signature value). At the first
        /// element with an unexpected type it records an error on that field and stops. The check
        /// for more than 13 queued elements is the only length guard. With fewer than about 23
        /// leaves, a later Dequeue throws InvalidOperationException, which the caller's catch
        /// records in ErrorMessage.
        /// </summary>
        public void DecodeData(QIMsgElement authMsgele)
        {
            // With 13 or fewer queued leaves, nothing happens: no template is filled and no field
            // error is set. A full pass dequeues 24 leaves.
            if (certificates.Count > 13)
            {
                CertificateFieldElement certificateField = certificates.Dequeue();

                // Version Field
                if (certificateField.DataType != CertificateAsn1Type.INTEGER)
                {
                    // Each failure branch writes a generic read message to that template and
                    // returns. Templates after it keep their empty contents and are never
                    // verified.
                    updateErrorWhileReading(certificateFields[0]);
                    return; // nothign's to read further
                }
                else
                {
                    // UpdateFileds also runs the field's check, so the version is verified at this
                    // point.
                    UpdateFileds(0, authMsgele, certificateField);

                    //Serial Number Field
                    certificateField = certificates.Dequeue();
                    if (certificateField.DataType != CertificateAsn1Type.INTEGER)
                    {
                        updateErrorWhileReading(certificateFields[1]);
                        return; // nothign's to read further
                    }
                    else
                    {
                        UpdateFileds(1, authMsgele, certificateField);

                        certificateField = certificates.Dequeue();
                        if (certificateField.DataType != CertificateAsn1Type.OID)
                        {
                            updateErrorWhileReading(certificateFields[2]);
                            return; // nothign's to read further
                        }
                        else
                        {
                            // Index 2 must be filled before index 17 is read, because
                            // VerifySignatureAlgorithm compares against its DecodedData.
                            certificateFields[2].ReceivedOID = certificateField.DecodedData;
                            UpdateFileds(2, authMsgele, certificateField);

                            //Issuer Field
                            CertificateFieldElement issuerOID = certificates.Dequeue();
                            certificateField = certificates.Dequeue();

                            // The error fires only when the first leaf is an OID and the second is
                            // not UTF8String. If the first leaf is not an OID, the pair is
                            // accepted and VerifyIssuer compares its decoded text with the
                            // expected OID.
                            if (issuerOID.DataType == CertificateAsn1Type.OID && certificateField.DataType != CertificateAsn1Type.UTF8String)
                            {
                                updateErrorWhileReading(certificateFields[3]);
                                return; // nothign's to read further
                            }
                            else
                            {
                                // ReceivedOID is set before UpdateFileds because VerifyIssuer,
                                // reached through VerifyField inside that call, compares it with
                                // the template OID.
                                certificateFields[3].ReceivedOID = issuerOID.DecodedData;
                                UpdateFileds(3, authMsgele, certificateField);

                                //ValiditynotBefore Field
                                certificateField = certificates.Dequeue();
                                // Either time type is accepted for notBefore.
                                if (certificateField.DataType != CertificateAsn1Type.GeneralizedTime && certificateField.DataType != CertificateAsn1Type.UTCTime)
                                {
                                    updateErrorWhileReading(certificateFields[4]);
                                    return; // nothign's to read further
                                }
                                else
                                {
                                    // Copying the received type lets VerifyValiditynotBefore
                                    // choose between the 13-byte UTCTime and the 15-byte
                                    // GeneralizedTime length check.
                                    certificateFields[4].DataType = certificateField.DataType;
                                    // This verification stores iDateTimeStart, which the notAfter
                                    // check below subtracts, so the two calls must stay in this
                                    // order.
                                    UpdateFileds(4, authMsgele, certificateField);

                                    // ValiditynotAfter Field
                                    certificateField = certificates.Dequeue();
                                    if (certificateField.DataType != CertificateAsn1Type.GeneralizedTime && certificateField.DataType != CertificateAsn1Type.UTCTime)
                                    {
                                        updateErrorWhileReading(certificateFields[5]);
                                        return; // nothign's to read further
                                    }
                                    else
                                    {
                                        certificateFields[5].DataType = certificateField.DataType;
                                        UpdateFileds(5, authMsgele, certificateField);

                                        //Subject OID Field
                                        CertificateFieldElement subjectOID = certificates.Dequeue();
                                        certificateField = certificates.Dequeue();

                                        if (subjectOID.DataType == CertificateAsn1Type.OID && certificateField.DataType != CertificateAsn1Type.UTF8String)
                                        {
                                            updateErrorWhileReading(certificateFields[6]);
                                            return; // nothign's to read further
                                        }
                                        else
                                        {
                                            // ReceivedOID is set before verification, as for the
                                            // issuer, because VerifySubject compares it with the
                                            // template OID.
                                            certificateFields[6].ReceivedOID = subjectOID.DecodedData;
                                            UpdateFileds(6, authMsgele, certificateField);

                                            // subjectPublicKeyInfoalgorithm Field
                                            CertificateFieldElement subjectPublicKeyInfoalgorithm1 = certificates.Dequeue();
                                            CertificateFieldElement subjectPublicKeyInfoalgorithm2 = certificates.Dequeue();
                                            if (subjectPublicKeyInfoalgorithm1.DataType != CertificateAsn1Type.OID || subjectPublicKeyInfoalgorithm2.DataType != CertificateAsn1Type.OID)
                                            {
                                                updateErrorWhileReading(certificateFields[7]);
                                                return; // nothign's to read further
                                            }
                                            else
                                            {
                                                // Each OID goes to its own template and is checked
                                                // by its own verify method.
                                                certificateFields[7].ReceivedOID = subjectPublicKeyInfoalgorithm1.DecodedData;
                                                UpdateFileds(7, authMsgele, subjectPublicKeyInfoalgorithm1);

                                                certificateFields[8].ReceivedOID = subjectPublicKeyInfoalgorithm2.DecodedData;
                                                UpdateFileds(8, authMsgele, subjectPublicKeyInfoalgorithm2);

                                                // subjectPublicKeyInfosubjectPublicKey Field
                                                certificateField = certificates.Dequeue();
                                                if (certificateField.DataType != CertificateAsn1Type.BIT_STRING)
                                                {
                                                    updateErrorWhileReading(certificateFields[9]);
                                                    return; // nothign's to read further
                                                }
                                                else
                                                {
                                                    // VerifysubjectPublicKeyInfosubjectPublicKey checks
                                                    // the payload length and the first point byte.
                                                    UpdateFileds(9, authMsgele, certificateField);


                                                    //Extensions1 OID Field
                                                    certificateField = certificates.Dequeue();
                                                    if (certificateField.DataType != CertificateAsn1Type.OID)
                                                    {
                                                        updateErrorWhileReading(certificateFields[10]);
                                                        return; // nothign's to read further
                                                    }
                                                    else
                                                    {
                                                        // ReceivedOID is set, but VerifyExtensions1 compares
                                                        // DecodedData, which UpdateFileds copies in.
                                                        certificateFields[10].ReceivedOID = certificateField.DecodedData;
                                                        UpdateFileds(10, authMsgele, certificateField);

                                                        // Extensions1 Critical Field
                                                        certificateField = certificates.Dequeue();
                                                        if (certificateField.DataType != CertificateAsn1Type.BOOLEAN)
                                                        {
                                                            updateErrorWhileReading(certificateFields[11]);
                                                            return; // nothign's to read further
                                                        }
                                                        else
                                                        {
                                                            UpdateFileds(11, authMsgele, certificateField);

                                                            // Extensions1 extnValueCA Field
                                                            CertificateFieldElement Extensions1extnValue = certificates.Dequeue();
                                                            CertificateFieldElement Extensions1extnValueCA = certificates.Dequeue();
                                                            
                                                            if (Extensions1extnValueCA.DataType != CertificateAsn1Type.BOOLEAN)
                                                            {
                                                                updateErrorWhileReading(certificateFields[12]);
                                                                return; // nothign's to read further
                                                            }
                                                            else
                                                            {
                                                                UpdateFileds(12, authMsgele, Extensions1extnValueCA);

                                                                //Extensions1 extnValuepathLenContraint Field
                                                                certificateField = certificates.Dequeue();
                                                                if (certificateField.DataType != CertificateAsn1Type.INTEGER)
                                                                {
                                                                    updateErrorWhileReading(certificateFields[13]);
                                                                    return; // nothign's to read further
                                                                }
                                                                else
                                                                {
                                                                    // The path length must be a single zero byte for
                                                                    // VerifyExtensions1extnValuepathLenContraint to
                                                                    // pass.
                                                                    UpdateFileds(13, authMsgele, certificateField);

                                                                    //Extensions2 OID Field
                                                                    certificateField = certificates.Dequeue();
                                                                    if (certificateField.DataType != CertificateAsn1Type.OID)
                                                                    {
                                                                        updateErrorWhileReading(certificateFields[14]);
                                                                        return; // nothign's to read further
                                                                    }
                                                                    else
                                                                    {
                                                                        certificateFields[14].ReceivedOID = certificateField.DecodedData;
                                                                        UpdateFileds(14, authMsgele, certificateField);

                                                                        // Extensions2 Critical Field
                                                                        certificateField = certificates.Dequeue();
                                                                        if (certificateField.DataType != CertificateAsn1Type.BOOLEAN)
                                                                        {
                                                                            updateErrorWhileReading(certificateFields[15]);
                                                                            return; // nothign's to read further
                                                                        }
                                                                        else
                                                                        {
                                                                            UpdateFileds(15, authMsgele, certificateField);

                                                                             // Extensions2 extnValue Field
                                                                            CertificateFieldElement Extensions3extnValue1 = certificates.Dequeue();
                                                                            CertificateFieldElement  Extensions3extnValue2 = certificates.Dequeue();
                                                                            if (Extensions3extnValue1.DataType != CertificateAsn1Type.OCTET_STRING || Extensions3extnValue2.DataType != CertificateAsn1Type.OCTET_STRING)
                                                                            {
                                                                                updateErrorWhileReading(certificateFields[15]);
                                                                                return; // nothign's to read further
                                                                            }
                                                                            else
                                                                            {
                                                                                UpdateFileds(16, authMsgele, Extensions3extnValue1);

                                                                                // SignatureAlgorithmOID
                                                                                certificateField = certificates.Dequeue();
                                                                                if (certificateField.DataType == CertificateAsn1Type.OID)
                                                                                {
                                                                                    // ReceivedOID must be set before UpdateFileds,
                                                                                    // because VerifySignatureAlgorithm compares it with
                                                                                    // index 2.
                                                                                    certificateFields[17].ReceivedOID = certificateField.DecodedData;
                                                                                    UpdateFileds(17, authMsgele, certificateField);
                                                                                }
                                                                                else
                                                                                {
                                                                                    updateErrorWhileReading(certificateFields[15]);
                                                                                    return; // nothign's to read further
                                                                                }
                                                                                
                                                                                // SignatureValue Field
                                                                                certificateField = certificates.Dequeue();
                                                                                Extensions3extnValue2 = certificates.Dequeue();
                                                                                if ( Extensions3extnValue2.DataType == CertificateAsn1Type.INTEGER && certificateField.DataType == CertificateAsn1Type.NULL)
                                                                                {
                                                                                    UpdateFileds(18, authMsgele, Extensions3extnValue2);
                                                                                }
                                                                                else
                                                                                {
                                                                                    updateErrorWhileReading(certificateFields[18]);
                                                                                    return; // nothign's to read further
                                                                                }
                                                                                // Re-walks the certificate from the start and leaves
                                                                                // ASN1Parser on the fourth OCTET_STRING: the count
                                                                                // argument is 3, and matches are counted from zero.
                                                                                // Its raw bytes start the signature list.
                                                                                GetExpectedAN1Parser(CertificateAsn1Type.OCTET_STRING, 3 ,"");
                                                                                signature = ASN1Parser.GetTagRawData().ToList();

                                                                                // Skip two ASN.1 elements to reach the next signature part.
                                                                                ASN1Parser.MoveNext();
                                                                                ASN1Parser.MoveNext();
                                                                                // The element reached after the two steps is
                                                                                // appended, so signature holds two raw elements back
                                                                                // to back.
                                                                                signature.AddRange(ASN1Parser.GetTagRawData().ToList());
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the shared ASN1Parser to a chosen element with a fresh walk from the start of
        /// m_RawData, so any earlier position is lost. With an empty OID, it stops at match number
        /// icount, counted from zero, of asn1Type; UTCTime and GeneralizedTime are counted as one
        /// kind. With an OID given, it counts OID elements whose decoded text contains that OID,
        /// and from match icount onward it stops at the next element of asn1Type. Nothing reports a
        /// miss, so callers read whatever element the parser ends on.
        /// </summary>
        public void GetExpectedAN1Parser(CertificateAsn1Type asn1Type, int icount, string OID = "")
        {
            try
            {
                // A new decoder is created so that the count always begins at the first element,
                // whatever the previous position was.
                ASN1Parser = new BRIVATRAAuthASN1Decoder(m_RawData.ToArray(), 0);
                ASN1Parser.MoveNext();
                int iFiledCount = 0;
                bool bOIDParsingCompleteFlag = false;
                do
                {
                    if (OID == "")
                    {
                        if (asn1Type == CertificateAsn1Type.UTCTime || asn1Type == CertificateAsn1Type.GeneralizedTime)
                        {
                            if (ASN1Parser.TagName == CertificateAsn1Type.UTCTime.ToString() || ASN1Parser.TagName == CertificateAsn1Type.GeneralizedTime.ToString())
                            {
                                // Example with icount 3: the first three matches raise the count
                                // to 1, 2 and 3, and the fourth breaks because the count already
                                // equals 3.
                                if (iFiledCount >= icount)
                                {
                                    break;
                                }
                                iFiledCount++;
                            }
                        }
                        else if (ASN1Parser.TagName == asn1Type.ToString())
                        {
                            if (iFiledCount >= icount)
                            {
                                break;
                            }
                            iFiledCount++;
                        }
                    }
                    else
                    {
                        if (ASN1Parser.TagName == CertificateAsn1Type.OID.ToString())
                        {
                            //To take Correct Prefix string
                            AuthASN1Decoder asn1Decoder = new AuthASN1Decoder();
                            CertificateAsn1Type IAtype;
                            Enum.TryParse(ASN1Parser.TagName, out IAtype);
                            // The match uses Contains rather than equality, so a shorter OID such
                            // as 1.2.3 also matches decoded text 1.2.3.4.
                            string receivedOID = asn1Decoder.GetDecodedValue(ASN1Parser.GetPayload(), IAtype);
                            if (receivedOID.Contains(OID))
                            {
                                // Once the count reaches icount, the flag stays set and the count
                                // is not reset. The check below then breaks on the first element
                                // of asn1Type from here on, which is this same element when
                                // asn1Type is OID.
                                if (iFiledCount >= icount)
                                    bOIDParsingCompleteFlag = true;
                                else
                                    iFiledCount++;
                            }
                        }
                        if (bOIDParsingCompleteFlag && ASN1Parser.TagName == asn1Type.ToString())
                        {
                            if (iFiledCount >= icount)
                            {
                                break;
                            }
                            iFiledCount++;
                        }
                    }
                } while (ASN1Parser.MoveNext());
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Copies one queued leaf into the template at Fieldindex, runs that template's check, and
        /// adds a child entry when authMsgele is non-null. Lists are appended to rather than
        /// replaced, so this relies on ResetManufacturereCert having emptied them. Any value a
        /// check reads from the template, such as ReceivedOID or the time DataType, must be set
        /// before this call.
        /// </summary>
        public void UpdateFileds(int Fieldindex, QIMsgElement authMsgele,CertificateFieldElement certificateField)
        {
            AuthASN1Decoder asn1Decoder = new AuthASN1Decoder();
            certificateFields[Fieldindex].TagRawBytes.AddRange(certificateField.TagRawBytes);
            // This is taken after the append, so it equals this leaf's byte count only because the
            // list started empty.
            certificateFields[Fieldindex].TotalBytesLength = certificateFields[Fieldindex].TagRawBytes.Count;
            certificateFields[Fieldindex].Value.AddRange(certificateField.Value);
            certificateFields[Fieldindex].TagHeader.AddRange(certificateField.TagHeader);
            certificateFields[Fieldindex].OffSet = certificateField.OffSet;
            certificateFields[Fieldindex].DecodedData = certificateField.DecodedData;
            // The check runs right after the copy, so it sees this leaf's data and whatever the
            // caller set beforehand.
            VerifyField(certificateFields[Fieldindex]);
            if (authMsgele != null)
            {
                // Byte labels count payload bytes only and number them back to back. Starting at 0
                // with a 1-byte payload, stop stays 0 and the label is B0_B0; then start becomes 1
                // and stop becomes 1. A 10-byte payload next gives stop 10 and label B1_B10, then
                // start 11 and stop 11. An empty payload labels stop one below start.
                iByteStopInd += certificateFields[Fieldindex].Value.Count -1;
                QIMsgElement msgQele = new QIMsgElement(certificateFields[Fieldindex].FieldName, -1, -1, certificateFields[Fieldindex].DecodedData, "B" + iByteStartInd + "_B" + iByteStopInd, "[7:0]");
                msgQele.PayloadBytes.AddRange(certificateFields[Fieldindex].Value);
                iByteStartInd += certificateFields[Fieldindex].Value.Count;
                iByteStopInd++;
                authMsgele.ChildElement.Add(msgQele);
            }
        }

        /// <summary>
        /// Builds an element from the decoder's current position without moving the decoder. When
        /// the offset plus the tag length is not below the length of m_RawData, it returns an
        /// element with default fields, and DecodeData then sees the default DataType.
        /// </summary>
        public CertificateFieldElement GetCertificateFieldElement( CertificateAsn1Type asn1Type)
        {
            AuthASN1Decoder asn1Decoder = new AuthASN1Decoder();
            CertificateFieldElement certificatF = new CertificateFieldElement();
            if (ASN1Parser.Offset + ASN1Parser.TagLength < m_RawData.Count)
            {
                certificatF.TagRawBytes.AddRange(ASN1Parser.GetTagRawData());
                certificatF.TotalBytesLength = certificatF.TagRawBytes.Count;
                certificatF.Value.AddRange(ASN1Parser.GetPayload());
                certificatF.TagHeader.AddRange(ASN1Parser.GetHeader());
                certificatF.OffSet = ASN1Parser.Offset;
                certificatF.DataType = asn1Type;
                // The decoded text comes from a separate decoder's GetDecodedValue on the payload,
                // using the tag type chosen by the caller.
                certificatF.DecodedData = asn1Decoder.GetDecodedValue(ASN1Parser.GetPayload(), asn1Type);
            }
            return certificatF;
        }

        public bool VerifyCertificateSignature()
        {
            bool result = false;

            return result;
        }

        /// <summary>
        /// Loads m_RawData as an X509Certificate2 and writes its DER export in PEM form: a BEGIN
        /// line, then Base64 with inserted line breaks, then an END line. AppendLine ends the
        /// Base64 block with a newline, so the END line starts on its own line.
        /// </summary>
        private void UpdateCertificate()
        {
            X509Certificate2 cert = new X509Certificate2(m_RawData.ToArray());
            ManufacturerCertificateFile.AppendLine("-----BEGIN CERTIFICATE-----");
            ManufacturerCertificateFile.AppendLine(Convert.ToBase64String(cert.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks));
            ManufacturerCertificateFile.AppendLine("-----END CERTIFICATE-----");
        }

        /// <summary>
        /// Dispatches on FieldName to the matching check. signature_Value and any other name fall
        /// to the default case and are not checked. A check that passes leaves the field's
        /// ErrorMessage as it was.
        /// </summary>
        public void VerifyField(CertificateFieldElement field)
        {
            switch(field.FieldName)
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

                default:
                    break;


            }
        }
        /// <summary>
        /// Passes only a one-byte payload equal to 2. A longer payload fails even if it encodes 2
        /// with a leading zero, and an empty or null payload also gets the multi-byte message.
        /// </summary>
        public void VerifyVersion(CertificateFieldElement field)
        {
            if(field != null)
            {
                if (field.Value?.Count == 1)
                {
                    if (field.Value[0] != 2)
                        field.ErrorMessage = string.Format("Invalid Version, 0x {0:X2}, Expected 0x02=X.509v3", field.Value[0]);
                }
                else
                    field.ErrorMessage = "Invalid Version more bytes received, Expected 0x02=X.509v3";
            }
        }

        /// <summary>
        /// Allows at most nine bytes, plus one leading zero byte when the byte after it is not
        /// zero. Examples: 10 bytes starting 00 8A pass; 10 bytes starting 01 fail as too long; 10
        /// bytes starting 00 00 fail with the extra-zero message; 11 bytes always fail. For nine
        /// bytes or fewer, the sign test comes first, so the single byte 00 decodes to 0 and gets
        /// the positive-value message rather than the leading-zero one.
        /// </summary>
        public void VerifySerialNumber(CertificateFieldElement field)
        {
            if(field != null)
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
                    // A decoded value of 0 or any text with a minus sign is rejected before the
                    // leading-byte test.
                    if (field.DecodedData == "0" || field.DecodedData.Contains("-"))
                    {
                        field.ErrorMessage = "SerialNumber must be positive values";
                    }
                    else if (field.Value.Count <= 9 && field.Value[0] == 0)
                    {
                        field.ErrorMessage = "Invalid SerialNumber Field: Received leading extra 0";
                    }
                }
            }
        }

        /// <summary>
        /// Compares the decoded text exactly with the one accepted OID string.
        /// </summary>
        public void VerifySignature(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "1.2.840.10045.4.3.2")
                    field.ErrorMessage = "Invalid Signature, received " + field.DecodedData +", Expected 1.2.840.10045.4.3.2";
            }
        }

        /// <summary>
        /// Both checks can fire. The first assigns its message ending in a newline, and the second
        /// appends, so the two messages combine.
        /// </summary>
        public void VerifyIssuer(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.ReceivedOID != field.OID)
                    field.ErrorMessage = "Invalid Issuer, received OID is " + field.ReceivedOID + ", Expected OID is " + field.OID + ". \n";
                if (!field.DecodedData.Contains("WPCCA"))
                    field.ErrorMessage += "Invalid Issuer, received " + field.DecodedData + ", Expected WPCCA + (One Character suffix)";
            }
        }
        /// <summary>
        /// The UTCTime payload must be 13 bytes (YYMMDDHHMMSSZ) and the GeneralizedTime payload 15
        /// bytes (YYYYMMDDHHMMSSZ). A wrong length is recorded but parsing goes on.
        /// Convert.ToDateTime parses with the current culture and throws on text it cannot read,
        /// and that exception leaves DecodeData and ends UpdateCertificateFields through its catch.
        /// </summary>
        public void VerifyValiditynotBefore(CertificateFieldElement field)
        {
            if (field.DataType == CertificateAsn1Type.UTCTime)
            {
                if (field.Value.Count != 13)
                    field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} bytes, Expected 13bytes", field.Value.Count);

                // Only the text before the first space is parsed, so a decoded value shaped as
                // date, space, time keeps only its date part, and the stored start has no time of
                // day.
                string str = field.DecodedData.Replace(' ', '#');
                string[] s = str.Split('#');
                if (s.Count() != 0)
                {
                    iDateTimeStart = Convert.ToDateTime(s[0]);
                }
            }
            else if (field.DataType == CertificateAsn1Type.GeneralizedTime)
            {
                if (field.Value.Count != 15)
                    field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} bytes, Expected 15bytes", field.Value.Count);
                string str = field.DecodedData.Replace(' ', '#');
                string[] s = str.Split('#');
                if (s.Count() != 0)
                {
                    iDateTimeStart = Convert.ToDateTime(s[0]);
                }
            }
            else
            {
                field.ErrorMessage = string.Format("Invalid validity.notBefore, received {0} format, Supported UTC/Generalize Format", field.DataType);
            }
        }

        /// <summary>
        /// Subtracts the stored notBefore date from this one. Because both keep only their date
        /// part, the difference is in whole days: the same calendar day gives 0 and fails, and the
        /// next day gives 1 and passes. A wrong byte count is recorded first, and the day check may
        /// then replace that message.
        /// </summary>
        public void VerifyValiditynotAfter(CertificateFieldElement field)
        {
            DateTime iDateTimeEnd = DateTime.Now;
            if (field.DataType == CertificateAsn1Type.UTCTime)
            {
                if (field.Value.Count != 13)
                    field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} bytes, Expected 13bytes", field.Value.Count);

                string str = field.DecodedData.Replace(' ', '#');
                string[] s = str.Split('#');
                if (s.Count() != 0)
                {
                    iDateTimeEnd = Convert.ToDateTime(s[0]);
                    double iExpire = (iDateTimeEnd - iDateTimeStart).TotalDays;
                    if (iExpire <= 0)
                    {
                        field.ErrorMessage = "Invalid validity.notAfter, received " + field.DecodedData + " bytes, Expected minimum 1 day after ValiditynotBefore";
                    }
                }
            }
            else if (field.DataType == CertificateAsn1Type.GeneralizedTime)
            {
                if (field.Value.Count != 15)
                    field.ErrorMessage = string.Format("Invalid validity.notAfter, received {0} bytes, Expected 15bytes", field.Value.Count);
                string str = field.DecodedData.Replace(' ', '#');
                string[] s = str.Split('#');
                if (s.Count() != 0)
                {
                    iDateTimeEnd = Convert.ToDateTime(s[0]);
                    double iExpire = (iDateTimeEnd - iDateTimeStart).TotalDays;
                    if (iExpire <= 0)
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
        /// An OID mismatch assigns the message, and later checks append to it. A payload under 7
        /// bytes fails. Otherwise the dash (byte 45, ASCII '-') must be at index 4, or at index 5
        /// when the first byte is 0 and there are more than 7 bytes. Example: ABCD-EF has its dash
        /// at index 4 and passes; prepending a 0 byte shifts the dash to index 5.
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
                    int startIndex = 4;
                    if (field.Value[0] == 0 && field.Value.Count > 7)
                        startIndex = 5;
                    if (field.Value[startIndex] != 45)
                        field.ErrorMessage += string.Format("Invalid subject, received {0} bytes, Expected after 5th byte dash, Eg: PTMC- + (2 alpha-numeric characters)", field.Value.Count);
                }
            }
            
            
        }
        public void VerifysubjectPublicKeyInfo1(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "1.2.840.10045.2.1")
                    field.ErrorMessage = "Invalid subjectPublicKeyInfo.algorithm, received " + field.DecodedData + ", Expected 1.2.840.10045.2.1";
            }
        }

        public void VerifysubjectPublicKeyInfo2(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.DecodedData != "1.2.840.10045.3.1.7")
                    field.ErrorMessage = "Invalid subjectPublicKeyInfo.algorithm, received " + field.DecodedData + ", Expected 1.2.840.10045.3.1.7";
            }
        }
        /// <summary>
        /// A BIT STRING payload begins with its unused-bits byte, so 34 bytes is that byte plus a
        /// 33-byte compressed EC point, and 66 bytes is that byte plus a 65-byte uncompressed
        /// point. The point's first byte is read at index 0, or at index 1 when index 0 is zero.
        /// Compressed points must start with 0x02 or 0x03 and uncompressed points with 0x04; any
        /// other length fails.
        /// </summary>
        public void VerifysubjectPublicKeyInfosubjectPublicKey(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 34)
                {
                    int octet = field.Value[0];
                    if (octet == 0) octet = field.Value[1];
                    if (octet != 0x02 && octet != 0x03)
                        field.ErrorMessage = string.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm,Received {0}  In compressed EC point case frst bytes has to start at 0x02 or 0x03", octet);
                }
                else if (field.Value.Count == 66)
                {
                    int octet = field.Value[0];
                    if (octet == 0) octet = field.Value[1];
                    if (octet != 0x04)
                        field.ErrorMessage = string.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm,Received {0}  In Uncompressed EC point case frst bytes has to start at 0x04.", octet);
                }
                else
                    field.ErrorMessage = string.Format("Invalid subjectPublic_KeyInfo_subject_PublicKey.algorithm, received {0} bytes, Expected CompressedEC: 33bytes, UnCompressedEC: 65bytes, ", field.Value.Count);
            }
        }

        /// <summary>
        /// Exact string match with the basic constraints OID.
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
        /// DER encodes BOOLEAN true as the single byte 0xFF, so only that passes; 0x00 or a payload
        /// of any other length fails.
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
        /// Same rule as the critical flag: the cA flag must be the single byte 0xFF.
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
        /// Only a single zero byte passes. A longer payload is reported as hyphen-separated hex
        /// from BitConverter.ToString, such as 00-01.
        /// </summary>
        public void VerifyExtensions1extnValuepathLenContraint(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 1)
                {
                    if (field.Value[0] != 0)
                        field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue.pathLenConstraint, received {0}, Expected (0)", field.Value[0]);
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.1.extnValue.pathLenConstraint, received {0}, Expected (0)", BitConverter.ToString(field.Value.ToArray()));
            }
        }
        /// <summary>
        /// Exact string match with the one accepted OID.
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
        /// Same single-byte 0xFF rule as the first extension's critical flag.
        /// </summary>
        public void VerifyExtensions2Critical(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count == 1)
                {
                    if (field.Value[0] != 0xFF)
                        field.ErrorMessage = "Invalid Extensions.2.Critical, received " + field.DecodedData + ", Expected True (0xFF)";
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.2.Critical, received {0} bytes, Expected 1byte True (0xFF)", field.Value.Count);
            }
        }

        /// <summary>
        /// Payloads of 4 to 6 bytes pass if their last four bytes are 00 00 00 01; any earlier
        /// bytes are not examined. Example: 6 bytes xx xx 00 00 00 01 pass, with indexes 2 to 5
        /// read. Payloads of 3 or 7 bytes fail on length alone.
        /// </summary>
        public void VerifyExtensions2extnValue(CertificateFieldElement field)
        {
            if (field != null)
            {
                if (field.Value.Count >= 4 && field.Value.Count <= 6)
                {
                    if (!(field.Value[field.Value.Count-4] == 0x00 && field.Value[field.Value.Count - 3] == 0x00 && field.Value[field.Value.Count - 2] == 0x00 && field.Value[field.Value.Count - 1] == 0x01))
                        field.ErrorMessage = string.Format("Invalid Extensions.2.extnValue, received {0}, Expected 4 octets (bytes) 00 00 00 01", field.Value.Count);
                }
                else
                    field.ErrorMessage = string.Format("Invalid Extensions.2.extnValue, received {0}, Expected 4 octets (bytes)", field.Value.Count);
            }
        }

        /// <summary>
        /// Compares this field's ReceivedOID with index 2's DecodedData, so index 2 must already be
        /// filled, and DecodeData fills it earlier. DecodeData sets index 2's ReceivedOID and
        /// DecodedData to the same decoded text, so the message shows the value that was compared.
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
        /// Overwrites any earlier message on the template with a generic read error that names the
        /// field.
        /// </summary>
        public void updateErrorWhileReading(CertificateFieldElement field)
        {
            field.ErrorMessage = string.Format("Invalid {0}, Error occured while reading Certificate", field.FieldName);
        }
    }
}
