/*
 * Rebuilds the raw bytes of a product CA certificate so that they match the values held in a given
 * AuthCertificate. The stored DER bytes are decoded into an AuthTree, and each known certificate
 * field is then handled in a fixed order: version, serial number, signature, issuer, validity,
 * subject attributes, public key info and the first extension. For each field, the element
 * recorded in ProductCA.certificateFields is compared with the requested value. When they differ,
 * the value is re-encoded as a tag-length-value triple and handed to the decoder's
 * SaveEditedCertificateChanges together with the tree root. The tree's RawData is returned at the
 * end, so the result carries every edit saved along the way.
 */
using AppFrameWork;
using TelbeTix;
using LordeLix;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using ProductCACert = ElteNor.ProductCACert;

namespace QiDataModelTPR
{
    public partial class ControllerHelperTPR : IcontrollerHelper
    {
        /// <summary>
        /// Besides Version and serialNumber, which use null-conditional access, the lookups need
        /// ProductCA.certificateFields to hold an element for every other listed FieldName, and
        /// certificate.ProductCertificate must be non-null. Those reads dereference their results
        /// directly and throw otherwise.
        /// </summary>
        public List<byte> GetUpdatedProductBytes(ProductCACert ProductCA, AuthCertificate certificate)
        {
            // One encoder instance serves every field, and EncodeGeneric picks the encoding from
            // each element's DataType.
            var _asn1bytes = new ConvertASN1Bytes();
            CertificateFieldElement _fieldElement;
            //getting auth tree Object for modification
            var decode = new BRIVATRAAuthASN1Decoder(ProductCA.m_RawData.ToArray(), 0);
            // The root node is filled from the decoder's first element: header, payload, raw
            // bytes, offset, and IsTreeEnd taken from IsConstructed. Every later save writes into
            // this node.
            AuthTree current = new AuthTree();
            current.Header = decode.GetHeader();
            current.Payload = decode.GetPayload();
            current.RawData = decode.GetRawData();
            current.pOffset = decode.Offset;
            current.IsTreeEnd = decode.IsConstructed;

            // The tree is populated from the same decoder before any field is compared, so edits
            // act on a fully built tree.
            BRIVATRAAuthASN1Decoder.UpdateAuthTree(decode, current);


            // Field elements come from ProductCA's own decode. Their OffSet and TotalBytesLength
            // values are never updated here, so every edit is located by positions recorded from
            // the original bytes.
            _fieldElement = ProductCA.certificateFields.Find(new Predicate<CertificateFieldElement>(s => s.FieldName == MsgDecodedEnum.Version));


            // When the stored decoded value and the requested value are both null, the comparison
            // is false and no edit is made.
            if (_fieldElement?.DecodedData != certificate.ProductCertificate?.Version.Value)
            {
                // Only the content octets are produced here. The tag and length are prepended by
                // hand below.
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.Version.Value);
                // Reusing the first byte of the stored tag header keeps the element's original
                // tag, while the length is recomputed for the new content.
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                // The length is written as a single short-form byte, which fits encodings of at
                // most 127 bytes; the signature and public key, which can be longer, take the long form.
                updatedbytelist.Add((byte)updatedbytes.Length);
                // Example: a 2-byte version encoding yields the list [tag, 0x02, b0, b1], which is
                // 4 bytes in total.
                updatedbytelist.AddRange(updatedbytes);
                // The rebuilt TLV is passed with the old element's offset and total length, so the
                // save knows which span of the original encoding it replaces.
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(new Predicate<CertificateFieldElement>(s => s.FieldName == MsgDecodedEnum.serialNumber));


            // Same pattern as the version field. A 9-byte serial encoding becomes an 11-byte TLV:
            // the tag, the length 9, then the 9 content bytes.
            if (_fieldElement?.DecodedData != certificate.ProductCertificate?.SerialNumber.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.SerialNumber.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature);
            // From here on, the element and the certificate values are read without null checks.
            if (_fieldElement.DecodedData != certificate.ProductCertificate.Signature.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.Signature.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                // EncodeLength chooses the length bytes from the content size, so a signature
                // longer than 127 bytes still gets a correct length field.
                updatedbytelist.AddRange(BRIVATRAAuthASN1Decoder.EncodeLength(updatedbytes.Length));
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }

            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.issuer);
            // A mismatch on the issuer rewrites the whole issuer element as one TLV using the
            // issuer field's DataType.
            if (_fieldElement.DecodedData != certificate.ProductCertificate.Issuer.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.Issuer.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }

            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notBefore);
            // Both validity bounds are compared and rewritten independently. Changing only
            // notAfter leaves the notBefore bytes untouched.
            if (_fieldElement.DecodedData != certificate.ProductCertificate.ValidityNotBefore.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.ValidityNotBefore.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notAfter);
            if (_fieldElement.DecodedData != certificate.ProductCertificate.ValidityNotAfter.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.ValidityNotAfter.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }

            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute1);
            // The first subject attribute is always compared. Only the second and third are
            // guarded on whether the original element has content.
            if (_fieldElement.DecodedData != certificate.ProductCertificate.SubjectAttribute1.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.SubjectAttribute1.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute2);

            // When the original element holds no value bytes, this field is skipped even if the
            // requested value differs, so an absent attribute is never written.
            if (_fieldElement.Value.Count > 0 && _fieldElement.DecodedData != certificate.ProductCertificate.SubjectAttribute2.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.SubjectAttribute2.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }

            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute3);
            // Same empty-value guard as the second subject attribute.
            if (_fieldElement.Value.Count > 0 && _fieldElement.DecodedData != certificate.ProductCertificate.SubjectAttribute3.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.SubjectAttribute3.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm);

            // The algorithm identifier and the second algorithm field are separate elements. Each
            // one is compared and rewritten on its own.
            if (_fieldElement.DecodedData != certificate.ProductCertificate.SubjectPublicKeyInfoAlgorithm.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.SubjectPublicKeyInfoAlgorithm.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1);
            if (_fieldElement.DecodedData != certificate.ProductCertificate.SubjectPublicKeyInfoAlgorithm1.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.SubjectPublicKeyInfoAlgorithm1.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey);
            if (_fieldElement.DecodedData != certificate.ProductCertificate.SubjectPublicKeyInfoSubjectPublicKey.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.SubjectPublicKeyInfoSubjectPublicKey.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                // Like the signature, the public key goes through EncodeLength, so a key encoding
                // of, say, 300 bytes gets a multi-byte length instead of a single truncated byte.
                updatedbytelist.AddRange(BRIVATRAAuthASN1Decoder.EncodeLength(updatedbytes.Length));
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_1);
            // Only the first extension is handled. Its identifier, critical flag and extnValue are
            // three separate elements, each compared in turn.
            if (_fieldElement.DecodedData != certificate.ProductCertificate.Extensions1.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.Extensions1.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_critical);
            // The critical flag is re-encoded through its element's DataType, just like the other
            // fields.
            if (_fieldElement.DecodedData != certificate.ProductCertificate.Extensions1Critical.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.Extensions1Critical.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            _fieldElement = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue);
            // The extension value is the last field checked. Any save above has already changed
            // current before this comparison runs.
            if (_fieldElement.DecodedData != certificate.ProductCertificate.Extensions1ExtnValue.Value)
            {
                byte[] updatedbytes = _asn1bytes.EncodeGeneric(_fieldElement.DataType, certificate.ProductCertificate.Extensions1ExtnValue.Value);
                List<byte> updatedbytelist = new List<byte>() { _fieldElement.TagHeader[0] };
                updatedbytelist.Add((byte)updatedbytes.Length);
                updatedbytelist.AddRange(updatedbytes);
                decode.SaveEditedCertificateChanges(current, _fieldElement.DataType, updatedbytelist.ToArray(), _fieldElement.OffSet, _fieldElement.TotalBytesLength);
            }
            // A new list is built from the root's RawData. When no field differed, this is simply
            // the bytes the tree was built from.
            return current.RawData.ToList();
        }
    }
}
