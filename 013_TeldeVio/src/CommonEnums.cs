/*
 * Defines the shared enums for action targets, authentication packet types and statuses, ADC data
 * control codes and authentication message types. Most members carry explicit number codes.
 */
using System.Windows.Forms;

namespace TeldeVio
{
    public enum ActionRequired
    {
        Eload,
        BaseBoard
    }

    public enum Auth_Pkt_Type
    {
        Certificate_Chain = 1,
        Challenge_Auth = 2,
        Digest = 7,
        Verify_Signature = 10,
        Null =11
    }


    public enum ADCDataControl
    {
        Reserved = 1,
        End = 0,
        Auth = 2,
        Rst = 5,
        Prop = 16,
        None = 255
    }

    /// <summary>
    /// Only Valid is given a number; Not_Valid, ChainLinkingError and Null follow as 2, 3 and 4.
    /// </summary>
    public enum Auth_Status
    {
        Valid = 1,
        Not_Valid,
        ChainLinkingError,
        Null
    }

    public enum AuthenticationMsgType
    {
        Reserved = 0,
        DIGESTS = 0x01,
        CERTIFICATE = 0x02,
        CHALLENGE_AUTH = 0x03,
        ERROR = 0x07,
        GET_DIGESTS = 0x09,
        GET_CERTIFICATE = 0x0A,
        CHALLENGE = 0x0B,
        KEY_REQUEST = 0xF1,
        KEY_RESPONSE = 0xF2,
        VERIFY_REQUEST = 0xF3,
        VERIFY_RESPONSE = 0xF4,
        PROP = 0xFF,
        /// <summary>
        /// 0x100 is one above the largest byte value, so it cannot clash with any single-byte
        /// message code.
        /// </summary>
        NONE = 0x100
    }

}
