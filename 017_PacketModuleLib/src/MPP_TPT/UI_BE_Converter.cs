/*
 * Turns a user-entered packet name into the first two bytes of a packet: a header byte and a
 * subheader byte. DecodeHeaderSubHeader lowercases the text, splits it into a header word and an
 * optional subheader after '/', and looks the header up in a fixed table. Families whose second
 * byte depends on the subheader call GetSubHeader with the header byte just added. The sadt, adt
 * and prop families go to private helpers that choose the header byte itself from the subheader.
 * Lookup failures are reported through the framework debug logger rather than thrown.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PacketModuleLib.MPP_TPT
{
    /// <summary>
    ///Defines calculation modules for Input(UI) and Output(BE) DataStream
    /// </summary>
    public class UI_BE_Converter
    {
        #region Public Methods-Calculation Section
        /// <summary>
        /// Return a byte list that consists of header and subheader values which extracted from the user input
        /// </summary>
        /// <param name="uiInput"></param>
        /// <returns></returns>
        public List<byte> DecodeHeaderSubHeader(string uiInput)
        {
            // Result list, normally two bytes. It comes back empty when a sadt, adt or prop
            // subheader is unknown or missing, or when an exception is caught before anything is
            // added.
            List<byte> dataStream = new List<byte>();
            try
            {
                // Lowercasing here lets every lowercase case label below match regardless of the
                // capitals typed, and also lowercases the subheader before it is split off. A null
                // input throws at this line; the catch below logs it and an empty list is
                // returned.
                uiInput = uiInput.ToLower();
                string Header, SubHeader;
                Header = SubHeader = String.Empty;
                // With '/', the text before the first '/' is the header and the text between the
                // first and second '/' is the subheader; anything after a second '/' is ignored.
                // Nothing is trimmed on this path, so "srq /gp" gives header "srq ", which matches
                // no case and falls to default. Parentheses in the subheader are kept, which the
                // GET phrase containing '(' depends on.
                if (uiInput.Contains('/'))
                {
                    string[] HeaderSubheaderArray = uiInput.Split('/');
                    Header = HeaderSubheaderArray[0];
                    SubHeader = HeaderSubheaderArray[1];
                }
                else
                {
                    // Without '/', the subheader stays empty, and any text from '(' onward is cut
                    // off before the remainder is trimmed. Example: "cloak (note)" becomes
                    // "cloak", producing [0x18, 0x00].
                    Header = uiInput;

                    if (Header.Contains('('))
                    {
                        Header = Header.Split('(')[0];
                        Header = Header.Trim();
                    }
                }
                // Each case appends the header byte first, then the second byte. Cases that pass
                // SubHeader and dataStream[0] rely on the header byte sitting at index 0, because
                // GetSubHeader chooses its table from that value. Cases calling GetSubHeader()
                // with no arguments get 0x00.
                switch (Header)
                {
                    case "srq":
                        // Example: "srq/gp" appends 0x20, then GetSubHeader("gp", 0x20) returns
                        // 0x01, giving [0x20, 0x01].
                        dataStream.Add(0x20);
                        dataStream.Add(GetSubHeader(SubHeader, dataStream[0]));
                        break;
                    case "get":
                        dataStream.Add(0x28);
                        dataStream.Add(GetSubHeader(SubHeader, dataStream[0]));
                        break;
                    case "msr":
                        dataStream.Add(0x13);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "cloak":
                        dataStream.Add(0x18);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "xce":
                        dataStream.Add(0x19);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "eds":
                        dataStream.Add(0x29);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "cal_enter":
                        dataStream.Add(0x2C);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "cal_exit":
                        dataStream.Add(0x2D);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "kest_coeff":
                        dataStream.Add(0x50);
                        dataStream.Add(GetSubHeader());
                        break;
                    // This label contains spaces and brackets but no '(', so it survives the
                    // parenthesis trim intact. It shares header byte 0x58 with "pla"; the two
                    // differ only in their second byte, 0x00 here and 0x01 for "pla".
                    case "report [prx identification]":
                        dataStream.Add(0x58);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "pla":
                        dataStream.Add(0x58);
                        dataStream.Add(0x01);
                        break;
                    case "plap":
                        dataStream.Add(0x78);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "ecap":
                        dataStream.Add(0x84);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "pla_2":
                        dataStream.Add(0x88);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "plap_2":
                        dataStream.Add(0x90);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "cal_capture":
                        dataStream.Add(0x96);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "matedq_coeff":
                        dataStream.Add(0xA8);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "dsr":
                        dataStream.Add(0x15);
                        dataStream.Add(GetSubHeader(SubHeader, dataStream[0]));
                        break;
                    case "fod":
                        dataStream.Add(0x22);
                        dataStream.Add(GetSubHeader(SubHeader, dataStream[0]));
                        break;
                    case "rp":
                        dataStream.Add(0x31);
                        dataStream.Add(GetSubHeader(SubHeader, dataStream[0]));
                        break;
                    // GRQ subheaders contain a space, e.g. "grq/pt cap" gives [0x07, 0x31].
                    case "grq":
                        dataStream.Add(0x07);
                        dataStream.Add(GetSubHeader(SubHeader, dataStream[0]));
                        break;
                    case "cal_op":
                        dataStream.Add(0x23);
                        dataStream.Add(GetSubHeader(SubHeader, dataStream[0]));
                        break;
                    case "nego":
                        dataStream.Add(0x09);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "wpid":
                        // wpid chooses the header byte from the subheader: "hi" gives [0x54, 0x00]
                        // and "lo" gives [0x55, 0x00]. Anything else, including no subheader,
                        // gives [0x00, 0x00] without logging. The comparison ignores case, though
                        // the subheader is already lowercase.
                        if (String.Equals(SubHeader, "hi", StringComparison.OrdinalIgnoreCase))
                        {
                            dataStream.Add(0x54);
                            dataStream.Add(GetSubHeader());
                        }
                        else if (String.Equals(SubHeader, "lo", StringComparison.OrdinalIgnoreCase))
                        {
                            dataStream.Add(0x55);
                            dataStream.Add(GetSubHeader());
                        }
                        else
                        {
                            dataStream.Add(0x00);
                            dataStream.Add(GetSubHeader());
                        }
                        break;
                    case "cfg":
                        dataStream.Add(0x51);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "sadt":
                        // sadt, prop and adt append both bytes inside the helper, with the header
                        // byte chosen from the subheader, so nothing is added here directly.
                        PRxSADTHeader(dataStream, Header, SubHeader);
                        break;
                    case "sdsr":
                        dataStream.Add(0x38);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "sadc":
                        dataStream.Add(0x48);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "prop":
                        PRxPROPHeader(dataStream, Header, SubHeader);
                        break;
                    case "adc":
                        dataStream.Add(0x25);
                        dataStream.Add(GetSubHeader());
                        break;
                    case "adt":
                        PRxADTHeader(dataStream, Header, SubHeader);
                        break;
                    default:
                        // An unknown header still produces two bytes, both 0x00, and the log
                        // message names the unmatched header.
                        dataStream.Add(0x00);
                        dataStream.Add(0x00);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: " + StaticHelpers.GetCurrentClassMethodName(null) + " => Header/subheader is not updated correctly for " + Header + " packet");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and swallowed, so the caller receives
                // whatever had been appended before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, string.Format("{0}{1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return dataStream;
        }
      
        /// <summary>
        /// Maps a sadt subheader made of a digit 1-6 followed by 'e' or 'o' to a header byte, then
        /// appends 0x00 from GetSubHeader() as the second byte. Example: "sadt/3o" appends 0x47 and
        /// 0x00. An unknown or empty subheader only logs and appends nothing, leaving the caller's
        /// list empty. Header is used only in the log text.
        /// </summary>
        private void PRxSADTHeader(List<byte> Data, string Header, string SubHeader)
        {
            switch (SubHeader.ToLower())
            {
                case "1e":
                    Data.Add(0x26);
                    Data.Add(GetSubHeader());
                    break;
                case "1o":
                    Data.Add(0x27);
                    Data.Add(GetSubHeader());
                    break;
                case "2e":
                    Data.Add(0x36);
                    Data.Add(GetSubHeader());
                    break;
                case "2o":
                    Data.Add(0x37);
                    Data.Add(GetSubHeader());
                    break;
                case "3e":
                    Data.Add(0x46);
                    Data.Add(GetSubHeader());
                    break;
                case "3o":
                    Data.Add(0x47);
                    Data.Add(GetSubHeader());
                    break;
                case "4e":
                    Data.Add(0x56);
                    Data.Add(GetSubHeader());
                    break;
                case "4o":
                    Data.Add(0x57);
                    Data.Add(GetSubHeader());
                    break;
                case "5e":
                    Data.Add(0x66);
                    Data.Add(GetSubHeader());
                    break;
                case "5o":
                    Data.Add(0x67);
                    Data.Add(GetSubHeader());
                    break;
                case "6e":
                    Data.Add(0x76);
                    Data.Add(GetSubHeader());
                    break;
                case "6o":
                    Data.Add(0x77);
                    Data.Add(GetSubHeader());
                    break;
                default:
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: " + StaticHelpers.GetCurrentClassMethodName(null) + " => Header/subheader is not updated correctly for " + Header + " packet");
                    break;
            }
        }
        /// <summary>
        /// Works like PRxSADTHeader for adt but accepts digits 1-7, and the same key maps to a
        /// different byte. "adt/3o" gives [0x37, 0x00] where "sadt/3o" gives [0x47, 0x00].
        /// SubHeader is never null here because DecodeHeaderSubHeader passes either String.Empty or
        /// a split segment.
        /// </summary>
        private void PRxADTHeader(List<byte> Data, string Header, string SubHeader)
        {
            switch (SubHeader.ToLower())
            {
                case "1e":
                    Data.Add(0x16);
                    Data.Add(GetSubHeader());
                    break;
                case "1o":
                    Data.Add(0x17);
                    Data.Add(GetSubHeader());
                    break;
                case "2e":
                    Data.Add(0x26);
                    Data.Add(GetSubHeader());
                    break;
                case "2o":
                    Data.Add(0x27);
                    Data.Add(GetSubHeader());
                    break;
                case "3e":
                    Data.Add(0x36);
                    Data.Add(GetSubHeader());
                    break;
                case "3o":
                    Data.Add(0x37);
                    Data.Add(GetSubHeader());
                    break;
                case "4e":
                    Data.Add(0x46);
                    Data.Add(GetSubHeader());
                    break;
                case "4o":
                    Data.Add(0x47);
                    Data.Add(GetSubHeader());
                    break;
                case "5e":
                    Data.Add(0x56);
                    Data.Add(GetSubHeader());
                    break;
                case "5o":
                    Data.Add(0x57);
                    Data.Add(GetSubHeader());
                    break;
                case "6e":
                    Data.Add(0x66);
                    Data.Add(GetSubHeader());
                    break;
                case "6o":
                    Data.Add(0x67);
                    Data.Add(GetSubHeader());
                    break;
                case "7e":
                    Data.Add(0x76);
                    Data.Add(GetSubHeader());
                    break;
                case "7o":
                    Data.Add(0x77);
                    Data.Add(GetSubHeader());
                    break;
                default:
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: " + StaticHelpers.GetCurrentClassMethodName(null) + " => Header/subheader is not updated correctly for " + Header + " packet");
                    break;
            }
        }
        /// <summary>
        /// Matches the prop subheader as a whole string, so "1a", "1e" and "3" are distinct keys.
        /// For the a/b and 9/5-ending keys the header byte equals the key read as hex, e.g. "2b"
        /// gives 0x2B. For the others it differs, e.g. "8" gives 0x84 and "1e" gives 0x18.
        /// </summary>
        private void PRxPROPHeader(List<byte> Data, string Header, string SubHeader)
        {
            switch (SubHeader.ToLower())
            {
                case "1a":
                    Data.Add(0x1A);
                    Data.Add(GetSubHeader());
                    break;
                case "1b":
                    Data.Add(0x1B);
                    Data.Add(GetSubHeader());
                    break;
                case "2a":
                    Data.Add(0x2A);
                    Data.Add(GetSubHeader());
                    break;
                case "2b":
                    Data.Add(0x2B);
                    Data.Add(GetSubHeader());
                    break;
                case "39":
                    Data.Add(0x39);
                    Data.Add(GetSubHeader());
                    break;
                case "49":
                    Data.Add(0x49);
                    Data.Add(GetSubHeader());
                    break;
                case "59":
                    Data.Add(0x59);
                    Data.Add(GetSubHeader());
                    break;
                case "79":
                    Data.Add(0x79);
                    Data.Add(GetSubHeader());
                    break;
                case "85":
                    Data.Add(0x85);
                    Data.Add(GetSubHeader());
                    break;
                case "1e":
                    Data.Add(0x18);
                    Data.Add(GetSubHeader());
                    break;
                case "1o":
                    Data.Add(0x19);
                    Data.Add(GetSubHeader());
                    break;
                case "2e":
                    Data.Add(0x28);
                    Data.Add(GetSubHeader());
                    break;
                case "2o":
                    Data.Add(0x29);
                    Data.Add(GetSubHeader());
                    break;
                // Single-digit keys are compared as whole strings, so "3" matches here but "03"
                // does not.
                case "3":
                    Data.Add(0x38);
                    Data.Add(GetSubHeader());
                    break;
                case "4":
                    Data.Add(0x48);
                    Data.Add(GetSubHeader());
                    break;
                case "5":
                    Data.Add(0x58);
                    Data.Add(GetSubHeader());
                    break;
                case "6":
                    Data.Add(0x68);
                    Data.Add(GetSubHeader());
                    break;
                case "7":
                    Data.Add(0x78);
                    Data.Add(GetSubHeader());
                    break;
                case "8":
                    Data.Add(0x84);
                    Data.Add(GetSubHeader());
                    break;
                case "12":
                    Data.Add(0xA4);
                    Data.Add(GetSubHeader());
                    break;
                case "16":
                    Data.Add(0xC4);
                    Data.Add(GetSubHeader());
                    break;
                case "20":
                    Data.Add(0xE2);
                    Data.Add(GetSubHeader());
                    break;
                default:
                    // As in the other helpers, an unmatched key only logs and appends nothing.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: " + StaticHelpers.GetCurrentClassMethodName(null) + " => Header/subheader is not updated correctly for " + Header + " packet");
                    break;
            }
        }
        /// <summary>
        /// Returns a subheader value for given input (uiData) and Header value (HeaderValue)
        /// </summary>
        /// <param name="uiData"></param>
        /// <param name="HeaderValue"></param>
        /// <returns></returns>
        public Byte GetSubHeader(string uiData = "", Byte HeaderValue = 0x00)
        {
            // Starts at 0x00 and stays there when uiData is empty, when HeaderValue is not one of
            // the seven handled header bytes, or when the string matches no case. Entries such as
            // "en", "nak" or "init" also return 0x00, so the return value alone cannot show a
            // failed lookup; only the debug log does.
            byte SubHeaderValue = 0x00;
            // uiData must not be null, because Equals is called on it.
            if (!uiData.Equals(String.Empty))
            {
                uiData = uiData.ToLower(); //Typecast to lower to avoid caps conversion logic
                // The header byte selects which string table applies, so the same string can
                // resolve differently or not at all under another header. Example: "rp" is 0x04
                // under SRQ but matches nothing under GET.
                if (HeaderValue == 0x20)
                {
                    // For SRQ packet
                    switch (uiData)
                    {
                        // Example: "srq/freqsel" reaches here and returns 0xF0.
                        case "en":
                            SubHeaderValue = 0x00;
                            break;
                        case "gp":
                            SubHeaderValue = 0x01;
                            break;
                        case "rpr":
                            SubHeaderValue = 0x02;
                            break;
                        case "fsk":
                            SubHeaderValue = 0x03;
                            break;
                        case "rp":
                            SubHeaderValue = 0x04;
                            break;
                        case "rep":
                            SubHeaderValue = 0x05;
                            break;
                        case "rcs":
                            SubHeaderValue = 0x06;
                            break;
                        case "pch":
                            SubHeaderValue = 0x07;
                            break;
                        case "pla":
                            SubHeaderValue = 0xA0;
                            break;
                        case "xcemethod":
                            SubHeaderValue = 0xA1;
                            break;
                        case "versel":
                            SubHeaderValue = 0xA7;
                            break;
                        case "xcegain":
                            SubHeaderValue = 0xA9;
                            break;
                        case "freqsel":
                            SubHeaderValue = 0xF0;
                            break;
                        case "egpl":
                            SubHeaderValue = 0xF3;
                            break;
                        case "cloakl":
                            SubHeaderValue = 0xF5;
                            break;
                        case "pcp":
                            SubHeaderValue = 0xF6;
                            break;
                        case "cloakh":
                            SubHeaderValue = 0xF7;
                            break;
                        case "detect":
                            SubHeaderValue = 0xF8;
                            break;
                        default:
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: Subheader is not set correctly for SRQ packets");
                            break;
                    }
                }
                else if (HeaderValue == 0x28)
                {
                    // For GET packet
                    switch (uiData)
                    {
                        // GET subheaders are full phrases that must match exactly after
                        // lowercasing, including inner spaces, parentheses and symbols. Because
                        // the '/' path in DecodeHeaderSubHeader does not trim, a space after '/'
                        // makes them miss and return 0x00.
                        case "ptx extended identification":
                            SubHeaderValue = 0x00;
                            break;
                        case "ptx inverter voltage":
                            SubHeaderValue = 0x02;
                            break;
                        case "ptx power loss accounting parameters":
                            SubHeaderValue = 0x03;
                            break;
                        case "ptx extended capabilities":
                            SubHeaderValue = 0x04;
                            break;
                        case "ptx regulation control status":
                            SubHeaderValue = 0x05;
                            break;
                        case "ptx charge status":
                            SubHeaderValue = 0x06;
                            break;
                        case "ptx estimated k":
                            SubHeaderValue = 0x07;
                            break;
                        case "ptx error status":
                            SubHeaderValue = 0x09;
                            break;
                        case "ptx power modes capabilities":
                            SubHeaderValue = 0x0A;
                            break;
                        case "ptx power modes extended capabilities":
                            SubHeaderValue = 0x0B;
                            break;
                        case "ptx matedq results":
                            SubHeaderValue = 0x0C;
                            break;
                        case "ptx pla_2 parameters":
                            SubHeaderValue = 0x0D;
                            break;
                        case "ptx gain measurement parameters":
                            SubHeaderValue = 0x0F;
                            break;
                        case "ptx calibration capabilities":
                            SubHeaderValue = 0x10;
                            break;
                        case "ptx dploss calibration parameters (⍺ and β)":
                            SubHeaderValue = 0x11;
                            break;
                        default:
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: Subheader is not set correctly for GET packets");
                            break;
                    }
                }
                else if (HeaderValue == 0x22)
                {
                    // For FOD packet
                    switch (uiData)
                    {
                        // FOD accepts only "qf" and "rf"; "fod/rf" yields [0x22, 0x01].
                        case "qf":
                            SubHeaderValue = 0x00;
                            break;
                        case "rf":
                            SubHeaderValue = 0x01;
                            break;
                        default:
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: Subheader is not set correctly for FOD packets");
                            break;
                    }
                }
                else if (HeaderValue == 0x31)
                {
                    // For MPP-TPT Report packet, only 4 values are valid
                    switch (uiData)
                    {
                        // There is no mode3 entry, so "rp/mode3" logs and yields [0x31, 0x00], the
                        // same bytes as "rp/mode0".
                        case "mode0":
                            SubHeaderValue = 0x00;
                            break;
                        case "mode1":
                            SubHeaderValue = 0x01;
                            break;
                        case "mode2":
                            SubHeaderValue = 0x02;
                            break;
                        case "mode4":
                            SubHeaderValue = 0x04;
                            break;
                        default:
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: Subheader is not set correctly for RP packets");
                            break;
                    }
                }
                else if (HeaderValue == 0x07)
                {
                    // For GRQ packet
                    switch (uiData)
                    {
                        case "pt id":
                            SubHeaderValue = 0x30;
                            break;
                        case "pt cap":
                            SubHeaderValue = 0x31;
                            break;
                        case "pt xcap":
                            SubHeaderValue = 0x32;
                            break;
                        default:
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: Subheader is not set correctly for GRQ packets");
                            break;
                    }
                }
                else if (HeaderValue == 0x15)
                {
                    // For DSR packet, only 4 values are valid
                    switch (uiData)
                    {
                        // Example: "dsr/poll" reaches here with HeaderValue 0x15 and returns 0x33.
                        case "nak":
                            SubHeaderValue = 0x00;
                            break;
                        case "poll":
                            SubHeaderValue = 0x33;
                            break;
                        case "nd":
                            SubHeaderValue = 0x55;
                            break;
                        case "ack":
                            SubHeaderValue = 0xFF;
                            break;
                        default:
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: Subheader is not set correctly for DSR packets");
                            break;
                    }
                }
                else if (HeaderValue == 0x23)
                {
                    // For CAL_OPERATION packet
                    switch (uiData)
                    {
                        // Example: "cal_op/cmt" yields [0x23, 0x01]. Any other word logs and gives
                        // 0x00, the same as "init".
                        case "init":
                            SubHeaderValue = 0x00;
                            break;
                        case "cmt":
                            SubHeaderValue = 0x01;
                            break;
                        default:
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMESTAMPD_WITH_MSG, "ERROR: Subheader is not set correctly for CAL_OPERATION packets");
                            break;
                    }
                }
            }

            // Exactly one byte is returned, which DecodeHeaderSubHeader appends directly as the
            // second packet byte.
            return SubHeaderValue;
        }
        #endregion
    }
}
