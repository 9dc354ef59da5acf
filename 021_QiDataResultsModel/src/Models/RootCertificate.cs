/*
 * Pairs a root certificate hash, kept as a string, with a validation result that starts out as
 * FAIL.
 */
namespace QiDataResultsModel.Models
{
    public class RootCertificate
    {
        public  string RootCertificateHashBytes{ get; set; }

        public ValidationResult CertificateStatus{ get; set; }

        public RootCertificate()
        {
            setDefaultValue();
        }

        /// <summary>
        /// Replaces the status with a new FAIL result and leaves the hash untouched, so calling it
        /// again resets only the validation outcome.
        /// </summary>
        public void setDefaultValue()
        {
            this.CertificateStatus = new ValidationResult();
            this.CertificateStatus.Result = ValidationResults.FAIL;
        }
    }
}
