namespace AppFrameWork
{
    /// <summary>
    /// ASN.1 universal tag numbers of certificate fields; the decoders name a tag by this enum.
    /// The other spellings in use stand as aliases of the tag they name.
    /// </summary>
    public enum CertificateAsn1Type
    {
        /// <summary>
        /// No type: the default of an empty field. A field kept as raw bytes has no tag of its own.
        /// </summary>
        NULL = 0x00,
        BYTE_Array = NULL,
        BOOLEAN = 0x01,
        ASN1_BOOL = BOOLEAN,
        INTEGER = 0x02,
        ASN1_INT = INTEGER,
        BIT_STRING = 0x03,
        BITSTRING = BIT_STRING,
        ASN1_BIT_STR = BIT_STRING,
        OCTET_STRING = 0x04,
        OCTETSTRING = OCTET_STRING,
        ASN1_OCTET = OCTET_STRING,
        ASN1_NULL = 0x05,
        OBJECT_IDENTIFIER = 0x06,
        OBJECTIDENTIFIER = OBJECT_IDENTIFIER,
        OID = OBJECT_IDENTIFIER,
        ASN1_OID = OBJECT_IDENTIFIER,
        UTF8String = 0x0C,
        ASN1_UTF8 = UTF8String,
        NumericString = 0x12,
        PrintableString = 0x13,
        printableString = PrintableString,
        ASN1_PRINTABLE = PrintableString,
        T61String = 0x14,
        VideotexString = 0x15,
        IA5String = 0x16,
        UTCTime = 0x17,
        UTCTIME = UTCTime,
        UTCtime = UTCTime,
        GeneralizedTime = 0x18,
        generalizedTime = GeneralizedTime,
        ASN1_GENERALIZEDTIME = GeneralizedTime,
        GeneralString = 0x1B,
        BMPString = 0x1E
    }
}
