/*
 * Turns certificate data received as strings into decoded certificate views, downloadable
 * certificate files, nonces and challenge-signature results for the authentication panel. Every
 * method goes through the static ModuleHelperTPR.m_controllerHelper. Its GetbytesFromString
 * converts incoming text to bytes, and its Authcontroller decodes chains, validates signatures and
 * creates nonces. The class has no fields of its own, so each call works only from its argument.
 */
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QiDataModelTPR
{
    public class AuthenticationPanelTPR : QiDataResultsModel.iUIAuthenticationPanel
    {
        /// <summary>
        /// When certRawData is null or its CertBytes is empty, the result holds default certificate
        /// objects, an empty digest, and the chain text made from an empty byte list.
        /// </summary>
        public AuthCertificate certbytes(CertRawData certRawData)
        {
            RootCertificate rootCertificate = new RootCertificate();
            ManufacturerCertificate manufacturerCertificate = new ManufacturerCertificate();
            ProductCertificate productCertificate = new ProductCertificate();
            string certificatedigest = "";
            List<byte> certchainbytes = new List<byte>();

            if (certRawData != null && certRawData.CertBytes != "")
            {
                certchainbytes = ModuleHelperTPR.m_controllerHelper.GetbytesFromString(certRawData.CertBytes);

                var decodechain = ModuleHelperTPR.m_controllerHelper.Authcontroller.DecodeCertificateChainBytes(certchainbytes);

                string wpcccertbytes = "";

                if (certRawData.WPCCCertBytes != "")
                    wpcccertbytes = certRawData.WPCCCertBytes;

                // The root status is set only when the decoded chain has a root hash. Otherwise
                // rootCertificate keeps its defaults.
                if (decodechain.RootCertificateHash.Count > 0)
                {

                    // Example: hash bytes {0x1A, 0x2B} give "1A-2B", and replacing each dash then
                    // yields "0x1A, 0x2B".
                    rootCertificate.RootCertificateHashBytes = "0x" + BitConverter.ToString(decodechain.RootCertificateHash.ToArray()).ToUpper().Replace("-", ", 0x"); // byte to hexa

                    // The description starts as "Not Valid". It changes only when
                    // ValidateWPCCertificate accepts the raw chain together with the WPCC
                    // certificate text.
                    rootCertificate.CertificateStatus.ResultDescription = "Not Valid";
                    if (ModuleHelperTPR.m_controllerHelper.Authcontroller.ValidateWPCCertificate(certchainbytes, wpcccertbytes))
                    {
                        rootCertificate.CertificateStatus.Result = ValidationResults.PASS;
                        rootCertificate.CertificateStatus.ResultDescription = " Certificate Validly Signed";
                    }
                }


                // The manufacturer and product views are filled only when their raw data was
                // decoded. Otherwise the empty instances created above are returned.
                if (decodechain.ManufacturerCertificate.m_RawData.Count > 0)
                {
                    manufacturerCertificate = ModuleHelperTPR.m_controllerHelper.GetManufaturereCertificate(decodechain);
                }


                if (decodechain.ProductCertificate.m_RawData.Count > 0)
                {
                    productCertificate = ModuleHelperTPR.m_controllerHelper.GetProductCertificate(decodechain);

                }


                // The digest is computed over the whole raw chain, not over the individual
                // certificates.
                certificatedigest = ModuleHelperTPR.m_controllerHelper.GetComputedHash(certchainbytes);
            }


            // The raw chain is turned back into its string form, so the caller receives it
            // alongside the decoded parts.
            var authCertificate = new AuthCertificate()
            {
                RootCertificate = rootCertificate,
                ManufacturerCertificate = manufacturerCertificate,
                ProductCertificate = productCertificate,
                CertificateDigest = certificatedigest,
                CertificateChainRawbytes = ModuleHelperTPR.m_controllerHelper.GetStringFromBytes(certchainbytes)
            };
            return authCertificate;

        }

        /// <summary>
        /// Works in the opposite direction: the helper rebuilds the chain's raw string data from an
        /// AuthCertificate.
        /// </summary>
        public CertRawData certfields(AuthCertificate authCert)
        {
            return ModuleHelperTPR.m_controllerHelper.GetCertificateChainbytes(authCert);
        }
        /// <summary>
        /// Returns the text of the manufacturer certificate file as ASCII bytes. If decoding
        /// reports an error, it returns an empty list.
        /// </summary>
        public List<byte> downloadcert(CertRawData certRawData)
        {

            List<byte> certchainbytes = ModuleHelperTPR.m_controllerHelper.GetbytesFromString(certRawData.CertBytes);


            var decodechain = ModuleHelperTPR.m_controllerHelper.Authcontroller.DecodeCertificateChainBytes(certchainbytes);

            List<byte> result = new List<byte>();
            // Only an Error that is exactly the empty string counts as success. A null Error also
            // leads to an empty result.
            if (decodechain.Error == "")
            {
                result.AddRange(Encoding.ASCII.GetBytes(decodechain.ManufacturerCertificate.ManufacturerCertificateFile.ToString()));
            }


            return result;
        }

        /// <summary>
        /// Does the same as downloadcert, but for the product certificate file.
        /// </summary>
        public List<byte> DownloadCertificateProduct(CertRawData certRawData)
        {
            List<byte> certchainbytes = ModuleHelperTPR.m_controllerHelper.GetbytesFromString(certRawData.CertBytes);

            var decodechain = ModuleHelperTPR.m_controllerHelper.Authcontroller.DecodeCertificateChainBytes(certchainbytes);

            List<byte> result = new List<byte>();
            if (decodechain.Error == "")
            {

                // Encoding.ASCII replaces any non-ASCII character in the file text with '?'.
                result.AddRange(Encoding.ASCII.GetBytes(decodechain.ProductCertificate.ProductCertificateFile.ToString()));
            }
            return result;
        }

        public string FetchRandomNonce()
        {
            return ModuleHelperTPR.m_controllerHelper.Authcontroller.GenerateNonce();
        }

        /// <summary>
        /// The result starts as FAIL and becomes PASS only if VerifyChallengeAuth succeeds. For
        /// null input, tbsAuth is an empty list.
        /// </summary>
        public ValidationResult validatechallengeauth(AuthChallegeData authChallegeData, out List<byte> tbsAuth)
        {
            var result = new ValidationResult();

            result.Result = ValidationResults.FAIL;
            result.ResultDescription = "Challenge Signature Not-Valid";
            tbsAuth = new List<byte>();
            if (authChallegeData != null)
            {
                var certbytes = ModuleHelperTPR.m_controllerHelper.GetbytesFromString(authChallegeData.CertBytes);
                var noncebytes = ModuleHelperTPR.m_controllerHelper.GetbytesFromString(authChallegeData.Nonce);
                var challengeauth = ModuleHelperTPR.m_controllerHelper.GetbytesFromString(authChallegeData.ChallengeAuth);
                if (ModuleHelperTPR.m_controllerHelper.Authcontroller.VerifyChallengeAuth(certbytes, noncebytes, challengeauth))
                {
                    result.Result = ValidationResults.PASS;
                    result.ResultDescription = "Challenge Signature Valid";
                }
                // The TBS data is built whether or not verification passed. Its arguments come in
                // the order nonce, challenge, certificate, which differs from the order in the
                // verify call.
                tbsAuth = ModuleHelperTPR.m_controllerHelper.Authcontroller.GetTBSData(noncebytes, challengeauth, certbytes);
            }
            return result;

        }
    }
}
