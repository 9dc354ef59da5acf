/*
 * Holds a certificate chain's raw bytes, root hash, manufacturer and product certificates and an
 * error text; the constructor gives every field an empty instance, so none starts null.
 */
using System.Collections.Generic;

namespace TeldeVio
{
    public class CertificateChainObject
    {
        public List<byte> CertificateChainRawBytes = null;
        public List<byte> RootCertificateHash;
        public ManufacturerCACert ManufacturerCertificate;
        public ProductCACert ProductCertificate;
        public string Error = "";

        public CertificateChainObject()
        {
            CertificateChainRawBytes = new List<byte>();
            RootCertificateHash = new List<byte>();
            ManufacturerCertificate = new ManufacturerCACert();
            ProductCertificate = new ProductCACert();
            Error = "";
        }
    }
}
