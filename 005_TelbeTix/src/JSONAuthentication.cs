using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace TelbeTix
{
    /// <summary>
    /// Signs the JSON reports with the tester's key (SHA-256; the signature is Base64) and verifies
    /// a signed JSON text against a given public key. The tester's RSA key pair is kept in
    /// TesterKey.pem in the application's folder; it is made on first use when the file is absent.
    /// </summary>
    public class JSONAuthentication
    {
        private static readonly string TesterKeyFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TesterKey.pem");
        private static readonly string WPCPublicKeyFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WPCPublicKey.pem");
        private static AsymmetricCipherKeyPair _testerKey = null;

        /// <summary>
        /// The tester's public key: Base64 of the DER RSAPublicKey (modulus, exponent).
        /// </summary>
        public static string _TesterPublicKey
        {
            get
            {
                RsaKeyParameters pub = (RsaKeyParameters)GetTesterKey().Public;
                return Convert.ToBase64String(new RsaPublicKeyStructure(pub.Modulus, pub.Exponent).GetDerEncoded());
            }
        }

        public JSONAuthentication()
        {
        }

        /// <summary>
        /// The tester's public key as Base64 of its DER SubjectPublicKeyInfo.
        /// </summary>
        public static string GetTesterPublicKeySPKI()
        {
            return Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(GetTesterKey().Public).GetDerEncoded());
        }

        public string SignJSONFile(string jsonText)
        {
            ISigner signer = SignerUtilities.GetSigner("SHA256withRSA");
            signer.Init(true, GetTesterKey().Private);
            byte[] data = Encoding.UTF8.GetBytes(jsonText);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        /// <summary>
        /// Verifies the Base64 signature of jsonText with publicKey, given as SPKI or as the tester's
        /// RSAPublicKey form (Base64, PEM armour allowed). An empty argument throws.
        /// </summary>
        public bool VerifyJSONFile_With_PublicKey(string jsonText, string signature, string publicKey)
        {
            if (string.IsNullOrEmpty(signature))
                throw new ArgumentNullException(nameof(signature));
            if (string.IsNullOrEmpty(publicKey))
                throw new ArgumentNullException(nameof(publicKey));
            try
            {
                AsymmetricKeyParameter key = ReadPublicKey(publicKey);
                ISigner signer = SignerUtilities.GetSigner(key is ECPublicKeyParameters ? "SHA256withECDSA" : "SHA256withRSA");
                signer.Init(false, key);
                byte[] data = Encoding.UTF8.GetBytes(jsonText);
                signer.BlockUpdate(data, 0, data.Length);
                return signer.VerifySignature(Convert.FromBase64String(signature));
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IOException || ex is InvalidCastException || ex is SecurityUtilityException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when publicKey is the WPC public key kept in WPCPublicKey.pem in the application's
        /// folder; throws FileNotFoundException when that file is absent.
        /// </summary>
        public bool VerifyPublicKey(string publicKey)
        {
            if (!File.Exists(WPCPublicKeyFile))
                throw new FileNotFoundException("WPC public key file not found", WPCPublicKeyFile);
            try
            {
                return KeyBytes(File.ReadAllText(WPCPublicKeyFile)).SequenceEqual(KeyBytes(publicKey ?? ""));
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Blanks the value of EncryptedHash256Bits inside DigitalSignatureInfoESDF, giving back the
        /// text as it was when it was signed.
        /// </summary>
        public static string RemoveSignatureValue(string rawJson)
        {
            return Regex.Replace(rawJson, "(\"DigitalSignatureInfoESDF\"\\s*:\\s*\\{[^}]*?\"EncryptedHash256Bits\"\\s*:\\s*)\"[^\"]*\"", "$1\"\"");
        }

        private static byte[] KeyBytes(string key)
        {
            string body = Regex.Replace(key, "-----[^-]+-----", "");
            return Convert.FromBase64String(Regex.Replace(body, "\\s", ""));
        }

        private static AsymmetricKeyParameter ReadPublicKey(string key)
        {
            byte[] der = KeyBytes(key);
            Asn1Sequence seq = Asn1Sequence.GetInstance(der);
            if (seq[0] is Asn1Sequence)
                return PublicKeyFactory.CreateKey(SubjectPublicKeyInfo.GetInstance(seq));
            RsaPublicKeyStructure rsa = RsaPublicKeyStructure.GetInstance(seq);
            return new RsaKeyParameters(false, rsa.Modulus, rsa.PublicExponent);
        }

        private static AsymmetricCipherKeyPair GetTesterKey()
        {
            if (_testerKey != null)
                return _testerKey;
            lock (TesterKeyFile)
            {
                if (_testerKey == null)
                {
                    if (File.Exists(TesterKeyFile))
                    {
                        using (StreamReader sr = new StreamReader(TesterKeyFile))
                            _testerKey = (AsymmetricCipherKeyPair)new PemReader(sr).ReadObject();
                    }
                    else
                    {
                        RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
                        generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
                        _testerKey = generator.GenerateKeyPair();
                        try
                        {
                            using (StreamWriter sw = new StreamWriter(TesterKeyFile))
                                new PemWriter(sw).WriteObject(_testerKey.Private);
                        }
                        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                        {
                            // A folder that cannot be written keeps the key for this run only.
                        }
                    }
                }
            }
            return _testerKey;
        }
    }
}
