/*
 * Rewrites a manufacturer CA certificate's encoded bytes so that they carry the values entered for
 * it in an AuthCertificate. The stored raw bytes are decoded once into an AuthTree. Then 17 named
 * certificate fields are checked one after another against the matching value in
 * certificate.ManufacturerCertificate. Each field that differs is re-encoded, wrapped in its
 * original tag byte and a new length, and handed to the decoder together with the field's recorded
 * offset and total length. The bytes are then read back from the tree, so the one decoder and the
 * one tree are shared by every edit.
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
    public partial class ControllerHelperTPT : IcontrollerHelper
    {

        /// <summary>
        /// updating the ManufacturerCA feild with  the values provided from ui
        /// </summary>
        /// <param name="manufacturerCA"></param>
        /// <param name="certificate"></param>
        /// <returns></returns>
        public List<byte> GetUpdatedManufacturereBytes(ManufacturerCACert manufacturerCA , AuthCertificate certificate)
        {
            // One encoder serves every field. EncodeGeneric picks the encoding from each field's
            // DataType, so the same call handles numbers, names, dates and flags.
            ConvertASN1Bytes cnvt = new ConvertASN1Bytes();
            // Decoding starts at offset 0 of a fresh array copied from m_RawData. The stored
            // certificate object's own byte list is only read here, and the result is built in the
            // tree instead.
            BRIVATRAAuthASN1Decoder dcd = new BRIVATRAAuthASN1Decoder(manufacturerCA.m_RawData.ToArray(), 0);
            AuthTree tree = new AuthTree();
            // The root node takes its header, payload, raw bytes, offset and constructed flag from
            // the decoder's first element. The decoder's IsConstructed flag is stored under the
            // name IsTreeEnd.
            tree.Header = dcd.GetHeader();
            tree.Payload = dcd.GetPayload();
            tree.RawData = dcd.GetRawData();
            tree.pOffset = dcd.Offset;
            tree.IsTreeEnd = dcd.IsConstructed;
            // The tree is completed once, before any edit, because every later
            // SaveEditedCertificateChanges call works on this same tree instance.
            BRIVATRAAuthASN1Decoder.UpdateAuthTree(dcd, tree);


            // Each field must exist in certificateFields under its MsgDecodedEnum name; Find
            // returns the first entry with that name. The fieldElement variable is reused for all
            // 17 lookups.
            var fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Version);
            // A field is rewritten only when its decoded value differs from the one supplied.
            // Fields left unchanged keep their original bytes, and if nothing changed the tree's
            // raw data is returned as decoded.
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Version.Value)
            {
                // The new value is encoded with the data type recorded for the decoded field, not
                // one taken from the incoming certificate. The replacement therefore keeps the
                // field's original encoding kind.
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Version.Value);
                // Only the first byte of the recorded tag header is reused, so the rewritten
                // element keeps its original tag. This assumes a single-byte tag.
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                // The length goes in a single short-form byte, which fits encodings under 128
                // bytes; the signature and public key, which can be longer, take the long form.
                // For a 20-byte encoding the packet is the tag byte, then 0x14, then the content.
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                // The decoder receives the tree, the data type, the complete tag-length-value
                // packet, and the field's offset and total byte length as recorded when it was
                // decoded. It uses these to locate the bytes the packet stands in for.
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The serial number follows the same steps as the version: compare, encode, write the
            // tag byte and a one-byte length, then save.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.serialNumber);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.SerialNumber.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.SerialNumber.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The signature is one of only two fields whose length is not cast to a single byte,
            // since its content can exceed the short-form limit.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Signature.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Signature.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                // EncodeLength, a helper of the decoder class, produces the length bytes here
                // instead of a one-byte cast, so longer signatures keep a correct length field.
                packetData_.AddRange(BRIVATRAAuthASN1Decoder.EncodeLength(encodedBytes.Length));
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The issuer name is re-encoded as one whole value with a one-byte length, so the
            // entire encoded issuer must stay within that byte.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.issuer);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Issuer.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Issuer.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The two validity bounds are compared and rewritten independently. Changing only
            // notBefore leaves the notAfter bytes untouched, and the reverse holds too.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notBefore);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.ValidityNotBefore.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.ValidityNotBefore.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notAfter);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.ValidityNotAfter.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.ValidityNotAfter.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The subject, like the issuer, is replaced as one encoded value behind its original
            // tag byte.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Subject.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Subject.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The public key information is split into two algorithm entries and the key itself,
            // and each is compared and replaced on its own.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.SubjectPublicKeyInfoAlgorithm.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.SubjectPublicKeyInfoAlgorithm.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.SubjectPublicKeyInfoAlgorithm1.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.SubjectPublicKeyInfoAlgorithm1.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The public key is the second field whose length goes through EncodeLength, matching
            // the signature's handling of content that may be long.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.SubjectPublicKeyInfoSubjectPublicKey.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.SubjectPublicKeyInfoSubjectPublicKey.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                // As with the signature, the length bytes come from EncodeLength rather than a
                // single cast byte.
                packetData_.AddRange(BRIVATRAAuthASN1Decoder.EncodeLength(encodedBytes.Length));
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The first extension is handled as four separate fields: the extension as a whole,
            // its critical flag, its cA value and its path length constraint. Each one is compared
            // and saved on its own.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_1);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Extensions1.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Extensions1.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The critical flag is compared in its decoded form. A flag that is unchanged causes
            // no write, even when other parts of the extension change.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_critical);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Extensions1Critical.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Extensions1Critical.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue_cA);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Extensions1ExtnValueCA.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Extensions1ExtnValueCA.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The path length constraint uses a one-byte length like the other small fields.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue_path_LenConstraint);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Extensions1ExtnValuePathLenConstraint.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Extensions1ExtnValuePathLenConstraint.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The second extension is covered by three fields: the whole extension, its critical
            // flag and its extnValue. They are handled in that order, after all of the first
            // extension's fields.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_2);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Extensions2.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Extensions2.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_2_critical);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Extensions2Critical.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Extensions2Critical.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }
            // The extnValue of the second extension is the last field checked, so its save is the
            // last change made to the tree before the bytes are read back.
            fieldElement = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_2_extnValue);
            if (fieldElement.DecodedData != certificate.ManufacturerCertificate.Extensions2ExtnValue.Value)
            {
                byte[] encodedBytes = cnvt.EncodeGeneric(fieldElement.DataType, certificate.ManufacturerCertificate.Extensions2ExtnValue.Value);
                List<byte> packetData_ = new List<byte>() { fieldElement.TagHeader[0] };
                packetData_.Add((byte)encodedBytes.Length);
                packetData_.AddRange(encodedBytes);
                dcd.SaveEditedCertificateChanges(tree, fieldElement.DataType, packetData_.ToArray(), fieldElement.OffSet, fieldElement.TotalBytesLength);
            }

            // The result is read from the tree, not from dcd or manufacturerCA. Edits show up in
            // it only to the extent that SaveEditedCertificateChanges writes them into
            // tree.RawData.
            return tree.RawData.ToList();
        }
    }
}
