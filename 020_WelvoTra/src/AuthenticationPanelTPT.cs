/*
 * Implements the authentication panel by returning fixed, empty results whatever the input: a
 * certificate bundle of newly built root, manufacturer and product certificates with empty digest
 * and chain strings, empty byte lists, an empty nonce, null raw data and a default validation
 * result.
 */
using QiDataResultsModel.Models;
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra
{
    public class AuthenticationPanelTPT : iUIAuthenticationPanel
    {
        public AuthCertificate certbytes(CertRawData certRawData)
        {
            RootCertificate rootCertificate = new RootCertificate();
            ManufacturerCertificate manufacturerCertificate = new ManufacturerCertificate();
            ProductCertificate productCertificate = new ProductCertificate();
            string hashvalue = "";

            AuthCertificate authCertificate = new AuthCertificate
            {
                RootCertificate = rootCertificate,
                ManufacturerCertificate = manufacturerCertificate,
                ProductCertificate = productCertificate,
                CertificateDigest = hashvalue,
                CertificateChainRawbytes = ""
            };

            return authCertificate;
        }

        public CertRawData certfields(AuthCertificate authCert)
        {
            // Returns null, so callers must check for null before using the result.
            return null;
        }

        public List<byte> downloadcert(CertRawData certRawData)
        {
            List<byte> bytes = new List<byte>();
            return bytes;
        }

        public List<byte> DownloadCertificateProduct(CertRawData certRawData)
        {
            // Each call gets a new list, so callers can modify it without affecting other calls.
            List<byte> bytes = new List<byte>();
            return bytes;
        }

        public string FetchRandomNonce()
        {
            return "";
        }

        public ValidationResult validatechallengeauth(AuthChallegeData authChallegeData, out List<byte> tbsAuth)
        {
            ValidationResult validationResult = new ValidationResult();
            // An out parameter must be assigned before returning, and a new empty list keeps
            // callers from receiving null.
            tbsAuth = new List<byte>();
            return validationResult;
        }
    }
}
