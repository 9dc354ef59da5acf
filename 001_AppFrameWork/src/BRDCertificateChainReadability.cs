/*
 * Holds one certificate field's tag bytes and header, value bytes, decoded text, expected and
 * received OID, and validation or error text. The constructor sets every list to empty and every
 * string to blank, so callers can append and compare without null checks.
 * AuthenticationCertificateFieldModel declares no members.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using CalibLibrary;
using System.Windows.Forms;

namespace AppFrameWork
{
    // Structure to represent ASN.1 DER certificate field structure
    public class CertificateFieldElement
    {
        public MsgDecodedEnum FieldName;
        public string OID;
        public string ReceivedOID;
        public List<byte> Value;
        public string DecodedData = "";
        public CertificateAsn1Type DataType;
        public List<byte> TagRawBytes;
        public List<byte> TagHeader;
        /// <summary>
        /// The constructor does not set this field, so it starts at the int default of zero.
        /// </summary>
        public int TotalBytesLength;
        public int OffSet;
        public string ValidFieldData;
        public string ErrorMessage;

        public CertificateFieldElement()
        {
            this.Value = new List<byte>();
            this.DecodedData = "";
            this.FieldName = MsgDecodedEnum.NONE;
            this.OID = ""; this.ReceivedOID = "";
            DataType = CertificateAsn1Type.NULL;
            this.TagRawBytes = new List<byte>();
            this.TagHeader = new List<byte>();
            this.OffSet = 0;
            this.OID = "";
            this.ValidFieldData = "";
            this.ErrorMessage = "";
        }
    }

    public class AuthenticationCertificateFieldModel
    {
    }
}
