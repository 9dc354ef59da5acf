/*
 * Rewrites a manufacturer CA certificate's encoded bytes so that they carry the field values held
 * in an AuthCertificate. The stored raw bytes are decoded into an AuthTree first. A fixed list of
 * certificate fields is then walked. For each field whose decoded value differs from the requested
 * one, the new value is encoded, wrapped in a tag-length-value block and passed, with the field's
 * recorded offset and length, to the decoder's save routine along with the tree. The tree is the
 * shared state: every save receives the same tbs, and its raw data is returned once all fields
 * have been visited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using AppFrameWork;
using TelbeTix;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel.Models;
using static TelbeTix.ConvertASN1Bytes;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR
{
    public partial class ControllerHelperTPR: IcontrollerHelper
    {
     
        /// <summary>
        /// manufacturerCA supplies the raw bytes plus a certificateFields list recording each
        /// field's name, decoded value, data type, tag header, offset and total length.
        /// certificate.ManufacturerCertificate supplies the target values. Each looked-up field
        /// must be present, because the result of each Find is dereferenced without a check. Fields
        /// whose values already match are skipped, so if nothing differs no save call is made and
        /// the result is the tree's raw data as built from m_RawData.
        /// </summary>
        public List<byte> GetUpdatedManufacturereBytes(ManufacturerCACert manufacturerCA, AuthCertificate certificate)
        {
            // One converter serves every field; EncodeGeneric is told which encoding to use
            // through the DataType of the field being replaced.
            ConvertASN1Bytes converter = new ConvertASN1Bytes();
            // Decoding starts at offset 0 of the stored raw bytes, so the first element read is
            // the root of the certificate.
            var decoder = new BRIVATRAAuthASN1Decoder(manufacturerCA.m_RawData.ToArray(), 0);
            // The root node is filled from the decoder's first element: its header, payload, raw
            // bytes and offset, with IsTreeEnd taken from the decoder's IsConstructed flag.
            var tbs = new AuthTree();
            tbs.Header = decoder.GetHeader();
            tbs.Payload = decoder.GetPayload();
            tbs.RawData = decoder.GetRawData();
            tbs.pOffset = decoder.Offset;
            tbs.IsTreeEnd = decoder.IsConstructed;
            // Called once, before any field is compared, with the same decoder and tree that every
            // later save call receives.
            BRIVATRAAuthASN1Decoder.UpdateAuthTree(decoder, tbs);

            // The variable named version is reused for every field below; each Find returns the
            // first entry whose FieldName matches.
            var version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Version);
            // Values are compared with !=; when they are equal the field is skipped and no
            // replacement bytes are built for it.
            if (version.DecodedData!= certificate.ManufacturerCertificate.Version.Value)
            {
                // The new value is encoded with the field's original DataType, so the replacement
                // carries the same kind of content the decoder found there.
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Version.Value);
                // The replacement is rebuilt as tag, length, value: the first byte of the original
                // TagHeader, then the content length, then the encoded content. For example, with
                // TagHeader[0] = 0x02 and a two-byte encoding {0x01, 0x00}, the block is {0x02,
                // 0x02, 0x01, 0x00}.
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                // For this field the length is a single byte cast from tdata2.Length, unlike the
                // signature and subject public key, which use EncodeLength.
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                // The field's OffSet and TotalBytesLength, as recorded at decode time, go with the
                // new block. The new block can be longer or shorter than the span those values
                // describe, since the encoding of the new value need not match the old one in
                // size.
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }



            // serialNumber goes through the same steps: compare, encode by DataType, wrap with a
            // one-byte length, then save.
            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.serialNumber);
            if (version.DecodedData != certificate.ManufacturerCertificate.SerialNumber.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.SerialNumber.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            // The signature follows the same steps except for the way its length is written.
            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.signature);
            if (version.DecodedData != certificate.ManufacturerCertificate.Signature.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Signature.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                // EncodeLength supplies the length bytes here instead of a one-byte cast, so the
                // length part is however many bytes EncodeLength returns for tdata2.Length.
                listToTransmit2.AddRange(BRIVATRAAuthASN1Decoder.EncodeLength(tdata2.Length));
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            // issuer, the two validity dates, subject and the two public key algorithm fields
            // follow in that order, all with the one-byte length form.
            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.issuer);
            if (version.DecodedData != certificate.ManufacturerCertificate.Issuer.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Issuer.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notBefore);
            if (version.DecodedData != certificate.ManufacturerCertificate.ValidityNotBefore.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.ValidityNotBefore.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.validity_notAfter);
            if (version.DecodedData != certificate.ManufacturerCertificate.ValidityNotAfter.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.ValidityNotAfter.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subject);
            if (version.DecodedData != certificate.ManufacturerCertificate.Subject.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Subject.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm);
            if (version.DecodedData != certificate.ManufacturerCertificate.SubjectPublicKeyInfoAlgorithm.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.SubjectPublicKeyInfoAlgorithm.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_algorithm1);
            if (version.DecodedData != certificate.ManufacturerCertificate.SubjectPublicKeyInfoAlgorithm1.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.SubjectPublicKeyInfoAlgorithm1.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            // The subject public key, like the signature, takes its length bytes from EncodeLength
            // rather than a single cast byte.
            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey);
            if (version.DecodedData != certificate.ManufacturerCertificate.SubjectPublicKeyInfoSubjectPublicKey.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.SubjectPublicKeyInfoSubjectPublicKey.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.AddRange(BRIVATRAAuthASN1Decoder.EncodeLength(tdata2.Length));
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            // The first extension and then its critical flag, cA value and path length constraint
            // each use the one-byte length form, in that order.
            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_1);
            if (version.DecodedData != certificate.ManufacturerCertificate.Extensions1.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Extensions1.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_critical);
            if (version.DecodedData != certificate.ManufacturerCertificate.Extensions1Critical.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Extensions1Critical.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue_cA);
            if (version.DecodedData != certificate.ManufacturerCertificate.Extensions1ExtnValueCA.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Extensions1ExtnValueCA.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_1_extnValue_path_LenConstraint);
            if (version.DecodedData != certificate.ManufacturerCertificate.Extensions1ExtnValuePathLenConstraint.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Extensions1ExtnValuePathLenConstraint.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            // The second extension, its critical flag and its extnValue close the list, again with
            // the one-byte length form.
            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extension_2);
            if (version.DecodedData != certificate.ManufacturerCertificate.Extensions2.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Extensions2.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_2_critical);
            if (version.DecodedData != certificate.ManufacturerCertificate.Extensions2Critical.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Extensions2Critical.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            version = manufacturerCA.certificateFields.Find(s => s.FieldName == MsgDecodedEnum.Extensions_2_extnValue);
            if (version.DecodedData != certificate.ManufacturerCertificate.Extensions2ExtnValue.Value)
            {
                byte[] tdata2 = converter.EncodeGeneric(version.DataType, certificate.ManufacturerCertificate.Extensions2ExtnValue.Value);
                var listToTransmit2 = new List<byte> { version.TagHeader[0] };
                listToTransmit2.Add((byte)tdata2.Length);
                listToTransmit2.AddRange(tdata2);
                decoder.SaveEditedCertificateChanges(tbs, version.DataType, listToTransmit2.ToArray(), version.OffSet, version.TotalBytesLength);
            }

            // The result is read from tbs only after every field has been checked, so it reflects
            // whatever state the save calls left in the tree's RawData; ToList returns it as a new
            // List.
            return tbs.RawData.ToList();



        }
    }
}
