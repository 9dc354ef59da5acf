/*
 * Splits a product certificate into one CertificateField per named part, plus its raw bytes and a
 * hash string. It has three subject attributes in place of a single subject, and one extension
 * block.
 */
using System;

namespace QiDataResultsModel.Models
{
    public class ProductCertificate
    {
        public ProductCertificate()
        {
            setDefaultValue();
        }

        /// <summary>
        /// Replaces the parsed parts with new objects, so fields held elsewhere keep their old
        /// contents. RawBytes, ProductCertificateHashBytes and SubjectPublicKeyInfoAlgorithm1 are
        /// skipped and stay null on a new instance.
        /// </summary>
        public void setDefaultValue()
        {
            Version = new CertificateField();
            SerialNumber = new CertificateField();
            Signature = new CertificateField();
            Issuer = new CertificateField();
            ValidityNotBefore = new CertificateField();
            ValidityNotAfter = new CertificateField();
            SubjectAttribute1 = new CertificateField();
            SubjectAttribute2 = new CertificateField();
            SubjectAttribute3 = new CertificateField();
            SubjectPublicKeyInfoAlgorithm = new CertificateField();
            SubjectPublicKeyInfoSubjectPublicKey = new CertificateField();
            Extensions1 = new CertificateField();
            Extensions1Critical = new CertificateField();
            Extensions1ExtnValue = new CertificateField();
            SignatureAlgorithm = new CertificateField();
            SignatureValue = new CertificateField();
        }

        /// <summary>
        /// Null until assigned, so readers must check it first.
        /// </summary>
        public CertificateField RawBytes { get; set; }
        /// <summary>
        /// Held as text rather than a CertificateField, and also null until assigned.
        /// </summary>
        public string ProductCertificateHashBytes { get; set; }
        public CertificateField Version { get; set; }
        public CertificateField SerialNumber { get; set; }
        public CertificateField Signature { get; set; }
        public CertificateField Issuer { get; set; }
        public CertificateField ValidityNotBefore { get; set; }
        public CertificateField ValidityNotAfter { get; set; }
        public CertificateField SubjectAttribute1 { get; set; }
        public CertificateField SubjectAttribute2 { get; set; }
        public CertificateField SubjectAttribute3 { get; set; }
        public CertificateField SubjectPublicKeyInfoAlgorithm { get; set; }
        /// <summary>
        /// Unlike SubjectPublicKeyInfoAlgorithm, this is never created by setDefaultValue, so it
        /// may be null.
        /// </summary>
        public CertificateField SubjectPublicKeyInfoAlgorithm1 { get; set; }
        public CertificateField SubjectPublicKeyInfoSubjectPublicKey { get; set; }
        public CertificateField Extensions1 { get; set; }
        public CertificateField Extensions1Critical { get; set; }
        public CertificateField Extensions1ExtnValue { get; set; }
        public CertificateField SignatureAlgorithm { get; set; }
        public CertificateField SignatureValue { get; set; }

    }

}
