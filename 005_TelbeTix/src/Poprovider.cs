using System;
using System.Collections.Generic;
using System.Text;
using OpenSSL.Core;
using OpenSSL.Crypto  ;
using DSASignature = OpenSSL.Crypto.EC.DSASignature;
using OpenSSL.Crypto.EC;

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
            bool boolResult = false;
            try
            {
                ///OpenSSL Checks the Curve on which Chip Public Key was generated
                Asn1Object curve = Objects.NID.secp160r1;

                ///Public Key Byte list is prepended by 04=uncompresed
                List<byte> pubKey = new List<byte>() { 0x04 };
                pubKey.AddRange(ori_chip_pubKey);

                ///This Public Key has been hardcoded to verify the vendor's chip signatures
                List<byte> ec_key = new List<byte>() { 0x04, 0x51, 0xAD, 0x62, 0x6D, 0x15, 0x66, 0x2C, 0x30, 0xA9, 0x3, 0xA8, 0x19, 0x31, 0xE9, 0xF0, 0xC1, 0x8, 0x83, 0xED, 0x3B, 0x5E, 0x1B, 0x20, 0x93, 0x30, 0xD0, 0xC9, 0xA1, 0xDC, 0xC5, 0x8D, 0xCE, 0x36, 0xD6, 0xE7, 0x24, 0x1A, 0xD, 0xF6, 0xFB };

                using (var d = new MessageDigestContext(MessageDigest.SHA1))
                {
                    using (Key ec_publicKey = Key.FromCurveName(curve))
                    {

                        Group group = Group.FromCurveName(curve);
                        ec_publicKey.Group = group;
                        Point pub_key = new Point(ec_publicKey.Group);
                        ///ec_publicKey.Group is EC Group object representing Elliptic Curve
                        pub_key.SetECPointOct2point(ec_key.ToArray());
                        ///ec_publicKey.SetPublicKey is used to Set's Al the Public Key Attributes 
                        ec_publicKey.SetPublicKey(pub_key);
                        ///ec_publicKey.CheckKey is used to Verify the sanity of all Public Key Attributes
                        bool chk = ec_publicKey.CheckKey();

                        Key signatureKey = Key.FromCurveName(curve);
                        Point pub_key1 = new Point(signatureKey.Group);
                        pub_key1.SetECPointOct2point(pubKey.ToArray());
                        signatureKey.SetPublicKey(pub_key1);
                        bool chk1 = signatureKey.CheckKey();

                        ///d.Digest method is used to Digest(hash) the Original Chip Public Key
                        byte[] data = d.Digest(ori_chip_pubKey.ToArray());
                        
                        DSASignature dsa_sign1 = new DSASignature();
                        ///Utility Methods like ECDSA_SIG_new will create a ECDSA_SIG_st struct
                        DSASignature.ECDSA_SIG_st ecdsa_Sign = new DSASignature.ECDSA_SIG_st();
                        BigNumber bigr = BigNumber.FromHexStringptr(r_in);
                        BigNumber bigs = BigNumber.FromHexStringptr(s_in);

                        ecdsa_Sign.r =
                            bigr;
                        ecdsa_Sign.s =
                            bigs;

                        dsa_sign1.Raw = ecdsa_Sign;
                        boolResult = ec_publicKey.Verify(data, dsa_sign1);
                    }
                }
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
                ///OpenSSL Checks the Curve on which Chip Public Key was generated
                Asn1Object curve = Objects.NID.secp160r1;

                ///Public Key Byte list is prepended by 04=uncompresed
                List<byte> pubKey = new List<byte>() { 0x04 };
                pubKey.AddRange(ori_chip_pubKey);

                using (var d = new MessageDigestContext(MessageDigest.SHA1))
                {
                    using (Key ec_publicKey = Key.FromCurveName(curve))
                    {

                        Group group = Group.FromCurveName(curve);
                        Point pub_key = new Point(ec_publicKey.Group);
                        pub_key.SetECPointOct2point(pubKey.ToArray());
                        ec_publicKey.SetPublicKey(pub_key);
                        bool chk = ec_publicKey.CheckKey();

                        byte[] data = d.Digest(ori_chip_pubKey.ToArray());

                        DSASignature dsa_sign1 = new DSASignature();
                        DSASignature.ECDSA_SIG_st ecdsa_Sign = new DSASignature.ECDSA_SIG_st();
                        BigNumber bigr = BigNumber.FromHexStringptr(r_in);
                        BigNumber bigs = BigNumber.FromHexStringptr(s_in);

                        ecdsa_Sign.r =
                            bigr;
                        ecdsa_Sign.s =
                            bigs;

                        dsa_sign1.Raw = ecdsa_Sign;
                        MessageDigestContext cxt= new MessageDigestContext(MessageDigest.SHA1);

                        byte[] dataRandom = cxt.Digest(Rand_Nonce.ToArray());
                        boolResult = ec_publicKey.Verify(dataRandom, dsa_sign1);
                    }
                }
            }
            catch (Exception e)
            {
                boolResult = false;
            }
            return boolResult;

        }

        public byte[] ComputeSHA256(byte[] Rawbytes)
        {
            byte[] result = new byte[Rawbytes.Length];
            using (var d = new MessageDigestContext(MessageDigest.SHA256))
            {
                result = d.Digest(Rawbytes);
            }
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
                Asn1Object curve = Objects.NID.X9_62_prime256v1;
                using (var d = new MessageDigestContext(MessageDigest.SHA256))
                {
                    using (Key ec_publicKey = Key.FromCurveName(curve))
                    {

                        Group group = Group.FromCurveName(curve);
                        Point pub_key = new Point(ec_publicKey.Group);
                        pub_key.SetECPointOct2point(ori_pubKey.ToArray());
                        ec_publicKey.SetPublicKey(pub_key);
                        bool chk = ec_publicKey.CheckKey();

                        byte[] data = d.Digest(ori_pubKey.ToArray());

                        DSASignature dsa_sign1 = new DSASignature();
                        
                        DSASignature.ECDSA_SIG_st ecdsa_Sign = new DSASignature.ECDSA_SIG_st();                        
                        ecdsa_Sign.r = BigNumber.FromHexStringptr(r_in);
                        ecdsa_Sign.s= BigNumber.FromHexStringptr(s_in);
                        dsa_sign1.Raw = ecdsa_Sign;

                        MessageDigestContext cxt = new MessageDigestContext(MessageDigest.SHA256);
                        byte[] dataRandom = cxt.Digest(TBS_Bytes.ToArray());
                        boolResult = ec_publicKey.Verify(dataRandom, dsa_sign1);
                    }
                }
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
            return mcSha1;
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
