using System;
using System.Collections.Generic;
using System.Text;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;

namespace TelbeTix
{
    class RsaPrivateKeyParameters
    {
        public byte[] D { get; set; }
        public byte[] P { get; set; }
        public byte[] Q { get; set; }
        public byte[] DP { get; set; }
        public byte[] DQ { get; set; }
        public byte[] InverseQ { get; set; }
        public byte[] Modulus { get; set;
        }
        public byte[] Exponent { get; set; }

    }

    class RsaPublicKeyParameters
    {
        public byte[] Modulus { get; set;
        }
        public byte[] Exponent { get; set; }

    }

    public class OpenSSLLibrary
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public  OpenSSLLibrary()
        {

        }

        /// <summary>
        /// Method to Verify Default Chip Signature from Server returned by Quavilor MC List
        /// </summary>
        /// <param name="ori_chip_pubKey">Default Chip Public Key</param>
        /// <param name="r_in"></param>
        /// <param name="s_in"></param>
        /// <returns></returns>
        public  bool VerifyQuavilorChipSignatture(List<byte> ori_chip_pubKey, string r_in, string s_in)
        {
            // Every failure, including malformed hex, a key that is not a curve point or a bad
            // signature, ends as false rather than an exception.
            bool boolResult = false;
            try
            {
                ///Checks the Curve on which Chip Public Key was generated
                X9ECParameters curve = SecNamedCurves.GetByName("secp160r1");

                ///Public Key Byte list is prepended by 04=uncompresed
                List<byte> pubKey = new List<byte>() { 0x04 };
                // The caller passes X|Y without the 0x04 prefix; on secp160r1 that is 20 + 20
                // bytes, so the prefixed key is 41 bytes.
                pubKey.AddRange(ori_chip_pubKey);

                ///This Public Key has been hardcoded to verify the vendor's chip signatures
                List<byte> ec_key = new List<byte>() { 0x04, 0x51, 0xAD, 0x62, 0x6D, 0x15, 0x66, 0x2C, 0x30, 0xA9, 0x3, 0xA8, 0x19, 0x31, 0xE9, 0xF0, 0xC1, 0x8, 0x83, 0xED, 0x3B, 0x5E, 0x1B, 0x20, 0x93, 0x30, 0xD0, 0xC9, 0xA1, 0xDC, 0xC5, 0x8D, 0xCE, 0x36, 0xD6, 0xE7, 0x24, 0x1A, 0xD, 0xF6, 0xFB };

                ECDomainParameters group = new ECDomainParameters(curve);
                ///DecodePoint reads the octet string (04|X|Y) as a point on the curve and checks it lies on it
                ECPoint pub_key = curve.Curve.DecodePoint(ec_key.ToArray());
                ECPublicKeyParameters ec_publicKey = new ECPublicKeyParameters(pub_key, group);

                // The chip key is decoded here, so input that is not a point on secp160r1 throws
                // and the method returns false.
                ECPoint pub_key1 = curve.Curve.DecodePoint(pubKey.ToArray());
                ECPublicKeyParameters signatureKey = new ECPublicKeyParameters(pub_key1, group);

                ///Digest(hash) the Original Chip Public Key
                byte[] data = Digest(new Sha1Digest(), ori_chip_pubKey.ToArray());

                // r and s arrive as hex strings; anything that is not valid base-16 throws and is
                // caught below.
                BigInteger bigr = new BigInteger(r_in, 16);
                BigInteger bigs = new BigInteger(s_in, 16);

                ECDsaSigner dsa_sign1 = new ECDsaSigner();
                // Init with false selects verification, and the key is the embedded vendor key,
                // not the chip key: the vendor's signature covers the chip key.
                dsa_sign1.Init(false, ec_publicKey);
                boolResult = dsa_sign1.VerifySignature(data, bigr, bigs);
            }
            catch (Exception e)
            {
                boolResult = false;
            }
            return boolResult;

        }

        /// <summary>
        /// Verify the Quavilor Random Signature
        /// </summary>
        /// <param name="ori_chip_pubKey">Random Chip Public Key</param>
        /// <param name="Rand_Nonce">Random Value(challenge)</param>
        /// <param name="r_in"></param>
        /// <param name="s_in"></param>
        /// <returns></returns>
        public bool VerifyQuavilorChipRandomSignature(List<byte> ori_chip_pubKey,List<byte> Rand_Nonce, string r_in, string s_in)
        {
            bool boolResult = false;
            try
            {
                ///Checks the Curve on which Chip Public Key was generated
                X9ECParameters curve = SecNamedCurves.GetByName("secp160r1");

                ///Public Key Byte list is prepended by 04=uncompresed
                List<byte> pubKey = new List<byte>() { 0x04 };
                // The caller passes X|Y only, as in the default signature check.
                pubKey.AddRange(ori_chip_pubKey);

                ECDomainParameters group = new ECDomainParameters(curve);
                ECPoint pub_key = curve.Curve.DecodePoint(pubKey.ToArray());
                ECPublicKeyParameters ec_publicKey = new ECPublicKeyParameters(pub_key, group);

                BigInteger bigr = new BigInteger(r_in, 16);
                BigInteger bigs = new BigInteger(s_in, 16);

                ECDsaSigner dsa_sign1 = new ECDsaSigner();
                // The chip's own key checks its signature over the SHA-1 of the challenge nonce.
                dsa_sign1.Init(false, ec_publicKey);

                byte[] dataRandom = Digest(new Sha1Digest(), Rand_Nonce.ToArray());
                boolResult = dsa_sign1.VerifySignature(dataRandom, bigr, bigs);
            }
            catch (Exception e)
            {
                boolResult = false;
            }
            return boolResult;

        }

        /// <summary>
        /// Always returns a 32-byte SHA-256 digest, whatever the input length.
        /// </summary>
        public byte[] ComputeSHA256(byte[] Rawbytes)
        {
            byte[] result = new byte[Rawbytes.Length];
            result = Digest(new Sha256Digest(), Rawbytes);
            return result;
        }
        /// <summary>
        /// This Method is used to verify Random Signature
        /// </summary>
        /// <param name="ori_pubKey"></param>
        /// <param name="TBS_Bytes"></param>
        /// <param name="r_in"></param>
        /// <param name="s_in"></param>
        /// <returns></returns>
        public  bool VerifyRandomSignature(List<byte> ori_pubKey, List<byte> TBS_Bytes, string r_in, string s_in)
        {
            bool boolResult = false;
            try
            {
                X9ECParameters curve = SecNamedCurves.GetByName("secp256r1");
                ECDomainParameters group = new ECDomainParameters(curve);
                // ori_pubKey must already carry its encoding prefix (04, or 02/03 when
                // compressed), since nothing is prepended here.
                ECPoint pub_key = curve.Curve.DecodePoint(ori_pubKey.ToArray());
                ECPublicKeyParameters ec_publicKey = new ECPublicKeyParameters(pub_key, group);

                ECDsaSigner dsa_sign1 = new ECDsaSigner();
                dsa_sign1.Init(false, ec_publicKey);

                byte[] dataRandom = Digest(new Sha256Digest(), TBS_Bytes.ToArray());
                boolResult = dsa_sign1.VerifySignature(dataRandom, new BigInteger(r_in, 16), new BigInteger(s_in, 16));
            }
            catch (Exception e)
            {
                boolResult = false;
            }
            return boolResult;

        }

        /// <summary>
        /// Create a MCList Hash(SHA-256) on a particular String
        /// </summary>
        /// <param name="MClist"></param>
        /// <returns></returns>
        public string CreateMCListHash(string MClist)
        {

            //removing linefeeds and commas
            string validString = MClist.Replace("\n", "").Replace("\r", "").Replace(",","");
            //converting the string to  all small letters
            validString = validString.ToLower();
            //generating the SHA-256 value
            byte[] passwordBytes = CalculateSHA256Hash(validString);
            byte[] tempBytes = System.Text.Encoding.UTF8.GetBytes(validString);
            //hash encoded by base64
            string tempStr = Convert.ToBase64String(passwordBytes);
            //fetching the first eight characters of the encoded hash

            string mcSha1 = tempStr.Substring(0, 8);
            // The 32-byte hash encodes to 44 Base64 characters, and the first 8 carry its first 6
            // bytes. Line breaks, commas and letter case in MClist do not change the result.
            return mcSha1;
        }
        /// <summary>
        /// DoFinal resets the digest, and each caller passes a new instance. The output length
        /// follows the digest: 20 bytes for SHA-1, 32 for SHA-256.
        /// </summary>
        private static byte[] Digest(Org.BouncyCastle.Crypto.IDigest d, byte[] input)
        {
            byte[] output = new byte[d.GetDigestSize()];
            d.BlockUpdate(input, 0, input.Length);
            d.DoFinal(output, 0);
            return output;
        }
        /// <summary>Calculates the SHA256 hash value of a string.</summary>
        public byte[] CalculateSHA256Hash(string input)
        {
            byte[] returnVal;
            using (System.Security.Cryptography.SHA256 ma = System.Security.Cryptography.SHA256.Create())
            {
                returnVal=ma.ComputeHash(Encoding.UTF8.GetBytes(input));
            }
            return returnVal;
        }
    }

}
