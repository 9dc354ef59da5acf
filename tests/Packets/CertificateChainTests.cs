/*
 * Builds ECDSA P-256 certificate chains with BouncyCastle and passes them through the program's
 * authentication classes. Chain makes a self-signed root, a manufacturer certificate signed by the
 * root and a product certificate signed by the manufacturer. It lays them out as a two-byte
 * big-endian total length, the root's SHA-256 hash and the two certificates. The tests check the
 * split of that layout and the rejection of a wrong length. They also check that an edited serial
 * number is re-encoded, that time offsets convert to UTC, and that a challenge-auth signature
 * verifies only for the nonce it was made over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using AppFrameWork;
using ElteNor;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using TelbeTix;
using Xunit;

namespace Tests.Packets
{
    /// <summary>
    /// A Qi certificate chain as a DUT sends it (length, root hash, manufacturer and product
    /// certificates, ECDSA P-256), read, edited and checked through the program's own classes.
    /// </summary>
    public class CertificateChainTests
    {
        /// <summary>
        /// One shared generator feeds every key pair, so keys differ on each run and no test relies
        /// on fixed key bytes.
        /// </summary>
        private static readonly SecureRandom Random = new SecureRandom();

        /// <summary>Names as PrintableString, the form Qi certificates use.</summary>
        private class PrintableConverter : X509NameEntryConverter
        {
            /// <summary>
            /// Every name attribute is encoded as PrintableString, whatever its OID.
            /// </summary>
            public override Asn1Object GetConvertedValue(DerObjectIdentifier oid, string value)
            {
                return new DerPrintableString(value);
            }
        }

        private static AsymmetricCipherKeyPair NewKey()
        {
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, Random));
            return generator.GenerateKeyPair();
        }

        /// <summary>
        /// Builds a DER certificate whose issuer and subject are single common names, with a fixed
        /// validity span and critical BasicConstraints: ca gives a CA with path length 0, otherwise
        /// an end-entity certificate.
        /// </summary>
        private static byte[] Certificate(string issuer, string subject, long serial, AsymmetricKeyParameter publicKey, AsymmetricKeyParameter signingKey, bool ca)
        {
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ValueOf(serial));
            generator.SetIssuerDN(new X509Name(false, "CN=" + issuer, new PrintableConverter()));
            generator.SetSubjectDN(new X509Name(false, "CN=" + subject, new PrintableConverter()));
            generator.SetNotBefore(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            generator.SetNotAfter(new DateTime(2049, 12, 31, 23, 59, 59, DateTimeKind.Utc));
            generator.SetPublicKey(publicKey);
            generator.AddExtension(X509Extensions.BasicConstraints, true, ca ? new BasicConstraints(0) : new BasicConstraints(false));
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", signingKey)).GetEncoded();
        }

        /// <summary>
        /// Returns the chain bytes and hands back their parts, so tests can compare the decoder's
        /// output with what went in.
        /// </summary>
        private static List<byte> Chain(out byte[] rootHash, out byte[] manufacturer, out byte[] product, out AsymmetricCipherKeyPair productKey)
        {
            AsymmetricCipherKeyPair rootKey = NewKey(), manufacturerKey = NewKey();
            productKey = NewKey();
            byte[] root = Certificate("WPCCA1", "WPCCA1", 1, rootKey.Public, rootKey.Private, true);
            manufacturer = Certificate("WPCCA1", "CACA", 0x1234, manufacturerKey.Public, rootKey.Private, true);
            // 4660 equals 0x1234, so the product serial is the manufacturer's serial written in
            // decimal; the decoder is expected to show it as "4660".
            product = Certificate("CACA", "CACA-1", 4660, productKey.Public, manufacturerKey.Private, false);
            using (SHA256 sha = SHA256.Create())
                rootHash = sha.ComputeHash(root);
            // Two bytes reserved for the length, filled in last so the count includes them.
            List<byte> chain = new List<byte> { 0, 0 };
            chain.AddRange(rootHash);
            chain.AddRange(manufacturer);
            chain.AddRange(product);
            // High byte first: a 1000-byte chain gives 0x03 then 0xE8; lengths above 65535 would
            // lose their top bits.
            chain[0] = (byte)(chain.Count >> 8);
            chain[1] = (byte)chain.Count;
            return chain;
        }

        [Fact]
        public void ChainIsSplitIntoRootHashAndCertificatesWithTheirFieldsAndHashes()
        {
            List<byte> chain = Chain(out byte[] rootHash, out byte[] manufacturer, out byte[] product, out _);

            CertificateChainObject decoded = new AuthenticationAPI().DecodeCertificateChainBytes(chain);

            Assert.Equal("", decoded.Error);
            Assert.Equal(rootHash, decoded.RootCertificateHash);
            Assert.Equal(manufacturer, decoded.ManufacturerCertificate.m_RawData);
            Assert.Equal(product, decoded.ProductCertificate.m_RawData);
            using (SHA256 sha = SHA256.Create())
                Assert.Equal(sha.ComputeHash(product), decoded.ProductCertificate.m_HashData);
            // Field values come back as text, so the serial is compared in its decimal form.
            Assert.Equal("4660", decoded.ProductCertificate.certificateFields.Find(f => f.FieldName == MsgDecodedEnum.serialNumber).DecodedData);
            Assert.StartsWith("-----BEGIN CERTIFICATE-----", decoded.ProductCertificate.ProductCertificateFile.ToString());
        }

        [Fact]
        public void ChainWhoseLengthHeaderDisagreesIsRejected()
        {
            List<byte> chain = Chain(out _, out _, out _, out _);
            // Dropping the last byte leaves the header one greater than the bytes actually
            // present.
            chain.RemoveAt(chain.Count - 1);

            Assert.Equal("Certificate Chain bytes not matched with Header", new AuthenticationAPI().DecodeCertificateChainBytes(chain).Error);
        }

        [Fact]
        public void EditedSerialNumberIsWrittenBackIntoTheCertificate()
        {
            Chain(out _, out _, out byte[] product, out _);
            ProductCACert productCert = new ProductCACert();
            productCert.UpdateCertificateFields(product.ToList());
            CertificateFieldElement serial = productCert.certificateFields.Find(f => f.FieldName == MsgDecodedEnum.serialNumber);

            // The edit as the certificate editor makes it: the new value encoded for the field's
            // type under the field's own tag, saved into the decoder's tree.
            var decoder = new BRIVATRAAuthASN1Decoder(product, 0);
            // The tree starts from the decoder's outer element and is filled in by UpdateAuthTree
            // before the edit is saved into it.
            AuthTree tree = new AuthTree { Header = decoder.GetHeader(), Payload = decoder.GetPayload(), RawData = decoder.GetRawData(), pOffset = decoder.Offset, IsTreeEnd = decoder.IsConstructed };
            BRIVATRAAuthASN1Decoder.UpdateAuthTree(decoder, tree);
            // 1193046 is 0x123456, three content bytes against the two of 0x1234, so the
            // certificate grows by one byte.
            byte[] value = new ConvertASN1Bytes().EncodeGeneric(serial.DataType, "1193046");
            // Tag byte, one-byte length, value: this short length form holds only for values under
            // 128 bytes.
            List<byte> element = new List<byte> { serial.TagHeader[0], (byte)value.Length };
            element.AddRange(value);
            decoder.SaveEditedCertificateChanges(tree, serial.DataType, element.ToArray(), serial.OffSet, serial.TotalBytesLength);

            ProductCACert edited = new ProductCACert();
            edited.UpdateCertificateFields(tree.RawData.ToList());
            Assert.Equal("1193046", edited.certificateFields.Find(f => f.FieldName == MsgDecodedEnum.serialNumber).DecodedData);
            // One byte longer in total: the serial gained one content byte and no enclosing length
            // changed its own size.
            Assert.Equal(product.Length + 1, tree.RawData.Length);
            // The issuer follows the serial in the certificate, so matching it shows later fields
            // still decode at their shifted offsets.
            Assert.Equal(productCert.certificateFields.Find(f => f.FieldName == MsgDecodedEnum.issuer).DecodedData,
                edited.certificateFields.Find(f => f.FieldName == MsgDecodedEnum.issuer).DecodedData);
        }

        /// <summary>
        /// The offset is subtracted to reach UTC: 12:00 at +05:30 becomes 06:30, and 12:00 at
        /// -05:30 becomes 17:30.
        /// </summary>
        [Theory]
        [InlineData("20240101120000+0500", "2024.01.01 07:00:00")]
        [InlineData("20240101120000+0530", "2024.01.01 06:30:00")]
        [InlineData("20240101120000-0530", "2024.01.01 17:30:00")]
        public void TimeWithAnOffsetIsShownInUtc(string time, string utc)
        {
            Assert.Equal(utc, new AuthASN1Decoder().GetDecodedValue(System.Text.Encoding.ASCII.GetBytes(time), CertificateAsn1Type.generalizedTime));
        }

        [Fact]
        public void ChallengeAuthSignatureVerifiesOnlyOverTheDataItWasMadeFor()
        {
            List<byte> chain = Chain(out _, out _, out _, out AsymmetricCipherKeyPair productKey);
            List<byte> nonce = Enumerable.Range(1, 16).Select(i => (byte)i).ToList();
            // The message's header bytes; the 64-byte signature is appended after signing.
            List<byte> challengeAuth = new List<byte> { 0x13, 0x11, 0x5A };
            AuthenticationAPI api = new AuthenticationAPI();

            // The signed data holds the CHALLENGE_AUTH header, so it is taken from the whole
            // message (signature bytes still empty).
            byte[] tbs = api.GetTBSData(nonce, challengeAuth.Concat(new byte[64]).ToList(), chain).ToArray();
            // PLAIN-ECDSA gives r and s as two fixed 32-byte halves instead of DER, matching the
            // 64 bytes reserved above.
            ISigner signer = SignerUtilities.GetSigner("SHA256WITHPLAIN-ECDSA");
            signer.Init(true, productKey.Private);
            signer.BlockUpdate(tbs, 0, tbs.Length);
            challengeAuth.AddRange(signer.GenerateSignature());

            Assert.True(api.VerifyChallengeAuth(chain, nonce, challengeAuth));
            // Flipping one nonce byte changes the signed data, so the same signature must now
            // fail.
            nonce[0] ^= 0xFF;
            Assert.False(api.VerifyChallengeAuth(chain, nonce, challengeAuth));
        }
    }
}
