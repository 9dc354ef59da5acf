using AppFrameWork;
using ElteNor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Org.BouncyCastle.X509;

namespace QiDataResultsModel
{
    /// <summary>
    /// Works on the authentication messages a test captured: saves the DUT's certificates, checks
    /// the certificate chain and the challenge signature, and builds the to-be-signed data, through
    /// ElteNor.AuthenticationAPI. A CERTIFICATE message's payload is the header byte followed by the
    /// chain; a CHALLENGE's nonce is payload bytes 2 to 17; a CHALLENGE_AUTH is taken whole.
    /// </summary>
    public class CertificateEngine
    {
        /// <summary>Name of the DUT whose certificates are read; names the folder they are saved in.</summary>
        public static string DUTName = "";

        private AuthenticationAPI m_AuthAPI = new AuthenticationAPI();
        /// <summary>The chain last given to VerifyCertificateChain; CreateTBSData hashes it.</summary>
        private List<byte> m_CertificateChain = new List<byte>();

        /// <summary>
        /// Writes the manufacturer and product certificates of the chain in certMsg to
        /// AppDataFolder\Certificates\dutName\, as PEM text (isPEMFormat) or as DER bytes. Returns
        /// the folder, or "" when the chain does not decode.
        /// </summary>
        public string CreateCertificates(AuthMsg certMsg, string dutName, bool isPEMFormat)
        {
            string completePath = "";
            try
            {
                CertificateChainObject certificateChain = m_AuthAPI.DecodeCertificateChainBytes(GetCertificateChainBytes(certMsg));
                if (certificateChain.Error == "")
                {
                    completePath = FWAppObj.FWHost.AppDataFolder + @"Certificates\" + dutName + @"\";
                    Directory.CreateDirectory(completePath);
                    if (isPEMFormat)
                    {
                        File.WriteAllText(completePath + "ManufacturerCertificate.pem", certificateChain.ManufacturerCertificate.ManufacturerCertificateFile.ToString());
                        File.WriteAllText(completePath + "ProductCertificate.pem", certificateChain.ProductCertificate.ProductCertificateFile.ToString());
                    }
                    else
                    {
                        File.WriteAllBytes(completePath + "ManufacturerCertificate.der", certificateChain.ManufacturerCertificate.m_RawData.ToArray());
                        File.WriteAllBytes(completePath + "ProductCertificate.der", certificateChain.ProductCertificate.m_RawData.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ex.GetCurrentClassMethodName());
                completePath = "";
            }
            return completePath;
        }

        /// <summary>
        /// True when the chain decodes, its root hash is that of the WPC root certificate
        /// (WPCCA1.cer in the application folder), the root signed the manufacturer certificate
        /// and the manufacturer certificate signed the product certificate.
        /// </summary>
        public bool VerifyCertificateChain(AuthMsg certMsg)
        {
            bool result = false;
            try
            {
                m_CertificateChain = GetCertificateChainBytes(certMsg);
                CertificateChainObject certificateChain = m_AuthAPI.DecodeCertificateChainBytes(m_CertificateChain);
                string rootPath = AppDomain.CurrentDomain.BaseDirectory + "WPCCA1.cer";
                if (certificateChain.Error == "" && File.Exists(rootPath) && m_AuthAPI.ValidateWPCCertificate(m_CertificateChain, (List<byte>)null))
                {
                    X509CertificateParser parser = new X509CertificateParser();
                    X509Certificate rootCert = parser.ReadCertificate(File.ReadAllBytes(rootPath));
                    X509Certificate manufacturerCert = parser.ReadCertificate(certificateChain.ManufacturerCertificate.m_RawData.ToArray());
                    X509Certificate productCert = parser.ReadCertificate(certificateChain.ProductCertificate.m_RawData.ToArray());
                    // Verify throws when the signature does not match the issuer's key.
                    manufacturerCert.Verify(rootCert.GetPublicKey());
                    productCert.Verify(manufacturerCert.GetPublicKey());
                    result = true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ex.GetCurrentClassMethodName());
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The data the DUT signs in CHALLENGE_AUTH: built from the challenge's nonce, the
        /// CHALLENGE_AUTH header bytes and the chain last given to VerifyCertificateChain.
        /// </summary>
        public List<byte> CreateTBSData(AuthMsg challengeMsg, AuthMsg challengeAuthMsg)
        {
            return m_AuthAPI.GetTBSData(GetNonce(challengeMsg), challengeAuthMsg.Payload, m_CertificateChain);
        }

        /// <summary>SHA-256 of the certificate chain carried by certMsg.</summary>
        public byte[] GetCertificateChainHash(AuthMsg certMsg)
        {
            using (SHA256 sha256 = SHA256.Create())
                return sha256.ComputeHash(GetCertificateChainBytes(certMsg).ToArray());
        }

        /// <summary>
        /// True when the CHALLENGE_AUTH signature verifies with the product certificate's key over
        /// the chain, the challenge's nonce and the CHALLENGE_AUTH header.
        /// </summary>
        public bool VerifyChallengeAuth(AuthMsg certMsg, AuthMsg challengeMsg, AuthMsg challengeAuthMsg)
        {
            return m_AuthAPI.VerifyChallengeAuth(GetCertificateChainBytes(certMsg), GetNonce(challengeMsg), challengeAuthMsg.Payload);
        }

        /// <summary>
        /// Checks a chip signature (r, s) over the chip public key against the vendor key, as
        /// AuthenticationAPI.VerifyQuavilorChipSignature does with r and s given as bytes.
        /// </summary>
        public bool VerifyQuavilorChipSignature(List<byte> chipPublicKey, List<byte> r, List<byte> s)
        {
            return m_AuthAPI.VerifyQuavilorChipSignature(chipPublicKey, BitConverter.ToString(r.ToArray()).Replace("-", ""), BitConverter.ToString(s.ToArray()).Replace("-", ""));
        }

        private List<byte> GetCertificateChainBytes(AuthMsg certMsg)
        {
            QIMsgElement segment = certMsg.msgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Certificate_Chain_Segment);
            if (segment != null && segment.PayloadBytes.Count > 0)
                return segment.PayloadBytes;
            return certMsg.Payload.Skip(1).ToList();
        }

        private List<byte> GetNonce(AuthMsg challengeMsg)
        {
            QIMsgElement nonce = challengeMsg.msgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Nonce);
            if (nonce != null && nonce.PayloadBytes.Count > 0)
                return nonce.PayloadBytes;
            return challengeMsg.Payload.Skip(2).Take(16).ToList();
        }
    }
}
