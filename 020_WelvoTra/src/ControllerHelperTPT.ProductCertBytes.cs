/*
 * Rebuilds the ASN.1 bytes of a product CA certificate so that they carry the field values held in
 * an AuthCertificate. The stored raw bytes are decoded into an AuthTree root node. Each known
 * field in ProductCA.certificateFields is then compared with its counterpart in
 * certificate.ProductCertificate. A field whose value differs is re-encoded as tag byte, length
 * and content, and written through SaveEditedCertificateChanges using the offset and length
 * recorded for that field. The tree's raw bytes are returned at the end, so the result holds every
 * edit made along the way.
 */
using AppFrameWork;
using TelbeTix;
using ElteNor;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra
{
    public partial class ControllerHelperTPT: IcontrollerHelper
    {

        /// <summary>
        /// Returns the certificate bytes with changed fields replaced. Fields whose decoded value
        /// equals the new value are left alone, so if nothing differs the result is the tree's raw
        /// bytes with no edit applied.
        /// </summary>
        public List<byte> GetUpdatedProductBytes(ProductCACert ProductCA, AuthCertificate certificate)
        {
            // One encoder instance serves every field below, and EncodeGeneric is given each
            // field's DataType along with the new value.
            ConvertASN1Bytes aux = new ConvertASN1Bytes();
            // Decoding starts at offset 0 of a new array made by ToArray, so the decoder is not
            // handed ProductCA.m_RawData itself.
            BRIVATRAAuthASN1Decoder decoder = new BRIVATRAAuthASN1Decoder(ProductCA.m_RawData.ToArray(), 0);
            // The root node mirrors the decoder's first element. Its header, payload, raw bytes,
            // offset and constructed flag are copied before UpdateAuthTree receives both objects,
            // and every SaveEditedCertificateChanges call below works on this same node.
            AuthTree item = new AuthTree();
            item.Header = decoder.GetHeader();
            item.Payload = decoder.GetPayload();
            item.RawData = decoder.GetRawData();
            item.pOffset = decoder.Offset;
            item.IsTreeEnd = decoder.IsConstructed;
            BRIVATRAAuthASN1Decoder.UpdateAuthTree(decoder, item);
            // Fields are looked up by name with List.Find, which returns the first match or null.
            // The same variable is reused for each field in turn.
            var fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Version);

            // The Version and serialNumber checks use null-conditional access, so a missing field
            // or a missing ProductCertificate makes that side of the comparison null.
            if (fieldFinded?.DecodedData != certificate.ProductCertificate?.Version.Value)
            {
                List<byte> fieldBytes;
                // Only the content bytes come from EncodeGeneric. The tag is the first byte of the
                // field's original TagHeader, so the edited field keeps the tag it was decoded
                // with.
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.Version.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                // This is a single short-form length byte, which fits encodings under 128 bytes;
                // the signature and public key, which can be longer, take the long form.
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                // Content bytes follow the length, so the array reads tag, length, content in that
                // order.
                fieldBytes.AddRange(fieldEncodedBytes);
                // The tag-length-value bytes go to SaveEditedCertificateChanges together with the
                // OffSet and TotalBytesLength recorded when the certificate was decoded. For a
                // 3-byte content, the array passed is the tag, 0x03 and the three content bytes,
                // five bytes in all.
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);
            }

            // serialNumber goes through the same compare, encode and save steps as Version.
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.serialNumber);

            if (fieldFinded?.DecodedData != certificate.ProductCertificate?.SerialNumber.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.SerialNumber.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            // From here on, lookups and comparisons have no null-conditional access, so each of
            // these fields and ProductCertificate must be present.
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.Signature.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.Signature.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                // The signature length goes through EncodeLength rather than a single cast byte.
                // Only the subjectPublicKey field does the same; every other field uses one length
                // byte.
                fieldBytes.AddRange(BRIVATRAAuthASN1Decoder.EncodeLength(fieldEncodedBytes.Length));
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            // issuer is compared and saved with the single-length-byte pattern, as are the
            // validity bounds and subject attribute 1 after it.
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.issuer);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.Issuer.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.Issuer.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            // validity_notBefore and validity_notAfter are compared and saved separately, so
            // either can change without the other.
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notBefore);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.ValidityNotBefore.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.ValidityNotBefore.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notAfter);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.ValidityNotAfter.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.ValidityNotAfter.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            // Subject attribute 1 is rewritten whenever it differs, with no check on the original
            // field's Value list.
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute1);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.SubjectAttribute1.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.SubjectAttribute1.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute2);

            // Subject attributes 2 and 3 are rewritten only when the original field's Value list
            // has at least one element. With an empty Value, the new attribute is skipped even if
            // it differs, because && stops before the comparison.
            if (fieldFinded.Value.Count > 0 && fieldFinded.DecodedData != certificate.ProductCertificate.SubjectAttribute2.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.SubjectAttribute2.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject_attribute3);

            // Same guard as subject attribute 2: an empty Value on the decoded field leaves this
            // attribute untouched.
            if (fieldFinded.Value.Count > 0 && fieldFinded.DecodedData != certificate.ProductCertificate.SubjectAttribute3.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.SubjectAttribute3.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);
            }
            // The two public-key algorithm fields are separate entries, so either can be rewritten
            // alone.
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.SubjectPublicKeyInfoAlgorithm.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.SubjectPublicKeyInfoAlgorithm.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.SubjectPublicKeyInfoAlgorithm1.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.SubjectPublicKeyInfoAlgorithm1.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.SubjectPublicKeyInfoSubjectPublicKey.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.SubjectPublicKeyInfoSubjectPublicKey.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                // Like the signature, the public key's length comes from EncodeLength, which
                // leaves room for contents longer than one short-form length byte allows.
                fieldBytes.AddRange(BRIVATRAAuthASN1Decoder.EncodeLength(fieldEncodedBytes.Length));
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            // Extension_1, its critical flag and its extnValue are three separate entries. Each is
            // compared and saved on its own with a single length byte.
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_1);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.Extensions1.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.Extensions1.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            // The critical flag's DataType is passed to EncodeGeneric like any other field's, so
            // its content bytes depend on how EncodeGeneric treats that type.
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_critical);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.Extensions1Critical.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.Extensions1Critical.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }
            // extnValue is the last field handled; no further edits are made before the bytes are
            // returned.
            fieldFinded = ProductCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue);

            if (fieldFinded.DecodedData != certificate.ProductCertificate.Extensions1ExtnValue.Value)
            {

                List<byte> fieldBytes;
                byte[] fieldEncodedBytes = aux.EncodeGeneric(fieldFinded.DataType, certificate.ProductCertificate.Extensions1ExtnValue.Value);
                fieldBytes = new List<byte>() { fieldFinded.TagHeader[0] };
                fieldBytes.Add((byte)fieldEncodedBytes.Length);
                fieldBytes.AddRange(fieldEncodedBytes);
                decoder.SaveEditedCertificateChanges(item, fieldFinded.DataType, fieldBytes.ToArray(), fieldFinded.OffSet, fieldFinded.TotalBytesLength);

            }

            // The result is read from item.RawData, not from ProductCA.m_RawData, so it reflects
            // what the save calls wrote into the tree. ToList hands the caller a new list.
            return item.RawData.ToList();
        }
    }
}
