/*
 * Shapes for certificate, authentication and calibration data, with no logic beyond constructors.
 * CertificateField copies the decoded value and error text out of a framework
 * CertificateFieldElement. AuthCertificate groups a raw certificate chain with its root,
 * manufacturer and product certificates and a digest. CertificateModel, CertRawData and
 * CertValidationResult hold the outcomes of signature checks and validation. C3AddressModel and
 * CalibrationConfiguration are plain records for an address with an active flag and for
 * calibration settings kept as strings.
 */
using System;


namespace QiDataResultsModel.Models
{
    public class CertificateField
    {
        public object Value { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Value is typed object, so whatever DecodedData holds is passed through unchanged. A null
        /// argument throws NullReferenceException at the first member access.
        /// </summary>
        public CertificateField(AppFrameWork.CertificateFieldElement certificateFild)
        {
            this.Value = certificateFild.DecodedData;
            this.ErrorMessage = certificateFild.ErrorMessage;
        }

        /// <summary>
        /// Leaves Value and ErrorMessage null until they are set.
        /// </summary>
        public CertificateField()
        {

        }
    }
    public class AuthChallegeData
    {
        public string CertBytes { get; set; }
        public string Nonce { get; set; }
        public string ChallengeAuth { get; set; }
    }

    public class C3AddressModel
    {
        public string IPAddress;
        public bool IsActive;

        /// <summary>
        /// Stores the address text as given; nothing checks that it is a valid IP address.
        /// </summary>
        public C3AddressModel(string ipAddress, bool isActive)
        {
            this.IPAddress = ipAddress;
            this.IsActive = isActive;
        }
    }
    public class CalibrationConfiguration
    {
        public string frequency;
        public string modeHalfFull;
        public string phase;
        public string duty;
        public string ppsVoltage;
        public string maxVoltageLimit;
        public string ocpCurrent;
        public string poffset;
        public bool incrementPhase;
        public bool decrementPhase;
        public string startQfactor;

        /// <summary>
        /// Every string setting starts empty and both phase step flags start false, so a fresh
        /// configuration carries no values.
        /// </summary>
        public CalibrationConfiguration()
        {
            frequency = "";
            modeHalfFull = "";
            phase = "";
            duty = "";
            ppsVoltage = "";
            maxVoltageLimit = "";
            ocpCurrent = "";
            poffset = "";
            startQfactor = "";
            incrementPhase = false;
            decrementPhase = false;
        }
    }
    public class AuthCertificate
    {
        public string CertificateChainRawbytes { get; set; }
        public RootCertificate RootCertificate { get; set; }
        public ManufacturerCertificate ManufacturerCertificate { get; set; }
        public ProductCertificate ProductCertificate { get; set; }
        public string CertificateDigest { get; set; }
        /// <summary>
        /// All five properties stay null until a caller assigns them.
        /// </summary>
        public AuthCertificate()
        {

        }
    }

    public class CertificateModel
    {
        public bool CCvalidSigned = false;
        public bool IsChallengeSigValid = false;
        public string Digest = "";

        /// <summary>
        /// Repeats the field initializers, so both signature flags start false and Digest starts
        /// empty either way.
        /// </summary>
        public CertificateModel()
        {
            CCvalidSigned = false;
            IsChallengeSigValid = false;
            Digest = "";
        }
    }
    public class CertRawData
    {
        public string CertBytes = "";
        public bool ErrorCert = false;
        /// <summary>
        /// Kept separately from CertBytes, so the two raw byte strings can be held side by side.
        /// </summary>
        public String WPCCCertBytes = "";

        public CertRawData()
        {

        }
    }
    public class CertValidationResult
    {
        public string TBSAuthBytes;
        public ValidationResult ValidationResult { get; set; }
        /// <summary>
        /// TBSAuthBytes and ValidationResult stay null until assigned.
        /// </summary>
        public CertValidationResult()
        {

        }
    }
}
